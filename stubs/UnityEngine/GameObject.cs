// Stands in for Unity (UnityEngine): GameObject and Transform, with the prefab stand-in behaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// シーンのオブジェクト。stub(プレハブの代わり)の木では、GetComponentは無ければ足し、Transform.Findは無い子を作る
	/// </summary>
	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		//シーンにあるか(falseはResources.Loadのアセット)
		internal bool scene;
		//プレハブの代わりの木か
		internal bool stub;

		public Transform transform { get; internal set; }
		public int layer;
		public string tag = "Untagged";
		public bool activeSelf { get; private set; }

		public bool activeInHierarchy {
			get {return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);}
		}

		public Renderer renderer {
			get {return GetComponent<Renderer>();}
		}

		public Collider collider {
			get {return GetComponent<Collider>();}
		}

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool scene)
		{
			this.name = name;
			this.scene = scene;
			activeSelf = true;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (scene) {
				Host.roots.Add(transform);
			}
		}

		//パスでシーンのアクティブなオブジェクトを探す("Layers/Layer9")
		public static GameObject Find(string name)
		{
			string[] parts = name.Split(new char[] {'/'}, 2);
			foreach (GameObject g in Host.Tree()) {
				if (g.name == parts[0]) {
					Transform t = parts.Length == 1 ? g.transform : g.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) {
						return t.gameObject;
					}
				}
			}
			return null;
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) {
				return;
			}
			MonoBehaviour[] behaviours = GetComponentsInChildren<MonoBehaviour>(true);
			bool[] wasLive = Array.ConvertAll(behaviours, b => b.enabled && b.gameObject.activeInHierarchy);
			activeSelf = value;
			for (int i = 0; scene && i < behaviours.Length; i++) {
				bool live = behaviours[i].enabled && behaviours[i].gameObject.activeInHierarchy;
				if (live != wasLive[i]) {
					Host.Call(behaviours[i], live ? "OnEnable" : "OnDisable");
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// RequireComponentを先に足し、(stubなら)フィールドを埋め、Awake、OnEnableを呼ぶ
		/// </summary>
		internal Component AddComponent(Type type)
		{
			if (type == typeof(Collider)) {
				type = typeof(BoxCollider);
			} else if (type == typeof(Renderer)) {
				type = typeof(MeshRenderer);
			}
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if (Get(require.type, false) == null) {
					AddComponent(require.type);
				}
			}
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (stub) {
				//フィールド名の子が持つ部品で埋める
				foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
					if (typeof(Component).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null) {
						f.SetValue(c, transform.Find(f.Name).gameObject.Get(f.FieldType, true));
					}
				}
			}
			if (c is MonoBehaviour b && scene) {
				Host.Awake(b);
			}
			return c;
		}

		internal Component Get(Type type, bool add)
		{
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) {
					return c;
				}
			}
			return add && stub ? AddComponent(type) : null;
		}

		public T GetComponent<T>() where T : Component
		{
			// On a stub tree a missing component is added and returned, unlike Unity, which
			// returns null; outside stub trees this stub also gives null.
			return (T)Get(typeof(T), true);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		private void Collect<T>(List<T> list, bool includeInactive) where T : Component
		{
			if (activeSelf || includeInactive) {
				foreach (Component c in components) {
					if (c is T t) {
						list.Add(t);
					}
				}
				foreach (Transform child in transform.children) {
					child.gameObject.Collect(list, includeInactive);
				}
			}
		}

		/// <summary>
		/// この上の全スクリプトの名前のメソッドを呼ぶ(privateも可、引数は省略可)
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray()) {
				MethodInfo m = c is MonoBehaviour ? Host.Method(c.GetType(), methodName) : null;
				if (m != null) {
					received = true;
					Host.Invoke((MonoBehaviour)c, m, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	/// <summary>
	/// 親子関係と位置(回転・拡大は無い)。foreachで子を回せる
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		private Vector3 local;

		internal Transform()
		{
		}

		//設定するとワールド位置を保つ
		public Transform parent {
			get {return _parent;}
			set {SetParent(value, true);}
		}

		internal void SetParent(Transform value, bool keepWorld)
		{
			Vector3 world = position;
			((object)_parent == null ? Host.roots : _parent.children).Remove(this);
			_parent = value;
			if ((object)value != null) {
				value.children.Add(this);
			} else if (gameObject.scene) {
				Host.roots.Add(this);
			}
			if (keepWorld) {
				position = world;
			}
		}

		//"A/B"のパスで子を探す。stubでは無い子を作る
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = t.children.Find(c => c.gameObject.name == part);
				if ((object)next == null) {
					// Inside a stub tree a missing child is created and the walk goes on, unlike
					// Unity, which returns null when any part of the path is missing.
					if (!t.gameObject.stub) {
						return null;
					}
					GameObject child = new GameObject(part, t.gameObject.scene);
					child.stub = true;
					next = child.transform;
					next.SetParent(t, false);
				}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 localPosition {
			get {return local;}
			set {local = value;}
		}

		public Vector3 position {
			// The world position is the sum of the local offsets up the chain, unlike Unity, where
			// each parent's rotation and scale also transform the child.
			get {return (object)_parent == null ? local : _parent.position + local;}
			set {local = (object)_parent == null ? value : value - _parent.position;}
		}

		public void Translate(float x, float y, float z)
		{
			position += new Vector3(x, y, z);
		}
	}
}
