// Stands in for Unity (UnityEngine): the device, time, input, storage, network and asset services that the game's scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Screen
	{
		/// <summary>
		/// Fixed at 640 by 960, unlike Unity, which reports the real screen.
		/// </summary>
		public static int width { get {return 640;} }
		public static int height { get {return 960;} }
	}

	public static class Time
	{
		/// <summary>
		/// Always one thirtieth of a second, whereas Unity measures how long the last frame took.
		/// </summary>
		public static float deltaTime { get {return 1.0f / 30.0f;} }
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	/// <summary>
	/// 端末で動くプレイヤー(エディタではない)。データはPLAYER_DATA_DIRのフォルダ(既定はカレントのPlayerData)
	/// </summary>
	public static class Application
	{
		public static bool isEditor { get {return false;} }

		public static string persistentDataPath {
			get {return Path.GetFullPath(Environment.GetEnvironmentVariable("PLAYER_DATA_DIR") ?? "PlayerData");}
		}

		public static void Quit()
		{
			Host.quit = true;
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}
	}

	/// <summary>
	/// データフォルダのPlayerPrefs.txtに1行1つ "key=1" で持つ
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> values;

		private static string FilePath {
			get {return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");}
		}

		private static Dictionary<string, int> Values {
			get {
				if (values == null) {
					values = new Dictionary<string, int>();
					if (File.Exists(FilePath)) {
						foreach (string line in File.ReadAllLines(FilePath)) {
							int equal = line.LastIndexOf('=');
							values[line.Substring(0, equal)] = int.Parse(line.Substring(equal + 1));
						}
					}
				}
				return values;
			}
		}

		internal static void Reload()
		{
			values = null;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			// Every SetInt writes the file at once, while Unity keeps changes in memory until Save
			// or quit.
			Values[key] = value;
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Input
	{
		/// <summary>
		/// The button number is ignored, so every button reads the same state, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button)
		{
			return Host.down;
		}

		public static bool GetMouseButton(int button)
		{
			return Host.held;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return Host.up;
		}

		public static Vector3 mousePosition {
			get {return Host.mouse;}
		}
	}

	public static class Physics
	{
		/// <summary>
		/// 形は計算しない。触れているオブジェクトから親へたどり、最初の有効なColliderで、アクティブかつレイヤーがマスクにあるものに当たる
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			for (Transform t = Host.touchTarget == null ? null : Host.touchTarget.transform; t != null; t = t.parent) {
				foreach (Component c in t.gameObject.components) {
					if (c is Collider k && k.enabled && t.gameObject.activeInHierarchy && (layerMask & 1 << t.gameObject.layer) != 0) {
						hitInfo.collider = k;
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// HttpClientでの通信(GET、またはバイト列のPOST)。http_proxyに従う
	/// </summary>
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();

		private readonly string url;
		private readonly Task task;
		private byte[] _bytes = new byte[0];
		private string _error;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, byte[] postData)
		{
			this.url = url;
			task = Task.Run(() => Fetch(postData));
		}

		private async Task Fetch(byte[] postData)
		{
			try {
				HttpResponseMessage response = postData == null ? await client.GetAsync(url) : await client.PostAsync(url, new ByteArrayContent(postData));
				_bytes = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode) {
					_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				_error = e.Message;
			}
		}

		public bool isDone {
			get {return task.IsCompleted;}
		}

		public string error {
			get {return _error;}
		}

		public byte[] bytes {
			get {return _bytes;}
		}

		public Texture2D texture {
			get {
				Texture2D texture = new Texture2D(2, 2) { name = url };
				texture.LoadImage(_bytes);
				return texture;
			}
		}

		/// <summary>
		/// Does nothing, so the request keeps running, whereas Unity's Dispose aborts it.
		/// </summary>
		public void Dispose()
		{
		}
	}

	//1フレーム後に終わる
	public class AsyncOperation
	{
		private readonly int frame = Time.frameCount;

		public bool isDone {
			get {return Time.frameCount > frame;}
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		internal TextAsset(string path)
		{
			text = File.ReadAllText(path);
		}
	}

	/// <summary>
	/// 実行ファイルの横のResourcesフォルダ。.xml/.txtはTextAsset、それ以外はプレハブの代わり(空のstubのGameObject)
	/// </summary>
	public static class Resources
	{
		internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			foreach (string extension in new string[] {".xml", ".txt"}) {
				if (File.Exists(file + extension)) {
					return new TextAsset(file + extension) { name = Path.GetFileName(path) };
				}
			}
			GameObject prefab;
			// A missing path never gives null here: an empty GameObject is made and cached, while
			// Unity returns null.
			if (!prefabs.TryGetValue(path, out prefab)) {
				prefab = new GameObject(Path.GetFileName(path), false);
				prefab.stub = true;
				prefabs[path] = prefab;
			}
			return prefab;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
	}
}
