/// <summary>
/// 受信するデータの開始・終了コード
/// </summary>
public class ResponseCommand
{
	/// <summary>
	/// Each member's number is the matching ServletConst constant.
	/// </summary>
	public enum E
	{
		RR_SESSION_MANAGE_RESPONSE = ServletConst.RESPONSE_START,
		RE_SESSION_MANAGE_RESPONSE = ServletConst.RESPONSE_END,
	}
}
