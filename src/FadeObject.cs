using UnityEngine;

/// <summary>
/// 画面を覆うフェード (閉じた状態 = 画面が覆われている)
/// </summary>
public class FadeObject : MonoBehaviour
{
	// 開閉アニメーションの時間 (秒)
	private const float ANIMATION_TIME = 0.25f;

	// 覆い具合 (0: 開いている, 1: 閉じている)
	private float rate;

	// 目標の覆い具合
	private float targetRate;

	public void CloseImmediately()
	{
		rate = targetRate = 1.0f;
	}

	/// <summary>
	/// 開く (animated: false ならすぐに)
	/// </summary>
	public void Open(bool animated)
	{
		targetRate = 0.0f;
		if(!animated)
		{
			rate = 0.0f;
		}
	}

	public void Close()
	{
		targetRate = 1.0f;
	}

	public bool IsOpened()
	{
		return rate == 0.0f;
	}

	public bool IsAnimating()
	{
		return rate != targetRate;
	}

	void Update()
	{
		float step = Time.deltaTime / ANIMATION_TIME;
		rate = (rate < targetRate) ? Mathf.Min(rate + step, targetRate) : Mathf.Max(rate - step, targetRate);
	}
}
