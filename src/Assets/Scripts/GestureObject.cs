/*
 * Passes touch gestures on to listeners as a single delegate call. Each On method forwards this
 * object, the gesture kind and that gesture's arguments. Handlers must unpack args according to
 * the kind. The SIMPLE events carry one Vector2 position. PINCH_BEGAN carries the centre, and
 * PINCH_MOVE carries a float distance followed by the centre. DOUBLE_TAP, the flicks and PINCH_END
 * carry nothing. Handlers can read id from the object they receive to tell several instances
 * apart.
 */
using UnityEngine;

/**
 * ジェスチャーオブジェクト.
 */
public class GestureObject : MonoBehaviour
{
	/**
	 * ジェスチャーイベント.
	 */
	public enum GestureEvent
	{
		SIMPLE_BEGAN,
		SIMPLE_MOVE,
		SIMPLE_END,
		SIMPLE_CANCEL,
		DOUBLE_TAP,
		FLICK_UP,
		FLICK_DOWN,
		FLICK_LEFT,
		FLICK_RIGHT,
		PINCH_BEGAN,
		PINCH_MOVE,
		PINCH_END
	}
	public int id;
	private EventHandler eventHandler;

	/**
	 * イベントハンドラを登録します.
	 * @param eventHandler　イベントハンドラ
	 */
	public void RegisterEventHandler (EventHandler eventHandler)
	{
		// Uses += so several handlers can listen. Every On method calls the delegate without a
		// null check, so a handler must be registered before any gesture arrives.
		this.eventHandler += eventHandler;
	}

	/**
	 * シンプルジェスチャーで始まりのイベント.
	 */
	public void OnSimpleBegan (Vector2 position)
	{
		eventHandler (this, GestureEvent.SIMPLE_BEGAN, position);
	}

	/**
	 * シンプルジェスチャーで動いているイベント.
	 */
	public void OnSimpleMove (Vector2 position)
	{
		eventHandler (this, GestureEvent.SIMPLE_MOVE, position);
	}

	/**
	 * シンプルジェスチャーで終了したイベント.
	 */
	public void OnSimpleEnd (Vector2 position)
	{
		eventHandler (this, GestureEvent.SIMPLE_END, position);
	}

	/**
	 * シンプルジェスチャーでキャンセルされたイベント.
	 */
	public void OnSimpleCancel (Vector2 position)
	{
		eventHandler (this, GestureEvent.SIMPLE_CANCEL, position);
	}

	/**
	 * ダブルタップイベント.
	 */
	public void OnDoubleTap ()
	{
		eventHandler (this, GestureEvent.DOUBLE_TAP);
	}

	/**
	 * 上フリックイベント.
	 */
	public void OnFlickUp ()
	{
		eventHandler (this, GestureEvent.FLICK_UP);
	}

	/**
	 * 下フリックイベント.
	 */
	public void OnFlickDown ()
	{
		eventHandler (this, GestureEvent.FLICK_DOWN);
	}

	/**
	 * 左フリックイベント.
	 */
	public void OnFlickLeft ()
	{
		eventHandler (this, GestureEvent.FLICK_LEFT);
	}

	/**
	 * 右フリックイベント.
	 */
	public void OnFlickRight ()
	{
		eventHandler (this, GestureEvent.FLICK_RIGHT);
	}

	/**
	 * ピンチ始まりのイベント.
	 */
	public void OnPinchBegan (Vector2 center)
	{
		eventHandler (this, GestureEvent.PINCH_BEGAN, center);
	}

	/**
	 * ピンチで動いているイベント.
	 */
	public void OnPinchMove (float distance, Vector2 center)
	{
		// The distance comes before the centre, so args[0] is the float and args[1] is the
		// Vector2.
		eventHandler (this, GestureEvent.PINCH_MOVE, distance, center);
	}

	/**
	 * ピンチ終了のイベント.
	 */
	public void OnPinchEnd ()
	{
		eventHandler (this, GestureEvent.PINCH_END);
	}

	/**
	 * イベントハンドラです.
	 * @param gestureObject ジェスチャーオブジェクト
	 * @param args 引数
	 */
	public delegate void EventHandler (GestureObject gestureObject, GestureEvent gestureEvent, params object[] args);
}
