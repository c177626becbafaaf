using UnityEngine;

/// <summary>
/// 檻の背景
/// </summary>
public class CageBg : MonoBehaviour
{
	// 檻 ID -> 画像 ID (cage_%02d.img)
	public static int[] CAGE_IMAGE_ID_TABLE = { 0, 1 };

	public void SetInfo(CageInfo cageInfo)
	{
		renderer.material.mainTexture = Utils.CreateTextureFromImgFile(string.Format("cage_{0:D2}.img", CAGE_IMAGE_ID_TABLE[cageInfo.id]));
	}
}
