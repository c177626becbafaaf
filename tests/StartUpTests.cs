/*
 * Starts the game against a local test server or a closed port and checks the startup path: file
 * download with a progress gauge, user id creation and saving, KPI reports, fetching again files
 * that no longer match, and the retry and storage dialogs with their quit buttons. Game.Start
 * returns the data directory; passing it to a later Game.Start makes the second launch see the
 * first one's files and save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class StartUpTests
{
	/// <summary>
	/// Reference content that every downloaded file is compared against.
	/// </summary>
	private static string Placeholder => Path.Combine(System.AppContext.BaseDirectory, "files", "Oyaji_4");

	/// <summary>
	/// Returns null when no object has that name, so it can be polled before the gauge exists.
	/// </summary>
	private static string Text(string name) => Host.Find(name)?.GetComponent<TextMesh>().text;

	[Fact]
	public void FreshStartDownloadsGetsUserIdSendsKpiAndShowsTitle()
	{
		using Server server = new Server();
		string data = Game.Start();
		HashSet<string> gauge = new HashSet<string>();
		Assert.True(Game.Until(() => {
			// The gauge text is sampled on every poll, so short-lived values such as 50 are
			// caught.
			gauge.Add(Text("parcentage"));
			return Game.Top is TitleScene;
		}));
		Assert.Equal(File.ReadAllBytes(Placeholder), File.ReadAllBytes(Path.Combine(data, "Oyaji_4")));
		// The file is requested as Oyaji_4.bin but stored without that extension, and nothing is
		// left under the requested name.
		Assert.False(File.Exists(Path.Combine(data, "Oyaji_4.bin")));
		Assert.True(File.Exists(Path.Combine(data, "cage_01.img")));
		// Not every file is fetched: Oyaji_6 is never written.
		Assert.False(File.Exists(Path.Combine(data, "Oyaji_6")));
		Assert.Contains("50", gauge);
		Assert.Contains("100", gauge);
		string userId = Game.Find<DataManager>().gameData.userId;
		Assert.NotEqual(string.Empty, userId);
		Assert.Contains("userId=\"" + userId, File.ReadAllText(Path.Combine(data, "gamedata.xml")));
		Assert.True(Game.Until(() => server.Output.Contains("KPI user '" + userId)));
	}

	[Fact]
	public void CorruptedFilesAreFetchedAgainOnTheNextStart()
	{
		using Server server = new Server();
		string data = Game.Start();
		Assert.True(Game.Until(() => Game.Top is TitleScene));
		File.WriteAllText(Path.Combine(data, "Oyaji_4"), "broken");
		File.WriteAllText(Path.Combine(data, "cage_00.img"), "broken");
		// Relaunch on the same directory; both files, now holding text, no longer match and are
		// fetched again.
		Game.Start(data);
		Assert.True(Game.Until(() => Game.Top is TitleScene));
		Assert.Equal(File.ReadAllBytes(Placeholder), File.ReadAllBytes(Path.Combine(data, "Oyaji_4")));
		Assert.Equal(File.ReadAllBytes(Placeholder), File.ReadAllBytes(Path.Combine(data, "cage_00.img")));
		// One KPI send per launch, two in all, splits the output into three pieces.
		Assert.True(Game.Until(() => server.Output.Split("KPI user").Length == 3));
		// Oyaji_4.bin appears in exactly one request line with 102011, and that line uses cmd
		// 102011.
		Assert.Contains("cmd 102011", server.Output.Split('\n').Single(line => line.Contains(" Oyaji_4.bin") && line.Contains("102011")));
		Assert.Contains(server.Output.Split('\n'), line => line.Contains("cmd 102011") && line.Contains(" cage_00.img"));
	}

	[Fact]
	public void FailedRequestAsksToRetryTheSameFileAndNoQuits()
	{
		// Take a free port and close it at once, so requests to it are refused.
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		Proxy.port = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		string data = Game.Start();
		Assert.True(Game.Until(() => Host.Find("YesButton(Clone)") != null));
		Assert.Equal(string.Join("\n", StringConst.NETWORK_RETRY_MESSAGE), Text("Contents"));
		Game.Tap("YesButton(Clone)");
		// A refused retry brings the same dialog back.
		Assert.True(Game.Until(() => Host.Find("YesButton(Clone)") != null));

		using (Server server = new Server()) {
			// With a server up, the same Yes finishes the download.
			Game.Tap("YesButton(Clone)");
			Assert.True(Game.Until(() => Game.Top is TitleScene));
			Assert.True(File.Exists(Path.Combine(data, "Oyaji_4")));
			Assert.True(Game.Until(() => server.Output.Contains(" Oyaji_4.bin")));
		}

		Game.Start();
		// With the server gone, a fresh start fails again and No quits.
		Assert.True(Game.Until(() => Host.Find("NoButton(Clone)") != null));
		Game.Tap("NoButton(Clone)");
		Assert.True(Game.Until(() => Host.quit));
	}

	[Fact]
	public void FailedSaveShowsTheStorageMessageAndCloseQuits()
	{
		using Server server = new Server();
		string data = Directory.CreateTempSubdirectory("game").FullName;
		// A directory at Oyaji_4.bin makes writing that path fail.
		Directory.CreateDirectory(Path.Combine(data, "Oyaji_4.bin"));
		Game.Start(data);
		Assert.True(Game.Until(() => Host.Find("CloseButton(Clone)") != null));
		Assert.Equal(string.Join("\n", StringConst.FULL_STORAGE_MESSAGE), Text("Contents"));
		Game.Tap("CloseButton(Clone)");
		Assert.True(Game.Until(() => Host.quit));
	}

	[Fact]
	public void KpiCarriesOnlyTheQuestsChangedSinceTheLastSendAndGoesAgainOnResume()
	{
		using Server server = new Server();
		string data = Game.Start();
		Assert.True(Game.Until(() => Game.Top is TitleScene));
		string temp = Path.Combine(data, "kpitemp");
		Assert.True(Game.Until(() => File.Exists(temp)));
		string file = Path.Combine(data, "gamedata.xml");
		// Quest 3 is set to state 1 in the saved data before the second launch.
		File.WriteAllText(file, File.ReadAllText(file).Replace("questStates=\"\"", "questStates=\"0,0,0,1\""));
		Game.Start(data);
		Assert.True(Game.Until(() => Game.Top is TitleScene));
		// Waits until byte 12 of kpitemp reads 1 before pausing.
		Assert.True(Game.Until(() => File.ReadAllBytes(temp)[12] == 1));
		Host.Pause(true);
		Host.Pause(false);
		// Pausing then resuming sends a third KPI, so splitting on KPI gives four pieces.
		Assert.True(Game.Until(() => server.Output.Split("KPI").Length == 4));
		string[] kpi = server.Output.Split('\n').Where(line => line.Contains("KPI")).ToArray();
		// Each send carries only the quest changes since the previous one: none, then quest 3 in
		// state 1, then none after resume.
		Assert.EndsWith("quests:", kpi[0].Trim());
		Assert.EndsWith("quests: 3=1", kpi[1].Trim());
		Assert.EndsWith("quests:", kpi[2].Trim());
	}
}
