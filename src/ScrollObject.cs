using UnityEngine;

/// <summary>
/// ドラッグで中身を縦にスクロールさせるオブジェクト
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class ScrollObject : MonoBehaviour
{
	/// <summary>
	/// スクロールイベント
	/// </summary>
	public enum ScrollEvent
	{
		BEGAN,		// タッチ開始
		ENDED		// タッチ終了
	}

	public delegate void EventHandler(ScrollObject scrollObject, ScrollEvent scrollEvent);

	// スクロールする中身
	public Transform target;

	// スクロール量の上限 (下限は 0)
	public float maxLimitY;

	private EventHandler eventHandler;

	public void RegisterEventHandler(EventHandler eventHandler)
	{
		this.eventHandler += eventHandler;
	}

	/// <summary>
	/// 先頭に戻す
	/// </summary>
	public void Reset()
	{
		Scroll(-target.localPosition.y);
	}

	/// <summary>
	/// 中身を dy 動かす (0..maxLimitY に収める)。実際に動いた量を返す
	/// </summary>
	protected float Scroll(float dy)
	{
		Vector3 position = target.localPosition;
		float y = Mathf.Clamp(position.y + dy, 0.0f, maxLimitY);
		target.localPosition = new Vector3(position.x, y, position.z);
		return y - position.y;
	}

	// 以下 InputManager から SendMessage で届く
	public virtual void OnTouchBegan()
	{
		if(eventHandler != null)
		{
			eventHandler(this, ScrollEvent.BEGAN);
		}
	}

	public virtual void OnTouchMoved(Vector2 delta)
	{
		Scroll(delta.y);
	}

	public virtual void OnTouchEnded()
	{
		if(eventHandler != null)
		{
			eventHandler(this, ScrollEvent.ENDED);
		}
	}
}
