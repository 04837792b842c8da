/*
 * Fills a shop button by spawning the point icon under iconParent and writing the point amount and
 * the price into their number displays.
 */
using UnityEngine;

public class PointPageButton : BasePageButton {
  public Transform iconParent;
  public Number point;
  public Number price;
  public Transform unit;

  public void SetInfo(int point, int price) {
    Utils.InstantiatePrefab("PointShopScene/PointIcon", iconParent);
    this.point.SetNumber(point, 0, false, false);
    this.price.SetNumber(price, 0, false, false);
  }
}
