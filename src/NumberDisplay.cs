using UnityEngine;

/// <summary>
/// 数値表示
/// </summary>
public class NumberDisplay : MonoBehaviour
{
	/// <summary>
	/// 数値設定 (digits: 最小桁数, 足りない桁は 0 で埋める。0 なら埋めない)
	/// </summary>
	public void SetNumber(int value, int digits)
	{
		GetComponent<TextMesh>().text = value.ToString("D" + digits);
	}
}
