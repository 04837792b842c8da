/*
 * Drags target within a box of local-position limits. OnTouchBegan records the start position, and
 * OnTouchMoved places target at that position plus the given offset, clamped to the limits.
 * OnScrollBegam and OnTouchEnded tell registered handlers that scrolling began or ended.
 * Subclasses override the touch and Reset methods and call these base versions.
 */
using UnityEngine;

public class ScrollObject : MonoBehaviour {
  public enum ScrollEvent {
    BEGAN,
    ENDED
  }

  public delegate void EventHandler(ScrollObject scrollObject, ScrollEvent scrollEvent);

  public Transform target;
  public float minLimitX;
  public float maxLimitX;
  public float minLimitY;
  public float maxLimitY;
  public int id;

  private Vector3 basePosition;
  private bool _isScrolling;
  
  private event EventHandler eventHandler;

  public void RegisterEventHandler(EventHandler eventHandler) {
    this.eventHandler += eventHandler;
  }

  public bool isScrolling { get { return _isScrolling; } }

  public virtual void OnTouchBegan() {
    basePosition = target.localPosition;
  }

  public void OnScrollBegam() {
    _isScrolling = true;
    
    if (eventHandler != null) {
      eventHandler(this, ScrollEvent.BEGAN);
    }
  }
  
  public virtual void OnTouchMoved(Vector2 moved, out bool clampedX, out bool clampedY) {
    float newX = basePosition.x + moved.x;
    float newY = basePosition.y + moved.y;

		// The clamp flags are worked out before clamping, so callers learn which axis hit a limit.
		clampedX = newX < minLimitX || newX > maxLimitX;
		clampedY = newY < minLimitY || newY > maxLimitY;

    newX = Mathf.Clamp(newX, minLimitX, maxLimitX);
    newY = Mathf.Clamp(newY, minLimitY, maxLimitY);

    // z is always set to 0.
    target.transform.localPosition = new Vector3(newX, newY, 0);

    // On a clamped axis the base becomes the limit, so later offsets on that axis are measured
    // from there.
    if (clampedX) {
      basePosition = new Vector3(target.localPosition.x, basePosition.y, basePosition.z);
    }

    if (clampedY) {
      basePosition = new Vector3(basePosition.x, target.localPosition.y, basePosition.z);
    }
  }

  public virtual void OnTouchEnded() {
    _isScrolling = false;
    
    if (eventHandler != null) {
      eventHandler(this, ScrollEvent.ENDED);
    }
  }
  
  public void OnTouchCanceled() {
  }

  public virtual void Reset() {
    target.localPosition = Vector3.zero;
    _isScrolling = false;
  }
}
