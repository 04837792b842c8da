/*
 * Runs the guide book screen: a looping list of pages of entries keyed by oyaji id, a looping
 * detail dialog over the unlocked ids, Twitter and LINE sharing, and an exit ad before leaving.
 * Init builds the persistent objects and the five list pages. Proc is then driven with the current
 * State, and the input handlers only write touched, selectedOyajiId and nextScene for it to read.
 * Paging lets a PageScrollObject move one page, then shifts the page array and the scroll target
 * back by one page so the current page stays in the middle slot. mode decides whether flicks and
 * scroll events act on the list or on the dialog scroller.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Constructed with the menu to show and the menu page to return to; everything else is built in
/// Init and driven by Proc through the State values below.
/// </summary>
public class GuideBookScene : AbstractScene {
  /// <summary>
  /// Arrow buttons sit ARROW_POS_X in from the left edge; the right one is placed at
  /// gameScreen.requireWidth minus the same value, mirroring it, and the dialog's mini arrows reuse
  /// both positions.
  /// </summary>
  private const float ARROW_POS_X = 034.0f;
  private const float ARROW_POS_Y = -375.5f;
  private const float PAGE_INFO_POS_Y = -580.0f;
  private const float BACK_BUTTON_POS_X = 397.0f;
  private const float BACK_BUTTON_POS_Y = -607.0f;

  /// <summary>
  /// Delay handed to a WaitTimer in WAIT_REFLECT_SILHOUETE before the scene fade starts to open.
  /// </summary>
  private const float WAIT_REFLECT_SILHOUETE_TIME = 0.3f;

  /// <summary>
  /// Steps of the Proc state machine: start-up fades, MAIN for the list, SHOW_DIALOG for the detail
  /// pages, TWEET_* and *_ERROR_MESSAGE for sharing (each ends back in SHOW_DIALOG), and
  /// CHANGE_SCENE and EXIT_AD_* for leaving.
  /// </summary>
  private enum State {
    INIT,
    WAIT_REFLECT_SILHOUETE,
    FADE_OPEN,

    MAIN_INIT,
    MAIN,

    SHOW_DIALOG_INIT,
    SHOW_DIALOG_INIT_2,
    SHOW_DIALOG,
    SHOW_DIALOG_FINAL,

    TWEET_CONFIRM_INIT,
    TWEET_CONFIRM,
    TWEET_CONFIRM_CANCEL,

    TWEET_INIT,
    TWEET_INIT_2,
    TWEET_INIT_3,

    TWEET,
    TWEET_FINIFH,

    TWEET_ERROR_MESSAGE_INIT,
    TWEET_ERROR_MESSAGE,
    TWEET_ERROR_MESSAGE_FINISH,

    LINE_ERROR_MESSAGE_INIT,
    LINE_ERROR_MESSAGE,
    LINE_ERROR_MESSAGE_FINISH,

    CHANGE_SCENE_INIT,
    CHANGE_SCENE,

    EXIT_AD,
    EXIT_AD_API_INIT,
    EXIT_AD_API_INIT_2,
    EXIT_AD_API,
  };

  /// <summary>
  /// LIST sends flicks and scroll events to listScroller and the list pages; DIALOG sends them to
  /// dialogScroller and dialogPages[1].
  /// </summary>
  private enum Mode {
    LIST,
    DIALOG,
  };

  /// <summary>
  /// Values stored in touched; ButtonObject ids are set to these so ButtonEventHandler can cast the
  /// id straight back. LEFT, RIGHT, CLOSE, BACK and TWEET are shared by several buttons, and the
  /// current State decides what each means.
  /// </summary>
  private enum Button {
    NONE,
    ITEM,
    LEFT,
    RIGHT,
    CLOSE,
    TWEET,
    LINE,
    BACK,
  };

  /// <summary>
  /// Selects which GuideBookInfo supplies the id table, page contents and completion percentage.
  /// </summary>
  private int guideBookMenuId;

  private SNSManager snsManager;
  private GameData gameData;

  private FadeObject sceneFade;
  private PageScrollObject listScroller;
  private PageScrollObject dialogScroller;
  private GuideBookPage[] listPages;
  private GuideBookDialog[] dialogPages;
  private GestureObject dialogFlickGesture;
  private ButtonObject leftArrowMiniButton;
  private ButtonObject rightArrowMiniButton;
  private PageInfo pageInfo;
  private FadeObject dialogFade;
  private FadeObject twitterFade;
  private SystemDialog systemDialog;
  private Button touched;
  private AbstractScene nextScene;

  /// <summary>
  /// Zero-based page shown in the middle list slot, wrapping modulo totalPageNum; the page counter
  /// displays it plus one.
  /// </summary>
  private int currentPageNo;
  private int totalPageNum;
  /// <summary>
  /// Set by a tap on a list entry, then moved along unlockedIdList as dialog pages shift; dialog
  /// pages and share messages are built from it.
  /// </summary>
  private int selectedOyajiId;
  private Mode mode;
  /// <summary>
  /// Ids from the guide book table, in table order, whose collect count was above zero when Init
  /// ran; dialog paging wraps over this list only.
  /// </summary>
  private List<int> unlockedIdList;
  /// <summary>
  /// Share message lines, kept from the confirm dialog until they are joined with newlines and
  /// posted, then set back to null.
  /// </summary>
  private string[] tweetMessage;
  /// <summary>
  /// Passed to GuideBookMenuScene when BACK is pressed.
  /// </summary>
  private int backPageNo;

  public GuideBookScene(int guideBookMenuId, int backPageNo) {
    this.guideBookMenuId = guideBookMenuId;
    this.backPageNo = backPageNo;
  }

  /// <summary>
  /// Each persistent object is handed to StackAutoRelease. listScroller and totalPageNum must be
  /// set before the page calls, which create pages under listScroller.target and wrap by
  /// totalPageNum.
  /// </summary>
  protected override void Init() {
    // debugStep is incremented before each setup block, so its last value marks the last block
    // entered.
    debugStep = 110000;
    snsManager = Utils.GetSNSManager();
    gameData = dataManager.gameData;

    // FadeObject
    debugStep++;
    // Starts fully closed so nothing shows until FADE_OPEN opens it.
    sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
    sceneFade.CloseImmediately();
    StackAutoRelease(sceneFade);

    // Title
    debugStep++;
    var guideBookSceneTitle = Utils.InstantiatePrefab("SceneTitles/GuideBookSceneTitle", "Layers/Layer11");
    StackAutoRelease(guideBookSceneTitle);

    // MainMenu
    debugStep++;
    var mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer9");
    mainMenu.SetInfo(dataManager, soundManager);
    mainMenu.RegisterEventHandler(MainMenuEventHandler);
    mainMenu.SetPage(MainMenu.Page.GUIDE_BOOK);
    StackAutoRelease(mainMenu);

    // Bg
    debugStep++;
    var bg = Utils.InstantiatePrefab("Bg/BookShelfBg", "Layers/Layer15");
    bg.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_bookshelf_00.img");
    StackAutoRelease(bg);

    // Parcentage
    debugStep++;
    var completePercentageTitle = Utils.InstantiatePrefabComponent<CompletePercentageTitle>("Commons/CompletePercentageTitle", "Layers/Layer13");
    // The percentage comes from dataManager for this menu, not from unlockedIdList.
    completePercentageTitle.parcentage.SetNumber(dataManager.GetGuideBookCompletePercentage(guideBookMenuId));
    StackAutoRelease(completePercentageTitle);

    // ListScroller
    debugStep++;
    listScroller = Utils.InstantiatePrefabComponent<PageScrollObject>("GuideBookScene/GuideBookScroller", "Layers/Layer12");
    // ScrollEventHandler turns input off when a drag begins and PageScrollEventHandler turns it
    // back on.
    listScroller.RegisterEventHandler(ScrollEventHandler);
    listScroller.RegisterEventHandler(PageScrollEventHandler);
    StackAutoRelease(listScroller);

    // Gesture
    debugStep++;
    var gesture = Utils.InstantiatePrefabComponent<GestureObject>("GuideBookScene/GuideBookGesture", "Layers/Layer17");
    gesture.RegisterEventHandler(GestureEventHandler);
    StackAutoRelease(gesture);

    debugStep++;
    currentPageNo = 0;
    // Must come before the page creation below, which takes page numbers modulo this value.
    totalPageNum = GetTotalPageNum();

    debugStep++;
    // Slots 0 to 4 hold pages at offsets -2 to +2 from currentPageNo, so a neighbour exists on
    // both sides during a scroll. Example with 3 pages and currentPageNo 0: the slots show pages
    // 1, 2, 0, 1, 2.
    listPages = new GuideBookPage[5];
    listPages[0] = CreatePrevPage(currentPageNo, totalPageNum, 2);
    listPages[1] = CreatePrevPage(currentPageNo, totalPageNum, 1);
    listPages[2] = CreatePage(currentPageNo, totalPageNum);
    listPages[3] = CreateNextPage(currentPageNo, totalPageNum, 1);
    listPages[4] = CreateNextPage(currentPageNo, totalPageNum, 2);

    debugStep++;
    // Filled only when a dialog opens, with the previous, current and next unlocked ids.
    dialogPages = new GuideBookDialog[3];

    ///////////////////////////////////////////////////////////////////////////
    // リスト表示モードのみ
    ///////////////////////////////////////////////////////////////////////////
    debugStep++;
    // LeftArrowButton
    var leftButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/LeftArrowButton", "Layers/Layer11");
    leftButton.transform.Translate(new Vector3(ARROW_POS_X, ARROW_POS_Y));
    leftButton.id = (int)Button.LEFT;
    leftButton.RegisterEventHandler(ButtonEventHandler);
    StackAutoRelease(leftButton);

    debugStep++;
    // RightArrowButton
    var rightButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/RightArrowButton", "Layers/Layer11");
    rightButton.transform.Translate(new Vector3(gameScreen.requireWidth - ARROW_POS_X, ARROW_POS_Y));
    rightButton.id = (int)Button.RIGHT;
    rightButton.RegisterEventHandler(ButtonEventHandler);
    StackAutoRelease(rightButton);

    // Page no
    debugStep++;
    pageInfo = Utils.InstantiatePrefabComponent<PageInfo>("Commons/PageInfo", "Layers/Layer11");
    pageInfo.transform.Translate(new Vector3(0, PAGE_INFO_POS_Y));
    pageInfo.currentPangNum.SetNumber(currentPageNo + 1);
    pageInfo.totalPageNum.SetNumber(totalPageNum);
    StackAutoRelease(pageInfo);

    debugStep++;
    // BackButton
    var backButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/BackButton", "Layers/Layer11");
    backButton.transform.Translate(new Vector3(BACK_BUTTON_POS_X, BACK_BUTTON_POS_Y));
    backButton.id = (int)Button.BACK;
    backButton.RegisterEventHandler(ButtonEventHandler);
    StackAutoRelease(backButton);
    ///////////////////////////////////////////////////////////////////////////

    // DialogFade
    debugStep++;
    // dialogFade (Layer8) and twitterFade (Layer5) come from one prefab but are separate instances
    // on different layers, one for the detail dialog and one for the system dialogs.
    dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer8");
    StackAutoRelease(dialogFade);

    // TwitterFade
    debugStep++;
    twitterFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
    StackAutoRelease(twitterFade);

    debugStep++;
    // 解放済みのオヤジIDリストを取り出す
    unlockedIdList = new List<int>();
    GuideBookInfo guideBookInfo = dataManager.GetGuideBookInfo(guideBookMenuId);
    int[] oyajiIdTable = guideBookInfo.GetOyajiIdTable();
    foreach (var oyajiId in oyajiIdTable) {
      // An id counts as unlocked when its collect count is above zero, the same test MAIN applies
      // before opening a dialog.
      if (gameData.GetCollectOyajiCount(oyajiId) > 0) {
        unlockedIdList.Add(oyajiId);
      }
    }

    debugStep++;
    touched = Button.NONE;
    // touched starts as NONE so the first Proc pass reads no press.
    SetNextState(State.INIT);
    debugStep++;
  }


  /// <summary>
  /// Builds the list page offset pages before pageNo, wrapping below zero, and places it offset
  /// page widths left of the target origin. Example: pageNo 0, totalPageNum 4, offset 2 gives (0 -
  /// 2 + 4) % 4 = 2. With a single page, every slot shows page 0, since (0 - 2 + 1) % 1 is 0 in C#.
  /// </summary>
  private GuideBookPage CreatePrevPage(int pageNo, int totalPageNum, int offset) {
    var page = Utils.InstantiatePrefabComponent<GuideBookPage>("GuideBookScene/GuideBookPage", listScroller.target);
    int prevPageNo = (pageNo - offset + totalPageNum) % totalPageNum;
    page.SetInfo(dataManager, guideBookMenuId, prevPageNo);
    page.RegisterEventHandler(PageEventHandler);
    page.transform.Translate(-listScroller.pageSize * offset, 0, 0);
    return page;
  }

  /// <summary>
  /// The centre page sits at the target origin, so it gets no translation; totalPageNum is not used
  /// here.
  /// </summary>
  private GuideBookPage CreatePage(int pageNo, int totalPageNum) {
    var page = Utils.InstantiatePrefabComponent<GuideBookPage>("GuideBookScene/GuideBookPage", listScroller.target);
    page.SetInfo(dataManager, guideBookMenuId, pageNo);
    page.RegisterEventHandler(PageEventHandler);
    return page;
  }

  /// <summary>
  /// Mirror of CreatePrevPage to the right. Example: pageNo 3, totalPageNum 4, offset 2 gives (3 +
  /// 2) % 4 = 1.
  /// </summary>
  private GuideBookPage CreateNextPage(int pageNo, int totalPageNum, int offset) {
    var page = Utils.InstantiatePrefabComponent<GuideBookPage>("GuideBookScene/GuideBookPage", listScroller.target);
    int nextPageNo = (pageNo + offset) % totalPageNum;
    page.SetInfo(dataManager, guideBookMenuId, nextPageNo);
    page.RegisterEventHandler(PageEventHandler);
    page.transform.Translate(+listScroller.pageSize * offset, 0, 0);
    return page;
  }

  /// <summary>
  /// Builds the dialog page for the unlocked id before id, wrapping from the first entry to the
  /// last, one page width left. Example: with five ids and id at index 0, (0 - 1 + 5) % 5 = 4. Its
  /// close, tweet and line buttons all report through ButtonEventHandler with the CLOSE, TWEET and
  /// LINE ids.
  /// </summary>
  private GuideBookDialog CreatePrevDialogPage(int id) {
    int index = unlockedIdList.IndexOf(id);
    var prevId = unlockedIdList[(index - 1 + unlockedIdList.Count) % unlockedIdList.Count];
    var dialogPage = Utils.InstantiatePrefabComponent<GuideBookDialog>("Commons/GuideBookDialog", dialogScroller.target);
    dialogPage.SetInfo(dataManager, prevId, dataManager.GetGuideBookId(prevId));
    dialogPage.transform.Translate(-dialogScroller.pageSize, 0, 0);
    dialogPage.closeButton.id = (int)Button.CLOSE;
    dialogPage.closeButton.RegisterEventHandler(ButtonEventHandler);
    dialogPage.tweetButton.id = (int)Button.TWEET;
    dialogPage.tweetButton.RegisterEventHandler(ButtonEventHandler);
    dialogPage.lineButton.id = (int)Button.LINE;
    dialogPage.lineButton.RegisterEventHandler(ButtonEventHandler);
    return dialogPage;
  }

  /// <summary>
  /// Centre dialog page at the scroller target origin, wired the same way as its neighbours.
  /// </summary>
  private GuideBookDialog CreateDialogPage(int id) {
    var dialogPage = Utils.InstantiatePrefabComponent<GuideBookDialog>("Commons/GuideBookDialog", dialogScroller.target);
    dialogPage.SetInfo(dataManager, id, dataManager.GetGuideBookId(id));
    dialogPage.closeButton.id = (int)Button.CLOSE;
    dialogPage.closeButton.RegisterEventHandler(ButtonEventHandler);
    dialogPage.tweetButton.id = (int)Button.TWEET;
    dialogPage.tweetButton.RegisterEventHandler(ButtonEventHandler);
    dialogPage.lineButton.id = (int)Button.LINE;
    dialogPage.lineButton.RegisterEventHandler(ButtonEventHandler);
    return dialogPage;
  }

  /// <summary>
  /// The next unlocked id wraps from the last index back to 0; for example, index 4 of 5 gives (4 +
  /// 1) % 5 = 0. With one unlocked id, the previous, current and next pages all show the same id.
  /// </summary>
  private GuideBookDialog CreateNextDialogPage(int id) {
    int index = unlockedIdList.IndexOf(id);
    var nextId = unlockedIdList[(index + 1) % unlockedIdList.Count];
    var dialogPage = Utils.InstantiatePrefabComponent<GuideBookDialog>("Commons/GuideBookDialog", dialogScroller.target);
    dialogPage.SetInfo(dataManager, nextId, dataManager.GetGuideBookId(nextId));
    dialogPage.transform.Translate(+dialogScroller.pageSize, 0, 0);
    dialogPage.closeButton.id = (int)Button.CLOSE;
    dialogPage.closeButton.RegisterEventHandler(ButtonEventHandler);
    dialogPage.tweetButton.id = (int)Button.TWEET;
    dialogPage.tweetButton.RegisterEventHandler(ButtonEventHandler);
    dialogPage.lineButton.id = (int)Button.LINE;
    dialogPage.lineButton.RegisterEventHandler(ButtonEventHandler);
    return dialogPage;
  }

  protected override void Dispose() {
  }
  /// <summary>
  /// Only stored; MAIN checks it on its next pass and starts the scene change, so a choice made
  /// while the dialog is open takes effect after the dialog has closed.
  /// </summary>
  private void MainMenuEventHandler(AbstractScene nextScene) {
    this.nextScene = nextScene;
  }

  /// <summary>
  /// A tap on a list entry records its oyaji id; MAIN decides whether the entry is unlocked.
  /// </summary>
  private void PageEventHandler(int id) {
    selectedOyajiId = id;
    touched = Button.ITEM;
  }

  /// <summary>
  /// When a drag begins, the list item colliders are switched off in list mode, or the centre
  /// dialog's buttons are hidden in dialog mode, until PageScrollEventHandler restores them. ENDED
  /// does nothing.
  /// </summary>
  private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent) {
    switch (scrollEvent) {
      case ScrollObject.ScrollEvent.BEGAN:
        if (mode == Mode.LIST) {
          SetListPagesCollidersEnabled(false);
        } else {
          dialogPages[1].HideButtons();
        }
        break;
      case ScrollObject.ScrollEvent.ENDED:
        break;
    }
  }

  /// <summary>
  /// The page number it receives is ignored; it re-enables whatever ScrollEventHandler turned off
  /// for the current mode.
  /// </summary>
  private void PageScrollEventHandler(int pageNo) {
    if (mode == Mode.LIST) {
      SetListPagesCollidersEnabled(true);
    } else {
      dialogPages[1].ShowButtons();
    }
  }

  /// <summary>
  /// Flicks force a one-page scroll in the active scroller: a left flick goes to +1 and a right
  /// flick to -1. They are ignored while a button press is pending in touched.
  /// </summary>
  public void GestureEventHandler(GestureObject gestureObject, GestureObject.GestureEvent gestureEvent, params object[] args) {
    if (touched == Button.NONE) {
      switch (gestureEvent) {
        case GestureObject.GestureEvent.FLICK_LEFT:
          if (mode == Mode.LIST) {
            listScroller.StartForceScroll(+1);
          } else {
            dialogScroller.StartForceScroll(+1);
          }
          break;
        case GestureObject.GestureEvent.FLICK_RIGHT:
          if (mode == Mode.LIST) {
            listScroller.StartForceScroll(-1);
          } else {
            dialogScroller.StartForceScroll(-1);
          }
          break;
      }
    }
  }

  /// <summary>
  /// Only the ENDED event records a press, with the button's id cast back to Button; a later press
  /// before the next Proc pass overwrites an earlier one.
  /// </summary>
  private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent) {
    switch (touchEvent) {
      case ButtonObject.TouchEvent.ENDED:
        touched = (Button)buttonObject.id;
        break;
    }
  }

  /// <summary>
  /// SetNextState picks the state for later passes. touched is read here and cleared in PostProc,
  /// so each press is seen by one pass.
  /// </summary>
  protected override void Proc(System.Enum state) {
    debugState = ((State)state).ToString();
    switch ((State)state) {
      case State.INIT:
        SetNextState(State.WAIT_REFLECT_SILHOUETE);
        break;

      // Gives the scene a fixed pause through a WaitTimer before the fade opens.
      case State.WAIT_REFLECT_SILHOUETE:
        EnqueueWait(new WaitTimer(WAIT_REFLECT_SILHOUETE_TIME));
        SetNextState(State.FADE_OPEN);
        break;

      case State.FADE_OPEN:
        // Stays here, re-checking on each pass, while sceneManager reports it is unloading.
        if (!sceneManager.IsUnloading) {
          soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
          sceneFade.Open(true);
          EnqueueWait(sceneFade);
          SetNextState(State.MAIN_INIT);
        }
        break;

      case State.MAIN_INIT:
        mode = Mode.LIST;
        SetNextState(State.MAIN);
        // Falls through to MAIN in the same pass, so the list takes input as soon as the fade
        // finishes or a dialog closes.
        goto case State.MAIN;

      case State.MAIN:
        if (nextScene != null) {
          SetNextState(State.CHANGE_SCENE_INIT);
        } else {
          // Once a drag or flick has carried the list a whole page, the arrays are shifted so that
          // page is in the middle slot, and StartForceScroll(0) settles on it. A positive offset
          // shifts toward later pages (ShiftListPageToLeft raises currentPageNo), and a negative
          // one toward earlier pages.
          if (listScroller.isPageScrolling) {
            int pageOffset = listScroller.GetPageNo();
            if (pageOffset > 0) {
              ShiftListPageToLeft();
              listScroller.StartForceScroll(0);
            } else if (pageOffset < 0) {
              ShiftListPageToRight();
              listScroller.StartForceScroll(0);
            }
          }

          if (listScroller.isScrolling) {
            // Shows the page being scrolled to, wrapping both ways; C# % keeps the sign of the
            // left operand, hence the fix-up. Example: currentPageNo 0, GetPageNo -1 and
            // totalPageNum 3 give -1 % 3 = -1, then 2, displayed as 3.
            int no = (currentPageNo + listScroller.GetPageNo()) % totalPageNum;
            if (no < 0) {
              no += totalPageNum;
            }
            pageInfo.currentPangNum.SetNumber(no + 1, 0, true);
          }

          switch (touched) {
            case Button.ITEM:
              // Locked entries only play the NG sound; the dialog opens just for collected ids,
              // matching the test used to build unlockedIdList.
              if (gameData.GetCollectOyajiCount(selectedOyajiId) == 0) {
                soundManager.PlaySeVo(SeVoId.SE_NG);
              } else {
                soundManager.PlaySeVo(SeVoId.SE_OK);
                SetNextState(State.SHOW_DIALOG_INIT);
              }
              break;
            case Button.LEFT:
              soundManager.PlaySeVo(SeVoId.SE_NEXT);
              // 途中なので、pageは0になってない
              if (listScroller.isPageScrolling) {
                // During a scroll, the target is first snapped to a whole page with
                // MovePageImmediately before the -1 scroll starts. The sign of target.position.x
                // picks the branch, and the cast truncates toward zero; in the non-negative branch
                // the page is lowered by one and the arrays are shifted right. Example with
                // pageSize 640 and the scroller at x 0: a target at -900 gives pageNo -1, and a
                // target at 300 gives 0 - 1 = -1 plus a ShiftListPageToRight.
                bool pageRatio0to1 = false;
                int pageNo;
                if (listScroller.target.position.x < 0) {
                  pageNo = (int)((listScroller.target.position.x - listScroller.transform.position.x) / listScroller.pageSize);
                } else {
                  pageNo = (int)((listScroller.target.position.x - listScroller.transform.position.x) / listScroller.pageSize) - 1;
                  pageRatio0to1 = true;
                }
                listScroller.MovePageImmediately(pageNo);
                if (pageRatio0to1) {
                  ShiftListPageToRight();
                }
                listScroller.StartForceScroll(-1);
              } else {
                listScroller.StartForceScroll(-1);
              }
              // ボタンを抑制する
              SetListPagesCollidersEnabled(false);
              break;
            case Button.RIGHT:
              soundManager.PlaySeVo(SeVoId.SE_NEXT);
              // 途中なので、pageは0になってない
              if (listScroller.isPageScrolling) {
                // Mirror of LEFT: a positive target x truncates directly; otherwise one is added
                // and the arrays are shifted left before the +1 scroll. Example with pageSize 640
                // and the scroller at x 0: a target at -300 gives 0 + 1 = 1 and a
                // ShiftListPageToLeft.
                bool pageRatio0to1 = false;
                int pageNo;
                if (listScroller.target.position.x > 0) {
                  pageNo = (int)((listScroller.target.position.x - listScroller.transform.position.x) / listScroller.pageSize);

                } else {
                  pageNo = (int)((listScroller.target.position.x - listScroller.transform.position.x) / listScroller.pageSize) + 1;
                  pageRatio0to1 = true;
                }
                listScroller.MovePageImmediately(pageNo);
                if (pageRatio0to1) {
                  ShiftListPageToLeft();
                }
                listScroller.StartForceScroll(+1);
              } else {
                listScroller.StartForceScroll(+1);
              }
              // ボタンを抑制する
              SetListPagesCollidersEnabled(false);
              break;
            // Returns to the menu page given to the constructor; the scene change itself goes
            // through CHANGE_SCENE_INIT.
            case Button.BACK:
              soundManager.PlaySeVo(SeVoId.SE_BACK);
              nextScene = new GuideBookMenuScene(backPageNo);
              SetNextState(State.CHANGE_SCENE_INIT);
              break;
          }
        }
        break;

      case State.SHOW_DIALOG_INIT:
        // From here, flicks and scroll events act on the dialog. The dialog fade closes while the
        // centre page slides in, and both are queued with EnqueueWait before SHOW_DIALOG_INIT_2.
        mode = Mode.DIALOG;

        dialogFade.Close();
        EnqueueWait(dialogFade);

        // A new dialog scroller is made each time a dialog opens and is destroyed in
        // SHOW_DIALOG_FINAL; the three pages are created under its target.
        dialogScroller = Utils.InstantiatePrefabComponent<PageScrollObject>("GuideBookScene/GuideBookDialogScroller", "Layers/Layer7");
        dialogScroller.RegisterEventHandler(ScrollEventHandler);
        dialogScroller.RegisterEventHandler(PageScrollEventHandler);
        dialogPages[0] = CreatePrevDialogPage(selectedOyajiId);
        dialogPages[1] = CreateDialogPage(selectedOyajiId);
        dialogPages[2] = CreateNextDialogPage(selectedOyajiId);
        dialogPages[1].SlideIn();
        EnqueueWait(dialogPages[1]);

        SetNextState(State.SHOW_DIALOG_INIT_2);
        break;

      case State.SHOW_DIALOG_INIT_2:
        // The flick gesture and mini arrows are added only after the slide-in. The mini arrows
        // take the LEFT and RIGHT ids, so SHOW_DIALOG reads them the same way MAIN reads the list
        // arrows.
        dialogFlickGesture = Utils.InstantiatePrefabComponent<GestureObject>("GuideBookScene/GuideBookDialogGesture", "Layers/Layer7");
        dialogFlickGesture.RegisterEventHandler(GestureEventHandler);

        // LeftMiniButton
        leftArrowMiniButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/LeftArrowMiniButton", "Layers/Layer6");
        leftArrowMiniButton.transform.Translate(new Vector3(ARROW_POS_X, ARROW_POS_Y));
        leftArrowMiniButton.id = (int)Button.LEFT;
        leftArrowMiniButton.RegisterEventHandler(ButtonEventHandler);

        // RightMiniButton
        rightArrowMiniButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/RightArrowMiniButton", "Layers/Layer6");
        rightArrowMiniButton.transform.Translate(new Vector3(gameScreen.requireWidth - ARROW_POS_X, ARROW_POS_Y));
        rightArrowMiniButton.id = (int)Button.RIGHT;
        rightArrowMiniButton.RegisterEventHandler(ButtonEventHandler);

        dialogPages[1].ShowButtons();

        SetNextState(State.SHOW_DIALOG);
        break;

      case State.SHOW_DIALOG:
        // Same re-centring as in MAIN, but over dialogPages; each shift also moves selectedOyajiId
        // along unlockedIdList.
        if (dialogScroller.isPageScrolling) {
          int pageOffset = dialogScroller.GetPageNo();
          if (pageOffset > 0) {
            ShiftDialogPageToLeft();
            dialogScroller.StartForceScroll(0);
          } else if (pageOffset < 0) {
            ShiftDialogPageToRight();
            dialogScroller.StartForceScroll(0);
          }
        }

        switch (touched) {
          // Both arrow cases repeat the list's snap-then-scroll handling on dialogScroller and
          // dialogPages, and hide the centre page's buttons until ShowButtons runs in
          // PageScrollEventHandler.
          case Button.LEFT:
            soundManager.PlaySeVo(SeVoId.SE_NEXT);
            // 途中なので、pageは0になってない
            if (dialogScroller.isPageScrolling) {
              bool pageRatio0to1 = false;
              int pageNo;
              if (dialogScroller.target.position.x < 0) {
                pageNo = (int)((dialogScroller.target.position.x - dialogScroller.transform.position.x) / dialogScroller.pageSize);
              } else {
                pageNo = (int)((dialogScroller.target.position.x - dialogScroller.transform.position.x) / dialogScroller.pageSize) - 1;
                pageRatio0to1 = true;
              }
              dialogScroller.MovePageImmediately(pageNo);
              if (pageRatio0to1) {
                ShiftDialogPageToRight();
              }
              dialogScroller.StartForceScroll(-1);
            } else {
              dialogScroller.StartForceScroll(-1);
            }
            // ボタンを抑制する
            dialogPages[1].HideButtons();
            break;
          case Button.RIGHT:
            soundManager.PlaySeVo(SeVoId.SE_NEXT);
            // 途中なので、pageは0になってない
            if (dialogScroller.isPageScrolling) {
              bool pageRatio0to1 = false;
              int pageNo;
              if (dialogScroller.target.position.x > 0) {
                pageNo = (int)((dialogScroller.target.position.x - dialogScroller.transform.position.x) / dialogScroller.pageSize);

              } else {
                pageNo = (int)((dialogScroller.target.position.x - dialogScroller.transform.position.x) / dialogScroller.pageSize) + 1;
                pageRatio0to1 = true;
              }
              dialogScroller.MovePageImmediately(pageNo);
              if (pageRatio0to1) {
                ShiftDialogPageToLeft();
              }
              dialogScroller.StartForceScroll(+1);
            } else {
              dialogScroller.StartForceScroll(+1);
            }
            // ボタンを抑制する
            dialogPages[1].HideButtons();
            break;
          // The gesture and mini arrows are destroyed at once, so no further paging input arrives
          // while the fade opens and the page slides out; SHOW_DIALOG_FINAL runs next.
          case Button.CLOSE:
            soundManager.PlaySeVo(SeVoId.SE_BACK);
            dialogFade.Open(false);
            EnqueueWait(dialogFade);
            Utils.Destroy(dialogFlickGesture);
            Utils.Destroy(leftArrowMiniButton);
            Utils.Destroy(rightArrowMiniButton);
            dialogPages[1].SlideOut();
            EnqueueWait(dialogPages[1]);
            SetNextState(State.SHOW_DIALOG_FINAL);
            break;
          case Button.TWEET:
            soundManager.PlaySeVo(SeVoId.SE_OK);
            SetNextState(State.TWEET_CONFIRM_INIT);
            break;
          // The message is the guide book format line with the oyaji's name, followed by the
          // common LINE lines, joined with newlines. A successful send is counted in tweetNum and
          // saved, and the dialog stays open; a failed send shows the LINE error.
          case Button.LINE:
            // Create message
            var lineMessageList = new List<string>();
            lineMessageList.Add(string.Format(StringConst.TWEET_GUIDE_BOOK_FORMAT[0], dataManager.GetOyajiInfo(selectedOyajiId).name));
            foreach (string str in StringConst.LINE_COMMON_MESSAGE) {
              lineMessageList.Add(str);
            }
            var lineMessage = string.Join("\n", lineMessageList.ToArray());

            if (snsManager.SendLineMessage(lineMessage)) {
              gameData.tweetNum++;
              gameData.Save();
            } else {
              SetNextState(State.LINE_ERROR_MESSAGE_INIT);
            }
            break;
        }
        break;

      case State.SHOW_DIALOG_FINAL:
        // dialogFade's touchInterceptor is disabled explicitly, and the scroller is destroyed
        // before MAIN_INIT sets mode back to LIST.
        dialogFade.touchInterceptor.enabled = false;
        Utils.Destroy(dialogScroller);
        SetNextState(State.MAIN_INIT);
        break;

      case State.TWEET_CONFIRM_INIT:
        // twitterFade and the confirm SystemDialog open together. tweetMessage keeps the lines as
        // an array so the dialog can show them and TWEET_INIT_3 can later join them for the post.
        twitterFade.Close();
        EnqueueWait(twitterFade);
        // 確認ダイアログ
        systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");

        // Create message
        var messageList = new List<string>();
        messageList.Add(string.Format(StringConst.TWEET_GUIDE_BOOK_FORMAT[0], dataManager.GetOyajiInfo(selectedOyajiId).name));
        foreach (string str in StringConst.TWEET_COMMON_MESSAGE) {
          messageList.Add(str);
        }
        tweetMessage = messageList.ToArray();

        systemDialog.SetContents(tweetMessage, 8, 8);
        // The dialog's buttons reuse the BACK and TWEET ids through ButtonEventHandler, so
        // TWEET_CONFIRM reads them from touched like any other button.
        systemDialog.SetButton("SystemButtons/BackButton", "SystemButtons/TweetButton", (int)Button.BACK, (int)Button.TWEET, ButtonEventHandler);
        systemDialog.Open();
        EnqueueWait(systemDialog);

        SetNextState(State.TWEET_CONFIRM);
        break;

      case State.TWEET_CONFIRM:
        switch (touched) {
          case Button.TWEET:
            // BGM is stopped before the network step; TWEET_FINIFH or TWEET_ERROR_MESSAGE_INIT
            // starts it again.
            soundManager.StopBgmJgl();
            soundManager.PlaySeVo(SeVoId.SE_OK);
            networkManager.fadeObject.Close();
            EnqueueWait(networkManager.fadeObject);
            SetNextState(State.TWEET_INIT);
            break;
          case Button.BACK:
            soundManager.PlaySeVo(SeVoId.SE_CLOSE);
            twitterFade.Open(true);
            EnqueueWait(twitterFade);
            systemDialog.Close();
            EnqueueWait(systemDialog);
            SetNextState(State.TWEET_CONFIRM_CANCEL);
            break;
        }
        break;

      // Runs after the queued fade and dialog close; the dialog object is destroyed and the detail
      // pages take input again.
      case State.TWEET_CONFIRM_CANCEL:
        Utils.Destroy(systemDialog);
        SetNextState(State.SHOW_DIALOG);
        break;

      // Starts the network animation and SNS setup; the following states poll snsManager.state on
      // each pass.
      case State.TWEET_INIT:
        networkManager.StartNetworkAnime();
        snsManager.Init();
        SetNextState(State.TWEET_INIT_2);
        break;

      case State.TWEET_INIT_2:
        // Stays in this state until the manager reports it is ready to log in.
        if (snsManager.state == SNSManager.State.READY_TO_LOGIN) {
          snsManager.LogIn();
          SetNextState(State.TWEET_INIT_3);
        }
        break;

      case State.TWEET_INIT_3:
        // Any other login state keeps polling. On success, the joined message is posted. On
        // cancel, the network fade, twitterFade and confirm dialog are unwound, and TWEET_FINIFH
        // restores the detail view.
        if (snsManager.state == SNSManager.State.LOGIN_SUCCESSED) {
          snsManager.Post(string.Join("\n", tweetMessage));
          tweetMessage = null;
          SetNextState(State.TWEET);
        } else if (snsManager.state == SNSManager.State.LOGIN_CANCELED) {
          networkManager.FinishNetworkAnime();
          networkManager.fadeObject.Open(true);
          EnqueueWait(networkManager.fadeObject);
          twitterFade.Open(true);
          EnqueueWait(twitterFade);
          systemDialog.Close();
          EnqueueWait(systemDialog);
          SetNextState(State.TWEET_FINIFH);
        }
        break;

      case State.TWEET:
        // Waits while POSTING, since any other state means the post has ended. The session is
        // logged out if it is still logged in. ERROR leads to the error dialog; anything else
        // counts as a sent tweet.
        if (snsManager.state != SNSManager.State.POSTING) {
          networkManager.FinishNetworkAnime();
          networkManager.fadeObject.Open(true);
          EnqueueWait(networkManager.fadeObject);
          if (snsManager.IsLoggedIn()) {
            snsManager.LogOut();
          }

          if (snsManager.state == SNSManager.State.ERROR) {
            // The confirm dialog is destroyed at once and twitterFade stays closed, so the error
            // dialog appears over the same fade; TWEET_ERROR_MESSAGE reopens it.
            Utils.Destroy(systemDialog);
            SetNextState(State.TWEET_ERROR_MESSAGE_INIT);
          } else {
            gameData.tweetNum++;
            gameData.Save();
            twitterFade.Open(true);
            EnqueueWait(twitterFade);
            systemDialog.Close();
            EnqueueWait(systemDialog);
            SetNextState(State.TWEET_FINIFH);
          }
        }
        break;

      case State.TWEET_FINIFH:
        // Restarts the BGM stopped in TWEET_CONFIRM and removes the closed confirm dialog before
        // returning to the detail pages.
        soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
        Utils.Destroy(systemDialog);
        SetNextState(State.SHOW_DIALOG);
        break;

      case State.TWEET_ERROR_MESSAGE_INIT:
        soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
        soundManager.PlaySeVo(SeVoId.SE_NG);
        systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
        systemDialog.SetContents(StringConst.TWEET_ERROR_MESSAGE, 10, 10);
        // Only a right-hand close button is given (no left prefab, id 0), and its CLOSE id is read
        // in TWEET_ERROR_MESSAGE.
        systemDialog.SetButton(null, "SystemButtons/CloseButton", 0, (int)Button.CLOSE, ButtonEventHandler);
        systemDialog.Open();
        EnqueueWait(systemDialog);

        SetNextState(State.TWEET_ERROR_MESSAGE);
        break;

      case State.TWEET_ERROR_MESSAGE:
        switch (touched) {
          case Button.CLOSE:
            soundManager.PlaySeVo(SeVoId.SE_CLOSE);
            twitterFade.Open(true);
            EnqueueWait(twitterFade);
            systemDialog.Close();
            EnqueueWait(systemDialog);
            SetNextState(State.TWEET_ERROR_MESSAGE_FINISH);
            break;
        }
        break;

      case State.TWEET_ERROR_MESSAGE_FINISH:
        Utils.Destroy(systemDialog);
        SetNextState(State.SHOW_DIALOG);
        break;

      // The LINE path closes no fade before sending, so this state closes twitterFade itself; its
      // message dialog is placed on Layer2.
      case State.LINE_ERROR_MESSAGE_INIT:
        soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
        soundManager.PlaySeVo(SeVoId.SE_NG);
        twitterFade.Close();
        EnqueueWait(twitterFade);
        systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer2");
        systemDialog.SetContents(StringConst.LINE_ERROR_MESSAGE, 10, 10);
        systemDialog.SetButton(null, "SystemButtons/CloseButton", 0, (int)Button.CLOSE, ButtonEventHandler);
        systemDialog.Open();
        EnqueueWait(systemDialog);

        SetNextState(State.LINE_ERROR_MESSAGE);
        break;

      case State.LINE_ERROR_MESSAGE:
        switch (touched) {
          case Button.CLOSE:
            soundManager.PlaySeVo(SeVoId.SE_CLOSE);
            twitterFade.Open(true);
            EnqueueWait(twitterFade);
            systemDialog.Close();
            EnqueueWait(systemDialog);
            SetNextState(State.LINE_ERROR_MESSAGE_FINISH);
            break;
        }
        break;

      case State.LINE_ERROR_MESSAGE_FINISH:
        Utils.Destroy(systemDialog);
        SetNextState(State.SHOW_DIALOG);
        break;

      case State.CHANGE_SCENE_INIT:
        // Closes the scene fade, then chooses with Utils.random between the exit ad steps and
        // going straight to CHANGE_SCENE.
        sceneFade.Close();
        EnqueueWait(sceneFade);
        if (Utils.random.Next(100) < 100) {
          SetNextState(State.EXIT_AD_API_INIT);
        } else {
          SetNextState(State.CHANGE_SCENE);
        }
        break;

      case State.CHANGE_SCENE:
        // Hands nextScene, set by MainMenuEventHandler or by BACK, to sceneManager.
        sceneManager.ChangeScene(nextScene);
        break;

      // Ad from adManager, reached when the exit ad API request ends in a state other than IDLE.
      case State.EXIT_AD:
        adManager.ShowExitAd();
        SetNextState(State.CHANGE_SCENE);
        break;

      case State.EXIT_AD_API_INIT:
        dialogFade.Close();
        EnqueueWait(dialogFade);
        SetNextState(State.EXIT_AD_API_INIT_2);
        break;

      // Starts the network animation and the exit ad request; EXIT_AD_API polls until the request
      // stops CONNECTING.
      case State.EXIT_AD_API_INIT_2:
        networkManager.StartNetworkAnime();
        exitAdAPIManager.GetExitAd();
        SetNextState(State.EXIT_AD_API);
        break;

      case State.EXIT_AD_API:
        // IDLE shows the API's ad; any other state that is not CONNECTING falls back to EXIT_AD.
        // Both paths end in CHANGE_SCENE.
        if (exitAdAPIManager.networkState != ExitAdAPIManager.NetworkState.CONNECTING) {
          networkManager.FinishNetworkAnime();
          if (exitAdAPIManager.networkState == ExitAdAPIManager.NetworkState.IDLE) {
            exitAdAPIManager.ShowExitAd();
            SetNextState(State.CHANGE_SCENE);
          } else {
            SetNextState(State.EXIT_AD);
          }
        }
        break;
    }
  }

  /// <summary>
  /// Clears touched after the base post-processing, so a press is acted on in one Proc pass only.
  /// </summary>
  protected override void PostProc() {
    base.PostProc();
    touched = Button.NONE;
  }

  /// <summary>
  /// Applies to all five list pages, including the ones off screen.
  /// </summary>
  private void SetListPagesCollidersEnabled(bool enabled) {
    foreach (GuideBookPage listPage in listPages) {
      listPage.SetCollidersEnabled(enabled);
    }
  }

  /// <summary>
  /// Rounds the table length up to whole pages of six. Example: 13 ids give 13 / 6 = 2, plus 1 for
  /// the remainder, so 3; 12 ids give 2. An empty table gives 0, and the % totalPageNum used in
  /// paging then throws DivideByZeroException.
  /// </summary>
  private int GetTotalPageNum() {
    int itemNum = dataManager.GetGuideBookInfo(guideBookMenuId).GetOyajiIdTable().Length;
    int totalPageNum = itemNum / 6;
    if (itemNum % 6 != 0) {
      totalPageNum++;
    }
    return totalPageNum;
  }

  /// <summary>
  /// Called after the list has scrolled a page toward later pages. currentPageNo advances with wrap
  /// (2 of 3 gives (2 + 1) % 3 = 0), the leftmost page is destroyed, and the rest move one slot and
  /// one page width left. A new page at offset +2 fills slot 4. Moving the target one page right
  /// cancels the pages' move, so their on-screen positions do not change.
  /// </summary>
  private void ShiftListPageToLeft() {
    currentPageNo = (currentPageNo + 1) % totalPageNum;
    pageInfo.currentPangNum.SetNumber(currentPageNo + 1);
    Utils.Destroy(listPages[0]);
    listPages[0] = listPages[1]; listPages[0].transform.Translate(-listScroller.pageSize, 0, 0);
    listPages[1] = listPages[2]; listPages[1].transform.Translate(-listScroller.pageSize, 0, 0);
    listPages[2] = listPages[3]; listPages[2].transform.Translate(-listScroller.pageSize, 0, 0);
    listPages[3] = listPages[4]; listPages[3].transform.Translate(-listScroller.pageSize, 0, 0);
    listPages[4] = CreateNextPage(currentPageNo, totalPageNum, 2);
    listScroller.target.Translate(+listScroller.pageSize, 0, 0);
  }

  /// <summary>
  /// Reverse of ShiftListPageToLeft: currentPageNo goes back with wrap, so 0 of 3 gives (0 - 1 + 3)
  /// % 3 = 2. Slot 4 is destroyed, the others move right, and slot 0 is rebuilt at offset -2.
  /// </summary>
  private void ShiftListPageToRight() {
    currentPageNo = (currentPageNo - 1 + totalPageNum) % totalPageNum;
    pageInfo.currentPangNum.SetNumber(currentPageNo + 1);
    Utils.Destroy(listPages[4]);
    listPages[4] = listPages[3]; listPages[4].transform.Translate(+listScroller.pageSize, 0, 0);
    listPages[3] = listPages[2]; listPages[3].transform.Translate(+listScroller.pageSize, 0, 0);
    listPages[2] = listPages[1]; listPages[2].transform.Translate(+listScroller.pageSize, 0, 0);
    listPages[1] = listPages[0]; listPages[1].transform.Translate(+listScroller.pageSize, 0, 0);
    listPages[0] = CreatePrevPage(currentPageNo, totalPageNum, 2);
    listScroller.target.Translate(-listScroller.pageSize, 0, 0);
  }

  /// <summary>
  /// Dialog version over three slots: selectedOyajiId moves to the next unlocked id, slot 0 is
  /// destroyed, and slots 1 and 2 move left. A new next page is built from the new id, and the
  /// target moves one page right to compensate.
  /// </summary>
  private void ShiftDialogPageToLeft() {
    int index = unlockedIdList.IndexOf(selectedOyajiId);
    selectedOyajiId = unlockedIdList[(index + 1) % unlockedIdList.Count];
    Utils.Destroy(dialogPages[0]);
    dialogPages[0] = dialogPages[1]; dialogPages[0].transform.Translate(-dialogScroller.pageSize, 0, 0);
    dialogPages[1] = dialogPages[2]; dialogPages[1].transform.Translate(-dialogScroller.pageSize, 0, 0);
    dialogPages[2] = CreateNextDialogPage(selectedOyajiId);
    dialogScroller.target.Translate(+dialogScroller.pageSize, 0, 0);
  }

  /// <summary>
  /// Moves selectedOyajiId to the previous unlocked id, wrapping from index 0 to the last, then
  /// rebuilds slot 0 from it after shifting the other two pages right.
  /// </summary>
  private void ShiftDialogPageToRight() {
    int index = unlockedIdList.IndexOf(selectedOyajiId);
    selectedOyajiId = unlockedIdList[(index - 1 + unlockedIdList.Count) % unlockedIdList.Count];
    Utils.Destroy(dialogPages[2]);
    dialogPages[2] = dialogPages[1]; dialogPages[2].transform.Translate(+dialogScroller.pageSize, 0, 0);
    dialogPages[1] = dialogPages[0]; dialogPages[1].transform.Translate(+dialogScroller.pageSize, 0, 0);
    dialogPages[0] = CreatePrevDialogPage(selectedOyajiId);
    dialogScroller.target.Translate(-dialogScroller.pageSize, 0, 0);
  }
}
