/*
 * Checks that the guide book turns the camera gray, puts the Oyaji_1 prefab under its dialog for
 * id 1, shows an Oyaji_4 texture instead of a prefab for id 4, and that MainScene restores the old
 * color.
 */
using UnityEngine;
using Xunit;

public class GuideBookTests
{
	[Fact]
	public void ShowsLocalPrefabOrDownloadedIllustrationOnGrayAndRestoresCamera()
	{
		Game.StartWithFiles(new GuideBookTestScene(1));
		Color before = Camera.main.backgroundColor;
		Game.Frames(1);
		Assert.Equal(Color.gray, Camera.main.backgroundColor);
		Assert.Equal("GuideBookDialog(Clone)", Host.Find("Oyaji_1(Clone)")?.transform.parent.name);

		Game.Find<SceneManager>().ChangeScene(new GuideBookTestScene(4));
		Game.Frames(1);
		Assert.Equal(Color.gray, Camera.main.backgroundColor);
		Assert.Equal("Oyaji_4", Host.Find("Illustration").renderer.material.mainTexture?.name);
		Assert.Null(Host.Find("Oyaji_4(Clone)"));

		Game.Find<SceneManager>().ChangeScene(new MainScene());
		Game.Frames(1);
		Assert.Equal(before, Camera.main.backgroundColor);
	}
}
