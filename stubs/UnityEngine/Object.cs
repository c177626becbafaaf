// Stands in for Unity (UnityEngine): the base objects, components and coroutines that the game's scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable 660, 661

namespace UnityEngine
{
	/// <summary>
	/// エンジンの全オブジェクトの基底。Destroy後は == null が真になる
	/// </summary>
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : (object)a == b;
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		//フレームの終わりに破棄する
		public static void Destroy(Object obj)
		{
			if (obj != null) {
				Host.destroyQueue.Add(obj);
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject g in Host.Tree()) {
				foreach (Component c in g.components) {
					if (c is T t) {
						return t;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// GameObjectの木を "Name(Clone)" として複製する。木の中を指す参照は複製先に付け替える
		/// </summary>
		public static Object Instantiate(Object original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			// Only a GameObject or a Component can be cloned here: any other Object fails the
			// cast, while Unity clones any Object.
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			GameObject clone = Copy(src, null, map);
			clone.name += "(Clone)";
			foreach (Object o in map.Values) {
				for (Type t = o.GetType(); t != typeof(Component) && t != typeof(GameObject); t = t.BaseType) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
						if (f.GetValue(o) is Object value && map.TryGetValue(value, out Object copy)) {
							f.SetValue(o, copy);
						}
					}
				}
			}
			foreach (Object o in map.Values) {
				if (o is MonoBehaviour b) {
					Host.Awake(b);
				}
			}
			return original is Component ? map[original] : clone;
		}

		private static GameObject Copy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = (GameObject)src.MemberwiseClone();
			g.components = new List<Component>();
			g.scene = true;
			map[src] = g;
			foreach (Component c in src.components) {
				// MemberwiseClone copies every field, private and unserialized ones too, and
				// leaves lists and arrays shared with the original, whereas Unity copies only
				// serialized fields and gives the clone its own collections.
				Component copy = (Component)c.MemberwiseClone();
				copy.gameObject = g;
				g.components.Add(copy);
				map[c] = copy;
			}
			g.transform = (Transform)map[src.transform];
			g.transform.children = new List<Transform>();
			g.transform._parent = parent;
			(parent == null ? Host.roots : parent.children).Add(g.transform);
			foreach (Transform child in src.transform.children) {
				Copy(child.gameObject, g.transform, map);
			}
			return g;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get {return gameObject.transform;}
		}

		public Renderer renderer {
			get {return gameObject.renderer;}
		}

		public Collider collider {
			get {return gameObject.collider;}
		}

		public override string name {
			get {return gameObject.name;}
			set {gameObject.name = value;}
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return gameObject.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		public bool enabled {
			get {return _enabled;}
			set {
				if (_enabled != value) {
					_enabled = value;
					if (this is MonoBehaviour b && gameObject.scene && gameObject.activeInHierarchy) {
						Host.Call(b, value ? "OnEnable" : "OnDisable");
					}
				}
			}
		}
	}

	/// <summary>
	/// ゲームのスクリプトの基底。ライフサイクルのメソッドは名前で呼ばれる(privateも可)
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		//最初のyieldまではその場で実行する
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(this, routine);
			coroutine.Step();
			if (!coroutine.done) {
				Host.coroutines.Add(coroutine);
			}
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			return StartCoroutine((IEnumerator)Host.Invoke(this, Host.Method(GetType(), methodName), value));
		}
	}

	/// <summary>
	/// 実行中のコルーチン。yield return null は次のフレーム、WWW / AsyncOperation は終わるまで待つ
	/// </summary>
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		private readonly IEnumerator routine;
		private object wait;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal void Step()
		{
			// Only WWW and AsyncOperation hold a coroutine back; any other yielded value, a
			// Coroutine included, resumes on the next step, while Unity waits for a yielded
			// Coroutine to finish.
			if (done || wait is WWW w && !w.isDone || wait is AsyncOperation a && !a.isDone) {
				return;
			}
			try {
				if (routine.MoveNext()) {
					wait = routine.Current;
				} else {
					done = true;
				}
			} catch (Exception e) {
				done = true;
				Debug.LogError(e);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;

		public RequireComponent(Type requiredComponent)
		{
			type = requiredComponent;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver,
	}
}
