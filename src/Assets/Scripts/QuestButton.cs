/*
 * Fills a quest list button and passes its taps on. SetInfo gives the button its id and writes the
 * title and bonus into the on and off text objects and their shadows. It also builds one
 * vertically centered text line per description under descriptionParent. Handlers registered here
 * receive the id when a touch ends on the button.
 */
using UnityEngine;

public class QuestButton : MonoBehaviour {
  public delegate void EventHandler(int id);

  public GameObject descriptionFontPrefab;
  public TextObject titleOn;
  public TextObject titleShadowOn;
  public TextObject titleOff;
  public TextObject titleShadowOff;
  public Transform descriptionParent;
  public TextObject bonusOn;
  public TextObject bonusShadowOn;
  public TextObject bonusOff;
  public TextObject bonusShadowOff;
  
  public ButtonObject buttonObject;
  
  private float DESCRIPTION_FONT_SIZE = 8.0f;
  private float DESCRIPTION_LINE_SPACE = 2.0f;
  
  private event EventHandler eventHandler;
  
  /// <summary>
  /// Initializes the information.
  /// </summary>
  /// <param name="id">Shop clothes Id.</param>
  /// <param name="title">Title.</param>
  /// <param name="descriptions">Description array(max1).</param>
  public void SetInfo(int id, string title, string[] descriptions, string bonus) {
    // Each call registers the handler once more and adds another set of description lines to those
    // already present.
    buttonObject.RegisterEventHandler(ButtonEventHandler);
    buttonObject.id = id;
    
    titleOn.SetText(title);
    titleShadowOn.SetText(title);
    titleOff.SetText(title);
    titleShadowOff.SetText(title);

    for (int i = 0; i < descriptions.Length; i++) {
      TextObject obj = Utils.InstantiatePrefabComponent<TextObject>(descriptionFontPrefab, descriptionParent);
      obj.gameObject.layer = 15;
      obj.characterSize = DESCRIPTION_FONT_SIZE;
      obj.anchor = TextObject.Anchor.TOP;
      obj.SetText(descriptions[i]);
      float translateY = ((obj.height * descriptions.Length) + (DESCRIPTION_LINE_SPACE * (descriptions.Length - 1))) / 2 - ((obj.height + DESCRIPTION_LINE_SPACE) * i);
      obj.transform.Translate(0, translateY, 0);
    }

    bonusOn.SetText(bonus);
    bonusShadowOn.SetText(bonus);
    bonusOff.SetText(bonus);
    bonusShadowOff.SetText(bonus);
  }
  
  public void RegisterEventHandler(EventHandler eventHandler) {
    this.eventHandler += eventHandler;
  }
  
  private void ButtonEventHandler(ButtonObject button, ButtonObject.TouchEvent touchEvent) {
    switch (touchEvent) {
      case ButtonObject.TouchEvent.ENDED:
        // Only ENDED touches are forwarded.
        eventHandler(button.id);
        break;
    }
  }
}
