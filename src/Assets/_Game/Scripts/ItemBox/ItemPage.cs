/*
 * Fills one page of the supplement or stone list, giving every one of the ITEM_NUM slots a button.
 * Slot i on page p shows item id i + p * ITEM_NUM. Ids beyond the known items, and items whose
 * saved state is 0, get the locked button; the rest get an ItemPageButton with icon, new mark,
 * stock and price. SetNewMarkFlg and SetStockNum address buttons by slot position, while
 * ContaintId searches by id.
 */
using System;
using UnityEngine;

/// <summary>
/// アイテム箱のページ
/// </summary>
public class ItemPage : MonoBehaviour
{
    public delegate void EventHandler( int id );

    private event EventHandler eventHandler;

    /// <summary>
    /// ページのアイテム数
    /// </summary>
    public const int ITEM_NUM = 6;

    public const int ITEM_TYPE_SUPPLEMENT = 0;

    public const int ITEM_TYPE_STONE = 1;

    public GameObject buttonPrefab;

    public GameObject lockedButtonPrefab;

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
    /// <param name="pageNo"></param>
    public void SetInfo( DataManager dataManager, int type, int pageNo )
    {
        GameData gameData = dataManager.gameData;

        for ( int i = 0; i < this.buttons.Length; ++i )
        {
            // For example, page 1, slot 2 gives id 2 + 1 * 6 = 8.
            int id = i + pageNo * this.buttons.Length;

            if ( type == ITEM_TYPE_SUPPLEMENT )
            {
                if ( id < dataManager.GetSupplementInfoNum() )
                {
                    this.CreateButton( i, type, id, gameData.GetSupplementState( id ), gameData.GetSupplementStockNum( id ), dataManager.GetSupplementInfo( id ).price );
                }
                else
                {
                    // Ids past the info count become locked buttons with zero values, so even the
                    // last page has six buttons.
                    this.CreateButton( i, type, id, 0, 0, 0 );
                }
            }
            else
            {
                // Any type other than supplement is treated as stone.
                if ( id < dataManager.GetStoneInfoNum() )
                {
                    this.CreateButton( i, type, id, gameData.GetStoneState( id ), gameData.GetStoneStockNum( id ), dataManager.GetStoneInfo( id ).price );
                }
                else
                {
                    this.CreateButton( i, type, id, 0, 0, 0 );
                }
            }
        }
    }

    private void CreateButton( int index, int type, int id, int state, int stockNum, int price )
    {
        // State 0 gives the locked button; any nonzero state gives the full button.
        if ( state == 0 )
        {
            this.buttons[index] = Utils.InstantiatePrefabComponent<BasePageButton>( this.lockedButtonPrefab, this.itemParents[index] );
        }
        else
        {
            this.buttons[index] = Utils.InstantiatePrefabComponent<ItemPageButton>( this.buttonPrefab, this.itemParents[index] );
            ( (ItemPageButton)this.buttons[index] ).SetInfo( type, id, state, stockNum, price );
        }
        // Locked buttons also get the id and callback, so touching one still reports its id, even
        // one past the info count.
        this.buttons[index].buttonObject.id = id;
        this.buttons[index].buttonObject.RegisterEventHandler( this.ButtonEventHandler );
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
        foreach ( BasePageButton b in buttons )
        {
            if ( b != null && b.buttonObject.id == id )
            {
                return true;
            }
        }
        return false;
    }

    public void SetNewMarkFlg( int index, bool enabled )
    {
        ( (ItemPageButton)this.buttons[index] ).newMark.enabled = enabled;
    }

    public void SetStockNum( int index, int num )
    {
        ( (ItemPageButton)this.buttons[index] ).stockNum.SetNumber( num );
    }
}
