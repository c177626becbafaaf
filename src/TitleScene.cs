/*
 * Shows the title screen: a full-screen touch area that leads to the main scene, a blinking
 * prompt, link and promotion buttons, and a queue of new-package notices that are each shown once.
 * Init builds the objects and stores a coroutine in thread, which Proc advances by one step each
 * pass. Button handlers only record the touched button; Proc's state machine acts on it and
 * PostProc clears it. Notices already shown are remembered as bits in a PlayerPrefs integer, and
 * HasNewPackage both tests for an unshown released notice and records which one to show next in
 * currentNewPackage.
 */
using UnityEngine;
using System;
using System.Collections;

public class TitleScene : AbstractScene
{
	/// <summary>
	/// 新着パッケージ通知済みのビットフラグ格納に使うキー
	/// </summary>
	public const string PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1		= "jp.co.lanvivia.oyaji.newpackageflg1";

	/// <summary>
	/// Positions in game units, applied with Transform.Translate after each button is created.
	/// </summary>
	private const float PLAY_MORE_BUTTON_POSITION_X				=  80.0f;
	private const float PLAY_MORE_BUTTON_POSITION_Y				= -585.0f;

	private const float REVIEW_BUTTON_POSITION_X				= 240.0f;
	private const float REVIEW_BUTTON_POSITION_Y				= -585.0f;

	private const float TWITTER_BUTTON_POSITION_X				= 400.0f;
	private const float TWITTER_BUTTON_POSITION_Y				= -585.0f;

	private const float TITLE_BUTTON_POSITION_X					= 250.0f;
	private const float TITLE_BUTTON_POSITION_Y					= -250.0f;

	private const float DOCCHI_BUTTON_POSITION_X				= 245.0f;
	private const float DOCCHI_BUTTON_POSITION_Y				= -395.0f;

	private const float VS_BUTTON_POSITION_X					= 293.0f;
	private const float VS_BUTTON_POSITION_Y					= -475.0f;

	private const float TITLE_BACK_SHEET_POSITION_X				= 240.0f;
	private const float TITLE_BACK_SHEET_POSITION_Y				= -520.0f;

	private const float GAME_FEAT_BUTTON_POSITION_X				= 110.0f;
	private const float GAME_FEAT_BUTTON_POSITION_Y				= -475.0f;

	private const float GAME_FEAT_KANOJYO_BUTTON_POSITION_X		= 373.0f;
	private const float GAME_FEAT_KANOJYO_BUTTON_POSITION_Y		= -475.0f;
	
	/// <summary>
	/// ボタン
	/// </summary>
	private enum Button
	{
		/// <summary>
		/// These values serve as button ids and are cast back in ButtonEventHandler; DOCCHI, VS and
		/// BG_SHEET are assigned in createPromotionResource.
		/// </summary>
		NONE,			// なし
		SCREEN,			// 画面そのもの
		PLAY_MORE,		// あそびにもっと誘導ボタン
		REVIEW,			// レビュー誘導ボタン
		TWITTER,		// Twitterボタン
		CLOSE,			// 閉じる
		GAMEFEAT,		// ゲームフィートボタン
		DOCCHI,			// どっち？ボタン
		KANOJYO,		// 彼女ボタン
		VS,				// VSボタン
		BG_SHEET,		// BGシートボタン
	}

	private enum State
	{
		INIT,
		FADE_OPEN,
		MAIN_INIT,
		MAIN,
		NEW_PACKAGE_MESSAGE_INIT,
		NEW_PACKAGE_MESSAGE,
		NEW_PACKAGE_MESSAGE_FINAL,
		CHANGE_SCENE_INIT,
		CHANGE_SCENE
	}

	private FadeObject sceneFade				= null;

	private FadeObject dialogFade				= null;
	private SystemDialog systemDialog			= null;

	private AlphaBlinkAnimation blinkAnimation	= null;

	private Button touched						= Button.NONE;

	private AbstractScene nextScene				= null;

	/// <summary>
	/// Index of the notice being shown; HasNewPackage writes it, and Proc reads it both to build
	/// the dialog and to set its bit.
	/// </summary>
	private int  currentNewPackage				= 0;

	/// <summary>
	/// Coroutine from GetAPWallImageInfo, stepped by hand in Proc and set to null once it finishes.
	/// </summary>
	private IEnumerator thread;
	
	private void createPromotionResource()
	{
		// Adds the background sheet and two extra menu buttons; it is called only from
		// GetAPWallImageInfo after the image downloads without error.
		TitleMenuButton _bgSheet = Utils.InstantiatePrefabComponent<TitleMenuButton>("TitleScene/TitleBgSheet", "Layers/Layer9");
		_bgSheet.buttonObject.id = (int)Button.BG_SHEET;
		_bgSheet.transform.Translate(TITLE_BACK_SHEET_POSITION_X, TITLE_BACK_SHEET_POSITION_Y, 0.0f);
		StackAutoRelease(_bgSheet);

		debugStep++;
		TitleMenuButton _docchiButton = Utils.InstantiatePrefabComponent<TitleMenuButton>("TitleScene/TitleMenuDocchi", "Layers/Layer5");
		_docchiButton.SetInfo("どっちなの！？");
		_docchiButton.buttonObject.id = (int)Button.DOCCHI;
		_docchiButton.transform.Translate(DOCCHI_BUTTON_POSITION_X, DOCCHI_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(_docchiButton);
		
		debugStep++;
		TitleMenuButton _vsButton =  Utils.InstantiatePrefabComponent<TitleMenuButton>("TitleScene/Vs", "Layers/Layer5");
		_vsButton.buttonObject.id = (int)Button.VS;
		_vsButton.transform.Translate(VS_BUTTON_POSITION_X, VS_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(_vsButton);
		debugStep++;
	}

	protected override void Init()
	{
		// debugStep is a progress marker that is stepped through Init.
		debugStep = 20000;

		// シーンフェード生成
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		sceneFade.CloseImmediately();
		StackAutoRelease(sceneFade);

		// ダイアログフェード
		debugStep++;
		dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer3");
		StackAutoRelease(dialogFade);

		// タイトル背景
		debugStep++;
		GameObject titleBg = Utils.InstantiatePrefab("TitleScene/TitleBg", "Layers/Layer9");
		titleBg.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_title.img");
		StackAutoRelease(titleBg);

		// タイトルボタン
		debugStep++;
		ButtonObject titleButton = Utils.InstantiatePrefabComponent<ButtonObject>("TitleScene/TitleButton", "Layers/Layer9");
		// The full-screen title button reports SCREEN, which leads to the main scene from MAIN.
		titleButton.id = (int)Button.SCREEN;
		titleButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(titleButton);

		// "タッチしてはじめる" 点滅アニメーション
		debugStep++;
		blinkAnimation = Utils.InstantiatePrefabComponent<AlphaBlinkAnimation>("TitleScene/TouchToStart", "Layers/Layer5");
		StackAutoRelease(blinkAnimation);

		// あそびにもっと誘導ボタン
		debugStep++;
		TitleMenuButton playMoreButton = Utils.InstantiatePrefabComponent<TitleMenuButton>("TitleScene/TitleMenuButton", "Layers/Layer5");
		playMoreButton.SetInfo ("リイカの");
		playMoreButton.buttonObject.id = (int)Button.PLAY_MORE;
		playMoreButton.buttonObject.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		playMoreButton.transform.Translate(PLAY_MORE_BUTTON_POSITION_X, PLAY_MORE_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(playMoreButton);

		// レビュー誘導ボタン
		debugStep++;
		TitleMenuButton reviewButton = Utils.InstantiatePrefabComponent<TitleMenuButton>("TitleScene/TitleMenuButton", "Layers/Layer5");
		reviewButton.SetInfo ("レビュー");
		reviewButton.buttonObject.id = (int)Button.REVIEW;
		reviewButton.buttonObject.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		reviewButton.transform.Translate(REVIEW_BUTTON_POSITION_X, REVIEW_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(reviewButton);

		// Twitterボタン
		debugStep++;
		TitleMenuButton twitterButton = Utils.InstantiatePrefabComponent<TitleMenuButton>("TitleScene/TitleMenuButton", "Layers/Layer5");
		twitterButton.SetInfo("Twitter");
		twitterButton.buttonObject.id = (int)Button.TWITTER;
		twitterButton.buttonObject.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		twitterButton.transform.Translate(TWITTER_BUTTON_POSITION_X, TWITTER_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(twitterButton);
		
		// ゲームフィートアイコン取得
		debugStep++;
		// The shared info string is emptied before the trigger is sent, so the coroutine waits
		// until it becomes non-empty again.
		StringConst.AP_WALL_IMG_INFO = string.Empty;
		APUnityPlugin.sendTriggerID("YOUR_AP_TRIGGER_ID", "AdManager");
		// Creating the enumerator runs none of its body; Proc advances it.
		thread = GetAPWallImageInfo();

		// ゲームフィートボタン
		ButtonObject _gamefeatButton = Utils.InstantiatePrefabComponent<ButtonObject>("TitleScene/GameFeatButton", "Layers/Layer5");
		GameObject _obj = _gamefeatButton.transform.Find("Transform/Button").gameObject;
		MeshFilter _meshFilter = _obj.GetComponent<MeshFilter>();
		Vector2[] _newUV = new Vector2[4];
		_newUV[0] = new Vector2(1.0f, 1.0f);
		_newUV[1] = new Vector2(0.0f, 1.0f);
		_newUV[2] = new Vector2(0.0f, 0.0f);
		_newUV[3] = new Vector2(1.0f, 0.0f);
		// Replaces the quad's four UV coordinates; Unity requires this array to have the same
		// length as the mesh's vertex count.
		_meshFilter.mesh.uv = _newUV;
		_gamefeatButton.id = (int)Button.GAMEFEAT;
		_gamefeatButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		_gamefeatButton.transform.Translate(GAME_FEAT_BUTTON_POSITION_X, GAME_FEAT_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(_gamefeatButton);

		// ゲームフィート　彼女ボタン
		debugStep++;
		ButtonObject _gamefeatKanojyoButton = Utils.InstantiatePrefabComponent<ButtonObject>("TitleScene/GameFeatKanojyoButton", "Layers/Layer5");
		_gamefeatKanojyoButton.id = (int)Button.KANOJYO;
		_gamefeatKanojyoButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		_gamefeatKanojyoButton.transform.Translate(GAME_FEAT_KANOJYO_BUTTON_POSITION_X, GAME_FEAT_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(_gamefeatKanojyoButton);

		// ボタン変数初期化
		debugStep++;
		touched = Button.NONE;

		// 初期ステートを設定
		SetNextState(State.INIT);

		// ステップフラグを次の担当者のレンジに進める
		debugStep++;

		NativeMethod._setTopIconAdVisivliry (false);
		NativeMethod._setBannerAdVisivliry (true);
	}
	
	/// <summary>
	/// ゲームフィート画像情報取得 coroutine
	/// </summary>
	private IEnumerator GetAPWallImageInfo()
	{
		// Yields one Proc pass at a time until the info string is non-empty.
		while( string.IsNullOrEmpty( StringConst.AP_WALL_IMG_INFO ) )
		{
			yield return null;
		}
		
		// ゲームフィートボタン
		ButtonObject _gamefeatButton = Utils.InstantiatePrefabComponent<ButtonObject>("TitleScene/GameFeatButton", "Layers/Layer5");
		StackAutoRelease(_gamefeatButton);
		
		// The info is split on commas. Only a first field of "0" loads the image from the second
		// field and adds the promotion buttons. Any other value, or an image that fails to load, still
		// shows a button, but with no downloaded texture.
		string[] _info = StringConst.AP_WALL_IMG_INFO.Split(',');
		
		if( _info [0] == "0" )
		{
			// The download is checked through isDone once per pass.
			WWW _www = new WWW( _info [1] );
			while( !_www.isDone )
			{
				yield return null;
			}
		
			// On success the button gets a new material carrying the downloaded texture, and the
			// promotion buttons are added.
			if( _www.error == null )
			{
				GameObject _obj = _gamefeatButton.transform.Find("Transform/Button").gameObject;
				MeshFilter _meshFilter = _obj.GetComponent<MeshFilter>();
				Vector2[] _newUV = new Vector2[4];
				// This UV order differs from the one set in Init and is used with the downloaded
				// texture.
				_newUV[0] = new Vector2(0.0f, 0.0f);
				_newUV[1] = new Vector2(0.0f, 1.0f);
				_newUV[2] = new Vector2(1.0f, 0.0f);
				_newUV[3] = new Vector2(1.0f, 1.0f);
				_meshFilter.mesh.uv = _newUV;
				MeshRenderer _meshRenderer = _obj.GetComponent<MeshRenderer> ();
				Material _material = new Material (Shader.Find("Transparent/Diffuse"));
				_material.mainTexture = _www.texture;
				_meshRenderer.material = _material;
				createPromotionResource();
			}
			// The WWW is disposed whether or not the download failed.
			_www.Dispose();
		}

		_gamefeatButton.id = (int)Button.GAMEFEAT;
		_gamefeatButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		_gamefeatButton.transform.Translate(GAME_FEAT_BUTTON_POSITION_X, GAME_FEAT_BUTTON_POSITION_Y, 0.0f);
		// The button is activated only after it has been wired and positioned.
		_gamefeatButton.gameObject.SetActive (true);
		yield break;
	}

	protected override void Dispose()
	{
	}

	private void ButtonEventHandler(ButtonObject button, ButtonObject.TouchEvent touchEvent)
	{
		switch(touchEvent)
		{
		case ButtonObject.TouchEvent.ENDED:
		{
			// Records the id of the released button, which Proc reads on its next pass.
			touched = (Button)button.id;
		}
		break;
		}	// touchEvent
	}

	protected override void Proc(Enum state)
	{
		debugState = ((State)state).ToString();

		// The coroutine is stepped before the state switch on every pass, in every state.
		if(thread != null)
		{
			if( false == thread.MoveNext() )
				thread = null;
		}

		switch((State)state)
		{
		case State.INIT:
		{
			// BGM 停止
			soundManager.StopBgmJgl();

			SetNextState(State.FADE_OPEN);
		}
		break;
		case State.FADE_OPEN:
		{
			// Retried each pass until the scene manager has finished unloading.
			if(!sceneManager.IsUnloading)
			{
				sceneFade.Open(true);
				EnqueueWait(sceneFade);

				// A missing key reads as 0, meaning no notice has been shown yet.
				int bitFlg = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1, 0);
				// HasNewPackage also sets currentNewPackage, which NEW_PACKAGE_MESSAGE_INIT relies
				// on.
				if(HasNewPackage(bitFlg))
				{
					SetNextState(State.NEW_PACKAGE_MESSAGE_INIT);
				}
				else
				{
					SetNextState(State.MAIN_INIT);
				}
			}
		}
		break;
		case State.MAIN_INIT:
		{
			// 点滅アニメーション開始
			blinkAnimation.Play();

			SetNextState(State.MAIN);
		}
		// MAIN_INIT starts the blink and then falls into MAIN in the same pass.
		goto case State.MAIN;
		case State.MAIN:
		{
			switch(touched)
			{
			case Button.SCREEN:
			{
				// タイトルボタンタッチ音
				soundManager.PlaySeVo(SeVoId.SE_DECIDE, false);

				// メインシーンに移行
				nextScene = new MainScene();
				SetNextState(State.CHANGE_SCENE_INIT);
			}
			break;
			case Button.PLAY_MORE:
			{
				// The catalog and review links are skipped in the editor, but the Twitter link is
				// not.
				if(!Application.isEditor)
				{
					Utils.OpenURL("http://catalog.example");
				}
			}
			break;
			case Button.REVIEW:
			{
				if(!Application.isEditor)
				{
					Utils.OpenURL("http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_APP_ID&mt=8&type=Purple+Software");
				}
			}
			break;
			case Button.TWITTER:
			{
				Utils.OpenURL("https://twitter.com/example_account");
			}
			break;
			case Button.KANOJYO:
			{
				GFUnityPlugin.startWtCallback("YOUR_GF_MEDIA_ID", "MainMenu(Clone)");
			}
			break;
			case Button.GAMEFEAT:
			{
				APUnityPlugin.pushTrigger("UIInterfaceOrientationPortrait", "YOUR_AP_TRIGGER_ID", true);
				Debug.Log("---------------- APUnityPlugin.pushTrigger -------------------");
			}
			break;
			}	// touched
		}
		break;
		case State.NEW_PACKAGE_MESSAGE_INIT:
		{
			// 開く音
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);

			// ダイアログフェード
			if(dialogFade.IsOpened())
			{
				dialogFade.Close();
				EnqueueWait(dialogFade);
			}

			// 新着パッケージ情報表示メッセージ表示
			NewPackageInfo newPackageInfo = dataManager.GetNewPackageInfo(currentNewPackage);	// 新着パッケージ情報
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer2");
			systemDialog.SetContents(newPackageInfo.GetDescriptions(), newPackageInfo.characterSize, newPackageInfo.lineSpace);
			// Only a close button with id CLOSE is wired, and NONE is passed for the other slot.
			systemDialog.SetButton(null, "SystemButtons/CloseButton", (int)Button.NONE, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);

			SetNextState(State.NEW_PACKAGE_MESSAGE);
		}
		break;
		case State.NEW_PACKAGE_MESSAGE:
		{
			switch(touched)
			{
			case Button.CLOSE:
			{
				// ビットフラグ更新
				int bitFlg = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1, 0);	// ビットフラグ
				// Marks notice currentNewPackage as shown: with bitFlg 5 (bits 0 and 2) and
				// currentNewPackage 1 the result is 7, and masking the index to 0–31 keeps the
				// shift inside the int.
				bitFlg |= 1 << (currentNewPackage & 31);
				// Saved at once, so a closed notice is not shown again later.
				PlayerPrefs.SetInt(PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1, bitFlg);

				// さらにまだあったら
				if(HasNewPackage(bitFlg))
				{
					// 次の新着をダイアログに表示
					Utils.Destroy(systemDialog);
					SetNextState(State.NEW_PACKAGE_MESSAGE_INIT);
				}
				else
				{
					// 新着がもうないなら閉じるアニメーションを再生するために
					// 閉じる音
					soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);

					// ダイアログフェード
					dialogFade.Open(true);
					EnqueueWait(dialogFade);

					// システムダイアログを閉じる
					systemDialog.Close();
					EnqueueWait(systemDialog);

					SetNextState(State.NEW_PACKAGE_MESSAGE_FINAL);
				}
			}
			break;
			}	// touched
		}
		break;
		case State.NEW_PACKAGE_MESSAGE_FINAL:
		{
			// システムダイアログ削除
			Utils.Destroy(systemDialog);

			// Returns to the title through MAIN_INIT, which starts the blink again.
			SetNextState(State.MAIN_INIT);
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
			sceneManager.ChangeScene(nextScene);
		}
		break;
		}
	}

	protected override void PostProc()
	{
		// 基底クラスのポスト プロシージャ
		base.PostProc();

		// ボタン変数リセット
		touched = Button.NONE;
	}

	/// <summary>
	/// 新着パッケージがあるかチェック
	/// </summary>
	private bool HasNewPackage(int bitFlg)
	{
		// 新着パッケージ数(リリース予定日を越えているものだけ)
		int newPackageNum = dataManager.GetNewPackageInfoNum();

		// 通知済みビットフラグのチェック
		for(int i = 0; i < newPackageNum; i++)
		{
			NewPackageInfo newPackageInfo = dataManager.GetNewPackageInfo(i);		// 新着パッケージ情報
			// Unreleased entries are skipped but keep their index, so bit i always belongs to
			// entry i.
			if(!newPackageInfo.isReleased)
			{
				// リリース予定日を越えてないものは通知しない
				continue;
			}

			// With bitFlg 5 and entries 0 to 3 all released, bit 0 is set and bit 1 is clear, so
			// currentNewPackage becomes 1 and true is returned.
			int hasNotified = (bitFlg >> i) & 1;									// 通知済みチェック
			if(hasNotified == 0)
			{
				// まだ通知していないデータが見つかったのなら
				// このパッケージ情報 ID を通知する番として記録し、
				// true を返す
				currentNewPackage = i;

				return true;
			}
		}

		// 未通知の新着情報は見つからなかった
		return false;
	}
}
