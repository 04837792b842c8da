/*
 * Fills one page of up to six item slots from a merged id table, creating a locked button for ids
 * never collected and a button with stock and price otherwise, then relays taps to listeners as
 * the item id. Page pageNo covers indices pageNo × 6 to pageNo × 6 + 5, so page 2 covers 12–17;
 * slots beyond the table stay null and the lookup helpers skip them.
 */
using System;
using UnityEngine;

public class OyajiPage : MonoBehaviour {

    public const int ITEM_NUM = 6;

    public delegate void EventHandler(int id);

    public GameObject buttonPrefab;
    public GameObject lockedButtonPrefab;
    public Transform[] itemParents;

    private BasePageButton[] buttons;

    private event EventHandler eventHandler;

    private void Awake() {
        buttons = new BasePageButton[ITEM_NUM];
    }

    public void SetInfo(DataManager dataManager, int pageNo, int[] margedOyajiIdTable) {
        GameData gameData = dataManager.gameData;

        for (int i = 0; i < buttons.Length; i++) {
            int index = i + pageNo * buttons.Length;
            if (index < margedOyajiIdTable.Length) {
                int oyajiId = margedOyajiIdTable[index];
                OyajiInfo oyajiInfo = dataManager.GetOyajiInfo(oyajiId);

                if (gameData.GetCollectOyajiCount(oyajiId) == 0) {
                    buttons[i] = Utils.InstantiatePrefabComponent<BasePageButton>(lockedButtonPrefab, itemParents[i]);
                } else {
                    buttons[i] = Utils.InstantiatePrefabComponent<OyajiPageButton>(buttonPrefab, itemParents[i]);
                    ((OyajiPageButton) buttons[i]).SetInfo(oyajiId, oyajiInfo.positionType, gameData.GetOyajiStockNum(oyajiId), oyajiInfo.price);
                }

                // Both button kinds get the id, so taps and ContaintId work for locked slots too.
                buttons[i].buttonObject.id = oyajiId;
                buttons[i].buttonObject.RegisterEventHandler(ButtonEventHandler);
            }
        }
    }

    public void RegisterEventHandler(EventHandler eventHandler) {
        this.eventHandler += eventHandler;
    }

    private void ButtonEventHandler(ButtonObject button, ButtonObject.TouchEvent touchEvent) {
        switch (touchEvent) {
            case ButtonObject.TouchEvent.ENDED:
                // Passes the tapped button's id to every registered handler.
                eventHandler(button.id);
                break;
        }
    }

    public void SetCollidersEnabled(bool enabled) {
        foreach (BasePageButton button in buttons) {
            if (button != null) {
                button.buttonObject.collider.enabled = enabled;
            }
        }
    }

    public bool ContaintId(int id) {
        foreach (BasePageButton button in buttons) {
            if (button != null && button.buttonObject.id == id) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Finds the slot whose button id matches and updates its stock counter.
    /// </summary>
    public void SetStockNum(int id, int num) {
        int i;
        for (i = 0; i < buttons.Length; i++) {
            if (buttons[i] != null && buttons[i].buttonObject.id == id) {
                break;
            }
        }
        ((OyajiPageButton) buttons[i]).stockNum.SetNumber(num, 0);
    }

}
