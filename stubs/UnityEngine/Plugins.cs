// Stands in for the plugins of the device build: the sign-in service plugin, the JSON reader, the two ad SDKs
// and the game's own native iOS plugin with the store behind it (NativeMethod).
// No network: they print what they are asked and answer as the device would, through Host.SendMessage.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
	public static class TwitterManager
	{
#pragma warning disable 67
		public static event Action loginSucceededEvent;
		public static event Action<string> loginFailedEvent;
		public static event Action postSucceededEvent;
		public static event Action<string> postFailedEvent;
		public static event Action<List<object>> homeTimelineReceivedEvent;
		public static event Action<string> homeTimelineFailedEvent;
		public static event Action<object> requestDidFinishEvent;
		public static event Action<string> requestDidFailEvent;
		public static event Action<bool> tweetSheetCompletedEvent;
#pragma warning restore 67

		internal static void LoginSucceeded()
		{
			loginSucceededEvent?.Invoke();
		}

		internal static void Posted(bool succeeded)
		{
			if (succeeded) {
				postSucceededEvent?.Invoke();
			} else {
				postFailedEvent?.Invoke("not logged in");
			}
		}
	}

	/// <summary>
	/// サインインサービスの呼び出し。ログイン中かを覚え、対応するイベントをその場で起こす
	/// </summary>
	public static class TwitterBinding
	{
		private static bool loggedIn;

		public static void init(string consumerKey, string consumerSecret)
		{
			Debug.Log("TwitterBinding.init");
		}

		/// <summary>
		/// Login succeeds at once and raises its event before the call returns, unlike the device
		/// plugin, which opens a dialog the user can cancel and answers later.
		/// </summary>
		public static void showOauthLoginDialog()
		{
			Debug.Log("TwitterBinding: logged in");
			loggedIn = true;
			TwitterManager.LoginSucceeded();
		}

		public static void logout()
		{
			Debug.Log("TwitterBinding.logout");
			loggedIn = false;
		}

		public static bool isLoggedIn()
		{
			return loggedIn;
		}

		public static void postStatusUpdate(string status)
		{
			postStatusUpdate(status, null);
		}

		/// <summary>
		/// The result event fires during this call and fails only when not logged in, whereas a
		/// real post goes over the network and answers later.
		/// </summary>
		public static void postStatusUpdate(string status, string pathToImage)
		{
			Debug.Log("TwitterBinding.postStatusUpdate: " + status + (pathToImage == null ? "" : " [" + pathToImage + "]"));
			TwitterManager.Posted(loggedIn);
		}
	}

	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log(JsonSerializer.Serialize(obj));
		}
	}
}

namespace MiniJSON
{
	//JSONをDictionary<string, object>, List<object>, string, long, double, bool, nullにする
	public static class Json
	{
		/// <summary>
		/// A null string throws here, while MiniJSON returns null.
		/// </summary>
		public static object Deserialize(string json)
		{
			using (JsonDocument document = JsonDocument.Parse(json)) {
				return ToObject(document.RootElement);
			}
		}

		private static object ToObject(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				// A JSON object with a repeated name throws in ToDictionary here, while MiniJSON
				// keeps the last value.
				return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
			case JsonValueKind.Array:
				return e.EnumerateArray().Select(ToObject).ToList();
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}

/// <summary>
/// 広告SDKの代わり
/// </summary>
public static class GFUnityPlugin
{
	public static void activate(string mediaId, bool a, bool b, bool c)
	{
		Debug.Log("GFUnityPlugin.activate " + mediaId);
	}

	public static void startWtCallback(string mediaId, string objectName)
	{
		Debug.Log("GFUnityPlugin.startWtCallback " + mediaId + " " + objectName);
	}
}

/// <summary>
/// もう1つの広告SDKの代わり。sendTriggerIDはウォール画像の情報 "0,アドレス" を答える
/// </summary>
public static class APUnityPlugin
{
	public static void sendTriggerID(string id, string objectName)
	{
		Debug.Log("APUnityPlugin.sendTriggerID " + id);
		string address = Environment.GetEnvironmentVariable("AP_WALL_IMAGE_URL") ?? "http://game-server.example/ad_wall.img";
		Host.SendMessage(objectName, "CallBack_APWallImageInfo", "0," + address);
	}

	public static void pushTrigger(string orientation, string id, bool flag)
	{
		Debug.Log("APUnityPlugin.pushTrigger " + orientation + " " + id);
	}
}

/// <summary>
/// ゲームのネイティブ(iOS)プラグインの代わり。ストアは支払わずに答える(SUCCESSはテストが決めたときだけ)
/// </summary>
public static class NativeMethod
{
	//テストだけが設定する購入の結果(nullならCANCEL)
	public static string purchaseResultForTest;

	//X.binをgzipとして展開しXに書く。成功で1
	public static int decompressFile(string path)
	{
		try {
			using (FileStream src = File.OpenRead(path))
			using (GZipStream gzip = new GZipStream(src, CompressionMode.Decompress))
			using (FileStream dst = File.Create(path.Substring(0, path.Length - ".bin".Length))) {
				gzip.CopyTo(dst);
			}
			return 1;
		} catch (Exception e) {
			Debug.LogError("decompressFile: " + e.Message);
			return 0;
		}
	}

	public static void initPurchase()
	{
		Debug.Log("NativeMethod.initPurchase");
	}

	public static void requestProductInfos(string productIds)
	{
		var products = productIds.Split(',').Select(id => new { id, title = id, price = 120 });
		Host.SendMessage("PurchaseManager", "CallBack_RequestProductInfos", JsonSerializer.Serialize(new { result = "SUCCESS", product = products }));
	}

	public static void purchaseProduct(string id)
	{
		Debug.Log("NativeMethod.purchaseProduct " + id);
		Host.SendMessage("PurchaseManager", "CallBack_PurchaseProduct", JsonSerializer.Serialize(new { result = purchaseResultForTest ?? "CANCEL", id }));
	}

	public static void verifyReceipt()
	{
		Host.SendMessage("PurchaseManager", "CallBack_PurchaseProduct", "{\"result\":\"FAIL\"}");
	}

	public static int checkPurchaseFunction()
	{
		return 1;
	}

	public static int hasRemainTransaction()
	{
		return 0;
	}

	public static int sendLineMessage(string message)
	{
		Debug.Log("NativeMethod.sendLineMessage: no messaging app");
		return 0;
	}

	public static void _setTopIconAdVisivliry(bool visible)
	{
		Debug.Log("NativeMethod._setTopIconAdVisivliry " + visible);
	}

	public static void _setBannerAdVisivliry(bool visible)
	{
		Debug.Log("NativeMethod._setBannerAdVisivliry " + visible);
	}
}
