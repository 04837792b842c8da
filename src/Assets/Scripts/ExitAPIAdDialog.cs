/*
 * Dialog that moves through four states: CLOSED and hidden after Awake, OPEN while its animation
 * plays forward, OPENED once that animation stops, and CLOSE while it plays backward. Open and
 * Close only start a transition. Update completes each one by polling animation.isPlaying. Callers
 * check for completion with IsOpened or IsClosed. The close button's collider stays off during
 * both transitions and is switched on only when the dialog reaches OPENED.
 */
using UnityEngine;

/**
 * Middleware AD用終了ダイアログクラス.
 */
public class ExitAPIAdDialog : MonoBehaviour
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
	public TextObject label;
	public Material adMaterial;
	public ButtonObject adButton;
	public ButtonObject closeButton;
	private State state;
				
	/**
	 * 初期化を行います.
	 */
	void Awake ()
	{
		state = State.CLOSED;
		// Renderers start off, so the dialog is invisible until Open turns them back on.
		Utils.SetRenderersEnabled (transform, false);
	}

	/**
	 * 1フレーム毎の処理を行います.
	 */
	void Update ()
	{
		// 状態により処理を変える
		switch (state) {
		case State.OPEN:
			// アニメーションが終了した
			if (!animation.isPlaying) {
				state = State.OPENED;
				// Turns on touch for the close button only after the opening animation has
				// finished.
				closeButton.collider.enabled = true;
			}
			break;
		case State.CLOSE:
			// アニメーションが終了した
			if (!animation.isPlaying) {
				state = State.CLOSED;
				// Hides the dialog only after the reverse animation has fully played.
				Utils.SetRenderersEnabled (transform, false);
			}
			break;
		}
	}

	/**
	 * ダイアログが開いた状態かどうかを取得します.
	 * @return ダイアログが開いた状態の場合はtrueそうでない場合はfalse
	 */
	public bool IsOpened ()
	{
		return state == State.OPENED;
	}

	/**
	 * ダイアログが閉じた状態かどうかを取得します.
	 * @return ダイアログが閉じた状態の場合はtrueそうでない場合はfalse
	 */
	public bool IsClosed ()
	{
		return state == State.CLOSED;
	}

	/**
	 * GUIを開きます.
	 */
	public void Open ()
	{
		// 開く
		state = State.OPEN;		
		Utils.SetRenderersEnabled (transform, true);

		// ボタンを無効にする
		closeButton.ChangeState (ButtonObject.State.UP);
		closeButton.collider.enabled = false;
				
		// アニメーションを再生する		
		PlayAnimation (animation);
	}

	/**
	 * GUIを閉じます.
	 */
	public void Close ()
	{
		// 閉じる
		state = State.CLOSE;

		// ボタンを無効にする
		closeButton.collider.enabled = false;
				
		// アニメーションを再生する
		PlayBackwardsAnimation (animation);
	}

	/**
	 * アニメーションを再生します.
	 * @param animation アニメーションコンポーネント
	 */
	private void PlayAnimation (Animation animation)
	{
		foreach (AnimationState animationState in animation) {
			animationState.speed = 1.0f;
		}
		animation.Play ();
	}

	/**
	 * 逆再生でアニメーションを再生します.
	 * @param animation アニメーションコンポーネント
	 */
	private void PlayBackwardsAnimation (Animation animation)
	{
		foreach (AnimationState animationState in animation) {
			animationState.speed = -1.0f;
			// Starts every clip at its end with negative speed, so the opening animation plays
			// back to its first frame.
			animationState.normalizedTime = 1.0f;
		}
		animation.Play ();
	}
}
