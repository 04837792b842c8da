/*
 * Runs the laboratory menu scene: Init builds the background, title, main menu and four shop
 * buttons, then Proc steps a State machine once per call until a next scene is chosen. Button and
 * main-menu callbacks only record what was touched in touched or nextScene, and Proc acts on those
 * values. PostProc clears touched after each pass. The point shop is entered only after the 104010
 * request succeeds, Read stores the returned product list, and the purchase manager fetches
 * product details for those ids. Tutorial mode leaves only the kit button usable and shows a
 * tutorial dialog before the menu.
 */
using System;
using UnityEngine;

public class LaboratoryMenuScene : AbstractScene, INetworkClient
{
	private enum State {
		INIT,
		FADE_OPEN,
		MAIN_INIT,
		MAIN_INIT_2,
		MAIN,
		NETWORK_CONNECTION_INIT,
		NETWORK_CONNECTION_INIT_2,
		NETWORK_CONNECTION_1,
		NETWORK_CONNECTION_2,
		NETWORK_RETRY_CONFIRM_INIT,
		NETWORK_RETRY_CONFIRM,
		NETWORK_RETRY_CONFIRM_RETRY,
		NETWORK_RETRY_CONFIRM_CANCEL,
		CANT_PURCHASE_MESSAGE_INIT,
		CANT_PURCHASE_MESSAGE,
		CANT_PURCHASE_MESSAGE_FINAL,
		LABORATORY_TUTORIAL_MESSAGE_1_INIT,
		LABORATORY_TUTORIAL_MESSAGE_1,
		LABORATORY_TUTORIAL_MESSAGE_1_FINAL,
		CHANGE_SCENE_INIT,
		CHANGE_SCENE,
	}
	
	private enum Button {
		NONE,
		KIT,
		ITEM,
		OYAJI,
		POINT,
		CLOSE,
		YES,
		NO,
		NEXT,
		BACK,
	}
	
	/// <summary>
	/// Chosen at construction and passed on to KitShopScene, so the kit shop also runs in tutorial
	/// mode when this scene does.
	/// </summary>
	private bool isTutorial;
	private FadeObject sceneFade;
	private MainMenu mainMenu;
	private FadeObject dialogFade;
	private SystemDialog systemDialog;
	/// <summary>
	/// Set by ButtonEventHandler and reset to NONE in PostProc, so a touch is acted on only by the
	/// Proc pass that runs before the next PostProc.
	/// </summary>
	private Button touched;
	/// <summary>
	/// A non-null value from any source, main menu or shop button, makes MAIN go to
	/// CHANGE_SCENE_INIT.
	/// </summary>
	private AbstractScene nextScene;
	private TutorialDialog tutorialDialog;
	private TutorialCursor tutorialCursor;
	
	public LaboratoryMenuScene(bool isTutorial)
	{
		this.isTutorial = isTutorial;
	}
	
	/// <summary>
	/// Request 104010 is sent with no body; other command ids also write nothing.
	/// </summary>
	void INetworkClient.Write(int requestCommand, DataOutputStream dout)
	{
		switch (requestCommand) {
		case 104010: // ショップ商品一覧
			break;
		}
	}
	
	/// <summary>
	/// Returns true only for tag 204010, after reading the list into dataManager. Any other tag
	/// returns false and reads nothing from din.
	/// </summary>
	bool INetworkClient.Read(int responseTag, DataInputStream din)
	{
		switch (responseTag) {
		case 204010: // ショップ商品一覧
			{
				// The layout is an int count followed by, per entry, a UTF-8 id, an int type and
				// an int count. A count of zero adds nothing.
				int count = din.ReadInt(true);
				for (int i = 0; i < count; ++i) {
					string productId = din.ReadUTF8(true);
					int productType = din.ReadInt(true);
					int productCount = din.ReadInt(true);
					ShopProductInfo shopProductInfo = new ShopProductInfo(productId, productType, productCount);
					dataManager.AddShopProductInfo(shopProductInfo);
				}
				return true;
			}
		}
		return false;
	}
	
	protected override void Init()
	{
		debugStep = 40000;
		
		// ネットワークマネージャ取得
		networkManager = Utils.GetNetworkManager();
		// Registers this scene as the receiver of Write and Read calls; Dispose clears it again.
		networkManager.SetClient(this);
		
		// ゲーム情報取得
		GameData gameData = dataManager.gameData;
		
		++debugStep;
		// シーン用フェードオブジェクト生成
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		// Starts fully closed so that FADE_OPEN can fade the scene in.
		sceneFade.CloseImmediately();
		StackAutoRelease(sceneFade);
		
		++debugStep;
		// シーンタイトル表示
		GameObject sceneTitle = Utils.InstantiatePrefab("SceneTitles/LaboratorySceneTitle", "Layers/Layer6");
		StackAutoRelease(sceneTitle);
		
		++debugStep;
		// メインメニュー表示
		mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(new MainMenu.EventHandler(MainMenuEventHandler));
		mainMenu.SetPage(MainMenu.Page.LABORATORY);
		StackAutoRelease(mainMenu);
		
		++debugStep;
		// 背景設定
		GameObject background = Utils.InstantiatePrefab("Bg/LaboratoryMenuBg", "Layers/Layer9");
		background.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_labo_00.img");
		StackAutoRelease(background);
		
		++debugStep;
		// キット強化ボタン:生成&初期化
		LaboratoryMenuButton kitButton = Utils.InstantiatePrefabComponent<LaboratoryMenuButton>("LaboratoryMenuScene/KitButton", "Layers/Layer6");
		kitButton.buttonObject.id = (int)Button.KIT;
		kitButton.buttonObject.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		kitButton.newMark.renderer.enabled = gameData.ExistNewKit();
		StackAutoRelease(kitButton);
		
		++debugStep;
		// アイテム強化ボタン:生成&初期化
		LaboratoryMenuButton itemButton = Utils.InstantiatePrefabComponent<LaboratoryMenuButton>("LaboratoryMenuScene/ItemButton", "Layers/Layer6");
		itemButton.buttonObject.id = (int)Button.ITEM;
		itemButton.buttonObject.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		itemButton.newMark.renderer.enabled = gameData.ExistNewItem();
		StackAutoRelease(itemButton);
		
		++debugStep;
		// オヤジ強化ボタン:生成&初期化
		ButtonObject oyajiButton = Utils.InstantiatePrefabComponent<ButtonObject>("LaboratoryMenuScene/OyajiButton", "Layers/Layer6");
		oyajiButton.id = (int)Button.OYAJI;
		oyajiButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(oyajiButton);
		
		++debugStep;
		// ポイント購入ボタン:生成&初期化
		ButtonObject pointButton = Utils.InstantiatePrefabComponent<ButtonObject>("LaboratoryMenuScene/PointButton", "Layers/Layer6");
		pointButton.id = (int)Button.POINT;
		pointButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(pointButton);
		
		++debugStep;
		
		// In the tutorial only the kit button keeps its colliders, and the main menu interceptors
		// are switched on, so KIT is the only touch the tutorial branch of MAIN can get.
		if (isTutorial) {
			// チュートリアル用の設定
			SetMainMenuColliderEnabled(false);
			Utils.SetCollidersEnabled(itemButton.transform, false);
			Utils.SetCollidersEnabled(oyajiButton.transform, false);
			Utils.SetCollidersEnabled(pointButton.transform, false);
		}
		
		++debugStep;
		// ダイアログ用フェードオブジェクト生成
		dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
		StackAutoRelease(dialogFade);
		
		++debugStep;
		// 初期化
		touched = Button.NONE;
		// Touches made before the first Proc pass are discarded here.
		SetNextState(State.INIT);
		
		++debugStep;
	}
	
	protected override void Dispose()
	{
		networkManager.SetClient(null);
	}
	
	private void MainMenuEventHandler(AbstractScene nextScene)
	{
		this.nextScene = nextScene;
	}
	
	/// <summary>
	/// Only ENDED events are recorded, so pressing and dragging off a button without release does
	/// nothing. The id set on each button is cast straight back to Button.
	/// </summary>
	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		switch (touchEvent) {
		case ButtonObject.TouchEvent.ENDED:
			touched = (Button)buttonObject.id;
			break;
		}
	}

	protected override void Proc(Enum state)
	{
		debugState = ((State)state).ToString();
		
		switch ((State)state) {
		case State.INIT:
			SetNextState(State.FADE_OPEN);
			break;
		case State.FADE_OPEN:
			// The fade-in and BGM are held back until the scene manager has finished unloading;
			// until then this state is simply repeated.
			if (!sceneManager.IsUnloading) {
				soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN);
				sceneFade.Open(true);
				EnqueueWait(sceneFade);
				SetNextState(State.MAIN_INIT);
			}
			break;
		case State.MAIN_INIT:
			if (isTutorial) {
				SetNextState(State.LABORATORY_TUTORIAL_MESSAGE_1_INIT);
			}
			else {
				adManager.setBottomIconAdVisivliry(true);
				SetNextState(State.MAIN_INIT_2);
				// The goto runs MAIN_INIT_2 and MAIN in this same pass, so the menu responds to
				// input without an extra idle step.
				goto case State.MAIN_INIT_2;
			}
			// In the tutorial, the message dialog comes first, and its FINAL state later enters
			// MAIN_INIT_2, which then creates the cursor.
			break;
		case State.MAIN_INIT_2:
			// MAIN_INIT_2 is also re-entered after the retry, cannot-purchase and tutorial dialogs
			// close, so it must not repeat setup that is meant to run once. The cursor is created
			// here only in tutorial mode.
			if (isTutorial) {
				// タッチカーソル表示
				tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer5");
				tutorialCursor.transform.Translate(336.0f, -172.0f, 0.0f);
				tutorialCursor.SetInfo(291.0f, 115.0f);
			}
			SetNextState(State.MAIN);
			goto case State.MAIN;
		case State.MAIN:
			if (nextScene != null) {
				SetNextState(State.CHANGE_SCENE_INIT);
			}
			else if (isTutorial) {
				switch (touched) {
				case Button.KIT:
					soundManager.PlaySeVo(SeVoId.SE_OK);
					// The cursor exists only in tutorial mode, which is the only path that reaches
					// this destroy.
					Utils.Destroy(tutorialCursor);
					nextScene = new KitShopScene(isTutorial);
					SetNextState(State.CHANGE_SCENE_INIT);
					break;
				}
			}
			else {
				switch (touched) {
				case Button.KIT:
					soundManager.PlaySeVo(SeVoId.SE_OK);
					nextScene = new KitShopScene(isTutorial);
					SetNextState(State.CHANGE_SCENE_INIT);
					break;
				case Button.ITEM:
					soundManager.PlaySeVo(SeVoId.SE_OK);
					nextScene = new ItemShopScene();
					SetNextState(State.CHANGE_SCENE_INIT);
					break;
				case Button.OYAJI:
					soundManager.PlaySeVo(SeVoId.SE_OK);
					nextScene = new OyajiShopScene();
					SetNextState(State.CHANGE_SCENE_INIT);
					break;
				case Button.POINT:
					// When purchasing is unavailable, the player gets an error sound and a message
					// dialog instead of the network request.
					if (purchaseManager.canPurchase) {
						soundManager.PlaySeVo(SeVoId.SE_OK);
						SetNextState(State.NETWORK_CONNECTION_INIT);
					}
					else {
						soundManager.PlaySeVo(SeVoId.SE_NG);
						SetNextState(State.CANT_PURCHASE_MESSAGE_INIT);
					}
					break;
				}
			}
			break;
		case State.NETWORK_CONNECTION_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			SetNextState(State.NETWORK_CONNECTION_INIT_2);
			break;
		case State.NETWORK_CONNECTION_INIT_2:
			networkManager.StartNetworkAnime();
			// The stored product list is cleared before every request, including each retry from
			// NETWORK_RETRY_CONFIRM_RETRY.
			dataManager.ClearShopProductMaster();
			networkManager.ConnectStart(104010);
			SetNextState(State.NETWORK_CONNECTION_1);
			break;
		case State.NETWORK_CONNECTION_1:
			// Polled each pass while CONNECTING. Afterwards NONE counts as success, and every
			// other state counts as failure and goes to the retry prompt.
			if (networkManager.state != NetworkManager.State.CONNECTING) {
				if (networkManager.state == NetworkManager.State.NONE) {
					// The product list stored by Read is saved first, and its ids are then passed
					// to the purchase manager's product request.
					dataManager.SaveShopProductInfo(); // 保存
					purchaseManager.RequestProductInfos(dataManager.GetShopProductIds());
					SetNextState(State.NETWORK_CONNECTION_2);
				}
				else {
					soundManager.PlaySeVo(SeVoId.SE_NG);
					networkManager.FinishNetworkAnime();
					SetNextState(State.NETWORK_RETRY_CONFIRM_INIT);
				}
			}
			break;
		case State.NETWORK_CONNECTION_2:
			// The network animation started for the server request keeps running until the
			// purchase manager's request has also finished.
			if (!purchaseManager.isConnecting) {
				networkManager.FinishNetworkAnime();
				if (purchaseManager.requestResult == PurchaseManager.RequestResult.SUCCESS) {
					nextScene = new PointShopScene();
					SetNextState(State.CHANGE_SCENE_INIT);
				}
				else {
					soundManager.PlaySeVo(SeVoId.SE_NG);
					SetNextState(State.NETWORK_RETRY_CONFIRM_INIT);
				}
			}
			break;
		case State.NETWORK_RETRY_CONFIRM_INIT:
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(StringConst.NETWORK_RETRY_MESSAGE);
			// NO and YES ids route dialog touches through the same ButtonEventHandler, so
			// NETWORK_RETRY_CONFIRM reads them from touched.
			systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton", (int)Button.NO, (int)Button.YES, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.NETWORK_RETRY_CONFIRM);
			break;
		case State.NETWORK_RETRY_CONFIRM:
			switch (touched) {
			case Button.YES:
				soundManager.PlaySeVo(SeVoId.SE_OK);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.NETWORK_RETRY_CONFIRM_RETRY);
				break;
			case Button.NO:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				// Cancel reopens dialogFade, which was closed in NETWORK_CONNECTION_INIT, then
				// returns to the menu through MAIN_INIT_2.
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
			// A retry skips NETWORK_CONNECTION_INIT, because dialogFade is still closed from the
			// first attempt.
			SetNextState(State.NETWORK_CONNECTION_INIT_2);
			break;
		case State.NETWORK_RETRY_CONFIRM_CANCEL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT_2);
			break;
		case State.CANT_PURCHASE_MESSAGE_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
			systemDialog.SetContents(StringConst.CANT_PURCHASE_MESSAGE_ANDROID);
			// Passing null and NONE for the first button leaves CLOSE as the only choice
			// CANT_PURCHASE_MESSAGE reacts to.
			systemDialog.SetButton(null, "SystemButtons/CloseButton", (int)Button.NONE, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.CANT_PURCHASE_MESSAGE);
			break;
		case State.CANT_PURCHASE_MESSAGE:
			switch (touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.CANT_PURCHASE_MESSAGE_FINAL);
				break;
			}
			break;
		case State.CANT_PURCHASE_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT_2);
			break;
		case State.LABORATORY_TUTORIAL_MESSAGE_1_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer4");
			// Tutorial pages are turned by NEXT and BACK ids, which arrive in touched through
			// ButtonEventHandler.
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_TREE_2, 8, 9, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.LABORATORY_TUTORIAL_MESSAGE_1);
			break;
		case State.LABORATORY_TUTORIAL_MESSAGE_1:
			switch (touched) {
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT);
				// NEXT on the last page closes the dialog and fade instead of turning the page.
				if (tutorialDialog.HasNextPage()) {
					tutorialDialog.NextPage();
				}
				else {
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.LABORATORY_TUTORIAL_MESSAGE_1_FINAL);
				}
				break;
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK);
				tutorialDialog.PrevPage();
				break;
			}
			break;
		case State.LABORATORY_TUTORIAL_MESSAGE_1_FINAL:
			Utils.Destroy(tutorialDialog);
			SetNextState(State.MAIN_INIT_2);
			break;
		case State.CHANGE_SCENE_INIT:
			// The bottom icon ad shown in the non-tutorial MAIN_INIT is hidden before the
			// fade-out.
			adManager.setBottomIconAdVisivliry(false);
			sceneFade.Close();
			EnqueueWait(sceneFade);
			SetNextState(State.CHANGE_SCENE);
			break;
		case State.CHANGE_SCENE:
			adManager.setBottomIconAdVisivliry(false);
			// No next state is set here, so leaving this scene depends on ChangeScene.
			sceneManager.ChangeScene(nextScene);
			break;
		}
	}
	
	/// <summary>
	/// Runs the base post-processing first, then drops the touch so it cannot trigger a second
	/// action.
	/// </summary>
	protected override void PostProc()
	{
		base.PostProc();
		touched = Button.NONE;
	}
	
	/// <summary>
	/// The interceptors are set to the opposite of the argument, so passing false enables them and
	/// blocks the main menu buttons.
	/// </summary>
	private void SetMainMenuColliderEnabled(bool enabeld)
	{
		mainMenu.mainButtonInterceptor.enabled           = (!enabeld);
		mainMenu.doctorButtonInterceptor.enabled         = (!enabeld);
		mainMenu.bookShelfButtonInterceptor.enabled      = (!enabeld);
		mainMenu.otherButtonInterceptor.enabled          = (!enabeld);
	}
}
