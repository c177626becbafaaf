/*
 * Turns mouse button 0 into touch messages. A press raycasts from the main camera and remembers
 * the object hit, a drag sends the movement since the last sent position, and a release ends the
 * touch. Only the object hit on press gets the later messages, even if the pointer leaves it.
 */
using UnityEngine;

/// <summary>
/// タッチを拾って触れたオブジェクトに SendMessage で渡す
/// </summary>
public class InputManager : MonoBehaviour
{
	// シザーカメラだけが描くマスクレイヤー
	private const int MASK_LAYER = 15;

	private const float RAY_DISTANCE = 1000.0f;

	private GameScreen gameScreen;

	// シザーダイアログ表示中 (マスクレイヤーも触れる)
	private bool isSissorDialog;

	// タッチ中のオブジェクト
	private GameObject touchedObject;

	private Vector3 lastPosition;

	public void SetSissorDialogFlg(bool flg)
	{
		isSissorDialog = flg;
	}

	void Start()
	{
		gameScreen = FindObjectOfType<GameScreen>();
	}

	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			// Layer 15 is left out of the ray unless SetSissorDialogFlg(true) was called, in which
			// case every layer can be hit.
			int mask = isSissorDialog ? ~0 : ~(1 << MASK_LAYER);
			RaycastHit hit;
			if(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, RAY_DISTANCE, mask))
			{
				touchedObject = hit.collider.gameObject;
				lastPosition = Input.mousePosition;
				touchedObject.SendMessage("OnTouchBegan", null, SendMessageOptions.DontRequireReceiver);
			}
		}
		else if(touchedObject != null && Input.GetMouseButton(0))
		{
			Vector3 position = Input.mousePosition;
			// Nothing is sent on frames where the pointer did not move.
			if(position.x != lastPosition.x || position.y != lastPosition.y)
			{
				// ピクセルをゲーム座標に
				float scale = gameScreen.width / Screen.width;
				Vector2 delta = new Vector2((position.x - lastPosition.x) * scale, (position.y - lastPosition.y) * scale);
				lastPosition = position;
				touchedObject.SendMessage("OnTouchMoved", delta, SendMessageOptions.DontRequireReceiver);
			}
		}

		// This is checked after the press branch, so a press and a release in the same frame send
		// OnTouchBegan and then OnTouchEnded.
		if(touchedObject != null && Input.GetMouseButtonUp(0))
		{
			touchedObject.SendMessage("OnTouchEnded", null, SendMessageOptions.DontRequireReceiver);
			touchedObject = null;
		}
	}
}
