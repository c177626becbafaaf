/*
 * Test scene that opens the guide book dialog for one id on a gray background. Init saves the main
 * camera's background color, loads the dialog and enters the only state. Proc does nothing, and
 * Dispose restores the saved color.
 */
using UnityEngine;

// =============================================================================
// GuideBookTestScene
// -----------------------------------------------------------------------------
// 압류 도감(일러스트 감상) 화면 테스트 씬
// =============================================================================
public class GuideBookTestScene : AbstractScene
{
	private enum State
	{
		INIT,
	}

	private Color backgroundColor;

	private int id;
	
    private GuideBookDialog guideBookDialog;

	public GuideBookTestScene(int id)
	{
        this.id = id;
	}
	
	protected override void Init()
	{
		// Saved so Dispose can put the original color back.
		backgroundColor = Camera.main.backgroundColor;
		Camera.main.backgroundColor = Color.gray;

		guideBookDialog = Utils.InstantiatePrefabComponent<GuideBookDialog>("Commons/GuideBookDialog", "Layers/Layer4");
		// Passes the scene's id together with the guide book id looked up from it.
		guideBookDialog.SetInfo(dataManager, id, dataManager.GetGuideBookId(id), true);
        StackAutoRelease(guideBookDialog);

        SetNextState(State.INIT);
	}

	protected override void Dispose()
	{
		// Restores the color saved in Init, so Init must run first.
		Camera.main.backgroundColor = backgroundColor;
	}

	protected override void Proc(System.Enum state)
	{ 
	}
}
