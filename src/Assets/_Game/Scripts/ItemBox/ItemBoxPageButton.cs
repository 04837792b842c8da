/*
 * An item box button for a supplement or stone. It loads the icon prefab by type and id, for
 * example type 1 with id 5 loads "ItemIcons/StoneIcon_5", then shows the in-use mark if asked and
 * prints the stock.
 */
using UnityEngine;

public class ItemBoxPageButton : BasePageButton
{
    public Transform iconParent;

    public Number stockNum;

    public Renderer useMark;

    public void SetInfo( int type, int id, int stockNum, bool isUse )
    {
        if ( type == ItemBoxPage.ITEM_TYPE_SUPPLEMENT )
        {
            Utils.InstantiatePrefab( "ItemIcons/SupplementIcon_" + id, this.iconParent );
        }
        else
        {
            Utils.InstantiatePrefab( "ItemIcons/StoneIcon_" + id, this.iconParent );
        }
        this.useMark.enabled = isUse;
        this.stockNum.SetNumber( stockNum );
    }
}
