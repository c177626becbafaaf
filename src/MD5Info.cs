/*
 * Parses one master record pairing a downloadable file name with its expected MD5 string.
 * DataManager keys these records by fileName, so when a name repeats only the later record is
 * kept.
 */
using System.Xml;

/// <summary>
/// ダウンロードするファイルのMD5の情報
/// </summary>
public class MD5Info
{
	public const string TAG_MD5_INFO = "MD5Info";

	//ファイル名属性
	private const string ATTRIBUTE_FILE_NAME = "fileName";
	//MD5属性
	private const string ATTRIBUTE_MD5 = "md5";

	//ファイル名
	private string _fileName;
	//MD5(小文字の16進)
	private string _md5;

	public string fileName {
		get {return _fileName;}
	}

	public string md5 {
		get {return _md5;}
	}

	/// <summary>
	/// XMLのノードからMD5の情報を生成する
	/// </summary>
	/// <param name="node">MD5の情報のノード</param>
	public MD5Info(XmlNode node)
	{
		_fileName = node.Attributes[ATTRIBUTE_FILE_NAME].Value;
		_md5 = node.Attributes[ATTRIBUTE_MD5].Value;
	}
}
