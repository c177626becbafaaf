/*
 * Checks the title screen: new-package notices shown once and recorded as bits in a PlayerPrefs
 * flag, the title tap into the main scene, the wall image loaded from the server or replaced by a
 * plain button, the trip from the main menu to the quest list and back, and leaving the title
 * before the wall image arrives.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class TitleTests
{
	[Fact]
	public void ReleasedPackagesAnnouncedOnceThenTitleGoesToMain()
	{
		TitleScene title = new TitleScene();
		string data = Game.StartWithFiles(title);
		string[] texts = { "新しいオヤジが\n登場しました!", "木の檻が登場!" };
		for (int i = 0; i < texts.Length; i++) {
			Assert.True(Game.Until(() => Game.State(title) == "NEW_PACKAGE_MESSAGE" && Host.Find(texts[i])?.name == "Contents"));
			Game.Tap("CloseButton(Clone)");
			// Each closed notice sets one more bit: 1 after the first, 3 after both.
			Assert.Equal((1 << (i + 1)) - 1, PlayerPrefs.GetInt(TitleScene.PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1));
		}
		Assert.True(Game.Until(() => Game.State(title) == "MAIN" && Host.Find("SystemDialog(Clone)") == null));
		Game.Tap("TitleButton(Clone)");
		Assert.True(Game.Find<SoundManager>().seVos[(int)SeVoId.SE_DECIDE].isPlaying);
		Assert.True(Game.Until(() => Game.Top is MainScene));

		title = new TitleScene();
		// The second launch reuses the data and finds both bits set, so no notice appears.
		Game.Start(data, title);
		Assert.True(Game.Until(() => Game.State(title) == "MAIN"));
		Assert.Null(Host.Find("SystemDialog(Clone)"));
	}

	[Fact]
	public void WallImageInfoZeroLoadsImageAndPromotionsOtherAnswerShowsPlainButton()
	{
		string[] promotions = { "TitleMenuDocchi(Clone)", "Vs(Clone)", "TitleBgSheet(Clone)" };
		using (Server server = new Server()) {
			Game.StartWithFiles(new TitleScene());
			// Waits for both the promotion objects and the server's 200 for ad_wall.img.
			Assert.True(Game.Until(() => Host.Find("Vs(Clone)") != null && server.Output.Contains("ad_wall.img -> 200")));
			Assert.EndsWith("/ad_wall.img", Host.Find("GameFeatButton(Clone)", 2).transform.Find("Transform/Button").renderer.material.mainTexture.name);
			Assert.All(promotions, name => Assert.NotNull(Host.Find(name)));
		}
		Game.StartWithFiles(new TitleScene());
		Game.Frames(1);
		// With no server the callback is sent by hand; an answer of 1 gives the plain button at a
		// fixed spot, no wall image and no promotions.
		Host.SendMessage("AdManager", "CallBack_APWallImageInfo", "1");
		Assert.True(Game.Until(() => Host.Find("GameFeatButton(Clone)", 2) != null));
		Game.Frames(10);
		Assert.Equal(new Vector3(110, -475, 0), Host.Find("GameFeatButton(Clone)", 2).transform.position);
		Assert.DoesNotContain("ad_wall", Host.Look());
		Assert.All(promotions, name => Assert.Null(Host.Find(name)));
	}

	[Fact]
	public void MainMenuGoesToQuestListAndBack()
	{
		MainScene main = new MainScene();
		Game.StartWithFiles(main);
		Assert.True(Game.Until(() => Game.State(main) == "MAIN"));
		Game.Tap("クエスト");
		Assert.True(Game.Until(() => Game.Top is QuestScene quest && Game.State(quest) == "MAIN"));
		Game.Tap("メイン");
		Assert.True(Game.Until(() => Game.Top is MainScene));
	}

	[Fact]
	public void LeavingTitleWhileWallImageLoadsLeavesNoButtonBehind()
	{
		using TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		// The listener never accepts, so the wall image request never finishes.
		silent.Start();
		Proxy.port = ((IPEndPoint)silent.LocalEndpoint).Port;
		TitleScene title = new TitleScene();
		Game.StartWithFiles(title);
		// 3 marks both notices as seen, so the title goes straight to MAIN.
		PlayerPrefs.SetInt(TitleScene.PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1, 3);
		Assert.True(Game.Until(() => Game.State(title) == "MAIN"));
		Game.Tap("TitleButton(Clone)");
		Assert.True(Game.Until(() => Game.Top is MainScene main && Game.State(main) == "MAIN"));
		// Leaving the title while the image loads leaves no button in the main scene.
		Assert.Null(Host.Find("GameFeatButton(Clone)"));
	}
}
