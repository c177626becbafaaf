/// <summary>
/// 送信するコマンド
/// </summary>
public class RequestCommand
{
	/// <summary>
	/// Each member's number is the matching ServletConst constant, so casting to int yields it.
	/// </summary>
	public enum E
	{
		RR_SESSION_MANAGE_REQUEST = ServletConst.REQUEST_START,
		RE_SESSION_MANAGE_REQUEST = ServletConst.REQUEST_END,
		RR_PLAYER_KPI = ServletConst.REQCMD_SEND_KPI,
	}
}
