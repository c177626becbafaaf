/*
 * Parses one upcoming-package record: a release date, the text size and line spacing for its
 * description, and the description lines taken from Description child elements in document order.
 */
using System;
using System.Globalization;
using System.Xml;

/// <summary>
/// 新着パッケージの情報
/// </summary>
public class NewPackageInfo
{
	public const string TAG_NEW_PACKAGE_INFO = "NewPackageInfo";
	//説明文の行のタグ
	private const string TAG_DESCRIPTION = "Description";

	//リリース予定日属性(yyyy-MM-dd)
	private const string ATTRIBUTE_RELEASE_DATE = "releaseDate";
	//文字の大きさ属性
	private const string ATTRIBUTE_CHARACTER_SIZE = "characterSize";
	//行間属性
	private const string ATTRIBUTE_LINE_SPACE = "lineSpace";

	//リリース予定日
	private DateTime releaseDate;
	//説明文
	private string[] descriptions;
	//文字の大きさ
	private float _characterSize;
	//行間
	private float _lineSpace;

	public float characterSize {
		get {return _characterSize;}
	}

	public float lineSpace {
		get {return _lineSpace;}
	}

	//リリース予定日を越えているか
	public bool isReleased {
		// A date without a time parses as midnight, so the package counts as released from the
		// start of that day in local time.
		get {return releaseDate <= DateTime.Now;}
	}

	public string[] GetDescriptions() {
		return descriptions;
	}

	/// <summary>
	/// XMLのノードから新着パッケージの情報を生成する
	/// </summary>
	/// <param name="node">新着パッケージの情報のノード</param>
	public NewPackageInfo(XmlNode node)
	{
		releaseDate = DateTime.Parse(node.Attributes[ATTRIBUTE_RELEASE_DATE].Value);
		// Invariant culture makes "1.5" parse the same on every device locale, while the date uses
		// the current culture.
		_characterSize = float.Parse(node.Attributes[ATTRIBUTE_CHARACTER_SIZE].Value, CultureInfo.InvariantCulture);
		_lineSpace = float.Parse(node.Attributes[ATTRIBUTE_LINE_SPACE].Value, CultureInfo.InvariantCulture);

		XmlNodeList lines = node.SelectNodes(TAG_DESCRIPTION);
		// With no Description children this is an empty array, never null.
		descriptions = new string[lines.Count];
		for (int i = 0; i < lines.Count; i++) {
			descriptions[i] = lines[i].InnerText;
		}
	}
}
