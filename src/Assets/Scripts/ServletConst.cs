/**
 * サーブレット用の準備
 */
public static class ServletConst {

	/**
	 * プロトコルバージョン
	 */
	public const int PROTOCOL_VERSION = 6;

	/**
	 * サーブレットのURL
	 */
	public const string SERVLET_DEV = "http://dev.game-server.example/servlet";
	/// <summary>
	/// Production endpoint, with SERVLET_DEV above as the development host.
	/// </summary>
	public const string SERVLET = "http://game-server.example/servlet";

	/**
	 * 文字コード
	 */
	public const string ENCODE = "utf-8";

	/**
	 * 言語コード
	 */
	public const string LANGUAGE_CODE = "ja";

	/**
	 * OS名
	 */
	public const string OS_ANDROID = "Android";
	/// <summary>
	/// Platform name strings, paired with OS_ANDROID above.
	/// </summary>
	public const string OS_IOS = "iOS";

	//
	// リクエスト
	//
	public const int REQUEST_START = 100000;
	/// <summary>
	/// The 1xxxxx range is for requests and the 2xxxxx range for responses, matching the command
	/// and tag blocks below.
	/// </summary>
	public const int REQUEST_END = 100010;
	public const int RESPONSE_START = 200000;
	public const int RESPONSE_END = 200010;

	/**
	 * リクエストプロトコル
	 */
	public const int REQCMD_RESOURCE = 102010;	// リソース取得
	/// <summary>
	/// Each request command has a response tag that shares its last five digits, so 102010 here
	/// pairs with RESTAG_RESOURCE 202010.
	/// </summary>
	public const int REQCMD_ERROR_RESOURCE = 102011;        // エラーログ送信
	public const int REQCMD_PRODUCT_CODE = 103010;	// プロダクトコード登録
	public const int REQCMD_PRODUCT_CODE_DISABLE = 103020;	// プロダクトコード発行停止
	public const int REQCMD_SHOP_ITEM_LIST = 104010;	// ショップアイテムリスト取得
	public const int REQCMD_CREATE_USER_ID = 105010;	//UUID登録
	/// <summary>
	/// This command's 106010 has no 206010 partner among the response tags below.
	/// </summary>
	public const int REQCMD_SEND_KPI       = 106010;        // セーブIDを送信して、購買・購買リジェクト件数を取得する
	public const int REQCMD_DEBUG_SAVE_DATA = 198010; // デバッグ用：　ユーザーデータを保存する

	/**
	 * レスポンスプロトコル
	 */
	public const int RESTAG_TRANSACTION_ID = 201010;	// 処理ID取得
	/// <summary>
	/// RESTAG_TRANSACTION_ID 201010 above has no request command with matching digits.
	/// </summary>
	public const int RESTAG_RESOURCE = 202010;	// リソース取得
	public const int RESTAG_ERROR_RESOURCE = 202011;        // エラーログ送信
	public const int RESTAG_PRODUCT_CODE = 203010;	// プロダクトコード登録
	public const int RESTAG_PRODUCT_CODE_DISABLE = 203020;	// プロダクトコード発行停止
	public const int RESTAG_SHOP_ITEM_LIST = 204010;	// ショップアイテムリスト取得
	public const int RESTAG_CREATE_USER_ID = 205010;	//UUID登録
	public const int RESTAG_DEBUG_SAVE_DATA = 298010;	// デバッグ用 ユーザデータ保存結果
	/// <summary>
	/// The 299xxx tags have no request command sharing their digits.
	/// </summary>
	public const int RESTAG_SERVER_ERROR = 299000;	// サーバーエラー
	public const int RESTAG_SERVER_MAINTENANCE = 299010;	// サーバメンテ中

	/**
	 * プロダクトコード取得報酬タイプ
	 */
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_CAGE = 0;	// 飼育ケース入手
	/// <summary>
	/// Types 0 to 5 unlock a kind of content, while types 6 to 9 grant an amount of points, items,
	/// stone fragments or eggs.
	/// </summary>
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_FLOOR = 1;	// 床材入手
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_WOOD = 2;	// 木入手
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_ITEM = 3;	// アイテム入手
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_STONE = 4;	// 石入手
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_SPECIES = 5;	// 新種生物入手
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_POINT = 6;	// ポイント追加
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_ITEM = 7;	// アイテム追加
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_STONE = 8;	// 石の欠片追加
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_SPECIES = 9;	// 生物の卵追加

	/**
	 * レスポンスエラーコード
	 */
	public const int ERROR_REQ_START_CODE = 101 ;
	/// <summary>
	/// Error codes are grouped by hundreds: 1xx request framing and CRC, 2xx malformed request, 3xx
	/// unknown command, 4xx processing, 5xx database and 6xx missing resource.
	/// </summary>
	public const int ERROR_REQ_END_CODE   = 102 ;
	public const int ERROR_CRC            = 103 ;
	public const int ERROR_BAD_REQUEST    = 201 ;

	public const int ERROR_UNDEFINED_REQUEST_COMMAND = 301 ;

	public const int ERROR_RES_PROCESS   = 401 ;

	public const int ERROR_DATABASE           = 501 ;
	public const int ERROR_RESOURCE_NOT_EXISTS = 601 ;

    /**
     * プロダクトコードタイプ
     */
    public const int PRODUCT_CODE_TYPE_ONETIME = 0 ;
    /// <summary>
    /// ONETIME and SHARE distinguish the two product code kinds by value 0 or 1.
    /// </summary>
    public const int PRODUCT_CODE_TYPE_SHARE = 1 ;

    /**
     * アイテムタイプ
     */
    public const int ITEM_TYPE_POINT =                 0; // ポイント
}
