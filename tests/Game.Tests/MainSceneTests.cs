/*
 * Plays the cage scene through taps and frame steps, checking the screens it reaches and what it
 * saves. It also calls the scene's private rule methods by reflection to test the quest,
 * diary-event, level and lottery rules on their own. Most tests edit the live GameData, tap by
 * path with a frame between taps, and confirm persistence with Saved. OpenCage stops at the first
 * intro message so the rule tests run against a live MainScene. The lottery tests replace
 * Utils.random with FixedDraw and restore it in a finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/**
 * MainScene, the cage: the intro tutorial, drinks and births, collecting, level ups, the item box, quests,
 * diary events, the hint banner, the clock-rollback message and the pinch zoom; and the rules they rest on.
 */
public class MainSceneTests : IDisposable
{
	private const string TITLE_BUTTON = "Layers/Layer9/TitleButton(Clone)";
	private const string TUTORIAL_NEXT = "Layers/Layer9/TutorialDialog(Clone)/nextButtonParent/nextButtonPrefab(Clone)";
	private const string DIARY_PAGE = "Layers/Layer9/DiaryDialog(Clone)/pageButton";
	private const string DIARY_CLOSE = "Layers/Layer9/DiaryDialog(Clone)/closeButton";
	private const string DRINK_1 = "Layers/Layer15/DrinkButton1(Clone)";
	private const string COLLECT = "Layers/Layer15/CollectButton(Clone)";
	private const string ITEM_BOX = "Layers/Layer15/ItemBoxButton(Clone)";
	/// <summary>
	/// The cursor that picks a grown oyaji lives on layer 16. The one that places a bought oyaji
	/// lives on layer 12.
	/// </summary>
	private const string CURSOR = "Layers/Layer16/OyajiCursorManager(Clone)/buttonPrefab(Clone)";
	private const string PUT_CURSOR = "Layers/Layer12/OyajiCursorManager(Clone)/buttonPrefab(Clone)";
	private const string DROP_BONUS = "Layers/Layer17/DropBonusManager(Clone)/buttonPrefab(Clone)";
	private const string GUIDE_BOOK = "Layers/Layer9/GuideBookDialog(Clone)";
	private const string GUIDE_BOOK_CLOSE = GUIDE_BOOK + "/closeButton";
	private const string QUEST_CLOSE = "Layers/Layer9/QuestDialog(Clone)/buttonParent/CloseButton(Clone)";
	private const string DIALOG_USE = "Layers/Layer9/SystemDialog(Clone)/button2Parent/UseButton(Clone)";
	private const string DIALOG_YES = "Layers/Layer9/SystemDialog(Clone)/button2Parent/YesButton(Clone)";
	private const string DIALOG_CLOSE = "Layers/Layer9/SystemDialog(Clone)/button2Parent/CloseButton(Clone)";
	private const string EVENT_SCREEN = "Layers/Layer13/ScreenButton(Clone)";
	private const string ITEM_BOX_PAGE = "Layers/Layer13/ItemBox(Clone)/scroller/target/ItemBoxPage(Clone)";
	/// <summary>
	/// A format string whose tab index is an ItemShopScene kind constant.
	/// </summary>
	private const string ITEM_BOX_TAB = "Layers/Layer13/ItemBox(Clone)/tabMenu/buttons[{0}]";
	private const string ITEM_SLOT_WINDOW = "Layers/Layer9/ItemSlotWindow(Clone)/buttonObject";
	private const string HINT_BANNER = "HintBannerManager/buttonObject";
	private const string HINT_CLOSE = "HintBannerManager/dialogParent/dialogPrefab(Clone)/button2Parent/CloseButton(Clone)";
	private const string CAGE = "Layers/Layer17/CageGesture(Clone)";
	/// <summary>
	/// A top-level object, because the pinch mode's back button is not under Layers.
	/// </summary>
	private const string PINCH_BACK = "BackButton(Clone)";
	private const string LAYERS = "Layers";
	/// <summary>
	/// The name of the save file in the data folder. The clock test overwrites bytes in it.
	/// </summary>
	private const string SAVE_FILE = "savedata";

	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
	}

	private GameData gameData {
		get { return game.dataManager.gameData; }
	}

	/// <summary>
	/// The cast holds only while MainScene is the current scene, which is why the rule tests call
	/// OpenCage first.
	/// </summary>
	private MainScene scene {
		get { return (MainScene)game.player.currentScene; }
	}

	/**
	 * Taps the button once it can be tapped and the scene reads taps, a frame after the previous tap at the
	 * earliest (the frame after a tap, input skips the touch); fails with what could be tapped.
	 */
	private void Tap(string path)
	{
		Assert.True(TryTap(path), "cannot tap " + path + " in " + game.player.currentState + "; buttons: "
			+ string.Join(", ", game.player.ButtonPaths()));
	}

	/** Taps the button as Tap does; false when it cannot be tapped within the frames. */
	private bool TryTap(string path, int maxFrames = 600)
	{
		// Stepping before the tap is what gives back-to-back taps the one-frame gap.
		game.player.Step();
		return game.TapWhenReady(path, maxFrames);
	}

	private void WaitForState(string state, int maxFrames = 600)
	{
		Assert.True(game.WaitForState(state, maxFrames), "waiting for " + state + ", still in " + game.player.currentState);
	}

	/** Taps the button in the state until the scene leaves it (the pages of a tutorial or diary dialog). */
	private void TapThrough(string path, string state)
	{
		WaitForState(state);
		// Each pass taps, waits until the player stops waiting and steps once more before reading
		// the state again. A dialog with several pages is therefore tapped once per page.
		while (game.player.currentState == state) {
			Tap(path);
			game.WaitFor(() => !game.player.isWaiting);
			game.player.Step();
		}
	}

	/** The save as the next start of the app reads it (the app waits at the title). */
	private GameData Saved()
	{
		// BootToTitle on the same folder reloads GameData. The object returned holds what was
		// saved, not what was in memory before.
		game.BootToTitle(fresh: false);
		return gameData;
	}

	/** Enters the cage on a save that the setup changes (the test's own calls on the game's data). */
	private void EnterCage(Action setUp)
	{
		// The first boot creates the save, setUp edits it and Save writes it. The second boot then
		// enters the cage from that save, marking every tutorial finished again.
		game.BootToMain();
		setUp();
		gameData.Save();
		game.BootToMain(fresh: false);
	}

	/** Puts an oyaji on the floor as a baby whose time to grow up has come: the cage grows it into an adult. */
	private void GrowOnFloor(int position, int oyajiId)
	{
		long now = Utils.GetCurrentTimeMilliseconds();
		// Both times are taken from the clock now: one millisecond in the past, and one hour
		// (3,600,000 ms) ahead.
		gameData.SetFloorStateReserveBaby(position, oyajiId, 0, now - 1, now + 3600000L);
	}

	/** Puts an oyaji on the tree as GrowOnFloor does on the floor. */
	private void GrowOnTree(int position, int oyajiId)
	{
		long now = Utils.GetCurrentTimeMilliseconds();
		gameData.SetTreeStateReserveBaby(position, oyajiId, 0, now - 1, now + 3600000L);
	}

	/** The oyaji of the adults on the floor, by position. */
	private static List<int> AdultsOnTheFloor(GameData data)
	{
		// The val of a floor state is an oyaji id. The order follows GetAdultFloorPositionList.
		return data.GetAdultFloorPositionList().ConvertAll(position => data.GetFloorState(position).val);
	}

	/** The first floor position with an oyaji of any age; -1 when the floor is empty. */
	private int FirstOyajiPosition()
	{
		// Only the first ten floor positions are checked.
		for (int i = 0; i < 10; i++) {
			if (gameData.GetFloorState(i).type != GameData.PositionState.TYPE_NONE) {
				return i;
			}
		}
		return -1;
	}

	/** A cage on a new save, its intro tutorial waiting for the player: the test calls the rules it applies. */
	private void OpenCage()
	{
		game.BootToTitle();
		Tap(TITLE_BUTTON);
		WaitForState("INTRO_TUTORIAL_MESSAGE_1");
	}

	/** A private method of the running scene: the rules that the cage applies. */
	private object Call(string method, params object[] args)
	{
		// Invokes a non-public instance method on the current MainScene. The arguments must fit
		// its parameters, or Invoke throws.
		return typeof(MainScene).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(scene, args);
	}

	[Fact]
	public void TheIntroTutorialRunsOnANewSaveAndIsSavedFinished()
	{
		game.BootToTitle();
		Tap(TITLE_BUTTON);
		Assert.True(game.WaitForScene<MainScene>());

		// The intro alternates message pages and diary pages. Each is a scene state passed with
		// its own button.
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_1");
		TapThrough(DIARY_PAGE, "INTRO_TUTORIAL_DIARY_1");
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_2");
		Tap(DRINK_1);
		Tap(DIALOG_USE);
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_3");
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_4");
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_5");
		TapThrough(DIARY_PAGE, "INTRO_TUTORIAL_DIARY_2");
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_6");
		// The intro gives one collectable oyaji for each entry of its position table.
		Assert.Equal(TutorialConst.TUTORIAL_INTRO_BABY_POSITION_TABLE.Length, gameData.GetCollectablePositionNum());
		Tap(COLLECT);
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_7");
		// The first oyaji collected is new to the player, so its guide-book page opens and must be
		// closed.
		Tap(CURSOR);
		Tap(GUIDE_BOOK_CLOSE);
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_8");
		// The remaining oyaji are collected one cursor tap at a time until none are left.
		while (gameData.GetCollectablePositionNum() > 0) {
			Tap(CURSOR);
		}
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_9");
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_10");
		TapThrough(TUTORIAL_NEXT, "INTRO_TUTORIAL_MESSAGE_FINAL");

		GameData saved = Saved();
		OyajiInfo oyaji = game.dataManager.GetOyajiInfo(TutorialConst.TUTORIAL_OYAJI_ID);
		int collected = TutorialConst.TUTORIAL_INTRO_BABY_POSITION_TABLE.Length;
		Assert.True(saved.IsFinishedTutorial(TutorialConst.TUTORIAL_INTRO));
		Assert.Equal(GameData.DIARY_STATE_UNLOCKED, saved.GetDiaryState(TutorialConst.INTRO_TUTORIAL_DIARY_ID));
		Assert.Equal(collected, saved.GetCollectOyajiCount(TutorialConst.TUTORIAL_OYAJI_ID));
		// Each collected oyaji adds its point and exp. For example, with collected = 3 the saved
		// points are 3 × oyaji.point.
		Assert.Equal(collected * oyaji.point, saved.point);
		Assert.Equal(collected * oyaji.exp, saved.exp);
		Assert.Equal(0, saved.GetOyajiNum());
		Assert.Equal(GameData.DRINK_ID_NONE, saved.drinkId);

		// A second entry opens on a new quest instead of the intro: the intro's first state never
		// appears in the log.
		game.log.Clear();
		Tap(TITLE_BUTTON);
		Assert.True(game.WaitForScene<MainScene>());
		WaitForState("GET_NEW_QUEST");
		Assert.DoesNotContain("[state] MainScene INTRO_TUTORIAL_MESSAGE_1", game.log);
	}

	[Fact]
	public void TheSecondDiaryTutorialAfterTheTreeQuestShowsTheOyajiItsDiaryGivesAndIsSavedFinished()
	{
		game.BootToTitle();
		DiaryInfo diary = game.dataManager.GetDiaryInfo(TutorialConst.DIARY_TUTORIAL_DIARY_ID);
		// The oyaji that the tutorial diary changes into is the first of its change results. The
		// guide book must show it.
		OyajiInfo changed = game.dataManager.GetOyajiInfo(diary.GetChangeResults()[0]);
		// a player at level 1 who has met the oyaji of floor 0 and of the tree and has just cleared the tree quest,
		// with what came with it before this start (the next quest, the floor of the first package)
		for (int i = 0; i < TutorialConst.TUTORIAL_NUM; i++) {
			// Every tutorial is finished except the second diary tutorial, which this start must
			// run.
			if (i != TutorialConst.TUTORIAL_DIARY_2) {
				gameData.SetFinishedTutorial(i);
			}
		}
		gameData.level = 1;
		gameData.SetCollectOyajiCount(0, 1);
		gameData.SetCollectOyajiCount(1, 1);
		gameData.SetCollectOyajiCount(2, 1);
		gameData.SetQuestState(0, GameData.QUEST_STATE_CLEARED);
		gameData.SetQuestState(TutorialConst.TREE_TUTORIAL_TRIGGER_QUEST_ID, GameData.QUEST_STATE_CLEARED);
		gameData.SetQuestState(GameData.TUTORIAL_DIARY_2_QUEST_ID, GameData.QUEST_STATE_CLEARED);
		gameData.SetQuestState(22, GameData.QUEST_STATE_UNLOCKED);
		gameData.SetFloorKitState(1, GameData.KIT_STATE_NEW);

		Tap(TITLE_BUTTON);
		TapThrough(TUTORIAL_NEXT, "DIARY_TUTORIAL_2_MESSAGE_1");
		TapThrough(TUTORIAL_NEXT, "DIARY_TUTORIAL_2_MESSAGE_2");
		WaitForState("DIARY_TUTORIAL_2_DIARY_DIALOG");
		// Each try allows the close button only 5 frames. While it cannot be tapped, the page
		// button is tapped again.
		while (!TryTap(DIARY_CLOSE, 5)) {
			Tap(DIARY_PAGE);
		}
		TapThrough(TUTORIAL_NEXT, "DIARY_TUTORIAL_2_MESSAGE_3");
		Tap(CURSOR);
		WaitForState("DIARY_TUTORIAL_2_GUIDE_BOOK");
		Assert.Contains(changed.name, game.Texts(GUIDE_BOOK));
		Tap(GUIDE_BOOK_CLOSE);
		// MAIN_INIT means the tutorial has handed the scene back to the cage.
		WaitForState("MAIN_INIT");

		GameData saved = Saved();
		Assert.True(saved.IsFinishedTutorial(TutorialConst.TUTORIAL_DIARY_2));
		Assert.Equal(1, saved.GetCollectOyajiCount(changed.id));
	}

	[Fact]
	public void ADrinkMakesBabiesBeBornThatGrowUpOverTime()
	{
		game.BootToMain();
		DrinkInfo drink = game.dataManager.GetDrinkInfo(0);

		Tap(DRINK_1);
		Tap(DIALOG_USE);
		WaitForState("MAIN");
		Assert.Equal(0, gameData.drinkId);
		// The effect length is stored as the end time minus the start time.
		Assert.Equal(drink.effectTime, gameData.drinkEndTime - gameData.drinkStartTime);
		// realTime is on only while waiting for the birth (30 frames) and the growth (150 frames).
		// It is switched off before the save is read, and Game.Dispose switches it off as well if
		// an assert fails first.
		game.player.realTime = true;
		Assert.True(game.WaitFor(() => FirstOyajiPosition() >= 0
			&& gameData.GetFloorState(FirstOyajiPosition()).type == GameData.PositionState.TYPE_BABY, 30));
		int position = FirstOyajiPosition();
		Assert.True(game.WaitFor(() => gameData.GetFloorState(position).type == GameData.PositionState.TYPE_ADULT, 150));
		game.player.realTime = false;
		// The next birth time lies after the start of the drink.
		Assert.True(gameData.nextBirthBabyTime > gameData.drinkStartTime);

		GameData saved = Saved();
		Assert.Equal(0, saved.drinkId);
		Assert.Equal(GameData.PositionState.TYPE_ADULT, saved.GetFloorState(position).type);
		Assert.Equal(TutorialConst.TUTORIAL_OYAJI_ID, saved.GetFloorState(position).val);
	}

	[Fact]
	public void CollectingGrownOyajiGivesPointsAndExpAndAGuideBookPageForANewOne()
	{
		game.BootToMain();
		OyajiInfo known = game.dataManager.GetOyajiInfo(0);
		OyajiInfo unknown = game.dataManager.GetOyajiInfo(1);
		// Oyaji 0 has been collected once already and oyaji 1 never has. Only the new one opens a
		// guide-book page.
		gameData.SetCollectOyajiCount(known.id, 1);
		GrowOnFloor(0, known.id);
		GrowOnFloor(1, unknown.id);
		Assert.True(game.WaitFor(() => gameData.GetCollectablePositionNum() == 2));
		int point = gameData.point;

		Tap(COLLECT);
		Tap(CURSOR);
		Tap(CURSOR);
		WaitForState("GET_NEW_OYAJI");
		Assert.Contains(unknown.name, game.Texts(GUIDE_BOOK));
		Tap(GUIDE_BOOK_CLOSE);
		WaitForState("MAIN");

		// Points rise by both oyaji's point. Exp, which starts at 0 on the fresh save, becomes the
		// sum of their exp.
		Assert.Equal(point + known.point + unknown.point, gameData.point);
		Assert.Equal(known.exp + unknown.exp, gameData.exp);
		// Collecting logs an Android call that shows an ad.
		Assert.Contains("[android] currentActivity._showAidAd()", game.log);
		GameData saved = Saved();
		Assert.Equal(point + known.point + unknown.point, saved.point);
		Assert.Equal(known.exp + unknown.exp, saved.exp);
		// Counts go from 1 to 2 for the known oyaji and from 0 to 1 for the new one, and the floor
		// is empty afterwards.
		Assert.Equal(2, saved.GetCollectOyajiCount(known.id));
		Assert.Equal(1, saved.GetCollectOyajiCount(unknown.id));
		Assert.Equal(0, saved.GetOyajiNum());
	}

	[Fact]
	public void CollectingACageOfSickOyajiLeavesADropBonus()
	{
		// Quest 0 is cleared and tree 0 is set before the reboot, so the cage enters with tree
		// positions to fill.
		EnterCage(() => {
			gameData.SetQuestState(0, GameData.QUEST_STATE_CLEARED);
			gameData.treeId = 0;
		});
		CageInfo cage = game.dataManager.GetCageInfo(gameData.cageId);
		int positions = cage.floorSize + cage.treeSize;
		gameData.SetCollectOyajiCount(0, 1);
		gameData.SetCollectOyajiCount(2, 1);
		// Every floor and tree position gets a grown oyaji, which the loops below then make sick.
		for (int i = 0; i < cage.floorSize; i++) {
			GrowOnFloor(i, 0);
		}
		for (int i = 0; i < cage.treeSize; i++) {
			GrowOnTree(i, 2);
		}
		Assert.True(game.WaitFor(() => gameData.GetCollectablePositionNum() == positions));
		for (int i = 0; i < cage.floorSize; i++) {
			gameData.UpdateFloorState(i, GameData.PositionState.TYPE_SICK);
		}
		for (int i = 0; i < cage.treeSize; i++) {
			gameData.UpdateTreeState(i, GameData.PositionState.TYPE_SICK);
		}
		int point = gameData.point;
		DropBonusInfo dropBonus = game.dataManager.GetDropBonusInfo(0);

		Tap(COLLECT);
		// Drop bonus 0 is set on the save as soon as collecting starts on this all-sick cage.
		Assert.Equal(dropBonus.id, gameData.dropBonusId);
		for (int i = 0; i < positions; i++) {
			Tap(CURSOR);
		}
		Assert.Equal(1, gameData.GetDropBonusNum());
		Tap(DROP_BONUS);
		Tap(DIALOG_CLOSE);
		WaitForState("MAIN");

		GameData saved = Saved();
		// The sick oyaji give no exp and no points: the only gain is the drop bonus value. Each
		// sick oyaji adds 1 to collectSickCount.
		Assert.Equal(point + dropBonus.val, saved.point);
		Assert.Equal(GameData.DROP_BONUS_ID_NONE, saved.dropBonusId);
		Assert.Equal(positions, saved.collectSickCount);
		Assert.Equal(0, saved.exp);
		Assert.Equal(0, saved.GetDropBonusNum());
	}

	[Fact]
	public void ALevelUpGivesTheBonusesOfTheNewLevel()
	{
		OyajiInfo oyaji = null;
		EnterCage(() => {
			oyaji = game.dataManager.GetOyajiInfo(0);
			gameData.SetCollectOyajiCount(oyaji.id, 1);
			// Exp is one short of level 0's threshold, so one collect levels up. Exp then ends at
			// (exp2Next - 1 + oyaji.exp) - exp2Next = oyaji.exp - 1.
			gameData.exp = game.dataManager.GetLevelInfo(0).exp2Next - 1;
			GrowOnFloor(0, oyaji.id);
		});
		Assert.True(game.WaitFor(() => gameData.GetCollectablePositionNum() == 1));

		Tap(COLLECT);
		Tap(CURSOR);
		WaitForState("LEVEL_UP");
		Assert.Equal(1, gameData.level);
		WaitForState("LEVEL_UP_BONUS");
		// The level-1 bonus unlocks cage kit 1 and, as the save shows, gives one of supplement 0.
		Assert.Equal(GameData.KIT_STATE_NEW, gameData.GetCageKitState(1));
		// Two dialogs must be closed: the level up, then its bonus.
		Tap(DIALOG_CLOSE);
		Tap(DIALOG_CLOSE);
		WaitForState("MAIN");

		GameData saved = Saved();
		Assert.Equal(1, saved.level);
		Assert.Equal(oyaji.exp - 1, saved.exp);
		Assert.Equal(GameData.KIT_STATE_NEW, saved.GetCageKitState(1));
		Assert.Equal(1, saved.GetSupplementStockNum(0));
	}

	[Fact]
	public void UsingItemsFromTheItemBoxFillsItemSlotsAndRemovingOneFreesIt()
	{
		game.BootToMain();
		gameData.SetSupplementStockNum(0, 1);
		gameData.SetStoneStockNum(0, 1);

		Tap(ITEM_BOX);
		// The first item on the default tab is supplement 0, and using it fills slot 0.
		Tap(ITEM_BOX_PAGE + "/itemParents[0]/itemButtonPrefab(Clone)/buttonObject");
		Tap(DIALOG_USE);
		WaitForState("MAIN");
		Tap(ITEM_SLOT_WINDOW);
		Tap(ITEM_BOX);
		// On the stone tab, stone 0 fills slot 1.
		Tap(string.Format(ITEM_BOX_TAB, ItemShopScene.KIND_STONE));
		Tap(ITEM_BOX_PAGE + "/itemParents[0]/itemButtonPrefab(Clone)/buttonObject");
		Tap(DIALOG_USE);
		WaitForState("MAIN");
		Assert.Equal(GameData.ItemSlotState.TYPE_SUPPLEMENT, gameData.GetItemSlotState(0).type);
		Assert.Equal(GameData.ItemSlotState.TYPE_STONE, gameData.GetItemSlotState(1).type);
		Tap(ITEM_SLOT_WINDOW);
		Tap(ITEM_BOX);
		// Choosing the supplement again asks Yes to remove it. Its slot is freed, and the stone is
		// found in slot 0 after the reboot.
		Tap(ITEM_BOX_PAGE + "/itemParents[0]/itemButtonPrefab(Clone)/buttonObject");
		Tap(DIALOG_YES);
		WaitForState("MAIN");

		GameData saved = Saved();
		Assert.Equal(1, saved.GetBusyItemSlotNum());
		Assert.Equal(GameData.ItemSlotState.TYPE_STONE, saved.GetItemSlotState(0).type);
		Assert.Equal(0, saved.GetItemSlotState(0).id);
		// Stock falls to 0 and the use count rises to 1 for both items. Removing the supplement
		// does not return it to stock.
		Assert.Equal(0, saved.GetSupplementStockNum(0));
		Assert.Equal(0, saved.GetStoneStockNum(0));
		Assert.Equal(1, saved.GetSupplementUseNum(0));
		Assert.Equal(1, saved.GetStoneUseNum(0));
	}

	[Fact]
	public void ABoughtOyajiIsPlacedFromTheItemBox()
	{
		game.BootToMain();
		gameData.SetOyajiStockNum(0, 1);

		Tap(ITEM_BOX);
		Tap(string.Format(ITEM_BOX_TAB, ItemShopScene.KIND_OYAJI));
		Tap(ITEM_BOX_PAGE + "/itemParents[0]/oyajiButtonPrefab(Clone)/buttonObject");
		Tap(DIALOG_USE);
		// After Use, the put cursor places the oyaji, and it appears as the only adult on the
		// floor.
		Tap(PUT_CURSOR);
		WaitForState("MAIN");

		GameData saved = Saved();
		Assert.Equal(new List<int> { 0 }, AdultsOnTheFloor(saved));
		Assert.Equal(0, saved.GetOyajiStockNum(0));
		Assert.Equal(1, saved.GetOyajiUseNum(0));
	}

	[Fact]
	public void AnItemOutOfStockLeadsToTheItemShop()
	{
		game.BootToMain();
		// Stock is set to 1 and then to 0. The box still lists supplement 1 first, and using it
		// asks Yes to go to the shop.
		gameData.SetSupplementStockNum(1, 1);
		gameData.SetSupplementStockNum(1, 0);

		Tap(ITEM_BOX);
		Tap(ITEM_BOX_PAGE + "/itemParents[0]/itemButtonPrefab(Clone)/buttonObject");
		Tap(DIALOG_YES);

		Assert.True(game.WaitForScene<ItemShopScene>());
	}

	[Fact]
	public void ANewQuestIsGrantedAndAReachedOneIsClearedWithItsReward()
	{
		game.BootToTitle();
		QuestInfo quest = game.dataManager.GetQuestInfo(0);
		// The finished intro triggers quest 0. Its goal is met in advance: GetVal(0) is the oyaji
		// and GetVal(1) the count.
		gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_INTRO);
		gameData.SetCollectOyajiCount(quest.GetVal(0), quest.GetVal(1));
		int point = gameData.point;

		Tap(TITLE_BUTTON);
		WaitForState("GET_NEW_QUEST");
		Assert.Equal(GameData.QUEST_STATE_UNLOCKED, gameData.GetQuestState(quest.id));
		Tap(QUEST_CLOSE);
		// The same start then clears the quest and gives its reward, raising the points by the
		// first reward's val.
		WaitForState("CLEAR_QUEST");
		Tap(QUEST_CLOSE);
		WaitForState("CLEAR_QUEST_REWARD");
		Tap(DIALOG_CLOSE);
		WaitForState("GET_NEW_QUEST");

		GameData saved = Saved();
		Assert.Equal(GameData.QUEST_STATE_CLEARED, saved.GetQuestState(quest.id));
		Assert.Equal(point + quest.GetRewards()[0].val, saved.point);
	}

	[Fact]
	public void ADiaryEventHappensWhenItsOyajiMeetAndIsWrittenInTheDiary()
	{
		game.BootToMain();
		DiaryInfo diary = game.dataManager.GetDiaryInfo(TutorialConst.DIARY_TUTORIAL_1_TRIGGER_DIARY_ID);
		gameData.level = 1;
		// Oyaji 0 and 1 grown on the floor at level 1 meet the trigger diary's conditions. The
		// event runs on its own up to DIARY_EVENT_MODE_STEP_3, then waits for a tap on the screen.
		GrowOnFloor(0, 0);
		GrowOnFloor(1, 1);

		WaitForState("DIARY_EVENT_MODE_STEP_3");
		Tap(EVENT_SCREEN);
		WaitForState("SHOW_DIARY_DIALOG");
		while (!TryTap(DIARY_CLOSE, 5)) {
			Tap(DIARY_PAGE);
		}
		WaitForState("MAIN");

		GameData saved = Saved();
		Assert.Equal(GameData.DIARY_STATE_UNLOCKED, saved.GetDiaryState(diary.id));
		// The diary adds its creation result as a third adult after oyaji 0 and 1.
		Assert.Equal(new List<int> { 0, 1, diary.GetCreationResults()[0] }, AdultsOnTheFloor(saved));
	}

	[Fact]
	public void TheHintBannerGivesTheHintOfADiary()
	{
		game.BootToMain();
		DiaryInfo diary = game.dataManager.GetDiaryInfo(TutorialConst.DIARY_TUTORIAL_1_TRIGGER_DIARY_ID);
		// After BootToMain, the trigger diary stands by for a hint and the banner ad has been
		// hidden.
		Assert.Equal(GameData.DIARY_STATE_STAND_BY_HINT, gameData.GetDiaryState(diary.id));
		Assert.Contains("[android] currentActivity.setBannerAdVisivliry(False)", game.log);

		// Tapping the banner turns the diary to NEW_HINT, which the reboot shows was saved.
		Tap(HINT_BANNER);
		Assert.Equal(GameData.DIARY_STATE_NEW_HINT, gameData.GetDiaryState(diary.id));
		Tap(HINT_CLOSE);
		WaitForState("MAIN");

		GameData saved = Saved();
		Assert.Equal(GameData.DIARY_STATE_NEW_HINT, saved.GetDiaryState(diary.id));
	}

	[Fact]
	public void AClockSetBackBeforeTheLastSaveShowsTheTimeErrorAndBlocksDrinks()
	{
		game.BootToMain();
		// the save's last update time (after its data version) an hour ahead: the device clock has gone back
		using (BinaryWriter writer = new BinaryWriter(File.OpenWrite(Path.Combine(Game.dataPath, SAVE_FILE)))) {
			// File.OpenWrite keeps the rest of the file, so only the 8 bytes of the long at offset
			// 4 change.
			writer.Seek(sizeof(int), SeekOrigin.Begin);
			writer.Write(Utils.GetCurrentTimeMilliseconds() + 3600000L);
		}
		game.BootToTitle(fresh: false);

		Tap(TITLE_BUTTON);
		WaitForState("TIME_ERROR_MESSAGE");
		Tap(DIALOG_CLOSE);
		WaitForState("MAIN");
		// Drinks stay blocked: the drink button brings back the time error and no drink is set.
		Tap(DRINK_1);
		WaitForState("TIME_ERROR_MESSAGE");

		Assert.Equal(GameData.DRINK_ID_NONE, gameData.drinkId);
	}

	[Fact]
	public void PinchingTheCageZoomsItInUntilBack()
	{
		game.BootToMain();
		Transform layers = GameObject.Find(LAYERS).transform;

		// Pinching attaches Layers to a parent scaled above 1. Back removes that parent and puts
		// Layers at the origin.
		Assert.True(game.player.Pinch(CAGE));
		WaitForState("PINCH_MODE");
		Assert.NotNull(layers.parent);
		Assert.True(layers.parent.localScale.x > 1f);
		Tap(PINCH_BACK);
		WaitForState("MAIN");

		Assert.Null(layers.parent);
		Assert.Equal(Vector3.zero, layers.position);
		Assert.Null(GameObject.Find(PINCH_BACK));
	}

	private int[] NewQuests()
	{
		// Reads the queue of quest ids the scene would grant now, without granting them.
		// ClearedQuests does the same for quests that would be cleared.
		return ((Queue<int>)Call("CreateNewQuestIdQueue")).ToArray();
	}

	private int[] ClearedQuests()
	{
		return ((Queue<int>)Call("CreateClearQuestIdQueue")).ToArray();
	}

	[Fact]
	public void QuestsAreGrantedWhenTheirTriggersAreMetAndClearedWhenTheirGoalsAreReached()
	{
		OpenCage();
		Assert.Empty(NewQuests());

		gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_INTRO);
		// Quest 0 needs only the finished intro. Once it is unlocked it no longer counts as new.
		Assert.Equal(new[] { 0 }, NewQuests());
		gameData.SetQuestState(0, GameData.QUEST_STATE_UNLOCKED);
		Assert.Empty(NewQuests());
		// Quest 0's goal is three of oyaji 0: a count of 2 does not clear it, 3 does.
		gameData.SetCollectOyajiCount(0, 2);
		Assert.Empty(ClearedQuests());
		gameData.SetCollectOyajiCount(0, 3);
		Assert.Equal(new[] { 0 }, ClearedQuests());

		gameData.SetQuestState(0, GameData.QUEST_STATE_CLEARED);
		// Clearing quest 0 makes quest 20 new, and quest 20 clears at level 1.
		Assert.Equal(new[] { 20 }, NewQuests());
		gameData.SetQuestState(20, GameData.QUEST_STATE_UNLOCKED);
		Assert.Empty(ClearedQuests());
		gameData.level = 1;
		Assert.Equal(new[] { 20 }, ClearedQuests());

		gameData.SetQuestState(20, GameData.QUEST_STATE_CLEARED);
		// Quest 21 waits for the tree tutorial.
		Assert.Empty(NewQuests());
		gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_TREE);
		Assert.Equal(new[] { 21 }, NewQuests());

		gameData.SetQuestState(21, GameData.QUEST_STATE_CLEARED);
		gameData.SetQuestState(22, GameData.QUEST_STATE_UNLOCKED);
		Assert.Empty(ClearedQuests());
		// Quest 22 clears once stone 0 has been used one time.
		gameData.SetStoneUseNum(0, 1);
		Assert.Equal(new[] { 22 }, ClearedQuests());
	}

	private List<DiaryEventInfo> DiaryEvents(long currentTime)
	{
		Queue<DiaryEventInfo> events = new Queue<DiaryEventInfo>();
		// CheckDiaryEvent fills the queue that is passed in. The two empty lists and the null are
		// passed as its remaining arguments.
		Call("CheckDiaryEvent", events, new List<int>(), new List<int>(), currentTime, null);
		return new List<DiaryEventInfo>(events);
	}

	[Fact]
	public void ADiaryEventNeedsItsTriggersItsOyajiAndRoomForTheOyajiItCreates()
	{
		OpenCage();
		long now = Utils.GetCurrentTimeMilliseconds();
		DiaryInfo meeting = game.dataManager.GetDiaryInfo(TutorialConst.DIARY_TUTORIAL_1_TRIGGER_DIARY_ID);
		DiaryInfo sleepy = game.dataManager.GetDiaryInfo(TutorialConst.DIARY_TUTORIAL_DIARY_ID);
		gameData.SetFloorStateAdult(0, 0, now, now + 3600000L, now);
		gameData.SetFloorStateAdult(1, 1, now, now + 3600000L, now);
		// Adults 0 and 1 on floor 0 at level 0 give no event.
		Assert.Empty(DiaryEvents(now));

		// At level 1 the meeting diary appears as new. It changes positions 0 and 1 and creates
		// one oyaji at a free position from 2 to 5.
		gameData.level = 1;
		List<DiaryEventInfo> events = DiaryEvents(now);
		Assert.Single(events);
		Assert.Equal(meeting.id, events[0].id);
		Assert.True(events[0].isNew);
		Assert.Equal(new List<int> { 0, 1 }, new List<int> { events[0].GetChangePosition(0), events[0].GetChangePosition(1) });
		Assert.Equal(1, events[0].GetCreationPositionNum());
		Assert.InRange(events[0].GetCreationPosition(0), 2, 5);

		// On floor 1 the same pair gives no event.
		gameData.floorId = 1;
		Assert.Empty(DiaryEvents(now));
		gameData.floorId = 0;
		// Babies in positions 2 to 5 leave no room for the oyaji the event creates, so no event
		// occurs.
		for (int i = 2; i < 6; i++) {
			gameData.SetFloorStateReserveBaby(i, 0, 0, now + 3600000L, now + 7200000L);
			gameData.UpdateFloorState(i, GameData.PositionState.TYPE_BABY);
		}
		Assert.Empty(DiaryEvents(now));

		// With the meeting diary unlocked, the sleepy diary still needs skipStayTimeDiaryEventFlg
		// cleared and the second diary tutorial finished. Then it fires only once stayTime has
		// passed: now + stayTime - 1 is too early.
		gameData.SetDiaryState(meeting.id, GameData.DIARY_STATE_UNLOCKED);
		Assert.Empty(DiaryEvents(now + sleepy.stayTime));
		gameData.skipStayTimeDiaryEventFlg = false;
		Assert.Empty(DiaryEvents(now + sleepy.stayTime));
		gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_DIARY_2);
		Assert.Empty(DiaryEvents(now + sleepy.stayTime - 1));
		events = DiaryEvents(now + sleepy.stayTime);
		Assert.Single(events);
		Assert.Equal(sleepy.id, events[0].id);
		// The sleepy event changes the oyaji at position 0 and creates none.
		Assert.Equal(0, events[0].GetChangePosition(0));
		Assert.Equal(0, events[0].GetCreationPositionNum());
	}

	/// <summary>
	/// Rows give the level, exp, exp added, new level, new exp and whether a level up happened.
	/// Level 0 needs 60: 50 + 10 reaches level 1 with 0 left, and 50 + 200 = 250 reaches only level
	/// 1, with 190. At level 3, 290 + 20 stops at 299.
	/// </summary>
	[Theory]
	[InlineData(0, 50, 9, 0, 59, false)]
	[InlineData(0, 50, 10, 1, 0, true)]
	[InlineData(0, 50, 200, 1, 190, true)]
	[InlineData(3, 290, 20, 3, 299, false)]
	public void ExpLevelsUpOneLevelAtATimeAndStopsJustShortAtTheLastLevel(int level, int exp, int added, int newLevel, int newExp, bool levelUp)
	{
		OpenCage();
		gameData.level = level;
		gameData.exp = exp;

		// AddExp takes the level before the addition and returns whether the level rose.
		Assert.Equal(levelUp, (bool)Call("AddExp", level, added));
		Assert.Equal(newLevel, gameData.level);
		Assert.Equal(newExp, gameData.exp);
	}

	/** A random source that answers one value and keeps the range it was asked for (the total weight). */
	private class FixedDraw : System.Random
	{
		public int draw;
		public int total;

		/// <summary>
		/// Records maxValue, which the lottery passes as its total weight, and returns the fixed
		/// draw. Only this overload is replaced.
		/// </summary>
		public override int Next(int maxValue)
		{
			total = maxValue;
			return draw;
		}
	}

	private int Lot(int drinkId, SupplementInfo rareSupplement)
	{
		FloorInfo floor = game.dataManager.GetFloorInfo(gameData.floorId);
		// LotOyaji gets the current floor's appearance ids and weights, and the clock now.
		return (int)Call("LotOyaji", drinkId, rareSupplement, floor.GetAppearanceIdTable(), floor.GetAppearanceWeightTable(),
			Utils.GetCurrentTimeMilliseconds());
	}

	[Fact]
	public void TheLotteryOfBirthsGivesFirstAnOyajiNotSeenYetWhoseTriggersAreMet()
	{
		OpenCage();

		// At level 0 only oyaji 0 can be drawn, and drawing it marks it known. At level 1, oyaji
		// 1, not yet known, comes first.
		Assert.Equal(0, Lot(0, null));
		Assert.True(gameData.IsKnownOyaji(0));
		Assert.Equal(0, Lot(0, null));
		gameData.level = 1;
		Assert.Equal(1, Lot(0, null));
		Assert.True(gameData.IsKnownOyaji(1));
	}

	/// <summary>
	/// Rows give the drink, the luck supplement, and the weights of oyaji 0 and 1. A draw of
	/// weight0 - 1 must still give oyaji 0 and a draw of weight0 must give oyaji 1, which fixes the
	/// split. For example, drink 1 gives 100 and 50, a total of 150, and the luck supplement raises
	/// oyaji 1 from 40 to 60.
	/// </summary>
	[Theory]
	[InlineData(0, false, 100, 40)]
	[InlineData(1, false, 100, 50)]
	[InlineData(2, false, 80, 40)]
	[InlineData(4, false, 110, 40)]
	[InlineData(0, true, 100, 60)]
	public void TheDrinkAndALuckSupplementShiftTheWeightsOfTheLotteryByRarity(int drinkId, bool luckSupplement, int weight0, int weight1)
	{
		OpenCage();
		gameData.level = 1;
		// Both oyaji are marked known, so the draw goes by weight instead of favouring one not
		// seen yet.
		gameData.SetKnownOyaji(0);
		gameData.SetKnownOyaji(1);
		SupplementInfo supplement = luckSupplement ? game.dataManager.GetSupplementInfo(1) : null;
		System.Random random = Utils.random;
		FixedDraw draw = new FixedDraw();
		// Utils.random is static, so the finally restores the original even when an assert fails.
		Utils.random = draw;
		try {
			draw.draw = weight0 - 1;
			Assert.Equal(0, Lot(drinkId, supplement));
			Assert.Equal(weight0 + weight1, draw.total);
			draw.draw = weight0;
			Assert.Equal(1, Lot(drinkId, supplement));
		} finally {
			Utils.random = random;
		}
	}
}
