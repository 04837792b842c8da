/*
 * Writes the same label into all four TextObject fields, so each of them shows the identical
 * string.
 */
using UnityEngine;

public class TitleMenuButton : MonoBehaviour {

    public TextObject labelUp;
    public TextObject labelShadowUp;
    public TextObject labelOver;
    public TextObject labelShadowOver;
    public ButtonObject buttonObject;

    public void SetInfo(string label) {
        labelUp.SetText(label);
        labelShadowUp.SetText(label);
        labelOver.SetText(label);
        labelShadowOver.SetText(label);
    }
}
