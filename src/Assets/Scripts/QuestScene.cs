/*
 * Builds the quest list screen: a scrolling list of quest buttons clipped by a scissor camera, a
 * tab menu that switches between two kinds of list, and a dialog for the tapped quest. Init
 * creates every object, then Proc runs a state machine on each pass: a fade-in leads to MAIN, MAIN
 * goes into the dialog states and back, or leaves through CHANGE_SCENE once the main menu hands
 * over a scene. The event handlers only record nextScene, nextType, selectedQuestId or touched,
 * and Proc acts on them. PostProc moves the scroll bar and clears touched after every pass.
 */
using UnityEngine;

public class QuestScene : AbstractScene {
	private const float SCISSOR_X = 0.0f;
	private const float SCISSOR_Y = -169.0f;
	private const float SCISSOR_WIDTH = 480.0f;
	private const float SCISSOR_HEIGHT = 476.0f;
	private const float SCROLL_CONTENTS_HEIGHT = 118.0f;
	private const float SCROLL_CONTENTS_LINE_SPACE = 10.0f;
	private const float SCROLL_BAR_X = 471.5f;
	private const float SCROLL_BAR_Y = -180.0f;
	private const float SCROLL_BAR_MOBABLE_HEIGHT = 454.0f;

	private enum Button {
		NONE,
		ITEM,
		CLOSE,
	}

	private enum State {
		INIT,
		FADE_OPEN,
		MAIN_INIT,
		MAIN,
		SHOW_DIALOG_INIT,
		SHOW_DIALOG,
		SHOW_DIALOG_FINAL,
		CHANGE_SCENE_INIT,
		CHANGE_SCENE,
	}

	/// <summary>
	/// These are the values of type and nextType. The tab menu's index is stored straight into
	/// nextType, so tab indexes must match them.
	/// </summary>
	private const int TYPE_NOT_CLEARED = 0;
	private const int TYPE_CLEARED = 1;

	private GameData gameData;
	private FadeObject sceneFade;
	private FadeObject scissorSceneFade;
	private FadeObject dialogFade;
	private FadeObject scissorDialogFade;
	private SmoothScrollObject scroller;
	private ScrollBar scrollBar;
	private QuestDialog questDialog;
	private Button touched;
	private AbstractScene nextScene;
	private int type;
	private int nextType;
	private int selectedQuestId;

	protected override void Init() {
		debugStep = 90000;

		// Set here and cleared again in Dispose.
		inputManager.SetSissorDialogFlg(true);

		gameData = dataManager.gameData;

		++debugStep;
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		sceneFade.CloseImmediately();
		StackAutoRelease(sceneFade);

		++debugStep;
		// Each fade has a twin moved to render layer 15, where the quest dialog is also placed.
		// Every open or close below is done on both members of a pair.
		scissorSceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		Utils.SetRenderersLayer(scissorSceneFade.transform, 15);
		scissorSceneFade.CloseImmediately();
		StackAutoRelease(scissorSceneFade);

		++debugStep;
		dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
		StackAutoRelease(dialogFade);

		++debugStep;
		scissorDialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
		Utils.SetRenderersLayer(scissorDialogFade.transform, 15);
		StackAutoRelease(scissorDialogFade);

		++debugStep;
		GameObject sceneTitle = Utils.InstantiatePrefab("SceneTitles/QuestSceneTitle", "Layers/Layer8");
		StackAutoRelease(sceneTitle);

		++debugStep;
		MainMenu mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(MainMenuEventHandler);
		mainMenu.SetPage(MainMenu.Page.QUEST);
		StackAutoRelease(mainMenu);

		++debugStep;
		GameObject bg = Utils.InstantiatePrefab("Bg/LaboratoryBg", "Layers/Layer15");
		bg.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_labo_01.img");
		StackAutoRelease(bg);

		++debugStep;
		GameObject window = Utils.InstantiatePrefab("QuestScene/QuestWindow", "Layers/Layer10");
		StackAutoRelease(window);

		++debugStep;
		var tabMenu = Utils.InstantiatePrefabComponent<TabMenu>("QuestScene/QuestTabMenu", "Layers/Layer8");
		tabMenu.SetInfo(soundManager);
		tabMenu.RegisterCollectEventHandler(TabMenuEventHandler);
		StackAutoRelease(tabMenu);

		++debugStep;
		// type and nextType start equal, so MAIN rebuilds nothing until a tab changes nextType.
		type = nextType = TYPE_NOT_CLEARED;

		++debugStep;
		scroller = Utils.InstantiatePrefabComponent<SmoothScrollObject>("QuestScene/QuestScroller", "Layers/Layer9");
		scroller.RegisterEventHandler(ScrollEventHandler);
		scroller.RegisterEventHandler(SmoothScrollEventHandler);
		StackAutoRelease(scroller);
		
		++debugStep;
		SetScrollContents(scroller, type);

		++debugStep;
		// With a limit of zero the list fits, no bar is made and scrollBar stays null, which
		// PostProc checks.
		if (scroller.maxLimitY > 0.0f) {
			scrollBar = CreateScrollBar(scroller);
		}

		++debugStep;
		var scissorScrollerCameraObject = Utils.InstantiatePrefabComponent<Camera>("Commons/ScissorScrollerCamera");
		scissorScrollerCameraObject.transform.position = Camera.main.transform.position;
		scissorScrollerCameraObject.orthographicSize = Camera.main.orthographicSize;
		var scissorScroolerCameraComponent = scissorScrollerCameraObject.GetComponent<Scissor>();
		// The visible height in game units is the game width scaled by the screen's aspect ratio.
		// The scissor rect is the list's band expressed as fractions of that height, with y
		// counted from the bottom; for example, SCISSOR_HEIGHT 476 on a view 952 units tall gives
		// a rect height of 0.5.
		float screenRatio = (float)Screen.height / (float)Screen.width;
		float height = screenRatio * gameScreen.width;

		float scissorRectX = SCISSOR_X;
		float scissorRectY = (height - (gameScreen.height - gameScreen.requireHeight - SCISSOR_Y + SCISSOR_HEIGHT)) / height;
		float scissorRectWidth = 1.0f;
		float scissorRectHeight = SCISSOR_HEIGHT / height;

		scissorScroolerCameraComponent.scissorRect = new Rect(
			scissorRectX,
			scissorRectY,
			scissorRectWidth,
			scissorRectHeight
		);
		scissorScroolerCameraComponent.OnPreRender();

		StackAutoRelease(scissorScrollerCameraObject);
		
		++debugStep;
		touched = Button.NONE;
		
		SetNextState(State.INIT);

		++debugStep;
	}

	/// <summary>
	/// Adds one button for each quest whose state is 1 (not-cleared tab) or 2 (cleared tab), in
	/// quest index table order. Each button sits 128 units below the last, after a 5-unit top
	/// margin. The limit is the total height minus the 476-unit band, never below zero: 5 buttons
	/// give 640 - 476 = 164, while 3 buttons give 384 - 476, clamped to 0, which also turns off the
	/// scroller's collider.
	/// </summary>
	private void SetScrollContents(SmoothScrollObject scroller, int type) {
		int[] questIndexTable = dataManager.GetQuestIndexTable();
		float height = 128.0f;
		int j = 0;
	
		for (int i = 0; i < questIndexTable.Length; ++i) {
			int questIndex = questIndexTable[i];
			int state = gameData.GetQuestState(questIndex);

			if (type == TYPE_NOT_CLEARED) {
				if (state != 1) {
					continue;
				}
			} else {
				if (state != 2) {
					continue;
				}
			}
			var questInfo = dataManager.GetQuestInfo(questIndex);
			var questButton = Utils.InstantiatePrefabComponent<QuestButton>("QuestScene/QuestButton", scroller.target);
			string[] subDescriptions = questInfo.GetSubDescriptions();

			// When sub descriptions exist they are shown in place of the descriptions built from
			// the data manager.
			if (subDescriptions != null) {
				questButton.SetInfo(
					questIndex,
					questInfo.title,
					subDescriptions,
					questInfo.GetAllRewardText(dataManager)
				);
			} else {
				questButton.SetInfo(
					questIndex,
					questInfo.title,
					questInfo.GetDescriptions(dataManager),
					questInfo.GetAllRewardText(dataManager)
				);
			}
			questButton.RegisterEventHandler(ContentsEventHandler);
			questButton.transform.Translate(0.0f, -(5.0f + height * j), 0.0f);
			++j;
		}
		
		scroller.maxLimitY = Mathf.Max(0.0f, j * height - SCISSOR_HEIGHT);
		scroller.collider.enabled = scroller.maxLimitY > 0.0f;
	}

	private ScrollBar CreateScrollBar(SmoothScrollObject scroller) {
		var scrollBar = Utils.InstantiatePrefabComponent<ScrollBar>("Commons/ScrollBar", "Layers/Layer8");
		scrollBar.transform.Translate(SCROLL_BAR_X, SCROLL_BAR_Y, 0.0f);
		// A constant divided by the full content height (limit plus visible band), so the bar gets
		// shorter as the list grows.
		scrollBar.SetHeight(216104.0f / (scroller.maxLimitY + SCISSOR_HEIGHT)); 
	
		return scrollBar;
	}

	protected override void Dispose() {
		Utils.Destroy(scrollBar);
		inputManager.SetSissorDialogFlg(false);
	}

	// MainMenuイベントハンドラ
	private void MainMenuEventHandler(AbstractScene nextScene) {
		this.nextScene = nextScene;
	}

	// タブメニューイベントハンドラ
	private void TabMenuEventHandler(int index) {
		nextType = index;
	}

	// コンテンツイベントハンドラ
	private void ContentsEventHandler(int id) {
		selectedQuestId = id;
		touched = Button.ITEM;
	}

	// スクロールイベントハンドラ
	private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent) {
		// Quest buttons ignore touches from the start of a drag until the smooth scroll ends, so a
		// drag is not read as a tap on a quest.
		switch (scrollEvent) {
		case ScrollObject.ScrollEvent.BEGAN:
			SetContentsCollidersEnabled(false);
			break;
		}
	}

	// スムーススクロールイベントハンドラ
	private void SmoothScrollEventHandler(SmoothScrollObject.SmoothScrollEvent smoothScrollEvent) {
		switch (smoothScrollEvent) {
		case SmoothScrollObject.SmoothScrollEvent.ENDED:
			SetContentsCollidersEnabled(true);
			break;
		}
	}
	
	// ボタンイベントハンドラ
	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent) {
		switch (touchEvent) {
		case ButtonObject.TouchEvent.ENDED:
			// The id is cast straight to Button, so a button only acts if its id matches a value
			// that the current state checks.
			touched = (Button)buttonObject.id;
			break;
		}
	}
	
	// 処理
	protected override void Proc(System.Enum state) {
		debugState = ((State)state).ToString();
		
		switch ((State)state) {
		case State.INIT:
			SetNextState(State.FADE_OPEN);
			break;

		case State.FADE_OPEN:
			// アンロード処理中は開けない
			if(!this.sceneManager.IsUnloading)
			{
				soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN);
				sceneFade.Open(true);
				EnqueueWait(sceneFade);
				scissorSceneFade.Open(true);
				EnqueueWait(scissorSceneFade);
				SetNextState(State.MAIN_INIT);
			}
			break;

		case State.MAIN_INIT:
			SetNextState(State.MAIN);
			// MAIN also runs in this same pass instead of waiting for the next one.
			goto case State.MAIN;

		case State.MAIN:
			// A scene chosen from the main menu takes priority over tab changes and taps in the
			// same pass.
			if (nextScene != null) {
				SetNextState(State.CHANGE_SCENE_INIT);
			} else {
				// タイプが変更された
				if (type != nextType) {
					// A tab switch rebuilds the list: the scroll is reset, the old buttons are
					// destroyed, buttons for the new type are made, and a scroll bar is recreated
					// only if the new list overflows.
					type = nextType;
					scroller.Reset();

					foreach (Transform child in scroller.target) {
						Utils.Destroy(child);
					}
					SetScrollContents(scroller, type);

					Utils.Destroy(scrollBar);
					scrollBar = null;
					if (scroller.maxLimitY > 0.0f) {
						scrollBar = CreateScrollBar(scroller);
					}
				}

				switch (touched) {
				case Button.ITEM:
					soundManager.PlaySeVo(SeVoId.SE_OPEN);
					SetNextState(State.SHOW_DIALOG_INIT);
					break;
				}
			}
			break;
	
		case State.SHOW_DIALOG_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			scissorDialogFade.Close();
			EnqueueWait(scissorDialogFade);
			questDialog = Utils.InstantiatePrefabComponent<QuestDialog>("Commons/QuestDialog", "Layers/Layer4");
			// The 2 given with the close button equals Button.CLOSE, the only value SHOW_DIALOG
			// leaves on.
			questDialog.SetInfo(
				dataManager,
				selectedQuestId,
				"SystemButtons/CloseButton",
				2,
				ButtonEventHandler,
				(type == TYPE_CLEARED),
				true
			);
			// For cleared quests the stamp starts already closed.
			if (type == TYPE_CLEARED) {
				questDialog.stamp.CloseImmediately();
			}
			Utils.SetRenderersLayer(questDialog.transform, 15);
			questDialog.Open();
			EnqueueWait(questDialog);
			SetNextState(State.SHOW_DIALOG);
			break;

		case State.SHOW_DIALOG:
			switch (touched) {
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				scissorDialogFade.Open(true);
				EnqueueWait(scissorDialogFade);
				questDialog.Close();
				EnqueueWait(questDialog);
				SetNextState(State.SHOW_DIALOG_FINAL);
				break;
			}
			break;

		case State.SHOW_DIALOG_FINAL:
			// Destroyed one state after Close was called on it and waited on.
			Utils.Destroy(questDialog);
			SetNextState(State.MAIN_INIT);
			break;

		case State.CHANGE_SCENE_INIT:
			sceneFade.Close();
			EnqueueWait(sceneFade);
			scissorSceneFade.Close();
			EnqueueWait(scissorSceneFade);
			SetNextState(State.CHANGE_SCENE);
			break;

		case State.CHANGE_SCENE:
			sceneManager.ChangeScene(nextScene);
			break;
		}
	}

	// 終了のあと処理
	protected override void PostProc() {
		base.PostProc();

		if (scrollBar != null) {
			UpdateScrollBar();
		}

		// Cleared after every pass, so a tap counts only in the Proc pass before the next
		// PostProc, and is lost if the current state does not look at it.
		touched = Button.NONE;
	}
		
	// スクロールバーを更新する
	private void UpdateScrollBar() {
		// Maps a scroll offset of 0 to maxLimitY onto a track that runs down from SCROLL_BAR_Y for
		// its length minus the bar height. At offset 0 the bar sits at -180; at the limit, a
		// 100-unit bar sits at -180 - 354 = -534. maxLimitY is above zero here, because a bar is
		// only made when it is.
		float y = SCROLL_BAR_Y - (SCROLL_BAR_MOBABLE_HEIGHT - scrollBar.height) * scroller.target.localPosition.y / scroller.maxLimitY;
		scrollBar.transform.position = new Vector3(
			scrollBar.transform.position.x,
			y,
			scrollBar.transform.position.z
		);
	}

	// スクロールコンテンツのコライダー調整
	private void SetContentsCollidersEnabled(bool enabled) {
		foreach (Transform child in scroller.target) {
			Utils.SetCollidersEnabled(child, enabled);
		}
	}
}
