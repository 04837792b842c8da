/*
 * Holds the item box's tab menu, page scroller, flick gesture, arrow buttons, page info and empty
 * marker, and drives its appear and disappear animation. Appear plays the clips forward and
 * disappear plays the same clips backward.
 */
using UnityEngine;

/// <summary>
/// アイテム箱
/// </summary>
public class ItemBox : MonoBehaviour
{
    public TabMenu tabMenu;

    public PageScrollObject scroller;

    public GestureObject flickGesture;

    public ButtonObject leftArrowButton;

    public ButtonObject rightArrowButton;

    public PageInfo pageInfo;

    public Renderer noItem;

    public void PlayAppearAnimation()
    {
        foreach ( AnimationState anim in animation )
        {
            // The speed is reset to 1 because a disappear leaves it negative.
            anim.speed = 1f;
        }
        animation.Play();
    }

    public void PlayDisappearAnimation()
    {
        foreach ( AnimationState anim in animation )
        {
            // A negative speed starting at normalized time 1 plays the clip from its end back to
            // its start.
            anim.speed = -1f;
            anim.normalizedTime = 1f;
        }
        animation.Play();
    }

    /// <summary>
    /// Colliderのオン・オフを設定する
    /// </summary>
    /// <param name="enabeld"></param>
    public void SetCollidersEnabeld( bool enabeld )
    {
        // Input is switched on these five objects only; pageInfo and noItem are left alone.
        Utils.SetCollidersEnabled( this.tabMenu.transform, enabeld );
        Utils.SetCollidersEnabled( this.scroller.transform, enabeld );
        Utils.SetCollidersEnabled( this.flickGesture.transform, enabeld );
        Utils.SetCollidersEnabled( this.leftArrowButton.transform, enabeld );
        Utils.SetCollidersEnabled( this.rightArrowButton.transform, enabeld );
    }
}
