/*
 * Pairs a ButtonObject with its newMark renderer for inspector wiring.
 */
using UnityEngine;

public class LaboratoryMenuButton : MonoBehaviour {
    public ButtonObject buttonObject;
    public Renderer newMark;
}
