using UnityEngine;

/// <summary>
/// タイトル画面の文字付きボタン
/// </summary>
public class TitleMenuButton : MonoBehaviour
{
	public ButtonObject buttonObject;

	/// <summary>
	/// ボタンの文字 (ボタンと同じ GameObject に置き、文字に触れてもボタンに届く)
	/// </summary>
	public void SetInfo(string text)
	{
		buttonObject.GetComponent<TextMesh>().text = text;
	}
}
