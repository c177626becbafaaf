// Stands in for the Unity player and the first scene's objects: creates the managers, camera and layers and wires
// their public fields as the inspector would, then runs 30 frames a second while commands come from standard input.
// Commands: look, tap NAME|TEXT [N], drag NAME DY, wait SECONDS, pause, resume, quit. End of input quits.
// Argument `GuideBookTestScene ID` starts that test scene instead of InitScene.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
	//1フレームの長さ(ms)
	private const int FRAME_MS = 33;

	private static BlockingCollection<string> commands = new BlockingCollection<string>();
	private static Stopwatch clock = Stopwatch.StartNew();
	private static long nextFrame;

	static void Main(string[] args)
	{
		CreateScene(args);

		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) {
				commands.Add(line);
			}
			commands.CompleteAdding();
		}) { IsBackground = true }.Start();

		while (!Host.quit) {
			string command;
			if (commands.TryTake(out command)) {
				Run(command.Trim());
			} else if (commands.IsCompleted) {
				break;
			} else {
				Frame();
			}
		}
	}

	/// <summary>
	/// 最初のシーンのオブジェクトを作る
	/// </summary>
	public static void CreateScene(string[] args)
	{
		Transform layers = new GameObject("Layers").transform;
		for (int i = 1; i <= 15; i++) {
			GameObject layer = new GameObject("Layer" + i);
			layer.layer = i;
			layer.transform.parent = layers;
		}

		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>().orthographicSize = 360;
		cameraObject.AddComponent<GameScreen>();

		DataManager dataManager = new GameObject("DataManager").AddComponent<DataManager>();

		SoundManager soundManager = new GameObject("SoundManager").AddComponent<SoundManager>();
		soundManager.dataManager = dataManager;
		soundManager.bgmJgls = CreateAudioSources(typeof(BgmJglId), soundManager.transform);
		soundManager.seVos = CreateAudioSources(typeof(SeVoId), soundManager.transform);

		NetworkManager networkManager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
		networkManager.networkAnimePrefab = (GameObject)Resources.Load("Commons/NetworkAnime");
		networkManager.downloadGagePrefab = (GameObject)Resources.Load("Commons/DownloadGage");
		networkManager.networkAnimeParent = GameObject.Find("Layers/Layer2").transform;
		networkManager.downloadGageParent = networkManager.networkAnimeParent;
		networkManager.dataManager = dataManager;

		new GameObject("PurchaseManager").AddComponent<PurchaseManager>().dataManager = dataManager;
		new GameObject("AdManager").AddComponent<AdManager>();
		new GameObject("InputManager").AddComponent<InputManager>();
		new GameObject("SNSManager").AddComponent<SNSManager>();

		//Awake で InitScene が始まる
		SceneManager sceneManager = new GameObject("SceneManager").AddComponent<SceneManager>();
		if (args.Length == 2 && args[0] == "GuideBookTestScene") {
			sceneManager.ChangeScene(new GuideBookTestScene(int.Parse(args[1])));
		}
	}

	/// <summary>
	/// 列挙の値ごとに空の1秒の音を持つ子を作る
	/// </summary>
	private static AudioSource[] CreateAudioSources(Type idType, Transform parent)
	{
		string[] names = Enum.GetNames(idType);
		AudioSource[] sources = new AudioSource[names.Length];
		for (int i = 0; i < names.Length; i++) {
			GameObject child = new GameObject(names[i]);
			child.transform.parent = parent;
			sources[i] = child.AddComponent<AudioSource>();
			// Each clip is silent and lasts exactly one second (44100 samples at 44100 Hz), so
			// every non-looping sound stops after one second of Time.deltaTime, however long the
			// real clip would last.
			sources[i].clip = AudioClip.Create(names[i], 44100, 1, 44100, false);
			//BGMはインスペクタでループにしてある
			sources[i].loop = idType == typeof(BgmJglId);
		}
		return sources;
	}

	/// <summary>
	/// 1フレーム進めて、30fpsになるよう待つ
	/// </summary>
	private static void Frame(int count = 1)
	{
		for (int i = 0; i < count && !Host.quit; i++) {
			Host.Step();
			nextFrame += FRAME_MS;
			long wait = nextFrame - clock.ElapsedMilliseconds;
			if (wait > 0) {
				Thread.Sleep((int)wait);
			} else {
				nextFrame = clock.ElapsedMilliseconds;
			}
		}
	}

	/// <summary>
	/// コマンドを1つ実行する
	/// </summary>
	private static void Run(string command)
	{
		string[] words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
		int last = rest.LastIndexOf(' ');
		string lastWord = rest.Substring(last + 1);
		string head = last < 0 ? rest : rest.Substring(0, last).Trim();
		int n;

		switch (words[0]) {
		case "look":
			Console.WriteLine(Host.Look());
			break;
		case "tap":
			GameObject target = last > 0 && int.TryParse(lastWord, out n) ? Host.Find(head, n) : Host.Find(rest);
			if (target == null) {
				Console.WriteLine("no such object");
				break;
			}
			Host.TouchDown(target);
			Frame();
			Host.TouchUp();
			Frame();
			break;
		case "drag":
			target = Host.Find(head);
			if (target == null) {
				Console.WriteLine("no such object");
				break;
			}
			Host.TouchDown(target);
			Frame();
			for (int i = 0; i < 10; i++) {
				Host.TouchMove(float.Parse(lastWord) / 10);
				Frame();
			}
			Host.TouchUp();
			Frame();
			break;
		case "wait":
			Frame((int)(float.Parse(rest) * 30));
			break;
		case "pause":
			Host.Pause(true);
			break;
		case "resume":
			Host.Pause(false);
			break;
		case "quit":
			Application.Quit();
			break;
		default:
			Console.WriteLine("unknown command");
			break;
		}
	}
}
