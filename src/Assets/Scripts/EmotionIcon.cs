/*
 * Plays the icon's default animation forward to show it, or backward from its last frame to hide
 * it, by setting the speed of every clip before playing.
 */
using UnityEngine;

/**
 * 感情アイコンクラス.
 */
public class EmotionIcon : MonoBehaviour
{
	/**
	 * 表示状態のアニメーションを再生します.
	 */
	public void PlayAppearAnimation ()
	{
		foreach (AnimationState animationState in animation) {
			animationState.speed = 1.0f;
		}
		animation.Play ();
	}

	/**
	 * 非表示状態のアニメーションを再生します.
	 */
	public void PlayDisappearAnimation ()
	{
		foreach (AnimationState animationState in animation) {
			// A negative speed combined with normalizedTime 1 starts the clip at its end and runs
			// it back to the start.
			animationState.speed = -1.0f;
			animationState.normalizedTime = 1.0f;
		}
		animation.Play ();
	}
}
