/*
 * Shows quest details in a popup that scales open and closed. SetInfo fills the title, the
 * description lines, a progress line for some quest types, the reward text and an action button.
 * It must run before Open, Close or ShowButton, which all use that button. Open and Close play the
 * scale animation forward or backward, and Update moves to OPENED or CLOSED once it stops.
 * IsWaiting is true during both animations, and finishing a close hands the button to
 * Utils.Destroy and hides every renderer.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestDialog : MonoBehaviour, IWaitable {
  public delegate void DialogClickHandler(ButtonObject button, ButtonObject.TouchEvent touchEvent);
  
  /// <summary>
  /// OPEN and CLOSE are the animating states; OPENED and CLOSED are at rest.
  /// </summary>
  private enum State {
    OPENED,
    CLOSED,
    OPEN,
    CLOSE,
  }
  
  private const string SCALE_ANIMATION_NAME = "QuestDialogScale";
  private const string SHAKE_ANIMATION_NAME = "QuestDialogShake";
  
  public GameObject fontPrefab;
  public TextObject title;
  public TextObject titleShadow;
  public FadeObject stamp;
  public TextObject reward;
	public Transform contentsParent;
	public Transform buttonParent;  
	
  private State state;
	private float DESCRIPTION_CHARACTER_SIZE = 10.0f;	
  private float DESCRIPTION_LINE_SPACE = 7.0f;
  
  private ButtonObject button;
  /// <summary>
  /// When true, the button becomes touchable as soon as opening ends; when false, it stays hidden
  /// until ShowButton is called.
  /// </summary>
  private bool autoShowButtonFlg;

  bool IWaitable.IsWaiting() {
	  return state == State.OPEN || state == State.CLOSE;
	}

  void Awake () {
    state = State.CLOSED;
    Utils.SetRenderersEnabled(transform, false);
  }
  
  void Update () {
    switch (state) {
      case State.OPEN:
        if (!animation.isPlaying) {
          state = State.OPENED;
          
          if (autoShowButtonFlg) {
            // The collider is enabled only after the animation ends, matching Open switching it
            // off.
            button.collider.enabled = true;
          }
        }
        break;
      case State.CLOSE:
        if (!animation.isPlaying) {
          state = State.CLOSED;
          Utils.Destroy(button);
          Utils.SetRenderersEnabled(transform, false);
        }
        break;
    }
  }
  
  public void SetInfo(DataManager dataManager, int id, string button, int buttonId, ButtonObject.EventHandler eventHandler, bool isCleard, bool autoShowButtonFlg) {
    GameData gameData = dataManager.gameData;
    QuestInfo questInfo = dataManager.GetQuestInfo(id);
    
    title.SetText(questInfo.title);
    titleShadow.SetText(questInfo.title);

    List<string> strList = new List<string>(questInfo.GetDescriptions(dataManager));
    // Progress is appended only for uncleared quests of the listed types, as the current count
    // over the required count. For type 0 it is left out when the required count is 1.
    if (!isCleard) {
      if (questInfo.type == 0 && questInfo.GetVal(1) != 1) {
        strList.Add(string.Format("（達成 {0}/{1}）", gameData.GetCollectOyajiCount(questInfo.GetVal(0)), questInfo.GetVal(1)));
      } else if (questInfo.type == 1) {
        strList.Add(string.Format("（達成 {0}/{1}）", gameData.collectFlowerCount, questInfo.GetVal(0)));
      } else if (questInfo.type == 2) {
        strList.Add(string.Format("（達成 {0}/{1}）", gameData.collectSickCount, questInfo.GetVal(0)));
      } else if (questInfo.type == 9) {
        strList.Add(string.Format("（達成 {0}/{1}）", gameData.GetSupplementUseNum(dataManager, questInfo.GetVal(0)), questInfo.GetVal(1)));
      } else if (questInfo.type == 10) {
        strList.Add(string.Format("（達成 {0}/{1}）", gameData.GetStoneUseNum(questInfo.GetVal(0)), questInfo.GetVal(1)));
      } else if (questInfo.type == 14) {
        strList.Add(string.Format("（達成 {0}/{1}）", gameData.tweetNum, questInfo.GetVal(0)));
      } else if (questInfo.type == 15) {
        strList.Add(string.Format("（達成 {0}/{1}）", gameData.GetGoldMedalNum(), questInfo.GetVal(0)));
      }
    }

    List<TextObject> descriptionTexts = TextObject.CreateTexts(strList.ToArray(), fontPrefab, DESCRIPTION_CHARACTER_SIZE, TextObject.Anchor.TOP);
    // The first line's height spaces all lines, so at least one description line is needed. With
    // height 10, line space 7 and three lines, the block is 44 high and the lines move by 22, 5
    // and -12.
    float descriptionHeight = descriptionTexts[0].height;
    float totalDescriptionHeight = descriptionHeight * descriptionTexts.Count + DESCRIPTION_LINE_SPACE * (descriptionTexts.Count - 1);
    for (int i = 0; i < descriptionTexts.Count; i++) {
      descriptionTexts[i].transform.parent = contentsParent;
      descriptionTexts[i].transform.position = contentsParent.position;
      descriptionTexts[i].transform.Translate(new Vector3(0, totalDescriptionHeight / 2 - (descriptionHeight + DESCRIPTION_LINE_SPACE) * i, 0));
    }
    
    reward.SetText(questInfo.GetAllRewardText(dataManager));
    
    // The string parameter button names the prefab; the field of the same name keeps the spawned
    // ButtonObject.
    this.button = Utils.InstantiatePrefabComponent<ButtonObject>(button, buttonParent);
    this.button.id = buttonId;
    this.button.RegisterEventHandler(eventHandler);
    this.autoShowButtonFlg = autoShowButtonFlg;
  }
  
  /// <summary>
  /// Lays out lines with the same centered stacking as SetInfo but with a caller-given size and
  /// spacing, adding them to contentsParent alongside any earlier lines.
  /// </summary>
  public void SetContents(string[] strs, float characterSize, float lineSpace) {
    List<TextObject> texts = TextObject.CreateTexts(strs, fontPrefab, characterSize, TextObject.Anchor.TOP);
    float height = texts[0].height;
    float totalHeight = height * texts.Count + lineSpace * (texts.Count - 1);
    for (int i = 0; i < texts.Count; i++) {
      texts[i].transform.parent = contentsParent;
      texts[i].transform.position = contentsParent.position;
      texts[i].transform.Translate(new Vector3(0, totalHeight / 2 - (height + lineSpace) * i, 0));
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
    if (autoShowButtonFlg) {
      button.ChangeState(ButtonObject.State.UP);
    } else {
      Utils.SetRenderersEnabled(button.transform, false);
    }

    //ボタンを表示中に操作可能になってしまうので動作完了まで無効にしておく
    button.collider.enabled = false;
    PlayAnimation(animation, SCALE_ANIMATION_NAME);
  }

  public void Close() {
    state = State.CLOSE;

    //ボタンを表示中に操作不能になっているので動作中はボタンを操作無効にしておく
    button.collider.enabled = false;
    PlayBackwardsAnimation(animation, SCALE_ANIMATION_NAME);
  }

  /// <summary>
  /// Used when autoShowButtonFlg is false, to reveal the button that Open hid and make it
  /// touchable.
  /// </summary>
  public void ShowButton() {
    Utils.SetRenderersEnabled(button.transform, true);
    button.ChangeState(ButtonObject.State.UP);
    button.collider.enabled = true;
  }
  
  public void PlayStampAnimation() {
    stamp.Close();
    stamp.animation.Play();
  }

	public void PlayShakeAnimation() {
	  PlayAnimation(animation, SHAKE_ANIMATION_NAME);
	}
	
  private void PlayAnimation(Animation animation, string name) {
    foreach (AnimationState state in animation) {
      // Resets every state to forward speed, because PlayBackwardsAnimation leaves each one at -1.
      state.speed = 1.0f;
    }
    animation.Play(name);
  }
  
  private void PlayBackwardsAnimation(Animation animation, string name) {
    foreach (AnimationState state in animation) {
      state.speed = -1.0f;
      // Starting at the end with negative speed plays the clip from its last frame back to its
      // first.
      state.normalizedTime = 1;
    }
    animation.Play(name);
  }
}
