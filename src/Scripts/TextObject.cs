/*
 * Builds one line of text from TextMesh child objects under textParent, with inline color
 * commands. SetText destroys the old children and measures a temporary "A" to get a character
 * width and half the glyph height, then calls Add. Add splits the string on "[CMD]", alternating
 * between plain segments and commands. Each plain segment is placed right after the previous one
 * while the total width accumulates. Afterwards textParent is shifted according to the anchor
 * flags. CreateText and CreateTexts instantiate the prefab and apply size, anchor, color and layer
 * before the text is set.
 */
using System.Collections.Generic;
using UnityEngine;

//定数と位置関係だけは直感的なものではないため注意！
public class TextObject : MonoBehaviour {

    /// <summary>
    /// Bit flags that can be combined; CENTER has no bits, so it centres on both axes.
    /// </summary>
    public enum Anchor {
        CENTER = 0,
        TOP = 0x01,
        BOTTOM = 0x02,
        LEFT = 0x04,
        RIGHT = 0x08,
        TOP_LEFT = TOP | LEFT,
        TOP_RIGHT = TOP | RIGHT,
        BOTTOM_LEFT = BOTTOM | LEFT,
        BOTTOM_RIGHT = BOTTOM | RIGHT,
    };

    private const int ANCHOR_TOP = 0x01;
    private const int ANCHOR_BOTTOM = 0x02;
    private const int ANCHOR_LEFT = 0x04;
    private const int ANCHOR_RIGHT = 0x08;
    private const int ANCHOR_HCENTER = 0;
    private const int ANCHOR_VCENTER = 0;
    /// <summary>
    /// Segments alternate between text and command. For example, "a[CMD]color:1[CMD]b" draws "a" in
    /// the current color, then switches to colors[1] and draws "b".
    /// </summary>
    private const string COMMAND_SPLITTER = "[CMD]";
    private const char ARG_SPLITTER = ':';
    private const string COMMAND_COLOR = "color";

    public Transform textParent;
    public string defaultText;
    public Font font;
    public Material[] colors;
    public int defaultColor;
    public float characterSize;
    public Anchor anchor;

    private Material currentColor;
    private int counter;
    private float charWidth;
    private float _width;
    private float _height;

    public float width {
        get { return _width; }
    }

    public float height {
        get { return _height; }
    }

    private void Awake() {
        // defaultColor must be a valid index into colors.
        currentColor = colors[defaultColor];
    }

    private void Start() {
        // Text is only drawn at start when defaultText is non-empty.
        if (!defaultText.Equals(string.Empty)) {
            SetText(defaultText);
        }
    }

    public void SetDefaultTextColor(int index) {
        currentColor = colors[index];
    }

    public void SetText(string text) {
        foreach (Transform child in textParent) {
            Destroy(child.gameObject);
        }
        textParent.localPosition = Vector3.zero;
        counter = 0;

        // width/heightを文字サイズから計算する
        GameObject obj = new GameObject("Temp");
        obj.AddComponent<TextMesh>();
        obj.AddComponent<MeshRenderer>();
        TextMesh tempTextMesh = obj.GetComponent<TextMesh>();
        tempTextMesh.text = "A";
        tempTextMesh.font = font;
        tempTextMesh.characterSize = characterSize;
        // The width of "A" is used in Add to advance past trailing spaces.
        charWidth = obj.renderer.bounds.size.x;
        _width = 0f;
        _height = obj.renderer.bounds.size.y;
        // The half height is what height reports, and what the vertical anchor offsets use.
        _height /= 2f;
        Destroy(obj);

        Add(text);
    }

    public void Add(string text) {
        // Flips after every segment, even an empty one, so text and command positions never drift
        // out of step.
        bool parameter = false;
        while (true) {
            int index = text.IndexOf(COMMAND_SPLITTER);
            string str;
            if (index >= 0) {
                str = text.Substring(0, index);
            } else {
                str = text;
            }
            if (!str.Equals(string.Empty)) {
                if (parameter) {
                    string[] result = str.Split(ARG_SPLITTER);
                    if (result[0].Equals(COMMAND_COLOR)) {
                        // The argument after ':' must parse as an integer index into colors; other
                        // command names are ignored. The chosen color stays in effect for later
                        // segments and later Add calls.
                        int dim = int.Parse(result[1]);
                        currentColor = colors[dim];
                    }
                } else {
                    int count = 0;
                    // Trailing spaces are stripped before rendering, then added to the advance as
                    // count * charWidth. For example, "ab  " draws "ab" and advances by its bounds
                    // plus 2 * charWidth.
                    while (str.EndsWith(" ")) {
                        str = str.Remove(str.Length - 1);
                        count++;
                    }

                    GameObject obj = new GameObject("STR" + counter++);
                    obj.layer = gameObject.layer;
                    obj.AddComponent<TextMesh>();
                    obj.AddComponent<MeshRenderer>();
                    obj.transform.position = textParent.position;
                    obj.transform.parent = textParent;
                    TextMesh textMesh = obj.GetComponent<TextMesh>();
                    textMesh.text = str;
                    textMesh.font = font;
                    textMesh.characterSize = characterSize;
                    MeshRenderer meshRenderer = obj.GetComponent<MeshRenderer>();
                    meshRenderer.material = currentColor;
                    meshRenderer.castShadows = false;
                    meshRenderer.receiveShadows = false;
                    // The segment is offset by the width laid out so far, which places it right
                    // after the previous segment.
                    obj.transform.Translate(new Vector3(_width, 0f, 0f));
                    float width = obj.renderer.bounds.size.x;
                    _width += width + count * charWidth;
                }
            }
            parameter = !parameter;
            if (index >= 0) {
                text = text.Remove(0, index + COMMAND_SPLITTER.Length);
            } else {
                break;
            }
        }

        float calcX;
        // LEFT keeps the origin at the start, RIGHT shifts back by the full width, and anything
        // else centres, e.g. width 60 gives -30.
        if ((anchor & Anchor.LEFT) != 0) {
            calcX = 0f;
        } else if ((anchor & Anchor.RIGHT) != 0) {
            calcX = -_width;
        } else {
            calcX = -_width / 2f;
        }
        float calcY;
        if ((anchor & Anchor.TOP) != 0) {
            calcY = 0f;
        } else if ((anchor & Anchor.BOTTOM) != 0) {
            calcY = _height;
        } else {
            calcY = _height / 2f;
        }
        // Resetting first keeps repeated Add calls from stacking offsets.
        textParent.localPosition = Vector3.zero;
        textParent.Translate(new Vector3(calcX, calcY, 0f));
    }

    public static TextObject CreateText(string str, GameObject textPrefab, float characterSize, Anchor anchor, int defaultTextColor = 0, int layer = 0) {
        TextObject result = ((GameObject)Instantiate(textPrefab)).GetComponent<TextObject>();
        // Only the root gets this layer; Add copies gameObject.layer onto each child it creates.
        result.gameObject.layer = layer;
        result.characterSize = characterSize;
        result.anchor = anchor;
        result.SetDefaultTextColor(defaultTextColor);
        result.SetText(str);
        return result;
    }

    /// <summary>
    /// Returns one TextObject per input string, in the same order.
    /// </summary>
    public static List<TextObject> CreateTexts(string[] strs, GameObject textPrefab, float characterSize, Anchor anchor, int defaultTextColor = 0, int layer = 0) {
        List<TextObject> result = new List<TextObject>();
        foreach (string str in strs) {
            TextObject tempText = CreateText(str, textPrefab, characterSize, anchor, defaultTextColor, layer);
            result.Add(tempText);
        }
        return result;
    }
}
