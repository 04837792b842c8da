using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/** The quests, the observation diary with the exit ad on leaving it, the help and the guide books. */
public class BookTests : IDisposable
{
	private const string DIALOG = "Layers/Layer4/SystemDialog(Clone)";
	/// <summary>
	/// The path of the exit ad that the ad server supplies. The test without that server looks for
	/// a dialog of the same name under AdManager instead.
	/// </summary>
	private const string EXIT_AD = "ExitAdAPIManager/exitAdDialogParent/eixtAdDialogPrefab(Clone)/";
	private const string DIARY_PAGE = "Layers/Layer9/DiaryScroller(Clone)/target/DiaryPage(Clone)/";
	private const string DIARY_DIALOG = "Layers/Layer4/DiaryDialog(Clone)";
	/// <summary>
	/// The parent of the guide-book dialogs, which the pager lays side by side.
	/// ShownBookDialogTexts picks the one in the centre.
	/// </summary>
	private const string BOOK_DIALOGS = "Layers/Layer7/GuideBookDialogScroller(Clone)/target";

	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own Game. Its Dispose
	/// detaches the log and resets the shared server.
	/// </summary>
	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
	}

	/// <summary>
	/// Looked up through Utils.GetDataManager on every access rather than held in a field, so after
	/// a reboot it reads whichever data manager is current.
	/// </summary>
	private GameData gameData {
		get { return game.dataManager.gameData; }
	}

	/** The texts of the guide-book dialog in the middle of the screen (the pager keeps the ones before and after beside it). */
	private List<string> ShownBookDialogTexts()
	{
		// A dialog counts as shown when its x lies within one world unit of the pager's parent,
		// which skips the neighbours placed beside it. The first such child wins.
		Transform dialogs = GameObject.Find(BOOK_DIALOGS).transform;
		foreach (Transform dialog in dialogs) {
			if (Mathf.Abs(dialog.position.x - dialogs.parent.position.x) < 1f) {
				return new List<TextMesh>(dialog.gameObject.GetComponentsInChildren<TextMesh>()).ConvertAll(textMesh => textMesh.text);
			}
		}
		// Returns an empty list when no dialog is centred, for example in the middle of a scroll,
		// so a WaitFor on it keeps stepping instead of failing.
		return new List<string>();
	}

	[Fact]
	public void QuestsAreListedByTabAndEachOpensInADialog()
	{
		const string QUEST = "Layers/Layer9/QuestScroller(Clone)/target/QuestButton(Clone)/buttonObject";
		const string QUEST_DIALOG = "Layers/Layer4/QuestDialog(Clone)";
		game.BootToMain();
		// Quest 0 is already unlocked after BootToMain. The last assert checks that opening and
		// closing its dialog left it that way.
		Assert.Equal(GameData.QUEST_STATE_UNLOCKED, gameData.GetQuestState(0));
		// Marking the tree-trigger quest cleared gives the cleared tab a title to list.
		gameData.SetQuestState(TutorialConst.TREE_TUTORIAL_TRIGGER_QUEST_ID, GameData.QUEST_STATE_CLEARED);
		string open = game.dataManager.GetQuestInfo(0).title;
		string cleared = game.dataManager.GetQuestInfo(TutorialConst.TREE_TUTORIAL_TRIGGER_QUEST_ID).title;
		// MenuButton opens the doctor submenu first and returns the path of its quest button.
		game.Enter<QuestScene>(game.MenuButton("doctorMenu/questButton"));

		// The first tab lists open quests only, so the cleared title must be absent.
		Assert.Contains(open, game.Texts("Layers/Layer9/QuestScroller(Clone)/target"));
		Assert.DoesNotContain(cleared, game.Texts("Layers/Layer9/QuestScroller(Clone)/target"));
		game.TapAndWaitForState(QUEST, "SHOW_DIALOG");
		Assert.Contains(open, game.Texts(QUEST_DIALOG));
		game.TapAndWaitForState(QUEST_DIALOG + "/buttonParent/CloseButton(Clone)", "MAIN");

		// buttons[1] is the second tab, the one that lists cleared quests. The list is rebuilt
		// over several frames, so the test waits for the title instead of reading the texts at
		// once.
		Assert.True(game.TapWhenReady("Layers/Layer8/QuestTabMenu(Clone)/buttons[1]"));
		Assert.True(game.WaitFor(() => game.Texts("Layers/Layer9/QuestScroller(Clone)/target").Contains(cleared)));
		Assert.DoesNotContain(open, game.Texts("Layers/Layer9/QuestScroller(Clone)/target"));
		game.TapAndWaitForState(QUEST, "SHOW_DIALOG");
		Assert.Contains(cleared, game.Texts(QUEST_DIALOG));
		game.TapAndWaitForState(QUEST_DIALOG + "/buttonParent/CloseButton(Clone)", "MAIN");
		Assert.Equal(GameData.QUEST_STATE_UNLOCKED, gameData.GetQuestState(0));
	}

	[Fact]
	public void TheDiaryShowsAHintAndADiaryWhosePagesAreTurned()
	{
		game.BootToMain();
		// the book lists diaries 0, 43 and 1 in this order
		gameData.SetDiaryState(43, GameData.DIARY_STATE_NEW_HINT);
		gameData.SetDiaryState(1, GameData.DIARY_STATE_NEW);
		game.Enter<DiaryScene>(game.MenuButton("bookShelfMenu/diaryButton"));

		// itemParents[1] is the second entry, which is diary 43 in the listed order.
		game.TapAndWaitForState(DIARY_PAGE + "itemParents[1]/hintButtonPrefab(Clone)/buttonObject", "HINT_MESSAGE");
		Assert.Equal(game.dataManager.GetDiaryInfo(43).GetHints(), game.Texts(DIALOG));
		// Reading the hint moves diary 43 from NEW_HINT to HINT.
		Assert.Equal(GameData.DIARY_STATE_HINT, gameData.GetDiaryState(43));
		game.TapAndWaitForState(DIALOG + "/button2Parent/CloseButton(Clone)", "MAIN");

		// itemParents[2] is diary 1, and opening it turns its NEW state into UNLOCKED.
		game.TapAndWaitForState(DIARY_PAGE + "itemParents[2]/buttonPrefab(Clone)/buttonObject", "SHOW_DIALOG");
		Assert.Equal(GameData.DIARY_STATE_UNLOCKED, gameData.GetDiaryState(1));
		DiaryDialog diary = GameObject.Find(DIARY_DIALOG).GetComponent<DiaryDialog>();
		// The first line of the current page changes after the page button is tapped, which shows
		// that the next page was reached.
		Assert.Equal("ふつうのおやじが", diary.GetCurrentText()[0]);
		Assert.True(game.TapWhenReady(DIARY_DIALOG + "/pageButton"));
		Assert.True(game.WaitFor(() => diary.GetCurrentText()[0] == "だんだんねむくなって"));
		game.TapAndWaitForState(DIARY_DIALOG + "/closeButton", "MAIN");

		// the book has one page: the arrow turns back to it
		Assert.True(game.TapWhenReady("Layers/Layer8/RightArrowButton(Clone)"));
		// The same diary button becoming tappable again shows that the page was rebuilt after the
		// arrow.
		Assert.True(game.WaitFor(() => game.player.ButtonPaths().Contains(DIARY_PAGE + "itemParents[2]/buttonPrefab(Clone)/buttonObject")));
		Assert.Equal(1, GameObject.Find("Layers/Layer8/PageInfo(Clone)").GetComponent<PageInfo>().currentPangNum.currentNumber);

		// Rebooting on the same folder reloads GameData, so the asserts that follow pass only if
		// both diary changes were saved.
		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>());
		Assert.Equal(GameData.DIARY_STATE_HINT, gameData.GetDiaryState(43));
		Assert.Equal(GameData.DIARY_STATE_UNLOCKED, gameData.GetDiaryState(1));
	}

	[Fact]
	public void LeavingTheDiaryShowsTheExitAdFromTheAdServer()
	{
		game.BootToMain();
		game.Enter<DiaryScene>(game.MenuButton("bookShelfMenu/diaryButton"));
		// Clearing the log here leaves only the lines caused by leaving the diary, so each
		// Assert.Single counts exactly one request.
		game.log.Clear();

		// Leaving for the main scene is held by the exit ad: the scene stays DiaryScene until the
		// ad is closed.
		Assert.True(game.TapWhenReady(game.MenuButton("topMenu/mainButton")));
		// Tapping the ad opens its link through the Android bridge, which logs the call checked
		// below.
		Assert.True(game.TapWhenReady(EXIT_AD + "adButton"));
		Assert.Single(game.Lines("[server] GET " + ExitAdApi.ADS_INFO_PATH));
		Assert.Single(game.Lines("[server] GET " + ExitAdApi.IMAGE_PATH));
		Assert.Contains(ExitAdApi.LINK_LABEL, game.Texts(EXIT_AD));
		Assert.Contains("[android] currentActivity.openBrowser(\"" + ExitAdApi.LINK_URL + "\")", game.log);
		Assert.IsType<DiaryScene>(game.player.currentScene);

		// Only closing the ad finishes the move to MainScene and removes the ad dialog.
		Assert.True(game.TapWhenReady(EXIT_AD + "closeButton"));
		Assert.True(game.WaitForScene<MainScene>());
		Assert.Null(GameObject.Find(EXIT_AD));
	}

	[Fact]
	public void WithoutTheAdServerTheDownloadedExitAdIsShown()
	{
		const string DOWNLOADED_AD = "AdManager/exitAdDialogParent/eixtAdDialogPrefab(Clone)/";
		game.BootToMain();
		game.Boot(fresh: false, server: "127.0.0.1:1");
		Assert.True(game.WaitForScene<TitleScene>());
		Assert.True(game.WaitForState("MAIN"));
		game.Enter<MainScene>("Layers/Layer9/TitleButton(Clone)");
		game.Enter<DiaryScene>(game.MenuButton("bookShelfMenu/diaryButton"));

		Assert.True(game.TapWhenReady(game.MenuButton("topMenu/mainButton")));
		// The scene still enters EXIT_AD, but the dialog is placed under AdManager instead of
		// ExitAdAPIManager.
		Assert.True(game.WaitForState("EXIT_AD"));
		Assert.Null(GameObject.Find(EXIT_AD));
		Assert.True(game.TapWhenReady(DOWNLOADED_AD + "closeButton"));
		Assert.True(game.WaitForScene<MainScene>());
		Assert.Null(GameObject.Find(DOWNLOADED_AD));
	}

	[Fact]
	public void HelpOpensAPageFromItsMenuAndGoesBack()
	{
		const string CONTENTS = "Layers/Layer9/HelpScroller(Clone)/target";
		game.BootToMain();
		game.Enter<HelpScene>(game.MenuButton("bookShelfMenu/helpButton"));
		// The help contents show the menu entries as texts. A menu title vanishing later marks the
		// switch to a page.
		List<string> menu = game.Texts(CONTENTS);
		Assert.Contains("おやじの育て方", menu);
		Assert.Contains("研究室", menu);

		// GameObject.Find returns the first HelpMenuButton. Tapping it replaces the menu with that
		// entry's page.
		Assert.True(game.TapWhenReady(CONTENTS + "/HelpMenuButton(Clone)/buttonObject"));
		Assert.True(game.WaitFor(() => game.Texts(CONTENTS).Contains("ドリンクを置こう")));
		Assert.Contains("ドリンクを置くと", game.Texts(CONTENTS));
		Assert.DoesNotContain("研究室", game.Texts(CONTENTS));

		// The back button exists only on a page. The final assert checks that it is gone once the
		// menu is back.
		Assert.True(game.TapWhenReady("Layers/Layer7/HelpBackButton(Clone)"));
		Assert.True(game.WaitFor(() => game.Texts(CONTENTS).Contains("研究室")));
		Assert.DoesNotContain("ドリンクを置こう", game.Texts(CONTENTS));
		Assert.Null(GameObject.Find("Layers/Layer7/HelpBackButton(Clone)"));
	}

	[Fact]
	public void TheGuideBookListOpensABookWhoseCollectedOyajiArePagedThrough()
	{
		const string BOOK = "Layers/Layer9/GuideBookMenuScroller(Clone)/target/GuideBookMenuPage(Clone)/itemParents[0]/buttonPrefab(Clone)/buttonObject";
		const string OYAJI = "Layers/Layer12/GuideBookScroller(Clone)/target/GuideBookPage(Clone)/itemParents[0]/buttonPrefab(Clone)/buttonObject";
		game.BootToMain();
		// Menu 1 is marked new. The assert after entering the book checks that opening it saved
		// the entry as UNLOCKED.
		gameData.SetGuideBookMenuState(1, GameData.GUIDE_BOOK_MENU_STATE_NEW);
		// Oyaji 0 collected three times and oyaji 1 once give the book two entries for the pager
		// to move between.
		gameData.SetCollectOyajiCount(0, 3);
		gameData.SetCollectOyajiCount(1, 1);
		game.Enter<GuideBookMenuScene>(game.MenuButton("bookShelfMenu/guideButton"));

		game.Enter<GuideBookScene>(BOOK);
		Assert.Equal(GameData.GUIDE_BOOK_MENU_STATE_UNLOCKED, gameData.GetGuideBookMenuState(1));
		game.TapAndWaitForState(OYAJI, "SHOW_DIALOG");
		Assert.Contains(game.dataManager.GetOyajiInfo(0).name, ShownBookDialogTexts());

		// The mini arrow moves the pager, after which the centred dialog must show oyaji 1.
		Assert.True(game.TapWhenReady("Layers/Layer6/RightArrowMiniButton(Clone)"));
		Assert.True(game.WaitFor(() => ShownBookDialogTexts().Contains(game.dataManager.GetOyajiInfo(1).name)));
		Assert.True(game.TapWhenReady(BOOK_DIALOGS + "/GuideBookDialog(Clone)/closeButton"));
		Assert.True(game.WaitForState("MAIN"));

		// Going back from the book also brings up the exit ad, which must be closed before
		// GuideBookMenuScene is reached.
		Assert.True(game.TapWhenReady("Layers/Layer11/BackButton(Clone)"));
		Assert.True(game.TapWhenReady(EXIT_AD + "closeButton"));
		Assert.True(game.WaitForScene<GuideBookMenuScene>());
		Assert.True(game.WaitForState("MAIN"));
		// The reboot checks that the UNLOCKED state of menu 1 was written to the save.
		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>());
		Assert.Equal(GameData.GUIDE_BOOK_MENU_STATE_UNLOCKED, gameData.GetGuideBookMenuState(1));
	}
}
