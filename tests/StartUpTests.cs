using System.IO;
using UnityEngine;
using Xunit;

public class StartUpTests
{
	[Fact]
	public void FreshStartDownloadsGetsUserIdSendsKpiAndShowsTitle()
	{
		using Server server = new Server();
		string data = Game.Start();
		Assert.True(Game.Until(() => Game.Top is TitleScene));
		Assert.Equal(File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "files", "Oyaji_4")), File.ReadAllBytes(Path.Combine(data, "Oyaji_4")));
		Assert.False(File.Exists(Path.Combine(data, "Oyaji_4.bin")));
		Assert.True(File.Exists(Path.Combine(data, "cage_01.img")));
		Assert.False(File.Exists(Path.Combine(data, "Oyaji_6")));
		Assert.NotEqual(string.Empty, Game.Find<DataManager>().gameData.userId);
		Assert.Contains("userId=\"" + Game.Find<DataManager>().gameData.userId, File.ReadAllText(Path.Combine(data, "gamedata.xml")));
		Assert.Contains("KPI user '" + Game.Find<DataManager>().gameData.userId, server.Output);
	}
}
