/*
 * Builds the main screen in Init: the fade, the menu, the floor and tree background and the cage,
 * taken from the saved GameData and each registered for auto-release. Proc then steps through
 * INIT, FADE_OPEN, MAIN, CHANGE_SCENE_INIT and CHANGE_SCENE. Each fade is followed by a queued
 * wait so the next state runs only after it ends. A menu choice only records the target scene, and
 * MAIN picks it up on a later Proc.
 */
using UnityEngine;
using System;

/// <summary>
/// メイン画面 (檻を背景にメインメニュー)
/// </summary>
public class MainScene : AbstractScene
{
	private enum State
	{
		INIT,
		FADE_OPEN,
		MAIN,
		CHANGE_SCENE_INIT,
		CHANGE_SCENE
	}

	private GameData gameData								= null;

	private FadeObject sceneFade							= null;

	private AbstractScene nextScene							= null;

	protected override void Init()
	{
		// Each setup step adds one to debugStep, so 30002 means the main menu step was reached and
		// Init ends at 30005.
		debugStep = 30000;

		// ゲームデータ参照
		gameData = dataManager.gameData;

		// シーンフェード
		debugStep++;
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		// Because the fade starts closed, the scene first appears through the FADE_OPEN animation.
		sceneFade.CloseImmediately();
		StackAutoRelease(sceneFade);

		// メインメニュー
		debugStep++;
		MainMenu mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(new MainMenu.EventHandler(MainMenuEventHandler));
		mainMenu.SetPage(MainMenu.Page.MAIN);
		StackAutoRelease(mainMenu);

		// 床と木
		debugStep++;
		FloorTreeBg floorTreeBg = Utils.InstantiatePrefabComponent<FloorTreeBg>("Bg/FloorTreeBg", "Layers/Layer13");
		floorTreeBg.SetInfo(gameData.floorId, gameData.treeId);
		StackAutoRelease(floorTreeBg);

		// 檻
		debugStep++;
		CageBg cageBg = Utils.InstantiatePrefabComponent<CageBg>("Bg/CageBg", "Layers/Layer14");
		cageBg.SetInfo(dataManager.GetCageInfo(gameData.cageId));
		StackAutoRelease(cageBg);

		// 初期ステートを設定
		SetNextState(State.INIT);

		// ステップフラグを次の担当者のレンジに進める
		debugStep++;
	}

	protected override void Dispose()
	{
	}

	/// <summary>
	/// メニューで選ばれたシーンを覚えておき、MAIN でフェードアウトを始める
	/// </summary>
	private void MainMenuEventHandler(AbstractScene nextScene)
	{
		this.nextScene = nextScene;
	}

	protected override void Proc(Enum state)
	{
		debugState = ((State)state).ToString();

		switch((State)state)
		{
		case State.INIT:
		{
			SetNextState(State.FADE_OPEN);
		}
		break;
		case State.FADE_OPEN:
		{
			// Until unloading finishes, the state stays FADE_OPEN and this check repeats on every
			// Proc.
			if(!sceneManager.IsUnloading)
			{
				// シーン BGM を設定
				soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);

				sceneFade.Open(true);
				EnqueueWait(sceneFade);

				SetNextState(State.MAIN);
			}
		}
		break;
		case State.MAIN:
		{
			if(nextScene != null)
			{
				SetNextState(State.CHANGE_SCENE_INIT);	// 共通遷移モーションへ
			}
		}
		break;
		case State.CHANGE_SCENE_INIT:
		{
			sceneFade.Close();
			EnqueueWait(sceneFade);

			SetNextState(State.CHANGE_SCENE);
		}
		break;
		case State.CHANGE_SCENE:
		{
			// The state is not advanced here, so each later Proc call repeats ChangeScene.
			sceneManager.ChangeScene(nextScene);
		}
		break;
		}
	}
}
