/*
 * An item box button for an oyaji. It shows the floor background for type 0 and the tree
 * background for any other type, loads "OyajiIcons/OyajiIcon_" plus the id, and prints the stock.
 */
using UnityEngine;

public class ItemBoxPageOyajiButton : ItemBoxPageButton
{
    public Renderer floorBg;
    public Renderer treeBg;

    public void SetInfo( int type, int id, int stockNum )
    {
        if ( type == 0 )
        {
            floorBg.enabled = true;
        }
        else
        {
            treeBg.enabled = true;
        }

        Utils.InstantiatePrefab( "OyajiIcons/OyajiIcon_" + id, iconParent );
        this.stockNum.SetNumber( stockNum );
    }
}
