/*
 * Wraps a native in-app purchase layer. Each request method calls NativeMethod only outside the
 * editor and sets isConnecting. The CallBack_ methods take the JSON answers, clear isConnecting
 * and set requestResult, which callers poll. A product reply fills productInfoList, and a
 * successful purchase adds points to the saved game data. requestResult goes back to NONE only in
 * Start, so callers see the previous outcome until the next callback arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

using Prime31;

public class PurchaseManager : MonoBehaviour
{
	public enum RequestResult
	{
		NONE,
		SUCCESS,
		CANCEL,
		RETRY,
		FAIL,
	}

	public class ProductInfo
	{
		private string _id;
		private string _title;
		private int _price;

		public string id {
			get {return _id;}
		}
		
		public string title {
			get {return _title;}
		}

		public int price {
			get {return _price;}
		}

		public ProductInfo(string id, string title, int price)
		{
			_id = id;
			_title = title;
			_price = price;
		}
	}

	private bool _isConnecting;
	public bool isConnecting { 
		get{ return _isConnecting;} 
	}

	public bool canPurchase {
		get {
			if (!Application.isEditor) {
				return NativeMethod.checkPurchaseFunction() == 1;
			} else {
				return false;
			}
		}
	}

	private List<ProductInfo> productInfoList;
	
	public int GetProductInfoNum()
	{
		return productInfoList.Count;
	}
	
	public ProductInfo[] GetProductInfos()
	{
		return productInfoList.ToArray();
	}

	public ProductInfo GetProductInfo(int index)
	{
		return productInfoList[index];
	}
	
	private RequestResult _requestResult;
	public RequestResult requestResult {
		get { return _requestResult;}
	}
	
	public DataManager dataManager;

	void Awake()
	{
		productInfoList = new List<ProductInfo>();
	}

	// Use this for initialization
	void Start ()
	{
		_requestResult = RequestResult.NONE;
	}

	public void SetUp()
	{
		if (!Application.isEditor) {
			NativeMethod.initPurchase();
		}
	}

	/// <summary>
	/// デバイスに存在するプロダクト情報を取得する
	/// </summary>
	public void RequestProductInfos(string[] productIdentifies)
	{
		if (!Application.isEditor) {
			// Emptied before each request, so products from earlier replies do not mix with the
			// new ones.
			productInfoList.Clear();
			// Joins the ids with commas and no trailing comma; for example, ids a and b give
			// "a,b".
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < productIdentifies.Length; i++) {
				sb.Append(productIdentifies[i]);
				if (i != productIdentifies.Length - 1) {
					sb.Append(",");
				}
			}
			NativeMethod.requestProductInfos(sb.ToString());
			_isConnecting = true;
		}
	}

	/// <summary>
	/// 要求したプロダクト情報を取得完了した際に呼ばれるメソッド
	/// </summary>
	/// <param name="json">json形式のレスポンスデータ</param>
	private void CallBack_RequestProductInfos(string json)
	{
		_isConnecting = false;
		// Expects a result string and, on SUCCESS, a product array whose entries have a string id,
		// a string title and a whole-number price. MiniJSON yields whole numbers as long, so the
		// price is unboxed as long and then cast to int. Any other result adds nothing to the list
		// and sets FAIL.
		Dictionary<string, object> dic = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		string result = (string)dic["result"];
		if (result.Equals("SUCCESS")) {
			List<object> productList = dic["product"] as List<object>;
			foreach (Dictionary<string, object> productDic in productList) {
				string id = (string)productDic["id"];
				string title = (string)productDic["title"];
				long price = (long)productDic["price"];
				ProductInfo productInfo = new ProductInfo(id, title, (int)price);
				productInfoList.Add(productInfo);
			}

			_requestResult = RequestResult.SUCCESS;
		} else {
			_requestResult = RequestResult.FAIL;
		}
	}

	/// <summary>
	/// 未処理のトランザクションがあるかどうか
	/// </summary>
	/// <returns>true: あり, false: なし</returns>
	public bool HasRemainTransaction()
	{
		if (!Application.isEditor) {
			return NativeMethod.hasRemainTransaction() == 1;
		} else {
			return false;
		}
	}

	/// <summary>
	/// id名のプロダクトを購入する
	/// </summary>
	/// <param name="id">購入したいアイテムのID</param>
	public void PurchaseProduct(string id)
	{
		if (!Application.isEditor) {
			NativeMethod.purchaseProduct(id);
			_isConnecting = true;
		}
	}

	/// <summary>
	/// 課金未処理のトランザクションがあった場合に判定処理を実行する
	/// </summary>
	public void VerifyReceipt()
	{
		if (!Application.isEditor) {
			NativeMethod.verifyReceipt();
			_isConnecting = true;
		}
	}

	/// <summary>
	/// プロダクトの購入要求完了の際に呼ばれるメソッド
	/// </summary>
	/// <param name="json">json形式のレスポンスデータ</param>
	private void CallBack_PurchaseProduct(string json)
	{
		_isConnecting = false;
		Dictionary<string, object> dic = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		string result = (string)dic["result"];
		if (result.Equals("SUCCESS")) {
			//ポイント加算
			string id = (string)dic["id"];
			// The shop master is loaded on demand if it is empty, so the lookup of points by
			// product id can find the product; the new total is saved at once.
			if (dataManager.GetShopProductMasterSize() == 0) {
				dataManager.LoadShopProductInfo();
			}
			dataManager.gameData.point += dataManager.GetShopProductInfo(id).point;
			dataManager.gameData.Save();
			_requestResult = RequestResult.SUCCESS;
		} else if (result.Equals("CANCEL")) {
			//キャンセル
			_requestResult = RequestResult.CANCEL;
		} else if (result.Equals("RETRY")) {
			//再試行
			_requestResult = RequestResult.RETRY;
		} else {
			_requestResult = RequestResult.FAIL;
		}
	}
}
