/*
 * Message dialog. SetContents writes the lines to the Contents text, SetButton adds one or two
 * buttons under the dialog, and Open or Close start a 0.25 s timer. IsAnimating reports on that
 * timer, and AbstractScene.EnqueueWait polls it.
 */
using UnityEngine;

/// <summary>
/// メッセージとボタンのダイアログ
/// </summary>
public class SystemDialog : MonoBehaviour
{
	// 開閉アニメーションの時間 (秒)
	private const float ANIMATION_TIME = 0.25f;

	// アニメーションの残り時間
	private float animationTime;

	/// <summary>
	/// 本文設定
	/// </summary>
	public void SetContents(string[] lines, float characterSize, float lineSpace)
	{
		TextMesh contents = transform.Find("Contents").GetComponent<TextMesh>();
		contents.text = string.Join("\n", lines);
		contents.characterSize = characterSize;
		contents.lineSpacing = lineSpace;
	}

	/// <summary>
	/// ボタン生成 (leftPrefab が null なら右だけ)
	/// </summary>
	public void SetButton(string leftPrefab, string rightPrefab, int leftId, int rightId, ButtonObject.EventHandler eventHandler)
	{
		if(leftPrefab != null)
		{
			CreateButton(leftPrefab, leftId, eventHandler);
		}
		// The right button is always created. Both buttons share eventHandler, so the handler
		// tells them apart by the ids given here.
		CreateButton(rightPrefab, rightId, eventHandler);
	}

	private void CreateButton(string prefab, int id, ButtonObject.EventHandler eventHandler)
	{
		ButtonObject button = Utils.InstantiatePrefabComponent<ButtonObject>(prefab, transform);
		button.id = id;
		button.RegisterEventHandler(eventHandler);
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
		// Before the first Open the timer is 0, so the dialog reports that it is not animating.
		return animationTime > 0.0f;
	}

	void Update()
	{
		animationTime -= Time.deltaTime;
	}
}
