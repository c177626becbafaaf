/*
 * Drives the game's managers through the stubbed engine and plugins. Start clears the Probe log,
 * starts the game on a Probe scene named a, runs one frame and finds the manager under test; each
 * test then acts and waits a bounded number of frames with Game.Until. The purchase tests steer
 * the stub store through the static NativeMethod.purchaseResultForTest and always reset it to
 * null, since a leftover value would change every later purchase.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class ManagerTests
{
	// A scene that does nothing but write down what SceneManager calls on it.
	class Probe : AbstractScene
	{
		public static List<string> log = new List<string>();
		string n;
		public Probe(string n) { this.n = n; }
		protected override void Init() => log.Add(n + ".Init");
		protected override void Dispose() => log.Add(n + ".Dispose");
		public int procs;
		protected override void Proc(Enum state) => procs++;
		public override void OnPause() => log.Add(n + ".OnPause");
		public override void OnResume() => log.Add(n + ".OnResume");
		public override void PushedDown() => log.Add(n + ".PushedDown");
		public override void PoppedUp() => log.Add(n + ".PoppedUp");
	}

	static T Start<T>() where T : UnityEngine.Object
	{
		// The log is static and shared by all Probes, so it is cleared before each start to keep
		// earlier tests' entries out.
		Probe.log.Clear();
		Game.Start(scene: new Probe("a"));
		Game.Frames(1);
		return Game.Find<T>();
	}

	[Fact]
	public void ProductInfosArriveFromTheStore()
	{
		PurchaseManager pm = Start<PurchaseManager>();
		pm.RequestProductInfos(new[] {"point_100", "point_500"});
		// The request is expected to stay open until frames run, then close within 3 frames with
		// both ids in the order asked.
		Assert.True(pm.isConnecting);
		Assert.True(Game.Until(() => !pm.isConnecting, 3));
		Assert.Equal(PurchaseManager.RequestResult.SUCCESS, pm.requestResult);
		Assert.Equal(new[] {"point_100", "point_500"}, pm.GetProductInfos().Select(p => p.id));
		Assert.False(pm.HasRemainTransaction());
		Assert.True(pm.canPurchase);
	}

	[Fact]
	public void PaidPurchaseAddsTheProductsPointsAndSavesThem()
	{
		PurchaseManager pm = Start<PurchaseManager>();
		NativeMethod.purchaseResultForTest = "SUCCESS";
		try {
			pm.PurchaseProduct("point_100");
			Assert.True(Game.Until(() => !pm.isConnecting, 3));
		} finally {
			NativeMethod.purchaseResultForTest = null;
		}
		Assert.Equal(PurchaseManager.RequestResult.SUCCESS, pm.requestResult);
		// point_100 must add 100 points, and a newly built GameData must see 100 too, which the
		// test takes as proof the points were saved.
		Assert.Equal(100, Game.Find<DataManager>().gameData.point);
		Assert.Equal(100, new GameData().point);
	}

	[Fact]
	public void UnpaidPurchaseResultsAddNoPoints()
	{
		PurchaseManager pm = Start<PurchaseManager>();
		try {
			foreach (string result in new[] {null, "RETRY", "FAIL"}) {
				NativeMethod.purchaseResultForTest = result;
				pm.PurchaseProduct("point_100");
				Assert.True(pm.isConnecting);
				Assert.True(Game.Until(() => !pm.isConnecting, 3));
				// The stub store answers CANCEL for null, so each expected result is the enum name
				// matching the string sent: CANCEL, RETRY, FAIL.
				Assert.Equal(result ?? "CANCEL", pm.requestResult.ToString());
			}
		} finally {
			NativeMethod.purchaseResultForTest = null;
		}
		Assert.Equal(0, Game.Find<DataManager>().gameData.point);
	}

	[Fact]
	public void SignInPostAndSignOut()
	{
		SNSManager sns = Start<SNSManager>();
		sns.Init();
		Assert.Equal(SNSManager.State.READY_TO_LOGIN, sns.state);
		sns.LogIn();
		Assert.Equal(SNSManager.State.LOGIN_SUCCESSED, sns.state);
		Assert.True(sns.IsLoggedIn());
		sns.Post("hello");
		Assert.Equal(SNSManager.State.LOGIN_SUCCESSED, sns.state);
		sns.LogOut();
		Assert.Equal(SNSManager.State.NONE, sns.state);
		Assert.False(sns.IsLoggedIn());
		// After LogOut the stub reports the post as failed, which must move the state to ERROR;
		// SendLineMessage is false because the stub returns 0.
		sns.Post("hello");
		Assert.Equal(SNSManager.State.ERROR, sns.state);
		Assert.False(sns.SendLineMessage("hello"));
	}

	[Fact]
	public void BgmPlaysPausesAndRestarts()
	{
		SoundManager sm = Start<SoundManager>();
		sm.PlayBgmJgl(BgmJglId.BGM_MAIN);
		Game.Frames(45);
		Assert.True(sm.IsPlayingBgmJgl());
		sm.PauseBgmJgl();
		Game.Frames(2);
		Assert.False(sm.bgmJgls[0].isPlaying);
		sm.RestartBgmJgl();
		Assert.True(sm.IsPlayingBgmJgl());
	}

	[Fact]
	public void LoopedSeKeepsPlayingUntilItsLoopIsStopped()
	{
		SoundManager sm = Start<SoundManager>();
		AudioSource se = sm.seVos[(int)SeVoId.SE_OK];
		sm.PlaySeVo(SeVoId.SE_OK, true);
		Game.Frames(45);
		Assert.True(se.isPlaying);
		sm.StopSeVoLoop();
		Assert.True(Game.Until(() => !se.isPlaying, 31));
	}

	[Fact]
	public void VolumeFadesOutAndBackInWithinASecond()
	{
		SoundManager sm = Start<SoundManager>();
		sm.StartFadeOut();
		// 32 frames at the stub's fixed 1/30 s per frame is about 1.07 s: one second plus two
		// frames of slack for each fade.
		Assert.True(Game.Until(() => AudioListener.volume == 0.0f, 32));
		sm.StartFadeIn();
		Assert.True(Game.Until(() => AudioListener.volume == 1.0f, 32));
	}

	[Fact]
	public void SoundOffPlaysNothing()
	{
		SoundManager sm = Start<SoundManager>();
		Game.Find<DataManager>().optionData.isSoundOn = false;
		sm.PlayBgmJgl(BgmJglId.BGM_MAIN);
		sm.PlaySeVo(SeVoId.SE_OK);
		Assert.False(sm.bgmJgls[0].isPlaying || sm.seVos[(int)SeVoId.SE_OK].isPlaying);
	}

	[Fact]
	public void ScenesPushPopAndChangeOnTheStack()
	{
		SceneManager sm = Start<SceneManager>();
		Probe a = (Probe)Game.Top, b = new Probe("b"), c = new Probe("c");
		sm.PushScene(b);
		Game.Frames(2);
		// a ran once in Start's frame; after the push only b runs, so two more frames give a 1 and
		// b 2, showing a pushed-down scene is not processed.
		Assert.Equal((1, 2), (a.procs, b.procs));
		sm.PopScene();
		Game.Frames(1);
		sm.PushScene(b);
		Game.Frames(1);
		sm.ChangeScene(c);
		Game.Frames(1);
		Assert.Same(c, Game.Top);
		// Each pop disposes b and wakes a, and ChangeScene disposes both b and a before c.Init, so
		// the whole stack is replaced.
		Assert.Equal("a.Init a.PushedDown b.Init b.Dispose a.PoppedUp a.PushedDown b.Init b.Dispose a.Dispose c.Init", string.Join(" ", Probe.log));
	}

	[Fact]
	public void PauseReachesTheTopSceneAndUnloadingEnds()
	{
		SceneManager sm = Start<SceneManager>();
		sm.PushScene(new Probe("b"));
		Game.Frames(1);
		Assert.True(sm.IsUnloading);
		Assert.True(Game.Until(() => !sm.IsUnloading, 2));
		Probe.log.Clear();
		Host.Pause(true);
		Host.Pause(false);
		Assert.Equal("b.OnPause b.OnResume", string.Join(" ", Probe.log));
	}

	[Fact]
	public void CagesLoadWithTheirPositionMaster()
	{
		CageInfo cage = Start<DataManager>().GetCageInfo(1);
		Assert.Equal(("木の檻", 500, 3, 1), (cage.name, cage.price, cage.floorSize, cage.treeSize));

		// A device whose locale writes a decimal comma still reads the master data's decimal point.
		XmlDocument document = new XmlDocument();
		document.LoadXml("<CageInfo id='2' name='n' price='0' positionId='0' itemSlotSize='3' nightEffectId='0' offsetY='2.5'/>");
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			// Position id 0 gets an entry to match positionId='0'; the culture is restored in
			// finally so a failure cannot leave de-DE for later tests.
			Assert.Equal(2.5f, new CageInfo(new Dictionary<int, OyajiPositionInfo> { [0] = null }, document.DocumentElement).offsetY);
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}
}
