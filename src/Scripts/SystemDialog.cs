/*
 * A popup dialog with lines of text and up to two buttons, hidden until opened. Open shows the
 * renderers and plays the animation forward; Close plays it backward. Update waits for the
 * animation to finish, then moves OPEN to OPENED and enables the button colliders, or CLOSE to
 * CLOSED, where it hands the buttons to Utils.Destroy and hides the renderers. IWaitable reports
 * waiting only during those two animated phases. SetContents and SetButton are meant to run before
 * Open, which resets the buttons it finds.
 */
using System.Collections.Generic;
using UnityEngine;

public class SystemDialog : MonoBehaviour, IWaitable {

    public GameObject fontPrefab;
    public Transform contentsParent;
    public Transform button1Parent;
    public Transform button2Parent;

    private enum State {
        OPENED,
        CLOSED,
        OPEN,
        CLOSE,
    }
    /// <summary>
    /// OPENED and CLOSED are resting states; OPEN and CLOSE last only while the animation plays.
    /// </summary>
    private State state;
    private ButtonObject button1;
    private ButtonObject button2;

    bool IWaitable.IsWaiting() {
        return state == State.OPEN || state == State.CLOSE;
    }

    private void Awake() {
        state = State.CLOSED;
        // The dialog starts hidden in the CLOSED state.
        Utils.SetRenderersEnabled(transform, false);
    }

    private void Update() {
        switch (state) {
            case State.OPEN:
                if (!animation.isPlaying) {
                    state = State.OPENED;
                    if (button1 != null) {
                        button1.collider.enabled = true;
                    }
                    if (button2 != null) {
                        button2.collider.enabled = true;
                    }
                }
                break;
            case State.CLOSE:
                if (!animation.isPlaying) {
                    state = State.CLOSED;
                    Utils.Destroy(button1);
                    Utils.Destroy(button2);
                    Utils.SetRenderersEnabled(transform, false);
                }
                break;
            default:
                break;
        }
    }

    public void SetContents(string[] strs, float characterSize = 10f, float lineSpace = 10f) {
        // テキストを複数行表示するやつ
        List<TextObject> texts = TextObject.CreateTexts(strs, fontPrefab, characterSize, TextObject.Anchor.TOP);
        // Requires at least one string; every line is spaced using the first line's height.
        float lineHeight = texts[0].height;
        // Total block height despite the name. For example, 3 lines of height 10 with spacing 10
        // give 10*3 + 10*2 = 50.
        float width = lineHeight * texts.Count + lineSpace * (texts.Count - 1);
        for (int i = 0; i < texts.Count; i++) {
            texts[i].transform.parent = contentsParent;
            texts[i].transform.position = contentsParent.position;
            // Each line is shifted down from half the block height; with the numbers above, the
            // lines sit at 25, 5 and -15 relative to contentsParent.
            texts[i].transform.Translate(new Vector3(0f, width / 2 - (lineHeight + lineSpace) * i, 0f));
        }
    }

    /// <summary>
    /// The string arguments are prefab names for Utils.InstantiatePrefabComponent, and a null name
    /// skips that button. Both buttons share eventHandler, so handlers tell them apart by the ids
    /// given here.
    /// </summary>
    public void SetButton(string button1, string button2, int button1Id, int button2Id, ButtonObject.EventHandler eventHandler) {
        // ボタンの設定
        if (button1 != null) {
            this.button1 = Utils.InstantiatePrefabComponent<ButtonObject>(button1, button1Parent);
            this.button1.id = button1Id;
            this.button1.RegisterEventHandler(eventHandler);
        }
        if (button2 != null) {
            this.button2 = Utils.InstantiatePrefabComponent<ButtonObject>(button2, button2Parent);
            this.button2.id = button2Id;
            this.button2.RegisterEventHandler(eventHandler);
        }
    }

    public bool IsOpened() {
        return state == State.OPENED;
    }

    public bool IsClosed() {
        return state == State.CLOSED;
    }

    public void Open() {
        state = State.OPEN;
        Utils.SetRenderersEnabled(transform, true);
        if (button1 != null) {
            button1.ChangeState(ButtonObject.State.UP);
            // Colliders stay off while the open animation runs, so the buttons cannot be pressed
            // early; Update turns them back on at OPENED.
            button1.collider.enabled = false;
        }
        if (button2 != null) {
            button2.ChangeState(ButtonObject.State.UP);
            button2.collider.enabled = false;
        }
        PlayAnimation(animation);
    }

    public void Close() {
        state = State.CLOSE;
        if (button1 != null) {
            button1.collider.enabled = false;
        }
        if (button2 != null) {
            button2.collider.enabled = false;
        }
        // Button colliders are already off, so nothing can be pressed during the closing
        // animation.
        PlayBackwardsAnimation(animation);
    }

    private void PlayAnimation(Animation animation) {
        foreach (AnimationState state in animation) {
            state.speed = 1f;
        }
        animation.Play();
    }

    private void PlayBackwardsAnimation(Animation animation) {
        foreach (AnimationState state in animation) {
            // Negative speed starting at normalizedTime 1 plays each clip from its end back to its
            // start.
            state.speed = -1f;
            state.normalizedTime = 1f;
        }
        animation.Play();
    }
}
