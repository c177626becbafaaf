/*
 * Parses one oyaji record into a numeric id and an isLocal flag. DataManager keys these records by
 * id.
 */
using System.Xml;

/// <summary>
/// オヤジの情報
/// </summary>
public class OyajiInfo
{
	public const string TAG_OYAJI_INFO = "OyajiInfo";

	//ID属性
	private const string ATTRIBUTE_ID = "id";
	//アプリ内に持っているか属性
	private const string ATTRIBUTE_IS_LOCAL = "isLocal";

	//オヤジのID
	private int _id;
	//アプリ内に持っているか(falseならダウンロードする)
	private bool _isLocal;

	public int id {
		get {return _id;}
	}

	public bool isLocal {
		get {return _isLocal;}
	}

	/// <summary>
	/// XMLのノードからオヤジの情報を生成する
	/// </summary>
	/// <param name="node">オヤジの情報のノード</param>
	public OyajiInfo(XmlNode node)
	{
		_id = int.Parse(node.Attributes[ATTRIBUTE_ID].Value);
		// bool.Parse accepts only true or false, in any letter case and with optional surrounding
		// whitespace; any other text throws FormatException.
		_isLocal = bool.Parse(node.Attributes[ATTRIBUTE_IS_LOCAL].Value);
	}
}
