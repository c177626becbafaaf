/*
 * After Play, Update sets the material alpha to |1 − time| while keeping the colour, with time
 * wrapping at 2 s: 0 s gives 1, 1 s gives 0, and 2 s wraps back to 1.
 */
using UnityEngine;

/// <summary>
/// アルファ値の点滅
/// </summary>
public class AlphaBlinkAnimation : MonoBehaviour
{
	// 消えてまた現れるまでの時間 (秒)
	private const float BLINK_TIME = 2.0f;

	private bool isPlaying;

	private float time;

	public void Play()
	{
		isPlaying = true;
		time = 0.0f;
	}

	void Update()
	{
		if(!isPlaying)
		{
			return;
		}

		// 1 -> 0 -> 1 を繰り返す
		time = (time + Time.deltaTime) % BLINK_TIME;
		Color color = renderer.material.color;
		renderer.material.color = new Color(color.r, color.g, color.b, Mathf.Abs(1.0f - time * 2.0f / BLINK_TIME));
	}
}
