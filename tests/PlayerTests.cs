using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PlayerTests
{
	[Fact]
	public void TypedCommandsLookTapAndQuit()
	{
		Game.StartWithFiles(new TitleScene());
		Assert.True(Game.Until(() => Host.Find("新しいオヤジが") != null));
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			Program.Run("look");
			Assert.Contains("\"新しいオヤジが", output.ToString());
			Program.Run("tap CloseButton(Clone)");
			Assert.True(Game.Until(() => Host.Find("木の檻が登場") != null, 60));
			Program.Run("tap nothing here");
			Assert.EndsWith("no such object" + Environment.NewLine, output.ToString());
			Program.Run("fly");
			Assert.EndsWith("unknown command" + Environment.NewLine, output.ToString());
			Program.Run("quit");
			Assert.True(Host.quit);
		} finally {
			Console.SetOut(console);
		}
	}
}
