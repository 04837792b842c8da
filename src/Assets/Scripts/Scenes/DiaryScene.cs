/*
 * Runs the diary bookshelf screen as a state machine. Init builds the fades, menu, arrows, page
 * indicator and three DiaryPage objects on a scroller, and Proc then advances one State per call.
 * The input handlers only record the touched Button, the selected diary id or the requested next
 * scene; Proc reads these, and PostProc resets touched so each touch is handled once. The three
 * pages form a ring around currentPageNo that is rebuilt as the scroller crosses page boundaries.
 * Side chains show hint, maintenance, retry and error dialogs, download diary data through
 * INetworkClient, post to Twitter or LINE, and fetch an exit ad before the scene changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DiaryScene : AbstractScene, INetworkClient
{
	/// <summary>
	/// Most dialog flows come in INIT, middle and FINAL steps. The INIT step creates or opens
	/// objects and queues waits, the middle step polls touched, and the FINAL or FINISH step
	/// destroys the dialog after its close animation has been waited on.
	/// </summary>
	private enum State
	{
		INIT,
		FADE_OPEN,

		MAIN_INIT,
		MAIN,

		HINT_MESSAGE_INIT,
		HINT_MESSAGE,
		HINT_MESSAGE_FINAL,

		NETWORK_CONNECTION_INIT,
		NETWORK_CONNECTION_INIT_2,
		NETWORK_CONNECTION,

		ASSET_BUNDLE_CREATE,

		SHOW_DIALOG_INIT,
		SHOW_DIALOG,
		SHOW_DIALOG_FINAL,

		MAINTENANCE_MESSAGE_INIT,
		MAINTENANCE_MESSAGE,
		MAINTENANCE_MESSAGE_FINAL,

		NETWORK_RETRY_CONFIRM_INIT,
		NETWORK_RETRY_CONFIRM,
		NETWORK_RETRY_CONFIRM_RETRY,
		NETWORK_RETRY_CONFIRM_CANCEL,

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
	}

	/// <summary>
	/// These values are stored in ButtonObject.id and cast back in ButtonEventHandler. ITEM is set
	/// by PageEventHandler rather than by a button, and NONE means no input was recorded since the
	/// last PostProc.
	/// </summary>
	private enum Button
	{
		NONE,

		ITEM,
		LEFT,
		RIGHT,

		CLOSE,
		TWEET,
		LINE,

		YES,
		NO,
		
		NEXT,
		BACK,
	}

	/// <summary>
	/// Combined with selectedDiaryId, this prefix names both the request payload written for
	/// command 102010 and the local file saved on response 202010; for example, id 7 gives
	/// "diary_7".
	/// </summary>
	public const string DIARY_DATA_FILE_HEADER = "diary_";

	/// <summary>
	/// The left arrow sits 34 units in from the left edge, and the right arrow is mirrored at
	/// requireWidth - 34. Both use Translate, so these offsets are added to the prefab's own
	/// position.
	/// </summary>
	private const float ARROW_POS_X = 34f;
	private const float ARROW_POS_Y = -375.5f;

	private const float PAGE_INFO_POS_Y = -610f;
	
	private SNSManager snsManager;

	private AssetBundleCreateRequest assetBundleCreateRequest;

	private GameData gameData;

	private FadeObject sceneFade;
	private MainMenu mainMenu;

	/// <summary>
	/// pages always holds three entries: [0] is the page before currentPageNo, [1] the current page
	/// and [2] the next one. They are parented to scroller.target at x = -pageSize, 0 and
	/// +pageSize.
	/// </summary>
	private PageScrollObject scroller;
	private DiaryPage[] pages;

	private PageInfo pageInfo;

	private FadeObject dialogFade;
	private FadeObject twitterFade;
	private SystemDialog systemDialog;
	private DiaryDialog diaryDialog;

	/// <summary>
	/// Written by the event handlers, read by Proc, and cleared to NONE in PostProc.
	/// </summary>
	private Button touched = Button.NONE;

	/// <summary>
	/// Set by the main menu callback; a non-null value makes MAIN start the scene change.
	/// </summary>
	private AbstractScene nextScene;

	/// <summary>
	/// currentPageNo is zero-based and shown as +1. totalPageNum counts pages of 10 diaries each,
	/// and selectedDiaryId is the diary id reported by the last touched page item.
	/// </summary>
	private int currentPageNo;
	private int totalPageNum;
	private int selectedDiaryId;
	
	/// <summary>
	/// Built in TWEET_CONFIRM_INIT so the confirm dialog and the post use the same lines, then
	/// joined and set to null in TWEET_INIT_3.
	/// </summary>
	private string[] tweetMessage;

	#region implements INetworkClient

	/// <summary>
	/// Only command 102010 writes a payload, the diary file name; any other command writes nothing.
	/// </summary>
	void INetworkClient.Write(int requestCommand, DataOutputStream dout)
	{
		switch (requestCommand) {
		case 102010:
			dout.WriteUTF8(DIARY_DATA_FILE_HEADER + selectedDiaryId /* get from item select */, true);
			break;
		}
	}

	/// <summary>
	/// For tag 202010, reads a length-prefixed byte block, saves it locally under the same "diary_"
	/// name and starts an asynchronous AssetBundle build that ASSET_BUNDLE_CREATE polls through
	/// isDone. Only that tag returns true; every other tag returns false.
	/// </summary>
	bool INetworkClient.Read(int responseTag, DataInputStream din)
	{
		switch (responseTag) {
		case 202010:
			int size = din.ReadInt(true);
			byte[] data = din.ReadBytes(size, false);
			Utils.SaveLocalFile(DIARY_DATA_FILE_HEADER + selectedDiaryId, data, true);
			assetBundleCreateRequest = AssetBundle.CreateFromMemory(data);
			return true;
		}
		return false;
	}

	#endregion
	
	protected override void Init ()
	{
		// debugStep starts at 120000 and is incremented after each block, so its value shows how
		// far Init got.
		debugStep = 120000;
		
		networkManager.SetClient(this);

		snsManager = Utils.GetSNSManager();
		gameData = dataManager.gameData;

		debugStep++;

		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		// The scene starts fully covered, and FADE_OPEN opens it once the previous scene has
		// finished unloading.
		sceneFade.CloseImmediately();
		StackAutoRelease(sceneFade);

		debugStep++;

		GameObject sceneTitle = Utils.InstantiatePrefab("SceneTitles/DiarySceneTitle", "Layers/Layer8");
		StackAutoRelease(sceneTitle);

		debugStep++;
		
		mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(MainMenuEventHandler);
		mainMenu.SetPage(MainMenu.Page.DIARY);
		mainMenu.isBgmDark = true;
		StackAutoRelease(mainMenu);

		debugStep++;

		GameObject bookShelfBg = Utils.InstantiatePrefab("Bg/BookShelfBg", "Layers/Layer15");
		bookShelfBg.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_bookshelf_00.img");
		StackAutoRelease(bookShelfBg);
		
		debugStep++;

		CompletePercentageTitle completePercentageTitle = Utils.InstantiatePrefabComponent<CompletePercentageTitle>("Commons/CompletePercentageTitle", "Layers/Layer10");
		completePercentageTitle.parcentage.SetNumber(dataManager.GetDiaryCompletePercentage(), 0, false, false);
		StackAutoRelease(completePercentageTitle);

		debugStep++;
		
		scroller = Utils.InstantiatePrefabComponent<PageScrollObject>("DiaryScene/DiaryScroller", "Layers/Layer9");
		// Two handlers are registered. The plain scroll handler disables page colliders when a
		// drag begins, and the page handler enables them again on a page event, so a drag cannot
		// also count as an item touch.
		scroller.RegisterEventHandler(new ScrollObject.EventHandler(ScrollEventHandler));
		scroller.RegisterEventHandler(new PageScrollObject.EventHandler(PageScrollEventHandler));
		StackAutoRelease(scroller);

		debugStep++;

		GestureObject gestureObject = Utils.InstantiatePrefabComponent<GestureObject>("DiaryScene/DiaryGesture", "Layers/Layer17");
		gestureObject.RegisterEventHandler(GestureEventHandler);
		StackAutoRelease(gestureObject);
		
		debugStep++;

		// These two values must exist before the pages and the page indicator are built below, and
		// the scroller must already exist because the pages are parented to scroller.target.
		currentPageNo = SearchNewDiaryPageNo();
		totalPageNum = GetTotalPageNum();	// scroll page number

		debugStep++;

		// This requires totalPageNum > 0: with an empty diary index table, the % in CreatePrevPage
		// and CreateNextPage would divide by zero.
		pages = new DiaryPage[3];
		pages[0] = CreatePrevPage(currentPageNo, totalPageNum);
		pages[1] = CreatePage(currentPageNo, totalPageNum);
		pages[2] = CreateNextPage(currentPageNo, totalPageNum);

		debugStep++;

		ButtonObject leftArrowButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/LeftArrowButton", "Layers/Layer8");
		leftArrowButton.transform.Translate(new Vector3(ARROW_POS_X, ARROW_POS_Y, 0));
		leftArrowButton.id = (int)Button.LEFT;
		leftArrowButton.RegisterEventHandler(ButtonEventHandler);
		StackAutoRelease(leftArrowButton);

		debugStep++;

		ButtonObject rightArrowButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/RightArrowButton", "Layers/Layer8");
		rightArrowButton.transform.Translate(new Vector3(gameScreen.requireWidth - ARROW_POS_X, ARROW_POS_Y, 0));
		rightArrowButton.id = (int)Button.RIGHT;
		rightArrowButton.RegisterEventHandler(ButtonEventHandler);
		StackAutoRelease(rightArrowButton);
		
		debugStep++;

		pageInfo = Utils.InstantiatePrefabComponent<PageInfo>("Commons/PageInfo", "Layers/Layer8");
		pageInfo.transform.Translate(new Vector3(0, PAGE_INFO_POS_Y, 0));
		// currentPangNum shows the one-based page, so currentPageNo 0 displays as 1.
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, false, false);
		pageInfo.totalPageNum.SetNumber(totalPageNum, 0, false, false);
		StackAutoRelease(pageInfo);

		debugStep++;

		dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
		StackAutoRelease(dialogFade);

		debugStep++;

		// A second DialogFade instance, separate from dialogFade, so the tweet and LINE dialogs on
		// Layer2 get their own fade while the diary dialog on Layer4 stays up.
		twitterFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer3");
		StackAutoRelease(twitterFade);
		
		debugStep++;
		
		touched = Button.NONE;
		SetNextState(State.INIT);

		debugStep++;
	}

	/// <summary>
	/// The previous page number wraps around. For example, pageNo 0 with 5 pages gives (0 - 1 + 5)
	/// % 5 = 4. The new page is placed one pageSize to the left of the centre.
	/// </summary>
	private DiaryPage CreatePrevPage(int pageNo, int totalPageNum)
	{
		DiaryPage page = Utils.InstantiatePrefabComponent<DiaryPage>("DiaryScene/DiaryPage", scroller.target.transform);
		int prevPageNo = (pageNo - 1 + totalPageNum) % totalPageNum;
		page.SetInfo(dataManager, prevPageNo);
		page.RegisterEventHandler(PageEventHandler);
		page.transform.Translate(-scroller.pageSize, 0, 0);
		return page;
	}

	private DiaryPage CreatePage(int pageNo, int totalPageNum)
	{
		DiaryPage page = Utils.InstantiatePrefabComponent<DiaryPage>("DiaryScene/DiaryPage", scroller.target.transform);
		page.SetInfo(dataManager, pageNo);
		page.RegisterEventHandler(PageEventHandler);
		return page;
	}

	/// <summary>
	/// The next page number wraps to the start. For example, pageNo 4 with 5 pages gives (4 + 1) %
	/// 5 = 0. The new page is placed one pageSize to the right.
	/// </summary>
	private DiaryPage CreateNextPage(int pageNo, int totalPageNum)
	{
		DiaryPage page = Utils.InstantiatePrefabComponent<DiaryPage>("DiaryScene/DiaryPage", scroller.target.transform);
		int nextPageNo = (pageNo + 1) % totalPageNum;
		page.SetInfo(dataManager, nextPageNo);
		page.RegisterEventHandler(PageEventHandler);
		page.transform.Translate(scroller.pageSize, 0, 0);
		return page;
	}

	/// <summary>
	/// The dialogs are created per state and are not registered with StackAutoRelease, so any that
	/// are still open are destroyed here. The network client set in Init is also cleared.
	/// </summary>
	protected override void Dispose ()
	{
		Utils.Destroy(diaryDialog);
		Utils.Destroy(systemDialog);

		networkManager.SetClient(null);
	}

	private void MainMenuEventHandler(AbstractScene nextScene)
	{
		this.nextScene = nextScene;
	}

	/// <summary>
	/// Receives a diary id from a page item. The state chosen in MAIN depends on that diary's
	/// stored state.
	/// </summary>
	private void PageEventHandler(int id)
	{
		selectedDiaryId = id;
		touched = Button.ITEM;
	}

	private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent)
	{
		switch (scrollEvent) {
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

	/// <summary>
	/// Flicks are ignored when a button touch was recorded in the same frame. A left flick scrolls
	/// forward (+1) and a right flick scrolls back (-1).
	/// </summary>
	public void GestureEventHandler(GestureObject gestureObject, GestureObject.GestureEvent gestureEvent, params object[] args)
	{
		if (touched == Button.NONE) {
			switch (gestureEvent) {
			case GestureObject.GestureEvent.FLICK_LEFT:
				scroller.StartForceScroll(+1);
				break;
			case GestureObject.GestureEvent.FLICK_RIGHT:
				scroller.StartForceScroll(-1);
				break;
			}
		}
	}

	/// <summary>
	/// Only ENDED events count, so pressing and dragging off a button without releasing on it
	/// records nothing.
	/// </summary>
	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		switch (touchEvent) {
		case ButtonObject.TouchEvent.ENDED:
			touched = (Button)buttonObject.id;
			break;
		}
	}

	protected override void Proc (Enum state)
	{
		// The current state name is recorded each call.
		debugState = ((State)state).ToString();

		switch ((State)state) {
		case State.INIT:
			SetNextState(State.FADE_OPEN);
			break;

		case State.FADE_OPEN:
			// The state stays in FADE_OPEN, without starting the BGM or the fade, until the scene
			// manager stops unloading.
			if (sceneManager.IsUnloading == false) {
				soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
				sceneFade.Open(true);
				EnqueueWait(sceneFade);
				SetNextState(State.MAIN_INIT);
			}
			break;

		case State.MAIN_INIT:
			SetNextState(State.MAIN);
			// Jumps straight into MAIN so input is handled in the same call. Every dialog flow
			// returns here through MAIN_INIT.
			goto case State.MAIN;

		case State.MAIN:
			if (nextScene != null) {
				SetNextState(State.CHANGE_SCENE_INIT);
				break;
			}
			
			// When the scroller has moved past the centre page, GetPageNo is nonzero. The ring
			// shifts and the force scroll target resets to 0, because the shift moved
			// scroller.target by one pageSize. For example, dragging one page left gives 1, then
			// ShiftPageToLeft runs and the pages are realigned.
			if (scroller.isPageScrolling) {
				int newPageNo = scroller.GetPageNo();
				if (newPageNo > 0) {	// next page
					ShiftPageToLeft();
					scroller.StartForceScroll(0);
				}
				else if (newPageNo < 0) {	// prev, page
					ShiftPageToRight();
					scroller.StartForceScroll(0);
				}
			}

			if (scroller.isScrolling) {
				// The indicator shows a preview while scrolling. C# % can be negative: with
				// currentPageNo 0, GetPageNo -1 and 5 pages, -1 % 5 is -1, which becomes 4 and
				// displays 5.
				int newPageNo = (currentPageNo + scroller.GetPageNo()) % totalPageNum;
				if (newPageNo < 0) {
					newPageNo += totalPageNum;
				}
				pageInfo.currentPangNum.SetNumber(newPageNo + 1, 0, true, false);
			}

			switch (touched) {
			case Button.ITEM:
				{
					// Diary states 0 and 1 only play the NG sound. States 2 and 3 show the hint
					// dialog, and state 2 is stored as 3 first. Any other state opens the diary
					// dialog directly.
					int diaryState = gameData.GetDiaryState(selectedDiaryId);
					switch (diaryState) {
					case 0:
					case 1:
						soundManager.PlaySeVo(SeVoId.SE_NG, false);
						break;

					case 2:
					case 3:
						soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
						if (diaryState == 2) {
							// 新規入手→過去
							gameData.SetDiaryState(selectedDiaryId, 3);
							gameData.Save();
							SetPageNewMarkFlg(selectedDiaryId, false);
							// The menu's new mark is cleared only when no diary at all is still
							// new.
							if (gameData.ExistNewDiary() == false) {
								mainMenu.SetDiaryNewMarkFlg(false);
							}
						}
						SetNextState(State.HINT_MESSAGE_INIT);
						break;

					default:
						soundManager.PlaySeVo(SeVoId.SE_OK, false);
						SetNextState(State.SHOW_DIALOG_INIT);
						break;
					}
				}
				break;

			case Button.LEFT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if (scroller.isPageScrolling) {
					bool isShiftPage = false;

					int pageMoveTo;
					// The offset of target from scroller is divided by pageSize and truncated
					// toward zero. If target is left of zero, the truncated value is used as is.
					// Otherwise one is subtracted and the ring shifts right: an offset of +0.4
					// pageSize gives 0 - 1 = -1, while -0.4 gives 0.
					if (scroller.target.position.x < 0) {	// next page
						pageMoveTo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
					}
					else {	// prev page
						pageMoveTo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) - 1; 
						isShiftPage = true;
					}
					scroller.MovePageImmediately(pageMoveTo);
					if (isShiftPage) {
						ShiftPageToRight();
					}
					scroller.StartForceScroll(-1);
				}
				else {
					scroller.StartForceScroll(-1);
				}
				// Colliders stay off during the forced scroll until the page scroll handler turns
				// them back on.
				SetPagesCollidersEnabled(false);
				break;

			case Button.RIGHT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if (scroller.isPageScrolling) {
					bool isShiftPage = false;

					int pageMoveTo;
					// This mirrors LEFT. An offset of -0.4 pageSize gives 0 + 1 = 1 with a left
					// shift, and +0.4 gives 0.
					if (scroller.target.position.x > 0) {	// prev page
						pageMoveTo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize);
					}
					else {	// next page 
						pageMoveTo = (int)((scroller.target.position.x - scroller.transform.position.x) / scroller.pageSize) + 1; 
						isShiftPage = true;
					}
					scroller.MovePageImmediately(pageMoveTo);
					if (isShiftPage) {
						ShiftPageToLeft();
					}
					scroller.StartForceScroll(+1);
				}
				else {
					scroller.StartForceScroll(+1);
				}
				SetPagesCollidersEnabled(false);
				break;
			}
			break;

		case State.HINT_MESSAGE_INIT:
			// Closes the dialog fade over the shelf and opens a hint dialog whose single close
			// button reports CLOSE. Both animations are queued as waits before HINT_MESSAGE polls
			// for input.
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(dataManager.GetDiaryInfo(selectedDiaryId).GetHints(), 10f, 10f);
			systemDialog.SetButton(null, "SystemButtons/CloseButton", 0, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.HINT_MESSAGE);
			break;

		case State.HINT_MESSAGE:
			switch (touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.HINT_MESSAGE_FINAL);
				break;
			}
			break;

		case State.HINT_MESSAGE_FINAL:
			// The dialog is destroyed only here, after the close animation queued in HINT_MESSAGE
			// has been waited on.
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;

		case State.NETWORK_CONNECTION_INIT:
			// The fade is closed in its own step so its wait completes before the network
			// animation and the request start.
			dialogFade.Close();
			EnqueueWait(dialogFade);
			SetNextState(State.NETWORK_CONNECTION_INIT_2);
			break;

		case State.NETWORK_CONNECTION_INIT_2:
			networkManager.StartNetworkAnime();
			// Command 102010 is the case Write serializes, and the expected reply is Read's tag
			// 202010.
			networkManager.ConnectStart(102010);
			SetNextState(State.NETWORK_CONNECTION);
			break;

		case State.NETWORK_CONNECTION:
			// The state keeps polling while CONNECTING. NONE is handled as success, and the
			// network animation keeps running until the asset bundle is built. MAINTENANCE shows
			// the server messages, and any other state offers a retry.
			if (networkManager.state != NetworkManager.State.CONNECTING) {
				switch (networkManager.state) {
				case NetworkManager.State.NONE:
					SetNextState(State.ASSET_BUNDLE_CREATE);
					break;

				case NetworkManager.State.MAINTENANCE:
					soundManager.PlaySeVo(SeVoId.SE_NG, false);
					networkManager.FinishNetworkAnime();
					SetNextState(State.MAINTENANCE_MESSAGE_INIT);
					break;

				default:
					soundManager.PlaySeVo(SeVoId.SE_NG, false);
					networkManager.FinishNetworkAnime();
					SetNextState(State.NETWORK_RETRY_CONFIRM_INIT);
					break;
				}
			}
			break;

		case State.ASSET_BUNDLE_CREATE:
			// assetBundleCreateRequest is assigned in Read when response 202010 arrives.
			if (assetBundleCreateRequest.isDone) {
				networkManager.FinishNetworkAnime();
				SetNextState(State.SHOW_DIALOG_INIT);
			}
			break;

		case State.SHOW_DIALOG_INIT:
			if (gameData.GetDiaryState(selectedDiaryId) == 4) {
				// 新規購入の場合
				gameData.SetDiaryState(selectedDiaryId, 5);
				gameData.Save();
				SetPageNewMarkFlg(selectedDiaryId, false);
				if (gameData.ExistNewDiary() == false) {
					mainMenu.SetDiaryNewMarkFlg(false);
				}
			}
			// The network path already closed dialogFade in NETWORK_CONNECTION_INIT; this check
			// avoids closing it a second time.
			if (dialogFade.IsOpened()) {
				dialogFade.Close();
				EnqueueWait(dialogFade);
			}

			diaryDialog = Utils.InstantiatePrefabComponent<DiaryDialog>("Commons/DiaryDialog", "Layers/Layer4");

			diaryDialog.SetInfo(dataManager, soundManager, dataManager.GetDiaryInfo(selectedDiaryId).isLocal, selectedDiaryId, false, false, true);
			// The dialog's three buttons report through the same ButtonEventHandler, so
			// SHOW_DIALOG reads them from touched.
			diaryDialog.closeButton.id = (int)Button.CLOSE;
			diaryDialog.closeButton.RegisterEventHandler(ButtonEventHandler);
			diaryDialog.tweetButton.id = (int)Button.TWEET;
			diaryDialog.tweetButton.RegisterEventHandler(ButtonEventHandler);
			diaryDialog.lineButton.id = (int)Button.LINE;
			diaryDialog.lineButton.RegisterEventHandler(ButtonEventHandler);
			diaryDialog.SlideIn();
			EnqueueWait(diaryDialog);

			SetNextState(State.SHOW_DIALOG);
			break;

		case State.SHOW_DIALOG:
			switch (touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				dialogFade.Open(false);
				EnqueueWait(dialogFade);
				diaryDialog.SlideOut();
				EnqueueWait(diaryDialog);
				SetNextState(State.SHOW_DIALOG_FINAL);
				break;

			case Button.TWEET:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				SetNextState(State.TWEET_CONFIRM_INIT);
				break;

			case Button.LINE:
				{
				// The LINE text is the formatted title line, the dialog's current text and the
				// common LINE lines, joined by newlines. Success increments the same tweetNum
				// counter used for Twitter and stays in SHOW_DIALOG; failure shows the LINE error
				// dialog.
				List<string> messages = new List<string>();
				messages.Add(string.Format(StringConst.TWEET_DIARY_FORMAT[0], dataManager.GetDiaryInfo(selectedDiaryId).title));
				foreach (string s in diaryDialog.GetCurrentText()) {
					messages.Add(s);
				}
				foreach(string s in StringConst.LINE_COMMON_MESSAGE) {
					messages.Add(s);
				}

				if (snsManager.SendLineMessage(string.Join("\n", messages.ToArray()))) {
					gameData.tweetNum++;
					gameData.Save();
				}
				else {
					SetNextState(State.LINE_ERROR_MESSAGE_INIT);
				}
				}
				break;
			}
			break;

		case State.SHOW_DIALOG_FINAL:
			dialogFade.touchInterceptor.enabled = false;
			Utils.Destroy(diaryDialog);
			SetNextState(State.MAIN_INIT);
			break;

		case State.MAINTENANCE_MESSAGE_INIT:
			// The contents come from networkManager.GetMessages. dialogFade is still closed from
			// NETWORK_CONNECTION_INIT and is opened again when the dialog closes.
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(networkManager.GetMessages(), 10f, 10f);
			systemDialog.SetButton(null, "SystemButtons/CloseButton", 0, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.MAINTENANCE_MESSAGE);
			break;

		case State.MAINTENANCE_MESSAGE:
			switch (touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.MAINTENANCE_MESSAGE_FINAL);
				break;
			}
			break;

		case State.MAINTENANCE_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;

		case State.NETWORK_RETRY_CONFIRM_INIT:
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(StringConst.NETWORK_RETRY_MESSAGE, 10f, 10f);
			systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton", (int)Button.NO, (int)Button.YES, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.NETWORK_RETRY_CONFIRM);
			break;

		// YES keeps dialogFade closed and retries from NETWORK_CONNECTION_INIT_2, skipping the
		// fade step. NO opens the fade again and returns to MAIN.
		case State.NETWORK_RETRY_CONFIRM:
			switch (touched) {
			case Button.YES:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.NETWORK_RETRY_CONFIRM_RETRY);
				break;

			case Button.NO:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.NETWORK_RETRY_CONFIRM_CANCEL);
				break;
			}
			break;

		case State.NETWORK_RETRY_CONFIRM_RETRY:
			Utils.Destroy(systemDialog);
			SetNextState(State.NETWORK_CONNECTION_INIT_2);
			break;

		case State.NETWORK_RETRY_CONFIRM_CANCEL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;

		case State.TWEET_CONFIRM_INIT:
			{
			// The confirm dialog lists the exact lines that will be posted, with TWEET and BACK
			// buttons, on Layer2 above twitterFade.
			twitterFade.Close();
			EnqueueWait(twitterFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer2");
			
			List<string> messages = new List<string>();

			messages.Add(string.Format(StringConst.TWEET_DIARY_FORMAT[0], dataManager.GetDiaryInfo(selectedDiaryId).title));
			foreach (string s in diaryDialog.GetCurrentText()) {
				messages.Add(s);
			}
			foreach (string s in StringConst.TWEET_COMMON_MESSAGE) {
				messages.Add(s);
			}
			tweetMessage = messages.ToArray();

			systemDialog.SetContents(tweetMessage, 7f, 7f);
			systemDialog.SetButton("SystemButtons/BackButton", "SystemButtons/TweetButton", (int)Button.BACK, (int)Button.TWEET, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.TWEET_CONFIRM);
			break;
			}

		case State.TWEET_CONFIRM:
			switch (touched) {
			case Button.TWEET:
				// The BGM stops here and the network fade closes. Both are restored on every exit
				// path from the tweet chain: TWEET_FINIFH and TWEET_ERROR_MESSAGE_INIT both replay
				// the BGM.
				soundManager.StopBgmJgl();
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				networkManager.fadeObject.Close();
				EnqueueWait(networkManager.fadeObject);
				SetNextState(State.TWEET_INIT);
				break;

			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				twitterFade.Open(true);
				EnqueueWait(twitterFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.TWEET_CONFIRM_CANCEL);
				break;
			}
			break;

		case State.TWEET_CONFIRM_CANCEL:
			Utils.Destroy(systemDialog);
			SetNextState(State.SHOW_DIALOG);
			break;

		// snsManager is initialized and then polled. TWEET_INIT_2 waits for READY_TO_LOGIN before
		// logging in, and TWEET_INIT_3 waits for login success or cancel; any other state just
		// keeps polling.
		case State.TWEET_INIT:
			networkManager.StartNetworkAnime();
			snsManager.Init();
			SetNextState(State.TWEET_INIT_2);
			break;

		case State.TWEET_INIT_2:
			if (snsManager.state == SNSManager.State.READY_TO_LOGIN) {
				snsManager.LogIn();
				SetNextState(State.TWEET_INIT_3);
			}
			break;

		case State.TWEET_INIT_3:
			if (snsManager.state == SNSManager.State.LOGIN_SUCCESSED) {
				// The post text joins the lines stored in tweetMessage with newlines, and the PNG
				// of the diary dialog's current page is attached.
				byte[] image = diaryDialog.GetCurrentPNGImage();
				snsManager.PostWithImage(string.Join("\n", tweetMessage), image);
				tweetMessage = null;
				SetNextState(State.TWEET);
			}
			else if (snsManager.state == SNSManager.State.LOGIN_CANCELED) {
				// On cancel, the fades reopen and the confirm dialog closes without posting;
				// TWEET_FINIFH then restores the BGM.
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
			// Waits until posting ends, then logs out if still logged in. On ERROR, the confirm
			// dialog is destroyed at once and the error dialog replaces it. Otherwise tweetNum is
			// counted and saved before the dialog closes.
			if (snsManager.state != SNSManager.State.POSTING) {
				networkManager.FinishNetworkAnime();
				networkManager.fadeObject.Open(true);
				EnqueueWait(networkManager.fadeObject);

				if (snsManager.IsLoggedIn()) {
					snsManager.LogOut();
				}

				if (snsManager.state == SNSManager.State.ERROR) {
					Utils.Destroy(systemDialog);
					SetNextState(State.TWEET_ERROR_MESSAGE_INIT);
				}
				else {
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

		// Returns to SHOW_DIALOG with the diary dialog still open, so the player can share again
		// or close it.
		case State.TWEET_FINIFH:
			soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			Utils.Destroy(systemDialog);
			SetNextState(State.SHOW_DIALOG);
			break;

		case State.TWEET_ERROR_MESSAGE_INIT:
			soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			soundManager.PlaySeVo(SeVoId.SE_NG, false);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer2");
			systemDialog.SetContents(StringConst.TWEET_ERROR_MESSAGE, 10f, 10f);
			systemDialog.SetButton(null, "SystemButtons/CloseButton", 0, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.TWEET_ERROR_MESSAGE);
			break;

		case State.TWEET_ERROR_MESSAGE:
			switch (touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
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

		case State.LINE_ERROR_MESSAGE_INIT:
			soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			soundManager.PlaySeVo(SeVoId.SE_NG, false);
			// The LINE path never passed through TWEET_CONFIRM_INIT, so twitterFade is closed here
			// before the error dialog opens.
			twitterFade.Close();
			EnqueueWait(twitterFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer2");
			systemDialog.SetContents(StringConst.LINE_ERROR_MESSAGE, 10f, 10f);
			systemDialog.SetButton(null, "SystemButtons/CloseButton", 0, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.LINE_ERROR_MESSAGE);
			break;

		case State.LINE_ERROR_MESSAGE:
			switch (touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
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
			// The scene fades out and the main menu's dark BGM flag is cleared before any exit ad
			// flow begins.
			sceneFade.Close();
			EnqueueWait(sceneFade);
			mainMenu.isBgmDark = false;
			if (Utils.random.Next(100) < 100) {
				SetNextState(State.EXIT_AD_API_INIT);
			}
			else {
				SetNextState(State.CHANGE_SCENE);
			}
			break;

		case State.CHANGE_SCENE:
			// No next state is set here, so the state machine stays in CHANGE_SCENE.
			sceneManager.ChangeScene(nextScene);
			break;

		case State.EXIT_AD:
			adManager.ShowExitAd();
			SetNextState(State.CHANGE_SCENE);
			break;

		// The exit ad request runs behind the closed dialog fade and the network animation.
		case State.EXIT_AD_API_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			SetNextState(State.EXIT_AD_API_INIT_2);
			break;
			
		case State.EXIT_AD_API_INIT_2:
			networkManager.StartNetworkAnime();
			exitAdAPIManager.GetExitAd();
			SetNextState(State.EXIT_AD_API);
			break;
			
		case State.EXIT_AD_API:
			// The state keeps polling while CONNECTING. IDLE shows the fetched ad, and any other
			// state falls back to adManager's exit ad through EXIT_AD; both paths end in
			// CHANGE_SCENE.
			if (exitAdAPIManager.networkState != ExitAdAPIManager.NetworkState.CONNECTING) {
				networkManager.FinishNetworkAnime();
				switch (exitAdAPIManager.networkState) {
				case ExitAdAPIManager.NetworkState.IDLE:
					exitAdAPIManager.ShowExitAd();
					SetNextState(State.CHANGE_SCENE);
					break;
					
				default:
					SetNextState(State.EXIT_AD);
					break;
				}
			}
			break;
		}
	}

	protected override void PostProc ()
	{
		base.PostProc ();
		
		// Cleared after every Proc step so a touch recorded for one state is not seen by the next.
		touched = Button.NONE;
	}

	/// <summary>
	/// The interceptors are the inverse of the flag: passing true disables all four main menu
	/// interceptors.
	/// </summary>
	private void SetMainMenuColliderEnabled(bool enabeld)
	{
		mainMenu.mainButtonInterceptor.enabled = !enabeld;
		mainMenu.doctorButtonInterceptor.enabled = !enabeld;
		mainMenu.bookShelfButtonInterceptor.enabled = !enabeld;
		mainMenu.otherButtonInterceptor.enabled = !enabeld;
	}

	#region ScrollPage

	private void SetPagesCollidersEnabled(bool enabled)
	{
		foreach (DiaryPage page in pages) {
			page.SetCollidersEnabled(enabled);
		}
	}

	/// <summary>
	/// Rounds up to whole pages of 10: 23 diaries give 2 + 1 = 3 pages, 20 give 2, and an empty
	/// table gives 0.
	/// </summary>
	private int GetTotalPageNum()
	{
		int[] diaryIndexTable = dataManager.GetDiaryIndexTable();
		int pageNum = diaryIndexTable.Length / 10;
		if ((diaryIndexTable.Length % 10) != 0) {
			pageNum++;
		}
		return pageNum;
	}

	private void ShiftPageToLeft()
	{
		// Wraps forward: with 3 pages, page 2 becomes page 0.
		currentPageNo = (currentPageNo + 1) % totalPageNum;
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, false, false);

		Utils.Destroy(pages[0]);
		pages[0] = pages[1];
		pages[0].transform.Translate(-scroller.pageSize, 0, 0);
		pages[1] = pages[2];
		pages[1].transform.Translate(-scroller.pageSize, 0, 0);
		pages[2] = CreateNextPage(currentPageNo, totalPageNum);
		// Each kept page moved one pageSize left inside target, and target moves one pageSize
		// right, so their world positions do not change.
		scroller.target.Translate(+scroller.pageSize, 0, 0);
	}
	
	private void ShiftPageToRight()
	{
		// Wraps backward: with 3 pages, page 0 becomes page 2.
		currentPageNo = (currentPageNo - 1 + totalPageNum) % totalPageNum;
		pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, false, false);
		
		Utils.Destroy(pages[2]);
		pages[2] = pages[1];
		pages[2].transform.Translate(+scroller.pageSize, 0, 0);
		pages[1] = pages[0];
		pages[1].transform.Translate(+scroller.pageSize, 0, 0);
		pages[0] = CreatePrevPage(currentPageNo, totalPageNum);
		scroller.target.Translate(-scroller.pageSize, 0, 0);
	}

	#endregion

	private void SetPageNewMarkFlg(int id, bool enabled)
	{
		// All three pages are checked because, with fewer than three total pages, the same page
		// number can appear more than once. With 1 page, for example, the previous, current and
		// next pages all show page 0.
		foreach (DiaryPage page in pages) {
			int pageIndex = page.GetNewMarkIndex(id);
			if (pageIndex >= 0) {
				page.SetNewMarkFlg(pageIndex, enabled);
			}
		}
	}

	private int SearchNewDiaryPageNo()
	{
		int[] diaryIndexTable = dataManager.GetDiaryIndexTable();
		// Returns the page of the first diary in state 2 or 4, in index table order. For example,
		// a match at index 23 gives page 2. If there is no match, the result is page 0.
		for (int globalIndex = 0; globalIndex < diaryIndexTable.Length; globalIndex++) {
			int diaryId = diaryIndexTable[globalIndex];
			int diaryState = gameData.GetDiaryState(diaryId);
			if (diaryState == 2 || diaryState == 4) {
				return globalIndex / 10;
			}
		}
		return 0;
	}
}
