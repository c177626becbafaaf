/*
 * Static helpers for instancing prefabs from Resources, destroying objects that may be null,
 * switching layers and colliders across a hierarchy, and reading or writing byte files in
 * Application.persistentDataPath. Every file helper joins the data folder and a name with "/", and
 * CreateTextureFromImgFile reads through LoadLocalFile, so a texture can only come from a file
 * saved there.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;

/// <summary>
/// 共通処理
/// </summary>
public static class Utils
{
	public static GameObject InstantiatePrefab(string path, string parentPath)
	{
		// GameObject.Find sees only active objects, so a parent path that is missing or inactive
		// throws here; a path absent from Resources makes Load give null, and Instantiate then
		// fails.
		return InstantiatePrefab((GameObject)Resources.Load(path), GameObject.Find(parentPath).transform);
	}

	public static GameObject InstantiatePrefab(GameObject prefab, Transform parent)
	{
		GameObject gameObject = (GameObject)Object.Instantiate(prefab);
		// Setting parent this way keeps the clone's world position, so its local position becomes
		// its offset from the parent.
		gameObject.transform.parent = parent;
		return gameObject;
	}

	public static T InstantiatePrefabComponent<T>(string path) where T : Component
	{
		return InstantiatePrefabComponent<T>((GameObject)Resources.Load(path), null);
	}

	public static T InstantiatePrefabComponent<T>(string path, string parentPath) where T : Component
	{
		return InstantiatePrefab(path, parentPath).GetComponent<T>();
	}

	public static T InstantiatePrefabComponent<T>(string path, Transform parent) where T : Component
	{
		return InstantiatePrefabComponent<T>((GameObject)Resources.Load(path), parent);
	}

	public static T InstantiatePrefabComponent<T>(GameObject prefab, Transform parent) where T : Component
	{
		return InstantiatePrefab(prefab, parent).GetComponent<T>();
	}

	/// <summary>
	/// コンポーネントの GameObject ごと破棄 (null 可)
	/// </summary>
	public static void Destroy(Component component)
	{
		if(component != null)
		{
			// Unity destroys the object at the end of the frame, so it still exists for the rest
			// of this one.
			Object.Destroy(component.gameObject);
		}
	}

	public static void Destroy(GameObject gameObject)
	{
		if(gameObject != null)
		{
			Object.Destroy(gameObject);
		}
	}

	/// <summary>
	/// ダウンロード済みの画像ファイルからテクスチャを作る
	/// </summary>
	public static Texture2D CreateTextureFromImgFile(string fileName)
	{
		// The 2x2 size is only a starting size; LoadImage replaces it with the size of the decoded
		// image.
		Texture2D texture = new Texture2D(2, 2);
		texture.name = fileName;
		texture.LoadImage(LoadLocalFile(fileName));
		return texture;
	}

	/// <summary>
	/// 子孫すべてのレイヤーを設定
	/// </summary>
	public static void SetRenderersLayer(Transform transform, int layer)
	{
		transform.gameObject.layer = layer;
		// Enumerating a Transform walks its direct children, active or not, so the recursion
		// reaches every descendant.
		foreach(Transform child in transform)
		{
			SetRenderersLayer(child, layer);
		}
	}

	/// <summary>
	/// 子孫すべて (非アクティブ含む) のコライダーの有効無効
	/// </summary>
	public static void SetCollidersEnabled(Transform transform, bool enabled)
	{
		// The true argument takes in inactive objects, and the root's own colliders are included
		// as well.
		foreach(Collider collider in transform.GetComponentsInChildren<Collider>(true))
		{
			collider.enabled = enabled;
		}
	}

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public static PurchaseManager GetPurchaseManager()
	{
		return GameObject.Find("PurchaseManager").GetComponent<PurchaseManager>();
	}

	/// <summary>
	/// データフォルダ (create: なければ作る)
	/// </summary>
	public static string GetDataPath(bool create = true)
	{
		string path = Application.persistentDataPath;
		if(create)
		{
			Directory.CreateDirectory(path);
		}
		return path;
	}

	public static bool IsExistLocalFile(string name, bool create = true)
	{
		return File.Exists(GetDataPath(create) + "/" + name);
	}

	public static byte[] LoadLocalFile(string name)
	{
		return File.ReadAllBytes(GetDataPath() + "/" + name);
	}

	/// <summary>
	/// データフォルダに保存 (create: フォルダがなければ作る)。書き込めなければ false
	/// </summary>
	public static bool SaveLocalFile(string name, byte[] bytes, bool create = true)
	{
		try
		{
			File.WriteAllBytes(GetDataPath(create) + "/" + name, bytes);
		}
		catch(System.Exception)
		{
			// Any exception, such as a missing folder when create is false, becomes false; an
			// existing file of the same name is overwritten.
			return false;
		}
		return true;
	}

	/// <summary>
	/// MD5 (小文字 16 進)
	/// </summary>
	public static string CalcMD5(byte[] bytes)
	{
		// The result is always 32 characters, since MD5 gives 16 bytes.
		return System.Convert.ToHexStringLower(MD5.HashData(bytes));
	}
}
