/*
 * Runs the kit shop screen, where the player browses cage, floor and tree kits six per page, buys
 * them with points and switches the one in use. Init builds the UI and a three-page ring
 * (previous, current, next) under the scroller. Proc is then called each frame as a state machine
 * that reads the single `touched` input set by the event handlers, and PostProc clears it. Most
 * dialogs follow an INIT, wait, FINAL pattern, and every path returns to MAIN_INIT. Kit choices go
 * through a download step: files are requested one by one through the INetworkClient callbacks and
 * unpacked, and the choice is saved to gameData.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/// <summary>部品作成画面</summary>
public class KitShopScene : AbstractScene, INetworkClient {
	/// <summary>矢印画像座標</summary>
	private const float ARROW_POS_X = 38f;
	private const float ARROW_POS_Y = -380f;

	/// <summary>スクローラー座標</summary>
	private const float SCROLLER_POS_Y = -215f;

	/// <summary>ページ番号座標</summary>
	private const float PAGE_INFO_POS_Y = -523;

	/// <summary>所持ポイント座標</summary>
	private const float POINT_LABEL_POS_Y = -606f;
	/// <summary>もどるボタン座標</summary>
	private const float BACK_BUTTON_POS_X = 500f - 103f;
	private const float BACK_BUTTON_POS_Y = -602f;

	/// <summary>入力</summary>
	/// <remarks>入力の型</remarks>
	private enum Button {
		/// <summary>NONE</summary>
		NONE,
		/// <summary>ITEM</summary>
		ITEM,
		/// <summary>LEFT</summary>
		LEFT,
		/// <summary>RIGHT</summary>
		RIGHT,
		/// <summary>BUY</summary>
		BUY,
		/// <summary>YES</summary>
		YES,
		/// <summary>NO</summary>
		NO,
		/// <summary>CLOSE</summary>
		CLOSE,
		/// <summary>USE</summary>
		USE,
		/// <summary>BACK</summary>
		BACK,
		/// <summary>NEXT</summary>
		NEXT
	}

	/// <summary>ステート</summary>
	/// <remarks>初期化=>フェードイン=>メイン=>フェードアウト</remarks>
	private enum State {
		/// <summary>INIT</summary>
		INIT,
		/// <summary>FADE_OPEN</summary>
		FADE_OPEN,
		/// <summary>MAIN_INIT</summary>
		MAIN_INIT, 
		/// <summary>MAIN</summary>
		MAIN,
		/// <summary>CURRENT_KIT_MESSAGE_INIT</summary>
		CURRENT_KIT_MESSAGE_INIT,
		/// <summary>CURRENT_KIT_MESSAGE</summary>
		CURRENT_KIT_MESSAGE,
		/// <summary>CURRENT_KIT_MESSAGE_FINAL</summary>
		CURRENT_KIT_MESSAGE_FINAL,
		/// <summary>BUY_KIT_CONFIRM_INIT</summary>
		BUY_KIT_CONFIRM_INIT,
		/// <summary>BUY_KIT_CONFIRM</summary>
		BUY_KIT_CONFIRM,
		/// <summary>BUY_KIT_CONFIRM_FINAL</summary>
		BUY_KIT_CONFIRM_FINAL,
		/// <summary>NO_POINT_MESSAGE_INIT</summary>
		NO_POINT_MESSAGE_INIT,
		/// <summary>NO_POINT_MESSAGE</summary>
		NO_POINT_MESSAGE,
		/// <summary>NO_POINT_MESSAGE_FINAL</summary>
		NO_POINT_MESSAGE_FINAL,
		/// <summary>USE_BOUGHT_KIT_CONFIRM_INIT</summary>
		USE_BOUGHT_KIT_CONFIRM_INIT,
		/// <summary>USE_BOUGHT_KIT_CONFIRM</summary>
		USE_BOUGHT_KIT_CONFIRM,
		/// <summary>USE_BOUGHT_KIT_CONFIRM_FINAL</summary>
		USE_BOUGHT_KIT_CONFIRM_FINAL,
		/// <summary>USE_KIT_CONFIRM_INIT</summary>
		USE_KIT_CONFIRM_INIT,
		/// <summary>USE_KIT_CONFIRM</summary>
		USE_KIT_CONFIRM,
		/// <summary>USE_KIT_CONFIRM_FINAL</summary>
		USE_KIT_CONFIRM_FINAL,
		/// <summary>DOWNLOAD_CONFIRM_INIT</summary>
		DOWNLOAD_CONFIRM_INIT,
		/// <summary>DOWNLOAD_CONFIRM</summary>
		DOWNLOAD_CONFIRM,
		/// <summary>DOWNLOAD_CONFIRM_FINAL</summary>
		DOWNLOAD_CONFIRM_FINAL,
		/// <summary>DOWNLOAD_OYAJI_INIT</summary>
		DOWNLOAD_OYAJI_INIT,
		/// <summary>DOWNLOAD_OYAJI_INIT_2</summary>
		DOWNLOAD_OYAJI_INIT_2,
		/// <summary>DOWNLOAD_OYAJI</summary>
		DOWNLOAD_OYAJI,
		/// <summary>DOWNLOAD_OYAJI_FINAL</summary>
		DOWNLOAD_OYAJI_FINAL,
		/// <summary>DOWNLOAD_RETRY_CONFIRM_INIT</summary>
		DOWNLOAD_RETRY_CONFIRM_INIT,
		/// <summary>DOWNLOAD_RETRY_CONFIRM</summary>
		DOWNLOAD_RETRY_CONFIRM,
		/// <summary>DOWNLOAD_RETRY_CONFIRM_RETRY</summary>
		DOWNLOAD_RETRY_CONFIRM_RETRY,
		/// <summary>DOWNLOAD_RETRY_CONFIRM_CANCEL</summary>
		DOWNLOAD_RETRY_CONFIRM_CANCEL,
		/// <summary>FULL_STORAGE_MESSAGE_INIT</summary>
		FULL_STORAGE_MESSAGE_INIT,
		/// <summary>FULL_STORAGE_MESSAGE</summary>
		FULL_STORAGE_MESSAGE,
		/// <summary>FULL_STORAGE_MESSAGE_FINAL</summary>
		FULL_STORAGE_MESSAGE_FINAL,
		/// <summary>CHANGE_CAGE_CONFIRM_INIT</summary>
		CHANGE_CAGE_CONFIRM_INIT,
		/// <summary>CHANGE_CAGE_CONFIRM</summary>
		CHANGE_CAGE_CONFIRM,
		/// <summary>CHANGE_CAGE_CONFIRM_FINAL</summary>
		CHANGE_CAGE_CONFIRM_FINAL,
		/// <summary>UNLOCK_GUIDE_BOOK_MENU_MESSAGE_INIT</summary>
		UNLOCK_GUIDE_BOOK_MENU_MESSAGE_INIT,
		/// <summary>UNLOCK_GUIDE_BOOK_MENU_MESSAGE</summary>
		UNLOCK_GUIDE_BOOK_MENU_MESSAGE,
		/// <summary>UNLOCK_GUIDE_BOOK_MENU_MESSAGE_FINAL</summary>
		UNLOCK_GUIDE_BOOK_MENU_MESSAGE_FINAL,
		/// <summary>TREE_TUTORIAL_MESSAGE_1_INIT</summary>
		TREE_TUTORIAL_MESSAGE_1_INIT,
		/// <summary>TREE_TUTORIAL_MESSAGE_1</summary>
		TREE_TUTORIAL_MESSAGE_1,
		/// <summary>TREE_TUTORIAL_MESSAGE_1_FINAL</summary>
		TREE_TUTORIAL_MESSAGE_1_FINAL,
		/// <summary>TREE_TUTORIAL_MESSAGE_2_INIT</summary>
		TREE_TUTORIAL_MESSAGE_2_INIT,
		/// <summary>TREE_TUTORIAL_MESSAGE_2</summary>
		TREE_TUTORIAL_MESSAGE_2,
		/// <summary>TREE_TUTORIAL_MESSAGE_2_FINAL</summary>
		TREE_TUTORIAL_MESSAGE_2_FINAL,
		/// <summary>CHANGE_SCENE_INIT</summary>
		CHANGE_SCENE_INIT,
		/// <summary>CHANGE_SCENE</summary>
		CHANGE_SCENE
	}

	/// <summary>チュートリアルフラグ</summary>
	private bool isTutorial;

	/// <summary>ゲームデータ</summary>
	private GameData gameData;

	/// <summary>シーンフェード</summary>
	private FadeObject sceneFade;

	/// <summary>メインメニュー</summary>
	private MainMenu mainMenu;
	
	/// <summary>タブメニュー</summary>
	private TabMenu tabMenu;
	
	/// <summary>スクローラー</summary>
	private PageScrollObject scroller;
	
	/// <summary>ページ</summary>
	private KitPage[] pages;

	/// <summary>ページ情報</summary>
	private PageInfo pageInfo;
	
	/// <summary>所持ポイント</summary>
	private PointLabel pointLabel;

	/// <summary>ダイアログフェード</summary>
	private FadeObject dialogFade;

	/// <summary>確認ダイアログ</summary>
	private SystemDialog systemDialog;

	/// <summary>入力</summary>
	private Button touched;

	/// <summary>次のシーン</summary>
	private AbstractScene nextScene;
	
	/// <summary>タイプ</summary>
	private int type;
	
	/// <summary>次のタイプ</summary>
	private int nextType;

	/// <summary>現在のページ</summary>
	private int currentPageNo;

	/// <summary>総ページ数</summary>
	private int totalPageNum;
	
	/// <summary>選択ID</summary>
	private int selectedKitId;

	/// <summary>チュートリアルダイアログ</summary>
	private TutorialDialog tutorialDialog;

	/// <summary>チュートリアルカーソル</summary>
	private TutorialCursor tutorialCursor;

	/// <summary>ダウンロードファイル</summary>
	private Queue<string> downloadFileQueue;

	/// <summary>現在のダウンロードファイル</summary>
	private string currentDownloadFile;

	/// <summary>総ダウンロード数</summary>
	private int totalDownloadNum;

	/// <summary>ストレージの空き容量が足りないエラーが発生したかどうか</summary>
	private bool isFullStorage;

	/// <summary>コンストラクタ</summary>
	/// <param name="isTutorial">チュートリアルフラグ</param>
	public KitShopScene(bool isTutorial) {
		// Only stores the flag; all setup happens in Init, which reads it to force the tree tab,
		// page 0 and locked input.
		this.isTutorial = isTutorial;
	}

	///////////////////////////////////////////////////////////////////////////////
	////      ネットワークコールバック      ///////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////
	/// <summary>リクエストデータ書込み</summary>
	/// <param name="requestCommand">リクエストコマンド</param>
	/// <param name="dout">データ出力ストリーム</param>
	void INetworkClient.Write(int requestCommand, DataOutputStream dout) {
		// Command 102010 is the file request started in DOWNLOAD_OYAJI_INIT_2, so
		// currentDownloadFile must already hold the dequeued name, with ".bin" added outside the
		// editor.
		switch (requestCommand) {
		case 102010:
			dout.WriteUTF8(currentDownloadFile, true);
			break;
		}
	}

	/// <summary>データ読込み</summary>
	/// <param name="responseTag">レスポンスタグ</param>
	/// <param name="din">データ入力ストリーム</param>
	/// <returns>true：成功、false：失敗</returns>
	bool INetworkClient.Read(int responseTag, DataInputStream din) {
		// Only response 202010 is handled. Any other tag returns false, as does a failed save.
		switch (responseTag) {
		case 202010: {
			// The payload is an int byte count followed by that many bytes, read in that order.
			int fileSize = din.ReadInt(true);
			byte[] fileData = din.ReadBytes(fileSize, false);
			// Writes the bytes under the same name that was requested. If the save fails,
			// isFullStorage tells DOWNLOAD_OYAJI to show the storage message rather than the retry
			// dialog.
			if (Utils.SaveLocalFile(currentDownloadFile, fileData)) {
				return true;
			} else {
				// ストレージ空き容量オーバーエラー
				isFullStorage = true;
			}
			break;
		}
		}
		return false;
	}

	/// <summary>初期化イベント</summary>
	protected override void Init() {
		// debugStep starts at 50000 and goes up by one after each setup block below.
		debugStep = 50000;

		// Registers this scene with the network manager so its Write/Read callbacks receive the
		// kit download traffic.
		networkManager.SetClient(this);
		gameData = dataManager.gameData;
		debugStep++;

		// Starts fully closed; FADE_OPEN opens it once the previous scene has unloaded.
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		sceneFade.CloseImmediately();
		// Objects passed to StackAutoRelease are not destroyed in Dispose, which destroys only
		// systemDialog.
		StackAutoRelease(sceneFade);
		debugStep++;
		
		GameObject sceneTitle = Utils.InstantiatePrefab("SceneTitles/LaboratorySceneTitle", "Layers/Layer8");
		StackAutoRelease(sceneTitle);
		debugStep++;

		mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(MainMenuEventHandler);
		mainMenu.SetPage(MainMenu.Page.LABORATORY);
		StackAutoRelease(mainMenu);
		debugStep++;

		GameObject bg = Utils.InstantiatePrefab("Bg/LaboratoryBg", "Layers/Layer15");
		// Replaces the prefab's texture with one loaded from an image file at runtime.
		bg.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_labo_01.img");
		StackAutoRelease(bg);
		debugStep++;

		GameObject sceneMenu = Utils.InstantiatePrefab("KitShopScene/KitShopTitle", "Layers/Layer10");
		StackAutoRelease(sceneMenu);
		debugStep++;

		GameObject itemWindow = Utils.InstantiatePrefab("Commons/ItemWindowWithTab", "Layers/Layer10");
		StackAutoRelease(itemWindow);
		debugStep++;

		// The tutorial always opens on tab 2, the tree kits. Otherwise the first tab holding a kit
		// in state 1 is chosen.
		if (isTutorial) {
			type = nextType = 2;
		} else {
			// type and nextType start equal so the first MAIN frame does not rebuild the pages; a
			// tab touch later changes only nextType.
			type = nextType = SearchNewKitPageType();
		}
		debugStep++;

		tabMenu = Utils.InstantiatePrefabComponent<TabMenu>("KitShopScene/KitTabMenu", "Layers/Layer9");
		tabMenu.SetInfo(soundManager);
		tabMenu.RegisterCollectEventHandler(TabMenuEventHandler);
		tabMenu.SetCursorPos(type);
		// New marks for tabs 0, 1 and 2 follow the same order as type: cage, floor, tree.
		tabMenu.SetNewMarkFlg(0, gameData.ExistNewCageKit());
		tabMenu.SetNewMarkFlg(1, gameData.ExistNewFloorKit());
		tabMenu.SetNewMarkFlg(2, gameData.ExistNewTreeKit());
		StackAutoRelease(tabMenu);
		debugStep++;

		scroller = Utils.InstantiatePrefabComponent<PageScrollObject>("Commons/ItemScroller", "Layers/Layer9");
		// Two handlers are registered: one gets scroll begin/end events and the other gets
		// page-change events. Together they toggle the page colliders during a swipe.
		scroller.RegisterEventHandler(ScrollEventHandler);
		scroller.RegisterEventHandler(PageScrollEventHandler);
		scroller.transform.Translate(0, SCROLLER_POS_Y, 0);
		StackAutoRelease(scroller);
		debugStep++;

		// The gesture object sits at the scroller's height so flicks over the item area are turned
		// into forced scrolls.
		GestureObject gesture = Utils.InstantiatePrefabComponent<GestureObject>("Commons/ItemGesture", "Layers/Layer17");
		gesture.RegisterEventHandler(GestureEventHandler);
		gesture.transform.Translate(0, SCROLLER_POS_Y, 0);
		StackAutoRelease(gesture);
		debugStep++;
		
		if (isTutorial) {
			currentPageNo = 0;
		} else {
			// Opens on the page holding the first new kit. For example, new kit id 8 gives page
			// 8/6 = 1.
			currentPageNo = SearchNewKitPageNo(type);
		}
		// Ceiling of item count / 6; both CreatePrevPage and CreateNextPage use it as a modulo
		// divisor.
		totalPageNum = GetTotalPageNum(type);
		debugStep++;

		// Ring of three pages: [0] sits one pageSize left, [1] is the visible page, [2] sits one
		// pageSize right. ShiftPageToLeft/Right keep this order.
		pages = new KitPage[3];
		pages[0] = CreatePrevPage(type, currentPageNo, totalPageNum);
		pages[1] = CreatePage(type, currentPageNo, totalPageNum);
		pages[2] = CreateNextPage(type, currentPageNo, totalPageNum);
		debugStep++;
		
		// 矢印
		ButtonObject leftButton = Utils.InstantiatePrefabComponent< ButtonObject>("SystemButtons/LeftArrowButton", "Layers/Layer8");
		leftButton.transform.Translate(ARROW_POS_X, ARROW_POS_Y, 0f);
		leftButton.id = (int)Button.LEFT;
		leftButton.RegisterEventHandler(ButtonEventHandler);
		StackAutoRelease(leftButton);
		debugStep++;
		
		ButtonObject rightButton = Utils.InstantiatePrefabComponent< ButtonObject>("SystemButtons/RightArrowButton", "Layers/Layer8");
		// Right arrow is mirrored from the left one by measuring ARROW_POS_X from the far edge of
		// the required screen width.
		rightButton.transform.Translate(gameScreen.requireWidth - ARROW_POS_X, ARROW_POS_Y, 0f);
		rightButton.id = (int)Button.RIGHT;
		rightButton.RegisterEventHandler(ButtonEventHandler);
		StackAutoRelease(rightButton);
		debugStep++;

		pageInfo = Utils.InstantiatePrefabComponent<PageInfo>("Commons/PageInfo", "Layers/Layer8");
		pageInfo.transform.Translate(0, PAGE_INFO_POS_Y, 0);
		// Page numbers are stored 0-based and shown 1-based.
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, false, false);
		pageInfo.totalPageNum.SetNumber(totalPageNum, 0, false, false);
		StackAutoRelease(pageInfo);
		debugStep++;

		pointLabel = Utils.InstantiatePrefabComponent<PointLabel>("Commons/PointLabel", "Layers/Layer8");
		pointLabel.SetInfo(gameData.point);
		pointLabel.transform.Translate(0, POINT_LABEL_POS_Y, 0);
		StackAutoRelease(pointLabel);
		debugStep++;

		ButtonObject backButton = Utils.InstantiatePrefabComponent< ButtonObject>("SystemButtons/BackButton", "Layers/Layer8");
		backButton.transform.Translate(BACK_BUTTON_POS_X, BACK_BUTTON_POS_Y, 0f);
		backButton.id = (int)Button.BACK;
		backButton.RegisterEventHandler(ButtonEventHandler);
		StackAutoRelease(backButton);
		debugStep++;

		// In the tutorial every input is locked except slot 0 of the visible page, so the only
		// possible touch is the first kit.
		if (isTutorial) {
			// Passing false enables the menu's interceptors, which is how the main menu is
			// blocked.
			SetMainMenuColliderEnabled(false);
			Utils.SetCollidersEnabled(tabMenu.transform, false);
			Utils.SetCollidersEnabled(scroller.transform, false);
			Utils.SetCollidersEnabled(gesture.transform, false);
			Utils.SetCollidersEnabled(leftButton.transform, false);
			Utils.SetCollidersEnabled(rightButton.transform, false);
			Utils.SetCollidersEnabled(backButton.transform, false);
			pages[1].SetColliderEnabled(0, true);
		}
		debugStep++;

		dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
		StackAutoRelease(dialogFade);
		debugStep++;

		// touched is cleared here and by PostProc every frame, so Proc sees at most one input per
		// frame.
		touched = Button.NONE;
		SetNextState(State.INIT);
		debugStep++;
	}

	/// <summary>新キットの存在するページタイプ取得</summary>
	/// <returns>新キットの存在するページタイプ</returns>
	private int SearchNewKitPageType() {
		// Checks cage, then floor, then tree kits and returns the first type with any kit in state
		// 1. Returns 0 (cage) when none qualify.
		int cageNum = dataManager.GetCageInfoNum();
		for(int i = 0; i < cageNum; ++i) {
			if(gameData.GetCageKitState(i) == 1) {
				return 0;
			}
		}
		int floorNum = dataManager.GetFloorInfoNum();
		for(int i = 0; i < floorNum; ++i) {
			if(gameData.GetFloorKitState(i) == 1) {
				return 1;
			}
		}
		int treeNum = dataManager.GetTreeInfoNum();
		for(int i = 0; i < treeNum; ++i) {
			if(gameData.GetTreeKitState(i) == 1) {
				return 2;
			}
		}
		return 0;
	}
	
	/// <summary>新キットの存在するページ番号取得</summary>
	/// <returns>新キットの存在するページ番号</returns>
	private int SearchNewKitPageNo(int type) {
		// Same per-type count as GetTotalPageNum, so the page index found below always fits inside
		// totalPageNum.
		int num;
		if(type == 0) {
			num = dataManager.GetCageInfoNum();
		} else if(type == 1) {
			num = dataManager.GetFloorInfoNum();
		} else {
			num = dataManager.GetTreeInfoNum();
		}
		for(int i = 0; i < num; ++i) {
			if(type == 0) {
				if(gameData.GetCageKitState(i) == 1) {
					// Six kits per page: ids 0-5 are page 0, 6-11 are page 1, and so on.
					return i/6;
				}
			} else if(type == 1) {
				if(gameData.GetFloorKitState(i) == 1) {
					return i/6;
				}
			} else {
				if(gameData.GetTreeKitState(i) == 1) {
					return i/6;
				}
			}
		}
		// No kit in state 1 opens the first page.
		return 0;
	}

	/// <summary>前のページの作成</summary>
	/// <param name="type">タイプ</param>
	/// <returns>キットページ</returns>
	private KitPage CreatePrevPage(int type, int pageNo, int totalPageNum) {
		// Pages are children of scroller.target, so moving the target scrolls all three together.
		KitPage page = Utils.InstantiatePrefabComponent<KitPage>("KitShopScene/KitPage", scroller.target);
		// totalPageNum is added before the modulo so page 0 wraps to the last page instead of
		// going negative. With 4 pages, page 0 gives (0 - 1 + 4) % 4 = 3.
		int prevPageNo = (pageNo - 1 + totalPageNum) % totalPageNum;
		page.SetInfo(dataManager, type, prevPageNo);
		page.RegisterEventHandler(PageEventHandler);
		// Placed one page width to the left of the current page.
		page.transform.Translate(-scroller.pageSize, 0f, 0f);
		return page;
	}
	
	/// <summary>現在のページの作成</summary>
	/// <param name="type">タイプ</param>
	/// <returns>キットページ</returns>
	private KitPage CreatePage(int type, int pageNo, int totalPageNum) {
		KitPage page = Utils.InstantiatePrefabComponent<KitPage>("KitShopScene/KitPage", scroller.target);
		// No offset: the current page sits at the target's origin.
		page.SetInfo(dataManager, type, pageNo);
		page.RegisterEventHandler(PageEventHandler);
		return page;
	}

	/// <summary>次のページの作成</summary>
	/// <param name="type">タイプ</param>
	/// <returns>キットページ</returns>
	private KitPage CreateNextPage(int type, int pageNo, int totalPageNum) {
		KitPage page = Utils.InstantiatePrefabComponent<KitPage>("KitShopScene/KitPage", scroller.target);
		// Wraps past the end. With 4 pages, page 3 gives (3 + 1) % 4 = 0. With a single page,
		// prev, current and next all show page 0.
		int nextPageNo = (pageNo + 1) % totalPageNum;
		page.SetInfo(dataManager, type, nextPageNo);
		page.RegisterEventHandler(PageEventHandler);
		// Placed one page width to the right of the current page.
		page.transform.Translate(scroller.pageSize, 0f, 0f);
		return page;
	}

	/// <summary>開放イベント</summary>
	protected override void Dispose() {
		// Only the dialog needs explicit cleanup here, since a scene change can happen while one
		// still exists. The rest was stacked for auto release in Init.
		Utils.Destroy(systemDialog);
	}

	/// <summary>メインメニュー押下通知受信イベント</summary>
	/// <param name="nextScene">メインメニューが遷移しようとしているシーン</param>
	private void MainMenuEventHandler(AbstractScene nextScene) {
		// Stores the target only. MAIN checks it on its next frame and starts the fade-out, so
		// menu presses are acted on only while in MAIN.
		this.nextScene = nextScene;
	}
	
	/// <summary>足切りメニュー押下通知受信イベント</summary>
	/// <param name="index">足切りメニューで押されたアイコンのインデックス</param>
	private void TabMenuEventHandler(int index) {
		// Deferred like the main menu: MAIN compares nextType with type and rebuilds the pages at
		// page 0 when they differ.
		nextType = index;
	}
	
	/// <summary>部品押下通知受信イベント</summary>
	/// <param name="id">押下されたキットID</param>
	private void PageEventHandler(int id) {
		// The id from the page is saved for the dialog states that follow; type comes from the
		// current tab, not from the page.
		selectedKitId = id;
		touched = Button.ITEM;
	}

	/// <summary>
	/// Page touches are blocked from the start of a drag, so a swipe does not also select a kit.
	/// </summary>
	private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent) {
		switch(scrollEvent) {
		case ScrollObject.ScrollEvent.BEGAN:
			SetPagesCollidersEnabled(false);
			break;
		case ScrollObject.ScrollEvent.ENDED:
			break;
		}
	}
	
	/// <summary>
	/// Fires when a page-level scroll finishes, which turns page touches back on.
	/// </summary>
	private void PageScrollEventHandler(int pageNo) {
		SetPagesCollidersEnabled(true);
	}
	
	/// <summary>
	/// Ignored when a button was already touched this frame. A left flick scrolls forward (+1) and
	/// a right flick backward (-1).
	/// </summary>
	public void GestureEventHandler(GestureObject gestureObject, GestureObject.GestureEvent gestureEvent, params object[] args) {
		if(touched == Button.NONE) {
			switch(gestureEvent) {
			case GestureObject.GestureEvent.FLICK_LEFT:
				scroller.StartForceScroll(1);
				break;
			case GestureObject.GestureEvent.FLICK_RIGHT:
				scroller.StartForceScroll(-1);
				break;
			}
		}
	}

	/// <summary>ボタン押下通知受信イベント</summary>
	/// <param name="buttonObject">押下されたボタン</param>	
	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent) {
		switch(touchEvent) {
		case ButtonObject.TouchEvent.ENDED:
			// Acts on release only, and the last release in a frame wins. Dialog buttons use this
			// same handler, so their ids share the Button enum.
			touched = (Button)buttonObject.id;
			break;
		}
	}

	/// <summary>メイン処理</summary>
	/// <param name="state">ステート</param>
	protected override void Proc(System.Enum state) {
		// State name kept for debug display.
		debugState = ((State)state).ToString();
		switch((State)state) {
		case State.INIT:
			SetNextState(State.FADE_OPEN);
			break;
		case State.FADE_OPEN:
			// Waits until the outgoing scene has unloaded, then starts the BGM and fade-in
			// together.
			if(!sceneManager.IsUnloading) {
				soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
				sceneFade.Open();
				EnqueueWait(sceneFade);
				if(isTutorial) {
					// The tutorial shows its first message before MAIN_INIT.
					SetNextState(State.TREE_TUTORIAL_MESSAGE_1_INIT);
				} else {
					SetNextState(State.MAIN_INIT);
				}
			}
			break;
		case State.MAIN_INIT:
			// MAIN_INIT runs again after each dialog closes, so in the tutorial the pointer cursor
			// is recreated each time. It is destroyed when the player opens a kit.
			if(isTutorial) {
				tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer5");
				tutorialCursor.transform.Translate(130f, -306f, 0f);
				tutorialCursor.SetInfo(133f, 153f);
			}
			SetNextState(State.MAIN);
			// Falls through so the MAIN logic runs in the same frame as MAIN_INIT.
			goto case State.MAIN;
		case State.MAIN:
			if(nextScene != null) {
				SetNextState(State.CHANGE_SCENE_INIT);
			} else {
				// Tab change: resets to page 0, updates the counter, returns the scroller to rest,
				// and swaps all three ring pages for ones of the new type.
				if(type != nextType) {
					type = nextType;
					currentPageNo = 0;
					totalPageNum = GetTotalPageNum(type);
					pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, false, false);
					pageInfo.totalPageNum.SetNumber(totalPageNum, 0, false, false);
					scroller.Reset();
					foreach(KitPage page in pages) {
						Utils.Destroy(page);
					}
					pages[0] = CreatePrevPage(type, currentPageNo, totalPageNum);
					pages[1] = CreatePage(type, currentPageNo, totalPageNum);
					pages[2] = CreateNextPage(type, currentPageNo, totalPageNum);
				}
				// During a page scroll, once the scroller has moved a whole page, the ring is
				// shifted toward it. StartForceScroll(0) then settles on the new middle page.
				if(scroller.isPageScrolling) {
					int pageDiff = scroller.GetPageNo();
					if(pageDiff > 0) {
						ShiftPageToLeft();
						scroller.StartForceScroll(0);
					} else if(pageDiff < 0) {
						ShiftPageToRight();
						scroller.StartForceScroll(0);
					}
				}
				if(scroller.isScrolling) {
					// Shows the page under the scroll while it moves. C# % can return a negative
					// value, so it is wrapped back. Example: page 0, offset -1, 4 pages gives -1,
					// then 3, shown as 4.
					int currentPageNo = (this.currentPageNo + scroller.GetPageNo()) % totalPageNum;
					if(currentPageNo < 0) {
						currentPageNo += totalPageNum;
					}
					pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, true, false);
				}
				switch(touched) {
				case Button.ITEM: {
					// Kit state decides the flow: 0 is refused, 1 and 2 open the buy dialog, and
					// any other value (3 is written after purchase) means owned, so it opens
					// either the current-kit message or the use dialog.
					int state2 = GetKitState(type, selectedKitId);
					if(state2 == 0) {
						soundManager.PlaySeVo(SeVoId.SE_NG);
					} else if(state2 == 1 || state2 == 2) {
						soundManager.PlaySeVo(SeVoId.SE_OPEN);
						if(isTutorial) {
							Utils.Destroy(tutorialCursor);
						}
						if(state2 == 1) {
							// Opening a state 1 kit sets it to 2 and clears its marks. The tab
							// mark is recomputed for this type, and the laboratory menu mark is
							// cleared only when no new kit or item remains anywhere.
							SetKitState(type, selectedKitId, 2);
							if(!isTutorial) {
								// Tutorial progress is not saved here; it is saved once the
								// tutorial finishes.
								gameData.Save();
							}
							tabMenu.SetNewMarkFlg(type, gameData.ExistNewKit(type));
							SetPageNewMarkFlg(selectedKitId, false);
							if(!gameData.ExistNewKit() && !gameData.ExistNewItem()) {
								mainMenu.SetLaboratoryNewMarkFlg(false);
							}
						}
						SetNextState(State.BUY_KIT_CONFIRM_INIT);
					} else {
						if(IsCurrentKit(type, selectedKitId)) {
							soundManager.PlaySeVo(SeVoId.SE_OPEN);
							SetNextState(State.CURRENT_KIT_MESSAGE_INIT);
						} else {
							soundManager.PlaySeVo(SeVoId.SE_OPEN);
							if(isTutorial) {
								Utils.Destroy(tutorialCursor);
							}
							SetNextState(State.USE_KIT_CONFIRM_INIT);
						}
					}
					break;
				}
				case Button.LEFT:
					soundManager.PlaySeVo(SeVoId.SE_NEXT);
					if(scroller.isPageScrolling) {
						bool flg = false;
						int pageNo;
						// The cast truncates toward zero. When the target is right of origin, one
						// more page left is needed, and the ring is shifted right to match after
						// the jump.
						if(scroller.target.position.x < 0f) {
							pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
						} else {
							pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) - 1;
							flg = true;
						}
						// Snaps to a whole page first, so the forced scroll below always starts
						// from a page boundary.
						scroller.MovePageImmediately(pageNo);
						if(flg) {
							ShiftPageToRight();
						}
						scroller.StartForceScroll(-1);
					} else {
						scroller.StartForceScroll(-1);
					}
					// Page touches stay off until PageScrollEventHandler reports that the scroll
					// has ended.
					SetPagesCollidersEnabled(false);
					break;
				case Button.RIGHT:
					soundManager.PlaySeVo(SeVoId.SE_NEXT);
					if(scroller.isPageScrolling) {
						bool flg = false;
						int pageNo;
						// Mirror of the LEFT case: a target at or left of origin needs one more
						// page right, plus a left ring shift.
						if(scroller.target.position.x > 0f) {
							pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
						} else {
							pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) + 1;
							flg = true;
						}
						scroller.MovePageImmediately(pageNo);
						if(flg) {
							ShiftPageToLeft();
						}
						scroller.StartForceScroll(1);
					} else {
						scroller.StartForceScroll(1);
					}
					SetPagesCollidersEnabled(false);
					break;
				case Button.BACK:
					soundManager.PlaySeVo(SeVoId.SE_BACK);
					// The back button always leads to the laboratory menu, including from the
					// tutorial if its collider were enabled.
					nextScene = new LaboratoryMenuScene(false);
					SetNextState(State.CHANGE_SCENE_INIT);
					break;
				}
			}
			break;
		case State.CURRENT_KIT_MESSAGE_INIT:
			// Closing the dialog fade dims the screen behind the dialog. Each _FINAL path reopens
			// it before MAIN_INIT.
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			if(type == 0) {
				// The shared template array is cloned so string.Format fills a copy and the
				// template keeps its placeholders.
				string[] contents = (string[])StringConst.CURRENT_CAGE_MESSAGE.Clone();
				CageInfo cageInfo = dataManager.GetCageInfo(selectedKitId);
				contents[0] = string.Format(contents[0], cageInfo.name);
				// The second cage line shows total capacity. For example, floorSize 2 and treeSize
				// 3 show 5.
				contents[1] = string.Format(contents[1], cageInfo.floorSize + cageInfo.treeSize);
				contents[2] = string.Format(contents[2], cageInfo.itemSlotSize);
				systemDialog.SetContents(contents);
			} else if(type == 1) {
				string[] contents = (string[])StringConst.CURRENT_FLOOR_MESSAGE.Clone();
				FloorInfo floorInfo = dataManager.GetFloorInfo(selectedKitId);
				contents[0] = string.Format(contents[0], floorInfo.name);
				systemDialog.SetContents(contents);
			} else {
				string[] contents = (string[])StringConst.CURRENT_TREE_MESSAGE.Clone();
				TreeInfo treeInfo = dataManager.GetTreeInfo(selectedKitId);
				contents[0] = string.Format(contents[0], treeInfo.name);
				systemDialog.SetContents(contents);
			}
			// A null first prefab gives a single-button dialog; Button.NONE is its unused id.
			systemDialog.SetButton(null, "SystemButtons/CloseButton", (int)Button.NONE, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.CURRENT_KIT_MESSAGE);
			break;
		case State.CURRENT_KIT_MESSAGE:
			switch(touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.CURRENT_KIT_MESSAGE_FINAL);
				break;
			}
			break;
		case State.CURRENT_KIT_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.BUY_KIT_CONFIRM_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			if(type == 0) {
				string[] contents = (string[])StringConst.BUY_CAGE_CONFIRM.Clone();
				CageInfo cageInfo = dataManager.GetCageInfo(selectedKitId);
				contents[0] = string.Format(contents[0], cageInfo.name);
				contents[1] = string.Format(contents[1], cageInfo.floorSize + cageInfo.treeSize);
				contents[2] = string.Format(contents[2], cageInfo.itemSlotSize);
				systemDialog.SetContents(contents);
			} else if(type == 1) {
				string[] contents = (string[])StringConst.BUY_FLOOR_CONFIRM.Clone();
				FloorInfo floorInfo = dataManager.GetFloorInfo(selectedKitId);
				contents[0] = string.Format(contents[0], floorInfo.name);
				systemDialog.SetContents(contents);
			} else {
				string[] contents = (string[])StringConst.BUY_TREE_CONFIRM.Clone();
				TreeInfo treeInfo = dataManager.GetTreeInfo(selectedKitId);
				contents[0] = string.Format(contents[0], treeInfo.name);
				systemDialog.SetContents(contents);
			}
			systemDialog.SetButton("SystemButtons/BackButton", "SystemButtons/BuyButton", (int)Button.BACK, (int)Button.BUY, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.BUY_KIT_CONFIRM);
			break;
		case State.BUY_KIT_CONFIRM:
			switch(touched) {
			case Button.BUY: {
				int price = GetPrice(type, selectedKitId);
				// Buying needs points of at least the price. An exact match leaves 0.
				if(gameData.point >= price) {
					soundManager.PlaySeVo(SeVoId.SE_POINT);
					gameData.point -= price;
					// State 3 marks the kit as bought, so the next touch on it takes the owned
					// branch.
					SetKitState(type, selectedKitId, 3);
					if(!isTutorial) {
						gameData.Save();
					}
					// Deducted from the label's target value, so a point animation still running
					// is not reset.
					pointLabel.ChangePoint(pointLabel.targetPoint - price);
					SetPageCheckMarkFlg(selectedKitId, true);
					SetNextState(State.USE_BOUGHT_KIT_CONFIRM_INIT);
				} else {
					soundManager.PlaySeVo(SeVoId.SE_NG);
					SetNextState(State.NO_POINT_MESSAGE_INIT);
				}
				// Destroyed without a close animation. The dialog fade stays closed, which is why
				// the next two _INIT states do not close it again.
				Utils.Destroy(systemDialog);
				break;
			}
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.BUY_KIT_CONFIRM_FINAL);
				break;
			}
			break;
		case State.BUY_KIT_CONFIRM_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.NO_POINT_MESSAGE_INIT:
			// No dialogFade.Close here: the fade is still closed from BUY_KIT_CONFIRM_INIT.
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(StringConst.NO_POINT_MESSAGE);
			systemDialog.SetButton(null, "SystemButtons/CloseButton", (int)Button.NONE, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.NO_POINT_MESSAGE);
			break;
		case State.NO_POINT_MESSAGE:
			switch(touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.NO_POINT_MESSAGE_FINAL);
				break;
			}
			break;
		case State.NO_POINT_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.USE_BOUGHT_KIT_CONFIRM_INIT:
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(StringConst.USE_BOUGHT_KIT_CONFIRM);
			systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton", (int)Button.NO, (int)Button.YES, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.USE_BOUGHT_KIT_CONFIRM);
			break;
		case State.USE_BOUGHT_KIT_CONFIRM:
			switch(touched) {
			case Button.YES:
				// Cages need one more confirmation before replacing the current cage. Floors and
				// trees may need files downloaded first.
				if(type == 0) {
					soundManager.PlaySeVo(SeVoId.SE_OK);
					Utils.Destroy(systemDialog);
					SetNextState(State.CHANGE_CAGE_CONFIRM_INIT);
				} else {
					// The queue is rebuilt on each use; a non-empty queue sends the player to the
					// download prompt.
					downloadFileQueue = CheckDownloadFile(type, selectedKitId);
					if(downloadFileQueue.Count > 0) {
						soundManager.PlaySeVo(SeVoId.SE_OK);
						Utils.Destroy(systemDialog);
						SetNextState(State.DOWNLOAD_CONFIRM_INIT);
					} else {
						// Nothing to download, so the kit is applied at once. Then its guide-book
						// entry is checked.
						ChangeKit(type, selectedKitId);
						int guideBookInfoId;
						if(type == 1) {
							guideBookInfoId = dataManager.GetFloorInfo(selectedKitId).guideBookInfoId;
						} else {
							guideBookInfoId = dataManager.GetTreeInfo(selectedKitId).guideBookInfoId;
						}
						bool guideBookMenuNewFlg = false;
						// Guide-book state 0 is raised to 1 only the first time, and that is what
						// triggers the unlock message and the main menu mark.
						if(gameData.GetGuideBookMenuState(guideBookInfoId) == 0) {
							gameData.SetGuideBookMenuState(guideBookInfoId, 1);
							mainMenu.SetGuideNewMarkFlg(true);
							guideBookMenuNewFlg = true;
						}
						if(isTutorial) {
							Utils.Destroy(systemDialog);
							// In the tutorial the save is skipped and the closing tutorial message
							// follows. TREE_TUTORIAL_MESSAGE_2 saves when it ends.
							SetNextState(State.TREE_TUTORIAL_MESSAGE_2_INIT);
						} else {
							gameData.Save();
							if(guideBookMenuNewFlg) {
								Utils.Destroy(systemDialog);
								SetNextState(State.UNLOCK_GUIDE_BOOK_MENU_MESSAGE_INIT);
							} else {
								soundManager.PlaySeVo(SeVoId.SE_OK);
								dialogFade.Open(true);
								EnqueueWait(dialogFade);
								systemDialog.Close();
								EnqueueWait(systemDialog);
								SetNextState(State.USE_BOUGHT_KIT_CONFIRM_FINAL);
							}
						}
					}
				}
				break;
			case Button.NO:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.USE_BOUGHT_KIT_CONFIRM_FINAL);
				break;
			}
			break;
		case State.USE_BOUGHT_KIT_CONFIRM_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.USE_KIT_CONFIRM_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			if(type == 0) {
				string[] contents = (string[])StringConst.USE_CAGE_CONFIRM.Clone();
				CageInfo cageInfo = dataManager.GetCageInfo(selectedKitId);
				contents[0] = string.Format(contents[0], cageInfo.name);
				contents[1] = string.Format(contents[1], cageInfo.floorSize + cageInfo.treeSize);
				contents[2] = string.Format(contents[2], cageInfo.itemSlotSize);
				systemDialog.SetContents(contents);
			} else if(type == 1) {
				string[] contents = (string[])StringConst.USE_FLOOR_CONFIRM.Clone();
				FloorInfo floorInfo = dataManager.GetFloorInfo(selectedKitId);
				contents[0] = string.Format(contents[0], floorInfo.name);
				systemDialog.SetContents(contents);
			} else {
				string[] contents = (string[])StringConst.USE_TREE_CONFIRM.Clone();
				TreeInfo treeInfo = dataManager.GetTreeInfo(selectedKitId);
				contents[0] = string.Format(contents[0], treeInfo.name);
				systemDialog.SetContents(contents);
			}
			systemDialog.SetButton("SystemButtons/BackButton", "SystemButtons/UseButton", (int)Button.BACK, (int)Button.USE, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.USE_KIT_CONFIRM);
			break;
		case State.USE_KIT_CONFIRM:
			switch(touched) {
			case Button.USE:
				if(type == 0) {
					soundManager.PlaySeVo(SeVoId.SE_OK);
					Utils.Destroy(systemDialog);
					SetNextState(State.CHANGE_CAGE_CONFIRM_INIT);
				} else {
					// Same apply logic as the YES branch above, reached from the use dialog of a
					// kit bought earlier.
					downloadFileQueue = CheckDownloadFile(type, selectedKitId);
					if(downloadFileQueue.Count > 0) {
						soundManager.PlaySeVo(SeVoId.SE_OK);
						Utils.Destroy(systemDialog);
						SetNextState(State.DOWNLOAD_CONFIRM_INIT);
					} else {
						ChangeKit(type, selectedKitId);
						int guideBookInfoId;
						if(type == 1) {
							guideBookInfoId = dataManager.GetFloorInfo(selectedKitId).guideBookInfoId;
						} else {
							guideBookInfoId = dataManager.GetTreeInfo(selectedKitId).guideBookInfoId;
						}
						bool guideBookMenuNewFlg = false;
						if(gameData.GetGuideBookMenuState(guideBookInfoId) == 0) {
							gameData.SetGuideBookMenuState(guideBookInfoId, 1);
							mainMenu.SetGuideNewMarkFlg(true);
							guideBookMenuNewFlg = true;
						}
						if(isTutorial) {
							Utils.Destroy(systemDialog);
							SetNextState(State.TREE_TUTORIAL_MESSAGE_2_INIT);
						} else {
							gameData.Save();
							if(guideBookMenuNewFlg) {
								Utils.Destroy(systemDialog);
								SetNextState(State.UNLOCK_GUIDE_BOOK_MENU_MESSAGE_INIT);
							} else {
								soundManager.PlaySeVo(SeVoId.SE_OK);
								dialogFade.Open(true);
								EnqueueWait(dialogFade);
								systemDialog.Close();
								EnqueueWait(systemDialog);
								SetNextState(State.USE_KIT_CONFIRM_FINAL);
							}
						}
					}
				}
				break;
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.USE_KIT_CONFIRM_FINAL);
				break;
			}
			break;
		case State.USE_KIT_CONFIRM_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.DOWNLOAD_CONFIRM_INIT:
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(StringConst.DOWNLOAD_OYAJI_CONFIRM);
			systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton", (int)Button.NO, (int)Button.YES, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.DOWNLOAD_CONFIRM);
			break;
		case State.DOWNLOAD_CONFIRM:
			switch(touched) {
			case Button.YES:
				soundManager.PlaySeVo(SeVoId.SE_OK);
				// The dialog fade stays closed and the dialog is not destroyed here;
				// DOWNLOAD_OYAJI_FINAL destroys it after the downloads.
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.DOWNLOAD_OYAJI_INIT);
				break;
			case Button.NO:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.DOWNLOAD_CONFIRM_FINAL);
				break;
			}
			break;
		case State.DOWNLOAD_CONFIRM_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.DOWNLOAD_OYAJI_INIT:
			// Cleared before each run, so only a save failure in this run can select the storage
			// message.
			isFullStorage = false;
			networkManager.StartNetworkAnime();
			networkManager.CreateDownloadGage();
			// Saved once so the progress bar can be computed as the queue shrinks.
			totalDownloadNum = downloadFileQueue.Count;
			SetNextState(State.DOWNLOAD_OYAJI_INIT_2);
			break;
		case State.DOWNLOAD_OYAJI_INIT_2:
			currentDownloadFile = downloadFileQueue.Dequeue();
			// Outside the editor, the file is requested with a ".bin" suffix and decompressed
			// after it arrives.
			if(!UnityEngine.Application.isEditor) {
				currentDownloadFile += ".bin";
			}
			networkManager.ConnectStart(102010);
			SetNextState(State.DOWNLOAD_OYAJI);
			break;
		case State.DOWNLOAD_OYAJI:
			// Waits while the request is in progress. NONE afterwards means success; any other
			// state is a failure.
			if(networkManager.state != NetworkManager.State.CONNECTING) {
				switch(networkManager.state) {
				case NetworkManager.State.NONE: {
					bool decompressResult = true;
					bool unknownResult = false;
					if(!UnityEngine.Application.isEditor) {
						UnityEngine.AndroidJavaClass unityPlayerClass = new UnityEngine.AndroidJavaClass("com.unity3d.player.UnityPlayer");
						UnityEngine.AndroidJavaObject currentActivityObject = unityPlayerClass.GetStatic<UnityEngine.AndroidJavaObject>("currentActivity");
						// On device, the Android activity's "decompress" method is called with the
						// downloaded file's path, and its bool result is used below.
						decompressResult = currentActivityObject.Call<bool>("decompress", Utils.GetDataPath(true) + "/" + currentDownloadFile);
						currentActivityObject.Dispose();
						unityPlayerClass.Dispose();
						// Builds the same file name under GetDataPath(false) and deletes that file
						// if it exists.
						FileInfo fileInfo = new FileInfo(Utils.GetDataPath(false) + "/" + currentDownloadFile);
						if(fileInfo.Exists) {
							fileInfo.Delete();
						}
					}
					// Percent of files done. Example: 3 files with 1 still queued gives (3 - 1) *
					// 100 / 3 = 66.
					networkManager.SetDownloadGage((totalDownloadNum - downloadFileQueue.Count) * 100 / totalDownloadNum);

					if(unknownResult) {
						SetNextState(State.DOWNLOAD_RETRY_CONFIRM_INIT);
					} else if(!decompressResult) {
						// A failed decompression drops the ".bin" suffix and deletes any partly
						// written output before reporting low storage.
						string unCompressedFile = currentDownloadFile.Remove(currentDownloadFile.Length - ".bin".Length);
						FileInfo fileInfo = new FileInfo(Utils.GetDataPath(false) + "/" + unCompressedFile);
						if(fileInfo.Exists) {
							fileInfo.Delete();
						}
						SetNextState(State.FULL_STORAGE_MESSAGE_INIT);
					} else if(downloadFileQueue.Count > 0) {
						// More files remain, so the next one is requested through INIT_2 without
						// restarting the gauge.
						SetNextState(State.DOWNLOAD_OYAJI_INIT_2);
					} else {
						SetNextState(State.DOWNLOAD_OYAJI_FINAL);
					}
					break;
				}
				default:
					// Read sets isFullStorage when the save fails; any other failure offers a
					// retry.
					if(isFullStorage) {
						SetNextState(State.FULL_STORAGE_MESSAGE_INIT);
					} else {
						SetNextState(State.DOWNLOAD_RETRY_CONFIRM_INIT);
					}
					break;
				}
			}
			break;
		case State.DOWNLOAD_OYAJI_FINAL: {
			networkManager.FinishNetworkAnime();
			networkManager.DestroyDownloadGage();
			downloadFileQueue.Clear();
			// Applied only after every file is in place. The guide-book logic matches the
			// non-download path.
			ChangeKit(type, selectedKitId);
			int guideBookInfoId;
			if(type == 1) {
				guideBookInfoId = dataManager.GetFloorInfo(selectedKitId).guideBookInfoId;
			} else {
				guideBookInfoId = dataManager.GetTreeInfo(selectedKitId).guideBookInfoId;
			}
			bool guideBookMenuNewFlg = false;
			if(gameData.GetGuideBookMenuState(guideBookInfoId) == 0) {
				gameData.SetGuideBookMenuState(guideBookInfoId, 1);
				mainMenu.SetGuideNewMarkFlg(true);
				guideBookMenuNewFlg = true;
			}
			gameData.Save();
			if(guideBookMenuNewFlg) {
				// Destroys the confirm dialog left closed since DOWNLOAD_CONFIRM. The unlock
				// message then reuses the still-closed dialog fade.
				Utils.Destroy(systemDialog);
				SetNextState(State.UNLOCK_GUIDE_BOOK_MENU_MESSAGE_INIT);
			} else {
				Utils.Destroy(systemDialog);
				soundManager.PlaySeVo(SeVoId.SE_OK);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				SetNextState(State.MAIN_INIT);
			}
			break;
		}
		case State.DOWNLOAD_RETRY_CONFIRM_INIT:
			soundManager.PlaySeVo(SeVoId.SE_NG);
			// Download UI is torn down and the queue emptied before asking; a retry rebuilds the
			// queue from the start.
			networkManager.FinishNetworkAnime();
			networkManager.DestroyDownloadGage();
			downloadFileQueue.Clear();
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(StringConst.NETWORK_RETRY_MESSAGE);
			systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton", (int)Button.NO, (int)Button.YES, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.DOWNLOAD_RETRY_CONFIRM);
			break;
		case State.DOWNLOAD_RETRY_CONFIRM:
			switch(touched) {
			case Button.YES:
				soundManager.PlaySeVo(SeVoId.SE_OK);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.DOWNLOAD_RETRY_CONFIRM_RETRY);
				break;
			case Button.NO:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.DOWNLOAD_RETRY_CONFIRM_CANCEL);
				break;
			}
			break;
		case State.DOWNLOAD_RETRY_CONFIRM_RETRY:
			Utils.Destroy(systemDialog);
			// Retrying fetches every file again, not only the one that failed.
			downloadFileQueue = CheckDownloadFile(type, selectedKitId);
			SetNextState(State.DOWNLOAD_OYAJI_INIT);
			break;
		case State.DOWNLOAD_RETRY_CONFIRM_CANCEL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.FULL_STORAGE_MESSAGE_INIT:
			soundManager.PlaySeVo(SeVoId.SE_NG);
			networkManager.FinishNetworkAnime();
			networkManager.DestroyDownloadGage();
			downloadFileQueue.Clear();
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(StringConst.FULL_STORAGE_MESSAGE);
			systemDialog.SetButton(null, "SystemButtons/CloseButton", (int)Button.NONE, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.FULL_STORAGE_MESSAGE);
			break;
		case State.FULL_STORAGE_MESSAGE:
			switch(touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.FULL_STORAGE_MESSAGE_FINAL);
				break;
			}
			break;
		case State.FULL_STORAGE_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.CHANGE_CAGE_CONFIRM_INIT:
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(StringConst.CHANGE_CAGE_CONFIRM);
			systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton", (int)Button.NO, (int)Button.YES, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.CHANGE_CAGE_CONFIRM);
			break;
		case State.CHANGE_CAGE_CONFIRM:
			switch(touched) {
			case Button.YES:
				soundManager.PlaySeVo(SeVoId.SE_OK);
				// Changing cage resets the floor, tree and item slot states and sets drinkId to -1
				// before the new cage id is written and saved.
				gameData.ClearFloorStates();
				gameData.ClearTreeStates();
				gameData.ClearItemSlotStates();
				gameData.drinkId = -1;
				ChangeKit(type, selectedKitId);
				gameData.Save();
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.CHANGE_CAGE_CONFIRM_FINAL);
				break;
			case Button.NO:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.CHANGE_CAGE_CONFIRM_FINAL);
				break;
			}
			break;
		case State.CHANGE_CAGE_CONFIRM_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.UNLOCK_GUIDE_BOOK_MENU_MESSAGE_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN);
			// Reached with the dialog fade still closed, so only the dialog itself is created.
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(StringConst.UNLOCK_GUIDE_BOOK_MESSAGE);
			systemDialog.SetButton(null, "SystemButtons/CloseButton", (int)Button.NONE, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.UNLOCK_GUIDE_BOOK_MENU_MESSAGE);
			break;
		case State.UNLOCK_GUIDE_BOOK_MENU_MESSAGE:
			switch(touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.UNLOCK_GUIDE_BOOK_MENU_MESSAGE_FINAL);
				break;
			}
			break;
		case State.UNLOCK_GUIDE_BOOK_MENU_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.TREE_TUTORIAL_MESSAGE_1_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer4");
			// NEXT and BACK move through the tutorial pages. Here Button.BACK means previous page,
			// not leaving the scene.
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_TREE_3, (int)Button.NEXT, (int)Button.BACK, ButtonEventHandler);
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.TREE_TUTORIAL_MESSAGE_1);
			break;
		case State.TREE_TUTORIAL_MESSAGE_1:
			switch(touched) {
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT);
				// The last NEXT closes the dialog and hands over to MAIN, where only the first kit
				// can be touched.
				if(tutorialDialog.HasNextPage()) {
					tutorialDialog.NextPage();
				} else {
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.TREE_TUTORIAL_MESSAGE_1_FINAL);
				}
				break;
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK);
				tutorialDialog.PrevPage();
				break;
			}
			break;
		case State.TREE_TUTORIAL_MESSAGE_1_FINAL:
			Utils.Destroy(tutorialDialog);
			SetNextState(State.MAIN_INIT);
			break;
		case State.TREE_TUTORIAL_MESSAGE_2_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer4");
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_TREE_4, (int)Button.NEXT, (int)Button.BACK, ButtonEventHandler);
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.TREE_TUTORIAL_MESSAGE_2);
			break;
		case State.TREE_TUTORIAL_MESSAGE_2:
			switch(touched) {
			case Button.NEXT:
				if(tutorialDialog.HasNextPage()) {
					soundManager.PlaySeVo(SeVoId.SE_NEXT);
					tutorialDialog.NextPage();
				} else {
					soundManager.PlaySeVo(SeVoId.SE_DECIDE);
					// Records tutorial 3 as finished and saves once, which also saves the kit
					// changes made during the tutorial.
					gameData.SetFinishedTutorial(3);
					gameData.Save();
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.TREE_TUTORIAL_MESSAGE_2_FINAL);
				}
				break;
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK);
				tutorialDialog.PrevPage();
				break;
			}
			break;
		case State.TREE_TUTORIAL_MESSAGE_2_FINAL:
			Utils.Destroy(tutorialDialog);
			// After the tutorial the player goes to the main scene, not back to the laboratory.
			nextScene = new MainScene();
			SetNextState(State.CHANGE_SCENE_INIT);
			break;
		case State.CHANGE_SCENE_INIT:
			sceneFade.Close();
			EnqueueWait(sceneFade);
			SetNextState(State.CHANGE_SCENE);
			break;
		case State.CHANGE_SCENE:
			// nextScene was set by the main menu, the back button or the tutorial end before
			// reaching this state.
			sceneManager.ChangeScene(nextScene);
			break;
		}
	}

	protected override void PostProc() {
		base.PostProc();
		// Clears the input after each frame, so a touch that no state handled is dropped.
		touched = Button.NONE;
	}

	/// <summary>メインメニューのコリジョンのオンオフ</summary>
	/// <param name="enabled">true：オン、false：オフ</param>
	private void SetMainMenuColliderEnabled(bool enabeld) {
		// Interceptors block the menu buttons, so each is set to the opposite of the requested
		// state.
		mainMenu.mainButtonInterceptor.enabled = !enabeld;
		mainMenu.doctorButtonInterceptor.enabled = !enabeld;
		mainMenu.bookShelfButtonInterceptor.enabled = !enabeld;
		mainMenu.otherButtonInterceptor.enabled = !enabeld;
	}

	/// <summary>ページのコリジョンのオンオフ</summary>
	/// <param name="enabled">true：オン、false：オフ</param>
	private void SetPagesCollidersEnabled(bool enabled) {
		// Applies to all three ring pages, including the off-screen ones.
		foreach(KitPage page in pages) {
			page.SetCollidersEnabled(enabled);
		}
	}
	
	/// <summary>総ページ数取得</summary>
	/// <param name="type">タイプ</param>
	/// <returns>総ページ数</returns>
	private int GetTotalPageNum(int type) {
		int itemNum;
		if(type == 0) {
			itemNum = dataManager.GetCageInfoNum();
		} else if(type == 1) {
			itemNum = dataManager.GetFloorInfoNum();
		} else {
			itemNum = dataManager.GetTreeInfoNum();
		}
		// Ceiling division by six kits per page. Example: 13 kits give 13 / 6 = 2, and the
		// remainder 1 adds a page, so 3. Zero kits give 0 pages.
		int pageNum = itemNum / 6;
		if(itemNum % 6 != 0) {
			pageNum++;
		}
		return pageNum;
	}

	/// <summary>ダウンロードファイル取得</summary>
	/// <param name="type">タイプ</param>
	/// <param name="id">キットID</param>
	/// <returns>ダウンロードファイル 圧縮ファイル</returns>
	private Queue<string> CheckDownloadFile(int type, int id) {
		// A new queue is made on each call. As written it is returned without entries, so callers
		// take their no-download branch.
		Queue<string> queue = new Queue<string>();
		return queue;
	}

	/// <summary>キットの交換</summary>
	/// <param name="type">タイプ</param>
	/// <param name="id">キットID</param>
	private void ChangeKit(int type, int id) {
		// The old kit's use mark is cleared before the id is overwritten, because ContaintId and
		// the slot index are found from the old id. Only pages loaded in the ring are updated.
		if(type == 0) {
			foreach(KitPage page in pages) {
				if(page.ContaintId(gameData.cageId)) {
					page.SetUseMarkFlg(gameData.cageId % 6, false);
				}
			}
			gameData.cageId = id;
		} else if(type == 1) {
			foreach(KitPage page in pages) {
				if(page.ContaintId(gameData.floorId)) {
					page.SetUseMarkFlg(gameData.floorId % 6, false);
				}
			}
			gameData.floorId = id;
		} else {
			foreach(KitPage page in pages) {
				if(page.ContaintId(gameData.treeId)) {
					page.SetUseMarkFlg(gameData.treeId % 6, false);
				}
			}
			gameData.treeId = id;
		}
		// Marks the new kit on any loaded page holding it, at slot id % 6.
		foreach(KitPage page in pages) {
			if(page.ContaintId(id)) {
				page.SetUseMarkFlg(id % 6, true);
			}
		}
	}

	/// <summary>部品の状態取得</summary>
	/// <param name="type">タイプ</param>
	/// <param name="id">キットID</param>
	/// <returns>部品の状態</returns>
	private int GetKitState(int type, int id) {
		// Type 0 is cage, 1 is floor, and any other value is read as tree. The same mapping is
		// used in every per-type helper here.
		int state;
		if(type == 0) {
			state = gameData.GetCageKitState(id);
		} else if(type == 1) {
			state = gameData.GetFloorKitState(id);
		} else {
			state = gameData.GetTreeKitState(id);
		}
		return state;
	}

	/// <summary>部品の状態を設定</summary>
	/// <param name="type">タイプ</param>
	/// <param name="id">キットID</param>
	/// <param name="state">設定する状態</param>
	private void SetKitState(int type, int id, int state) {
		if(type == 0) {
			gameData.SetCageKitState(id, state);
		} else if(type == 1) {
			gameData.SetFloorKitState(id, state);
		} else {
			gameData.SetTreeKitState(id, state);
		}
	}

	/// <summary>現在使っている部品かどうかを判定</summary>
	/// <param name="type">タイプ</param>
	/// <param name="id">キットID</param>
	/// <returns>true：対象の部品  false：対象外の部品</returns>
	private bool IsCurrentKit(int type, int id) {
		// Compares against the id stored in gameData, which ChangeKit updates.
		if(type == 0) {
			return id == gameData.cageId;
		} else if(type == 1) {
			return id == gameData.floorId;
		} else {
			return id == gameData.treeId;
		}
	}

	/// <summary>価格取得</summary>
	/// <param name="type">タイプ</param>
	/// <param name="id">キットID</param>
	/// <returns>価格</returns>
	private int GetPrice(int type, int id) {
		// Price comes from static kit info, not from gameData.
		int price;
		if(type == 0) {
			price = dataManager.GetCageInfo(id).price;
		} else if(type == 1) {
			price = dataManager.GetFloorInfo(id).price;
		} else {
			price = dataManager.GetTreeInfo(id).price;
		}
		return price;
	}
	
	/// <summary>１ページあたり左にずらす</summary>
	private void ShiftPageToLeft() {
		// Moves to the next page with wrap-around. Example: page 2 of 3 becomes page 0.
		currentPageNo = (currentPageNo + 1) % totalPageNum;
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, false, false);
		// The old previous page is destroyed, the other two move one page width left into their
		// new slots, and a fresh next page is built.
		Utils.Destroy(pages[0]);
		pages[0] = pages[1];
		pages[0].transform.Translate(-scroller.pageSize, 0f, 0f);
		pages[1] = pages[2];
		pages[1].transform.Translate(-scroller.pageSize, 0f, 0f);
		pages[2] = CreateNextPage(type, currentPageNo, totalPageNum);
		// Moves the scroll target right by the same width, so the visible content does not jump
		// during the shift.
		scroller.target.Translate(scroller.pageSize, 0f, 0f);
	}
	
	/// <summary>１ページあたり右にずらす</summary>
	private void ShiftPageToRight() {
		// Moves back one page, adding totalPageNum so it stays non-negative. Example: page 0 of 3
		// becomes page 2.
		currentPageNo = (currentPageNo - 1 + totalPageNum) % totalPageNum;
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, false, false);
		Utils.Destroy(pages[2]);
		pages[2] = pages[1];
		pages[2].transform.Translate(scroller.pageSize, 0f, 0f);
		pages[1] = pages[0];
		pages[1].transform.Translate(scroller.pageSize, 0f, 0f);
		pages[0] = CreatePrevPage(type, currentPageNo, totalPageNum);
		// Mirror of ShiftPageToLeft: the target moves left by one page width to cancel the pages
		// moving right.
		scroller.target.Translate(-scroller.pageSize, 0f, 0f);
	}

	/// <summary>
	/// Updates only loaded pages holding the id, at slot id % 6. Example: id 14 is slot 2 of page
	/// 2.
	/// </summary>
	private void SetPageNewMarkFlg(int id, bool enabled) {
		foreach(KitPage page in pages) {
			if(page.ContaintId(id)) {
				int pos = id % 6;
				page.SetNewMarkFlg(pos, enabled);
			}
		}
	}

	/// <summary>
	/// Same lookup as SetPageNewMarkFlg, used to show the bought check mark without rebuilding the
	/// page.
	/// </summary>
	private void SetPageCheckMarkFlg(int id, bool enabled) {
		foreach(KitPage page in pages) {
			if(page.ContaintId(id)) {
				int pos = id % 6;
				page.SetCheckMarkFlg(pos, enabled);
			}
		}
	}

}
