/// <summary>
/// BGM JGL の ID (SoundManager.bgmJgls の添字)
/// </summary>
public enum BgmJglId
{
	BGM_MAIN,	// メイン
}
