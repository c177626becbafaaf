/*
 * Keeps a stack of AbstractScene objects and applies changes at the start of Update: pending pops
 * first, then one pending change or push, and only then ProcScene on the top scene. ChangeScene,
 * PushScene and PopScene only record a request, so calls made inside ProcScene take effect on the
 * next Update. A second ChangeScene or PushScene before Update replaces the first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// シーンを管理するクラス
/// </summary>
public class SceneManager : MonoBehaviour
{
	private const int UNLOAD_UNUSED_ASSET_COUNT = 0;
	
	private Stack<AbstractScene> sceneStack;
	
	private AbstractScene nextScene;
	
	private bool clearFlg;
	private int popCount;
	
	private int unloadCounter;
	private bool isUnloading;
	private bool forceUnloadFlg;
	
	public bool IsUnloading {
		get {return isUnloading;}
	}

	void Awake()
	{
		sceneStack = new Stack<AbstractScene>();
		
		ChangeScene(new InitScene());
	}
	
	void OnApplicationPause(bool pause)
	{
		if (sceneStack.Count == 0) {
			return;
		}
		if (pause) {
			sceneStack.Peek().OnPause();
		} else {
			sceneStack.Peek().OnResume();
		}
	}

	/// <summary>
	/// シーンを変更する
	/// </summary>
	/// <param name="nextScene">遷移するシーン</param>
	public void ChangeScene(AbstractScene nextScene)
	{
		this.nextScene = nextScene;
		clearFlg = true;
	}

	/// <summary>
	/// シーンを上乗せする
	/// </summary>
	/// <param name="nextScene">遷移するシーン</param>
	public void PushScene(AbstractScene nextScene)
	{
		this.nextScene = nextScene;
		clearFlg = false;
	}

	/// <summary>
	/// シーンを外す
	/// </summary>
	/// <param name="popCount">削除するシーンの数</param>
	public void PopScene(int popCount = 1)
	{
		this.popCount = popCount;
	}

	void Update()
	{
		bool isUpdated = false;
		
		// Popping more scenes than the stack holds makes Stack.Pop throw; only the scene left on
		// top after the last pop gets PoppedUp.
		while (popCount > 0) {
			isUpdated = true;
			
			sceneStack.Pop().DisposeScene();
			popCount--;
			
			if (popCount == 0 && sceneStack.Count != 0) {
				sceneStack.Peek().PoppedUp();
			}
		}
		
		if (nextScene != null) {
			if (sceneStack.Count != 0) {
				isUpdated = true;
				
				// A change disposes every stacked scene before the new one starts; a push keeps
				// them and tells only the current top that it was pushed down.
				if (clearFlg) {
					clearFlg = false;
					
					//全部破棄
					foreach (AbstractScene scene in sceneStack) {
						scene.DisposeScene();
					}
					sceneStack.Clear();
				} else {
					//下に積まれる
					sceneStack.Peek().PushedDown();
				}
			}
			
			nextScene.InitScene();
			sceneStack.Push(nextScene);
			nextScene = null;
		}
		
		if (isUpdated) {
			unloadCounter++;
			// The force flag is checked only on frames that changed the stack. With the count at
			// 0, such a frame always unloads anyway, because the counter is at least 1 after the
			// increment.
			if (forceUnloadFlg || unloadCounter >= UNLOAD_UNUSED_ASSET_COUNT) {
				forceUnloadFlg = false;
				unloadCounter = 0;
				_UnloadUnusedAssets();
			}
		}
		
		//初期状態の場合
		if (sceneStack.Count == 0) {
			return;
		}
		
		sceneStack.Peek().ProcScene();
	}
	
	/// <summary>
	/// 不要なオブジェクトを開放する
	/// メモリを大幅に開放するのには向かない
	/// </summary>
	public void UnloadUnusedAssets()
	{
		forceUnloadFlg = true;
	}
	
	private void _UnloadUnusedAssets()
	{
		isUnloading = true;
		StartCoroutine("Unload");
	}
	
	private IEnumerator Unload()
	{
		AsyncOperation asyncOperation = Resources.UnloadUnusedAssets();
		
		while (!asyncOperation.isDone) {
			yield return asyncOperation;
		}
		
		isUnloading = false;
	}
}
