/*
 * Parses one guide book node into its numeric id and the comma-separated list of oyaji ids it
 * contains, so "3,5,8" becomes [3, 5, 8].
 */
using System;
using System.Xml;

/// <summary>
/// ずかんの情報
/// </summary>
public class GuideBookInfo
{
	public const string TAG_GUIDE_BOOK_INFO = "GuideBookInfo";

	//ID属性
	private const string ATTRIBUTE_ID = "id";
	//オヤジのIDの一覧属性(カンマ区切り)
	private const string ATTRIBUTE_OYAJI_IDS = "oyajiIds";

	//ずかんのID
	private int _id;
	//載っているオヤジのIDの配列
	private int[] oyajiIdTable;

	public int id {
		get {return _id;}
	}

	/// <summary>
	/// Returns the stored array itself; DataManager.GetGuideBookId searches it with Array.IndexOf.
	/// </summary>
	public int[] GetOyajiIdTable() {
		return oyajiIdTable;
	}

	/// <summary>
	/// XMLのノードからずかんの情報を生成する
	/// </summary>
	/// <param name="node">ずかんの情報のノード</param>
	public GuideBookInfo(XmlNode node)
	{
		_id = int.Parse(node.Attributes[ATTRIBUTE_ID].Value);
		oyajiIdTable = Array.ConvertAll(node.Attributes[ATTRIBUTE_OYAJI_IDS].Value.Split(','), int.Parse);
	}
}
