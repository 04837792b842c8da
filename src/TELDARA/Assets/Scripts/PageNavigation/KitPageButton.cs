/*
 * Fills an unlocked kit button: loads the icon prefab for the kit type and id under iconParent,
 * shows newMark for state 1, checkMark for state 3, useMark when in use, and the price.
 */
using UnityEngine;

public class KitPageButton : BasePageButton {
    public Transform iconParent;
    public Renderer newMark;
    public Renderer useMark;
    public Renderer checkMark;
    public Number price;

    public void SetInfo( int type, int id, int state, bool isUse, int price ) {
        if ( type == KitPage.KIT_TYPE_CAGE ) {
            // Cage id 4, for example, loads KitIcons/CageIcon_4.
            Utils.InstantiatePrefab( "KitIcons/CageIcon_" + id, iconParent );
        }
        else if ( type == KitPage.KIT_TYPE_FLOOR ) {
            Utils.InstantiatePrefab( "KitIcons/FloorIcon_" + id, iconParent );
        }
        else {
            Utils.InstantiatePrefab( "KitIcons/TreeIcon_" + id, iconParent );
        }
        newMark.enabled = ( state == 1 );
        checkMark.enabled = ( state == 3 );
        useMark.enabled = isUse;
        this.price.SetNumber( price );
    }
}
