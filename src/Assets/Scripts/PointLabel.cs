/*
 * Shows a point count that runs up or down to a new value over roughly one second instead of
 * jumping.
 */
using UnityEngine;

public class PointLabel : MonoBehaviour {
  public Number pointNum;

  private int _targetPoint;
  private int diffPoint;

  public int targetPoint { get { return _targetPoint; } }

  //長いポイント数を数え上げるシーンでは使わないでください
	public void SetInfo(int point) {
	  pointNum.SetNumber(point, 0, false, false);
	  _targetPoint = point;
	}

	public void ChangePoint(int point) {
	  _targetPoint = point;
	  // The step size comes from the whole change, measured from the number shown now, so each
	  // call restarts the count from the current display.
	  diffPoint = point - pointNum.currentNumber;
	  animation.Stop();
	  animation.Play();
	}

	void Update () {
	  if (pointNum.currentNumber != _targetPoint) {
	    int newPoint;
	    if (diffPoint > 0) {
		    // Moves by diffPoint * deltaTime per frame, at least 1, and never past the target: a
		    // diff of 300 at deltaTime 0.02 gives 6 per frame.
		    int add = Mathf.Max(1, (int)(diffPoint * Time.deltaTime));
		    newPoint = Mathf.Min(_targetPoint, pointNum.currentNumber + add);
		  } else {
		    int subst = Mathf.Min(-1, (int)(diffPoint * Time.deltaTime));
		    newPoint = Mathf.Max(_targetPoint, pointNum.currentNumber + subst);
		  }
		  pointNum.SetNumber(newPoint, 0, false, false);
		}
	}
}
