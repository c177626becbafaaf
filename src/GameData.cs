/*
 * Holds the player's persistent state and maps it to a single XML element in gamedata.xml under
 * the data folder. The constructor reads that file when it exists and otherwise keeps the
 * defaults: an empty user id, zero points and ids, every quest state 0, and only guide book 0
 * marked NEW. Save rebuilds the whole element from the fields and overwrites the file, writing
 * lists as comma-separated attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

/// <summary>
/// プレイヤーのゲームデータ(データフォルダのgamedata.xml、無ければ新規ゲーム)
/// </summary>
public class GameData
{
	//保存ファイル名
	private const string FILE_NAME = "gamedata.xml";

	public const string TAG_GAME_DATA = "GameData";

	//ユーザーID属性
	private const string ATTRIBUTE_USER_ID = "userId";
	//ポイント属性
	private const string ATTRIBUTE_POINT = "point";
	//檻のID属性
	private const string ATTRIBUTE_CAGE_ID = "cageId";
	//床のID属性
	private const string ATTRIBUTE_FLOOR_ID = "floorId";
	//木のID属性
	private const string ATTRIBUTE_TREE_ID = "treeId";
	//クエストの状態属性(カンマ区切り、順番がクエストID)
	private const string ATTRIBUTE_QUEST_STATES = "questStates";
	//ずかんのメニューの状態属性(カンマ区切り、順番がずかんID)
	private const string ATTRIBUTE_GUIDE_BOOK_MENU_STATES = "guideBookMenuStates";

	//クエストの状態の数
	public const int QUEST_STATE_SIZE = 1500;

	//ユーザーID(未取得は空文字)
	private string _userId = string.Empty;
	//所持ポイント
	private int _point;
	//使っている檻、床、木のID
	private int _cageId;
	private int _floorId;
	private int _treeId;
	//クエストの状態(QuestInfo.Stateの値)
	private int[] questStates = new int[QUEST_STATE_SIZE];
	//ずかんのメニューの状態(最初はずかん0だけ開放)
	private List<GuideBookMenuState> guideBookMenuStates = new List<GuideBookMenuState> {GuideBookMenuState.NEW};

	public string userId {
		get {return _userId;}
		set {_userId = value;}
	}

	public int point {
		get {return _point;}
		set {_point = value;}
	}

	public int cageId {
		get {return _cageId;}
	}

	public int floorId {
		get {return _floorId;}
	}

	public int treeId {
		get {return _treeId;}
	}

	/// <summary>
	/// The index is the position in the saved list, from 0 to QUEST_STATE_SIZE − 1; any other index
	/// throws.
	/// </summary>
	public int GetQuestState(int index) {
		return questStates[index];
	}

	/// <summary>
	/// Ids past the end of the stored list report NONE instead of throwing.
	/// </summary>
	public GuideBookMenuState GetGuideBookMenuState(int id) {
		return id < guideBookMenuStates.Count ? guideBookMenuStates[id] : GuideBookMenuState.NONE;
	}

	//保存ファイルがあれば読み込む
	public GameData()
	{
		string path = Utils.GetDataPath() + "/" + FILE_NAME;
		if (!File.Exists(path)) {
			return;
		}
		XmlDocument document = new XmlDocument();
		document.Load(path);
		XmlElement element = document.DocumentElement;
		_userId = element.GetAttribute(ATTRIBUTE_USER_ID);
		_point = int.Parse(element.GetAttribute(ATTRIBUTE_POINT));
		_cageId = int.Parse(element.GetAttribute(ATTRIBUTE_CAGE_ID));
		_floorId = int.Parse(element.GetAttribute(ATTRIBUTE_FLOOR_ID));
		_treeId = int.Parse(element.GetAttribute(ATTRIBUTE_TREE_ID));

		// Entries fill questStates from index 0, and slots past the saved count keep 0. The file
		// may hold at most QUEST_STATE_SIZE entries.
		string[] states = Split(element, ATTRIBUTE_QUEST_STATES);
		for (int i = 0; i < states.Length; i++) {
			questStates[i] = int.Parse(states[i]);
		}
		// States are stored as enum names and parsed back by name. An empty attribute gives an
		// empty list, after which every id reports NONE.
		guideBookMenuStates = Split(element, ATTRIBUTE_GUIDE_BOOK_MENU_STATES).Select(Enum.Parse<GuideBookMenuState>).ToList();
	}

	//データフォルダに保存する
	public void Save()
	{
		XmlDocument document = new XmlDocument();
		XmlElement element = document.CreateElement(TAG_GAME_DATA);
		element.SetAttribute(ATTRIBUTE_USER_ID, _userId);
		element.SetAttribute(ATTRIBUTE_POINT, _point.ToString());
		element.SetAttribute(ATTRIBUTE_CAGE_ID, _cageId.ToString());
		element.SetAttribute(ATTRIBUTE_FLOOR_ID, _floorId.ToString());
		element.SetAttribute(ATTRIBUTE_TREE_ID, _treeId.ToString());

		//末尾の未クリアは省く
		int questNum = QUEST_STATE_SIZE;
		// Trailing zeros are trimmed, so states 1,0,1,0,0,… save as "1,0,1". All zeros save as an
		// empty attribute, which loads back as all zeros.
		while (questNum > 0 && questStates[questNum - 1] == 0) {
			questNum--;
		}
		element.SetAttribute(ATTRIBUTE_QUEST_STATES, string.Join(",", questStates.Take(questNum)));
		element.SetAttribute(ATTRIBUTE_GUIDE_BOOK_MENU_STATES, string.Join(",", guideBookMenuStates));
		document.AppendChild(element);
		document.Save(Utils.GetDataPath() + "/" + FILE_NAME);
	}

	//カンマ区切りの属性を分ける(空なら要素なし)
	private static string[] Split(XmlElement element, string name)
	{
		// RemoveEmptyEntries also drops empty items between commas, so "1,,2" yields two entries.
		return element.GetAttribute(name).Split(',', StringSplitOptions.RemoveEmptyEntries);
	}
}
