using UnityEngine;

/// <summary>
/// 図鑑ダイアログ (オヤジのイラストを見る)
/// </summary>
public class GuideBookDialog : MonoBehaviour
{
	/// <summary>
	/// 内容設定 (guideBookId はこの画面では使わない; isShowIllustration: イラストを出す)
	/// </summary>
	public void SetInfo(DataManager dataManager, int oyajiId, int guideBookId, bool isShowIllustration)
	{
		if(!isShowIllustration)
		{
			return;
		}

		if(dataManager.GetOyajiInfo(oyajiId).isLocal)
		{
			// 同梱のプレハブ
			Utils.InstantiatePrefabComponent<Transform>("Oyaji/Oyaji_" + oyajiId, transform);
		}
		else
		{
			// ダウンロードして展開済みの画像
			transform.Find("Illustration").GetComponent<Renderer>().material.mainTexture = Utils.CreateTextureFromImgFile("Oyaji_" + oyajiId);
		}
	}
}
