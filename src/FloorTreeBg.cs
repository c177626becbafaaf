using UnityEngine;

/// <summary>
/// 床と木の背景
/// </summary>
public class FloorTreeBg : MonoBehaviour
{
	// 床 ID -> 画像 ID (floor_%02d.img)
	public static int[] FLOOR_IMAGE_ID_TABLE = { 0, 1 };

	// 木 ID -> 画像 ID (tree_%02d.img)
	public static int[] TREE_IMAGE_ID_TABLE = { 0, 1 };

	public Renderer floor;
	public Renderer tree;

	public void SetInfo(int floorId, int treeId)
	{
		floor.material.mainTexture = Utils.CreateTextureFromImgFile(string.Format("floor_{0:D2}.img", FLOOR_IMAGE_ID_TABLE[floorId]));
		tree.material.mainTexture = Utils.CreateTextureFromImgFile(string.Format("tree_{0:D2}.img", TREE_IMAGE_ID_TABLE[treeId]));
	}
}
