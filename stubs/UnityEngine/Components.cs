// Stands in for Unity (UnityEngine): the engine's components and assets that the game's scripts touch. Nothing is drawn or heard.
namespace UnityEngine
{
	public class Renderer : Component
	{
		internal Material _material;
		public Material material {
			get {return _material ?? (_material = new Material(null));}
			set {_material = value;}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		private Mesh _mesh;
		public Mesh mesh {
			get {return _mesh ?? (_mesh = new Mesh());}
		}
	}

	public class Mesh : Object
	{
		public Vector2[] uv;
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;

		public Material(Shader shader)
		{
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	public class Texture : Object
	{
	}

	//画像は解釈しない
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}

		public bool LoadImage(byte[] data)
		{
			// This always returns true and ignores the bytes, unlike Unity, which decodes PNG or
			// JPG data, resizes the texture and returns false when the data cannot be loaded.
			return true;
		}
	}

	public class TextMesh : Component
	{
		public string text;
		public float characterSize = 1.0f;
		public float lineSpacing = 1.0f;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor = Color.black;
		public float orthographicSize = 5.0f;
		public int cullingMask = -1;

		//タグが "MainCamera" の最初のカメラ
		public static Camera main {
			get {
				foreach (GameObject g in Host.Tree()) {
					Camera camera = (Camera)g.Get(typeof(Camera), false);
					if (g.tag == "MainCamera" && camera != null && camera.enabled) {
						return camera;
					}
				}
				return null;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			// This ignores the position and gives a default ray, unlike Unity, which returns a ray
			// through that screen point.
			return new Ray();
		}
	}

	/// <summary>
	/// 長さのある音。ループでなければ長さを過ぎると止まる(Host.Stepで時間が進む)
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1.0f;
		private bool playing;
		private bool paused;
		private float time;

		public bool isPlaying {
			get {return playing;}
		}

		public void Play()
		{
			if (!paused) {
				time = 0.0f;
			}
			paused = false;
			playing = true;
		}

		public void Pause()
		{
			if (playing) {
				paused = true;
				playing = false;
			}
		}

		public void Stop()
		{
			playing = paused = false;
			time = 0.0f;
		}

		internal void Advance()
		{
			if (playing) {
				time += Time.deltaTime;
				if (time >= (clip == null ? 0.0f : clip.length)) {
					if (loop) {
						time = 0.0f;
					} else {
						Stop();
					}
				}
			}
		}
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	public static class AudioListener
	{
		public static float volume = 1.0f;
	}
}
