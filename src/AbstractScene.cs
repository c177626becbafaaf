/*
 * Drives a scene through three calls made in order: InitScene looks up the shared managers and
 * runs the subclass Init, ProcScene is called repeatedly to advance the subclass state machine,
 * and DisposeScene tears the scene down. The current state and a FIFO queue of completion checks
 * are shared between this base and the subclass. While the check at the head of the queue is
 * unfinished, Proc is not called. Objects registered with StackAutoRelease are destroyed after
 * Dispose, newest first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// シーンの基底クラス
/// </summary>
public abstract class AbstractScene
{
	/// <summary>
	/// These references are filled by InitScene from the first matching object in the loaded scene,
	/// and stay null until it runs.
	/// </summary>
	protected DataManager dataManager;
	protected NetworkManager networkManager;
	protected SoundManager soundManager;
	protected SceneManager sceneManager;
	protected AdManager adManager;
	protected InputManager inputManager;
	protected GameScreen gameScreen;

	protected int debugStep;
	protected string debugState;

	// 現在のステート
	private Enum state;

	// アニメーション終了待ち (先頭が終わるまで次のステップに進まない)
	private Queue<Func<bool>> waitQueue = new Queue<Func<bool>>();

	// シーン破棄時に一緒に破棄するオブジェクト
	private Stack<GameObject> autoReleaseStack = new Stack<GameObject>();

	public void InitScene()
	{
		dataManager = UnityEngine.Object.FindObjectOfType<DataManager>();
		networkManager = UnityEngine.Object.FindObjectOfType<NetworkManager>();
		soundManager = UnityEngine.Object.FindObjectOfType<SoundManager>();
		sceneManager = UnityEngine.Object.FindObjectOfType<SceneManager>();
		adManager = UnityEngine.Object.FindObjectOfType<AdManager>();
		inputManager = UnityEngine.Object.FindObjectOfType<InputManager>();
		gameScreen = UnityEngine.Object.FindObjectOfType<GameScreen>();

		Init();
	}

	/// <summary>
	/// A check that already reports done is removed in the same call, so only a still-running head
	/// blocks Proc. Proc receives whatever SetNextState last stored, which is null if Init never
	/// set one.
	/// </summary>
	public void ProcScene()
	{
		// 終わったアニメーションを待ちから外す
		while(waitQueue.Count > 0 && waitQueue.Peek()())
		{
			waitQueue.Dequeue();
		}
		if(waitQueue.Count > 0)
		{
			return;
		}

		Proc(state);
		PostProc();
	}

	/// <summary>
	/// Dispose runs before the release stack is emptied, so subclass cleanup can still reach its
	/// auto-released objects.
	/// </summary>
	public void DisposeScene()
	{
		Dispose();

		// 新しいものから破棄
		while(autoReleaseStack.Count > 0)
		{
			Utils.Destroy(autoReleaseStack.Pop());
		}
	}

	public virtual void OnPause() {}
	public virtual void OnResume() {}
	public virtual void PushedDown() {}
	public virtual void PoppedUp() {}

	protected abstract void Init();
	protected abstract void Dispose();
	protected abstract void Proc(Enum state);
	protected virtual void PostProc() {}

	protected void SetNextState(Enum state)
	{
		this.state = state;
	}

	protected void EnqueueWait(FadeObject fadeObject)
	{
		waitQueue.Enqueue(() => !fadeObject.IsAnimating());
	}

	protected void EnqueueWait(SystemDialog systemDialog)
	{
		waitQueue.Enqueue(() => !systemDialog.IsAnimating());
	}

	protected void EnqueueWait(QuestDialog questDialog)
	{
		waitQueue.Enqueue(() => !questDialog.IsAnimating());
	}

	protected void StackAutoRelease(Component component)
	{
		autoReleaseStack.Push(component.gameObject);
	}

	protected void StackAutoRelease(GameObject gameObject)
	{
		autoReleaseStack.Push(gameObject);
	}
}
