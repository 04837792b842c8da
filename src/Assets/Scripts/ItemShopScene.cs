/*
 * Runs the item shop screen, where the player browses supplement or stone items six to a page and
 * buys them with points. Init builds the UI and registers handlers, and those handlers only record
 * what happened in fields such as touched, nextType, selectedItemId and nextScene. Proc, a state
 * machine over State, reads those fields and acts on them: it switches tabs, flips pages, runs the
 * buy and message dialogs, or changes scene. Pages sit in a three-slot ring (previous, current,
 * next) that is rotated as the scroller moves. PostProc clears touched, so each touch is acted on
 * in a single Proc pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemShopScene : AbstractScene {

	/// <summary>
	/// Destination chosen by the BACK button in the MAIN state: the laboratory menu or the main
	/// scene.
	/// </summary>
	public enum BackSecne {
		LABORATORY_MENU = 0,
		MAIN = 1
	}

	/// 商品の種類です。（アイテム箱のページの種類と同じ）
	public const int KIND_SUPPLEMENT = 0;	/// サプリ
	public const int KIND_STONE = 1;		/// いし
	public const int KIND_OYAJI = 2;		/// おやじ
	
	/// ボタンIDの列挙です。
	private enum Button {
		/// <summary>
		/// NONE means no touch this pass; it is also the id given to the absent left button of the
		/// single-button message dialogs.
		/// </summary>
		NONE = 0,		/// 未選択
		ITEM,			/// 商品
		LEFT,			/// 左
		RIGHT,			/// 右
		BUY,			/// 購入
		CLOSE,			/// 閉じる
		BACK,			/// 戻る
	}
	
	/// <summary>
	/// Fixed offsets passed to Translate after each object is instantiated in Init; the right arrow
	/// reuses ARROW_POS_X as an inset from gameScreen.requireWidth.
	/// </summary>
	private const float ARROW_POS_X = 38.0F;

	private const float ARROW_POS_Y = -380.0F;
	
	private const float SCROLLER_POS_Y = -215.0F;
	
	private const float PAGE_INFO_POS_Y = -523.0F;
	
	private const float POINT_LABEL_POS_Y = -606.0F;
	
	private const float BACK_BUTTON_POS_X = 397.0F;
	
	private const float BACK_BUTTON_POS_Y = -602.0F;
	
	/// ゲームデータ
	private GameData gameData;
	
	/// シーンフェード
	private FadeObject sceneFade;

	/// メインメニュー
	private MainMenu mainMenu;
	
	/// タブメニュー
	private TabMenu tabMenu;
	
	/// ページスクロール
	private PageScrollObject scroller;
	
	/// ページ
	private ItemPage[] pages;
	
	/// ページ情報
	private PageInfo pageInfo;
	
	/// ポイントラベル
	private PointLabel pointLabel;
	
	/// ダイアログフェード
	private FadeObject dialogFade;
	
	/// システムダイアログ
	private SystemDialog systemDialog;
	
	/// 押されたボタン
	private Button touched;
	
	/// 次のシーン
	private AbstractScene nextScene;
	
	/// 現在のページの種類
	private int type;

	/// 次のページの種類
	private int nextType;

	/// 現在のページ番号
	private int currentPageNo;

	/// 合計ページ数
	private int totalPageNum;
	
	/// 選択中のアイテムID
	private int selectedItemId;

	// 戻り先
	private BackSecne backSecne = BackSecne.LABORATORY_MENU;



	/// <summary>
	/// Sets type and currentPageNo to -1 so that Init picks the tab and page that hold the first
	/// item flagged as new.
	/// </summary>
	public ItemShopScene() {
	
		type = -1;
		currentPageNo = -1;
		backSecne = BackSecne.LABORATORY_MENU;
	
	}

	/// <summary>
	/// Opens at a given item: id divided by six items per page gives the zero-based page, so id 13
	/// opens page 2, the third page.
	/// </summary>
	public ItemShopScene(int type, int id, BackSecne backSecne) {

		this.type = nextType = type;
		currentPageNo = id / 6;
		this.backSecne = backSecne;

	}

	/// <summary>
	/// Order matters here: type must be resolved before the tab cursor and page search use it, the
	/// scroller must exist before any page because pages are parented to scroller.target and offset
	/// by scroller.pageSize, and totalPageNum must be set before the wrap-around page maths runs.
	/// </summary>
	protected override void Init() {
		
		// デバックステップ
		debugStep = 60000;

		// ゲームデータ
		gameData = dataManager.gameData;
		debugStep ++;

		// シーンフェード
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		// Starts fully closed; it is opened in the FADE_OPEN state.
		sceneFade.CloseImmediately();
		StackAutoRelease(sceneFade);
		debugStep ++;

		// シーンタイトル
		GameObject sceneTitle = Utils.InstantiatePrefab("SceneTitles/LaboratorySceneTitle", "Layers/Layer8");
		StackAutoRelease(sceneTitle);
		debugStep ++;
		
		// メインメニュー
		mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(new MainMenu.EventHandler(MainMenuEventHandler));
		mainMenu.SetPage(MainMenu.Page.LABORATORY);
		StackAutoRelease(mainMenu);
		debugStep ++;

		// ラボ背景
		GameObject bg = Utils.InstantiatePrefab("Bg/LaboratoryBg", "Layers/Layer15");
		// Texture読み込み
		bg.GetComponent<Renderer>().material.mainTexture = Utils.CreateTextureFromImgFile("bg_labo_01.img");
		StackAutoRelease(bg);
		debugStep ++;
		
		// シーンタイトル
		GameObject title = Utils.InstantiatePrefab("ItemShopScene/ItemShopTitle", "Layers/Layer10");
		StackAutoRelease(title);
		debugStep ++;

		// アイテムウィンドウタブ
		GameObject window = Utils.InstantiatePrefab("Commons/ItemWindowWithTab", "Layers/Layer10");
		StackAutoRelease(window);
		debugStep ++;

		// 種類
		if (type < 0) {
			// Covers only the default constructor, which left type at -1; nextType is kept equal
			// so MAIN does not see a tab change.
			type = nextType = SearchNewItemPageType();
		}
		debugStep ++;

		// タブメニュー
		tabMenu = Utils.InstantiatePrefabComponent<TabMenu>("ItemShopScene/ItemTabMenu", "Layers/Layer9");
		tabMenu.SetInfo(soundManager);
		tabMenu.RegisterCollectEventHandler(new TabMenu.TabButtonEventHandler(TabMenuEventHandler));
		tabMenu.SetCursorPos(type);
		// Tab index 0 is supplements and 1 is stones, matching KIND_SUPPLEMENT and KIND_STONE.
		tabMenu.SetNewMarkFlg(0, gameData.ExistNewSupplement());
		tabMenu.SetNewMarkFlg(1, gameData.ExistNewStone());
		StackAutoRelease(tabMenu);
		debugStep ++;
		
		// ページスクロール
		scroller = Utils.InstantiatePrefabComponent<PageScrollObject>("Commons/ItemScroller", "Layers/Layer9");
		// Both handlers go on the same scroller: the generic one disables page colliders when a
		// drag begins, and the page one enables them again.
		scroller.RegisterEventHandler(new ScrollObject.EventHandler(ScrollEventHandler));
		scroller.RegisterEventHandler(new PageScrollObject.EventHandler(PageScrollEventHandler));
		scroller.transform.Translate(new Vector3(0.0F, SCROLLER_POS_Y, 0.0F));
		StackAutoRelease(scroller);
		debugStep ++;

		// ジェスチャ
		GestureObject gesture = Utils.InstantiatePrefabComponent<GestureObject>("Commons/ItemGesture", "Layers/Layer17");
		gesture.RegisterEventHandler(new GestureObject.EventHandler(GestureEventHandler));
		gesture.transform.Translate(new Vector3(0.0F, SCROLLER_POS_Y, 0.0F));
		StackAutoRelease(gesture);
		debugStep ++;

		// 現在のページ番号
		if (currentPageNo < 0) {
			// Only when no page was given; otherwise the page computed from the item id is kept.
			currentPageNo = SearchNewItemPageNo(type);
		}
		// トータルページ数
		totalPageNum = GetTotalPageNum(type);
		debugStep ++;
		
		// ページ
		pages = new ItemPage[3];
		// Slot 0 is shifted one pageSize left and slot 2 one pageSize right of slot 1, which stays
		// at the scroller origin.
		pages[0] = CreatePrevPage(type, currentPageNo, totalPageNum);
		pages[1] = CreatePage(type, currentPageNo, totalPageNum);
		pages[2] = CreateNextPage(type, currentPageNo, totalPageNum);
		debugStep ++;
		

		// 左矢印ボタン
		ButtonObject leftButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/LeftArrowButton", "Layers/Layer8");
		leftButton.transform.Translate(new Vector3(ARROW_POS_X, ARROW_POS_Y, 0.0F));
		leftButton.id = (int)Button.LEFT;
		leftButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(leftButton);
		debugStep ++;
		
		// 右矢印ボタン
		ButtonObject rightButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/RightArrowButton", "Layers/Layer8");
		// Mirrors the left arrow against the right edge of the required screen width.
		rightButton.transform.Translate(new Vector3(gameScreen.requireWidth - ARROW_POS_X, ARROW_POS_Y, 0.0F));
		rightButton.id = (int)Button.RIGHT;
		rightButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(rightButton);
		debugStep ++;

		// ページ情報
		pageInfo = Utils.InstantiatePrefabComponent<PageInfo>("Commons/PageInfo", "Layers/Layer8");
		pageInfo.transform.Translate(new Vector3(0.0F, PAGE_INFO_POS_Y, 0.0F));
		// The label is one-based while currentPageNo is zero-based.
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1);
		pageInfo.totalPageNum.SetNumber(totalPageNum);
		StackAutoRelease(pageInfo);
		debugStep ++;
		
		// ポイントラベル
		pointLabel = Utils.InstantiatePrefabComponent<PointLabel>("Commons/PointLabel", "Layers/Layer8");
		pointLabel.SetInfo(gameData.point);
		pointLabel.transform.Translate(new Vector3(0.0F, POINT_LABEL_POS_Y, 0.0F));
		StackAutoRelease(pointLabel);
		debugStep ++;

		// 戻るボタン
		ButtonObject backButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/BackButton", "Layers/Layer8");
		backButton.transform.Translate(new Vector3(BACK_BUTTON_POS_X, BACK_BUTTON_POS_Y, 0.0F));
		backButton.id = (int)Button.BACK;
		backButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(backButton);
		debugStep ++;

		// ダイアログフェード
		dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
		StackAutoRelease(dialogFade);
		debugStep ++;

		// Clears any touch that was recorded during setup.
		touched = Button.NONE;
		
		// 初期状態
		SetNextState(State.INIT);
		debugStep ++;

	}
	
	/// 新アイテムのページ種類を検索する
	private int SearchNewItemPageType() {

		// Returns the first tab holding an item in state 1 (new), checking supplements before
		// stones; with no new item it falls back to 0.
		int num = dataManager.GetSupplementInfoNum();
		
		for (int i = 0; i < num; i++) {
			if (gameData.GetSupplementState(i) == 1) {
				return 0;
			}
		}
		
		num = dataManager.GetStoneInfoNum();
		
		for (int i = 0; i < num; i++) {
			if (gameData.GetStoneState(i) == 1) {
				return 1;
			}
		}
		
		return 0;

	}
	
	/// 新アイテムのページ番号を検索する
	private int SearchNewItemPageNo(int type) {
		
		// Returned when no item of the type is new, so the first page is shown.
		int pageNo = 0;	
		int size;
		
		if (type == 0) {
			size = dataManager.GetSupplementInfoNum();
		} else {
			size = dataManager.GetStoneInfoNum();
		}
		
		for (int i = 0; i < size; i++) {
			if (type == 0) {
				if (gameData.GetSupplementState(i) == 1) {
					// Six items per page: a new item at index 8 gives page 1.
					return i / 6;
				}
			} else {
				if (gameData.GetStoneState(i) == 1) {
					return i / 6;
				}
			}
		}
		
		return pageNo;
		
	}

	/// 前のページを生成する
	private ItemPage CreatePrevPage(int type, int pageNo, int totalPageNum) {

		ItemPage page = Utils.InstantiatePrefabComponent<ItemPage>("ItemShopScene/ItemPage", scroller.target.transform);
		// Adds totalPageNum before the modulo so page 0 wraps to the last page: with 4 pages, (0 -
		// 1 + 4) % 4 = 3.
		int prePageNo = (pageNo - 1 + totalPageNum) % totalPageNum;
		page.SetInfo(dataManager, type, prePageNo);
		page.RegisterEventHandler(new ItemPage.EventHandler(PageEventHandler));
		page.transform.Translate(-scroller.pageSize, 0.0F, 0.0F);

		return page;
		
	}
	
	/// 現在のページを生成する
	private ItemPage CreatePage(int type, int pageNo, int totalPageNum) {

		ItemPage page = Utils.InstantiatePrefabComponent<ItemPage>("ItemShopScene/ItemPage", scroller.target.transform);
		page.SetInfo(dataManager, type, pageNo);
		page.RegisterEventHandler(new ItemPage.EventHandler(PageEventHandler));

		return page;
		
	}
	
	/// 次のページを生成する
	private ItemPage CreateNextPage(int type, int pageNo, int totalPageNum) {

		ItemPage page = Utils.InstantiatePrefabComponent<ItemPage>("ItemShopScene/ItemPage", scroller.target.transform);
		// Wraps past the last page: with 4 pages, (3 + 1) % 4 = 0. With a single page, the
		// previous, current and next slots all show page 0.
		int nextPageNo = (pageNo + 1) % totalPageNum;
		page.SetInfo(dataManager, type, nextPageNo);
		page.RegisterEventHandler(new ItemPage.EventHandler(PageEventHandler));
		page.transform.Translate(scroller.pageSize, 0.0F, 0.0F);

		return page;
		
	}

	protected override void Dispose() {
	}
	
	// メインメニューのイベントハンドラ
	private void MainMenuEventHandler(AbstractScene nextScene) {
	
		// Only recorded here; MAIN sees a non-null nextScene and starts the scene change.
		this.nextScene = nextScene;
		
	}
	
	// タブメニューのイベントハンドラ
	private void TabMenuEventHandler(int index) {
	
		// Applied in MAIN, where a difference from type rebuilds the pages.
		nextType = index;

	}
	
	// ページのイベントハンドラ
	private void PageEventHandler(int id) {
		
		// The id is the item index within the whole type, not the slot on the page; MAIN reads it
		// when touched is ITEM.
		selectedItemId = id; 
		touched = Button.ITEM;
		
	}

	// スクロールのイベントハンドラ
	private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent) {

		switch (scrollEvent) {
		
		case ScrollObject.ScrollEvent.BEGAN:
			// Stops a drag from also selecting an item on a page.
			SetPagesCollidersEnabled(false);
			break;
			
		case ScrollObject.ScrollEvent.ENDED:
			break;
		
		}

	}

	// ページスクロールのイベントハンドラ
	private void PageScrollEventHandler(int pageNo) {

		// Called when the page scroll reports a page, re-enabling the colliders turned off at drag
		// start or by an arrow button.
		SetPagesCollidersEnabled(true);
		
	}
	
	public void GestureEventHandler(GestureObject gestureObject, GestureObject.GestureEvent gestureEvent, params object[] args) {
		
		// Ignores flicks in any pass where a button or item was touched.
		if (touched == Button.NONE) {
			
			switch (gestureEvent) {
			
			case GestureObject.GestureEvent.FLICK_LEFT:
				// A left flick moves forward by one page, like the right arrow.
				scroller.StartForceScroll(1);
				break;
				
			case GestureObject.GestureEvent.FLICK_RIGHT:
				scroller.StartForceScroll(-1);
				break;
				
			}

		}
		
	}

	// ボタンイベントハンドラ
	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent) {
	
		switch (touchEvent) {
		
		case ButtonObject.TouchEvent.ENDED:
			// Button ids were set from the Button enum when each button was created, so the cast
			// gives back the enum value; the same ids come from dialog buttons.
			touched = (Button) buttonObject.id;
			break;
		
		}

	}

	protected override void Proc(System.Enum state) {
		
        debugState = ((State) state).ToString();

		switch ((State) state) {
		
		// 初期化
		case State.INIT:
			SetNextState(State.FADE_OPEN);
			break;

		// フェードオープン
		case State.FADE_OPEN:

			// Stays in FADE_OPEN and checks again on the next pass while the previous scene is
			// still unloading.
			if (sceneManager.IsUnloading == false) {

				soundManager.PlayBgmJgl (BgmJglId.BGM_MAIN);

				sceneFade.Open(true);
				EnqueueWait(sceneFade);
					
				SetNextState(State.MAIN_INIT);
				
			}
			break;
		
		// 初期化
		case State.MAIN_INIT:
			SetNextState(State.MAIN);
			// Falls straight into MAIN in the same pass, so returning from a dialog costs no extra
			// frame.
			goto case State.MAIN;
		
		// メイン
		case State.MAIN:
					
			// メインメニューのイベント
			if (nextScene != null) {
				// A main menu choice takes priority over any other input in this pass.
				SetNextState(State.CHANGE_SCENE_INIT);
				break;
			}
			
			// 種類変更
			if (type != nextType) {

				type = nextType;
				// A tab switch always starts at the first page of the new type.
				currentPageNo = 0;
				totalPageNum = GetTotalPageNum(type);
				
				// ページ情報を更新
				pageInfo.currentPangNum.SetNumber(currentPageNo + 1);
				pageInfo.totalPageNum.SetNumber(totalPageNum);

				// スクローラの位置をリセット
				scroller.Reset();
				
				// ページを再構築
				foreach (ItemPage page in pages) {
					// All three slots are destroyed and rebuilt because every page shows items of
					// the old type.
					Utils.Destroy(page);
				}
				pages[0] = CreatePrevPage(type, currentPageNo, totalPageNum);
				pages[1] = CreatePage(type, currentPageNo, totalPageNum);
				pages[2] = CreateNextPage(type, currentPageNo, totalPageNum);
				
			}
			
			// ページスクロール中なら、左エリアと右エリアにページを生成する
			if (scroller.isPageScrolling) {
				// A positive offset means the view has moved one page forward: the ring is rotated
				// left and StartForceScroll(0) finishes the snap onto the new centre.
				int pageNo = scroller.GetPageNo();
				if (pageNo > 0) {
					ShiftPageToLeft();
					// ページのスクロールが完了するまで
					scroller.StartForceScroll(0);
				} else if (pageNo < 0) {
					ShiftPageToRight();
					// ページのスクロールが完了するまで
					scroller.StartForceScroll(0);
				}
			}
			
			// スクロール中なら、ページ情報を更新する
			if (scroller.isScrolling) {
				// Previews the page under the view during a drag; C# % keeps the sign, so from
				// page 0 with offset -1 and 4 pages, -1 becomes 3 and "4" is shown.
				int pageNo = (currentPageNo + scroller.GetPageNo()) % totalPageNum;
				if (pageNo < 0) {
					pageNo += totalPageNum;
				}
				pageInfo.currentPangNum.SetNumber(pageNo + 1, 0, true);
			}

			// 各ボタンのタッチを判定する。
			switch (touched) {
			
			// ページの商品
			case Button.ITEM:
				// Item states as used here: 0 locked, 1 new, 2 seen.
				int itemState = GetItemState(type, selectedItemId);
				if (itemState == 0) {	// ロック中なら、
					soundManager.PlaySeVo(SeVoId.SE_NG);
				} else {
					soundManager.PlaySeVo(SeVoId.SE_OPEN);
					if (itemState == 1) {	// 新規フラグならそれを落とす
						// Clears the new flag once, then saves and updates every new mark: the tab
						// (type doubles as tab index), the page slot, and the laboratory mark on
						// the main menu when no new kit or item remains.
						SetItemState(type, selectedItemId, 2);
						gameData.Save();
						tabMenu.SetNewMarkFlg(type, gameData.ExistNewItem(type));
						SetPageNewMarkFlg(selectedItemId, false);
						if (!gameData.ExistNewKit() && !gameData.ExistNewItem()) {
							mainMenu.SetLaboratoryNewMarkFlg(false);
						}
					}
					// アイテム購入の確認ダイアログ
					SetNextState(State.BUY_ITEM_CONFIRM_INIT);
				}
				break;
			
			// 左ボタン
			case Button.LEFT:
			
				soundManager.PlaySeVo(SeVoId.SE_NEXT);
				
				if (scroller.isPageScrolling) {
					// ページスナップでスクロール後、さらに矢印ボタンを押したら、
					bool right = false;
					int pageNo;
					// A press during a snap first settles the scroller on a whole page computed
					// from the target offset, truncated toward zero, so a second press moves on
					// from there; in the non-negative branch the value is reduced by one and the
					// ring is rotated right before scrolling back.
					if (scroller.target.position.x < 0) {
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
					} else {
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) - 1;
						right = true;
					}
					scroller.MovePageImmediately(pageNo);
					if (right) {
						ShiftPageToRight();
					} 
					scroller.StartForceScroll(-1);
				} else {
					scroller.StartForceScroll(-1);
				}

				// キャンセルされるまでページのコライダを無効にする。
				SetPagesCollidersEnabled(false);
				break;
				
			// 右ボタン
			case Button.RIGHT:
				
				soundManager.PlaySeVo(SeVoId.SE_NEXT);
				
				if (scroller.isPageScrolling) {
					// ページスナップでスクロール後、さらに矢印ボタンを押したら、
					bool left = false;
					int pageNo;
					// Mirror of the LEFT case: for a non-positive target position the offset is
					// raised by one and the ring is rotated left before scrolling forward.
					if (scroller.target.position.x > 0) {
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
					} else {
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) + 1;
						left = true;
					}
					scroller.MovePageImmediately(pageNo);
					if (left) {
						ShiftPageToLeft();
					} 
					scroller.StartForceScroll(1);
				} else {
					scroller.StartForceScroll(1);
				}

				// キャンセルされるまでページのコライダを無効にする。
				SetPagesCollidersEnabled(false);
				break;	
			
			// 戻るボタン
			case Button.BACK:
	
				soundManager.PlaySeVo(SeVoId.SE_BACK);
				
				// Only the two BackSecne values are handled; nextScene is then used by
				// CHANGE_SCENE.
				switch (backSecne) {
				case BackSecne.LABORATORY_MENU:
					nextScene = new LaboratoryMenuScene(false);
					break;
				case BackSecne.MAIN:
					nextScene = new MainScene();
					break;					
				}
				
				SetNextState(State.CHANGE_SCENE_INIT);
				break;

			}

			break;
		
		// アイテム購入の確認ダイアログ表示
		case State.BUY_ITEM_CONFIRM_INIT:
			
			// ダイアログフェードを閉じる
			dialogFade.Close();
			EnqueueWait(dialogFade);
		
			// システムダイアログを生成
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			
			// システムダイアログのコンテンツを設定
			List<string> contents = new List<string>();
			
			// 回復アイテム
			if (type == 0) {
				SupplementInfo supplementInfo = dataManager.GetSupplementInfo(selectedItemId);
				// The dialog text is the bracketed item name, then its description lines, then the
				// shared purchase confirmation lines; any type other than 0 is read as a stone.
				contents.Add(string.Format("【{0}】", supplementInfo.name));
				string[] descriptions = supplementInfo.GetDescriptions();
				foreach (string str in descriptions) {
					contents.Add(str);
				}
			} else {
				StoneInfo stoneInfo = dataManager.GetStoneInfo(selectedItemId);
				contents.Add(string.Format("【{0}】", stoneInfo.name));
				string[] descriptions = stoneInfo.GetDescriptions();
				foreach (string str in descriptions) {
					contents.Add(str);
				}
			}
			
			string[] confirmDescriptions = StringConst.BUY_ITEM_CONFIRM;
			foreach (string str in confirmDescriptions) {
				contents.Add(str);
			}
			systemDialog.SetContents(contents.ToArray(), 10.0F, 10.0F);
			
			// システムダイアログのボタンを設定
			systemDialog.SetButton(
				"SystemButtons/BackButton", "SystemButtons/BuyButton", 
				(int)Button.BACK, (int)Button.BUY, 
				new ButtonObject.EventHandler(ButtonEventHandler)
			);
			
			// システムダイアログをオープン
			systemDialog.Open();
			EnqueueWait(systemDialog);
			
			SetNextState(State.BUY_ITEM_CONFIRM);
			break;
		
		// 購入確認
		case State.BUY_ITEM_CONFIRM:
			
			switch (touched) {
			
			// 購入
			case Button.BUY:
			
				// 所持数
				int stockNum = GetStockNum(type, selectedItemId);
				
				// 所持数の制限を超えていたら、
				if (stockNum >= 99) {
				
					soundManager.PlaySeVo(SeVoId.SE_NG);
				
					// システムダイアログを消去
					Utils.Destroy(systemDialog);
					
					// 持ちすぎてるダイアログ表示へ
					SetNextState(State.MAX_ITEM_MESSAGE_INIT);
					
				} else {
				
					int price = GetPrice(type, selectedItemId);

					// 現在の所持ポイントと比べて足りていたら、
					if (gameData.point >= price) {	
						
						soundManager.PlaySeVo(SeVoId.SE_POINT);
						
						// ポイントを減算する
						gameData.point -= price;
						// 所持数を増やす
						SetStockNum(type, selectedItemId, stockNum + 1);
						gameData.Save();
						// ポイント表示を回す
						pointLabel.ChangePoint(pointLabel.targetPoint - price);
						// ページの所持数を更新
						SetPageStockNum(selectedItemId, stockNum + 1);
						
						// ダイアログフェードを開ける
						dialogFade.Open(true);
						EnqueueWait(dialogFade);
						
						// システムダイアログを閉じる
						systemDialog.Close();
						EnqueueWait(systemDialog);
						
						// メインへ戻る
						SetNextState(State.BUY_ITEM_CONFIRM_FINAL);
						
					// 足りていなかったら、
					} else {
						
						soundManager.PlaySeVo(SeVoId.SE_NG);

						// システムダイアログを消去
						Utils.Destroy(systemDialog);
						
						// ポイント不足ダイアログ表示へ
						SetNextState(State.NO_POINT_MESSAGE_INIT);
						
					}
					
				}
				break;
				
			// 戻る
			case Button.BACK:
			
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
			
				// ダイアログフェードを開ける
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
			
				// システムダイアログを閉じる
				systemDialog.Close();
				EnqueueWait(systemDialog);
						
				// メインへ戻る
				SetNextState(State.BUY_ITEM_CONFIRM_FINAL);
				break;
				
			}

			break;
			
		// アイテム選択のシステムダイアログをクローズさせるかどうか
		case State.BUY_ITEM_CONFIRM_FINAL:
			// Destroys the dialog that was closed in the previous state before going back to the
			// shop.
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		
		// ポイント不足メッセージ
		case State.NO_POINT_MESSAGE_INIT:
			
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			
			systemDialog.SetContents(StringConst.NO_POINT_MESSAGE, 10.0F, 10.0F);
			
			systemDialog.SetButton(
				null, "SystemButtons/CloseButton", 
				(int)Button.NONE, (int)Button.CLOSE, 
				new ButtonObject.EventHandler(ButtonEventHandler)
			);
			
			systemDialog.Open();
			EnqueueWait(systemDialog);
			
			SetNextState(State.NO_POINT_MESSAGE);
			break;
			
		// ポイント不足
		case State.NO_POINT_MESSAGE:
		
			switch (touched) {
			
			// 閉じる
			case Button.CLOSE:
			
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
			
				// ダイアログフェードを開ける
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
			
				// システムダイアログを閉じる
				systemDialog.Close();
				EnqueueWait(systemDialog);
						
				// メインへ戻る
				SetNextState(State.NO_POINT_MESSAGE_FINAL);
				break;
				
			}
			break;
			
		// ポイント不足でのメッセージをクローズさせるかどうか
		case State.NO_POINT_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;

		case State.MAX_ITEM_MESSAGE_INIT:
			
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			
			systemDialog.SetContents(StringConst.MAX_ITEM_MESSAGE, 10.0F, 10.0F);
			
			systemDialog.SetButton(
				null, "SystemButtons/CloseButton", 
				(int)Button.NONE, (int)Button.CLOSE, 
				new ButtonObject.EventHandler(ButtonEventHandler)
			);
			
			systemDialog.Open();
			EnqueueWait(systemDialog);
			
			SetNextState(State.MAX_ITEM_MESSAGE);
			break;

		// メッセージ
		case State.MAX_ITEM_MESSAGE:
		
			switch (touched) {
			
			// 閉じる
			case Button.CLOSE:
			
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
			
				// ダイアログフェードを開ける
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
			
				// システムダイアログを閉じる
				systemDialog.Close();
				EnqueueWait(systemDialog);
						
				// メインへ戻る
				SetNextState(State.MAX_ITEM_MESSAGE_FINAL);
				break;
				
			}
			break;
			
		// メッセージをクローズさせるかどうか
		case State.MAX_ITEM_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
		
		// シーン移動の初期化
		case State.CHANGE_SCENE_INIT:
			// nextScene was set by either the main menu handler or the BACK button before this
			// state is entered.
			sceneFade.Close();
			EnqueueWait(sceneFade);
			SetNextState(State.CHANGE_SCENE);
			break;

		// シーン移動
		case State.CHANGE_SCENE:
			sceneManager.ChangeScene(nextScene);
			break;

		}

	}


	protected override void PostProc() {
		
		base.PostProc();
		
		// Clears the touch after each pass so a single tap is never handled twice.
		touched = Button.NONE;
	
	}

	/// ページのコライダを有効にするかどうか
	private void SetPagesCollidersEnabled(bool enabled) {
		
		// Covers all three slots, including the off-screen neighbours.
		foreach (ItemPage page in pages) {
			page.SetCollidersEnabled(enabled);
		}
		
	}

	/// 合計ページ数を取得します。
	private int GetTotalPageNum(int type) {
	
		int size;
		
		if (type == 0) {
			size = dataManager.GetSupplementInfoNum();
		} else {
			size = dataManager.GetStoneInfoNum();
		}
		
		// Ceiling division by six: 13 items give 2 full pages plus 1 partial, so 3 pages; zero
		// items give 0.
		int totalPageNum = size / 6;
		if (size % 6 != 0) {
			totalPageNum++;
		}
		
		return totalPageNum;
		
	}
	
	/// アイテムの状態を取得します。
	private int GetItemState(int type, int id) {
	
		int state;
		
		// Type 0 reads supplements; any other value reads stones. The state, price and stock
		// helpers below split on type the same way.
		if (type == 0) {
			state = gameData.GetSupplementState(id);
		} else {
			state = gameData.GetStoneState(id);
		}

		return state;
				
	}
	
	/// アイテムの状態を設定します。
	private void SetItemState(int type, int id, int state) {
	
		if (type == 0) {
			gameData.SetSupplementState(id, state);
		} else {
			gameData.SetStoneState(id, state);
		}

	}
	
	/// 値段を取得します。
	private int GetPrice(int type, int id) {
	
		int price;
			
		if (type == 0) {
			price = dataManager.GetSupplementInfo(id).price;
		} else {
			price = dataManager.GetStoneInfo(id).price;
		}
		
		return price;

	}
	
	/// 所持数を取得します。
	private int GetStockNum(int type, int id) {
	
		int stockNum;
			
		if (type == 0) {
			stockNum = gameData.GetSupplementStockNum(id);
		} else {
			stockNum = gameData.GetStoneStockNum(id);
		}
		
		return stockNum;
		
	}

	/// 所持数を保存します。
	private void SetStockNum(int type, int id, int num) {

		if (type == 0) {
			gameData.SetSupplementStockNum(id, num);
		} else {
			gameData.SetStoneStockNum(id, num);
		}

	}

	/// ページのスクロール前処理（現在のページ番号を更新し、ページ情報の情報を更新し、左端のページを破棄し、右端のページを左へ移動してから生成する。）
	private void ShiftPageToLeft() {

		// 現在のページ番号を更新！超重要！！
		currentPageNo = (currentPageNo + 1) % totalPageNum;

		// ページ情報を更新
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1);
	
		// 左ページを削除
		Utils.Destroy(pages[0]);
		
		// 中央ページを左へ移動
		pages[0] = pages[1];
		pages[0].transform.Translate(-scroller.pageSize, 0.0F, 0.0F);
		
		// 右ページを左へ移動
		pages[1] = pages[2];
		pages[1].transform.Translate(-scroller.pageSize, 0.0F, 0.0F);
		
		// 新ページを生成し右へ移動
		pages[2] = CreateNextPage(type, currentPageNo, totalPageNum);
		// The pages moved one pageSize left, so the scroll target moves one pageSize right to keep
		// the view in place.
		scroller.target.Translate(scroller.pageSize, 0.0F, 0.0F);

	}

	/// ページのスクロール前処理（現在のページ番号を更新し、ページ情報の情報を更新し、右端のページを破棄し、左端のページを右へ移動してから生成する。）
	private void ShiftPageToRight() {

		// 現在のページ番号を更新！超重要！
		currentPageNo = (currentPageNo - 1 + totalPageNum) % totalPageNum;

		// ページ情報を更新
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1);
	
		// 右ページを削除
		Utils.Destroy(pages[2]);
		
		// 中央ページを右へ移動
		pages[2] = pages[1];
		pages[2].transform.Translate(scroller.pageSize, 0.0F, 0.0F);
		
		// 左ページを右へ移動
		pages[1] = pages[0];
		pages[1].transform.Translate(scroller.pageSize, 0.0F, 0.0F);
		
		// 新ページを生成し左へ移動
		pages[0] = CreatePrevPage(type, currentPageNo, totalPageNum);
		// Offsets the one-page right shift of the pages so the visible content does not jump.
		scroller.target.Translate(-scroller.pageSize, 0.0F, 0.0F);

	}
	
	/// ページを走査し、それが持つNEWマークのフラグを設定する
	private void SetPageNewMarkFlg(int id, bool enabled) {
		
		foreach (ItemPage page in pages) {
			if (page.ContaintId(id)) {
				// Every slot holding the item is updated, which covers totals of one or two pages
				// where the same page fills several slots; id % 6 is the slot on the page.
				int _id = id % 6;
				page.SetNewMarkFlg(_id, enabled);
			}
		}

	}

	/// ページを走査し、それが持つ所持数を設定する
	private void SetPageStockNum(int id, int num) {

		foreach (ItemPage page in pages) {
			if (page.ContaintId(id)) {
				// Same scan as SetPageNewMarkFlg, keeping the stock shown in every copy of the
				// page in step.
				int _id = id % 6;
				page.SetStockNum(_id, num);
			}
		}
		
	}

	/// 状態の列挙です。
	private enum State {
		/// <summary>
		/// The declaration order carries no meaning of its own: Proc moves between these values
		/// only through SetNextState and one goto.
		/// </summary>
		INIT = 0,
		FADE_OPEN,
		MAIN_INIT,
		MAIN,
		BUY_ITEM_CONFIRM_INIT,
		BUY_ITEM_CONFIRM,
		BUY_ITEM_CONFIRM_FINAL,
		NO_POINT_MESSAGE_INIT,
		NO_POINT_MESSAGE,
		NO_POINT_MESSAGE_FINAL,
		MAX_ITEM_MESSAGE_INIT,
		MAX_ITEM_MESSAGE,
		MAX_ITEM_MESSAGE_FINAL,
		CHANGE_SCENE_INIT,
		CHANGE_SCENE
	}

}
