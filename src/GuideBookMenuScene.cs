/*
 * Runs the guide book menu as a state machine: a wrapping, paged list shown through a carousel of
 * exactly three page objects (previous, current, next) parented under the scroller's target. Init
 * builds every object, registers the event handlers and creates the three pages around
 * currentPageNo. The handlers only record input into touched, selectedGuideBookMenuId or
 * nextScene. Proc reads these in MAIN, shifting the carousel when a scroll lands one page off
 * centre and starting scene changes. PostProc clears touched, so a recorded press has to be read
 * by Proc before PostProc runs.
 */
using System;
using UnityEngine;

/// <summary>
/// 「ずかん」メニューシーン.
/// </summary>
public class GuideBookMenuScene : AbstractScene
{
	/// <summary>
	/// 押されたボタンの種別.
	/// </summary>
	private enum Button
	{
		/// <summary>
		/// NONE means no press is pending; GestureEventHandler ignores flicks unless touched is
		/// NONE.
		/// </summary>
		NONE,
		/// <summary>
		/// ITEM comes from PageEventHandler; only LEFT and RIGHT are given to ButtonObject ids.
		/// </summary>
		ITEM,
		LEFT,
		RIGHT,
	}
	
	/// <summary>
	/// シーンのステート
	/// </summary>
	private enum State
	{
		INIT,
		FADE_OPEN,
		MAIN_INIT,
		MAIN,
		CHANGE_SCENE_INIT,
		CHANGE_SCENE,
	}

	/// <summary>
	/// The arrows mirror each other: the left one at x 38, the right one at gameScreen.requireWidth
	/// minus 38.
	/// </summary>
	private const float ARROW_POS_X = 38.0f;
	private const float ARROW_POS_Y = -375.5f;
	private const float PAGE_INFO_POS_Y = -510.0f;

	private GameData gameData;
	private FadeObject sceneFade;
	private MainMenu mainMenu;
	private PageScrollObject scroller;
	/// <summary>
	/// Holds exactly three pages: [0] at -pageSize, [1] at 0 and [2] at +pageSize relative to
	/// scroller.target. ShiftPageToLeft and ShiftPageToRight keep that layout.
	/// </summary>
	private GuideBookMenuPage[] pages;
	private PageInfo pageInfo;
	private Button touched;
	private AbstractScene nextScene;

	/// <summary>
	/// Zero-based and wrapped modulo totalPageNum; a negative value from the constructor is
	/// replaced in Init.
	/// </summary>
	private int currentPageNo;
	private int totalPageNum;
	/// <summary>
	/// Set by PageEventHandler together with touched = ITEM, and read in MAIN.
	/// </summary>
	private int selectedGuideBookMenuId;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="pageNo">ページNo.</param>
	public GuideBookMenuScene(int pageNo)
	{
		// Init replaces a negative pageNo with the page that holds the first new entry.
		currentPageNo = pageNo;
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	protected override void Init()
	{
		debugStep = 100000;

		// セーブデータの取得
		gameData = dataManager.gameData;

		// フェード
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		// The fade starts fully closed, so nothing shows until FADE_OPEN opens it.
		sceneFade.CloseImmediately();
		StackAutoRelease(sceneFade);

		debugStep++;

		GameObject titleObj = Utils.InstantiatePrefab("SceneTitles/GuideBookSceneTitle", "Layers/Layer8");
		StackAutoRelease(titleObj);

		debugStep++;

		// メインメニュー
		mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(new MainMenu.EventHandler(MainMenuEventHandler));
		mainMenu.SetPage(MainMenu.Page.GUIDE_BOOK);
		StackAutoRelease(mainMenu);

		debugStep++;

		// 背景
		GameObject bgObj = Utils.InstantiatePrefab("Bg/BookShelfBg", "Layers/Layer15");
		bgObj.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_bookshelf_00.img");
		StackAutoRelease(bgObj);

		debugStep++;

		// ページタイトル
		GameObject pageTitleObj = Utils.InstantiatePrefab("GuideBookMenuScene/GuideBookMenuTitle", "Layers/Layer10");
		StackAutoRelease(pageTitleObj);

		debugStep++;

		// スクローラ
		scroller = Utils.InstantiatePrefabComponent<PageScrollObject>("GuideBookMenuScene/GuideBookMenuScroller", "Layers/Layer9");
		// The scroller gets two handlers: scroll start disables the page colliders and a finished
		// page scroll enables them again.
		scroller.RegisterEventHandler(new ScrollObject.EventHandler(ScrollEventHandler));
		scroller.RegisterEventHandler(new PageScrollObject.EventHandler(PageScrollEventHandler));
		StackAutoRelease(scroller);

		debugStep++;
		
		// ジェスチャー
		GestureObject gesture = Utils.InstantiatePrefabComponent<GestureObject>("GuideBookMenuScene/GuideBookMenuGesture", "Layers/Layer17");
		gesture.RegisterEventHandler(new GestureObject.EventHandler(GestureEventHandler));
		StackAutoRelease(gesture);

		debugStep++;

		// ページ作成
		if (currentPageNo < 0) {
			currentPageNo = SearchNewPageNo();
		}

		totalPageNum = GetTotalPageNum();
		pages = new GuideBookMenuPage[3];

		// These need scroller already created, because the pages are parented to scroller.target
		// and offset by scroller.pageSize. For example, currentPageNo 0 of 5 pages loads pages 4,
		// 0 and 1.
		pages[0] = CreatePrevPage(currentPageNo, totalPageNum);
		pages[1] = CreatePage(currentPageNo, totalPageNum);
		pages[2] = CreateNextPage(currentPageNo, totalPageNum);

		debugStep++;

		// 左矢印ボタン
		ButtonObject leftArrow = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/LeftArrowButton", "Layers/Layer8");
		leftArrow.transform.Translate(new Vector3(ARROW_POS_X, ARROW_POS_Y, 0.0f));
		leftArrow.id = (int)Button.LEFT;
		leftArrow.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(leftArrow);

		debugStep++;

		// 右矢印ボタン
		ButtonObject rightArrow = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/RightArrowButton", "Layers/Layer8");
		rightArrow.transform.Translate(new Vector3(gameScreen.requireWidth - ARROW_POS_X, ARROW_POS_Y, 0.0f));
		rightArrow.id = (int)Button.RIGHT;
		rightArrow.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(rightArrow);

		debugStep++;

		// 現在ページインフォ
		pageInfo = Utils.InstantiatePrefabComponent<PageInfo>("Commons/PageInfo", "Layers/Layer8");
		pageInfo.transform.Translate(new Vector3(0.0f, PAGE_INFO_POS_Y, 0.0f));
		// The display is one-based, so page index 0 shows as 1.
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, false, false);
		pageInfo.totalPageNum.SetNumber(totalPageNum, 0, false, false);
		StackAutoRelease(pageInfo);

		debugStep++;

		touched = Button.NONE;
		SetNextState(State.INIT);

		debugStep++;
	}
	
	/// <summary>
	/// 左ページを作成.
	/// </summary>
	/// <returns>作成したページ</returns>
	/// <param name="pageNo">作成するページのNo</param>
	/// <param name="totalPageNum">総ページ数</param>
	private GuideBookMenuPage CreatePrevPage(int pageNo, int totalPageNum)
	{
		GuideBookMenuPage page = Utils.InstantiatePrefabComponent<GuideBookMenuPage>("GuideBookMenuScene/GuideBookMenuPage", scroller.target.transform);
		
		// Adding totalPageNum before % keeps the result non-negative, because C# % takes the sign
		// of the dividend: pageNo 0 of 5 gives (0-1+5)%5 = 4.
		int prevPageNo = (pageNo - 1 + totalPageNum) % totalPageNum;
		page.SetInfo(dataManager, prevPageNo);
		page.RegisterEventHandler(new GuideBookMenuPage.EventHandler(PageEventHandler));
		page.transform.Translate(-scroller.pageSize, 0.0f, 0.0f);
		
		return page;
	}
	
	/// <summary>
	/// 中央ページを作成.
	/// </summary>
	/// <returns>作成したページ.</returns>
	/// <param name="pageNo">作成するページのNo.</param>
	/// <param name="totalPageNum">総ページ数</param>
	private GuideBookMenuPage CreatePage(int pageNo, int totalPageNum)
	{
		GuideBookMenuPage page = Utils.InstantiatePrefabComponent<GuideBookMenuPage>("GuideBookMenuScene/GuideBookMenuPage", scroller.target.transform);
		
		page.SetInfo(dataManager, pageNo);
		page.RegisterEventHandler(new GuideBookMenuPage.EventHandler(PageEventHandler));
		
		return page;
	}
	
	/// <summary>
	/// 右ページを作成.
	/// </summary>
	/// <returns>作成したページ</returns>
	/// <param name="pageNo">作成するページのNo</param>
	/// <param name="totalPageNum">総ページ数</param>
	private GuideBookMenuPage CreateNextPage(int pageNo, int totalPageNum)
	{
		GuideBookMenuPage page = Utils.InstantiatePrefabComponent<GuideBookMenuPage>("GuideBookMenuScene/GuideBookMenuPage", scroller.target.transform);
		
		// Wraps from the last page to the first: pageNo 4 of 5 gives 0.
		int nextPageNo = (pageNo + 1) % totalPageNum;
		page.SetInfo(dataManager, nextPageNo);
		page.RegisterEventHandler(new GuideBookMenuPage.EventHandler(PageEventHandler));
		page.transform.Translate(scroller.pageSize, 0.0f, 0.0f);
		
		return page;
	}

	/// <summary>
	/// 破棄処理.
	/// </summary>
	protected override void Dispose()
	{
	}

	/// <summary>
	/// メインメニューのイベントハンドラ.
	/// </summary>
	/// <param name="nextScene">遷移先シーン</param>
	private void MainMenuEventHandler(AbstractScene nextScene)
	{
		// MAIN checks this before any input and moves to CHANGE_SCENE_INIT.
		this.nextScene = nextScene;
	}

	/// <summary>
	/// ページオブジェクトのハンドラ.
	/// </summary>
	/// <param name="id">ページのID</param>
	private void PageEventHandler(int id)
	{
		selectedGuideBookMenuId = id;
		touched = Button.ITEM;
	}
	
	/// <summary>
	/// スクロールオブジェクトのハンドラ.
	/// </summary>
	/// <param name="scrollObject">ハンドラを呼んだスクロールオブジェクト.</param>
	/// <param name="scrollEvent">スクロールイベント.</param>
	private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent)
	{
		switch (scrollEvent) {
		case ScrollObject.ScrollEvent.BEGAN:
			// Disabling the page colliders while dragging keeps a scroll from also selecting an
			// item; PageScrollEventHandler turns them back on.
			SetPagesCollidersEnabled(false);
			break;
		case ScrollObject.ScrollEvent.ENDED:
			break;
		}
	}
	
	/// <summary>
	/// ページスクロールオブジェクトのイベントハンドラ.
	/// </summary>
	/// <param name="pageNo">ページ番号.</param>
	private void PageScrollEventHandler(int pageNo)
	{
		SetPagesCollidersEnabled(true);
	}

	/// <summary>
	/// ジェスチャーイベントハンドラ.
	/// </summary>
	/// <param name="gestureObject">イベント発生元のジェスチャーオブジェクト</param>
	/// <param name="gestureEvent">発生したイベント</param>
	/// <param name="args">イベントパラメータ</param>
	public void GestureEventHandler(GestureObject gestureObject, GestureObject.GestureEvent gestureEvent, params System.Object[] args)
	{
		if (touched != Button.NONE) {
			return;
		}
		
		switch (gestureEvent) {
		case GestureObject.GestureEvent.FLICK_LEFT:
			// A left flick scrolls one page forward (+1) and a right flick one page back (-1).
			scroller.StartForceScroll(1);
			break;
		case GestureObject.GestureEvent.FLICK_RIGHT:
			scroller.StartForceScroll(-1);
			break;
		}
	}

	/// <summary>
	/// ボタンオブジェクトのイベントハンドラ.
	/// </summary>
	/// <param name="buttonObject">イベント発生元のボタンオブジェクト</param>
	/// <param name="touchEvent">発生したイベント</param>
	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		switch (touchEvent) {
		case ButtonObject.TouchEvent.ENDED:
			// The stored id is cast back to Button; Init sets only LEFT and RIGHT as ids.
			this.touched = (Button)buttonObject.id;
			break;
		}
	}

	/// <summary>
	/// ステートの処理.
	/// </summary>
	/// <param name="state">ステート</param>
	protected override void Proc(Enum state)
	{
		debugState = ((State)state).ToString();

		switch ((State)state) {
		case State.INIT:
			SetNextState(State.FADE_OPEN);
			break;
		case State.FADE_OPEN:
			// While the scene manager is unloading, the state stays FADE_OPEN and is retried on
			// the next Proc call.
			if (sceneManager.IsUnloading == false) {
		        soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
				sceneFade.Open(true);
				EnqueueWait(sceneFade);
				SetNextState(State.MAIN_INIT);
			}
			break;
		case State.MAIN_INIT:
            adManager.setBottomIconAdVisivliry(true);
			SetNextState(State.MAIN);
			// Falls straight into MAIN, so the first MAIN pass runs in this same call.
			goto case State.MAIN;
		case State.MAIN:
			// A pending scene change takes priority over any input for this pass.
			if (nextScene != null) {
				SetNextState(State.CHANGE_SCENE_INIT);
				break;
			}

			// When a page scroll sits one page off centre (GetPageNo +1 or -1), the three-page
			// window is shifted and the scroll is re-aimed at 0. Because the shift also moves
			// scroller.target by one page, the view does not jump, and there is always a loaded
			// page on each side.
			if (scroller.isPageScrolling) {
				int pageNo = scroller.GetPageNo();

				if (pageNo > 0) {
					ShiftPageToLeft();
					scroller.StartForceScroll(0);
				} else if (pageNo < 0) {
					ShiftPageToRight();
					scroller.StartForceScroll(0);
				}
			}
			
			if (scroller.isScrolling) {
				// GetPageNo is the offset from currentPageNo, and C# % can return a negative
				// value, hence the fix-up. For example, currentPageNo 0, offset -1 and 5 pages
				// give -1, then 4, so the display shows 5.
				int num = (currentPageNo + scroller.GetPageNo()) % totalPageNum;
				
				if (num < 0) {
					num += totalPageNum;
				}
				
				pageInfo.currentPangNum.SetNumber(num + 1, 0, true, false);
			}

			switch (touched) {
			case Button.ITEM:
				// State 0 only plays the NG sound and stays in the menu. State 1 marks a new
				// entry, which is rewritten to 2 and saved before the scene changes.
				int menuState = gameData.GetGuideBookMenuState(selectedGuideBookMenuId);
				if (menuState == 0) {
					// 未選択
					soundManager.PlaySeVo(SeVoId.SE_NG, false);
				} else {
					soundManager.PlaySeVo(SeVoId.SE_OK, false);
					
					if (menuState == 1) {
						// NEW
						gameData.SetGuideBookMenuState(selectedGuideBookMenuId, 2);
						gameData.Save();
						SetPageNewMarkFlg(selectedGuideBookMenuId, false);
						
						// The main menu's new mark is cleared only once no new guide book entry
						// remains.
						if (gameData.ExistNewGuideBookMenu() == false) {
							mainMenu.SetGuideNewMarkFlg(false);
						}
					}
					
					nextScene = new GuideBookScene(selectedGuideBookMenuId, currentPageNo);
					SetNextState(State.CHANGE_SCENE_INIT);
				}
				break;
			case Button.LEFT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if (scroller.isPageScrolling) {
					bool applyShift = false;
					int  currentIndex;

					// When pressed mid-scroll, the target first snaps to a whole page index: the
					// offset from the scroller divided by pageSize, truncated toward zero by the
					// int cast. If the offset is not negative, one is taken off that index and the
					// window is shifted right afterwards. The backward scroll then starts from a
					// settled page. For example, an offset of 0.5 pageSize truncates to 0, becomes
					// -1, and a right shift follows.
					if (scroller.target.position.x < 0) {
						currentIndex = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
					} else {
						currentIndex = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) - 1;
						applyShift = true;
					}
					
					scroller.MovePageImmediately(currentIndex);

					if (applyShift) {
						ShiftPageToRight();
					}
					
					scroller.StartForceScroll(-1);
				} else {
					scroller.StartForceScroll(-1);
				}
				// The colliders stay off until PageScrollEventHandler reports the page scroll
				// finished.
				SetPagesCollidersEnabled(false);
				break;
			case Button.RIGHT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if (scroller.isPageScrolling) {
					bool applyShift = false;
					int currentIndex;

					// Mirrors the LEFT case: with an offset that is not positive, one is added to
					// the truncated index and the window is shifted left.
					if (scroller.target.position.x > 0) {
						currentIndex = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
					} else {
						currentIndex = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) + 1;
						applyShift = true;
					}
					
					scroller.MovePageImmediately(currentIndex);

					if (applyShift) {
						ShiftPageToLeft();
					}
					
					scroller.StartForceScroll(1);
				} else {
					scroller.StartForceScroll(1);
				}
				SetPagesCollidersEnabled(false);
				break;
			}
			break;
		case State.CHANGE_SCENE_INIT:
			// Closes the fade and waits for it; CHANGE_SCENE then hands nextScene to the scene
			// manager.
			sceneFade.Close();
			EnqueueWait(sceneFade);
            adManager.setBottomIconAdVisivliry(false);
			SetNextState(State.CHANGE_SCENE);
			break;
		case State.CHANGE_SCENE:
            adManager.setBottomIconAdVisivliry(false);
			sceneManager.ChangeScene(nextScene);
			break;
		}
	}

	/// <summary>
	/// ポストプロセス.
	/// </summary>
	protected override void PostProc()
	{
		base.PostProc();

		// Any press not handled by this pass is dropped.
		touched = Button.NONE;
	}

	/// <summary>
	/// ページのコライダーの有効状態を設定.
	/// </summary>
	/// <param name="enabled">コライダーを有効にする場合は<c>true</c></param>
	private void SetPagesCollidersEnabled(bool enabled)
	{
		foreach (GuideBookMenuPage page in pages) {
			page.SetCollidersEnabled(enabled);
		}
	}

	/// <summary>
	/// 新規ページ番号を取得.
	/// </summary>
	/// <returns>新規ページ番号</returns>
	private int SearchNewPageNo()
	{
		// Entry ids are one-based (i + 1), with four entries per page, so the first id in state 1
		// gives page i / 4. For example, id 9 gives i = 8 and page 2. If no entry is in state 1,
		// the result is page 0.
		int num = dataManager.GetGuideBookInfoNum();
		for (int i = 0; i < num; i++) {
			if (gameData.GetGuideBookMenuState(i + 1) == 1) {
				return i / 4;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// 総ページ数を取得.
	/// </summary>
	/// <returns>総ページ数.</returns>
	private int GetTotalPageNum()
	{
		// One is taken off the entry count, which is then divided by 4 rounding up: 10 entries
		// give 9, which is 2 remainder 1, so 3 pages.
		int num = dataManager.GetGuideBookInfoNum();
		num--;
		int totalPageNum = num / 4;
		
		if (num % 4 != 0) {
			totalPageNum++;
		}
		
		return totalPageNum;
	}
	
	/// <summary>
	/// ページを1ページ分左に移動させる.
	/// </summary>
	private void ShiftPageToLeft()
	{
		// Advances one page. The old previous page is destroyed, the other two slide one pageSize
		// left and a new next page is built. The target then moves right by pageSize, so the
		// visible page stays where it was.
		currentPageNo = (currentPageNo + 1) % totalPageNum;
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, false, false);
		
		Utils.Destroy(pages[0]);

		pages[0] = pages[1];
		pages[0].transform.Translate(-scroller.pageSize, 0.0f, 0.0f);
		pages[1] = pages[2];
		pages[1].transform.Translate(-scroller.pageSize, 0.0f, 0.0f);
		pages[2] = CreateNextPage(currentPageNo, totalPageNum);

		scroller.target.Translate(scroller.pageSize, 0.0f, 0.0f);
	}
	
	/// <summary>
	/// ページを1ページ分右に移動させる.
	/// </summary>
	private void ShiftPageToRight()
	{
		// Mirror of ShiftPageToLeft: the next page is destroyed, the other two slide right, a new
		// previous page is built and the target moves left.
		currentPageNo = (currentPageNo - 1 + totalPageNum) % totalPageNum;
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, false, false);
		
		Utils.Destroy(pages[2]);

		pages[2] = pages[1];
		pages[2].transform.Translate(scroller.pageSize, 0.0f, 0.0f);
		pages[1] = pages[0];
		pages[1].transform.Translate(scroller.pageSize, 0.0f, 0.0f);
		pages[0] = CreatePrevPage(currentPageNo, totalPageNum);

		scroller.target.Translate(-scroller.pageSize, 0.0f, 0.0f);
	}
	
	/// <summary>
	/// 新規を示すマークのフラグを設定.
	/// </summary>
	/// <param name="id">図鑑ID</param>
	/// <param name="enabled">表示する場合は<c>true</c></param>
	private void SetPageNewMarkFlg(int id, bool enabled)
	{
		foreach (GuideBookMenuPage page in pages) {
			// A negative index means this id is not on the page, so that page is skipped.
			int index = page.GetNewMarkIndex(id);
			if (index >= 0) {
				page.SetNewMarkFlg(index, enabled);
			}
		}
	}
}
