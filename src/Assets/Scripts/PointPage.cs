/*
 * Fills one page of the point shop with ITEM_NUM button slots. SetInfo maps slot i on page pageNo
 * to product index i + pageNo * ITEM_NUM. It spawns a priced PointPageButton while products remain
 * and a locked button after that. Each button carries its product index as its id, and a touch
 * ending on any button is passed with that id to handlers registered here.
 */
using UnityEngine;

public class PointPage : MonoBehaviour {
  public const int ITEM_NUM = 6;

  public delegate void EventHandler(int id);
  
  public GameObject buttonPrefab;
  public GameObject lockedButtonPrefab;
  public Transform[] itemParents;
  
  private BasePageButton[] buttons;

  private event EventHandler eventHandler;
  
  void Awake() {
    buttons = new BasePageButton[ITEM_NUM];
  }

  public void SetInfo(DataManager dataManager, PurchaseManager purchaseManager, int pageNo) {
    PurchaseManager.ProductInfo[] productInfos =  purchaseManager.GetProductInfos();
    for (int i = 0; i < buttons.Length; i++) {
      // Page 1, slot 2 gives product index 8; itemParents needs an entry for every slot.
      int itemIndex = i + pageNo * buttons.Length;
      if (itemIndex < productInfos.Length) {
        buttons[i] = Utils.InstantiatePrefabComponent<PointPageButton>(buttonPrefab, itemParents[i]);
        PointPageButton b = (PointPageButton)buttons[i];
        b.SetInfo(dataManager.GetShopProductInfo(productInfos[itemIndex].id).point, productInfos[itemIndex].price);
      } else {
        buttons[i] = Utils.InstantiatePrefabComponent<BasePageButton>(lockedButtonPrefab, itemParents[i]);
      }
      // Locked buttons also get an id and forward touches, using an index past the end of the
      // product list.
      buttons[i].buttonObject.id = itemIndex;
      buttons[i].buttonObject.RegisterEventHandler(ButtonEventHandler);
    }
  }

  public void RegisterEventHandler(EventHandler eventHandler) {
    this.eventHandler += eventHandler;
  }
	
  private void ButtonEventHandler(ButtonObject button, ButtonObject.TouchEvent touchEvent) {
    switch (touchEvent) {
      case ButtonObject.TouchEvent.ENDED:
        eventHandler(button.id);
        break;
    }
  }

  public void SetCollidersEnabled(bool enabled) {
    foreach (BasePageButton button in buttons) {
      // Slots stay null until SetInfo has filled them.
      if (button != null) {
        button.buttonObject.collider.enabled = enabled;
      }
    }
  }
}
