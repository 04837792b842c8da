using UnityEngine;

/**
 * 終了 クラス.
 */
public class ExitAd : MonoBehaviour
{
	/** AndroidURL */
	public string androidUrl;
	/** iOSURL */
	public string iosUrl;
	/** adボタン */
	public ButtonObject buttonObject;

	/**
	 * URLを取得する.
	 * @return URL
	 */
	public string GetURL(){
		#if UNITY_IPHONE
		return iosUrl;
		#else
		return androidUrl;
		#endif
	}
}
