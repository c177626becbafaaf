/*
 * Adds inertia to ScrollObject. Each drag records the last vertical delta as the speed, and a
 * release starts coasting. Update then scales the speed by 0.9 per frame until Scroll moves less
 * than 0.5, and then raises ENDED. A new touch cancels coasting.
 */
using UnityEngine;

/// <summary>
/// 指を離した後も慣性で動き続けるスクロールオブジェクト
/// </summary>
public class SmoothScrollObject : ScrollObject
{
	// 1 フレームごとの速度の減衰率
	private const float DECAY = 0.9f;
	// これより遅くなったら止める
	private const float STOP_SPEED = 0.5f;

	/// <summary>
	/// スムーススクロールイベント
	/// </summary>
	public enum SmoothScrollEvent
	{
		ENDED		// 停止
	}

	public new delegate void EventHandler(SmoothScrollEvent smoothScrollEvent);

	private EventHandler smoothEventHandler;

	// 1 フレームの移動量
	private float speed;
	// 慣性で動いている
	private bool isSmoothing;
	// 指を離したフレーム
	private int endedFrame;

	public void RegisterEventHandler(EventHandler eventHandler)
	{
		smoothEventHandler += eventHandler;
	}

	public override void OnTouchBegan()
	{
		isSmoothing = false;
		speed = 0.0f;
		base.OnTouchBegan();
	}

	public override void OnTouchMoved(Vector2 delta)
	{
		base.OnTouchMoved(delta);
		speed = delta.y;
	}

	public override void OnTouchEnded()
	{
		base.OnTouchEnded();
		isSmoothing = true;
		endedFrame = Time.frameCount;
	}

	void Update()
	{
		// 止まったと知らせるのは指を離した次のフレーム以降
		if(!isSmoothing || Time.frameCount == endedFrame)
		{
			return;
		}

		// If Scroll returns the full amount, a release at speed 10 moves 9, then 8.1, and so on,
		// and stops on the 29th coasting frame.
		speed *= DECAY;
		if(Mathf.Abs(Scroll(speed)) < STOP_SPEED)
		{
			isSmoothing = false;
			speed = 0.0f;
			if(smoothEventHandler != null)
			{
				smoothEventHandler(SmoothScrollEvent.ENDED);
			}
		}
	}
}
