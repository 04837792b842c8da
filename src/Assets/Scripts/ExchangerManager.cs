/*
 * Exposes a private showing flag read-only through the isShowing property.
 */
using UnityEngine;

/**
 * 応援アカウント管理クラス.
 * 表示中はシーンの制御処理を止めます。
 */
public class ExchangerManager : MonoBehaviour
{
	private bool _isShowing;

	/** 表示中かどうか */
	public bool isShowing {
		get { return _isShowing; }
	}
}
