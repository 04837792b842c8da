/*
 * Fills an unlocked item slot: it shows the floor background for position type 0 and the tree
 * background otherwise, instantiates the icon prefab named by id (id 7 loads
 * "OyajiIcons/OyajiIcon_7") under iconParent, and writes the stock and price numbers.
 */
using UnityEngine;

public class OyajiPageButton : BasePageButton {

    public Transform iconParent;
    public Renderer floorBg;
    public Renderer treeBg;
    public Number stockNum;
    public Number price;

	public void SetInfo(int id, int type, int stockNum, int price) {
        if (type == 0) {
            floorBg.enabled = true;
        } else {
            treeBg.enabled = true;
        }

        Utils.InstantiatePrefab("OyajiIcons/OyajiIcon_" + id, iconParent);
        this.stockNum.SetNumber(stockNum, 0);
        this.price.SetNumber(price, 0);
    }

    /// <summary>
    /// Recursively sets the layer of every object in the hierarchy that has a renderer.
    /// </summary>
    private void SetRendererLayer(Transform transform, int layer) {
        foreach (Transform childTransform in transform) {
            SetRendererLayer(childTransform, layer);
        }

        if (transform.renderer != null) {
            transform.renderer.gameObject.layer = layer;
        }
    }

}
