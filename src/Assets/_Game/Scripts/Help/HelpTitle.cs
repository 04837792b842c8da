/*
 * Shows a help title by writing one string to both the label and its shadow.
 */
using UnityEngine;

public class HelpTitle : MonoBehaviour {

    public TextObject label;

    public TextObject labelShadow;

    public void SetInfo( string title )
    {
        this.label.SetText( title );
        this.labelShadow.SetText( title );
    }

}
