/*
 * Calls static methods of an Android billing plugin, which replies with string messages to this
 * GameObject's On* methods, identified by gameObject.name. Each request sets isConnecting; the
 * matching callback clears it and records requestResult. A successful purchase is stored in
 * PlayerPrefs as product id and receipt before verification, so an unverified purchase persists
 * and can be verified again with VerifyReceipt. Points are added and saved only after a successful
 * verification, and only then is the stored transaction deleted.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * 課金管理クラス（Google Play）.
 * アプリのJava側の課金プラグインを呼び出し、結果はプラグインからのメッセージ（UnitySendMessage）で受け取ります。
 * 検証された購入のポイントだけをゲームデータに加算して保存します。
 */
public class PurchaseManager : MonoBehaviour
{
	/**
	 * 処理の結果.
	 */
	public enum RequestResult
	{
		SUCCESS,
		CANCEL,
		RETRY,
		ERROR
	}

	/**
	 * 商品情報.
	 */
	public class ProductInfo
	{
		public string id;
		public string title;
		public int price;
	}

	private const string PLUGIN_CLASS = "jp.co.lanvivia.oyaji.BillingPlugin";
	/// <summary>
	/// Holds "productId&lt;TAB&gt;receipt" for a purchase not yet verified; the key's presence
	/// means one is pending.
	/// </summary>
	private const string PLAYER_PREFS_KEY_REMAIN_TRANSACTION = "jp.co.lanvivia.oyaji.remaintransaction";
	private const string RESULT_SUCCESS = "SUCCESS";
	private const string RESULT_CANCEL = "CANCEL";
	/// <summary>
	/// Tab separates fields in plugin messages and in the stored transaction; newlines separate
	/// product lines.
	/// </summary>
	private const char SEPARATOR = '\t';

	/// <summary>
	/// Stays false until the plugin answers SetUp.
	/// </summary>
	private bool _canPurchase;
	private bool _isConnecting;
	private RequestResult _requestResult;
	/// <summary>
	/// Cleared and refilled by each product info reply.
	/// </summary>
	private List<ProductInfo> productInfos = new List<ProductInfo>();

	/** この端末で課金できるかどうか */
	public bool canPurchase {
		get { return _canPurchase; }
	}

	/** 処理中かどうか */
	public bool isConnecting {
		get { return _isConnecting; }
	}

	/** 最後の処理の結果 */
	public RequestResult requestResult {
		get { return _requestResult; }
	}

	/**
	 * 課金サービスに接続します.
	 */
	public void SetUp()
	{
		CallPlugin("setUp", gameObject.name);
	}

	/**
	 * 商品情報を問い合わせます.
	 * @param productIds 商品IDの一覧
	 */
	public void RequestProductInfos(string[] productIds)
	{
		_isConnecting = true;
		// Ids are joined with tabs; for example {"a","b"} is sent as "a\tb".
		CallPlugin("requestProductInfos", gameObject.name, string.Join(SEPARATOR.ToString(), productIds));
	}

	public int GetProductInfoNum()
	{
		return productInfos.Count;
	}

	public ProductInfo GetProductInfo(int index)
	{
		return productInfos[index];
	}

	public ProductInfo[] GetProductInfos()
	{
		// Returns a new array that holds the same ProductInfo objects.
		return productInfos.ToArray();
	}

	/**
	 * 検証が終わっていない購入があるかどうか.
	 */
	public bool HasRemainTransaction()
	{
		return PlayerPrefs.HasKey(PLAYER_PREFS_KEY_REMAIN_TRANSACTION);
	}

	/**
	 * 商品を購入します.
	 * @param productId 商品ID
	 */
	public void PurchaseProduct(string productId)
	{
		_isConnecting = true;
		CallPlugin("purchaseProduct", gameObject.name, productId);
	}

	/**
	 * 検証が終わっていない購入を検証し直します.
	 */
	public void VerifyReceipt()
	{
		_isConnecting = true;
		// Field 1 of the stored value is the receipt; field 0, the product id, is used later by
		// OnVerifyReceipt.
		string[] transaction = PlayerPrefs.GetString(PLAYER_PREFS_KEY_REMAIN_TRANSACTION).Split(SEPARATOR);
		CallPlugin("verifyReceipt", gameObject.name, transaction[1]);
	}

	private void CallPlugin(string methodName, params object[] args)
	{
		// A new Java class handle is made for each call and disposed right after.
		AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS);
		plugin.CallStatic(methodName, args);
		plugin.Dispose();
	}

	/**
	 * プラグインから：課金サービスへの接続結果（"true"：課金できる）.
	 */
	private void OnSetUp(string message)
	{
		// bool.Parse accepts "true" or "false" in any case; any other text throws.
		_canPurchase = bool.Parse(message);
	}

	/**
	 * プラグインから：商品情報（1行目が結果、2行目から「商品ID、名前、価格」）.
	 */
	private void OnRequestProductInfos(string message)
	{
		// For example, "SUCCESS\nid1\tTitle\t120" gives result SUCCESS and one product priced 120.
		string[] lines = message.Split('\n');
		productInfos.Clear();
		// Starts at 1 to skip the result line; product lines are parsed whatever the result says.
		for (int i = 1; i < lines.Length; i++) {
			string[] vals = lines[i].Split(SEPARATOR);
			ProductInfo productInfo = new ProductInfo();
			productInfo.id = vals[0];
			productInfo.title = vals[1];
			productInfo.price = int.Parse(vals[2]);
			productInfos.Add(productInfo);
		}
		_requestResult = lines[0] == RESULT_SUCCESS ? RequestResult.SUCCESS : RequestResult.ERROR;
		_isConnecting = false;
	}

	/**
	 * プラグインから：購入結果（「結果、商品ID、レシート」）.
	 * 購入できた場合は検証が終わるまで取引を保存して、検証を行います。
	 */
	private void OnPurchaseProduct(string message)
	{
		string[] vals = message.Split(SEPARATOR);
		if (vals[0] == RESULT_SUCCESS) {
			// The transaction is saved before verification starts, so it survives even if no
			// verification reply ever comes.
			PlayerPrefs.SetString(PLAYER_PREFS_KEY_REMAIN_TRANSACTION, vals[1] + SEPARATOR + vals[2]);
			// isConnecting stays true here; OnVerifyReceipt clears it and sets the result.
			VerifyReceipt();
			return;
		}
		// Any result other than SUCCESS or CANCEL counts as ERROR.
		_requestResult = vals[0] == RESULT_CANCEL ? RequestResult.CANCEL : RequestResult.ERROR;
		_isConnecting = false;
	}

	/**
	 * プラグインから：検証結果.
	 * 検証できた購入のポイントを加算して保存し、取引を終えます。検証できなければやり直しが必要です。
	 */
	private void OnVerifyReceipt(string message)
	{
		if (message == RESULT_SUCCESS) {
			string productId = PlayerPrefs.GetString(PLAYER_PREFS_KEY_REMAIN_TRANSACTION).Split(SEPARATOR)[0];
			DataManager dataManager = Utils.GetDataManager();
			// Points come from the shop product info for the stored product id.
			dataManager.gameData.point += dataManager.GetShopProductInfo(productId).point;
			dataManager.gameData.Save();
			// The key is deleted only after the points are saved.
			PlayerPrefs.DeleteKey(PLAYER_PREFS_KEY_REMAIN_TRANSACTION);
			_requestResult = RequestResult.SUCCESS;
		} else {
			// The stored transaction is kept, so HasRemainTransaction stays true and VerifyReceipt
			// can retry.
			_requestResult = RequestResult.RETRY;
		}
		_isConnecting = false;
	}
}
