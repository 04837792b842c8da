/*
 * Adds flick scrolling on top of ScrollObject's drag handling. OnTouchMoved stores each distinct
 * move in a five-slot ring buffer. OnTouchEnded compares the last two stored entries. If the
 * finger moved within 0.1 s of release and an enabled axis changed by at least 10, it starts a
 * velocity. Update then applies that velocity to target, clamps it to the limits and multiplies it
 * by 0.85 each frame. Registered handlers receive BEGAN when a touch starts, and ENDED when the
 * gesture ends without a flick or when a flick stops.
 */
using UnityEngine;

// 主に画面をローテーションするイベントとして使用することを想定しているため
public class SmoothScrollObject : ScrollObject {

    public bool scrollX;
    public bool scrollY;

    public enum SmoothScrollEvent {
        BEGAN,
        ENDED
    }
    public delegate void EventHandler(SmoothScrollEvent smoothScrollEvent);
    /// <summary>
    /// Starts as an empty delegate, so it can be invoked without a null check even when no handler
    /// has been registered.
    /// </summary>
    private event EventHandler eventHandler_ = delegate { };

    public void RegisterEventHandler(EventHandler eventHandler) {
        eventHandler_ += eventHandler;
    }


    private float SMOOTH_SCROLL_TIME_THRESHOLD = 0.1f;
    private float SMOOTH_SCROLL_MOVE_THRESHOLD = 10f;
    private int PREV_MOVE_LING_SIZE = 5;
    private float SMOOTH_BREAK_COEFFICIENT = 0.85f;

    /// <summary>
    /// Ring buffer of recent move vectors, allocated in Awake with PREV_MOVE_LING_SIZE slots;
    /// lingIndex is the next slot to write, and lingIndex - 1 (wrapped) is the newest entry.
    /// </summary>
    private Vector2[] prevMoveLing;
    private int lingIndex;
    private float lastTouchMoveTime;
    private int moveCount;
    private Vector2 smoothScrollMove;
    private bool _isSmoothScrolling;

    private void Awake() {
        prevMoveLing = new Vector2[PREV_MOVE_LING_SIZE];
    }

    public bool isSmoothScrolling {
        get { return _isSmoothScrolling; }
    }

    public override void Reset() {
        base.Reset();
        _isSmoothScrolling = false;
    }

    public override void OnTouchBegan() {
        base.OnTouchBegan();
        // Writes zero as the newest entry, so the first move of the new touch is compared against
        // zero, and a zero move is not recorded.
        prevMoveLing[lingIndex] = Vector2.zero;
        lingIndex = (lingIndex + 1) % PREV_MOVE_LING_SIZE;
        moveCount = 0;
        _isSmoothScrolling = false;

        eventHandler_(SmoothScrollEvent.BEGAN);
    }

    public override void OnTouchMoved(Vector2 moved, out bool clampedX, out bool clampedY) {
        base.OnTouchMoved(moved, out clampedX, out clampedY);
        // A move equal to the newest stored one is skipped, so lastTouchMoveTime and moveCount
        // only change when the move actually differs.
        if (!prevMoveLing[(lingIndex - 1 + PREV_MOVE_LING_SIZE) % PREV_MOVE_LING_SIZE].Equals(moved)) {
            prevMoveLing[lingIndex] = moved;
            lingIndex = (lingIndex + 1) % PREV_MOVE_LING_SIZE;
            lastTouchMoveTime = Time.time;
            moveCount++;
        }
    }

    public override void OnTouchEnded() {
        base.OnTouchEnded();
        // A release at 1.05 s after a recorded move at 1.0 s passes the 0.1 s test. moveCount >= 1
        // guarantees one entry from this touch, with the zero written in OnTouchBegan or an
        // earlier move behind it.
        if (Time.time - lastTouchMoveTime <= SMOOTH_SCROLL_TIME_THRESHOLD && moveCount >= 1) {
            // Newest entry minus the one before it; after BEGAN wrote zero and one move of (20, 0)
            // was stored, delta is (20, 0).
            Vector2 delta = prevMoveLing[(lingIndex - 1 + PREV_MOVE_LING_SIZE) % PREV_MOVE_LING_SIZE] - prevMoveLing[(lingIndex - 2 + PREV_MOVE_LING_SIZE) % PREV_MOVE_LING_SIZE];
            float moveX = 0f, moveY = 0f;
            if (scrollX && Mathf.Abs(delta.x) >= SMOOTH_SCROLL_MOVE_THRESHOLD) {
                // Converts to units per second using this frame's deltaTime, e.g. 20 at 1/60 s
                // gives 1200.
                moveX = delta.x / Time.deltaTime;
            }
            if (scrollY && Mathf.Abs(delta.y) >= SMOOTH_SCROLL_MOVE_THRESHOLD) {
                moveY = delta.y / Time.deltaTime;
            }
            if (moveX != 0f || moveY != 0f) {
                smoothScrollMove = new Vector2(moveX, moveY);
                _isSmoothScrolling = true;
            }
            else {
                eventHandler_(SmoothScrollEvent.ENDED);
            }
        }
        else {
            eventHandler_(SmoothScrollEvent.ENDED);
        }
    }

    private void Update() {
        if (_isSmoothScrolling) {
            float nextLocalX = target.localPosition.x;
            float nextLocalY = target.localPosition.y;
            if (scrollX) {
                nextLocalX += smoothScrollMove.x * Time.deltaTime;
                nextLocalX = Mathf.Clamp(nextLocalX, minLimitX, maxLimitX);
            }
            if (scrollY) {
                nextLocalY += smoothScrollMove.y * Time.deltaTime;
                nextLocalY = Mathf.Clamp(nextLocalY, minLimitY, maxLimitY);
            }
            target.transform.localPosition = new Vector3(nextLocalX, nextLocalY, 0f);
            // The velocity decays geometrically, e.g. 1200, 1020, 867, and so on, until it drops
            // below the threshold.
            smoothScrollMove = new Vector2(smoothScrollMove.x * SMOOTH_BREAK_COEFFICIENT, smoothScrollMove.y * SMOOTH_BREAK_COEFFICIENT);
            // Stops when the position equals a limit value on both axes, or when both velocity
            // components fall below 10; handlers are then told ENDED.
            if (((nextLocalX == minLimitX || nextLocalX == maxLimitX) && (nextLocalY == minLimitY || nextLocalY == maxLimitY))
                || (Mathf.Abs(smoothScrollMove.x) < SMOOTH_SCROLL_MOVE_THRESHOLD && Mathf.Abs(smoothScrollMove.y) < SMOOTH_SCROLL_MOVE_THRESHOLD)) {
                _isSmoothScrolling = false;

                eventHandler_(SmoothScrollEvent.ENDED);
            }
        }
    }
}
