// Stands in for the Unity player itself (not Unity API; game code never uses it): scene, frame loop, plugin messages,
// touch screen and a text screen, for the player and the tests.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// エンジンを動かす側。Step()で1フレーム進める
	/// </summary>
	public static class Host
	{
		//Application.Quitで立つ
		public static bool quit;

		internal static List<Transform> roots = new List<Transform>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> destroyQueue = new List<Object>();
		private static List<string[]> messages = new List<string[]>();
		private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static GameObject touchTarget;
		internal static bool down, held, up;
		internal static Vector3 mouse;
		private static bool pendingDown, pendingUp;
		private static float pendingMove;

		/// <summary>
		/// 1フレーム: 入力、メッセージ、Start、Update、コルーチン、音、Destroy
		/// </summary>
		public static void Step()
		{
			Time.frameCount++;
			if (pendingDown) {
				down = held = true;
			}
			if (pendingUp) {
				up = true;
				held = false;
			}
			pendingDown = pendingUp = false;
			mouse.y += pendingMove;
			pendingMove = 0.0f;

			string[][] sent = messages.ToArray();
			messages.Clear();
			foreach (string[] message in sent) {
				GameObject g = GameObject.Find(message[0]);
				if (g == null) {
					Debug.LogError("SendMessage: object " + message[0] + " not found!");
				} else {
					g.SendMessage(message[1], message[2]);
				}
			}

			MonoBehaviour[] current = behaviours.ToArray();
			foreach (MonoBehaviour b in current) {
				if (!b.started && b.enabled && b.gameObject.activeInHierarchy) {
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in current) {
				if (b.started && b.enabled && b.gameObject.activeInHierarchy) {
					Call(b, "Update");
				}
			}
			foreach (Coroutine coroutine in coroutines.ToArray()) {
				coroutine.Step();
			}
			coroutines.RemoveAll(c => c.done);
			// Only sources on active objects advance, so a source under an inactive object keeps
			// isPlaying true with its time frozen, unlike Unity, which stops an AudioSource when
			// its object is deactivated.
			foreach (GameObject g in Tree()) {
				foreach (Component c in g.components) {
					(c as AudioSource)?.Advance();
				}
			}
			down = up = false;

			while (destroyQueue.Count > 0) {
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (!o.destroyed) {
					Kill(o);
				}
			}
		}

		//UnitySendMessage: 次のフレームの初めに名前のGameObjectへ届ける
		public static void SendMessage(string objectName, string method, string arg)
		{
			messages.Add(new string[] {objectName, method, arg});
		}

		/// <summary>
		/// 木の順でn番目の、名前が等しいかTextMeshの文字列が含むアクティブなGameObject
		/// </summary>
		public static GameObject Find(string nameOrText, int n = 1)
		{
			foreach (GameObject g in Tree()) {
				TextMesh textMesh = (TextMesh)g.Get(typeof(TextMesh), false);
				if ((g.name == nameOrText || textMesh != null && textMesh.text != null && textMesh.text.Contains(nameOrText)) && --n == 0) {
					return g;
				}
			}
			return null;
		}

		//指がtargetに触れる(次のStepで押された)
		public static void TouchDown(GameObject target)
		{
			touchTarget = target;
			mouse = new Vector3(Screen.width / 2, Screen.height / 2, 0.0f);
			pendingDown = true;
		}

		//次のStepで指の位置をdyピクセル上へ動かす
		public static void TouchMove(float dy)
		{
			pendingMove += dy;
		}

		//指を離す(次のStepで離された)
		public static void TouchUp()
		{
			pendingUp = true;
		}

		public static void Pause(bool pause)
		{
			foreach (MonoBehaviour b in behaviours.ToArray()) {
				if (b.gameObject.activeInHierarchy) {
					Call(b, "OnApplicationPause", pause);
				}
			}
		}

		/// <summary>
		/// 文字の画面: アクティブなGameObjectの木、鳴っている音、カメラの背景色
		/// </summary>
		public static string Look()
		{
			StringBuilder sb = new StringBuilder();
			List<string> sounds = new List<string>();
			foreach (GameObject g in Tree()) {
				int depth = 0;
				for (Transform p = g.transform.parent; p != null; p = p.parent) {
					depth++;
				}
				Vector3 v = g.transform.position;
				sb.Append(' ', depth * 2).Append(g.name).Append(" (").Append((int)Math.Round(v.x)).Append(", ").Append((int)Math.Round(v.y)).Append(')');
				if (g.layer != 0) {
					sb.Append(" [layer ").Append(g.layer).Append(']');
				}
				foreach (Component c in g.components) {
					if (c is TextMesh tm && !string.IsNullOrEmpty(tm.text)) {
						sb.Append(" \"").Append(tm.text.Replace("\n", "\\n")).Append('"');
					} else if (c is Renderer r && r._material != null && r._material.mainTexture != null) {
						sb.Append(" [tex ").Append(r._material.mainTexture.name).Append(']');
					} else if (c is Collider k && !k.enabled) {
						sb.Append(" [collider off]");
					} else if (c is MonoBehaviour) {
						sb.Append(" [").Append(c.GetType().Name).Append(']');
					} else if (c is AudioSource a && a.isPlaying) {
						sounds.Add(g.name);
					}
				}
				sb.Append('\n');
			}
			Camera camera = Camera.main;
			sb.Append("Sounds: ").Append(string.Join(", ", sounds)).Append('\n');
			sb.Append("Camera: ").Append(camera == null ? "none" : camera.backgroundColor.ToString());
			return sb.ToString();
		}

		/// <summary>
		/// テスト用: 世界を全て消す(オブジェクト、時間、メッセージ、入力、プレハブ; PlayerPrefsは読み直す)
		/// </summary>
		public static void Reset()
		{
			roots.Clear();
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			messages.Clear();
			Resources.prefabs.Clear();
			PlayerPrefs.Reload();
			Time.frameCount = 0;
			AudioListener.volume = 1.0f;
			touchTarget = null;
			down = held = up = pendingDown = pendingUp = false;
			pendingMove = 0.0f;
			mouse = Vector3.zero;
			quit = false;
		}

		//シーンのアクティブなGameObject(木の順)
		internal static List<GameObject> Tree()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (Transform root in roots) {
				Walk(root, list);
			}
			return list;
		}

		private static void Walk(Transform t, List<GameObject> list)
		{
			if (t.gameObject.activeSelf) {
				list.Add(t.gameObject);
				foreach (Transform child in t.children) {
					Walk(child, list);
				}
			}
		}

		internal static void Awake(MonoBehaviour b)
		{
			b.started = false;
			behaviours.Add(b);
			Call(b, "Awake");
			if (b.enabled && b.gameObject.activeInHierarchy) {
				Call(b, "OnEnable");
			}
		}

		private static void Kill(Object o)
		{
			if (o is GameObject g) {
				Transform t = g.transform;
				((object)t._parent == null ? roots : t._parent.children).Remove(t);
				KillTree(g);
			} else if (o is Component c) {
				c.gameObject.components.Remove(c);
				KillComponent(c);
			} else {
				o.destroyed = true;
			}
		}

		private static void KillTree(GameObject g)
		{
			foreach (Transform child in g.transform.children.ToArray()) {
				KillTree(child.gameObject);
			}
			foreach (Component c in g.components.ToArray()) {
				KillComponent(c);
			}
			g.destroyed = true;
		}

		private static void KillComponent(Component c)
		{
			if (c is MonoBehaviour b) {
				if (b.enabled && b.gameObject.activeInHierarchy) {
					Call(b, "OnDisable");
				}
				Call(b, "OnDestroy");
				behaviours.Remove(b);
				foreach (Coroutine coroutine in coroutines) {
					if ((object)coroutine.owner == b) {
						coroutine.done = true;
					}
				}
			}
			c.destroyed = true;
		}

		//名前のメソッド(private、基底クラスも)。型ごとに覚える
		internal static MethodInfo Method(Type type, string name)
		{
			MethodInfo m;
			if (!methods.TryGetValue((type, name), out m)) {
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				}
				methods[(type, name)] = m;
			}
			return m;
		}

		//例外はUnityと同じくログに出して続ける
		internal static object Invoke(MonoBehaviour b, MethodInfo m, object arg)
		{
			try {
				return m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[] {arg});
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
				return null;
			}
		}

		internal static void Call(MonoBehaviour b, string name, object arg = null)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m != null) {
				Invoke(b, m, arg);
			}
		}
	}
}
