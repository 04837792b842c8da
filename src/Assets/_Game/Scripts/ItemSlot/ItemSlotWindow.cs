/*
 * A pop-up window listing the items in busy item slots, one ItemSlotInfoObject row each, with its
 * background stretched to fit. SetInfo sizes and fills it. The appear and disappear calls set the
 * state that Update watches, which re-enables the button's collider after appearing and destroys
 * the window after disappearing.
 */
using UnityEngine;

/// <summary>
/// アイテムスロットのウインドウ
/// </summary>
public class ItemSlotWindow : MonoBehaviour
{
    /// <summary>
    /// 行間隔
    /// </summary>
    private const float LINE_SPACE = 28f;

    public GameObject itemSlotInfoObjectPrefab;

    public Transform topBg;

    public Transform centerBg;

    public ButtonObject buttonObject;

    public Transform infoParent;

    public Renderer noItem;

    private ItemSlotInfoObject[] itemSlotInfoObjects;

    private State state;

    private void Awake()
    {
        this.state = State.NONE;
    }

    public void SetInfo( DataManager dataManager )
    {
        GameData gameData = dataManager.gameData;

        //アイテムスロットの数に合わせて座標を調整する
        int itemNum = gameData.GetBusyItemSlotNum();
        // Each line is 28 high, with at least one line for the empty message. For example, 3 items
        // give 84 and 0 items give 28.
        float moveY = LINE_SPACE * Mathf.Max( 1, itemNum );
        // The top background moves up by moveY while the centre stretches by moveY vertically, so
        // the two stay joined.
        topBg.transform.Translate( 0f, moveY, 0f );
        centerBg.localScale = new Vector3( 1f, moveY, 1f );

        if ( itemNum > 0 )
        {
            this.itemSlotInfoObjects = new ItemSlotInfoObject[itemNum];
            for ( int i = 0; i < this.itemSlotInfoObjects.Length; ++i )
            {
                // Rows read slots 0 to itemNum - 1 in order.
                GameData.ItemSlotState itemSlot = gameData.GetItemSlotState( i );

                string name;
                if ( itemSlot.type == GameData.ItemSlotState.TYPE_SUPPLEMENT )
                {
                    name = dataManager.GetSupplementInfo( itemSlot.id ).name;
                }
                else
                {
                    name = dataManager.GetStoneInfo( itemSlot.id ).name;
                }

                this.itemSlotInfoObjects[i] = Utils.InstantiatePrefabComponent<ItemSlotInfoObject>( this.itemSlotInfoObjectPrefab, this.infoParent );
                this.itemSlotInfoObjects[i].SetInfo( itemSlot.type, itemSlot.id, name );
                // Rows step down from the top. With 3 items, rows 0, 1 and 2 sit at 84, 56 and 28.
                this.itemSlotInfoObjects[i].transform.Translate( 0f, moveY - LINE_SPACE * i, 0f );
            }
        }
        else
        {
            this.noItem.enabled = true;
        }
    }

    public void PlayAppearAnimation()
    {
        this.state = State.APPEAR;

        //アニメーションの再生速度変更
        foreach ( AnimationState anim in animation )
        {
            anim.speed = 1f;
        }
        animation.Play();
    }

    public void PlayDisappearAnimation()
    {
        this.state = State.DISAPPER;

        //アニメーションの再生速度変更
        foreach ( AnimationState anim in animation )
        {
            anim.speed = -1f;
            anim.normalizedTime = 1f;
        }

        animation.Play();
        // Disabling the collider here blocks touches while the window closes.
        this.buttonObject.collider.enabled = false;
    }

    private void Update()
    {
        switch ( this.state )
        {
        case State.APPEAR:
            // Input comes back only once the appear animation has stopped and the collider is
            // still off.
            if ( this.buttonObject.collider.enabled == false && this.animation.isPlaying == false )
            {
                //入力を可能に
                this.buttonObject.collider.enabled = true;
            }
            break;
        case State.DISAPPER:
            if ( this.animation.isPlaying == false )
            {
                Utils.Destroy( this.gameObject );
            }
            break;
        }
    }

    public Transform GetTimerGage( int index )
    {
        // index runs from 0 to itemNum - 1; with no items the array was never created.
        return this.itemSlotInfoObjects[index].timerGage;
    }

    private enum State
    {
        NONE,
        APPEAR,
        DISAPPER
    }
}
