/*
 * Runs the point shop screen. Init builds the scene objects and a three-page ring of product pages
 * inside a page scroller. Proc is a state machine covering browsing, the purchase confirmation
 * dialog, the network purchase, receipt re-verification, and the error, point-cap and scene-change
 * flows. The button and page handlers only record a Button value in touched (and the item index).
 * The gesture and scroll handlers act directly. Proc reads touched during a step, and PostProc
 * resets it to NONE, so a recorded touch lasts for one step. Page numbers wrap modulo totalPageNum
 * in both directions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ポイントショップのシーンクラス
/// </summary>
public class PointShopScene : AbstractScene
{
	/// <summary>
	/// The right arrow uses the same offset measured from the right edge: gameScreen.requireWidth -
	/// ARROW_POS_X.
	/// </summary>
	private const float ARROW_POS_X	= 38.0f;
	private const float ARROW_POS_Y	= -329.0f;

	/// <summary>
	/// The scroller and the gesture object are both moved down by this amount, so the flick area
	/// lines up with the scrolled pages.
	/// </summary>
	private const float SCROLLER_POS_Y	= -164.0f;

	private const float PAGE_INFO_POS_Y	= -472.0f;

	private const float POINT_LABEL_POS_Y	= -555.0f;

	private const float BACK_BUTTON_POS_X	= 397.0f;
	private const float BACK_BUTTON_POS_Y	= -551.0f;

	/// <summary>
	/// ゲームデータ
	/// </summary>
	private GameData gameData;
	/// <summary>
	/// シーンのフェードオブジェクト
	/// </summary>
	private FadeObject sceneFade;

	/// <summary>
	/// スクロールオブジェクト
	/// </summary>
	private PageScrollObject scroller;
	/// <summary>
	/// 購入するページ情報を表示するページ
	/// </summary>
	private PointPage[] pages;
	/// <summary>
	/// ページ情報
	/// </summary>
	private PageInfo pageInfo;
	/// <summary>
	/// ポイント情報
	/// </summary>
	private PointLabel pointLabel;

	/// <summary>
	/// 確認メッセージのダイアログ背景のフェードオブジェクト
	/// </summary>
	private FadeObject dialogFade;
	/// <summary>
	/// 確認メッセージのダイアログ
	/// </summary>
	private SystemDialog systemDialog;

	/// <summary>
	/// 選択されているボタン
	/// </summary>
	private Button touched;
	/// <summary>
	/// 次のシーン
	/// </summary>
	private AbstractScene nextScene;

	/// <summary>
	/// 表示中のページの番号
	/// </summary>
	private int currentPageNo;
	/// <summary>
	/// ページ数
	/// </summary>
	private int totalPageNum;
	/// <summary>
	/// 選択されている商品のインデックス
	/// </summary>
	private int selectedItemIndex;

	/// <summary>
	/// ボタンオブジェクトのID
	/// </summary>
	enum Button
	{
		/// <summary>
		/// NONE means nothing was touched this step. It is also passed as the id of the absent left
		/// button in single-button dialogs.
		/// </summary>
		NONE,
		/// <summary>
		/// ITEM comes from PageEventHandler, not from a ButtonObject id. The chosen product is held
		/// separately in selectedItemIndex.
		/// </summary>
		ITEM,

		LEFT,
		RIGHT,
		BUY,	// 購入する
		CLOSE,
		BACK,	// 戻る
		YES, 	// はい
		NO,		// いいえ
	};

	/// <summary>
	/// ステップ処理の要素
	/// </summary>
	enum State
	{
		INIT,
		FADE_OPEN,
		MAIN_INIT,
		MAIN,
		/// <summary>
		/// Each dialog flow uses the same pattern: an _INIT state creates and opens the dialog, a
		/// waiting state polls touched, and a _FINAL state destroys the dialog and returns to
		/// MAIN_INIT.
		/// </summary>
		PURCHASE_POINT_CONFIRM_INIT,
		PURCHASE_POINT_CONFIRM,
		PURCHASE_POINT_CONFIRM_FINAL,
		NETWORK_CONNECTION_PURCHASE_INIT,
		NETWORK_CONNECTION_PURCHASE,
		
		/// <summary>
		/// The verify group is entered when a purchase ends with RETRY, or from MAIN when the
		/// purchase manager still holds an unfinished transaction.
		/// </summary>
		VERIFY_RETRY_CONFIRM_INIT,
		VERIFY_RETRY_CONFIRM,
		VERIFY_RETRY_CONFIRM_YES,
		VERIFY_RETRY_CONFIRM_NO,
		NETWORK_CONNECTION_VERIFY_INIT,
		NETWORK_CONNECTION_VERIFY,
		
		PURCHASE_ERROR_MESSAGE_INIT,
		PURCHASE_ERROR_MESSAGE,
		PURCHASE_ERROR_MESSAGE_FINAL,
		
		MAX_POINT_MESSAGE_INIT,
		MAX_POINT_MESSAGE,
		MAX_POINT_MESSAGE_FINAL,
		
		CHANGE_SCENE_INIT,
		CHANGE_SCENE,
	};

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void Init()
	{
		// debugStep is raised before each block below, so its last value shows which creation step
		// Init reached.
		debugStep = 80000;
		this.gameData = dataManager.gameData;
		
		// フェードオブジェクトの生成
		debugStep++;
		// The scene starts covered; FADE_OPEN opens this fade to reveal it.
		this.sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		this.sceneFade.CloseImmediately();
		StackAutoRelease(this.sceneFade);

		// タイトルオブジェクト
		debugStep++;
		GameObject title = Utils.InstantiatePrefab("SceneTitles/LaboratorySceneTitle", "Layers/Layer8");
		StackAutoRelease(title);

		// メインメニューの生成
		debugStep++;
		MainMenu mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(MainMenuEventHandler);
		mainMenu.SetPage(MainMenu.Page.LABORATORY);
		StackAutoRelease(mainMenu);

		// 背景画像
		debugStep++;
		GameObject background = Utils.InstantiatePrefab("Bg/LaboratoryBg", "Layers/Layer15");
		// The prefab's material texture is replaced with one loaded from an image file.
		background.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_labo_01.img");
		StackAutoRelease(background);

		// タイトル
		debugStep++;
		GameObject itemWindowTitle = Utils.InstantiatePrefab("PointShopScene/PointShopTitle", "Layers/Layer10");
		StackAutoRelease(itemWindowTitle);

		// セットされるアイテムを表示する枠
		debugStep++;
		GameObject itemScrollerWindow = Utils.InstantiatePrefab("OyajiShopScene/ItemWindowNoTab", "Layers/Layer10");
		StackAutoRelease(itemScrollerWindow);

		// スクロールオブジェクト生成
		debugStep++;
		// Two handlers split the work. ScrollEventHandler disables page colliders when a drag
		// begins, and PageScrollEventHandler re-enables them once a page move completes.
		this.scroller = Utils.InstantiatePrefabComponent<PageScrollObject>("Commons/ItemScroller", "Layers/Layer9");
		this.scroller.RegisterEventHandler(new ScrollObject.EventHandler(ScrollEventHandler));
		this.scroller.RegisterEventHandler(new PageScrollObject.EventHandler(PageScrollEventHandler));
		this.scroller.transform.Translate(new Vector3(0.0f, SCROLLER_POS_Y, 0.0f));
		StackAutoRelease(this.scroller);
		
		// ジェスチャーオブジェクトを生成
		debugStep++;
		// Flicks on this object are turned into forced scrolls by GestureEventHandler.
		GestureObject gestureObject = Utils.InstantiatePrefabComponent<GestureObject>("Commons/ItemGesture", "Layers/Layer17");
		gestureObject.RegisterEventHandler(GestureEventHandler);
		gestureObject.transform.Translate(new Vector3(0.0f, SCROLLER_POS_Y, 0.0f));
		StackAutoRelease(gestureObject);
		
		// ページ数の計算
		debugStep++;
		this.currentPageNo = 0;
		// CreatePrevPage, CreateNextPage and the shift methods take remainders by totalPageNum, so
		// at least one product is needed for the page setup below.
		this.totalPageNum = GetTotalPageNum();
		
		// ページの生成
		debugStep++;
		// Slot 0 is the previous page at -pageSize, slot 1 the visible page at the origin, and
		// slot 2 the next page at +pageSize. For example, with 3 pages and page 0 shown, the slots
		// hold pages 2, 0 and 1. With a single page, all three slots show page 0.
		this.pages = new PointPage[3];
		this.pages[0] = CreatePrevPage(this.currentPageNo, this.totalPageNum);
		this.pages[1] = CreatePage(this.currentPageNo, this.totalPageNum);
		this.pages[2] = CreateNextPage(this.currentPageNo, this.totalPageNum);
		
		// 矢印：左
		debugStep++;
		ButtonObject buttonLeft = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/LeftArrowButton", "Layers/Layer8");
		buttonLeft.transform.Translate(ARROW_POS_X, ARROW_POS_Y, 0.0f);
		buttonLeft.id = (int)Button.LEFT;
		buttonLeft.RegisterEventHandler(ButtonEventHandler);
		StackAutoRelease(buttonLeft);

		// 矢印：右
		debugStep++;
		ButtonObject buttonRight = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/RightArrowButton", "Layers/Layer8");
		// This mirrors the left arrow across the screen width.
		buttonRight.transform.Translate(gameScreen.requireWidth - ARROW_POS_X, ARROW_POS_Y, 0.0f);
		buttonRight.id = (int)Button.RIGHT;
		buttonRight.RegisterEventHandler(ButtonEventHandler);
		StackAutoRelease(buttonRight);

		// ページ情報
		debugStep++;
		this.pageInfo = Utils.InstantiatePrefabComponent<PageInfo>("Commons/PageInfo", "Layers/Layer8");
		this.pageInfo.transform.Translate(new Vector3(0.0f, PAGE_INFO_POS_Y, 0.0f));
		// The indicator is 1-based while currentPageNo is 0-based.
		this.pageInfo.currentPangNum.SetNumber(this.currentPageNo + 1);
		this.pageInfo.totalPageNum.SetNumber(this.totalPageNum);
		StackAutoRelease(this.pageInfo);
		
		// ポイント情報
		debugStep++;
		this.pointLabel = Utils.InstantiatePrefabComponent<PointLabel>("Commons/PointLabel", "Layers/Layer8");
		// The label starts from the stored game points. Successful purchases later raise it
		// through ChangePoint from its targetPoint.
		this.pointLabel.SetInfo(this.gameData.point);
		this.pointLabel.transform.Translate(new Vector3(0.0f, POINT_LABEL_POS_Y, 0.0f));
		StackAutoRelease(this.pointLabel);
		
		// 戻るボタン
		debugStep++;
		ButtonObject backButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/BackButton", "Layers/Layer8");
		backButton.transform.Translate(BACK_BUTTON_POS_X, BACK_BUTTON_POS_Y, 0.0f);
		backButton.id = (int)Button.BACK;
		backButton.RegisterEventHandler(ButtonEventHandler);
		StackAutoRelease(backButton);
		
		// ダイアログ背景のフェードオブジェクトを生成
		debugStep++;
		// Dialog states Close this fade to dim the screen behind a dialog and Open it again when
		// returning to MAIN.
		this.dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
		StackAutoRelease(this.dialogFade);

		// タッチしていない事にする。
		debugStep++;
		// No touch is pending when the first Proc step runs.
		this.touched = Button.NONE;

		// 初期化完了！待機ステップへ
		SetNextState(State.INIT);
		debugStep++;
	}

	/// <summary>
	/// ページの生成（前のページ）
	/// </summary>
	/// <param name="pageNo">現在表示しているショップ商品のページ番号</param>
	/// <param name="totalPageNum">ショップ商品のページの総数</param>
	/// <returns>ページ</returns>
	private PointPage CreatePrevPage(int pageNo, int totalPageNum)
	{
		// アイテムページブロックを生成
		PointPage pointPage = Utils.InstantiatePrefabComponent<PointPage>("PointShopScene/PointPage", this.scroller.target.transform);

		// ショップ商品のページの位置からページに設定するページ番号を計算
		int shopProductPageNoToSet = (pageNo - 1 + totalPageNum) % totalPageNum;

		// ページ情報の更新
		pointPage.SetInfo(this.dataManager, this.purchaseManager, shopProductPageNoToSet);

		// ボタンイベントハンドラ登録
		pointPage.RegisterEventHandler(PageEventHandler);

		// ページの位置を調整
		pointPage.transform.Translate(-this.scroller.pageSize, 0.0f, 0.0f);

		// Adding totalPageNum before the remainder keeps the number non-negative. For example,
		// page 0 of 4 gives (0 - 1 + 4) % 4 = 3. The page is placed one pageSize left of the
		// visible slot.
		return pointPage;
	}

	/// <summary>
	/// ページの生成
	/// </summary>
	/// <param name="pageNo">現在表示しているショップ商品のページ番号</param>
	/// <param name="totalPageNum">ショップ商品のページの総数</param>
	/// <returns>ページ</returns>
	private PointPage CreatePage(int pageNo, int totalPageNum)
	{
		// アイテムページブロックを生成
		PointPage pointPage = Utils.InstantiatePrefabComponent<PointPage>("PointShopScene/PointPage", this.scroller.target.transform);

		// ページ情報の更新
		pointPage.SetInfo(this.dataManager, this.purchaseManager, pageNo);

		// ボタンイベントハンドラ登録
		pointPage.RegisterEventHandler(PageEventHandler);

		// No offset is applied, so this page sits at the scroller target's origin, the slot the
		// user sees.
		return pointPage;
	}

	/// <summary>
	/// ページの生成（次のページ）
	/// </summary>
	/// <param name="pageNo">現在表示しているショップ商品のページ番号</param>
	/// <param name="totalPageNum">ショップ商品のページの総数</param>
	/// <returns>ページ</returns>
	private PointPage CreateNextPage(int pageNo, int totalPageNum)
	{
		// アイテムページブロックを生成
		PointPage pointPage = Utils.InstantiatePrefabComponent<PointPage>("PointShopScene/PointPage", this.scroller.target.transform);

		// ショップ商品のページの位置からページに設定するページ番号を計算
		int shopProductPageNoToSet = (pageNo + 1) % totalPageNum;

		// ページ情報の更新
		pointPage.SetInfo(this.dataManager, this.purchaseManager, shopProductPageNoToSet);

		// ボタンイベントハンドラ登録
		pointPage.RegisterEventHandler(PageEventHandler);

		// ページの位置を調整
		pointPage.transform.Translate(this.scroller.pageSize, 0.0f, 0.0f);

		// The number wraps forward, e.g. page 3 of 4 gives (3 + 1) % 4 = 0. The page is placed one
		// pageSize right of the visible slot.
		return pointPage;
	}

	/// <summary>
	/// 破棄時の処理
	/// </summary>
	protected override void Dispose()
	{
	}

	/// <summary>
	/// メインメニューのイベントハンドラ
	/// </summary>
	/// <param name="nextScene">次のシーン</param>
	private void MainMenuEventHandler(AbstractScene nextScene)
	{
		// MAIN checks this value every step; once it is non-null, the scene moves to
		// CHANGE_SCENE_INIT.
		this.nextScene = nextScene;
	}

	/// <summary>
	/// ページのイベントハンドラ
	/// </summary>
	/// <param name="index">ページの要素番号</param>
	private void PageEventHandler(int index)
	{
		// Proc treats this index as a position in the purchase manager's product list and checks
		// it against GetProductInfoNum, so tapping an empty slot only plays the NG sound.
		this.selectedItemIndex = index;
		this.touched = Button.ITEM;
	}

	/// <summary>
	/// スクロールイベントハンドラ
	/// </summary>
	/// <param name="scrollObject">スクロールオブジェクト</param>
	/// <param name="scrollEvent">スクロールイベント</param>
	private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent)
	{
		// Disabling colliders when a drag begins keeps a drag from also counting as an item tap.
		// Nothing is done on ENDED; colliders come back in PageScrollEventHandler.
		switch (scrollEvent)
		{
		case ScrollObject.ScrollEvent.BEGAN:
			// ページのタッチイベントを止める
			SetPagesCollidersEnabled(false);
			break;
		case ScrollObject.ScrollEvent.ENDED:
			break;
		}
	}

	/// <summary>
	/// ページスクロールイベントハンドラ
	/// </summary>
	/// <param name="pageNo">移動したページ数</param>
	private void PageScrollEventHandler(int pageNo)
	{
		// ページのタッチイベントを有効
		SetPagesCollidersEnabled(true);
	}

	/// <summary>
	/// ジェスチャーイベントハンドラ。
	/// </summary>
	/// <param name="gestureObject">ジェスチャーオブジェクト</param>
	/// <param name="gestureEvent">ジェスチャーイベント</param>
	/// <param name="args">拡張パラメーター</param>
	public void GestureEventHandler(GestureObject gestureObject, GestureObject.GestureEvent gestureEvent, params object[] args)
	{
		// Flicks are ignored if a button or item was recorded in the same step. A left flick
		// scrolls forward (+1) and a right flick scrolls back (-1).
		if (this.touched == Button.NONE)
		{
			switch (gestureEvent)
			{
			case GestureObject.GestureEvent.FLICK_LEFT:
				scroller.StartForceScroll(1);
				break;
			case GestureObject.GestureEvent.FLICK_RIGHT:
				scroller.StartForceScroll(-1);
				break;
			}
		}
	}

	/// <summary>
	/// ボタンイベントハンドラ
	/// </summary>
	/// <param name="buttonObject">ボタンオブジェクト</param>
	/// <param name="touchEvent">タッチイベント</param>
	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		// Only a finished touch is recorded, and its id is cast back to Button. Dialog buttons
		// share this handler, so BUY, BACK, YES, NO and CLOSE arrive the same way.
		switch (touchEvent)
		{
		case ButtonObject.TouchEvent.ENDED:
			this.touched = (Button)buttonObject.id;
			break;
		}
	}

	/// <summary>
	/// 処理ステップ
	/// </summary>
	/// <param name="state">処理ステップの要素</param>
	protected override void Proc(Enum state)
	{
		// The current state name is kept for debugging.
		debugState = ((State)state).ToString();
		switch ((State)state)
		{
		case State.INIT:
			SetNextState(State.FADE_OPEN);
			break;
		case State.FADE_OPEN:
			// The BGM and fade-in wait until the scene manager has finished unloading; until then
			// this state repeats each step.
			if (!this.sceneManager.IsUnloading)
			{
				this.soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
				this.sceneFade.Open(true);
				EnqueueWait(this.sceneFade);
				SetNextState(State.MAIN_INIT);
			}
			break;
		case State.MAIN_INIT:
			SetNextState(State.MAIN);
			// Falling through runs MAIN in the same step, so returning from a dialog does not skip
			// a step of input handling.
			goto case State.MAIN;
		case State.MAIN:
			// メインメニュが押されたら
			if (nextScene != null)
			{
				// Leaving the scene takes priority over all other input this step.
				SetNextState(State.CHANGE_SCENE_INIT);
				break;
			}
			
			// スクロールしたか
			if (scroller.isPageScrolling)
			{
				// Once the scroller has moved a full page, the ring is rotated and the target is
				// shifted back by pageSize. StartForceScroll(0) then settles on the new centre
				// page.
				int pageNo = scroller.GetPageNo();
				if (pageNo > 0)
				{
					// 左にスクロールした場合
					ShiftPageToLeft();
					scroller.StartForceScroll(0);
				}
				else if (pageNo < 0)
				{
					// 右にスクロールした場合
					ShiftPageToRight();
					scroller.StartForceScroll(0);
				}
			}
			
			// While scrolling, the indicator tracks the page under the scroll. C# % can return a
			// negative value, so it is corrected. For example, page 0 of 4 with GetPageNo -1 gives
			// -1 % 4 = -1, then 3, and the indicator shows 4.
			if (scroller.isScrolling)
			{
				// ページインディケータの設定
				int pageNoToDisplay = (this.currentPageNo + scroller.GetPageNo()) % this.totalPageNum;
				if (pageNoToDisplay < 0)
				{
					pageNoToDisplay += this.totalPageNum;
				}
				pageInfo.currentPangNum.SetNumber(pageNoToDisplay + 1, 0, true);
			}
			
			switch (this.touched)
			{
			case Button.ITEM:
				// The index must point at an existing product; otherwise the case falls to the NG
				// sound.
				if (this.selectedItemIndex < purchaseManager.GetProductInfoNum())
				{
					// 支払い状況の再確認が必要か
					if (purchaseManager.HasRemainTransaction())
					{
						// エラー音を再生
						soundManager.PlaySeVo(SeVoId.SE_NG);

						SetNextState(State.VERIFY_RETRY_CONFIRM_INIT);
					}
					else
					{
						// 選択音を再生
						soundManager.PlaySeVo(SeVoId.SE_OPEN);

						SetNextState(State.PURCHASE_POINT_CONFIRM_INIT);
					}
				}
				else
				{
					// 選択された枠に商品がないのでNG音のみを再生
					soundManager.PlaySeVo(SeVoId.SE_NG);
				}
				break;
			case Button.LEFT:
				// 次へ音を再生
				soundManager.PlaySeVo(SeVoId.SE_NEXT);

				if (scroller.isPageScrolling)
				{
					bool dirFlag = false;
					int pageNo;
					// If the left arrow is pressed mid-scroll, the scroll is first snapped to a
					// whole page. The offset from the scroller is divided by pageSize and
					// truncated toward zero. A target stopped at positive x is counted as one page
					// further back, the ring is shifted right for that page, and then a -1 scroll
					// starts from the snapped position.
					if (scroller.target.position.x < 0.0f)
					{
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
					}
					else
					{
						// 何故か右の方でコレクションが止まることがあるので、その対策
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) - 1;
						dirFlag = true;
					}
					scroller.MovePageImmediately(pageNo);
					if (dirFlag)
					{
						// 右にスクロールした場合
						ShiftPageToRight();
					}
					scroller.StartForceScroll(-1);
				}
				else
				{
					scroller.StartForceScroll(-1);
				}
				// Page taps stay off until PageScrollEventHandler reports the move is finished.
				SetPagesCollidersEnabled(false);
				break;
			case Button.RIGHT:
				// 次へ音を再生
				soundManager.PlaySeVo(SeVoId.SE_NEXT);

				if (scroller.isPageScrolling)
				{
					bool dirFlag = false;
					int pageNo;
					// This mirrors the left-arrow case: a target stopped at negative x is counted
					// as one page further forward, the ring is shifted left, and then a +1 scroll
					// starts.
					if (scroller.target.position.x > 0.0f)
					{
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
					}
					else
					{
						// 何故か左の方でコレクションが止まることがあるので、その対策
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) + 1;
						dirFlag = true;
					}
					scroller.MovePageImmediately(pageNo);
					if (dirFlag)
					{
						// 左にスクロールした場合
						ShiftPageToLeft();
					}
					scroller.StartForceScroll(1);
				}
				else
				{
					scroller.StartForceScroll(1);
				}
				SetPagesCollidersEnabled(false);
				break;
			// Back always leads to the laboratory menu scene through the same fade-out path the
			// main menu uses.
			case Button.BACK:
				// 戻る音を再生
				soundManager.PlaySeVo(SeVoId.SE_BACK);

				// 次のシーンをセット
				nextScene = new LaboratoryMenuScene(false);

				// シーンを切り替える
				SetNextState(State.CHANGE_SCENE_INIT);
				break;
			}
			break;
		case State.PURCHASE_POINT_CONFIRM_INIT:
			// The backdrop is dimmed before the confirmation dialog opens.
			dialogFade.Close();
			EnqueueWait(dialogFade);

			// システムダイアログを生成
			this.systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			// メッセージをセットして、システムダイアログを開く
			List<string> contentsList = new List<string>();
			// The dialog's first line is the chosen product's title in brackets, followed by every
			// line of PURCHASE_POINT_CONFIRM.
			contentsList.Add(string.Format("【{0}】", purchaseManager.GetProductInfo(this.selectedItemIndex).title));
			foreach (string str in StringConst.PURCHASE_POINT_CONFIRM)
			{
				contentsList.Add(str);
			}
			this.systemDialog.SetContents(contentsList.ToArray(), 9.0f, 9.0f);
			// BACK is on the left and BUY on the right. Both report through ButtonEventHandler, so
			// the choice arrives in touched on a later step.
			this.systemDialog.SetButton("SystemButtons/BackButton", "SystemButtons/BuyButton",
					(int)Button.BACK, (int)Button.BUY, ButtonEventHandler);
			this.systemDialog.Open();
			EnqueueWait(this.systemDialog);

			SetNextState(State.PURCHASE_POINT_CONFIRM);
			break;
		case State.PURCHASE_POINT_CONFIRM:
			switch (touched)
			{
			case Button.BUY:
				// The cap uses the stored game points, not the label. For example, 999000 held
				// plus a 1200-point product gives 1000200, which is over 999999 and goes to
				// MAX_POINT_MESSAGE_INIT. Over the cap, the dialog is destroyed at once without a
				// close animation, and the backdrop stays dimmed for the next dialog.
				if (gameData.point + dataManager.GetShopProductInfo(purchaseManager.GetProductInfo(this.selectedItemIndex).id).point > 999999)
				{
					// エラー音を再生
					soundManager.PlaySeVo(SeVoId.SE_NG);

					// ダイアログを閉じる
					Utils.Destroy(systemDialog);

					// 999999ポイントを超えるため、エラー報告
					SetNextState(State.MAX_POINT_MESSAGE_INIT);
				}
				else
				{
					// 決定音を再生
					soundManager.PlaySeVo(SeVoId.SE_OK);

					// ダイアログを閉じる
					this.systemDialog.Close();
					// The dialog is only closed here. NETWORK_CONNECTION_PURCHASE_INIT destroys
					// it, and the backdrop stays dimmed during the network wait.
					EnqueueWait(this.systemDialog);
					
					// 次の処理へ
					SetNextState(State.NETWORK_CONNECTION_PURCHASE_INIT);
				}
				break;
			case Button.BACK:
				// 閉じる音を再生
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);

				// Cancelling restores the backdrop and closes the dialog together. The dialog
				// object is destroyed in PURCHASE_POINT_CONFIRM_FINAL.
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				
				// ダイアログを閉じる
				this.systemDialog.Close();
				EnqueueWait(this.systemDialog);
				
				// 次の処理へ
				SetNextState(State.PURCHASE_POINT_CONFIRM_FINAL);
				break;
			}
			break;
		case State.PURCHASE_POINT_CONFIRM_FINAL:
			// システムダイアログを終了
			Utils.Destroy(this.systemDialog);
			
			// 次の処理へ
			SetNextState(State.MAIN_INIT);
			break;
		// The purchase is started with the selected product's id, and its outcome is polled in the
		// next state.
		case State.NETWORK_CONNECTION_PURCHASE_INIT:
			// ダイアログを閉じる
			Utils.Destroy(this.systemDialog);
			
			// ネットワーク接続アニメーションを開始
			this.networkManager.StartNetworkAnime();
			// 購入処理を開始
			purchaseManager.PurchaseProduct(purchaseManager.GetProductInfo(this.selectedItemIndex).id);
			// 次の処理へ
			SetNextState(State.NETWORK_CONNECTION_PURCHASE);
			break;
		// This state repeats until isConnecting is false, then branches on requestResult. SUCCESS
		// raises the label by the product's points. CANCEL just returns. RETRY offers
		// re-verification. Any other result shows the error dialog.
		case State.NETWORK_CONNECTION_PURCHASE:
			// 接続中か
			if (purchaseManager.isConnecting == false)
			{
				// ネットワーク接続アニメーションを終了
				this.networkManager.FinishNetworkAnime();

				// 取引結果の判定
				if (purchaseManager.requestResult == PurchaseManager.RequestResult.SUCCESS)
				{
					// お金がもらえる音を再生
					this.soundManager.PlaySeVo(SeVoId.SE_POINT);

					// 表示ポイントに購入したポイントを加算する
					pointLabel.ChangePoint(pointLabel.targetPoint + this.dataManager.GetShopProductInfo(purchaseManager.GetProductInfo(this.selectedItemIndex).id).point);
					
					// メニュー画面に戻る
					dialogFade.Open(true);
					// The dimmed backdrop from the confirmation dialog is lifted before returning
					// to MAIN.
					EnqueueWait(dialogFade);
					SetNextState(State.MAIN_INIT);
				}
				else if (purchaseManager.requestResult == PurchaseManager.RequestResult.CANCEL)
				{
					// 戻る音を再生
					this.soundManager.PlaySeVo(SeVoId.SE_BACK);

					// メニュー画面に戻る
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					SetNextState(State.MAIN_INIT);
				}
				else if (purchaseManager.requestResult == PurchaseManager.RequestResult.RETRY)
				{
					// エラー音を再生
					soundManager.PlaySeVo(SeVoId.SE_NG);

					// 取引が終了せず、中断した
					SetNextState(State.VERIFY_RETRY_CONFIRM_INIT);
				}
				else
				{
					// エラー音を再生
					soundManager.PlaySeVo(SeVoId.SE_NG);

					// エラー表示
					SetNextState(State.PURCHASE_ERROR_MESSAGE_INIT);
				}
			}
			break;
		// 検証をやりなおすか確認
		case State.VERIFY_RETRY_CONFIRM_INIT:
			// The backdrop is dimmed only when it is open. It is open when this state is entered
			// from MAIN because of an unfinished transaction, and already dimmed when entered
			// after a network RETRY.
			if (dialogFade.IsOpened())
			{
				dialogFade.Close();
				EnqueueWait(dialogFade);
			}

			// システムダイアログを生成
			this.systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			// メッセージをセットして、システムダイアログを開く
			this.systemDialog.SetContents(StringConst.PURCHASE_RETRY_CONFIRM, 10.0f, 10.0f);
			// NO is on the left and YES on the right.
			this.systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton",
					(int)Button.NO, (int)Button.YES, ButtonEventHandler);
			this.systemDialog.Open();
			EnqueueWait(this.systemDialog);
			
			SetNextState(State.VERIFY_RETRY_CONFIRM);
			break;
		case State.VERIFY_RETRY_CONFIRM:
			switch (touched)
			{
			case Button.YES:
				// 決定音を再生
				soundManager.PlaySeVo(SeVoId.SE_OK);

				// ダイアログを閉じる
				this.systemDialog.Close();
				// The backdrop stays dimmed through the verification that follows.
				EnqueueWait(this.systemDialog);
				// 次の処理へ
				SetNextState(State.VERIFY_RETRY_CONFIRM_YES);
				break;
			case Button.NO:
				// 閉じる音を再生
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);

				// Declining restores the backdrop before returning to MAIN.
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				// ダイアログを閉じる
				this.systemDialog.Close();
				EnqueueWait(this.systemDialog);
				// 次の処理へ
				SetNextState(State.VERIFY_RETRY_CONFIRM_NO);
				break;
			}
			break;
		case State.VERIFY_RETRY_CONFIRM_YES:
			// システムダイアログを終了
			Utils.Destroy(this.systemDialog);

			// 次の処理へ
			SetNextState(State.NETWORK_CONNECTION_VERIFY_INIT);
			break;
		case State.VERIFY_RETRY_CONFIRM_NO:
			// システムダイアログを終了
			Utils.Destroy(this.systemDialog);

			// 次の処理へ
			SetNextState(State.MAIN_INIT);
			break;
		// Verification is retried without a product id; the purchase manager works from its own
		// pending state.
		case State.NETWORK_CONNECTION_VERIFY_INIT:
			// ネットワーク接続アニメーションを開始
			this.networkManager.StartNetworkAnime();
			// 検証をやり直す
			this.purchaseManager.VerifyReceipt();
			// 次の処理へ
			SetNextState(State.NETWORK_CONNECTION_VERIFY);
			break;
		// This is handled like the purchase result, except there is no CANCEL branch, so any
		// result other than SUCCESS or RETRY shows the error dialog. The points added come from
		// the product at selectedItemIndex.
		case State.NETWORK_CONNECTION_VERIFY:
			// 接続中か
			if (this.purchaseManager.isConnecting == false)
			{
				// ネットワーク接続アニメーションを終了
				this.networkManager.FinishNetworkAnime();

				// 取引結果の判定
				if (this.purchaseManager.requestResult == PurchaseManager.RequestResult.SUCCESS)
				{
					// お金がもらえる音を再生
					this.soundManager.PlaySeVo(SeVoId.SE_POINT);

					// 表示ポイントに購入したポイントを加算する
					pointLabel.ChangePoint(pointLabel.targetPoint + this.dataManager.GetShopProductInfo(purchaseManager.GetProductInfo(this.selectedItemIndex).id).point);

					// メニュー画面に戻る
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					SetNextState(State.MAIN_INIT);
				}
				else if (this.purchaseManager.requestResult == PurchaseManager.RequestResult.RETRY)
				{
					// エラー音を再生
					soundManager.PlaySeVo(SeVoId.SE_NG);

					// 取引が終了せず、中断した
					SetNextState(State.VERIFY_RETRY_CONFIRM_INIT);
				}
				else
				{
					// エラー音を再生
					soundManager.PlaySeVo(SeVoId.SE_NG);

					// エラー表示
					SetNextState(State.PURCHASE_ERROR_MESSAGE_INIT);
				}
			}
			break;
		case State.PURCHASE_ERROR_MESSAGE_INIT:
			// システムダイアログを生成
			this.systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			// メッセージをセットして、システムダイアログを開く
			systemDialog.SetContents(StringConst.PURCHASE_ERROR_MESSAGE, 10.0f, 10.0f);
			// A null prefab and NONE id leave only the right-hand Close button.
			this.systemDialog.SetButton(null, "SystemButtons/CloseButton",
					(int)Button.NONE, (int)Button.CLOSE, ButtonEventHandler);
			this.systemDialog.Open();
			EnqueueWait(this.systemDialog);

			SetNextState(State.PURCHASE_ERROR_MESSAGE);
			break;
		case State.PURCHASE_ERROR_MESSAGE:
			switch (touched)
			{
			case Button.CLOSE:
				// 閉じる音を再生
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);

				// ダイアログを閉じる
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				this.systemDialog.Close();
				EnqueueWait(this.systemDialog);
				// 次の処理へ
				SetNextState(State.PURCHASE_ERROR_MESSAGE_FINAL);
				break;
			}
			break;
		case State.PURCHASE_ERROR_MESSAGE_FINAL:
			// システムダイアログを終了
			Utils.Destroy(this.systemDialog);
			
			// 次の処理へ
			SetNextState(State.MAIN_INIT);
			break;
		// The max-point dialog is laid out like the error dialog, with a single Close button, and
		// appears over the backdrop left dimmed by the confirmation step.
		case State.MAX_POINT_MESSAGE_INIT:
			// システムダイアログを生成
			this.systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			// メッセージをセットして、システムダイアログを開く
			systemDialog.SetContents(StringConst.MAX_POINT_MESSAGE, 10.0f, 10.0f);
			this.systemDialog.SetButton(null, "SystemButtons/CloseButton",
					(int)Button.NONE, (int)Button.CLOSE, ButtonEventHandler);
			this.systemDialog.Open();
			EnqueueWait(this.systemDialog);
			
			SetNextState(State.MAX_POINT_MESSAGE);
			break;
		case State.MAX_POINT_MESSAGE:
			switch (touched)
			{
			case Button.CLOSE:
				// 閉じる音を再生
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);

				// ダイアログを閉じる
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				this.systemDialog.Close();
				EnqueueWait(this.systemDialog);
				// 次の処理へ
				SetNextState(State.MAX_POINT_MESSAGE_FINAL);
				break;
			}
			break;
		case State.MAX_POINT_MESSAGE_FINAL:
			// システムダイアログを終了
			Utils.Destroy(this.systemDialog);
			
			// 次の処理へ
			SetNextState(State.MAIN_INIT);
			break;
		case State.CHANGE_SCENE_INIT:
			// The scene fades out first; CHANGE_SCENE hands nextScene, set by the main menu or
			// BACK, to the scene manager.
			this.sceneFade.Close();
			this.EnqueueWait(this.sceneFade);

			SetNextState(State.CHANGE_SCENE);
			break;
		case State.CHANGE_SCENE:
			this.sceneManager.ChangeScene(nextScene);
			break;
		}
	}

	/// <summary>
	/// 更新処理の終了時に必ず実行される処理
	/// </summary>
	protected override void PostProc()
	{
		// Clearing touched after each step means a touch the current state does not handle is
		// dropped rather than acted on later.
		base.PostProc();
		
		// タッチ情報をリセット
		this.touched = Button.NONE;
	}
	
	/// <summary>
	/// ページのタッチイベントの設定
	/// </summary>
	/// <param name="enabled">タッチイベントの設定値</param>
	private void SetPagesCollidersEnabled(bool enabled)
	{
		// All three ring slots are switched, including the off-screen neighbours.
		foreach (PointPage page in pages)
		{
			page.SetCollidersEnabled(enabled);
		}
	}

	/// <summary>
	/// ページ数の算出
	/// </summary>
	/// <returns>ページ数</returns>
	private int GetTotalPageNum()
	{
		// 購入する商品の総数を取得
		int totalNum = purchaseManager.GetProductInfoNum();
		
		// ページの総数を計算
		int totalPageNum = purchaseManager.GetProductInfoNum() / 6;
		// This rounds the page count up, six products per page. For example, 13 products give 13 /
		// 6 = 2 plus 1 for the remainder, so 3 pages; 12 give 2; 0 give 0.
		if ((totalNum % 6) != 0)
		{
			totalPageNum++;
		}
		
		return totalPageNum;
	}

	/// <summary>
	/// ページを左に移動させる
	/// </summary>
	private void ShiftPageToLeft()
	{
		// 表示ページのページ番号を更新
		this.currentPageNo = (this.currentPageNo + 1) % totalPageNum;
		
		// ページインディケータを更新
		pageInfo.currentPangNum.SetNumber(this.currentPageNo + 1);

		// 購入する商品の情報を表示するページ
		// 0.左のページを破棄して、現在のページを左端に移動する
		Utils.Destroy(this.pages[0]);
		// The ring rotates forward. For example, page 2 of 3 shown gives new currentPageNo 0. Old
		// slot 0 is destroyed, the old centre and next pages each move one pageSize left, and a
		// new next page for (0 + 1) % 3 = 1 is built at +pageSize.
		this.pages[0] = this.pages[1];
		this.pages[0].transform.Translate(-this.scroller.pageSize, 0.0f, 0.0f);
		// 1.次のページを現在のページに
		this.pages[1] = this.pages[2];
		// The target is then moved +pageSize, which cancels the pages' -pageSize move on screen,
		// so the visible content does not jump.
		this.pages[1].transform.Translate(-this.scroller.pageSize, 0.0f, 0.0f);
		// 2.右に新しいページを作成
		this.pages[2] = CreateNextPage(this.currentPageNo, totalPageNum);
		
		// コレクションの位置を修正
		this.scroller.target.Translate(this.scroller.pageSize, 0.0f, 0.0f);
	}

	/// <summary>
	/// ページを右に移動させる
	/// </summary>
	private void ShiftPageToRight()
	{
		// 表示ページのページ番号を更新
		this.currentPageNo = (this.currentPageNo - 1 + this.totalPageNum) % totalPageNum;
		
		// ページインディケータを更新
		pageInfo.currentPangNum.SetNumber(this.currentPageNo + 1);

		// 購入する商品の情報を表示するページ
		// 0.右のページを破棄して、現在のページを右端に移動する
		Utils.Destroy(this.pages[2]);
		// This mirrors ShiftPageToLeft. Slot 2 is destroyed, the centre and previous pages move
		// one pageSize right, a new previous page is built at -pageSize, and the target moves
		// -pageSize to keep the view still.
		this.pages[2] = this.pages[1];
		this.pages[2].transform.Translate(this.scroller.pageSize, 0.0f, 0.0f);
		// 1.前のページを現在のページに
		this.pages[1] = this.pages[0];
		this.pages[1].transform.Translate(this.scroller.pageSize, 0.0f, 0.0f);
		// 2.左に新しいページを作成
		this.pages[0] = CreatePrevPage(this.currentPageNo, this.totalPageNum);
		
		// コレクションの位置を修正
		this.scroller.target.Translate(-this.scroller.pageSize, 0.0f, 0.0f);
	}
}
