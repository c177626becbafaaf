using UnityEngine;

/// <summary>
/// マスクカメラの描画範囲 (ビューポート座標)
/// </summary>
public class Scissor : MonoBehaviour
{
	// マスクレイヤー
	private const int MASK_LAYER = 15;

	public Rect scissorRect;

	/// <summary>
	/// 範囲を適用し、マスクレイヤーだけを描くようにする
	/// </summary>
	public void PreRender()
	{
		GetComponent<Camera>().cullingMask = 1 << MASK_LAYER;
	}
}
