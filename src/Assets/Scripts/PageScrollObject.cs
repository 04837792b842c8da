/*
 * Adds page snapping to the drag scrolling of ScrollObject along one axis. When a touch ends,
 * GetTargetPos rounds the offset of target from this object's position to the nearest multiple of
 * pageSize. Each Update then runs Proc, which eases target toward that spot, snaps it there on
 * arrival and reports the page number to registered handlers. StartForceScroll replaces the
 * rounding with a fixed page position, and a new touch cancels both a forced scroll and a snapping
 * scroll.
 */
using UnityEngine;

public class PageScrollObject : ScrollObject {
  public enum Direction {
    HORIZONTAL,
    VERTICAL
  };
  
  public enum PageScrollEvent {
    ENDED
	};
  
  //スクロール速度最大
  private const float SCROLL_SPEED_MAX = 2000.0f; 
  //スクロール速度最小 
  private const float SCROLL_SPEED_MIN = 10.0f;
  //スクロール減衰率
  private const float SCROLL_ATTENUATION = 0.3f;
  
  public delegate void EventHandler(int page);

  public Direction direction; 
  /// <summary>
  /// Distance between page positions along the scroll axis; page n sits at an offset of -pageSize *
  /// n from this object.
  /// </summary>
  public float pageSize;
  
  /// <summary>
  /// Set by StartForceScroll so that GetTargetPos uses forceTargetPos instead of rounding; cleared
  /// when a touch begins and on Reset.
  /// </summary>
  private bool isForceScroll;
	private float forceTargetPos; 
	private bool _isPageScrolling;

  public PageScrollObject() {
		isForceScroll = false;
		_isPageScrolling = false;
	}

  public bool isPageScrolling {
    get { return _isPageScrolling; }
  }

  private event EventHandler eventHandler_;
	public void RegisterEventHandler(EventHandler eventHandler) {
	  this.eventHandler_ += eventHandler;
	}
  
	//指定したページに強制スクロール
	public void StartForceScroll(int pageNo) {
		isForceScroll = true;
		_isPageScrolling = true;
		// Pages run in the negative direction: with pageSize 100, page 3 gives an offset of -300.
		forceTargetPos = - (pageSize * pageNo);
	}

	//指定したページに移動する
	public void MovePageImmediately(int pageNo) {
	  StartForceScroll(pageNo);
	  // Runs the easing loop inside this call until Proc reports arrival, so the move and the page
	  // handlers finish before it returns.
	  while (_isPageScrolling) {
	    Proc();
	  }
	}

	//現在のページNo
  public int GetPageNo() {
    float targetPos;
    if (direction == Direction.HORIZONTAL) {
      targetPos = target.position.x - transform.position.x;
    } else {
      targetPos = target.position.y - transform.position.y;
    }
    
    // Gives the page for an offset lying exactly on a page: with pageSize 100 and offset -200,
    // (int)(-2) - (int)(-4) = 2.
    return (int)(targetPos / pageSize) - (int)(targetPos / (pageSize / 2));
  }
	
  public override void OnTouchBegan() {
    base.OnTouchBegan();
		// A new drag cancels any forced or snapping scroll so that the finger takes over.
		isForceScroll = false;
		_isPageScrolling = false;
  }

  public override void OnTouchEnded() {
    base.OnTouchEnded();
    float targetPos = GetTargetPos();

    if (direction == Direction.HORIZONTAL) {
      // Snapping only starts when target is off the rounded page position, so a release exactly on
      // a page raises no page event.
      if (target.position.x != targetPos) {
        _isPageScrolling = true;
      }
    } else {
      if (target.position.y != targetPos) {
        _isPageScrolling = true;
      }
    }
  }

	public override void Reset() {
	  base.Reset();
    isForceScroll = false;
    _isPageScrolling = false;
	}

  void Update () {
  	Proc();
  }

  void Proc() {
    if (_isPageScrolling) {
      float targetPos = GetTargetPos();

      if (direction == Direction.HORIZONTAL) {
        if (target.position.x != targetPos) {
          float diff = target.position.x - targetPos;
          float vel;
          // The step is 30 percent of the remaining distance per frame, held between
          // SCROLL_SPEED_MIN and SCROLL_SPEED_MAX per second. With diff 100 and deltaTime 0.016
          // the allowed range is 0.16 to 32, so target moves 30 toward the goal.
          if (diff >= 0) {
            vel = -Mathf.Clamp(diff * SCROLL_ATTENUATION, SCROLL_SPEED_MIN * Time.deltaTime, SCROLL_SPEED_MAX * Time.deltaTime);
          } else {
            vel = Mathf.Clamp(-diff * SCROLL_ATTENUATION, SCROLL_SPEED_MIN * Time.deltaTime, SCROLL_SPEED_MAX * Time.deltaTime);
          }

          target.Translate(vel, 0, 0);

          //ページはスクロール方向に動くので目標と逆側にスクロールし切っていたら中止
          if (diff * (target.position.x - targetPos) < 0) {
            // Placing target exactly on targetPos makes the page number reported below an exact
            // multiple.
            target.position = new Vector3(targetPos, target.position.y, target.position.z);
            _isPageScrolling = false;

            //ページスクロールが終了した事を通知
            if (eventHandler_ != null) {
              eventHandler_(GetPageNo());
            }
          }
        } else {
          // If a step lands exactly on targetPos, the crossing test gives zero. This branch then
          // ends the scroll on the next call without notifying handlers.
          _isPageScrolling = false;
        }
      } else {
        if (target.position.y != targetPos) {
          float diff = target.position.y - targetPos;
          float vel;
          if (diff >= 0) {
            vel = -Mathf.Clamp(diff * SCROLL_ATTENUATION, SCROLL_SPEED_MIN * Time.deltaTime, SCROLL_SPEED_MAX * Time.deltaTime);
          } else {
            vel = Mathf.Clamp(-diff * SCROLL_ATTENUATION, SCROLL_SPEED_MIN * Time.deltaTime, SCROLL_SPEED_MAX * Time.deltaTime);
          }

          target.Translate(0, vel, 0);

          //ページはスクロール方向に動くので目標と逆側にスクロールし切っていたら中止
          if (diff * (target.position.y - targetPos) < 0) {
            target.position = new Vector3(target.position.x, targetPos, target.position.z);
            _isPageScrolling = false;

            //ページスクロールが終了した事を通知
            if (eventHandler_ != null) {
              eventHandler_(GetPageNo());
            }
          }
        } else {
          _isPageScrolling = false;
        }
      }
    }
  }

  private float GetTargetPos() {
    float targetPos;

    if (direction == Direction.HORIZONTAL) {
	    targetPos = transform.position.x;
	    if (isForceScroll) {
	      targetPos += forceTargetPos;
	    } else {
	      // C# % keeps the sign of the offset, so diff is the part past the last whole page in the
	      // offset's direction. With pageSize 100, offset -260 gives diff -60 and num 2, so the
	      // target is -300; offset -230 gives diff -30 and stays at -200. Exact halves round away
	      // from zero.
	      float diff = (target.position.x - transform.position.x) % pageSize;
	      int num = Mathf.Abs((int)((target.position.x - transform.position.x) / pageSize));

	      if (diff <= - pageSize / 2) {
	        targetPos += - pageSize * (num+1);
	      } else if (diff >= pageSize / 2) {
	        targetPos += pageSize * (num+1);
	      } else {
	        targetPos += pageSize * (int)((target.position.x - transform.position.x) / pageSize);
	      }
	    }
	  } else {
	    targetPos = transform.position.y;
	    if (isForceScroll) {
	      targetPos += forceTargetPos;
	    } else {
	      float diff = (target.position.y - transform.position.y) % pageSize;
	      int num = Mathf.Abs((int)((target.position.y - transform.position.y) / pageSize));

	      if (diff <= - pageSize / 2) {
	        targetPos += - pageSize * (num+1);
	      } else if (diff >= pageSize / 2) {
	        targetPos += pageSize * (num+1);
	      } else {
	        targetPos += pageSize * (int)((target.position.y - transform.position.y) / pageSize);
	      }
	    }
	  }
	  
	  return targetPos;
	}
}
