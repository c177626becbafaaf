using UnityEngine;

/// <summary>
/// タッチできるボタン
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class ButtonObject : MonoBehaviour
{
	/// <summary>
	/// タッチイベント
	/// </summary>
	public enum TouchEvent
	{
		BEGAN,		// タッチ開始
		ENDED		// タッチ終了
	}

	public delegate void EventHandler(ButtonObject buttonObject, TouchEvent touchEvent);

	// ボタン ID
	public int id;

	private EventHandler eventHandler;

	public void RegisterEventHandler(EventHandler eventHandler)
	{
		this.eventHandler += eventHandler;
	}

	// 以下 InputManager から SendMessage で届く
	void OnTouchBegan()
	{
		Raise(TouchEvent.BEGAN);
	}

	void OnTouchEnded()
	{
		Raise(TouchEvent.ENDED);
	}

	private void Raise(TouchEvent touchEvent)
	{
		if(eventHandler != null)
		{
			eventHandler(this, touchEvent);
		}
	}
}
