/*
 * Holds one cage's master data read from an XML node: its id, name, price, item slot count, night
 * effect id and vertical offset, plus the oyaji position entry it points to. The constructor reads
 * each attribute directly, so a missing attribute or an unparsable number throws. The position id
 * must already be a key in the supplied dictionary, or the lookup throws KeyNotFoundException.
 * floorSize and treeSize are not stored; each read asks the shared OyajiPositionInfo.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

public class CageInfo
{
	/// <summary>
	/// Element names for callers that look up the master data and cage nodes; this class only reads
	/// attributes of the node it is given.
	/// </summary>
	public const string TAG_MASTER_DATA = "MasterData";

	public const string TAG_CAGE_INFO = "CageInfo";
	
	//ID属性
	private const string ATTRIBUTE_ID = "id";
	//名前属性
	private const string ATTRIBUTE_NAME = "name";
	//値段属性
	private const string ATTRIBUTE_PRICE = "price";
	//オヤジの位置の情報ID属性
	private const string ATTRIBUTE_POSITION_ID = "positionId";
	//アイテムの収納数属性
	private const string ATTRIBUTE_ITEM_SLOT_SIZE = "itemSlotSize";
	//夜の場合のエフェクトID属性
	private const string ATTRIBUTE_NIGHT_EFFECT_ID = "nightEffectId";
	//オヤジの位置をずらす値属性
	private const string ATTRIBUTE_OFFSET_Y = "offsetY";
	
	
	
	//檻のID
	private int _id;
	//檻の名前
	private string _name;
	//檻の値段
	private int _price;
	//オヤジの位置の配列
	private OyajiPositionInfo oyajiPositionInfo;
	//アイテムの収納数
	private int _itemSlotSize;
	//夜の場合のエフェクトのID
	private int _nightEffectId;
	//オヤジの位置をずらす値
	private float _offsetY;
	
	public int id {
		get {return _id;}
	}
	
	public string name {
		get {return _name;}
	}

	public int price {
		get {return _price;}
	}
	
	public int floorSize {
		get {return oyajiPositionInfo.GetFloorPositionNum();}
	}
	
	public int treeSize {
		get {return oyajiPositionInfo.GetTreePositionNum();}
	}
	
	public OyajiPositionInfo GetOyajiPositionInfo() {
		return oyajiPositionInfo;
	}
	
	//アイテムの収納数
	public int itemSlotSize {
		get {return _itemSlotSize;}
	}
	
	//夜の時の効果の種類
	public int nightEffectId {
		get {return _nightEffectId;}
	}
	
	//オヤジの位置をずらす値
	public float offsetY {
		get {return _offsetY;}
	}

	/// <summary>
	/// XMLのノードから檻の情報を生成する
	/// </summary>
	/// <param name="oyajiPositionMaster">オヤジの位置情報のマスター</param>
	/// <param name="node">檻の情報のノード</param>
	public CageInfo(Dictionary<int, OyajiPositionInfo> oyajiPositionMaster, XmlNode node)
	{
		//直接ゲットしている
		_id = int.Parse(node.Attributes[ATTRIBUTE_ID].Value);
		_name = node.Attributes[ATTRIBUTE_NAME].Value;
		_price = int.Parse(node.Attributes[ATTRIBUTE_PRICE].Value);
		
		int oyajiPositionId = int.Parse(node.Attributes[ATTRIBUTE_POSITION_ID].Value);
		oyajiPositionInfo = oyajiPositionMaster[oyajiPositionId];
		_itemSlotSize = int.Parse(node.Attributes[ATTRIBUTE_ITEM_SLOT_SIZE].Value);
		_nightEffectId = int.Parse(node.Attributes[ATTRIBUTE_NIGHT_EFFECT_ID].Value);
		// Parsed with the invariant culture, so "0.5" reads the same under a locale that uses a
		// comma as the decimal mark; the integer fields use the current culture.
		_offsetY = float.Parse(node.Attributes[ATTRIBUTE_OFFSET_Y].Value, CultureInfo.InvariantCulture);
	}
}
