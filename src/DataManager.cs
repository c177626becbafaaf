/*
 * Loads the bundled MasterData XML once in Awake, builds one lookup per kind of master record, and
 * creates the player's GameData and OptionData. Cage records are built last because each CageInfo
 * is given the position records parsed just before it. Shop products are parsed later, only when
 * LoadShopProductInfo is called. The getters index the dictionaries directly, so an unknown id or
 * name raises KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// マスターデータとゲームデータの管理
/// </summary>
public class DataManager : MonoBehaviour
{
	//マスターデータのリソース名
	private const string MASTER_DATA_PATH = "MasterData";

	//マスターデータのルートノード
	private XmlNode masterNode;

	private GameData _gameData;
	private OptionData _optionData;

	//各マスター
	private Dictionary<int, OyajiInfo> oyajiMaster = new Dictionary<int, OyajiInfo>();
	private Dictionary<string, MD5Info> md5Master = new Dictionary<string, MD5Info>();
	private List<GuideBookInfo> guideBookMaster = new List<GuideBookInfo>();
	private List<NewPackageInfo> newPackageMaster = new List<NewPackageInfo>();
	private Dictionary<int, QuestInfo> questMaster = new Dictionary<int, QuestInfo>();
	//クエストの表示順(マスターの並び順)
	private List<int> questIndexTable = new List<int>();
	private Dictionary<int, CageInfo> cageMaster = new Dictionary<int, CageInfo>();
	//ショップの商品(LoadShopProductInfoで読み込む)
	private Dictionary<string, ShopProductInfo> shopProductMaster = new Dictionary<string, ShopProductInfo>();

	public GameData gameData {
		get {return _gameData;}
	}

	public OptionData optionData {
		get {return _optionData;}
	}

	void Awake()
	{
		XmlDocument document = new XmlDocument();
		document.LoadXml((Resources.Load(MASTER_DATA_PATH) as TextAsset).text);
		// The root element's name comes from CageInfo.TAG_MASTER_DATA. Each SelectNodes below
		// matches direct children of that root by tag name.
		masterNode = document[CageInfo.TAG_MASTER_DATA];

		// A repeated id replaces the earlier entry, since the dictionaries are filled by index
		// assignment.
		foreach (XmlNode node in masterNode.SelectNodes(OyajiInfo.TAG_OYAJI_INFO)) {
			OyajiInfo info = new OyajiInfo(node);
			oyajiMaster[info.id] = info;
		}
		foreach (XmlNode node in masterNode.SelectNodes(MD5Info.TAG_MD5_INFO)) {
			MD5Info info = new MD5Info(node);
			md5Master[info.fileName] = info;
		}
		foreach (XmlNode node in masterNode.SelectNodes(GuideBookInfo.TAG_GUIDE_BOOK_INFO)) {
			guideBookMaster.Add(new GuideBookInfo(node));
		}
		foreach (XmlNode node in masterNode.SelectNodes(NewPackageInfo.TAG_NEW_PACKAGE_INFO)) {
			newPackageMaster.Add(new NewPackageInfo(node));
		}
		foreach (XmlNode node in masterNode.SelectNodes(QuestInfo.TAG_QUEST_INFO)) {
			QuestInfo info = new QuestInfo(node);
			questMaster[info.id] = info;
			// The list keeps master order for display, while questMaster serves lookups by id.
			questIndexTable.Add(info.id);
		}

		//檻はオヤジの位置の情報のマスターと合わせて読み込む
		Dictionary<int, OyajiPositionInfo> oyajiPositionMaster = new Dictionary<int, OyajiPositionInfo>();
		// This table is local and is not kept after Awake; its only use is to feed the CageInfo
		// constructor.
		foreach (XmlNode node in masterNode.SelectNodes(OyajiPositionInfo.TAG_OYAJI_POSITION_INFO)) {
			OyajiPositionInfo info = new OyajiPositionInfo(node);
			oyajiPositionMaster[info.id] = info;
		}
		foreach (XmlNode node in masterNode.SelectNodes(CageInfo.TAG_CAGE_INFO)) {
			CageInfo info = new CageInfo(oyajiPositionMaster, node);
			cageMaster[info.id] = info;
		}

		// GameData reads the saved file from the data folder if present, so player state is ready
		// once Awake returns.
		_gameData = new GameData();
		_optionData = new OptionData();
	}

	public ICollection<OyajiInfo> GetOyajiInfos() {
		return oyajiMaster.Values;
	}

	public OyajiInfo GetOyajiInfo(int id) {
		return oyajiMaster[id];
	}

	public MD5Info GetMD5Info(string fileName) {
		return md5Master[fileName];
	}

	public List<GuideBookInfo> GetGuideBookInfos() {
		return guideBookMaster;
	}

	//オヤジが載っているずかんのID(無い場合は-1)
	public int GetGuideBookId(int oyajiId)
	{
		// Books are scanned in master order and the first one containing the id wins. For example,
		// with books 0 {1,2} and 1 {2,3}, id 2 gives 0 and id 4 gives −1.
		foreach (GuideBookInfo info in guideBookMaster) {
			if (System.Array.IndexOf(info.GetOyajiIdTable(), oyajiId) >= 0) {
				return info.id;
			}
		}
		return -1;
	}

	public int GetNewPackageInfoNum() {
		return newPackageMaster.Count;
	}

	public NewPackageInfo GetNewPackageInfo(int index) {
		return newPackageMaster[index];
	}

	/// <summary>
	/// ToArray hands out a copy, so callers cannot reorder the master list.
	/// </summary>
	public int[] GetQuestIndexTable() {
		return questIndexTable.ToArray();
	}

	public QuestInfo GetQuestInfo(int id) {
		return questMaster[id];
	}

	public CageInfo GetCageInfo(int id) {
		return cageMaster[id];
	}

	public int GetShopProductMasterSize() {
		return shopProductMaster.Count;
	}

	//ショップの商品をマスターから読み込む
	public void LoadShopProductInfo()
	{
		// Until this runs the shop count is 0. Calling it again re-parses the same nodes and
		// overwrites entries with the same product id, so the count does not grow.
		foreach (XmlNode node in masterNode.SelectNodes(ShopProductInfo.TAG_SHOP_PRODUCT_INFO)) {
			ShopProductInfo info = new ShopProductInfo(node);
			shopProductMaster[info.productId] = info;
		}
	}

	public ShopProductInfo GetShopProductInfo(string productId) {
		return shopProductMaster[productId];
	}
}
