/*
 * Parses one quest record and turns its conditions and rewards into display text. Optional numeric
 * attributes become −1 when absent, and the text builders test for ≥ 0 to decide what to show,
 * looking up guide book and cage names through DataManager.
 */
using System.Xml;

/// <summary>
/// クエストの情報
/// </summary>
public class QuestInfo
{
	//クエストの状態(GameDataに数値で保存する)
	public enum State
	{
		/// <summary>
		/// These are stored in GameData as 0 and 1, so a missing or trimmed saved state reads as
		/// NOT_CLEAR.
		/// </summary>
		NOT_CLEAR,
		CLEAR,
	}

	public const string TAG_QUEST_INFO = "QuestInfo";
	//補足説明の行のタグ
	private const string TAG_SUB_DESCRIPTION = "SubDescription";

	//ID属性
	private const string ATTRIBUTE_ID = "id";
	//タイトル属性
	private const string ATTRIBUTE_TITLE = "title";
	//条件:集めるオヤジの数属性
	private const string ATTRIBUTE_OYAJI_NUM = "oyajiNum";
	//条件:見つけるオヤジのID属性
	private const string ATTRIBUTE_OYAJI_ID = "oyajiId";
	//報酬:ポイント属性
	private const string ATTRIBUTE_POINT = "point";
	//報酬:檻のID属性
	private const string ATTRIBUTE_CAGE_ID = "cageId";

	//クエストのID
	private int _id;
	//タイトル
	private string _title;
	//補足説明(無い場合はnull)
	private string[] subDescriptions;
	//条件の値(無い場合は-1)
	private int oyajiNum;
	private int oyajiId;
	//報酬の値(無い場合は-1)
	private int point;
	private int cageId;

	public int id {
		get {return _id;}
	}

	public string title {
		get {return _title;}
	}

	public string[] GetSubDescriptions() {
		return subDescriptions;
	}

	//条件から説明文を作る
	public string[] GetDescriptions(DataManager dataManager)
	{
		// A specific oyaji id takes precedence over a count. For example, oyajiId 12 listed in
		// guide book 3 gives "オヤジNo.12を見つけよう" and "(ずかん3)", and an id found in no book shows
		// ずかん-1.
		if (oyajiId >= 0) {
			return new string[] {"オヤジNo." + oyajiId + "を見つけよう", "(ずかん" + dataManager.GetGuideBookId(oyajiId) + ")"};
		}
		return new string[] {"オヤジを" + oyajiNum + "人集めよう"};
	}

	//報酬をすべて並べた文字列を作る
	public string GetAllRewardText(DataManager dataManager)
	{
		// point 100 with cageId 2 gives "100pt", a space and that cage's name. With no point only
		// the name appears, and with neither the text is empty.
		string text = point >= 0 ? point + "pt" : "";
		if (cageId >= 0) {
			text += (text.Length > 0 ? " " : "") + dataManager.GetCageInfo(cageId).name;
		}
		return text;
	}

	/// <summary>
	/// XMLのノードからクエストの情報を生成する
	/// </summary>
	public QuestInfo(XmlNode node)
	{
		_id = int.Parse(node.Attributes[ATTRIBUTE_ID].Value);
		_title = node.Attributes[ATTRIBUTE_TITLE].Value;
		oyajiNum = GetInt(node, ATTRIBUTE_OYAJI_NUM);
		oyajiId = GetInt(node, ATTRIBUTE_OYAJI_ID);
		point = GetInt(node, ATTRIBUTE_POINT);
		cageId = GetInt(node, ATTRIBUTE_CAGE_ID);

		XmlNodeList lines = node.SelectNodes(TAG_SUB_DESCRIPTION);
		// subDescriptions stays null when there are no lines, and QuestDialog relies on that to
		// fall back on GetDescriptions.
		if (lines.Count > 0) {
			subDescriptions = new string[lines.Count];
			for (int i = 0; i < lines.Count; i++) {
				subDescriptions[i] = lines[i].InnerText;
			}
		}
	}

	//省略できる数値の属性(無い場合は-1)
	private static int GetInt(XmlNode node, string name)
	{
		XmlAttribute attribute = node.Attributes[name];
		return attribute == null ? -1 : int.Parse(attribute.Value);
	}
}
