/*
 * Brings local resource files up to date before the title scene starts, then makes sure the player
 * has a user ID and sends KPI. Init builds the list of general resource names. Proc then runs a
 * state machine that handles Oyaji files first and the general list second. In each phase it
 * deletes and queues files whose MD5 differs from dataManager's record or, if there are none,
 * queues files that are missing, and then downloads the queue one file at a time. The network
 * manager reaches Write and Read through INetworkClient, and these share currentDownloadFile with
 * the download states, while ButtonEventHandler and PostProc share touched with the dialog states.
 * After each finished batch the machine goes back to its MD5 check, so a phase ends only when both
 * of its checks find nothing to fetch.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 初期化シーン
/// </summary>
public class InitScene : AbstractScene, INetworkClient
{
	/// <summary>
	/// 状態
	/// </summary>
	enum State {
		/// <summary>
		/// States run roughly in declaration order: the Oyaji phase and its retry dialog, the
		/// general resource phase and its retry dialog, the storage-full dialog, then user ID, KPI
		/// and scene change.
		/// </summary>
		INIT,                         // 初期化入口
		CHECK_OYAJI_MD5,              // MD5チェック
		CHECK_OYAJI_RESOURCE,         // 押し出しリソースチェック
		DOWNLOAD_OYAJI_RESOURCE_INIT, // 押し出しリソースダウンロード初期化
		DOWNLOAD_OYAJI_RESOURCE,      // 押し出しリソースダウンロード
		DOWNLOAD_OYAJI_RESOURCE_FINAL,// 押し出しリソースダウンロード終了
		DOWNLOAD_RETRY_CONFIRM_1_INIT,   // リトライ確認1初期化
		DOWNLOAD_RETRY_CONFIRM_1,        // リトライ確認1
		DOWNLOAD_RETRY_CONFIRM_1_FINISH, // リトライ確認1終了
		CHECK_MD5,                    // MD5チェック
		CHECK_DOWNLOAD_RESOURCE,      // ダウンロードリソースチェック
		DOWNLOAD_RESOURCE_INIT,       // ダウンロードリソースダウンロード初期化
		DOWNLOAD_RESOURCE,            // ダウンロードリソースダウンロード
		DOWNLOAD_RESOURCE_FINAL,      // ダウンロードリソースダウンロード終了
		DOWNLOAD_RETRY_CONFIRM_2_INIT,   // リトライ確認2初期化
		DOWNLOAD_RETRY_CONFIRM_2,        // リトライ確認2
		DOWNLOAD_RETRY_CONFIRM_2_FINISH, // リトライ確認2終了
		FULL_STORAGE_MESSAGE_INIT,    // 容量不足メッセージ初期化
		FULL_STORAGE_MESSAGE,         // 容量不足メッセージ
		SEND_KPI,                     // KPI送信
		MAIN,                         // メイン
		REQUEST_NEW_USER_ID_INIT,     // 新規ユーザー取得初期化
		REQUEST_NEW_USER_ID,          // 新規ユーザー取得
		CHANGE_SCENE_INIT,            // シーン切り替え初期化
		CHANGE_SCENE,                 // シーン切り替え
	}

	/// <summary>
	/// ボタン
	/// </summary>
	enum Button {
		/// <summary>
		/// NONE means no tap this pass, and it is also the id given to the absent left button of
		/// the storage-full dialog; the other values are cast to int as dialog button ids and cast
		/// back in ButtonEventHandler.
		/// </summary>
		NONE,
		CLOSE,
		NO,
		YES,
	}

	/// <summary>
	/// One queued download: fileName is both the name sent to the server in Write and the local
	/// name saved in Read; decompress is set only for Oyaji files and, outside the editor, makes
	/// the download state run the native decompressor on the saved file and then delete that file.
	/// </summary>
	struct DownloadFileInfo
	{
		public string fileName;
		public bool decompress;
		
		public DownloadFileInfo( string fileName, bool decompress )
		{
			this.fileName = fileName;
			this.decompress = decompress;
		}
	}

	private GameData gameData;
	private SystemDialog systemDialog;
	/// <summary>
	/// Last dialog button released, written by ButtonEventHandler and reset by PostProc.
	/// </summary>
	private Button touched;
	private AbstractScene nextScene;
	/// <summary>
	/// Files still to fetch in the current batch; the head stays queued until its download ends, so
	/// a retry sends the same file again.
	/// </summary>
	private Queue<DownloadFileInfo> downloadFileQueue;
	/// <summary>
	/// Copy of the queue head taken when a request starts, read by Write to name the file and by
	/// Read to save it.
	/// </summary>
	private DownloadFileInfo currentDownloadFile;
	/// <summary>
	/// Batch size used as the gauge denominator; reset to the remaining count after a retry.
	/// </summary>
	private int totalDownloadNum;
	/// <summary>
	/// Set by Read when saving a downloaded file fails, and checked by the download states when the
	/// connection stops without reaching END.
	/// </summary>
	private bool isFullStorage;
	/// <summary>
	/// True when the batch came from an MD5 mismatch, which selects REQCMD_ERROR_RESOURCE instead
	/// of REQCMD_RESOURCE.
	/// </summary>
	private bool isErrorDownload;
	/// <summary>
	/// Names of the non-Oyaji resources, built once in Init and scanned by CHECK_MD5 and
	/// CHECK_DOWNLOAD_RESOURCE.
	/// </summary>
	private List<string> downloadFileList;

	//=========================================================================
	// IScene
	//=========================================================================
	protected override void Init()
	{
		debugStep = 10000;
		gameData = dataManager.gameData;

		// Registers this scene as the network client so its Write and Read receive the request and
		// response streams; Dispose unregisters it.
		networkManager.SetClient( this );
		
		downloadFileQueue = new Queue<DownloadFileInfo>();
		downloadFileList = new List<string>();

		// The list holds exit ad names, then cage, floor and tree images, then server sprites; D2
		// pads ids to two digits, so cage id 3 becomes cage_03.img.
		string[] adNames = adManager.GetExitAdNames();
		foreach(string adName in adNames)
		{
			downloadFileList.Add( adName );
		}
		
		foreach( int cageId in CageBg.CAGE_IMAGE_ID_TABLE )
		{
			string fileName = string.Format( "cage_{0:D2}.img", cageId );
			downloadFileList.Add( fileName );
		}
		
		foreach( int bgId in FloorTreeBg.FLOOR_IMAGE_ID_TABLE )
		{
			string fileName = string.Format( "floor_{0:D2}.img", bgId );
			downloadFileList.Add( fileName );
		}
		
		foreach( int bgId in FloorTreeBg.TREE_IMAGE_ID_TABLE )
		{
			string fileName = string.Format( "tree_{0:D2}.img", bgId );
			downloadFileList.Add( fileName );
		}
		
		foreach( string serverSpriteId in SERVER_SPRITE_TABLE )
		{
			downloadFileList.Add( serverSpriteId + ".img" );
		}

		touched = Button.NONE;
		SetNextState( State.INIT );
		
		debugStep++;
		GFUnityPlugin.activate( "YOUR_GAMEFEAT_MEDIA_ID", false, false, false );
	}

	/// <summary>
	/// Destroys any dialog still held and unregisters this client so network callbacks no longer
	/// reach the scene.
	/// </summary>
	protected override void Dispose()
	{
		Utils.Destroy( systemDialog );
		networkManager.SetClient( null );
	}
	
	/// <summary>
	/// Records only the release of a button, casting its id back to Button so Proc can read the
	/// choice.
	/// </summary>
	private void ButtonEventHandler( ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent )
	{
		switch( touchEvent )
		{
		case ButtonObject.TouchEvent.ENDED:
			touched = (Button)buttonObject.id;
			break;
		}
	}
	
	/// <summary>
	/// Each call handles one step; a case either waits by leaving the state unchanged or chooses
	/// the next state with SetNextState.
	/// </summary>
	protected override void Proc( Enum state )
	{
		debugState = ( (State)state ).ToString();
		switch( (State)state )
		{
		case State.INIT:
			SetNextState( State.CHECK_OYAJI_MD5 );
			break;
		case State.CHECK_OYAJI_MD5:
			// Outside the editor, re-hashes each non-local Oyaji file that already exists; on
			// mismatch it deletes the file and queues its .bin form for decompression. In the
			// editor this check is skipped.
			if( !Application.isEditor )
			{
				foreach( OyajiInfo oyajiInfo in dataManager.GetOyajiInfos() )
				{
					string fileName = "Oyaji_" + oyajiInfo.id;
					if( !oyajiInfo.isLocal && Utils.IsExistLocalFile( fileName ) )
					{
						byte[] bytes = Utils.LoadLocalFile( fileName );
						string md5 = Utils.CalcMD5( bytes );

						if( !dataManager.GetMD5Info( fileName ).md5.Equals( md5 ) )
						{
							// MD5が一致しない場合はダウンロードする
							FileInfo file = new FileInfo( Utils.GetDataPath() + "/" + fileName );
							if( file.Exists )
							{
								file.Delete();
							}

							downloadFileQueue.Enqueue( new DownloadFileInfo( fileName + ".bin", true ) );
						}
					}
				}
			}

			// The same start-of-batch block appears in each check state: it starts the network
			// animation and gauge, fixes totalDownloadNum, and records which request command the
			// batch needs.
			if( downloadFileQueue.Count > 0)
			{
				networkManager.StartNetworkAnime();
				networkManager.CreateDownloadGage();
				totalDownloadNum = downloadFileQueue.Count;
				isErrorDownload = true;
				SetNextState( State.DOWNLOAD_OYAJI_RESOURCE_INIT );
			} else {
				SetNextState( State.CHECK_OYAJI_RESOURCE );
			}
			break;
		case State.CHECK_OYAJI_RESOURCE:
			// Only guide books the player has opened are checked, and only for non-local Oyaji
			// files that are missing; the editor requests the plain name, other platforms the .bin
			// name.
			foreach( GuideBookInfo guideBookInfo in dataManager.GetGuideBookInfos() )
			{
				// ずかん開放済みの場合はチェックする
				if( gameData.GetGuideBookMenuState( guideBookInfo.id ) != GuideBookMenuState.NONE )
				{
					int[] oyajiIdTable = guideBookInfo.GetOyajiIdTable();

					foreach( int oyajiId in oyajiIdTable )
					{
						OyajiInfo oyajiInfo = dataManager.GetOyajiInfo( oyajiId );

						if( !oyajiInfo.isLocal )
						{
							if( !Utils.IsExistLocalFile( "Oyaji_" + oyajiInfo.id ) )
							{
								string fileName = "Oyaji_" + oyajiInfo.id;

								if( !Application.isEditor )
								{
									fileName += ".bin";
								}

								downloadFileQueue.Enqueue( new DownloadFileInfo( fileName, true ) );
							}
						}
					}
				}
			}
			
			if( downloadFileQueue.Count > 0)
			{
				networkManager.StartNetworkAnime();
				networkManager.CreateDownloadGage();
				totalDownloadNum = downloadFileQueue.Count;
				isErrorDownload = false;
				SetNextState( State.DOWNLOAD_OYAJI_RESOURCE_INIT );
			} else {
				SetNextState( State.CHECK_MD5 );
			}
			break;
		case State.DOWNLOAD_OYAJI_RESOURCE_INIT:
			// Peek rather than Dequeue keeps the file at the head, so a failed connection can
			// retry it.
			currentDownloadFile = downloadFileQueue.Peek();
			if( isErrorDownload )
			{
				// ダウンロード(エラー時用)
				networkManager.ConnectStart( ServletConst.REQCMD_ERROR_RESOURCE );
			} else {
				// ダウンロード
				networkManager.ConnectStart( ServletConst.REQCMD_RESOURCE );
			}
			SetNextState( State.DOWNLOAD_OYAJI_RESOURCE );
			break;
		case State.DOWNLOAD_OYAJI_RESOURCE:
			// Polls until the connection leaves CONNECTING; END means Read stored the file, and
			// any other state is sent to the storage-full or retry dialog depending on
			// isFullStorage.
			if( networkManager.state != NetworkManager.State.CONNECTING )
			{
				if( networkManager.state == NetworkManager.State.END )
				{
					bool success = true;
					// A decompressor result of 1 counts as success; the compressed download is
					// deleted whatever the result.
					if( !Application.isEditor && currentDownloadFile.decompress )
					{
						success = ( NativeMethod.decompressFile( Utils.GetDataPath( false ) + "/" + currentDownloadFile.fileName ) == 1 );
						FileInfo file = new FileInfo(  Utils.GetDataPath( false ) + "/" + currentDownloadFile.fileName );
						
						if( file.Exists )
						{
							file.Delete();
						}
					}
					
					// Progress is computed before Dequeue, hence the +1: with 4 files the first
					// finish gives (4-4+1)*100/4 = 25 and the last gives (4-1+1)*100/4 = 100.
					networkManager.SetDownloadGage( ( totalDownloadNum - downloadFileQueue.Count + 1) * 100 / totalDownloadNum );
					downloadFileQueue.Dequeue();

					// On a failed decompression the name minus its last four characters (the
					// length of .bin) is deleted, and the storage-full dialog follows.
					if( !success )
					{
						string failedUnzipFileName = currentDownloadFile.fileName.Remove( currentDownloadFile.fileName.Length - ".bin".Length );
						FileInfo file = new FileInfo(  Utils.GetDataPath( false ) + "/" + failedUnzipFileName );
						if( file.Exists )
						{
							file.Delete();
						}
						SetNextState( State.FULL_STORAGE_MESSAGE_INIT );
					}
					else if(downloadFileQueue.Count > 0)
					{
						SetNextState( State.DOWNLOAD_OYAJI_RESOURCE_INIT );
					} else {
						SetNextState( State.DOWNLOAD_OYAJI_RESOURCE_FINAL );
					}
				} else {
					if( isFullStorage )
					{
						SetNextState( State.FULL_STORAGE_MESSAGE_INIT );
					} else {
						SetNextState( State.DOWNLOAD_RETRY_CONFIRM_1_INIT );
					}
				}
			}
			break;
		case State.DOWNLOAD_OYAJI_RESOURCE_FINAL:
			// Returning to CHECK_OYAJI_MD5 re-checks the files just downloaded; the phase ends
			// only when both Oyaji checks queue nothing.
			downloadFileQueue.Clear();
			networkManager.FinishNetworkAnime();
			networkManager.DestroyDownloadGage();
			SetNextState( State.CHECK_OYAJI_MD5 );
			break;
		case State.DOWNLOAD_RETRY_CONFIRM_1_INIT:
			soundManager.PlaySeVo( SeVoId.SE_NG );
			networkManager.FinishNetworkAnime();
			networkManager.DestroyDownloadGage();
			// The dialog's No and Yes buttons carry the Button ids, so the next state can read the
			// choice from touched.
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>( "Commons/SystemDialog",
			                                                   "Layers/Layer9" );
			systemDialog.SetContents( StringConst.NETWORK_RETRY_MESSAGE, 10.0f, 10.0f );
			systemDialog.SetButton( "SystemButtons/NoButton", "SystemButtons/YesButton", 
			                        (int)Button.NO, (int)Button.YES,
			                        new ButtonObject.EventHandler( ButtonEventHandler ) );
			systemDialog.Open();
			EnqueueWait( systemDialog );
			SetNextState( State.DOWNLOAD_RETRY_CONFIRM_1 );
			break;
		case State.DOWNLOAD_RETRY_CONFIRM_1:
			// No quits the application; with no tap the state stays here and waits.
			switch( touched )
			{
			case Button.YES:
				// YESが押された場合はリトライする
				soundManager.PlaySeVo( SeVoId.SE_OK );
				systemDialog.Close();
				EnqueueWait( systemDialog );
				SetNextState( State.DOWNLOAD_RETRY_CONFIRM_1_FINISH );
				break;
			case Button.NO:
				Application.Quit();
				break;
			}
			break;
		case State.DOWNLOAD_RETRY_CONFIRM_1_FINISH:
			Utils.Destroy( systemDialog );
			networkManager.StartNetworkAnime();
			networkManager.CreateDownloadGage();
			// The gauge restarts over the files still queued: if the third of 4 files failed, 2
			// remain and the next finish shows (2-2+1)*100/2 = 50.
			totalDownloadNum = downloadFileQueue.Count;
			SetNextState( State.DOWNLOAD_OYAJI_RESOURCE_INIT );
			break;
		case State.CHECK_MD5:
			// Same check as CHECK_OYAJI_MD5 but over downloadFileList, run in the editor too;
			// queued files keep their plain names and are not decompressed.
			foreach( string fileName in downloadFileList )
			{
				if( Utils.IsExistLocalFile( fileName ) )
				{
					byte[] bytes = Utils.LoadLocalFile( fileName );
					string md5 = Utils.CalcMD5( bytes );
					
					if( !dataManager.GetMD5Info( fileName ).md5.Equals( md5 ) )
					{
						// MD5が一致しない場合はダウンロードする
						FileInfo file = new FileInfo(  Utils.GetDataPath() + "/" + fileName );
						if( file.Exists )
						{
							file.Delete();
						}

						downloadFileQueue.Enqueue( new DownloadFileInfo( fileName, false ) );
					}
				}
			}
			
			if( downloadFileQueue.Count > 0)
			{
				networkManager.StartNetworkAnime();
				networkManager.CreateDownloadGage();
				totalDownloadNum = downloadFileQueue.Count;
				isErrorDownload = true;
				SetNextState( State.DOWNLOAD_RESOURCE_INIT );
			} else {
				SetNextState( State.CHECK_DOWNLOAD_RESOURCE );
			}
			break;
		case State.CHECK_DOWNLOAD_RESOURCE:
			// Queues each listed file that is absent locally; with none queued, resource checking
			// is over and the user ID and KPI stage begins.
			foreach( string fileName in downloadFileList )
			{
				if( !Utils.IsExistLocalFile( fileName ) )
				{
					downloadFileQueue.Enqueue( new DownloadFileInfo( fileName, false ) );
				}
			}
			
			if( downloadFileQueue.Count > 0)
			{
				networkManager.StartNetworkAnime();
				networkManager.CreateDownloadGage();
				totalDownloadNum = downloadFileQueue.Count;
				isErrorDownload = false;
				SetNextState( State.DOWNLOAD_RESOURCE_INIT );
			} else {
				SetNextState( State.SEND_KPI );
			}
			break;
		case State.DOWNLOAD_RESOURCE_INIT:
			currentDownloadFile = downloadFileQueue.Peek();
			if( isErrorDownload )
			{
				// ダウンロード(エラー時用)
				networkManager.ConnectStart( ServletConst.REQCMD_ERROR_RESOURCE );
			} else {
				// ダウンロード
				networkManager.ConnectStart( ServletConst.REQCMD_RESOURCE );
			}
			SetNextState( State.DOWNLOAD_RESOURCE );
			break;
		// Same completion handling as DOWNLOAD_OYAJI_RESOURCE; this queue only holds entries with
		// decompress false, so success stays true here.
		case State.DOWNLOAD_RESOURCE:
			if( networkManager.state != NetworkManager.State.CONNECTING )
			{
				if( networkManager.state == NetworkManager.State.END )
				{
					bool success = true;
					if( !Application.isEditor && currentDownloadFile.decompress )
					{
						success = ( NativeMethod.decompressFile( Utils.GetDataPath( false ) + "/" + currentDownloadFile.fileName ) == 1 );
						FileInfo file = new FileInfo(  Utils.GetDataPath( false ) + "/" + currentDownloadFile.fileName );
						
						if( file.Exists )
						{
							file.Delete();
						}
					}
					
					networkManager.SetDownloadGage( ( totalDownloadNum - downloadFileQueue.Count + 1) * 100 / totalDownloadNum );
					downloadFileQueue.Dequeue();

					if( !success )
					{
						string failedUnzipFileName = currentDownloadFile.fileName.Remove( currentDownloadFile.fileName.Length - ".bin".Length );
						FileInfo file = new FileInfo(  Utils.GetDataPath( false ) + "/" + failedUnzipFileName );
						if( file.Exists )
						{
							file.Delete();
						}
						SetNextState( State.FULL_STORAGE_MESSAGE_INIT );
					}
					else if(downloadFileQueue.Count > 0)
					{
						SetNextState( State.DOWNLOAD_RESOURCE_INIT );
					} else {
						SetNextState( State.DOWNLOAD_RESOURCE_FINAL );
					}
				} else {
					if( isFullStorage )
					{
						SetNextState( State.FULL_STORAGE_MESSAGE_INIT );
					} else  {
						SetNextState( State.DOWNLOAD_RETRY_CONFIRM_2_INIT );
					}
				}
			}
			break;
		case State.DOWNLOAD_RESOURCE_FINAL:
			downloadFileQueue.Clear();
			networkManager.FinishNetworkAnime();
			networkManager.DestroyDownloadGage();
			// Loops back to CHECK_MD5 so the fresh files are verified before SEND_KPI is reached.
			SetNextState( State.CHECK_MD5 );
			break;
		case State.DOWNLOAD_RETRY_CONFIRM_2_INIT:
			soundManager.PlaySeVo( SeVoId.SE_NG );
			networkManager.FinishNetworkAnime();
			networkManager.DestroyDownloadGage();
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>( "Commons/SystemDialog",
			                                                   "Layers/Layer9" );
			systemDialog.SetContents( StringConst.NETWORK_RETRY_MESSAGE, 10.0f, 10.0f );
			systemDialog.SetButton( "SystemButtons/NoButton", "SystemButtons/YesButton", 
			                        (int)Button.NO, (int)Button.YES,
			                        new ButtonObject.EventHandler( ButtonEventHandler ) );
			systemDialog.Open();
			EnqueueWait( systemDialog );
			SetNextState( State.DOWNLOAD_RETRY_CONFIRM_2 );
			break;
		case State.DOWNLOAD_RETRY_CONFIRM_2:
			switch( touched )
			{
			case Button.YES:
				// YESが押された場合はリトライする
				soundManager.PlaySeVo( SeVoId.SE_OK );
				systemDialog.Close();
				EnqueueWait( systemDialog );
				SetNextState( State.DOWNLOAD_RETRY_CONFIRM_2_FINISH );
				break;
			case Button.NO:
				Application.Quit();
				break;
			}
			break;
		case State.DOWNLOAD_RETRY_CONFIRM_2_FINISH:
			Utils.Destroy( systemDialog );
			networkManager.StartNetworkAnime();
			networkManager.CreateDownloadGage();
			totalDownloadNum = downloadFileQueue.Count;
			SetNextState( State.DOWNLOAD_RESOURCE_INIT );
			break;
		// The queue is cleared and the dialog offers only Close, which quits; no path leads from
		// here back to downloading.
		case State.FULL_STORAGE_MESSAGE_INIT:
			soundManager.PlaySeVo( SeVoId.SE_NG );
			networkManager.FinishNetworkAnime();
			networkManager.DestroyDownloadGage();
			downloadFileQueue.Clear();

			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>( "Commons/SystemDialog",
			                                                   "Layers/Layer4" );
			systemDialog.SetContents( StringConst.FULL_STORAGE_MESSAGE, 10.0f, 10.0f );
			systemDialog.SetButton( null, "SystemButtons/CloseButton", 
			                        (int)Button.NONE, (int)Button.CLOSE,
			                        new ButtonObject.EventHandler( ButtonEventHandler ) );
			systemDialog.Open();
			EnqueueWait( systemDialog );
			SetNextState( State.FULL_STORAGE_MESSAGE );
			break;
		case State.FULL_STORAGE_MESSAGE:
			switch( touched )
			{
			case Button.CLOSE:
				Application.Quit();
				break;
			}
			break;
		case State.SEND_KPI:
			// A blank user ID triggers a request for a new one before KPI is sent; after a
			// successful request this state runs again and then sends KPI.
			if( gameData.userId.Equals( String.Empty ) )
			{
				SetNextState( State.REQUEST_NEW_USER_ID_INIT );
			} else {
				networkManager.SendKPI();
				SetNextState( State.MAIN );
			}
			break;
		case State.REQUEST_NEW_USER_ID_INIT:
			networkManager.StartNetworkAnime();
			networkManager.ConnectStart( ServletConst.REQCMD_CREATE_USER_ID );
			SetNextState( State.REQUEST_NEW_USER_ID );
			break;
		// On END, Read has already put the new ID into gameData, so it is saved and SEND_KPI runs
		// again; on failure the scene goes on to MAIN without sending KPI.
		case State.REQUEST_NEW_USER_ID:
			if( networkManager.state != NetworkManager.State.CONNECTING )
			{
				networkManager.FinishNetworkAnime();
				// 終了以外の場合はデータNG
				if( networkManager.state == NetworkManager.State.END )
				{
					// IDを保存して再度通信
					gameData.Save();
					SetNextState( State.SEND_KPI );
				} else {
					SetNextState( State.MAIN );
				}
			}
			break;
		case State.MAIN:
			// Sets up ads and purchasing and picks TitleScene; CHANGE_SCENE_INIT adds one pass
			// before the switch.
			adManager.Init();
			adManager.setBannerAdVisivliry(true);
			adManager.setTopIconAdVisivliry(true);
			Utils.GetPurchaseManager().SetUp();
			nextScene = new TitleScene();
			SetNextState( State.CHANGE_SCENE_INIT );
			break;
	    case State.CHANGE_SCENE_INIT:
	        SetNextState( State.CHANGE_SCENE );
	        break;
		case State.CHANGE_SCENE:
			sceneManager.ChangeScene( nextScene );
			break;
		}
	}
	
	protected override void PostProc()
	{
		// Resets touched after the base post-processing, so a tap recorded by ButtonEventHandler
		// is not carried into later Proc passes.
		base.PostProc();
        touched = Button.NONE;
	}
	
	//=========================================================================
	// INetworkClient
	//=========================================================================
	void INetworkClient.Write( int requestCommand, DataOutputStream dout )
	{
		// Only the two resource commands write a body, the UTF-8 name of the file at the head of
		// the queue; other commands write nothing here.
		switch( requestCommand )
		{
		case ServletConst.REQCMD_RESOURCE:
		case ServletConst.REQCMD_ERROR_RESOURCE:
			dout.WriteUTF8( currentDownloadFile.fileName, true );
			break;
		}
	}
	
	bool INetworkClient.Read( int responseTag, DataInputStream din )
	{
		switch( responseTag )
		{
		case ServletConst.RESTAG_RESOURCE:
		case ServletConst.RESTAG_ERROR_RESOURCE:
			// A resource response carries an int length followed by that many bytes, saved under
			// the current file's name; a failed save sets isFullStorage and falls through to
			// return false.
			int byteLength = din.ReadInt( true );
			byte[] bytes = din.ReadBytes( byteLength );

			bool success = Utils.SaveLocalFile( currentDownloadFile.fileName, bytes, !currentDownloadFile.decompress );

			if( !success )
			{
				isFullStorage = true;
				break;
			}

			return true;
		case ServletConst.RESTAG_CREATE_USER_ID:
			// The new ID is only stored in gameData here; REQUEST_NEW_USER_ID saves it once the
			// connection ends.
			string userId = din.ReadUTF8( true );
			gameData.userId = userId;
			return true;
		}

		// Unknown tags and failed saves both end here.
		return false;
	}

	
	/// <summary>
	/// Serverから取得するスプライトテーブル
	/// </summary>
	/// <remarks>
	/// IDはファイル名
	/// </remarks>
	public static string[] SERVER_SPRITE_TABLE = {
		"bg_title",
		"bg_bookshelf_00",
		"bg_labo_00",
		"bg_labo_01",
	};
}
