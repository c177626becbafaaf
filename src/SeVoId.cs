/// <summary>
/// SE VO の ID (SoundManager.seVos の添字)
/// </summary>
public enum SeVoId
{
	SE_DECIDE,	// 決定
	SE_OK,		// OK
	SE_NG,		// NG
	SE_OPEN,	// 開く
	SE_CLOSE,	// 閉じる
}
