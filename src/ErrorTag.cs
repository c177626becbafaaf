/// <summary>
/// 受信するエラーのタグ
/// </summary>
public class ErrorTag
{
	public enum E
	{
		/// <summary>
		/// Each member's number is the matching ServletConst tag, so a received tag casts directly
		/// to E.
		/// </summary>
		MAINTENANCE = ServletConst.RESTAG_SERVER_MAINTENANCE,
		MESSAGE = ServletConst.RESTAG_SERVER_ERROR,
	}
}
