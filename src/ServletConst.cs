using System.Collections.Generic;
using UnityEngine;

///
/// Constants of Servlet communication.
///
public static class ServletConst
{
	///
	/// Communication protocol version.
	///
	public const int PROTOCOL_VERSION								= 6;

	///
	/// Servlet of Dev server.
	///
	public const string SERVLET_DEV									= "http://dev.game-server.example/servlet";

	///
	/// Servlet of Production server.
	///
	public const string SERVLET										= "http://game-server.example/servlet";

	///
	/// Encode.
	///
	public const string ENCODE										= "utf-8";

	///
	/// Language code.
	///
	public const string LANGUAGE_CODE								= "ja";

	///
	/// Android.
	///
	public const string OS_ANDROID									= "Android";

	///
	/// iOS.
	///
	public const string OS_IOS										= "iOS";

	// ===================================================
	// For a request message.
	
	///
	/// Start pre-code of request.
	///
	public const int REQUEST_START									= 100000;

	///
	/// End pre-code of request.
	///
	public const int REQUEST_END									= 100010;

	// For a response message.

	///
	/// Start pre-code of response.
	///
	public const int RESPONSE_START									= 200000;

	///
	/// End pre-code of response.
	///
	public const int RESPONSE_END									= 200010;

	// 102-XXX
	
	///
	/// 102-010 Get list of resource files.
	///
	public const int REQCMD_RESOURCE								= 102010;
	
	///
	/// 102-011 Get list of resource files for error.
	///
	public const int REQCMD_ERROR_RESOURCE							= 102011;
	
	// 103-XXX
	
	///
	/// 103-010 Use product code.
	///
	public const int REQCMD_PRODUCT_CODE							= 103010;
	
	///
	/// 103-020 Disable product code.
	///
	public const int REQCMD_PRODUCT_CODE_DISABLE					= 103020;
	
	// 104-XXX
	
	///
	/// 104-010 Get items which can be on the store.
	///
	public const int REQCMD_SHOP_ITEM_LIST							= 104010;
	
	// 105-XXX
	
	///
	/// 105-010 Create user id.
	///
	public const int REQCMD_CREATE_USER_ID							= 105010;
	
	// 106-XXX
	
	///
	/// 106-010 Send kpi for administrator.
	///
	public const int REQCMD_SEND_KPI								= 106010;
	
	// ===================================================
	// debug
	
	///
	/// 198-010 Output save data.
	///
	public const int REQCMD_DEBUG_SAVE_DATA							= 198010;

	// ===================================================
	// For a response message.

	// 201-XXX
	
	///
	/// 201-010 Transaction id.
	///
	public const int RESTAG_TRANSACTION_ID							= 201010;

	// 202-XXX
	
	///
	/// 202-010 List of resource files.
	///
	public const int RESTAG_RESOURCE								= 202010;
	
	///
	/// 202-011 List of resource files for error.
	///
	public const int RESTAG_ERROR_RESOURCE							= 202011;
	
	// 203-XXX
	
	///
	/// 203-010 List of contents which is able to be randered.
	///
	public const int RESTAG_PRODUCT_CODE							= 203010;
	
	///
	/// 203-020 List of contents which is not able to be randered.
	///
	public const int RESTAG_PRODUCT_CODE_DISABLE					= 203020;
	
	// 204-XXX
	
	///
	/// 204-010 List of items which can be on the store.
	///
	public const int RESTAG_SHOP_ITEM_LIST							= 204010;
	
	// 205-XXX
	
	///
	/// 205-010 Create user id.
	///
	public const int RESTAG_CREATE_USER_ID							= 205010;
	
	// 298-XXX
	
	///
	/// 298-010 Output save data.
	///
	public const int RESTAG_DEBUG_SAVE_DATA							= 298010;

	// 299-XXX
	
	///
	/// 299-000 Process for a bad reuquest.
	///
	public const int RESTAG_SERVER_ERROR							= 299000;
	
	///
	/// 299-010 Process for a maintenance.
	///
	public const int RESTAG_SERVER_MAINTENANCE						= 299010;

	// ===================================================
	// Product code

	///
	/// The item of bonus data for a product code. Product code detail type is "cage_unlock".
	///
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_CAGE			= 0;

	///
	/// The item of bonus data for a product code. Product code detail type is "floor_unlock".
	///
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_FLOOR			= 1;

	///
	/// The item of bonus data for a product code. Product code detail type is "wood_unlock".
	///
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_WOOD			= 2;

	///
	/// The item of bonus data for a product code. Product code detail type is "item_unlock".
	///
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_ITEM			= 3;

	///
	/// The item of bonus data for a product code. Product code detail type is "stone_unlock".
	///
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_STONE			= 4;

	///
	/// The item of bonus data for a product code. Product code detail type is "species_unlock".
	///
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_SPECIES			= 5;

	///
	/// The item of bonus data for a product code. Product code detail type is "point".
	///
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_POINT				= 6;

	///
	/// The item of bonus data for a product code. Gives an item.
	///
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_ITEM				= 7;

	///
	/// The item of bonus data for a product code. Gives a stone.
	///
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_STONE				= 8;

	///
	/// The item of bonus data for a product code. Gives a species.
	///
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_SPECIES			= 9;

	// ===================================================
	// Error code
	
	///
	/// 101 Start code of a request is not right.
	///
	public const int ERROR_REQ_START_CODE							= 101;
	
	///
	/// 102 End code of a request is not right.
	///
	public const int ERROR_REQ_END_CODE								= 102;
	
	///
	/// 103 No right value of crc.
	///
	public const int ERROR_CRC										= 103;
	
	///
	/// 201 Bad request.
	///
	public const int ERROR_BAD_REQUEST								= 201;
	
	///
	/// 301 Undefined request command.
	///
	public const int ERROR_UNDEFINED_REQUEST_COMMAND				= 301;
	
	///
	/// 401 Server process error.
	///
	public const int ERROR_RES_PROCESS								= 401;
	
	///
	/// 501 Database about error.
	///
	public const int ERROR_DATABASE									= 501;

	///
	/// 601 Resource file not exists.
	///
	public const int ERROR_RESOURCE_NOT_EXISTS						= 601;
	
	// ===================================================
	// Product code type
	
	///
	/// Detail type of product code. Only one time to use user.
	///
	public const int PRODUCT_CODE_TYPE_ONETIME						= 0;

	///
	/// Detail type of product code. Using the repeated.
	///
	public const int PRODUCT_CODE_TYPE_SHARE						= 1;

	// ===================================================
	// Item type
	
	///
	/// Item type. Point.
	///
	public const int ITEM_TYPE_POINT								= 0;
}
