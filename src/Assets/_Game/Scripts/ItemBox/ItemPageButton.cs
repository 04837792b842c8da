/*
 * A shop-style item button. It loads the supplement icon, or the stone icon for any other type,
 * shows the new mark only when state is 1, and prints stock and price.
 */
using UnityEngine;

/// <summary>
/// アイテムページのボタン
/// </summary>
public class ItemPageButton : BasePageButton
{
    public Transform iconParent;

    public Renderer newMark;

    public Number stockNum;

    public Number price;

    public void SetInfo( int type, int id, int state, int stockNum, int price )
    {
        if ( type == ItemPage.ITEM_TYPE_SUPPLEMENT )
        {
            Utils.InstantiatePrefab( "ItemIcons/SupplementIcon_" + id, this.iconParent );
        }
        else
        {
            Utils.InstantiatePrefab( "ItemIcons/StoneIcon_" + id, this.iconParent );
        }
        newMark.enabled = state == 1;
        this.stockNum.SetNumber( stockNum );
        this.price.SetNumber( price );
    }
}
