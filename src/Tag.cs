/// <summary>
/// 受信するタグ
/// </summary>
public class Tag
{
	public enum E
	{
		RE_TRANSACTION_ID = ServletConst.RESTAG_TRANSACTION_ID,
	}
}
