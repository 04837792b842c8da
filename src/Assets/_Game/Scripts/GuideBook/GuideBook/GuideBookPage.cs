/*
 * Fills one guide book page with up to ITEM_NUM slots, each taken from the guide book's oyaji id
 * table by page number. A slot can be a tappable button with an id number and, once collected, a
 * medal, or a not-release placeholder, or a no-photo placeholder past the table's end. Awake must
 * run before SetInfo, since it allocates the array SetInfo writes into. Button touches reach
 * ButtonEventHandler, which passes the oyaji id to the handlers added through
 * RegisterEventHandler.
 */
using System;
using UnityEngine;

/// <summary>
/// ガイドブックのページ
/// </summary>
public class GuideBookPage : MonoBehaviour
{
    public delegate void EventHandler( int id );

    private event EventHandler eventHandler;
    
    /// <summary>
    /// Slots per page; it is also the length of buttons, so it sets the stride between pages.
    /// </summary>
    public const int ITEM_NUM = 6;

    /// <summary>
    /// Applied to a medal's x and y scale only; z stays 1.
    /// </summary>
    private const float MEDAL_SCALE = 0.75f;
    
    public GameObject buttonPrefab;

    public GameObject noPhotoPrefab;

    public GameObject notReleasePrefab;

    public GameObject guideBookIdNumPrefab;

    public GameObject medalGoldPrefab;

    public GameObject medalSilverPrefab;

    public GameObject medalBronzePrefab;

    /// <summary>
    /// The three parent arrays are indexed by slot position i, so each needs an entry for every
    /// slot SetInfo fills with that kind of object.
    /// </summary>
    public Transform[] itemParents;

    public Transform[] idParents;

    public Transform[] medalParents;

    private GuideBookButton[] buttons;

    private void Awake()
    {
        this.buttons = new GuideBookButton[ITEM_NUM];
    }

    public void SetInfo( DataManager dataManager, int guideBookMenuId, int pageNo )
    {
        GameData gameData = dataManager.gameData;
        GuideBookInfo guideBookInfo = dataManager.GetGuideBookInfo( guideBookMenuId );

        for ( int i = 0; i < this.buttons.Length; ++i )
        {
            // Position in the whole table, for example page 2, slot 3 gives 3 + 2 * 6 = 15.
            int index = i + pageNo * this.buttons.Length;

            int[] oyajiIdTable = guideBookInfo.GetOyajiIdTable();

            if ( index < oyajiIdTable.Length )
            {
                int oyajiId = oyajiIdTable[index];
                OyajiInfo oyajiInfo = dataManager.GetOyajiInfo( oyajiId );

                // Oyaji whose releasePackage is below the new package info count get a real
                // button. Later ones get the not-release placeholder and leave buttons[i] null.
                if ( oyajiInfo.releasePackage < dataManager.GetNewPackageInfoNum() )
                {
                    int count = gameData.GetCollectOyajiCount( oyajiId );
                    // A collect count of zero marks the button locked and also skips the medal
                    // below.
                    bool isLocked = count == 0;
                    this.buttons[i] = Utils.InstantiatePrefabComponent<GuideBookButton>( this.buttonPrefab, this.itemParents[i] );
                    this.buttons[i].SetInfo( oyajiInfo, isLocked );
                    this.buttons[i].buttonObject.id = oyajiId;
                    this.buttons[i].buttonObject.RegisterEventHandler( this.ButtonEventHandler );

                    Number number = Utils.InstantiatePrefabComponent<Number>( this.guideBookIdNumPrefab, this.idParents[i] );
                    // For example, guide book info id 2 at index 15 shows 2 * 100 + 15 + 1 = 216.
                    number.SetNumber( 100 * dataManager.GetGuideBookInfoId( oyajiId ) + index + 1, 3 ); // 記号と３桁の数字で表記

                    if ( !isLocked )
                    {
                        GameObject medal;
                        // Medal tiers: 100 or more gives gold, 50 to 99 gives silver, 1 to 49
                        // gives bronze.
                        if ( count >= 100 )
                        {
                            medal = Utils.InstantiatePrefab( this.medalGoldPrefab, this.medalParents[i] );
                        }
                        else if ( count >= 50 )
                        {
                            medal = Utils.InstantiatePrefab( this.medalSilverPrefab, this.medalParents[i] );
                        }
                        else
                        {
                            medal = Utils.InstantiatePrefab( this.medalBronzePrefab, this.medalParents[i] );
                        }
                        medal.transform.localScale = new Vector3( MEDAL_SCALE, MEDAL_SCALE, 1f );
                    }

                }
                else
                {
                    Utils.InstantiatePrefab( this.notReleasePrefab, this.itemParents[i] );
                }
            }
            else
            {
                Utils.InstantiatePrefab( this.noPhotoPrefab, this.itemParents[i] );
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
        // Only ENDED is forwarded; other touch events are ignored.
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
        foreach ( GuideBookButton b in buttons )
        {
            // Placeholder slots have no button, so their entries stay null and are skipped.
            if ( b != null )
            {
                b.buttonObject.collider.enabled = enabled;
            }
        }
    }
}
