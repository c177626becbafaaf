using UnityEngine;

/// <summary>
/// 広告を管理するクラス ("AdManager" に付ける)
/// </summary>
public class AdManager : MonoBehaviour
{
	// 終了時広告の画像ファイル
	private static readonly string[] EXIT_AD_NAMES = {
		"exit_ad_00.img",
		"exit_ad_01.img",
	};

	public string[] GetExitAdNames()
	{
		return EXIT_AD_NAMES;
	}

	public void Init()
	{
		Debug.Log("AdManager.Init");
	}

	public void setBannerAdVisivliry(bool visible)
	{
		NativeMethod._setBannerAdVisivliry(visible);
	}

	public void setTopIconAdVisivliry(bool visible)
	{
		NativeMethod._setTopIconAdVisivliry(visible);
	}

	/// <summary>
	/// 広告ウォールの画像情報 ("0,画像 URL") が APUnityPlugin から届く
	/// </summary>
	void CallBack_APWallImageInfo(string info)
	{
		StringConst.AP_WALL_IMG_INFO = info;
	}
}
