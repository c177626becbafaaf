// Test helpers: a new world wired by the player's own code, frames and taps, and the game server stand-in on this machine.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Sends every request of the game to the port that the test names, as http_proxy does for the player.
/// </summary>
public class Proxy : IWebProxy
{
	public static int port = 9;
	public ICredentials Credentials { get; set; }
	public Uri GetProxy(Uri destination) => new Uri("http://127.0.0.1:" + port);
	public bool IsBypassed(Uri host) => false;
}

public static class Game
{
	static Game()
	{
		HttpClient.DefaultProxy = new Proxy();
	}

	/// <summary>
	/// A new world on a data folder (a fresh one when null), built as the player builds it; scene replaces InitScene.
	/// </summary>
	public static string Start(string data = null, AbstractScene scene = null)
	{
		data ??= Directory.CreateTempSubdirectory("game").FullName;
		Environment.SetEnvironmentVariable("PLAYER_DATA_DIR", data);
		Host.Reset();
		Program.CreateScene(new string[0]);
		if (scene != null) {
			Find<SceneManager>().ChangeScene(scene);
		}
		return data;
	}

	/// <summary>
	/// The files that start-up downloads, as if it had, and the saved game data when given.
	/// </summary>
	public static string StartWithFiles(AbstractScene scene, string gameData = null)
	{
		string data = Directory.CreateTempSubdirectory("game").FullName;
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "files"))) {
			File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
		}
		if (gameData != null) {
			File.WriteAllText(Path.Combine(data, "gamedata.xml"), gameData);
		}
		return Start(data, scene);
	}

	public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

	public static AbstractScene Top {
		get {
			Stack<AbstractScene> stack = (Stack<AbstractScene>)typeof(SceneManager).GetField("sceneStack", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Find<SceneManager>());
			return stack.Count == 0 ? null : stack.Peek();
		}
	}

	public static string State(AbstractScene scene) => (string)typeof(AbstractScene).GetField("debugState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene);

	/// <summary>
	/// Runs frames until done (false when it never is).
	/// </summary>
	public static bool Until(Func<bool> done, int frames = 5000)
	{
		for (int i = 0; i < frames && !done(); i++) {
			Host.Step();
			Thread.Sleep(1);
		}
		return done();
	}

	public static void Frames(int count) => Until(() => false, count);

	public static void Tap(string nameOrText, int n = 1)
	{
		GameObject target = Host.Find(nameOrText, n);
		Assert.True(target != null, nameOrText + " is not on the screen");
		Host.TouchDown(target);
		Host.Step();
		Host.TouchUp();
		Host.Step();
	}
}

/// <summary>
/// The game server stand-in in its own process, with the proxy pointed at it.
/// </summary>
public class Server : IDisposable
{
	private Process process;
	private StringBuilder output = new StringBuilder();

	public Server(params string[] args)
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
		info.ArgumentList.Add(port.ToString());
		foreach (string arg in args) {
			info.ArgumentList.Add(arg);
		}
		process = Process.Start(info);
		process.OutputDataReceived += (s, e) => { lock (output) { output.AppendLine(e.Data); } };
		process.BeginOutputReadLine();
		Assert.True(SpinWait.SpinUntil(() => Output.Contains("GameServer: port"), 20000));
		Proxy.port = port;
	}

	public string Output {
		get { lock (output) { return output.ToString(); } }
	}

	public void Dispose()
	{
		process.Kill();
		process.WaitForExit();
	}
}
