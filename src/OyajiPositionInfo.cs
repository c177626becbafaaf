/*
 * Reads one position layout record: its id and how many FloorPosition and TreePosition child
 * elements it has. The positions themselves are not kept. DataManager passes these records to
 * CageInfo.
 */
using System.Xml;

/// <summary>
/// 檻の中のオヤジの位置の情報
/// </summary>
public class OyajiPositionInfo
{
	public const string TAG_OYAJI_POSITION_INFO = "OyajiPositionInfo";
	//床の位置のタグ
	private const string TAG_FLOOR_POSITION = "FloorPosition";
	//木の位置のタグ
	private const string TAG_TREE_POSITION = "TreePosition";

	//ID属性
	private const string ATTRIBUTE_ID = "id";

	//位置の情報のID
	private int _id;
	//床の位置の数
	private int floorPositionNum;
	//木の位置の数
	private int treePositionNum;

	public int id {
		get {return _id;}
	}

	public int GetFloorPositionNum() {
		return floorPositionNum;
	}

	public int GetTreePositionNum() {
		return treePositionNum;
	}

	/// <summary>
	/// XMLのノードから位置の情報を生成する
	/// </summary>
	/// <param name="node">位置の情報のノード(床と木の位置を子に持つ)</param>
	public OyajiPositionInfo(XmlNode node)
	{
		_id = int.Parse(node.Attributes[ATTRIBUTE_ID].Value);
		// SelectNodes with a bare tag name matches direct children only, so nested elements of the
		// same name are not counted.
		floorPositionNum = node.SelectNodes(TAG_FLOOR_POSITION).Count;
		treePositionNum = node.SelectNodes(TAG_TREE_POSITION).Count;
	}
}
