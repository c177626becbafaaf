using UnityEngine;

/// <summary>
/// ゲーム座標での画面サイズ (メインカメラに付ける)
/// </summary>
public class GameScreen : MonoBehaviour
{
	// 画面幅 (固定)
	public float width = 480.0f;

	// 画面高さ (端末の縦横比から)
	public float height;

	// レイアウトに必要な高さ
	public float requireHeight = 720.0f;

	void Awake()
	{
		height = (float)Screen.height / (float)Screen.width * width;
	}
}
