/*
 * Plays music and effects from AudioSources assigned in the inspector, indexed by casting BgmJglId
 * and SeVoId. One BGM/jingle source is current at a time. SE/voice sources are tracked in a list,
 * so pause, resume, stop and loop changes reach all of them. Update runs the fade on the listener
 * volume and drops finished sources unless their group is paused. The play methods do nothing
 * while the sound option is off.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// サウンドを管理するクラス
/// </summary>
public class SoundManager : MonoBehaviour
{
	//フェードが終了するまでの値
	private const float FADE_TIME = 1.0f;
	
	public DataManager dataManager;
	
	//効果音たちの参照を持つ配列
	public AudioSource[] bgmJgls;
	
	//効果音たちの参照を持つ配列
	public AudioSource[] seVos;
	
	//現在再生されているBGM JGL
	private AudioSource currentBgmJgl;
	
	//現在再生されているSE VO
	private List<AudioSource> currentSeVoList;
	
	//BGM JGLが一時停止をしているかどうか
	private bool isPauseingBgmJgl;
	
	//SE VOが一時停止をしているかどうか
	private bool isPauseingSeVo;
	
	//フェードアウトが実行されているか
	private bool isFadeOut;
	
	//フェードインが実行されているか
	private bool isFadeIn;
	

	void Awake()
	{
		currentSeVoList = new List<AudioSource>();
	}
	
	// Update is called once per frame
	void Update()
	{
		if (isFadeOut) {
			// The volume moves by deltaTime / FADE_TIME each frame, so with FADE_TIME 1.0 a full
			// fade takes one second, about 0.0167 per frame at 60 fps. Clamp01 makes the end
			// values exactly 0 or 1, so the equality checks end the fade.
			SetListnerVolume(Mathf.Clamp01(AudioListener.volume - (1.0f / FADE_TIME) * Time.deltaTime));
			if (AudioListener.volume == 0.0f) {
				isFadeOut = false;
			}
		} else if (isFadeIn) {
			SetListnerVolume(Mathf.Clamp01(AudioListener.volume + (1.0f / FADE_TIME) * Time.deltaTime));
			if (AudioListener.volume == 1.0f) {
				isFadeIn = false;
			}
		}
		
		// A paused AudioSource reports isPlaying false, so the pause flags keep paused sources
		// from being dropped as finished.
		if (currentBgmJgl != null && !currentBgmJgl.isPlaying && !isPauseingBgmJgl) {
			currentBgmJgl = null;
		}

		List<AudioSource> removeSeVos = new List<AudioSource>();
		foreach (AudioSource seVo in currentSeVoList) {
			if (!seVo.isPlaying && !isPauseingSeVo) {
				removeSeVos.Add(seVo);
			}
		}
		foreach (AudioSource removeSeVo in removeSeVos) {
			currentSeVoList.Remove(removeSeVo);
		}
	}

	#region pause

	#region play
	/// <summary>
	/// BGM JGLの再生
	/// </summary>
	/// <param name="id">再生したい音のID</param>
	/// <param name="isForce">強制的に再生させるか ture: 再生させる false: しない</param>
	public void PlayBgmJgl(BgmJglId id, bool isForce = false)
	{
		if (!dataManager.optionData.isSoundOn) {
			return;
		}
		
		//現在再生されているBGM JGLと違うものが再生された場合に行う
		if (!isForce && currentBgmJgl != null && currentBgmJgl == bgmJgls[(int)id]) {
			return;
		}
		
		StopBgmJgl();

		currentBgmJgl = bgmJgls[(int)id];
		currentBgmJgl.Play();
	}
	
	/// <summary>
	/// SE VOの再生
	/// </summary>
	/// <param name="id">再生したい音のID</param>
	/// <param name="isLoop">ループの有無 true: 無限に再生 false: 一度だけ再生</param>
	public void PlaySeVo(SeVoId id, bool isLoop = false)
	{
		if (!dataManager.optionData.isSoundOn) {
			return;
		}
		
		AudioSource seVo = seVos[(int)id];
		// Play restarts the source from the start; the Contains check keeps each source in the
		// list at most once.
		seVo.loop = isLoop;
		seVo.Play();
		if (!currentSeVoList.Contains(seVo)) {
			currentSeVoList.Add(seVo);
		}
	}
	#endregion

	#region pause
	/// <summary>
	/// 全ての音を休止する
	/// </summary>
	public void PauseAll()
	{
		PauseBgmJgl();
		PauseSeVo();
	}
	
	/// <summary>
	/// BGM JGLを休止する
	/// </summary>
	public void PauseBgmJgl()
	{
		isPauseingBgmJgl = true;
		if (currentBgmJgl != null) {
			currentBgmJgl.Pause();
		}
	}

	/// <summary>
	/// SE VOを休止する
	/// </summary>
	public void PauseSeVo()
	{
		isPauseingSeVo = true;
		foreach (AudioSource currentSeVo  in currentSeVoList) {
			currentSeVo.Pause();
		}
	}
	#endregion

	#region restart
	/// <summary>
	/// 全ての休止中の音を再開する
	/// </summary>
	public void RestartAll()
	{
		RestartBgmJgl();
		RestartSeVo();
	}
	
	/// <summary>
	/// 休止中のBGM JGLを再開する
	/// </summary>
	public void RestartBgmJgl()
	{
		isPauseingBgmJgl = false;
		if (currentBgmJgl != null) {
			currentBgmJgl.Play();
		}
	}
	
	/// <summary>
	/// 休止中のSE VOを再開する
	/// </summary>
	public void RestartSeVo()
	{
		isPauseingSeVo = false;
		foreach (AudioSource currentSeVo  in currentSeVoList) {
			currentSeVo.Play();
		}
	}
	#endregion

	#region stop
	/// <summary>
	/// 全ての音の停止
	/// </summary>
	public void StopAll()
	{
		StopBgmJgl();
		StopSeVo();
	}
	
	/// <summary>
	/// BGM JGLの停止
	/// </summary>
	public void StopBgmJgl()
	{
		if (currentBgmJgl != null) {
			currentBgmJgl.Stop();
			currentBgmJgl = null;
		}
	}
	
	/// <summary>
	/// SE VOのループをストップ
	/// </summary>
	public void StopSeVoLoop()
	{
		// This only clears the loop flag, so each looping source ends after its current pass, and
		// Update then drops it from the list.
		foreach (AudioSource seVo in currentSeVoList) {
			seVo.loop = false;
		}
	}
	
	/// <summary>
	/// SE VOの停止
	/// </summary>
	public void StopSeVo()
	{
		foreach (AudioSource currentSeVo  in currentSeVoList) {
			currentSeVo.Stop();
		}
		currentSeVoList.Clear();
	}
	#endregion

	#region fadein, fadeout
	/// <summary>
	/// フェードアウトの開始
	/// </summary>
	public void StartFadeOut()
	{
		// The two flags exclude each other, so starting one fade cancels the other part way; both
		// act on AudioListener.volume, not on single sources.
		isFadeOut = true;
		isFadeIn = false;
	}
	
	/// <summary>
	/// フェードインの開始
	/// </summary>
	public void StartFadeIn()
	{
		isFadeOut = false;
		isFadeIn = true;
	}
	#endregion
	#endregion

	/// <summary>
	/// BGMが再生中かどうか
	/// </summary>
	/// <returns>true: 再生中 false: 休止中</returns>
	public bool IsPlayingBgmJgl() {
		if (currentBgmJgl == null) {
			return false;
		}
		return currentBgmJgl.isPlaying;
	}

	#region volume settiong
	/// <summary>
	/// 全ての音量の設定
	/// </summary>
	/// <param name="volume">音量</param>
	public void SetListnerVolume(float volume)
	{
		AudioListener.volume = volume;
	}
	
	/// <summary>
	/// 全ての音量の取得
	/// </summary>
	/// <returns>The volume.</returns>
	public float GetListnerVolume()
	{
		return AudioListener.volume;
	}
	
	/// <summary>
	/// 再生中のサウンドの音量を個別に設定する
	/// </summary>
	/// <param name="volume">音量</param>
	public void SetAudioSourceVolume(float volume)
	{
		SetBgmJglsVolume(volume);
		SetSeVosVolume(volume);
	}
	
	/// <summary>
	/// 再生中のBGM JGLの音量を個別に設定する
	/// </summary>
	/// <param name="volume">音量</param>
	public void SetBgmJglsVolume(float volume)
	{
		// Sets every assigned source, whether it is playing or not.
		foreach (AudioSource bgmJgl in bgmJgls) {
			bgmJgl.volume = volume;
		}
	}
	
	/// <summary>
	/// 再生中のSE VOの音量を個別に設定する
	/// </summary>
	/// <param name="volume">音量</param>
	public void SetSeVosVolume(float volume)
	{
		foreach (AudioSource seVo in seVos) {
			seVo.volume = volume;
		}
	}
	#endregion
}
