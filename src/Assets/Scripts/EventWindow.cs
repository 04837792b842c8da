/*
 * Title window that sizes a three-part frame to its title text and plays named clips to show or
 * hide itself. Through IWaitable it reports waiting while any animation is playing.
 */
using UnityEngine;

/**
 * イベントウィンドウクラス.
 */
public class EventWindow : MonoBehaviour, IWaitable
{
	private const string APPEAR_ANIMATION_NAME = "EventWindowAppear";
	private const string DISAPPEAR_ANIMATION_NAME = "EventWindowDisappear";
	public Transform base_;
	public Transform centerBase;
	public Transform rightBase;
	public TextObject title;
	public TextObject titleShadow;

	/**
	 * @inherit 
	 */
	bool IWaitable.IsWaiting ()
	{
		return animation.isPlaying;
	}

	/**
	 * 情報を設定します.
	 * @param title タイトル
	 */
	public void SetInfo (string title)
	{
		this.title.SetText (title);
		titleShadow.SetText (title);
		// The title's width drives the frame layout. For width 10, the centre piece is scaled to
		// 10, the right end moves 9 units, and the whole base moves -5 so the frame stays centred.
		// Both moves are relative, so a second call adds to the first.
		float width = this.title.width;
		centerBase.localScale = new Vector3 (width, 1, 1);
		rightBase.Translate (width - 1, 0, 0);
		base_.Translate (-width / 2, 0, 0);
	}

	/**
	 * 表示状態のアニメーションを再生します.
	 */
	public void PlayAppearAnimation ()
	{
		animation.Play (APPEAR_ANIMATION_NAME);
	}

	/**
	 * 非表示状態のアニメーションを再生します.
	 */
	public void PlayDisappearAnimation ()
	{
		animation.Play (DISAPPEAR_ANIMATION_NAME);
	}

}
