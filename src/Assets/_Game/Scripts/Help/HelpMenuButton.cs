/*
 * Wraps a ButtonObject as a labelled help menu button. SetInfo registers the touch callback,
 * stores the id and writes one label into all four text objects. A touch that ends passes that id
 * on to the handlers given to RegisterEventHandler.
 */
using UnityEngine;

public class HelpMenuButton : MonoBehaviour
{
    public delegate void EventHandler( int id );

    private event EventHandler eventHandler;

    public TextObject labelUp;

    public TextObject labelShadowUp;

    public TextObject labelOver;

    public TextObject labelShadowOver;

    public ButtonObject buttonObject;

    public void SetInfo( int id, string label )
    {
        this.buttonObject.RegisterEventHandler( this.ButtonEventHandler );
        this.buttonObject.id = id;
        // The same text goes to the up and over labels and their shadows, so the label shows in
        // every button look.
        this.labelUp.SetText( label );
        this.labelShadowUp.SetText( label );
        this.labelOver.SetText( label );
        this.labelShadowOver.SetText( label );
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
}
