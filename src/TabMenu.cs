/*
 * Labels the child buttons Tab0 and Tab1 and, when a touch on one ends, plays the decide sound and
 * passes that button's index to every registered handler. SetInfo must run before any touch, since
 * the handler plays through the SoundManager it stores.
 */
using UnityEngine;

/// <summary>
/// 絞り込みタブ (子の Tab0, Tab1 がボタン)
/// </summary>
public class TabMenu : MonoBehaviour
{
	// タブの表示 (index 0: 未クリア, 1: クリア済み)
	private static readonly string[] LABELS = { "未クリア", "クリア済み" };

	public delegate void TabButtonEventHandler(int index);

	private SoundManager soundManager;

	private TabButtonEventHandler collectEventHandler;

	public void SetInfo(SoundManager soundManager)
	{
		this.soundManager = soundManager;

		// Each index needs a child named "Tab" plus that index with a ButtonObject on it;
		// otherwise Find gives null and the GetComponent call after it throws.
		for(int n = 0; n < LABELS.Length; n++)
		{
			ButtonObject tab = transform.Find("Tab" + n).GetComponent<ButtonObject>();
			tab.id = n;
			tab.GetComponent<TextMesh>().text = LABELS[n];
			tab.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		}
	}

	public void RegisterCollectEventHandler(TabButtonEventHandler eventHandler)
	{
		collectEventHandler += eventHandler;
	}

	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		if(touchEvent == ButtonObject.TouchEvent.ENDED)
		{
			soundManager.PlaySeVo(SeVoId.SE_DECIDE, false);
			if(collectEventHandler != null)
			{
				collectEventHandler(buttonObject.id);
			}
		}
	}
}
