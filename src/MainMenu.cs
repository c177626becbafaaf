/*
 * Bottom menu with one ButtonObject child per Page, each child named after its Page value.
 * Releasing any button except the one for the current page plays the decide sound and hands a
 * newly created scene to the registered handler.
 */
using UnityEngine;

/// <summary>
/// 画面下のメインメニュー (ページごとにボタン 1 つ)
/// </summary>
public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// ページ (ボタンの子オブジェクト名と同じ)
	/// </summary>
	public enum Page
	{
		MAIN,		// メイン
		QUEST		// クエスト
	}

	public delegate void EventHandler(AbstractScene nextScene);

	// ボタンの文字 (Page 順)
	private static readonly string[] LABELS = { "メイン", "クエスト" };

	private SoundManager soundManager;

	private EventHandler eventHandler;

	// 表示中のページ
	private Page page;

	void Awake()
	{
		// LABELS, the Page enum and the child names must line up index for index. Each button's id
		// is its Page value as an int.
		for(int i = 0; i < LABELS.Length; i++)
		{
			ButtonObject button = transform.Find(((Page)i).ToString()).GetComponent<ButtonObject>();
			button.id = i;
			button.GetComponent<TextMesh>().text = LABELS[i];
			button.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		}
	}

	public void SetInfo(DataManager dataManager, SoundManager soundManager)
	{
		this.soundManager = soundManager;
	}

	public void RegisterEventHandler(EventHandler eventHandler)
	{
		this.eventHandler = eventHandler;
	}

	public void SetPage(Page page)
	{
		this.page = page;
	}

	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		// 表示中のページのボタンは何もしない
		if(touchEvent != ButtonObject.TouchEvent.ENDED || buttonObject.id == (int)page)
		{
			return;
		}

		// soundManager comes from SetInfo and eventHandler from RegisterEventHandler, and both
		// must be set before any button is released.
		soundManager.PlaySeVo(SeVoId.SE_DECIDE, false);

		switch((Page)buttonObject.id)
		{
		case Page.MAIN:
		{
			eventHandler(new MainScene());
		}
		break;
		case Page.QUEST:
		{
			eventHandler(new QuestScene());
		}
		break;
		}	// page
	}
}
