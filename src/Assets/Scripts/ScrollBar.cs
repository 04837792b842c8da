/*
 * Stretches a three-part bar to a given height by scaling the middle piece's y to that height and
 * placing the bottom piece that far below in local space, keeping the value for the height
 * property.
 */
using UnityEngine;

public class ScrollBar : MonoBehaviour {
  public Transform top;
  public Transform center;
  public Transform bottom;

  private float _height;

  public float height { get { return _height; } }

  public void SetHeight(float height) {
    center.transform.localScale = new Vector3(1, height, 1);
    bottom.transform.localPosition = new Vector3(bottom.transform.localPosition.x, -height, bottom.transform.localPosition.z);

    _height = height;
  }
}
