/*
 * Acts as one row of the quest list. SetInfo fills the Title, Descriptions and Reward text
 * children and hooks up the row's ButtonObject, whose release events are passed on as the quest id
 * to every registered listener.
 */
using UnityEngine;

/// <summary>
/// クエスト一覧の 1 行
/// </summary>
[RequireComponent(typeof(ButtonObject))]
public class QuestButton : MonoBehaviour
{
	public delegate void EventHandler(int id);

	// クエスト ID
	private int id;

	private EventHandler eventHandler;

	public void SetInfo(int id, string title, string[] descriptions, string rewardText)
	{
		this.id = id;

		// 文字はボタンの下の子に置く (文字へのタッチもボタンに届く)
		transform.Find("Title").GetComponent<TextMesh>().text = title;
		transform.Find("Descriptions").GetComponent<TextMesh>().text = string.Join("\n", descriptions);
		transform.Find("Reward").GetComponent<TextMesh>().text = rewardText;

		GetComponent<ButtonObject>().RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
	}

	public void RegisterEventHandler(EventHandler eventHandler)
	{
		// Handlers are combined, so each registration adds a listener. With none registered, a
		// release is ignored.
		this.eventHandler += eventHandler;
	}

	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		if(touchEvent == ButtonObject.TouchEvent.ENDED)
		{
			if(eventHandler != null)
			{
				eventHandler(id);
			}
		}
	}
}
