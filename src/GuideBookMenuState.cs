/// <summary>
/// ずかんのメニューの状態
/// </summary>
public enum GuideBookMenuState
{
	//未開放
	NONE,
	//開放されたが未読
	NEW,
}
