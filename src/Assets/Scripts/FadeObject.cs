/*
 * Time-based alpha fade between minAlpha and maxAlpha over duration seconds, driven each frame by
 * Update. Open fades toward minAlpha and Close fades toward maxAlpha. OpenImmediately and
 * CloseImmediately jump straight to the end state. When the fade reaches zero alpha, its renderers
 * are switched off. The optional touch collider is on from the start of a Close and is turned off
 * again only when alpha reaches zero. IWaitable reports waiting while a fade is in progress.
 */
using UnityEngine;

/**
 * フェードオブジェクト管理クラス.
 */
public class FadeObject : MonoBehaviour, IWaitable
{
	/**
	 * 状態列挙型.
	 */
	private enum State
	{
		/** 開いている状態 */
		OPENED,
		/** 閉じている状態 */
		CLOSED,
		/** 開く状態 */
		OPEN,
		/** 閉じる状態 */
		CLOSE
	}
	public Transform targetRendere;
	public Collider touchInterceptor;
	public float maxAlpha = 1.0f;
	public float minAlpha;
	public float duration = 1.0f;
	private State state;
	/// <summary>
	/// Declared but never read or written in this class.
	/// </summary>
	private float alpha;
	/** 開始時間 */
	private float startTime;
	/// <summary>
	/// Set by Open; decides whether reaching zero alpha also turns off the touch collider.
	/// </summary>
	private bool disableTouchInterceptor;

	/**
	 * @inherit 
	 */
	bool IWaitable.IsWaiting ()
	{
		return state == State.OPEN || state == State.CLOSE;
	}

	/**
	 * 初期化を行います.
	 */
	private void Awake ()
	{
		Utils.SetAlpha(transform, minAlpha);
		state = State.OPENED;
		if (minAlpha <= 0) {
			// With minAlpha above zero the renderers stay on, so the object remains partly visible
			// in the OPENED state.
			Utils.SetRenderersEnabled (targetRendere, false);
		}
		if (touchInterceptor != null) {
			touchInterceptor.enabled = false;
		}
	}

	/**
	 * 1フレーム毎の処理を行います.
	 */
	private void Update ()
	{
		// 状態により処理を変える
		switch (state) {
		case State.OPEN:
			// 時間の割合を算出する
			float openRatio = Mathf.Clamp01 ((Time.time - startTime) / duration);

			float newOpenAlpha = Mathf.Lerp (maxAlpha, minAlpha, openRatio);
			Utils.SetAlpha(transform, newOpenAlpha);

			// すべて透明になった
			if (newOpenAlpha <= minAlpha) {
				state = State.OPENED;
			}
			// 完全に視界から消えた
			if (newOpenAlpha <= 0) {
				Utils.SetRenderersEnabled (targetRendere, false);
				
				// タッチインターセプタが指定されている && disableTouchInterceptorが指定されている
				if (touchInterceptor != null && disableTouchInterceptor) {
					touchInterceptor.enabled = false;
				}
			}
			break;
		case State.CLOSE:
			// 時間の割合を算出する
			float closeRatio = Mathf.Clamp01 ((Time.time - startTime) / duration);

			// Mirror of the OPEN case. With the same 0.25 ratio the alpha rises from 0 to 0.25.
			float newCloseAlpha = Mathf.Lerp (minAlpha, maxAlpha, closeRatio);
			Utils.SetAlpha(transform, newCloseAlpha); 

			// 最大の不透明度になった
			if (newCloseAlpha >= maxAlpha) {
				state = State.CLOSED;
			}
			break;
		}
	}

	/**
	 * フェードインが終わっているかどうか.
	 * @return フェードインが終わっていればtrueそうでない場合はfalse
	 */
	public bool IsOpened ()
	{
		return state == State.OPENED;
	}

	/**
	 * フェードアウトが終わっているかどうか.
	 * @return フェードアウトが終わっていればtrueそうでない場合はfalse
	 */
	public bool IsClosed ()
	{
		return state == State.CLOSED;
	}

	/**
	 * フェードを開始します.
	 * @param disableTouchInterceptor タッチインターセプタの設定変更フラグ 
	 */
	public void Open (bool disableTouchInterceptor = true)
	{
		startTime = Time.time;
		this.disableTouchInterceptor = disableTouchInterceptor;
		state = State.OPEN;
	}
	
	/**
	 * フェードインの状態にします.
	 */
	public void OpenImmediately ()
	{
		Utils.SetAlpha(transform, minAlpha);
		state = State.OPENED;
		// Unlike Awake, the touch collider is turned off here only when minAlpha is 0 or less.
		if (minAlpha <= 0) {
			Utils.SetRenderersEnabled (targetRendere, false);
			if (touchInterceptor != null) {
				touchInterceptor.enabled = false;
			}
		}
	}

	/**
	 * フェードを終了します.
	 */
	public void Close ()
	{
		startTime = Time.time;
		state = State.CLOSE;
		// Renderers and the touch collider come on before the first frame of the fade, so touches
		// are blocked as soon as Close is called.
		Utils.SetRenderersEnabled (targetRendere, true);
		if (touchInterceptor != null) {
			touchInterceptor.enabled = true;
		}
	}
	
	/**
	 * フェードアウトの状態にします.
	 */
	public void CloseImmediately ()
	{
		Utils.SetAlpha(transform, maxAlpha);
		state = State.CLOSED;
		Utils.SetRenderersEnabled (targetRendere, true);
		if (touchInterceptor != null) {
			touchInterceptor.enabled = true;
		}
	}
}
