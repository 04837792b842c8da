/*
 * A row of tab buttons with a sliding cursor under the selected one. Awake gives each button its
 * array index as id and disables the current tab's collider, so only other tabs respond. Tapping
 * another tab plays a sound, passes the index to the registered handler and moves the cursor
 * target. Update then eases the cursor toward that target. SetInfo and RegisterCollectEventHandler
 * must both be called before the first tab change, because the handler uses soundManager and
 * eventHandler without null checks.
 */
using UnityEngine;

public class TabMenu : MonoBehaviour {

    public ButtonObject[] buttons;
    public Renderer[] newMarks;
    public Transform cursor;

    private SoundManager soundManager;
    private float CURSOR_SPEED_MAX = 2000f;
    private float CURSOR_SPEED_MIN = 10f;
    private float CURSOR_ATTENUATION = 0.3f;

    public delegate void TabButtonEventHandler(int index);
    /// <summary>
    /// Invoked directly on a tab change, so at least one handler must be registered first.
    /// </summary>
    TabButtonEventHandler eventHandler;

    private int currentIndex;
    private float targetCurosrPositionX;
    
    private void Awake() {
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].id = i;
            buttons[i].RegisterEventHandler(ButtonEventHandler);
        }
        currentIndex = 0;
        SetButtonColliders(currentIndex);
        targetCurosrPositionX = cursor.position.x;
    }

    public void SetInfo(SoundManager soundManager) {
        this.soundManager = soundManager;
    }

    public void RegisterCollectEventHandler(TabButtonEventHandler eventHandler) {
        this.eventHandler += eventHandler;
    }

    /// <summary>
    /// Moves the cursor straight to the tab without animation, and without notifying handlers or
    /// playing a sound.
    /// </summary>
    public void SetCursorPos(int index) {
        currentIndex = index;
        SetButtonColliders(index);
        targetCurosrPositionX = buttons[index].transform.position.x;
        cursor.position = new Vector3(targetCurosrPositionX, cursor.position.y, cursor.position.z);
    }

    public void SetNewMarkFlg(int index, bool enabled) {
        newMarks[index].enabled = enabled;
    }

    private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent) {
        switch (touchEvent) {
            case ButtonObject.TouchEvent.ENDED:
                int index = buttonObject.id;
                // Tapping the tab that is already selected does nothing, though its collider is
                // normally off anyway.
                if (currentIndex != index) {
                    soundManager.PlaySeVo(SeVoId.SE_NEXT);
                    eventHandler(index);
                    targetCurosrPositionX = buttons[index].transform.position.x;
                    currentIndex = index;
                    SetButtonColliders(currentIndex);
                }
                break;
            default:
                break;
        }
    }

    // カーソルが近づくにつれて減速するようにした
    private void Update() {
        if (cursor.position.x != targetCurosrPositionX) {
            float distance = cursor.position.x - targetCurosrPositionX;
            float speed;
            if(distance >= 0) {
                // Each frame the cursor moves 30% of the remaining distance, clamped between 10
                // and 2000 units per second. For example, distance 100 at deltaTime 0.02 gives 30,
                // which lies inside [0.2, 40], so the cursor moves -30.
                speed = -Mathf.Clamp(distance * CURSOR_ATTENUATION, CURSOR_SPEED_MIN * Time.deltaTime, CURSOR_SPEED_MAX * Time.deltaTime);
            }
            else {
                speed = Mathf.Clamp(-distance * CURSOR_ATTENUATION, CURSOR_SPEED_MIN * Time.deltaTime, CURSOR_SPEED_MAX * Time.deltaTime);
            }
            cursor.Translate(speed, 0, 0);
            // A sign change means the cursor passed the target, so it snaps there and later frames
            // stop moving it.
            if (distance * (cursor.position.x - targetCurosrPositionX) < 0) {
                cursor.position = new Vector3(targetCurosrPositionX, cursor.position.y, cursor.position.z);   
            }
        }
    }

    private void SetButtonColliders(int currentIndex) {
        for (int i = 0; i < buttons.Length; i++) {
            // Only the selected tab's collider is disabled.
            buttons[i].collider.enabled = (i != currentIndex);
        }
    }
}
