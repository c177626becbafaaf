/*
 * Stores the knob height passed to SetHeight and exposes it read-only through height.
 */
using UnityEngine;

/// <summary>
/// スクロールバー
/// </summary>
public class ScrollBar : MonoBehaviour
{
	// つまみの高さ
	private float _height;

	public float height
	{
		get {return _height;}
	}

	public void SetHeight(float height)
	{
		_height = height;
	}
}
