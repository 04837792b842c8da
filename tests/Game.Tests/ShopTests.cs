/*
 * Drives the laboratory's kit, item and oyaji shops through the Game harness. Each test boots the
 * game and writes its starting conditions straight into gameData, such as kit states, points,
 * stock and slot contents. It then enters the laboratory and a shop, and taps item and dialog
 * buttons while waiting for named scene states. Asserts check points and stored states between
 * taps. Several tests end with game.Boot(fresh: false) and a wait for TitleScene, which shows that
 * a purchase survived the restart.
 */
using System;
using Xunit;

/** The laboratory and its kit, item and oyaji shops: buying with points, using kits, the tree tutorial. */
public class ShopTests : IDisposable
{
	/// <summary>
	/// Prefix of the two-button system dialog on Layer4, to which the Buy, Yes, Use and Close
	/// button names are appended.
	/// </summary>
	private const string DIALOG = "Layers/Layer4/SystemDialog(Clone)/button2Parent/";
	private const string KIT_BUTTON = "Layers/Layer6/KitButton(Clone)/buttonObject";
	private const string ITEM_BUTTON = "Layers/Layer6/ItemButton(Clone)/buttonObject";
	private const string OYAJI_BUTTON = "Layers/Layer6/OyajiButton(Clone)";
	private const string BACK_BUTTON = "Layers/Layer8/BackButton(Clone)";

	/// <summary>
	/// xUnit builds a new class instance for each test, so each test gets its own Game and Dispose
	/// ends it.
	/// </summary>
	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
	}

	/// <summary>
	/// Reads through game.dataManager on every access instead of caching the object, so asserts
	/// after a reboot see whatever the data manager then holds.
	/// </summary>
	private GameData gameData {
		get { return game.dataManager.gameData; }
	}

	/** The button of the item at the index of the shown page of a shop ("KitPage", "ItemPage", "OyajiPage"). */
	private static string Item(string page, int index, bool locked = false)
	{
		// For example, Item("KitPage", 2, true) yields
		// "Layers/Layer9/ItemScroller(Clone)/target/KitPage(Clone)/itemParents[2]/lockedButtonPrefab(Clone)/buttonObject".
		return "Layers/Layer9/ItemScroller(Clone)/target/" + page + "(Clone)/itemParents[" + index + "]/"
			+ (locked ? "lockedButtonPrefab" : "buttonPrefab") + "(Clone)/buttonObject";
	}

	/// <summary>
	/// Every shop's back button must return to the laboratory, which each
	/// Enter&lt;LaboratoryMenuScene&gt; after BACK_BUTTON asserts.
	/// </summary>
	[Fact]
	public void TheLaboratoryLeadsToEachShopAndBack()
	{
		game.BootToMain();
		game.Enter<LaboratoryMenuScene>(game.MenuButton("doctorMenu/laboratoryButton"));
		game.Enter<KitShopScene>(KIT_BUTTON);
		game.Enter<LaboratoryMenuScene>(BACK_BUTTON);
		game.Enter<ItemShopScene>(ITEM_BUTTON);
		game.Enter<LaboratoryMenuScene>(BACK_BUTTON);
		game.Enter<OyajiShopScene>(OYAJI_BUTTON);
		game.Enter<LaboratoryMenuScene>(BACK_BUTTON);
		game.Enter<MainScene>(game.MenuButton("topMenu/mainButton"));
	}

	[Fact]
	public void ABoughtCageCostsItsPriceAndUsingItEmptiesTheCageAfterTheWarning()
	{
		game.BootToMain();
		// The price comes from the data rather than a literal, and points start at price + 50, so
		// the expected remainder is 50 whatever the price.
		int price = game.dataManager.GetCageInfo(1).price;
		gameData.SetCageKitState(1, GameData.KIT_STATE_NEW);
		gameData.point = price + 50;
		game.Enter<LaboratoryMenuScene>(game.MenuButton("doctorMenu/laboratoryButton"));
		game.Enter<KitShopScene>(KIT_BUTTON);
		// The floor, drink and first item slot are filled so that the cage change can be seen
		// emptying them.
		gameData.SetFloorStateAdult(0, 0, 0, 0, 0);
		gameData.drinkId = 1;
		gameData.SetItemSlotState(0, 0, GameData.ItemSlotState.TYPE_SUPPLEMENT, 0);

		// Trace: the kit goes from NEW to UNLOCKED as soon as the buy confirm opens, then to BUY
		// after Buy, while points go from price + 50 to 50.
		game.TapAndWaitForState(Item("KitPage", 1), "BUY_KIT_CONFIRM");
		Assert.Equal(GameData.KIT_STATE_UNLOCKED, gameData.GetCageKitState(1));
		game.TapAndWaitForState(DIALOG + "BuyButton(Clone)", "USE_BOUGHT_KIT_CONFIRM");
		Assert.Equal(50, gameData.point);
		Assert.Equal(GameData.KIT_STATE_BUY, gameData.GetCageKitState(1));
		game.TapAndWaitForState(DIALOG + "YesButton(Clone)", "CHANGE_CAGE_CONFIRM");
		// Still cage 0 at the warning: buying alone does not switch the cage, only the second Yes
		// does.
		Assert.Equal(0, gameData.cageId);
		game.TapAndWaitForState(DIALOG + "YesButton(Clone)", "MAIN");

		Assert.Equal(1, gameData.cageId);
		Assert.Equal(GameData.PositionState.TYPE_NONE, gameData.GetFloorState(0).type);
		Assert.Equal(GameData.DRINK_ID_NONE, gameData.drinkId);
		Assert.Equal(GameData.ItemSlotState.TYPE_NONE, gameData.GetItemSlotState(0).type);
		// The reboot without a fresh start proves that cage, points and kit state were saved.
		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>());
		Assert.Equal(1, gameData.cageId);
		Assert.Equal(50, gameData.point);
		Assert.Equal(GameData.KIT_STATE_BUY, gameData.GetCageKitState(1));
	}

	[Fact]
	public void KitStatesDecideWhatATapOnAKitDoes()
	{
		game.BootToMain();
		gameData.SetCageKitState(1, GameData.KIT_STATE_UNLOCKED);
		// One point short of cage 1, for the no-points case below.
		gameData.point = game.dataManager.GetCageInfo(1).price - 1;
		game.Enter<LaboratoryMenuScene>(game.MenuButton("doctorMenu/laboratoryButton"));
		game.Enter<KitShopScene>(KIT_BUTTON);

		// a locked kit: no dialog
		game.log.Clear();
		// Index 2 is shown with the locked prefab, so its path uses locked: true.
		Assert.True(game.TapWhenReady(Item("KitPage", 2, true)));
		// Ten frames give any dialog time to open before the state is checked to be still MAIN.
		game.player.Step(10);
		Assert.Contains("[sound] play SE_NG", game.log);
		Assert.Equal("MAIN", game.player.currentState);

		// the kit in use: what it is
		game.TapAndWaitForState(Item("KitPage", 0), "CURRENT_KIT_MESSAGE");
		game.TapAndWaitForState(DIALOG + "CloseButton(Clone)", "MAIN");

		// an unlocked kit without enough points: stays unbought
		game.TapAndWaitForState(Item("KitPage", 1), "BUY_KIT_CONFIRM");
		// With price - 1 points, Buy leads to NO_POINT_MESSAGE, and the asserts below show the kit
		// stays UNLOCKED, points unchanged and cage 0.
		game.TapAndWaitForState(DIALOG + "BuyButton(Clone)", "NO_POINT_MESSAGE");
		game.TapAndWaitForState(DIALOG + "CloseButton(Clone)", "MAIN");
		Assert.Equal(GameData.KIT_STATE_UNLOCKED, gameData.GetCageKitState(1));
		Assert.Equal(game.dataManager.GetCageInfo(1).price - 1, gameData.point);
		Assert.Equal(0, gameData.cageId);
	}

	[Fact]
	public void UsingAFloorOrTreeKitUnlocksItsGuideBookOnce()
	{
		game.BootToMain();
		FloorInfo floor = game.dataManager.GetFloorInfo(1);
		gameData.SetFloorKitState(1, GameData.KIT_STATE_NEW);
		// Tree kit 0 starts as already bought, so later it offers a use confirm instead of a buy
		// confirm.
		gameData.SetTreeKitState(0, GameData.KIT_STATE_BUY);
		gameData.point = floor.price;
		// The floor kit and tree kit share one guide book, which is what makes the second message
		// avoidable.
		Assert.Equal(game.dataManager.GetTreeInfo(0).guideBookInfoId, floor.guideBookInfoId);
		Assert.Equal(GameData.GUIDE_BOOK_MENU_STATE_LOCKED, gameData.GetGuideBookMenuState(floor.guideBookInfoId));
		game.Enter<LaboratoryMenuScene>(game.MenuButton("doctorMenu/laboratoryButton"));
		game.Enter<KitShopScene>(KIT_BUTTON);

		// the shop opens on the floor tab, where the new kit is
		game.TapAndWaitForState(Item("KitPage", 1), "BUY_KIT_CONFIRM");
		game.TapAndWaitForState(DIALOG + "BuyButton(Clone)", "USE_BOUGHT_KIT_CONFIRM");
		// Using the floor kit moves its guide book from LOCKED to NEW and shows the unlock
		// message.
		game.TapAndWaitForState(DIALOG + "YesButton(Clone)", "UNLOCK_GUIDE_BOOK_MENU_MESSAGE");
		Assert.Equal(1, gameData.floorId);
		Assert.Equal(GameData.GUIDE_BOOK_MENU_STATE_NEW, gameData.GetGuideBookMenuState(floor.guideBookInfoId));
		game.TapAndWaitForState(DIALOG + "CloseButton(Clone)", "MAIN");

		// the tree kit of the same guide book: used without a second message
		Assert.True(game.TapWhenReady("Layers/Layer9/KitTabMenu(Clone)/buttons[2]"));
		game.player.Step(5); // the shop builds the tab's pages
		game.TapAndWaitForState(Item("KitPage", 0), "USE_KIT_CONFIRM");
		game.TapAndWaitForState(DIALOG + "UseButton(Clone)", "MAIN");
		Assert.Equal(0, gameData.treeId);
		// Exactly one init line of the unlock message means the tree kit, whose guide book was
		// already NEW, did not raise it again.
		Assert.Single(game.Lines("[state] KitShopScene UNLOCK_GUIDE_BOOK_MENU_MESSAGE_INIT"));

		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>());
		Assert.Equal(1, gameData.floorId);
		Assert.Equal(0, gameData.treeId);
		Assert.Equal(GameData.GUIDE_BOOK_MENU_STATE_NEW, gameData.GetGuideBookMenuState(floor.guideBookInfoId));
	}

	[Fact]
	public void TheTreeTutorialLeadsFromTheCageThroughTheLaboratoryToTheTreeKitAndBack()
	{
		// Relative path of the tutorial's next button; it is prefixed with Layer9 in the cage and
		// Layer4 in the laboratory and shop.
		const string NEXT = "TutorialDialog(Clone)/nextButtonParent/nextButtonPrefab(Clone)";
		game.BootToTitle();
		// Intro done, quest 0 cleared and the trigger quest unlocked set up the tree tutorial;
		// points equal the tree price so buying leaves 0.
		gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_INTRO);
		gameData.SetQuestState(0, GameData.QUEST_STATE_CLEARED);
		gameData.SetQuestState(TutorialConst.TREE_TUTORIAL_TRIGGER_QUEST_ID, GameData.QUEST_STATE_UNLOCKED);
		gameData.level = 1;
		gameData.point = game.dataManager.GetTreeInfo(0).price;
		Assert.True(game.TapWhenReady("Layers/Layer9/TitleButton(Clone)"));

		// the cage: the cleared quest gives the tree kit, the doctor sends the player to the laboratory
		Assert.True(game.WaitForScene<MainScene>());
		// Closing the quest dialog leads to the clear reward, whose dialog sits on Layer9, not on
		// the Layer4 DIALOG.
		game.TapAndWaitForState("Layers/Layer9/QuestDialog(Clone)/buttonParent/CloseButton(Clone)", "CLEAR_QUEST_REWARD");
		game.TapAndWaitForState("Layers/Layer9/SystemDialog(Clone)/button2Parent/CloseButton(Clone)", "TREE_TUTORIAL_MESSAGE_1");
		game.TapAndWaitForState("Layers/Layer9/" + NEXT, "TREE_TUTORIAL_DOCTOR");
		game.TapAndWaitForState(Game.MENU + "topMenu/doctorButton", "TREE_TUTORIAL_LABORATORY");
		Assert.True(game.TapWhenReady(Game.MENU + "doctorMenu/laboratoryButton"));

		// the laboratory: only the kit shop
		Assert.True(game.WaitForScene<LaboratoryMenuScene>());
		Assert.True(game.WaitForState("LABORATORY_TUTORIAL_MESSAGE_1"));
		game.TapAndWaitForState("Layers/Layer4/" + NEXT, "MAIN");
		// During the tutorial the item and oyaji shop buttons are not offered.
		Assert.DoesNotContain(ITEM_BUTTON, game.player.ButtonPaths());
		Assert.DoesNotContain(OYAJI_BUTTON, game.player.ButtonPaths());
		Assert.True(game.TapWhenReady(KIT_BUTTON));

		// the kit shop: only the first tree kit
		Assert.True(game.WaitForScene<KitShopScene>());
		Assert.True(game.WaitForState("TREE_TUTORIAL_MESSAGE_1"));
		game.TapAndWaitForState("Layers/Layer4/" + NEXT, "MAIN");
		// The shop has no back button during the tutorial, so the kit must be bought.
		Assert.DoesNotContain(BACK_BUTTON, game.player.ButtonPaths());
		game.TapAndWaitForState(Item("KitPage", 0), "BUY_KIT_CONFIRM");
		game.TapAndWaitForState(DIALOG + "BuyButton(Clone)", "USE_BOUGHT_KIT_CONFIRM");
		game.TapAndWaitForState(DIALOG + "YesButton(Clone)", "TREE_TUTORIAL_MESSAGE_2");
		Assert.True(game.TapWhenReady("Layers/Layer4/" + NEXT));

		Assert.True(game.WaitForScene<MainScene>());
		Assert.Equal(0, gameData.treeId);
		Assert.Equal(0, gameData.point);
		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>());
		// The reboot shows the tutorial flag, the bought tree kit and tree 0 were saved.
		Assert.True(gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_TREE));
		Assert.Equal(GameData.KIT_STATE_BUY, gameData.GetTreeKitState(0));
		Assert.Equal(0, gameData.treeId);
	}

	[Fact]
	public void TheItemShopSellsSupplementsAndStonesForPoints()
	{
		game.BootToMain();
		int supplementPrice = game.dataManager.GetSupplementInfo(0).price;
		int stonePrice = game.dataManager.GetStoneInfo(0).price;
		// Points cover both items exactly: after the supplement they equal stonePrice, after the
		// stone 0.
		gameData.point = supplementPrice + stonePrice;
		game.Enter<LaboratoryMenuScene>(game.MenuButton("doctorMenu/laboratoryButton"));
		game.Enter<ItemShopScene>(ITEM_BUTTON);

		game.TapAndWaitForState(Item("ItemPage", 0), "BUY_ITEM_CONFIRM");
		game.TapAndWaitForState(DIALOG + "BuyButton(Clone)", "MAIN");
		Assert.Equal(1, gameData.GetSupplementStockNum(0));
		Assert.Equal(stonePrice, gameData.point);

		// The second item tab, whose first entry is stone 0.
		Assert.True(game.TapWhenReady("Layers/Layer9/ItemTabMenu(Clone)/buttons[1]"));
		game.player.Step(5); // the shop builds the tab's pages
		game.TapAndWaitForState(Item("ItemPage", 0), "BUY_ITEM_CONFIRM");
		game.TapAndWaitForState(DIALOG + "BuyButton(Clone)", "MAIN");
		Assert.Equal(1, gameData.GetStoneStockNum(0));
		Assert.Equal(0, gameData.point);

		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>());
		Assert.Equal(1, gameData.GetSupplementStockNum(0));
		Assert.Equal(1, gameData.GetStoneStockNum(0));
		Assert.Equal(0, gameData.point);
	}

	[Fact]
	public void ItemStockStopsAt99AndThePointsMustCoverThePrice()
	{
		game.BootToMain();
		int price = game.dataManager.GetSupplementInfo(1).price;
		// Stock 98 means one buy reaches 99.
		gameData.SetSupplementStockNum(1, 98);
		// Points are price(1) + price(0) - 1, so after buying supplement 1, price(0) - 1 remain,
		// one short of supplement 0.
		gameData.point = price + game.dataManager.GetSupplementInfo(0).price - 1;
		game.Enter<LaboratoryMenuScene>(game.MenuButton("doctorMenu/laboratoryButton"));
		game.Enter<ItemShopScene>(ITEM_BUTTON);

		game.TapAndWaitForState(Item("ItemPage", 1), "BUY_ITEM_CONFIRM");
		game.TapAndWaitForState(DIALOG + "BuyButton(Clone)", "MAIN");
		Assert.Equal(99, gameData.GetSupplementStockNum(1));
		int point = gameData.point;

		// the 99th is the last, whatever the points
		game.TapAndWaitForState(Item("ItemPage", 1), "BUY_ITEM_CONFIRM");
		// At 99 in stock Buy shows MAX_ITEM_MESSAGE and neither stock nor points change.
		game.TapAndWaitForState(DIALOG + "BuyButton(Clone)", "MAX_ITEM_MESSAGE");
		game.TapAndWaitForState(DIALOG + "CloseButton(Clone)", "MAIN");
		Assert.Equal(99, gameData.GetSupplementStockNum(1));
		Assert.Equal(point, gameData.point);

		// one point short
		game.TapAndWaitForState(Item("ItemPage", 0), "BUY_ITEM_CONFIRM");
		game.TapAndWaitForState(DIALOG + "BuyButton(Clone)", "NO_POINT_MESSAGE");
		game.TapAndWaitForState(DIALOG + "CloseButton(Clone)", "MAIN");
		Assert.Equal(0, gameData.GetSupplementStockNum(0));
		Assert.Equal(point, gameData.point);
	}

	[Fact]
	public void TheOyajiShopSellsCopiesOfCollectedOyajiOnly()
	{
		game.BootToMain();
		int price = game.dataManager.GetOyajiInfo(1).price;
		// Only oyaji 1 counts as collected, and points equal its price exactly.
		gameData.SetCollectOyajiCount(1, 1);
		gameData.point = price;
		game.Enter<LaboratoryMenuScene>(game.MenuButton("doctorMenu/laboratoryButton"));
		game.Enter<OyajiShopScene>(OYAJI_BUTTON);

		// oyaji 0 of the same guide book has not been collected
		game.log.Clear();
		// Uncollected oyaji 0 is shown with the locked prefab and a tap only plays the NG sound.
		Assert.True(game.TapWhenReady(Item("OyajiPage", 0, true)));
		game.player.Step(10);
		Assert.Contains("[sound] play SE_NG", game.log);
		Assert.Equal("MAIN", game.player.currentState);

		game.TapAndWaitForState(Item("OyajiPage", 1), "BUY_OYAJI_CONFIRM");
		game.TapAndWaitForState(DIALOG + "BuyButton(Clone)", "MAIN");
		Assert.Equal(1, gameData.GetOyajiStockNum(1));
		Assert.Equal(0, gameData.point);

		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>());
		Assert.Equal(1, gameData.GetOyajiStockNum(1));
		Assert.Equal(0, gameData.point);
	}
}
