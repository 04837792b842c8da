/*
 * Shows the cage's row of item slots. Slots beyond the current cage's itemSlotSize get a disabled
 * marker, and filled slots get a supplement or stone icon as a FadeObject. SetInfo builds the
 * starting row with transparent icons, SetItem adds one icon and starts its fade, and RemoveItem
 * deletes one and shifts later icons left. IsPlayingAnimation lets callers wait until those
 * animations stop.
 */
using UnityEngine;

/// <summary>
/// ok アイテムスロット
/// </summary>
public class ItemSlot : MonoBehaviour
{
    public GameObject itemSlotDisablePrefab;

    public GameObject itemSlotSupplementPrefab;

    public GameObject itemSlotStonePrefab;

    public ButtonObject buttonObject;

    public Transform[] slots;

    private FadeObject[] icons;

    private void Awake()
    {
        // Fixed at six entries, and SetInfo indexes it by slot position, so slots may hold at most
        // six transforms.
        this.icons = new FadeObject[6];
    }

    /// <summary>
    /// アイテムスロットの表示内容を設定
    /// </summary>
    /// <param name="dataManager"></param>
    public void SetInfo( DataManager dataManager )
    {
        GameData gameData = dataManager.gameData;
        CageInfo cageInfo = dataManager.GetCageInfo( gameData.cageId );
        for ( int i = 0; i < this.slots.Length; ++i )
        {
            if ( i >= cageInfo.itemSlotSize )
            {
                Utils.InstantiatePrefab( this.itemSlotDisablePrefab, this.slots[i] );
            }
            else
            {
                GameData.ItemSlotState itemSlot = gameData.GetItemSlotState( i );
                // A negative id means an empty slot, which gets no icon.
                if ( itemSlot.id >= 0 )
                {
                    // Type 0 is a supplement and any other type is a stone.
                    if ( itemSlot.type == 0 )
                    {
                        this.icons[i] = Utils.InstantiatePrefabComponent<FadeObject>( this.itemSlotSupplementPrefab, this.slots[i] );
                    }
                    else
                    {
                        this.icons[i] = Utils.InstantiatePrefabComponent<FadeObject>( this.itemSlotStonePrefab, this.slots[i] );
                    }

                    //透明にしておく
                    icons[i].CloseImmediately();
                }
            }
        }
    }

    /// <summary>
    /// 対象のアイテムを削除して詰める
    /// </summary>
    /// <param name="index"></param>
    public void RemoveItem( int index )
    {
        Utils.Destroy( icons[index] );
        icons[index] = null;
        // Each later icon moves one slot left and is reparented with a zeroed local position. For
        // example, with [A, B, C], removing 0 gives [B, C, null].
        for ( int i = index + 1; i < this.icons.Length; ++i )
        {
            if ( icons[i] != null )
            {
                icons[i - 1] = icons[i];
                icons[i - 1].transform.parent = slots[i - 1];
                icons[i - 1].transform.localPosition = Vector3.zero;

                icons[i] = null;
            }
        }
    }

    /// <summary>
    /// アイテムを配置
    /// </summary>
    /// <param name="type"></param>
    /// <param name="index"></param>
    public void SetItem( int type, int index )
    {
        if ( type == GameData.ItemSlotState.TYPE_SUPPLEMENT )
        {
            this.icons[index] = Utils.InstantiatePrefabComponent<FadeObject>( this.itemSlotSupplementPrefab, this.slots[index] );
        }
        else
        {
            this.icons[index] = Utils.InstantiatePrefabComponent<FadeObject>( this.itemSlotStonePrefab, this.slots[index] );
        }

        // A half-second duration is set before Close, then the icon's own animation starts, which
        // IsPlayingAnimation watches.
        icons[index].duration = 0.5f;
        icons[index].Close();
        icons[index].animation.Play();
    }

    public bool IsPlayingAnimation()
    {
        for ( int i = 0; i < this.icons.Length; ++i )
        {
            if ( this.icons[i] != null && this.icons[i].animation.isPlaying )
            {
                return true;
            }
        }
        return false;
    }
}
