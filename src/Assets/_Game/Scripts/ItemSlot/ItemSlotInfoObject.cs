/*
 * One row of the item slot window. It loads the supplement icon for type 0 or the stone icon
 * otherwise, scales it to ICON_SCALE in x and y, and sets the name; timerGage is read by the
 * window.
 */
using UnityEngine;

public class ItemSlotInfoObject : MonoBehaviour
{
    private float ICON_SCALE = 0.28f;

    public Transform iconParent;

    public TextObject name_;

    public Transform timerGage;

    public void SetInfo( int type, int id, string name )
    {
        GameObject prefab;
        if ( type == 0 )
        {
            prefab = Utils.InstantiatePrefab( "ItemIcons/SupplementIcon_" + id, this.iconParent );
        }
        else
        {
            prefab = Utils.InstantiatePrefab( "ItemIcons/StoneIcon_" + id, this.iconParent );
        }

        prefab.transform.localScale = new Vector3( ICON_SCALE, ICON_SCALE, 1f );
        this.name_.SetText( name );
    }
}
