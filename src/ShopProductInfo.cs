/*
 * Parses one shop product record: the store product id and the integer points that buying it adds.
 * DataManager keys these records by productId, and only after LoadShopProductInfo has run.
 */
using System.Xml;

/// <summary>
/// ショップの商品の情報
/// </summary>
public class ShopProductInfo
{
	public const string TAG_SHOP_PRODUCT_INFO = "ShopProductInfo";

	//商品ID属性
	private const string ATTRIBUTE_PRODUCT_ID = "productId";
	//ポイント属性
	private const string ATTRIBUTE_POINT = "point";

	//ストアの商品ID
	private string _productId;
	//購入で加算するポイント
	private int _point;

	public string productId {
		get {return _productId;}
	}

	public int point {
		get {return _point;}
	}

	/// <summary>
	/// XMLのノードから商品の情報を生成する
	/// </summary>
	/// <param name="node">商品の情報のノード</param>
	public ShopProductInfo(XmlNode node)
	{
		_productId = node.Attributes[ATTRIBUTE_PRODUCT_ID].Value;
		_point = int.Parse(node.Attributes[ATTRIBUTE_POINT].Value);
	}
}
