/*
 * Builds binary requests for a game server, posts them with Unity's WWW, checks the reply and
 * passes its tags to a registered INetworkClient. A caller registers a client with SetClient, then
 * calls ConnectStart and polls state until Connect leaves it at END, RETRY or MAINTENANCE. Each
 * request wraps the WriteCRCData payload in a start tag, CRC32, length and end tag. transactionId
 * is shared: every request carries it, and a reply may replace it. The manager also acts as its
 * own client for KPI reports, comparing quest states with a file saved after the last KPI send.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using Prime31;

/// <summary>
/// ネットワーク通信を管理するクラス
/// </summary>
public class NetworkManager : MonoBehaviour, INetworkClient
{
	/// <summary>
	/// データ通信の通信状態
	/// </summary>
	public enum State
	{
		IDLE,
		CONNECTING,
		RETRY,
		ERROR,
		MAINTENANCE,
		END,
	}
	
	//通信中アニメーションのプレハブ
	public GameObject networkAnimePrefab;
	
	//ダウンロード中のゲージのプレハブ
	public GameObject downloadGagePrefab;
	
	//通信中アニメーションの親
	public Transform networkAnimeParent;
	
	//ダウンロードゲージの親
	public Transform downloadGageParent;
	
	//通信するクラス
	private INetworkClient client;
	
	//通信中アニメーション
	private GameObject networkAnime;
	
	//ダウンロードゲージのクラスのインスタンス
	private DownloadGage downloadGage;
	
	//通信の状態
	private State _state;
	/// <summary>
	/// CONNECTING while Connect runs, then END, RETRY or MAINTENANCE; this class never assigns
	/// ERROR and never returns to IDLE after Awake.
	/// </summary>
	public State state {
		get {return _state;}
	}
	
	//通信先のURL
	private string url;
	
	//トランザクションID
	private string transactionId;
	
	//メンテナンスメッセージ
	private string[] messages;
	
	private const string KPI_TEMP = "kpitemp";
	
	public FadeObject fadeObject;
	public DataManager dataManager;

	// Use this for initialization
	void Awake()
	{
		url = ServletConst.SERVLET;
		_state = State.IDLE;
		transactionId = string.Empty;
	}
	
	void OnApplicationPause(bool pause)
	{
		// Sends KPI on each return from the background on a device, but not in the editor and not
		// before a userId has been set.
		if (!Application.isEditor && !pause && !dataManager.gameData.userId.Equals(string.Empty)) {
			SendKPI();
		}
	}
	
	/// <summary>
	/// 通信するクラスを登録する
	/// </summary>
	/// <param name="client">Client.</param>
	public void SetClient(INetworkClient client)
	{
		this.client = client;
	}
	
	/// <summary>
	/// 通信の開始
	/// </summary>
	public void ConnectStart(int requestCommand)
	{
		_state = State.CONNECTING;
		// Started by name, so the int goes in as an object argument; SetClient must have run
		// first, because Connect uses that client to write the body and read the reply.
		StartCoroutine("Connect", requestCommand);
	}
	
	/// <summary>
	/// KPIの送信
	/// </summary>
	public void SendKPI()
	{
		StartCoroutine("KPIConnect");
	}

	#region INetworkClient
	/// <summary>
	/// KPI送信用のデータを書き込む
	/// </summary>
	void INetworkClient.Write(int requestCommand, DataOutputStream dout)
	{
		// Only RR_PLAYER_KPI writes a body: userId, point, cageId, floorId and treeId, then a
		// count of changed quests followed by index and state pairs. Example: saved states [0,1,2]
		// and current states [0,2,2] give count 1, then 1 and 2.
		switch (requestCommand) {
		case (int)RequestCommand.E.RR_PLAYER_KPI:
			dout.WriteUTF8(dataManager.gameData.userId);
			dout.WriteInt(dataManager.gameData.point);
			dout.WriteInt(dataManager.gameData.cageId);
			dout.WriteInt(dataManager.gameData.floorId);
			dout.WriteInt(dataManager.gameData.treeId);
			if (Utils.IsExistLocalFile(KPI_TEMP, true)) {
				//前回送信時から状態が変わったクエスト
				List<int> changedQuests = new List<int>();
				int[] prevStates = LoadQuestState();
				for (int i = 0; i < prevStates.Length; i++) {
					int questState = dataManager.gameData.GetQuestState(i);
					if (prevStates[i] != questState) {
						changedQuests.Add(i);
					}
				}
				dout.WriteInt(changedQuests.Count);
				foreach (int questIndex in changedQuests) {
					dout.WriteInt(questIndex);
					dout.WriteInt(dataManager.gameData.GetQuestState(questIndex));
				}
			} else {
				// With no saved file there is no baseline, so the count is 0 and no pairs follow.
				dout.WriteInt(0);
			}
			break;
		}
	}
	
	bool INetworkClient.Read(int responseTag, DataInputStream din)
	{
		// Returns false for every tag, so if this object is the registered client, any reply tag
		// that ReadCRCData does not handle itself makes it throw.
		return false;
	}
	#endregion

	#region network anime
	/// <summary>
	/// 通信中アニメーションの開始
	/// </summary>
	public void StartNetworkAnime()
	{
		networkAnime = Utils.InstantiatePrefab(networkAnimePrefab, networkAnimeParent);
	}
	
	/// <summary>
	/// 通信中アニメーションの終了
	/// </summary>
	public void FinishNetworkAnime()
	{
		if (networkAnime != null) {
			Utils.Destroy(networkAnime);
			networkAnime = null;
		}
	}
	
	/// <summary>
	/// 通信中アニメーションがあるかどうか
	/// </summary>
	/// <returns>true: 再生 false: 休止中</returns>
	public bool IsPlayingNetworkAnime()
	{
		return networkAnime != null;
	}
	#endregion
	
	#region download gage
	/// <summary>
	/// ダウンロードゲージの生成
	/// </summary>
	public void CreateDownloadGage()
	{
		downloadGage = Utils.InstantiatePrefabComponent<DownloadGage>(downloadGagePrefab, downloadGageParent);
	}
	
	/// <summary>
	/// ダウンロードの進捗の設定
	/// </summary>
	/// <param name="val">進捗割合</param>
	public void SetDownloadGage(int val)
	{
		// Needs CreateDownloadGage to have run first; downloadGage is only set there and is
		// cleared by DestroyDownloadGage.
		downloadGage.parcentage.SetNumber(val, 0);
	}
	
	/// <summary>
	/// ダウンロードゲージの破棄
	/// </summary>
	public void DestroyDownloadGage()
	{
		if (downloadGage != null) {
			Utils.Destroy(downloadGage);
			downloadGage = null;
		}
	}
	#endregion
	
	public string[] GetMessages()
	{
		// Set only when a reply carries the maintenance tag; null until then.
		return messages;
	}

	/// <summary>
	/// データ送受信コルーチン
	/// </summary>
	/// <param name="requestCommand">送信するデータ</param>
	private IEnumerator Connect(int requestCommand)
	{
		byte[] data = null;
		using (MemoryStream ms = new MemoryStream()) {
			DataOutputStream dout = new DataOutputStream(ms);
			try {
				// The CRC32 value and the length cover only the inner payload, not the surrounding
				// tags.
				byte[] crcData = WriteCRCData(requestCommand, client);
				dout.WriteInt((int)RequestCommand.E.RR_SESSION_MANAGE_REQUEST);//通信開始用TAGの送信
				dout.WriteLong(CRC32.GetValue(crcData, crcData.Length));//CRCチェック用の値の送信
				dout.WriteInt(crcData.Length);//データの大きさの送信
				dout.WriteBytes(crcData);//データの送信部分
				dout.WriteInt((int)RequestCommand.E.RE_SESSION_MANAGE_REQUEST);//終了TAGの送信
			} finally {
				if (dout != null) {
					dout.Close();
				}
			}
			data = ms.ToArray();
		}
		
		//WWWにデータを渡して送信、返信を待つ。受け取ったら処理続行
		WWW www = new WWW(url, data);
		yield return www;
		
		//何らかのエラーが出て帰ってきたとき
		if (www.error != null) {
			_state = State.RETRY;
			Debug.LogError(www.error);
		}
		else {
			try {
				using (MemoryStream ms = new MemoryStream(www.bytes)) {
					DataInputStream din = new DataInputStream(ms);
					try {
						// The reply must mirror the request envelope. A wrong tag, a CRC mismatch,
						// a read past the end or an exception from ReadCRCData ends in RETRY,
						// either through the branches below or through the outer catch.
						if (din.ReadInt() == (int)ResponseCommand.E.RR_SESSION_MANAGE_RESPONSE) {
							long crc = din.ReadLong();
							int size = din.ReadInt();
							byte[] crcData = din.ReadBytes(size);
							if (CRC32.GetValue(crcData, crcData.Length) == crc) {
								//ReadCRCDataによってクライアントにデータを渡し、引数はチェック用
								if (ReadCRCData(crcData, requestCommand, client)) {
									if (din.ReadInt() == (int)ResponseCommand.E.RE_SESSION_MANAGE_RESPONSE) {
										_state = State.END;
									} else {
										_state = State.RETRY;
										Debug.LogError("tarmination code error");
									}
								}
							} else {
								_state = State.RETRY;
								Debug.LogError("crc error");
							}
						} else {
							_state = State.RETRY;
							Debug.LogError("check code error");
						}
					} finally {
						if (din != null) {
							din.Close();
						}
					}
				}
			} catch (Exception e) {
				_state = State.RETRY;
				Debug.LogError(e.ToString());
			}
		}
		
		//何らかのエラーが出て帰ってきたとき
		if (www.error != null) {
			Debug.LogError(www.error);
		}
		www.Dispose();
	}
	
	/// <summary>
	/// KPI送信用の通信
	/// </summary>
	private IEnumerator KPIConnect()
	{
		byte[] data = null;
		using (MemoryStream ms = new MemoryStream()) {
			DataOutputStream dout = new DataOutputStream(ms);
			try {
				// Uses this manager as the client, so the body comes from INetworkClient.Write;
				// the reply is never parsed.
				byte[] crcData = WriteCRCData((int)RequestCommand.E.RR_PLAYER_KPI, this);
				dout.WriteInt((int)RequestCommand.E.RR_SESSION_MANAGE_REQUEST);
				dout.WriteLong(CRC32.GetValue(crcData, crcData.Length));
				dout.WriteInt(crcData.Length);
				dout.WriteBytes(crcData);
				dout.WriteInt((int)RequestCommand.E.RE_SESSION_MANAGE_REQUEST);
			} finally {
				if (dout != null) {
					dout.Close();
				}
			}
			data = ms.ToArray();
		}
		
		WWW www = new WWW(url, data);
		yield return www;
		//送れたときだけ、次回の比較の基準にする
		if (www.error == null) {
			// The only condition is a transfer with no transport error; the reply content is not
			// checked before the baseline is replaced.
			SaveQuestState();
		}
		www.Dispose();
	}
	
	
	/// <summary>
	/// データのシリアライズのための便利メソッド
	/// </summary>
	/// <param name="requestCommand">送信するデータのタグ</param>
	/// <param name="client">この機器で送信するクライアント</param>
	private byte[] WriteCRCData(int requestCommand, INetworkClient client)
	{
		using (MemoryStream ms = new MemoryStream()) {
			DataOutputStream dout = new DataOutputStream(ms);
			try {
				// The header order is fixed: protocol version, encoding, two fixed integers,
				// language code, OS string, the command and the current transactionId. The client
				// then appends its body.
				dout.WriteInt(ServletConst.PROTOCOL_VERSION);
				dout.WriteUTF8(ServletConst.ENCODE);
				dout.WriteInt(1);
                dout.WriteInt(10);
				dout.WriteUTF8(ServletConst.LANGUAGE_CODE);
				dout.WriteUTF8(ServletConst.OS_IOS);
				dout.WriteInt(requestCommand);
				dout.WriteUTF8(transactionId);
				client.Write(requestCommand, dout);
			} finally {
				if (dout != null) {
					dout.Close();
				}
			}
			return ms.ToArray();
		}
	}
	
	/// <summary>
	/// 考え方はWriteCRCDataに同じ
	/// </summary>
	private bool ReadCRCData(byte[] bytes, int requestCommand, INetworkClient client)
	{
		using (MemoryStream ms = new MemoryStream(bytes)) {
			DataInputStream din = new DataInputStream(ms);
			try {
				// The payload is a tag count, and each tag is followed by its own data. A
				// transaction id is kept for the next request. The maintenance and message tags
				// stop parsing at once and return false. Every other tag goes to the client, which
				// must read exactly its data and return true.
				int tagCount = din.ReadInt();
				for (int i = 0; i < tagCount; i++) {
					int tag = din.ReadInt();
					switch (tag) {
					case (int)Tag.E.RE_TRANSACTION_ID:
						transactionId = din.ReadUTF8();
						break;
					case (int)ErrorTag.E.MAINTENANCE:
						int messageCount = din.ReadInt();
						List<string> messageList = new List<string>();
						for (int j = 0; j < messageCount; j++) {
							string message = din.ReadUTF8();
							messageList.Add(message);
						}
						messages = messageList.ToArray();
						_state = State.MAINTENANCE;
						return false;
					case (int)ErrorTag.E.MESSAGE:
						int errorCode = din.ReadInt();
						_state = State.RETRY;
						Debug.LogError("errorCode = " + errorCode);
						return false;
					default:
						if (!client.Read(tag, din)) {
							Debug.LogError("Unknown tag");
							throw new Exception();
						}
						break;
					}
				}
				// Every byte must be consumed; leftover bytes throw, and Connect turns that into
				// RETRY.
				if (din.Position != bytes.Length) {
					Debug.LogError("Can't be read all data");
					throw new Exception();
				}
			} finally {
				if (din != null) {
					din.Close();
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// クエストの状態の保存をする
	/// </summary>
	private void SaveQuestState()
	{
		// Writes QUEST_STATE_SIZE ints in the order LoadQuestState reads them back; write errors
		// are only logged.
		using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(Utils.GetDataPath(true) + "/" + KPI_TEMP))) {
			try {
				for (int i = 0; i < GameData.QUEST_STATE_SIZE; i++) {
					bw.Write(dataManager.gameData.GetQuestState(i));
				}
			} catch (Exception e) {
				Debug.LogError(e);
			}
		}
	}
	
	/// <summary>
	/// クエストの状態をロードする
	/// </summary>
	/// <returns>The quest state.</returns>
	public int[] LoadQuestState()
	{
		// A read error is caught, so a short file leaves the remaining entries at 0; File.OpenRead
		// sits outside the try, so a missing file throws to the caller.
		int[] state = new int[GameData.QUEST_STATE_SIZE];//クエストの状態
		using (BinaryReader br = new BinaryReader(File.OpenRead(Utils.GetDataPath(true) + "/" + KPI_TEMP))) {
			try {
				for (int i = 0; i < state.Length; i++) {
					state[i] = br.ReadInt32();
				}
			} catch (Exception e) {
				Debug.LogError(e);
			}
		}
		return state;
	}
}
