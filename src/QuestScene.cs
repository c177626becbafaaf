/*
 * Shows the quest list as a vertically scrolling column of quest buttons clipped to a scissor
 * window. A two-tab menu filters the list to not-cleared or cleared quests, and a tapped quest
 * opens a detail dialog. Init builds every object and fills the list for the not-cleared tab. The
 * main menu, tab menu, quest buttons, scroller and dialog handlers only record values in fields.
 * Proc runs a state machine that reads those fields, rebuilds the list when the tab changes and
 * steps through the dialog and scene-change states, while PostProc moves the scroll bar to the
 * scroll offset and clears the recorded touch.
 */
using UnityEngine;
using System;

public class QuestScene : AbstractScene
{
	#region 定値

	/// <summary>
	/// Scissor window in game units; SCISSOR_HEIGHT is the visible list height, used for the clip
	/// rectangle, the scroll limit and the scroll bar size.
	/// </summary>
	private const float SCISSOR_X								= 0.0f;
	private const float SCISSOR_Y								= -169.0f;
	private const float SCISSOR_WIDTH							= 480.0f;
	private const float SCISSOR_HEIGHT							= 476.0f;

	/// <summary>
	/// Each quest button takes SCROLL_CONTENTS_HEIGHT plus SCROLL_CONTENTS_LINE_SPACE, a row pitch
	/// of 128 units.
	/// </summary>
	private const float SCROLL_CONTENTS_HEIGHT					= 118.0f;
	private const float SCROLL_CONTENTS_LINE_SPACE				= 10.0f;

	private const float SCROLL_BAR_X							= 471.5f;
	private const float SCROLL_BAR_Y							= -180.0f;

	/// <summary>
	/// Length of track the scroll bar can travel over; the bar's own height is subtracted from it
	/// when the bar is positioned.
	/// </summary>
	private const float SCROLL_BAR_MOBABLE_HEIGHT				= 454.0f;

	/// <summary>
	/// TabMenuEventHandler stores the tab index directly as the filter type, so tab 0 means not
	/// cleared and tab 1 means cleared.
	/// </summary>
	private const int TYPE_NOT_CLEARED							= 0;
	private const int TYPE_CLEARED								= 1;

	/// <summary>
	/// Layer given to the scissor copies of the fades and to the quest dialog.
	/// </summary>
	private const int MASK_LAYER								= 15;

	#endregion

	/// <summary>
	/// ボタン
	/// </summary>
	private enum Button
	{
		NONE,		// なし
		ITEM,		// クエストアイテム
		CLOSE		// 閉じる
	}

	private enum State
	{
		INIT,
		FADE_OPEN,
		MAIN_INIT,
		MAIN,
		SHOW_DIALOG_INIT,
		SHOW_DIALOG,
		SHOW_DIALOG_FINAL,
		CHANGE_SCENE_INIT,
		CHANGE_SCENE
	}

	private GameData gameData								= null;

	private FadeObject sceneFade							= null;
	/// <summary>
	/// Each fade has a second copy on MASK_LAYER, and Proc opens and closes the two copies
	/// together.
	/// </summary>
	private FadeObject scissorSceneFade						= null;

	private FadeObject dialogFade							= null;
	private FadeObject scissorDialogFade					= null;

	private SmoothScrollObject scroller						= null;
	private ScrollBar scrollBar								= null;

	private QuestDialog questDialog							= null;

	/// <summary>
	/// Set by ContentsEventHandler or ButtonEventHandler and cleared in PostProc after each Proc
	/// pass, so a touch the current state does not handle is dropped.
	/// </summary>
	private Button touched									= Button.NONE;

	/// <summary>
	/// Becomes non-null once the main menu asks for another scene; MAIN checks it before anything
	/// else.
	/// </summary>
	private AbstractScene nextScene							= null;

	/// <summary>
	/// type is the filter the list was built with and nextType is the tab last chosen; MAIN
	/// rebuilds the list whenever they differ.
	/// </summary>
	private int type										= TYPE_NOT_CLEARED;
	private int nextType									= TYPE_NOT_CLEARED;

	private int selectedQuestId								= 0;

	protected override void Init()
	{
		// debugStep is a progress marker that is stepped after each creation step, so its value
		// shows how far Init got.
		debugStep = 90000;

		// ソフトウェアキーボードでダイアログ入力
		inputManager.SetSissorDialogFlg(true);

		// ゲームデータ参照
		gameData = dataManager.gameData;

		// シーンフェード
		debugStep++;
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		sceneFade.CloseImmediately();
		StackAutoRelease(sceneFade);

		// シーンフェードシザー
		debugStep++;
		scissorSceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		Utils.SetRenderersLayer(scissorSceneFade.transform, MASK_LAYER);
		scissorSceneFade.CloseImmediately();
		StackAutoRelease(scissorSceneFade);

		// ダイアログフェード
		debugStep++;
		dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
		StackAutoRelease(dialogFade);

		// ダイアログフェードシザー
		debugStep++;
		scissorDialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
		Utils.SetRenderersLayer(scissorDialogFade.transform, MASK_LAYER);
		StackAutoRelease(scissorDialogFade);

		// シーンタイトル
		debugStep++;
		GameObject sceneTitle = Utils.InstantiatePrefab("SceneTitles/QuestSceneTitle", "Layers/Layer8");
		StackAutoRelease(sceneTitle);

		// メインメニュー
		debugStep++;
		MainMenu mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(new MainMenu.EventHandler(MainMenuEventHandler));
		mainMenu.SetPage(MainMenu.Page.QUEST);
		StackAutoRelease(mainMenu);

		// 背景
		debugStep++;
		GameObject bg = Utils.InstantiatePrefab("Bg/LaboratoryBg", "Layers/Layer15");
		bg.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_labo_01.img");
		StackAutoRelease(bg);

		// ウインドウ
		debugStep++;
		GameObject window = Utils.InstantiatePrefab("QuestScene/QuestWindow", "Layers/Layer10");
		StackAutoRelease(window);

		// タブメニュー
		debugStep++;
		TabMenu tabMenu = Utils.InstantiatePrefabComponent<TabMenu>("QuestScene/QuestTabMenu", "Layers/Layer8");
		tabMenu.SetInfo(soundManager);
		tabMenu.RegisterCollectEventHandler(new TabMenu.TabButtonEventHandler(TabMenuEventHandler));
		StackAutoRelease(tabMenu);

		// スクロールリスト初期化
		debugStep++;

		// Both start equal, so MAIN does not rebuild the list that the next steps build.
		type = nextType = TYPE_NOT_CLEARED;

		// スクロールリストオブジェクト生成
		debugStep++;
		scroller = Utils.InstantiatePrefabComponent<SmoothScrollObject>("QuestScene/QuestScroller", "Layers/Layer9");
		// The raw scroll handler disables item taps when a drag begins, and the smooth scroll
		// handler re-enables them when the motion ends.
		scroller.RegisterEventHandler(new ScrollObject.EventHandler(ScrollEventHandler));
		scroller.RegisterEventHandler(new SmoothScrollObject.EventHandler(SmoothScrollEventHandler));
		StackAutoRelease(scroller);

		// スクロールリスト内容設定
		debugStep++;
		SetScrollContents(scroller, type);

		// スクロールバー生成
		debugStep++;
		// The bar is made only when the contents are taller than the window, which also keeps
		// UpdateScrollBar from dividing by a zero maxLimitY.
		if(scroller.maxLimitY > 0.0f)
		{
			scrollBar = CreateScrollBar(scroller);
		}

		// マスクカメラ生成
		debugStep++;
		Camera mask = Utils.InstantiatePrefabComponent<Camera>("Commons/ScissorScrollerCamera");
		mask.transform.position = Camera.main.transform.position;
		mask.orthographicSize = Camera.main.orthographicSize;
		Scissor scissor = mask.GetComponent<Scissor>();
		// scale is the screen height in game units, taking gameScreen.width as the screen width;
		// for a 640x960 screen and a width of 480 it is 960 / 640 * 480 = 720.
		float scale = (float)Screen.height / Screen.width * gameScreen.width;
		float x = SCISSOR_X / scale;
		// The rect is in viewport fractions measured from the bottom: y is the distance from the
		// screen bottom to the window's lower edge divided by scale, height is 476 / scale, and
		// width 1 spans the whole screen.
		float y = (scale - (gameScreen.height - gameScreen.requireHeight - SCISSOR_Y + SCISSOR_HEIGHT)) / scale;
		float width = 1.0f;
		float height = SCISSOR_HEIGHT / scale;
		scissor.scissorRect = new Rect(x, y, width, height);
		scissor.PreRender();
		StackAutoRelease(mask);

		// ボタン変数初期化
		debugStep++;
		touched = Button.NONE;

		// 初期ステートを設定
		SetNextState(State.INIT);

		// ステップフラグを次の担当者のレンジに進める
		debugStep++;
	}

	/// <summary>
	/// スクロールリスト内容設定
	/// </summary>
	private void SetScrollContents(SmoothScrollObject scroller, int type)
	{
		// クエストインデックステーブル
		int[] table = dataManager.GetQuestIndexTable();

		// コンテンツ 1個分の間隔
		float locationY = SCROLL_CONTENTS_HEIGHT + SCROLL_CONTENTS_LINE_SPACE;

		// 表示クエスト数
		int showNumber = 0;

		// クエスト数ループ
		for(int n = 0; n < table.Length; n++)
		{
			// Quests are placed in table order, and only those whose state matches the tab are
			// kept; placement uses showNumber rather than n, so skipped quests leave no gaps.
			int id = table[n];	// クエスト ID
			int state = gameData.GetQuestState(id);

			// 絞り込みタブに合致しないクエスト番号はスキップ
			if(type == TYPE_NOT_CLEARED)
			{
				if(state != (int)QuestInfo.State.NOT_CLEAR)
				{
					continue;
				}
			}
			else
			{
				if(state != (int)QuestInfo.State.CLEAR)
				{
					continue;
				}
			}

			QuestInfo info = dataManager.GetQuestInfo(id);	// クエスト情報

			// アイテム生成 & 設定
			QuestButton item = Utils.InstantiatePrefabComponent<QuestButton>("QuestScene/QuestButton", scroller.target);
			string[] subDescriptions = info.GetSubDescriptions();
			// When a quest has sub-descriptions, they replace its regular descriptions on the
			// button.
			if(subDescriptions != null)
			{
				item.SetInfo(id, info.title, subDescriptions, info.GetAllRewardText(dataManager));
			}
			else
			{
				item.SetInfo(id, info.title, info.GetDescriptions(dataManager), info.GetAllRewardText(dataManager));
			}
			item.RegisterEventHandler(new QuestButton.EventHandler(ContentsEventHandler));
			// The k-th kept item moves down by 5 + 128 * k units, so the third kept quest (k = 2)
			// sits at -261.
			item.transform.Translate(0.0f, -(5.0f + locationY * showNumber), 0.0f);

			showNumber++;	// 表示クエスト数
		} // クエスト数ループ終了

		// The scroll limit is the list height that overflows the window: 5 quests give 5 * 128 -
		// 476 = 164, while 3 quests give 384 - 476, which is clamped to 0.
		scroller.maxLimitY = Mathf.Max(0.0f, showNumber * locationY - SCISSOR_HEIGHT);
		// With nothing to scroll, the scroller's collider is turned off, so the list cannot be
		// dragged.
		scroller.collider.enabled = (scroller.maxLimitY > 0.0f);
	}

	/// <summary>
	/// スクロールバー生成
	/// </summary>
	private ScrollBar CreateScrollBar(SmoothScrollObject scroller)
	{
		ScrollBar scrollBar = Utils.InstantiatePrefabComponent<ScrollBar>("Commons/ScrollBar", "Layers/Layer8");
		scrollBar.transform.Translate(SCROLL_BAR_X, SCROLL_BAR_Y, 0.0f);
		// Bar height is the track scaled by the visible fraction of the list: with maxLimitY at
		// 164, 454 * 476 / 640 is about 337.7.
		scrollBar.SetHeight(SCROLL_BAR_MOBABLE_HEIGHT * SCISSOR_HEIGHT / (scroller.maxLimitY + SCISSOR_HEIGHT));
		return scrollBar;
	}

	/// <summary>
	/// scrollBar is destroyed here because it is never passed to StackAutoRelease, since a new one
	/// is made on each tab change; the dialog input flag turned on in Init is turned off again.
	/// </summary>
	protected override void Dispose()
	{
		// スクロールバー
		Utils.Destroy(scrollBar);
		
		// ソフトウェアキーボードでダイアログ入力解除
		inputManager.SetSissorDialogFlg(false);
	}

	private void MainMenuEventHandler(AbstractScene nextScene)
	{
		this.nextScene = nextScene;
	}

	/// <summary>
	/// Only stores the next filter; the list is rebuilt later in MAIN.
	/// </summary>
	private void TabMenuEventHandler(int index)
	{
		nextType = index;
	}

	/// <summary>
	/// Records the tapped quest; SHOW_DIALOG_INIT reads selectedQuestId to fill the dialog.
	/// </summary>
	private void ContentsEventHandler(int id)
	{
		selectedQuestId = id;
		touched = Button.ITEM;
	}

	/// <summary>
	/// Only ENDED touches count, and the button id is cast to Button, which is why the dialog's
	/// close button is given the id CLOSE.
	/// </summary>
	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		switch(touchEvent)
		{
		case ButtonObject.TouchEvent.ENDED:
		{
			touched = (Button)buttonObject.id;
		}
		break;
		}	// touchEvent
	}

	private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent)
	{
		switch(scrollEvent)
		{
		case ScrollObject.ScrollEvent.BEGAN:
		{
			// Turns off taps on every quest button while a drag is in progress, so a drag is not
			// taken as a tap.
			SetContentsCollidersEnabled(false);
		}
		break;
		case ScrollObject.ScrollEvent.ENDED:
		{
		}
		break;
		}	// scroll event
	}

	private void SmoothScrollEventHandler(SmoothScrollObject.SmoothScrollEvent smoothScrollEvent)
	{
		switch(smoothScrollEvent)
		{
		case SmoothScrollObject.SmoothScrollEvent.ENDED:
		{
			// Taps come back only when the smooth scroll finishes, because the ScrollEvent ENDED
			// case does nothing.
			SetContentsCollidersEnabled(true);
		}
		break;
		}	// smooth scroll event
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
			// While the scene manager is still unloading, the state stays FADE_OPEN and the check
			// is retried on the next pass.
			if(!sceneManager.IsUnloading)
			{
				// シーン BGM を設定
				soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);

				sceneFade.Open(true);
				EnqueueWait(sceneFade);

				scissorSceneFade.Open(true);
				EnqueueWait(scissorSceneFade);

				SetNextState(State.MAIN_INIT);
			}
		}
		break;
		case State.MAIN_INIT:
		{
			SetNextState(State.MAIN);
		}
		// MAIN_INIT falls straight into MAIN in the same pass.
		goto case State.MAIN;
		case State.MAIN:
		{
			// A scene change requested by the main menu takes priority over tab changes and quest
			// taps.
			if(nextScene != null)
			{
				SetNextState(State.CHANGE_SCENE_INIT);	// 共通遷移モーションへ
			}
			else
			{
				// フィルタリング
				if(type != nextType)
				{
					// 現在のタブを設定
					type = nextType;

					// スクロールリスト初期化
					scroller.Reset();

					// スクロールリスト内のクエストオブジェクトを削除
					foreach(Transform transform in scroller.target)
					{
						// Each child of scroller.target is a quest button created by
						// SetScrollContents.
						Utils.Destroy(transform);
					}

					// スクロールリスト内容設定
					SetScrollContents(scroller, type);

					// スクロールバーを削除
					Utils.Destroy(scrollBar);
					// Set to null so that PostProc stops updating a bar when the new list fits the
					// window.
					scrollBar = null;

					// スクロールバー生成
					if(scroller.maxLimitY > 0.0f)
					{
						scrollBar = CreateScrollBar(scroller);
					}
				}

				// Only ITEM is handled here; CLOSE is produced only by the dialog's button.
				switch(touched)
				{
				case Button.ITEM:
				{
					// クエストアイテムタッチ音
					soundManager.PlaySeVo(SeVoId.SE_OPEN, false);

					// ダイアログ表示へ
					SetNextState(State.SHOW_DIALOG_INIT);
				}
				break;
				}	// touched
			}
		}
		break;
		case State.SHOW_DIALOG_INIT:
		{
			// ダイアログフェード
			dialogFade.Close();
			EnqueueWait(dialogFade);

			// ダイアログフェードシザー
			scissorDialogFade.Close();
			EnqueueWait(scissorDialogFade);

			// クエストダイアログ生成
			questDialog = Utils.InstantiatePrefabComponent<QuestDialog>("Commons/QuestDialog", "Layers/Layer4");
			// The close button is created with id CLOSE and routed to ButtonEventHandler, and
			// whether the list shows cleared quests is passed on to the dialog.
			questDialog.SetInfo(dataManager, selectedQuestId,
				"SystemButtons/CloseButton", (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler),
				type == TYPE_CLEARED, true);
			if(type == TYPE_CLEARED)
			{
				// For cleared quests, the dialog's stamp is put straight into its closed state.
				questDialog.stamp.CloseImmediately();
			}
			// Moves the dialog onto MASK_LAYER, the same layer as the scissor fade copies.
			Utils.SetRenderersLayer(questDialog.transform, MASK_LAYER);
			questDialog.Open();
			EnqueueWait(questDialog);

			SetNextState(State.SHOW_DIALOG);
		}
		break;
		case State.SHOW_DIALOG:
		{
			// Only CLOSE is handled while the dialog is shown, so taps on the list underneath do
			// nothing.
			switch(touched)
			{
			case Button.CLOSE:
			{
				// 閉じる音
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);

				// ダイアログフェード
				dialogFade.Open(true);
				EnqueueWait(dialogFade);

				// ダイアログフェードシザー
				scissorDialogFade.Open(true);
				EnqueueWait(scissorDialogFade);

				// クエストダイアログを閉じる
				questDialog.Close();
				EnqueueWait(questDialog);

				// The dialog object is destroyed in a separate state, after its close has been
				// queued here.
				SetNextState(State.SHOW_DIALOG_FINAL);
			}
			break;
			}	// touchd
		}
		break;
		case State.SHOW_DIALOG_FINAL:
		{
			// クエストダイアログ削除
			Utils.Destroy(questDialog);

			// Returns to the list through MAIN_INIT, keeping the current tab.
			SetNextState(State.MAIN_INIT);
		}
		break;
		case State.CHANGE_SCENE_INIT:
		{
			sceneFade.Close();
			EnqueueWait(sceneFade);

			scissorSceneFade.Close();
			EnqueueWait(scissorSceneFade);

			SetNextState(State.CHANGE_SCENE);
		}
		break;
		case State.CHANGE_SCENE:
		{
			// Reached only after CHANGE_SCENE_INIT has queued both scene fades to close.
			sceneManager.ChangeScene(nextScene);
		}
		break;
		}
	}

	protected override void PostProc()
	{
		// 基底クラスのポスト プロシージャ
		base.PostProc();

		// scrollBar is null whenever the list fits the window.
		if(scrollBar != null)
		{
			UpdateScrollBar();
		}

		// ボタン変数リセット
		touched = Button.NONE;
	}

	private void UpdateScrollBar()
	{
		// スクロールバー Y 座標
		float locationY = SCROLL_BAR_Y - (SCROLL_BAR_MOBABLE_HEIGHT - scrollBar.height) * scroller.target.localPosition.y / scroller.maxLimitY;
		// Only y changes; x and z keep the bar's current values.
		scrollBar.transform.position = new Vector3(scrollBar.transform.position.x, locationY, scrollBar.transform.position.z);
	}

	private void SetContentsCollidersEnabled(bool enabled)
	{
		// Applies to each quest button directly under scroller.target.
		foreach(Transform transform in scroller.target)
		{
			Utils.SetCollidersEnabled(transform, enabled);
		}
	}
}
