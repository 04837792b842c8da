/*
 * Fills one item box page with the player's held items of one type: known supplements, known
 * stones, or oyaji with stock above zero. SetInfo first collects every matching id, then creates
 * up to ITEM_NUM buttons for the requested page. It returns the total count so the caller can size
 * the paging. Buttons report ended touches with their item id to handlers from
 * RegisterEventHandler, and ContaintId and SetStockNum later find buttons by that id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ok アイテム箱のページ
/// </summary>
public class ItemBoxPage : MonoBehaviour
{
    public delegate void EventHandler( int id );
    
    private event EventHandler eventHandler;

    /// <summary>
    /// ページのアイテム数
    /// </summary>
    public const int ITEM_NUM = 6;

    /// <summary>
    /// These type values are also compared against item slot types in IsUsingItem. SetInfo treats
    /// any type other than 0 or 1 as oyaji.
    /// </summary>
    public const int ITEM_TYPE_SUPPLEMENT = 0;

    public const int ITEM_TYPE_STONE = 1;

    public const int ITEM_TYPE_OYAJI = 2;

    public GameObject itemButtonPrefab;

    public GameObject oyajiButtonPrefab;

    public Transform[] itemParents;

    private BasePageButton[] buttons;

    private void Awake()
    {
        this.buttons = new BasePageButton[ITEM_NUM];
    }

    /// <summary>
    /// ページの各アイテム所持情報をセットいする
    /// </summary>
    /// <param name="dataManager"></param>
    /// <param name="type"></param>
    /// <param name="pageNo"></param>
    /// <returns></returns>
    public int SetInfo( DataManager dataManager, int type, int pageNo )
    {
        GameData gameData = dataManager.gameData;
        List<int> ids = new List<int>();

        if ( type == ITEM_TYPE_SUPPLEMENT )
        {
            // Ids 0 to 23 are scanned in ascending order, so the list follows id order.
            for ( int i = 0; i < 24; ++i )
            {
                if ( gameData.IsKnownSupplement( i ) )
                {
                    ids.Add( i );
                }
            }
        }
        else if ( type == ITEM_TYPE_STONE )
        {
            for ( int i = 0; i < 24; ++i )
            {
                if ( gameData.IsKnownStone( i ) )
                {
                    ids.Add( i );
                }
            }
        }
        else
        {
            // The merged table's order is kept, and only oyaji with a stock above zero are listed.
            int[] oyajiIdTable = dataManager.MargeGuideBookOyajiIdTable();
            for ( int i = 0; i < oyajiIdTable.Length; ++i )
            {
                if ( gameData.GetOyajiStockNum( oyajiIdTable[i] ) > 0 )
                {
                    ids.Add( oyajiIdTable[i] );
                }
            }
        }

        int num = 0;
        for ( int i = 0; i < ids.Count; ++i )
        {
            // Stops once the page offset runs past the list. For 8 ids on page 1, i = 0 and i = 1
            // read ids 6 and 7, and i = 2 reaches 8 and stops.
            if ( ids.Count <= i + pageNo * ITEM_NUM )
            {
                break;
            }

            int id = ids[i + pageNo * ITEM_NUM];

            if ( ids.Contains( id ) )
            {
                if ( type == ITEM_TYPE_SUPPLEMENT )
                {
                    this.buttons[i] = Utils.InstantiatePrefabComponent<BasePageButton>( this.itemButtonPrefab, this.itemParents[i] );
                    ( (ItemBoxPageButton)this.buttons[i] ).SetInfo( type, id, gameData.GetSupplementStockNum( id ), this.IsUsingItem( gameData, type, id ) );
                }
                else if ( type == ITEM_TYPE_STONE )
                {
                    this.buttons[i] = Utils.InstantiatePrefabComponent<BasePageButton>( this.itemButtonPrefab, this.itemParents[i] );
                    ( (ItemBoxPageButton)this.buttons[i] ).SetInfo( type, id, gameData.GetStoneStockNum( id ), this.IsUsingItem( gameData, type, id ) );
                }
                else
                {
                    // Oyaji buttons get the oyaji's positionType as their type argument, which
                    // picks the background.
                    this.buttons[i] = Utils.InstantiatePrefabComponent<BasePageButton>( this.oyajiButtonPrefab, this.itemParents[i] );
                    ( (ItemBoxPageOyajiButton)this.buttons[i] ).SetInfo( dataManager.GetOyajiInfo( id ).positionType, id, gameData.GetOyajiStockNum( id ) );
                }
                this.buttons[i].buttonObject.id = id;
                this.buttons[i].buttonObject.RegisterEventHandler( this.ButtonEventHandler );
            }
            // num counts created buttons and caps the page at ITEM_NUM.
            if ( ++num >= ITEM_NUM )
            {
                break;
            }
        }

        // The count covers all pages, not just the buttons made on this one.
        return ids.Count;
    }

    /// <summary>
    /// いまボックスで使用中かどうか
    /// </summary>
    /// <param name="gameData"></param>
    /// <param name="type"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    private bool IsUsingItem( GameData gameData, int type, int id )
    {
        // Checks six item slots. Any type other than supplement is matched against stone slots.
        for ( int i = 0; i < 6; ++i )
        {
            GameData.ItemSlotState itemSlot = gameData.GetItemSlotState( i );
            if ( type == ITEM_TYPE_SUPPLEMENT )
            {
                if ( itemSlot.type == ITEM_TYPE_SUPPLEMENT && itemSlot.id == id )
                {
                    return true;
                }
            }
            else
            {
                if ( itemSlot.type == ITEM_TYPE_STONE && itemSlot.id == id )
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// イベントハンドラの登録
    /// </summary>
    /// <param name="eventHandler"></param>
    public void RegisterEventHandler( EventHandler eventHandler )
    {
        this.eventHandler += eventHandler;
    }

    private void ButtonEventHandler( ButtonObject button, ButtonObject.TouchEvent touchEvent )
    {
        switch ( touchEvent )
        {
        case ButtonObject.TouchEvent.ENDED:
            // タッチ終了
            this.eventHandler( button.id );
            break;
        }
    }

    public void SetCollidersEnabled( bool enabled )
    {
        foreach ( BasePageButton b in buttons )
        {
            if ( b != null )
            {
                b.buttonObject.collider.enabled = enabled;
            }
        }
    }

    public bool ContaintId( int id )
    {
        // Only buttons created by SetInfo are searched.
        foreach ( BasePageButton b in buttons )
        {
            if ( b != null && b.buttonObject.id == id )
            {
                return true;
            }
        }
        return false;
    }

    public void SetStockNum( int id, int num )
    {
        // Every button with the id is updated. The cast also works on oyaji buttons, since
        // ItemBoxPageOyajiButton derives from ItemBoxPageButton.
        foreach ( BasePageButton b in buttons )
        {
            if ( b != null && b.buttonObject.id == id )
            {
                ( (ItemBoxPageButton)b ).stockNum.SetNumber( num );
            }
        }
    }
}
