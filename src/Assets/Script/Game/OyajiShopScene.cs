/*
 * Runs a shop screen where the player pages through a wrapping carousel of oyaji kinds and spends
 * points to add stock to one of them. Init builds every display object and registers handlers. The
 * handlers only record state: the pressed button in touched, the chosen oyaji in selectedOyajiId,
 * or a scene in nextScene. The Proc state machine reads those fields on each pass, and PostProc
 * resets touched, so a press the current state ignores is dropped. The carousel holds three
 * recycled page objects, and ShiftPageToLeft and ShiftPageToRight rotate them whenever the
 * scroller moves past a page boundary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class OyajiShopScene : AbstractScene
{
	/// <summary>
	/// Screen-space layout offsets; the right arrow mirrors ARROW_POS_X from
	/// gameScreen.requireWidth, so both arrows sit the same distance from their screen edges.
	/// </summary>
	private const float ARROW_POS_X = 38f;
	private const float ARROW_POS_Y = -329f;
	private const float SCROLLER_POS_Y = -164f;
	private const float PAGE_INFO_POS_Y = -472f;
	private const float POINT_LABEL_POS_Y = -555f;
	private const float BACK_BUTTON_POS_X = 397f;
	private const float BACK_BUTTON_POS_Y = -551f;
		
	private GameData gameData;
	
	private FadeObject sceneFade;
	private PageScrollObject scroller;
	/// <summary>
	/// Always three slots: [0] previous, [1] current and [2] next page, placed at -pageSize, 0 and
	/// +pageSize under scroller.target; page indices wrap modulo totalPageNum.
	/// </summary>
	private OyajiPage[] pages;
	private PageInfo pageInfo;
	private PointLabel pointLabel;
	
	private FadeObject dialogFade;
	private SystemDialog systemDialog;
	
	private enum Button
	{
		NONE,
		ITEM,
		LEFT,
		RIGHT,
		BUY,
		CLOSE,
		BACK,
	}
	
	/// <summary>
	/// Written by the button and page handlers, read by Proc, and reset to NONE in PostProc; flick
	/// gestures are ignored while it holds a value.
	/// </summary>
	private Button touched;
	
	/// <summary>
	/// Set either by the main menu handler or by BACK; any non-null value makes the MAIN state
	/// start the scene change.
	/// </summary>
	private AbstractScene nextScene;
	
	private int[] margedOyajiIdTable;	// ユーザーが所持しているものからおやじの種類のみの配列
	
	/// <summary>
	/// Zero-based index of the centre page; the page label shows it plus one.
	/// </summary>
	private int currentPageNo;
	private int totalPageNum;
	private int selectedOyajiId;
	
	/// <summary>
	/// Each *_INIT state sets up once and moves to its waiting state; each *_FINAL state destroys
	/// the dialog and returns to MAIN_INIT.
	/// </summary>
	enum State 
	{
		INIT,
		FADE_OPEN,

		MAIN_INIT,
		MAIN,
		
		BUY_OYAJI_CONFIRM_INIT,
		BUY_OYAJI_CONFIRM,
		BUY_OYAJI_CONFIRM_FINAL,
		
 		NO_POINT_MESSAGE_INIT,
		NO_POINT_MESSAGE,
		NO_POINT_MESSAGE_FINAL,
		
 		MAX_OYAJI_MESSAGE_INIT,
		MAX_OYAJI_MESSAGE,
		MAX_OYAJI_MESSAGE_FINAL,
				
		CHANGE_SCENE_INIT,
		CHANGE_SCENE,
	}
		
	protected override void Init()
	{		
		// debugStep counts up after every setup step, so its value shows how far Init got.
		debugStep = 70000;
		
		// ゲームデータを取得
		gameData = dataManager.gameData;		
		debugStep++;
		
		////////////////////////////////////////////////////
		// 基本オブジェクト
		////////////////////////////////////////////////////
		// シーンフェード
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>(PrefabConst.SCENE_FADE, LayerConst.LAYER_1);
		// The scene starts fully covered and is uncovered in FADE_OPEN.
		sceneFade.CloseImmediately();
		StackAutoRelease(sceneFade);
		debugStep++;
		
		////////////////////////////////////////////////////
		// タイトル
		////////////////////////////////////////////////////
		UnityEngine.GameObject title = Utils.InstantiatePrefab("SceneTitles/LaboratorySceneTitle", LayerConst.LAYER_8);
		StackAutoRelease(title);
		debugStep++;
				
		////////////////////////////////////////////////////
		// メインメニュー
		////////////////////////////////////////////////////
		MainMenu mainMenu = Utils.InstantiatePrefabComponent<MainMenu>(PrefabConst.MAIN_MENU, LayerConst.LAYER_6);
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(new MainMenu.EventHandler(MainMenuEventHandler));
		mainMenu.SetPage(MainMenu.Page.LABORATORY);
		StackAutoRelease(mainMenu);
		debugStep++;
		
		////////////////////////////////////////////////////
		// 背景
		////////////////////////////////////////////////////
		// 固定
		UnityEngine.GameObject bg = Utils.InstantiatePrefab(PrefabConst.LABORATORY_BG, LayerConst.LAYER_15);
		bg.renderer.material.mainTexture = Utils.CreateTextureFromImgFile(PathConst.BG_LABO_01);
		StackAutoRelease(bg);
		debugStep++;
						
		////////////////////////////////////////////////////
		// おやじ販売画面用オブジェクト
		////////////////////////////////////////////////////
		// 「おやじ販売画面」の文字
		UnityEngine.GameObject oyajiShopTitleObject = Utils.InstantiatePrefab(PrefabConst.OYAJI_SHOP_TITLE, LayerConst.LAYER_10);
		StackAutoRelease(oyajiShopTitleObject);
		debugStep++;
		
		////////////////////////////////////////////////////
		// おやじ販売画面オブジェクト
		////////////////////////////////////////////////////
		// ウインドウ（ボタンなし。使用しないタブ周辺ボタン領域はセンサー的に使用する。）
		GameObject itemWindow = Utils.InstantiatePrefab("OyajiShopScene/ItemWindowNoTab", LayerConst.LAYER_10);
		StackAutoRelease(itemWindow);
		debugStep++;
		
		// スクローラー
		scroller = Utils.InstantiatePrefabComponent<PageScrollObject>(PrefabConst.ITEM_SCROLLER, LayerConst.LAYER_9);
		scroller.RegisterEventHandler(new ScrollObject.EventHandler(ScrollEventHandler));
		scroller.RegisterEventHandler(new PageScrollObject.EventHandler(PageScrollEventHandler));
		// The gesture area is moved by the same SCROLLER_POS_Y, so flicks are caught over the
		// pages.
		scroller.transform.Translate(new Vector3(0, SCROLLER_POS_Y, 0));
		StackAutoRelease(scroller);
		debugStep++;
		
		// ジェスチャー
		GestureObject gesture = Utils.InstantiatePrefabComponent<GestureObject>(PrefabConst.ITEM_GESTURE, LayerConst.LAYER_17);
		gesture.RegisterEventHandler(new GestureObject.EventHandler(GestureEventHandler));
		gesture.transform.Translate(new Vector3(0, SCROLLER_POS_Y, 0));
		StackAutoRelease(gesture);
		debugStep++;
		
		// ページ数
		currentPageNo = 0;
		// Must be computed before the pages are created, because Create*Page and the shift methods
		// take % totalPageNum and so need at least one page.
		totalPageNum = GetTotalPageNum();
		debugStep++;
		
		// ページ
		margedOyajiIdTable = dataManager.MargeGuideBookOyajiIdTable();
		// Example: with totalPageNum 4 and currentPageNo 0, the slots show pages 3, 0 and 1.
		pages = new OyajiPage[3];		
		pages[0] = CreatePrevPage(currentPageNo, totalPageNum, margedOyajiIdTable);
		pages[1] = CreatePage(currentPageNo, totalPageNum, margedOyajiIdTable);
		pages[2] = CreateNextPage(currentPageNo, totalPageNum, margedOyajiIdTable);
		debugStep++;
		
		// 左矢印ボタン
		ButtonObject leftArrowButton = Utils.InstantiatePrefabComponent<ButtonObject>(PrefabConst.LEFT_ARROW_BUTTON, LayerConst.LAYER_8);
		leftArrowButton.transform.Translate(new Vector3(ARROW_POS_X, ARROW_POS_Y, 0));
		leftArrowButton.id = (int)Button.LEFT;
		leftArrowButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(leftArrowButton);
		debugStep++;
		
		// 右矢印ボタン
		ButtonObject rightArrowButton = Utils.InstantiatePrefabComponent<ButtonObject>(PrefabConst.RIGHT_ARROW_BUTTON, LayerConst.LAYER_8);
		rightArrowButton.transform.Translate(new Vector3(gameScreen.requireWidth - ARROW_POS_X, ARROW_POS_Y, 0));
		rightArrowButton.id = (int)Button.RIGHT;
		rightArrowButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(rightArrowButton);
		debugStep++;
		
		// ページ情報
		pageInfo = Utils.InstantiatePrefabComponent<PageInfo>(PrefabConst.PAGE_INFO, LayerConst.LAYER_8);
		pageInfo.transform.Translate(new Vector3(0, PAGE_INFO_POS_Y, 0));
		
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1);
		pageInfo.totalPageNum.SetNumber(totalPageNum);
		StackAutoRelease(pageInfo);
		debugStep++;
		
		// ポイントラベル
		pointLabel = Utils.InstantiatePrefabComponent<PointLabel>(PrefabConst.POINT_LABEL, LayerConst.LAYER_8);
		pointLabel.SetInfo(gameData.point);
		pointLabel.transform.Translate(new Vector3(0, POINT_LABEL_POS_Y, 0));
		StackAutoRelease(pointLabel);
		debugStep++;
		
		// 戻るボタン
		ButtonObject backButton = Utils.InstantiatePrefabComponent<ButtonObject>(PrefabConst.BACK_BUTTON, LayerConst.LAYER_8);
		backButton.transform.Translate(new Vector3(BACK_BUTTON_POS_X, BACK_BUTTON_POS_Y, 0));
		backButton.id = (int)Button.BACK;
		backButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(backButton);
		debugStep++;
		
		////////////////////////////////////////////////////
		// 共通オブジェクト
		////////////////////////////////////////////////////
		// ダイアログフェード
		dialogFade = Utils.InstantiatePrefabComponent<FadeObject>(PrefabConst.DIALOG_FADE, LayerConst.LAYER_5);
		StackAutoRelease(dialogFade);
		debugStep++;

		
		////////////////////////////////////////////////////
		// 初期設定
		////////////////////////////////////////////////////
		touched = Button.NONE;
		
	    // Proc begins in INIT on its next pass.
	    SetNextState(State.INIT);
		debugStep++;
	}

	private OyajiPage CreatePrevPage(int pageNo, int totalPageNum, int[] margedIcbIdTable)
	{
		OyajiPage page = Utils.InstantiatePrefabComponent<OyajiPage>(PrefabConst.OYAJI_PAGE, scroller.target.transform);
		page.transform.Translate(-scroller.pageSize, 0, 0);
		// Adding totalPageNum keeps the C# remainder non-negative: pageNo 0 with 4 pages gives (-1
		// + 4) % 4 = 3.
		int oyajiPageNo = ((pageNo - 1) + totalPageNum) % totalPageNum;
		page.SetInfo(dataManager, oyajiPageNo, margedIcbIdTable);
		page.RegisterEventHandler(new OyajiPage.EventHandler(PageEventHandler));
		return page;
	}
	
	private OyajiPage CreatePage(int pageNo, int totalPageNum, int[] margedIcbIdTable)
	{
		OyajiPage page = Utils.InstantiatePrefabComponent<OyajiPage>(PrefabConst.OYAJI_PAGE, scroller.target.transform);
		page.SetInfo(dataManager, pageNo, margedIcbIdTable);
		page.RegisterEventHandler(new OyajiPage.EventHandler(PageEventHandler));
		return page;
	}
	
	private OyajiPage CreateNextPage(int pageNo, int totalPageNum, int[] margedIcbIdTable)
	{
		OyajiPage page = Utils.InstantiatePrefabComponent<OyajiPage>(PrefabConst.OYAJI_PAGE, scroller.target.transform);
		page.transform.Translate(scroller.pageSize, 0, 0);
		// Wraps forward: pageNo 3 with 4 pages gives 0; with a single page, all three slots show
		// page 0.
		int oyajiPageNo = (pageNo + 1) % totalPageNum;
		page.SetInfo(dataManager, oyajiPageNo, margedIcbIdTable);
		page.RegisterEventHandler(new OyajiPage.EventHandler(PageEventHandler));
		return page;
	}	
	
	/// <summary>
	/// Only the dialog is destroyed here; the other objects were passed to StackAutoRelease in
	/// Init.
	/// </summary>
	protected override void Dispose()
	{
		// システムダイアログ
		Utils.Destroy(systemDialog);
	}

	// メインメニューのイベントハンドラ
	private void MainMenuEventHandler(AbstractScene nextScene)
	{
		this.nextScene = nextScene;
	}

	/// <summary>
	/// Stores the tapped oyaji id and flags ITEM so Proc can decide whether the confirm dialog
	/// opens.
	/// </summary>
	private void PageEventHandler(int id)
	{
		selectedOyajiId = id;
		touched = Button.ITEM;
	}
	
	private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent)
	{
		switch (scrollEvent)
		{
		// Page colliders are turned off while dragging so a drag isn't taken as a tap on an item;
		// PageScrollEventHandler turns them back on.
		case ScrollObject.ScrollEvent.BEGAN:
			SetPagesCollidersEnabled(false);
			break;
		case ScrollObject.ScrollEvent.ENDED:
			break;
		}
	}
	
	private void PageScrollEventHandler(int pageNo)
	{
		SetPagesCollidersEnabled(true);
	}
	
	public void GestureEventHandler(GestureObject gestureObject, GestureObject.GestureEvent gestureEvent, params System.Object[] args)
	{
		// A flick acts only when no button was pressed in this pass; a left flick scrolls +1 page
		// and a right flick -1.
		if (touched == Button.NONE)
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
	
	// ボタンタッチイベントハンドラ
	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		switch (touchEvent)
		{
		// Only a release records the button; dialog buttons use this same handler with BACK, BUY
		// or CLOSE ids, and the current state decides what each id means.
		case ButtonObject.TouchEvent.ENDED:
			touched = (Button)buttonObject.id;
			break;
		}
	}

	protected override void Proc(System.Enum state)
	{
		debugState = ((State)state).ToString();
		switch((State) state)
		{
		case State.INIT:
		    SetNextState(State.FADE_OPEN);
			break;
			
		case State.FADE_OPEN:
			// Stays in FADE_OPEN until the scene manager is no longer unloading, then starts the
			// BGM and the fade-in.
			if (!sceneManager.IsUnloading)
			{
				soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN);
				sceneFade.Open();
		    	EnqueueWait(sceneFade);
			    SetNextState(State.MAIN_INIT);
			}
			break;

		case State.MAIN_INIT:
		    SetNextState(State.MAIN);
			// Falls straight into MAIN, so the first main pass runs in the same call.
			goto case State.MAIN;
			
		case State.MAIN:
			if (nextScene != null)
			{
				SetNextState(State.CHANGE_SCENE_INIT);
				break;
			}

			// Once the scroller has moved a whole page away, the slots are rotated and the target
			// is moved back by one pageSize. Pages keep their on-screen spots, but currentPageNo
			// now names the centre slot, and StartForceScroll(0) finishes the snap.
			if (scroller.isPageScrolling)
			{
				int pageNo = scroller.GetPageNo();
				if (pageNo > 0)
				{
					ShiftPageToLeft();
					scroller.StartForceScroll(0);
				}
				else if (pageNo < 0)
				{
					ShiftPageToRight();
					scroller.StartForceScroll(0);
				}
			}

			if (scroller.isScrolling)
			{
				// Shows the page under the scroller while it moves, before any rotation. The C#
				// remainder can be negative: currentPageNo 0, GetPageNo -1 and 4 pages give -1,
				// then 3, shown as 4.
				int tempPageNo = (currentPageNo + scroller.GetPageNo()) % totalPageNum;
				if (tempPageNo < 0)
				{
					tempPageNo += totalPageNum;
				}
				pageInfo.currentPangNum.SetNumber(tempPageNo + 1, 0, true, false);
			}

			switch(touched)
			{
			case Button.ITEM:
				// The confirm dialog opens only for an oyaji the player has collected at least
				// once; otherwise only the NG sound plays.
				if (gameData.GetCollectOyajiCount(selectedOyajiId) > 0)
				{
					soundManager.PlaySeVo(SeVoId.SE_OPEN);
				    SetNextState(State.BUY_OYAJI_CONFIRM_INIT);
				}
				else
				{
					soundManager.PlaySeVo(SeVoId.SE_NG);
				}
				break;

			case Button.LEFT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT);
				if (scroller.isPageScrolling)
				{
					bool passed = false;
					
					int pageNo;
					// The target offset in pages is truncated toward zero. When target x is not
					// negative, one more is subtracted and the slots are rotated rightward, so the
					// immediate move followed by StartForceScroll(-1) starts from a layout
					// consistent with the slots.
					if (scroller.target.position.x < 0)
					{
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
					}
					else
					{
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) - 1;
						passed = true;
					}
					scroller.MovePageImmediately(pageNo);
					if (passed)
					{
						ShiftPageToRight();
					}
					scroller.StartForceScroll(-1);
				}
				else
				{
					scroller.StartForceScroll(-1);
				}
				// Colliders stay off until PageScrollEventHandler re-enables them after the arrow
				// scroll.
				SetPagesCollidersEnabled(false);
				break;

			case Button.RIGHT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT);
				if (scroller.isPageScrolling)
				{
					bool passed = false;
					
					int pageNo;
					// Mirror of LEFT: a non-positive target x adds one page and rotates the slots
					// leftward before StartForceScroll(1).
					if (scroller.target.position.x > 0)
					{
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
					}
					else
					{
						pageNo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) + 1;
						passed = true;
					}
					scroller.MovePageImmediately(pageNo);
					if (passed)
					{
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
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK);
				// BACK has this meaning only in MAIN; in BUY_OYAJI_CONFIRM the same id closes the
				// dialog.
				nextScene = new LaboratoryMenuScene(false);
				SetNextState(State.CHANGE_SCENE_INIT);
				break;
			}
			break;

		case State.BUY_OYAJI_CONFIRM_INIT:
			// The dialog fade closes behind the dialog and is opened again on every path that
			// leaves a dialog.
			dialogFade.Close();
		   	EnqueueWait(dialogFade);
			
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>(PrefabConst.SYSTEM_DIALOG, LayerConst.LAYER_4);
			// 個々のおやじの情報を確認してから購入するか選ぶ
			List<string> contents = new List<string>();
			OyajiInfo oyajiInfo = dataManager.GetOyajiInfo(selectedOyajiId);

			// The oyaji name in brackets heads the dialog, followed by each line of
			// BUY_ITEM_CONFIRM.
			contents.Add("【" + oyajiInfo.name + "】");
			foreach (string value in StringConst.BUY_ITEM_CONFIRM)
			{
				contents.Add(value);
			}
			
			systemDialog.SetContents(contents.ToArray());
			// Routes the dialog's buttons through ButtonEventHandler with BACK and BUY ids, so
			// BUY_OYAJI_CONFIRM reads them from touched.
			systemDialog.SetButton(PrefabConst.BACK_BUTTON, PrefabConst.BUY_BUTTON, (int)Button.BACK, (int)Button.BUY, ButtonEventHandler);
			systemDialog.Open();
		   	EnqueueWait(systemDialog);
		
			SetNextState(State.BUY_OYAJI_CONFIRM);
			break;
				
		case State.BUY_OYAJI_CONFIRM:
			switch(touched)
			{
			case Button.BUY:
				int stockNum = gameData.GetOyajiStockNum(selectedOyajiId);
				int price = dataManager.GetOyajiInfo(selectedOyajiId).price;

				// The 99 stock cap is checked before points, so a full stock never costs points.
				if (stockNum >= 99)
				{
					soundManager.PlaySeVo(SeVoId.SE_NG);
					// The dialog is destroyed without its close animation, and dialogFade stays
					// closed; the message dialog then reuses that fade and opens it on CLOSE.
					Utils.Destroy(systemDialog);
                    SetNextState(State.MAX_OYAJI_MESSAGE_INIT);
				}
				else if (gameData.point >= price)
				{
					soundManager.PlaySeVo(SeVoId.SE_POINT);
					
					// Example: 500 points, price 120 and stock 3 become 380 points and stock 4,
					// and are saved at once.
					gameData.point -= price;
					gameData.SetOyajiStockNum(selectedOyajiId, stockNum + 1);
					gameData.Save();
									
					// The label animates from its own targetPoint, so a change still in progress
					// is carried forward.
					pointLabel.ChangePoint(pointLabel.targetPoint - price);
					// Every slot holding the id is updated, since with few pages the same page can
					// occupy more than one slot.
					SetPageStockNum(selectedOyajiId, stockNum + 1);
					
					dialogFade.Open();
					EnqueueWait(dialogFade);
					systemDialog.Close();
					EnqueueWait(systemDialog);
                    SetNextState(State.BUY_OYAJI_CONFIRM_FINAL);
				}
				else
				{
					soundManager.PlaySeVo(SeVoId.SE_NG);
					Utils.Destroy(systemDialog);
                    SetNextState(State.NO_POINT_MESSAGE_INIT);
				}
				break;
			
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				
				dialogFade.Open();
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
                SetNextState(State.BUY_OYAJI_CONFIRM_FINAL);
				break;
			}
			break;
		
		case State.BUY_OYAJI_CONFIRM_FINAL:
			// Runs after the queued fade and dialog waits, then returns to the carousel.
			Utils.Destroy(systemDialog);
	        SetNextState(State.MAIN_INIT);
			break;
				
		case State.NO_POINT_MESSAGE_INIT:
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>(PrefabConst.SYSTEM_DIALOG, LayerConst.LAYER_4);
			// Only a CLOSE button is given (the other slot is null with id 0), so NO_POINT_MESSAGE
			// waits only for CLOSE.
			systemDialog.SetContents(StringConst.NO_POINT_MESSAGE);
			systemDialog.SetButton(null, PrefabConst.CLOSE_BUTTON, 0, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
		  	EnqueueWait(systemDialog);
		
			SetNextState(State.NO_POINT_MESSAGE);
			break;
		
		case State.NO_POINT_MESSAGE:
			switch(touched)
			{
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open();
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

		case State.MAX_OYAJI_MESSAGE_INIT:
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>(PrefabConst.SYSTEM_DIALOG, LayerConst.LAYER_4);
			systemDialog.SetContents(StringConst.MAX_ITEM_MESSAGE);
			systemDialog.SetButton(null, PrefabConst.CLOSE_BUTTON, 0, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
		  	EnqueueWait(systemDialog);
		
			SetNextState(State.MAX_OYAJI_MESSAGE);
			break;
		
		case State.MAX_OYAJI_MESSAGE:
			switch(touched)
			{
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open();
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
          		SetNextState(State.MAX_OYAJI_MESSAGE_FINAL);
				break;
			}
			break;
		
		case State.MAX_OYAJI_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
		    SetNextState(State.MAIN_INIT);
			break;
			
		case State.CHANGE_SCENE_INIT:
			sceneFade.Close();
		   	EnqueueWait(sceneFade);			
		    SetNextState(State.CHANGE_SCENE);
			break;
		
		case State.CHANGE_SCENE:
			// Reached only after the queued wait on the closing scene fade.
			sceneManager.ChangeScene(nextScene);
			break;
		}

	}

	protected override void PostProc()
	{
		base.PostProc();
		// Clears the press after the base step, so a press is handled only in the pass that
		// received it.
		touched = Button.NONE;
	}
	
	// ページに乗っているオブジェクトの操作をさせないようにする
	private void SetPagesCollidersEnabled(bool enabled)
	{
		// Applies to all three slots, including the off-screen ones.
		foreach(OyajiPage page in pages)
		{
			page.SetCollidersEnabled(enabled);
		}
	}
	
	// 初期未所持は含まれないので注意
	private int GetTotalPageNum()
	{
		// Counts the oyaji ids of every guidebook entry whose menu state is non-zero, then rounds
		// up to pages of six: 13 ids give 3 pages, 12 give 2 and 0 gives 0.
		int count = 0;
		// 全件数取得
		for(int i = 0; i < dataManager.GetGuideBookInfoNum();i++)
		{
			if (gameData.GetGuideBookMenuState(i) != 0)
			{
				count += dataManager.GetGuideBookInfo(i).GetOyajiIdTable().Length;
			}
		}
		// 6件単位でページ分け
		int page = count / 6;
		if (count % 6 != 0)page++;
		
		// ページ数スタートは1からなので
		return page;
	}
	
	private void ShiftPageToLeft()
	{
		// Example: with 4 pages, currentPageNo 3 wraps to 0. The previous page is destroyed, the
		// other two move one slot left, a new next page is built, and the target moves +pageSize
		// so nothing jumps on screen.
		currentPageNo = (currentPageNo + 1) % totalPageNum;
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1);
		
		Utils.Destroy(pages[0]);
		pages[0] = pages[1];
		pages[0].transform.Translate(-scroller.pageSize, 0, 0);
		pages[1] = pages[2];
		pages[1].transform.Translate(-scroller.pageSize, 0, 0);
		pages[2] = CreateNextPage(currentPageNo, totalPageNum, margedOyajiIdTable);		
		
		scroller.target.Translate(scroller.pageSize, 0, 0);
	}
	
	private void ShiftPageToRight()
	{
		// Example: with 4 pages, currentPageNo 0 wraps to 3; this mirrors ShiftPageToLeft,
		// rebuilding slot 0 and moving the target -pageSize.
		currentPageNo = (currentPageNo - 1 + totalPageNum) % totalPageNum;
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1);
		
		Utils.Destroy(pages[2]);
		pages[2] = pages[1];
		pages[2].transform.Translate(scroller.pageSize, 0, 0);
		pages[1] = pages[0];
		pages[1].transform.Translate(scroller.pageSize, 0, 0);
		pages[0] = CreatePrevPage(currentPageNo, totalPageNum, margedOyajiIdTable);		
		
		scroller.target.Translate(-scroller.pageSize, 0, 0);
	}

	private void SetPageStockNum(int id, int num)
	{
		foreach(OyajiPage page in pages)
		{
			if (page.ContaintId(id))page.SetStockNum(id, num);
		}
	}
}
