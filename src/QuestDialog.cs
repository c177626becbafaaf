/*
 * Quest detail dialog. SetInfo fills the text from QuestInfo and adds a close button, and Open or
 * Close start a 0.25 s timer. IsAnimating reports on that timer, and AbstractScene.EnqueueWait
 * polls it.
 */
using UnityEngine;

/// <summary>
/// クエスト詳細ダイアログ
/// </summary>
public class QuestDialog : MonoBehaviour
{
	// 開閉アニメーションの時間 (秒)
	private const float ANIMATION_TIME = 0.25f;

	// クリア済みスタンプ
	public FadeObject stamp;

	// アニメーションの残り時間
	private float animationTime;

	/// <summary>
	/// 内容設定 (isCleared: スタンプを出す, isShowReward: 報酬を出す)
	/// </summary>
	public void SetInfo(DataManager dataManager, int questId, string closeButtonPrefab, int closeButtonId,
		ButtonObject.EventHandler eventHandler, bool isCleared, bool isShowReward)
	{
		QuestInfo info = dataManager.GetQuestInfo(questId);

		// サブ説明があればそれを、なければ組み立てた説明を出す
		string[] descriptions = info.GetSubDescriptions();
		// QuestInfo returns null when the quest has no SubDescription lines, and only then are
		// lines generated from its conditions.
		if(descriptions == null)
		{
			descriptions = info.GetDescriptions(dataManager);
		}

		transform.Find("Title").GetComponent<TextMesh>().text = info.title;
		transform.Find("Descriptions").GetComponent<TextMesh>().text = string.Join("\n", descriptions);
		Transform reward = transform.Find("Reward");
		reward.GetComponent<TextMesh>().text = info.GetAllRewardText(dataManager);
		// The reward text is always set; isShowReward only toggles whether it is visible.
		reward.gameObject.SetActive(isShowReward);

		stamp.gameObject.SetActive(isCleared);

		// 閉じるボタン
		ButtonObject closeButton = Utils.InstantiatePrefabComponent<ButtonObject>(closeButtonPrefab, transform);
		closeButton.id = closeButtonId;
		closeButton.RegisterEventHandler(eventHandler);
	}

	public void Open()
	{
		animationTime = ANIMATION_TIME;
	}

	public void Close()
	{
		animationTime = ANIMATION_TIME;
	}

	public bool IsAnimating()
	{
		return animationTime > 0.0f;
	}

	void Update()
	{
		// The timer keeps falling below zero after it finishes. At 60 fps the dialog reports
		// animating for about 15 frames.
		animationTime -= Time.deltaTime;
	}
}
