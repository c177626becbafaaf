/*
 * Tracks Twitter login and posting through Prime31's TwitterBinding calls and TwitterManager
 * events, and sends LINE messages through a native call. Handlers are attached in OnEnable and
 * detached in OnDisable, so events arrive only while the component is enabled. Each result event
 * writes _state, which callers poll. A successful post or a finished request brings the state back
 * to LOGIN_SUCCESSED, while a failed login maps to LOGIN_CANCELED.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Prime31;

public class SNSManager : MonoBehaviour
{
	public enum State
	{
		NONE,
		READY_TO_LOGIN,
		LOGIN_SUCCESSED,
		LOGIN_CANCELED,
		POSTING,
		ERROR,
	}
	
	private const string CONSUMER_KEY = "YOUR_CONSUMER_KEY";
	private const string CONSUMER_SECRET = "YOUR_CONSUMER_SECRET";
	
	private State _state;
	public State state {
		get{ return _state; }
	}
	
	void OnEnable()
	{
		TwitterManager.loginSucceededEvent += loginSucceeded;
		TwitterManager.loginFailedEvent += loginFailed;
		TwitterManager.postSucceededEvent += postSucceeded;
		TwitterManager.postFailedEvent += postFailed;
		TwitterManager.homeTimelineReceivedEvent += homeTimelineReceived;
		TwitterManager.homeTimelineFailedEvent += homeTimelineFailed;
		TwitterManager.requestDidFinishEvent += requestDidFinishEvent;
		TwitterManager.requestDidFailEvent += requestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent += tweetSheetCompletedEvent;
	}
	
	void OnDisable()
	{
		TwitterManager.loginSucceededEvent -= loginSucceeded;
		TwitterManager.loginFailedEvent -= loginFailed;
		TwitterManager.postSucceededEvent -= postSucceeded;
		TwitterManager.postFailedEvent -= postFailed;
		TwitterManager.homeTimelineReceivedEvent -= homeTimelineReceived;
		TwitterManager.homeTimelineFailedEvent -= homeTimelineFailed;
		TwitterManager.requestDidFinishEvent -= requestDidFinishEvent;
		TwitterManager.requestDidFailEvent -= requestDidFailEvent;
		TwitterManager.tweetSheetCompletedEvent -= tweetSheetCompletedEvent;
	}
	
	
	private void loginSucceeded()
	{
		_state = State.LOGIN_SUCCESSED;
	}
	
	private void loginFailed( string error )
	{
		_state = State.LOGIN_CANCELED;
	}
	
	private void postSucceeded()
	{
		_state = State.LOGIN_SUCCESSED;
	}
	
	private void postFailed( string error )
	{
		_state = State.ERROR;
	}
	
	private void homeTimelineFailed(string error)
	{
	}
	
	private void homeTimelineReceived( List<object> result )
	{
		Prime31.Utils.logObject(result);
	}
	
	private void requestDidFailEvent(string error)
	{
	}
	
	/// <summary>
	/// A result that is a dictionary with an errors key counts as a failure. Any other result,
	/// including null or a value that is not a dictionary, sets LOGIN_SUCCESSED.
	/// </summary>
	private void requestDidFinishEvent( object result )
	{
		if (result != null) {
			IDictionary dict = result as IDictionary;
			if (dict != null && dict.Contains("errors")) {
				_state = State.ERROR;
			} else {
				_state = State.LOGIN_SUCCESSED;
			}
		} else {
			Debug.Log("twitterRequestDidFinishEvent with no data");
			_state = State.LOGIN_SUCCESSED;
		}
	}
	
	private void tweetSheetCompletedEvent( bool didSucceed )
	{
	}


	/// <summary>
	/// Twitter APIを使用したメソッドを実行する前に呼び出す
	/// </summary>
	public void Init()
	{
		_state = State.NONE;
		TwitterBinding.init(CONSUMER_KEY, CONSUMER_SECRET);
		// READY_TO_LOGIN is set only after init returns, so an exception from init leaves the
		// state at NONE.
		_state = State.READY_TO_LOGIN;
	}
	
	/// <summary>
	/// ログインする
	/// </summary>
	public void LogIn()
	{
		TwitterBinding.showOauthLoginDialog();
		
		// In the editor the state becomes logged in at once, which matches IsLoggedIn always
		// reporting true there.
		if (Application.isEditor) {
			_state = State.LOGIN_SUCCESSED;
		}
	}
	
	/// <summary>
	/// ログアウトする
	/// </summary>
	public void LogOut()
	{
		TwitterBinding.logout();
		_state = State.NONE;
	}
	
	/// <summary>
	/// ログイン状態かどうか
	/// </summary>
	/// <returns>true: ログインしている false: していない</returns>
	public bool IsLoggedIn()
	{
		if (Application.isEditor) {
			return true;
		}
		return TwitterBinding.isLoggedIn();
	}
	
	/// <summary>
	/// テキストをtweet
	/// </summary>
	/// <param name="str">送りたい文字列</param>
	public void Post(string str)
	{
		// In the editor _state is left unchanged, so nothing waits on POSTING. On a device,
		// POSTING lasts until a post or request event sets a new state.
		if (Application.isEditor) {
		} else {
			_state = State.POSTING;
		}
		
		TwitterBinding.postStatusUpdate(str);
	}
	
	/// <summary>
	/// 画像付きでtweet
	/// </summary>
	/// <param name="str">送りたい文字列</param>
	/// <param name="imagePath">画像のパス</param>
	public void PostWithImage(string str, string imagePath)
	{
		if (Application.isEditor) {
		} else {
			_state = State.POSTING;
		}
		TwitterBinding.postStatusUpdate(str, imagePath);
	}
	

	/// <summary>
	/// LINEで文字列を送る
	/// </summary>
	/// <param name="message">送る文字列</param>
	public bool SendLineMessage(string message)
	{
		if (!Application.isEditor) {
			// The native call reports success as 1; in the editor the method returns false without
			// sending anything.
			bool succeed = NativeMethod.sendLineMessage(message) == 1;
			return succeed;
		} else {
			return false;
		}
	}
}
