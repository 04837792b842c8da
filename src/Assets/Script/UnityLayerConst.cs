/*
 * Names Unity layer indices by object role; each must match the project's layer settings.
 */
using UnityEngine;

public class UnityLayerConst
{
	public const int DEFAULT_OBJECT = 0;

	public const int TOUCH_INTERCEPTOR = 8;

	public const int BUTTON_OBJECT = 9;

	public const int SCROLL_OBJECT = 10;

	public const int GESTURE_OBJECT = 11;

	public const int SCISSOR_OBJECT = 15;
}
