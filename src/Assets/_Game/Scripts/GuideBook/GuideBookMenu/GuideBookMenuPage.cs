/*
 * Builds one page of the guide book menu, placing up to ITEM_NUM buttons, one per guide book id,
 * under the itemParents slots. The saved menu state for each id picks the look: 0 gives a plain
 * locked button, and any other value gives a menu button with a name or package art and the
 * completion percentage. Each created ButtonObject carries its id and reports ended touches to the
 * handlers added with RegisterEventHandler.
 */
using System;
using UnityEngine;

/// <summary>
/// ガイドブックのメニューのページ
/// </summary>
public class GuideBookMenuPage : MonoBehaviour
{
    public delegate void EventHandler( int id );

    private event EventHandler eventHandler;

    public const int ITEM_NUM = 4;

    public GameObject buttonPrefab;

    public GameObject[] packageButtonPrefab;

    public GameObject lockedButtonPrefab;

    public Transform[] itemParents;

    /// <summary>
    /// Holds only unlocked buttons, which own the new mark; locked slots stay null here.
    /// </summary>
    private GuideBookMenuButton[] buttons;

    /// <summary>
    /// Holds every created button, locked or not, for the collider and id lookups.
    /// </summary>
    private ButtonObject[] buttonObjects;

    private void Awake()
    {
        this.buttons = new GuideBookMenuButton[ITEM_NUM];
        this.buttonObjects = new ButtonObject[ITEM_NUM];
    }

    /// <summary>
    /// 各ボタンの設定
    /// </summary>
    /// <param name="dataManager"></param>
    /// <param name="pageNo"></param>
    public void SetInfo( DataManager dataManager, int pageNo)
    {
        GameData gameData = dataManager.gameData;

        for ( int i = 0; i < this.buttonObjects.Length; ++i )
        {
            // Ids start at 1, so page 0 covers ids 1 to 4 and page 1 covers ids 5 to 8; id 0 never
            // gets a button.
            int id = i + pageNo * this.buttonObjects.Length + 1;
            // Ids at or past the info count leave the slot empty in both arrays.
            if ( id < dataManager.GetGuideBookInfoNum() )
            {
                int state = gameData.GetGuideBookMenuState( id );
               
                if ( state == 0 )
                {
                    this.buttonObjects[i] = Utils.InstantiatePrefabComponent<ButtonObject>( this.lockedButtonPrefab, this.itemParents[i] );
                }
                else
                {
                    GuideBookInfo guideBookInfo = dataManager.GetGuideBookInfo( id );
                    // A non-negative buttonIndex selects a package prefab and passes a null name.
                    // A negative one uses the generic prefab with the info's name.
                    if ( guideBookInfo.buttonIndex >= 0 )
                    {
                        this.buttons[i] = Utils.InstantiatePrefabComponent<GuideBookMenuButton>( this.packageButtonPrefab[guideBookInfo.buttonIndex], this.itemParents[i] );
                        // The last argument is true only when state is exactly 1; other nonzero
                        // states pass false.
                        this.buttons[i].SetInfo( null, dataManager.GetGuideBookCompletePercentage( id ), state == 1 );
                    }
                    else
                    {
                        this.buttons[i] = Utils.InstantiatePrefabComponent<GuideBookMenuButton>( this.buttonPrefab, this.itemParents[i] );
                        this.buttons[i].SetInfo( guideBookInfo.name, dataManager.GetGuideBookCompletePercentage( id ), state == 1 );
                    }

                    // Copying the inner ButtonObject lets locked and unlocked slots be handled
                    // alike below.
                    this.buttonObjects[i] = this.buttons[i].buttonObject;
                }
                this.buttonObjects[i].id = id;
                this.buttonObjects[i].RegisterEventHandler( this.ButtonEventHandler );
            }
        }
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

    /// <summary>
    /// Colliderのオン・オフを設定する
    /// </summary>
    /// <param name="enabled"></param>
    public void SetCollidersEnabled( bool enabled )
    {
        foreach ( ButtonObject o in buttonObjects )
        {
            if ( o != null )
            {
                o.collider.enabled = enabled;
            }
        }
    }

    /// <summary>
    /// ボタンのidからねうまークのインデックスを取得
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetNewMarkIndex( int id )
    {
        // Returns the slot position that SetNewMarkFlg expects, or -1 when the id is not on this
        // page.
        for ( int i = 0; i < buttonObjects.Length; ++i )
        {
            if ( buttonObjects[i] != null && buttonObjects[i].id == id )
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// ねうまークの表示非表示をセット
    /// </summary>
    /// <param name="index"></param>
    /// <param name="enabled"></param>
    public void SetNewMarkFlg( int index, bool enabled )
    {
        // index must be a slot holding an unlocked button; locked or empty slots are null in
        // buttons.
        this.buttons[index].newMark.enabled = enabled;
    }
}
