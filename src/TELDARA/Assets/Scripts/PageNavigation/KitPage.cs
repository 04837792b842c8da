/*
 * Builds one page of up to six kit buttons for a cage, floor or tree type and relays their taps.
 * SetInfo maps each slot to a kit id and creates a locked or unlocked button under itemParents.
 * Each button's id is the kit id, and its touches go to ButtonEventHandler, which passes the id to
 * handlers added with RegisterEventHandler. Awake must run before SetInfo because it allocates the
 * slot array.
 */
using UnityEngine;

public class KitPage : MonoBehaviour {
    public const int ITEM_NUM = 6;
    public const int KIT_TYPE_CAGE = 0;
    public const int KIT_TYPE_FLOOR = 1;
    public const int KIT_TYPE_TREE = 2;
    public delegate void EventHandler( int id );
    private event EventHandler eventHandler;
    public GameObject buttonPrefab;
    public GameObject lockedButtonPrefab;
    public Transform[] itemParents;
    private BasePageButton[] buttons;

    private void Awake() {
        buttons = new BasePageButton[ ITEM_NUM ];
    }

    public void SetInfo( DataManager dataManager, int type, int pageNo ) {
        GameData gameData = dataManager.gameData;

        for ( int index = 0; index < buttons.Length; index++ ) {
            // Ids continue across pages: page 2, slot 3 gives 3 + 2 * 6 = 15.
            int id = index + pageNo * buttons.Length;
            if ( type == KIT_TYPE_CAGE ) {
                if ( id < dataManager.GetCageInfoNum() ) {
                    // The in-use flag marks the kit currently selected in gameData.
                    CreateButton( index, type, id, gameData.GetCageKitState( id ), ( id == gameData.cageId ), dataManager.GetCageInfo( id ).price );
                }
                else {
                    // Slots past the last kit get state 0, which CreateButton turns into a locked
                    // button.
                    CreateButton( index, type, id, 0, false, 0 );
                }
            }
            else if ( type == KIT_TYPE_FLOOR ) {
                if ( id < dataManager.GetFloorInfoNum() ) {
                    CreateButton( index, type, id, gameData.GetFloorKitState( id ), ( id == gameData.floorId ), dataManager.GetFloorInfo( id ).price );
                }
                else {
                    CreateButton( index, type, id, 0, false, 0 );
                }
            }
            else {
                if ( id < dataManager.GetTreeInfoNum() ) {
                    CreateButton( index, type, id, gameData.GetTreeKitState( id ), ( id == gameData.treeId ), dataManager.GetTreeInfo( id ).price );
                }
                else {
                    CreateButton( index, type, id, 0, false, 0 );
                }
            }
        }
    }

    private void CreateButton( int index, int type, int id, int state, bool use, int price ) {
        // State 0 means locked; only other states get a KitPageButton with icon, marks and price.
        if ( state == 0 ) {
            buttons[ index ] = Utils.InstantiatePrefabComponent<BasePageButton>( lockedButtonPrefab, itemParents[ index ] );
        }
        else {
            buttons[ index ] = Utils.InstantiatePrefabComponent<KitPageButton>( buttonPrefab, itemParents[ index ] );
            ( ( KitPageButton )buttons[ index ] ).SetInfo( type, id, state, use, price );
        }
        // Storing the kit id rather than the slot index makes the handler and ContaintId work with
        // kit ids.
        buttons[ index ].buttonObject.id = id;
        buttons[ index ].buttonObject.RegisterEventHandler( new ButtonObject.EventHandler( ButtonEventHandler ) );
    }

    public void RegisterEventHandler( EventHandler eventHandler ) {
        this.eventHandler += eventHandler;
    }

    /// <summary>
    /// Only ENDED touches are forwarded, and the event is invoked directly, so a handler must be
    /// registered before a touch ends.
    /// </summary>
    private void ButtonEventHandler( ButtonObject button, ButtonObject.TouchEvent touchEvent ) {
        switch ( touchEvent ) {
            case ButtonObject.TouchEvent.ENDED:
                eventHandler( button.id );
                break;
        }
    }
    /// <summary>
    /// index is the slot, 0 to 5, not the kit id.
    /// </summary>
    public void SetColliderEnabled( int index, bool enabled ) {
        buttons[ index ].buttonObject.collider.enabled = enabled;
    }
    public void SetCollidersEnabled( bool enabled ) {
        foreach ( BasePageButton button in buttons ) {
            if ( button != null ) {
                button.buttonObject.collider.enabled = enabled;
            }
        }
    }
    public bool ContaintId( int id ) {
        foreach ( BasePageButton button in buttons ) {
            if ( ( button != null ) && ( button.buttonObject.id == id ) ) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// These casts need a KitPageButton in the slot, which CreateButton only guarantees for
    /// unlocked kits.
    /// </summary>
    public void SetNewMarkFlg( int index, bool enabled ) {
        ( ( KitPageButton )buttons[ index ] ).newMark.enabled = enabled;
    }
    public void SetCheckMarkFlg( int index, bool enabled ) {
        ( ( KitPageButton )buttons[ index ] ).checkMark.enabled = enabled;
    }
    public void SetUseMarkFlg( int index, bool enabled ) {
        ( ( KitPageButton )buttons[ index ] ).useMark.enabled = enabled;
    }
}
