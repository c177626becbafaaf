/// <summary>
/// 文字列定数
/// </summary>
public class StringConst
{
	// 通信失敗のリトライ確認
	public static readonly string[] NETWORK_RETRY_MESSAGE = {
		"通信に失敗しました。",
		"もう一度通信しますか？",
	};

	// 空き容量不足
	public static readonly string[] FULL_STORAGE_MESSAGE = {
		"端末の空き容量が足りません。",
		"アプリを終了します。",
	};

	// 広告ウォールの画像情報 (AdManager のコールバックで設定)
	public static string AP_WALL_IMG_INFO = string.Empty;
}
