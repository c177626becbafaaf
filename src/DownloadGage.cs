using UnityEngine;

/// <summary>
/// ダウンロード進捗ゲージ
/// </summary>
public class DownloadGage : MonoBehaviour
{
	// 進捗 (%)
	public NumberDisplay parcentage;
}
