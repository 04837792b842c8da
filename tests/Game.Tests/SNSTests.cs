/*
 * Shares a diary page, a guide book page and a newly collected oyaji through SNSManager, and
 * checks what the Java side is asked to do. By default the log-in ends cancelled, so nothing is
 * posted and tweetNum stays 0. LINE ends in its error message. The last test makes the log-in
 * succeed and checks the post with its picture, the log-out and that the count survives a reboot.
 * Each test sets the game data it needs after BootToMain, before entering the scene.
 */
using System;
using UnityEngine;
using Xunit;

/** Sharing to Twitter and LINE through SNSManager and the app's Java side. */
public class SNSTests : IDisposable
{
	/// <summary>
	/// First diary button; OpenDiary unlocks diary 0 so this button exists.
	/// </summary>
	private const string DIARY_BUTTON = "Layers/Layer9/DiaryScroller(Clone)/target/DiaryPage(Clone)/itemParents[0]/buttonPrefab(Clone)/buttonObject";
	private const string DIARY_DIALOG = "Layers/Layer4/DiaryDialog(Clone)/";
	/// <summary>
	/// Layer of the confirmation after a diary or cage dialog; the guide book's confirmation is on
	/// Layer4.
	/// </summary>
	private const string CONFIRM = "Layers/Layer2/SystemDialog(Clone)/";

	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
	}

	/// <summary>
	/// Read through game.dataManager on each use, so after a reboot it returns the data loaded by
	/// that boot.
	/// </summary>
	private GameData gameData {
		get { return game.dataManager.gameData; }
	}

	private void OpenDiary()
	{
		game.BootToMain();
		gameData.SetDiaryState(0, GameData.DIARY_STATE_UNLOCKED);
		game.Enter<DiaryScene>(game.MenuButton("bookShelfMenu/diaryButton"));
		// Tapping the diary opens its dialog in state SHOW_DIALOG.
		game.TapAndWaitForState(DIARY_BUTTON, "SHOW_DIALOG");
	}

	[Fact]
	public void ATweetOfADiaryEndsInTheCancelledLogInWithNothingCounted()
	{
		OpenDiary();

		game.TapAndWaitForState(DIARY_DIALOG + "tweetButton", "TWEET_CONFIRM");
		// After the cancelled log-in, the scene goes back to the diary dialog.
		game.TapAndWaitForState(CONFIRM + "button2Parent/TweetButton(Clone)", "SHOW_DIALOG");

		Assert.Single(game.Lines("[android] jp.co.lanvivia.oyaji.SNSPlugin.logIn()"));
		Assert.Empty(game.Lines("[android] jp.co.lanvivia.oyaji.SNSPlugin.post"));
		Assert.Equal(0, gameData.tweetNum);
	}

	[Fact]
	public void LineEndsInItsNotInstalledMessage()
	{
		OpenDiary();

		game.TapAndWaitForState(DIARY_DIALOG + "lineButton", "LINE_ERROR_MESSAGE");

		Assert.Contains(StringConst.LINE_ERROR_MESSAGE[0], game.Texts(CONFIRM));
		// The Java side is still asked to send a message, once, before the error is shown.
		Assert.Single(game.Lines("[android] jp.co.lanvivia.oyaji.SNSPlugin.sendLineMessage"));
		Assert.Equal(0, gameData.tweetNum);
	}

	[Fact]
	public void ATweetOfAGuideBookPageEndsInTheCancelledLogIn()
	{
		const string BOOK = "Layers/Layer9/GuideBookMenuScroller(Clone)/target/GuideBookMenuPage(Clone)/itemParents[0]/buttonPrefab(Clone)/buttonObject";
		const string OYAJI = "Layers/Layer12/GuideBookScroller(Clone)/target/GuideBookPage(Clone)/itemParents[0]/buttonPrefab(Clone)/buttonObject";
		game.BootToMain();
		gameData.SetGuideBookMenuState(1, GameData.GUIDE_BOOK_MENU_STATE_UNLOCKED);
		// Sets the collect count of entry 0 to 1, so that its page has a button to tap.
		gameData.SetCollectOyajiCount(0, 1);
		game.Enter<GuideBookMenuScene>(game.MenuButton("bookShelfMenu/guideButton"));
		game.Enter<GuideBookScene>(BOOK);
		game.TapAndWaitForState(OYAJI, "SHOW_DIALOG");

		// On this page the dialog sits inside a scroller on Layer7, and its confirmation sits on
		// Layer4.
		game.TapAndWaitForState("Layers/Layer7/GuideBookDialogScroller(Clone)/target/GuideBookDialog(Clone)/tweetButton", "TWEET_CONFIRM");
		game.TapAndWaitForState("Layers/Layer4/SystemDialog(Clone)/button2Parent/TweetButton(Clone)", "SHOW_DIALOG");

		Assert.Single(game.Lines("[android] jp.co.lanvivia.oyaji.SNSPlugin.logIn()"));
		Assert.Equal(0, gameData.tweetNum);
	}

	[Fact]
	public void ATweetOfANewOyajiFromTheCageEndsInTheCancelledLogIn()
	{
		const string GUIDE_BOOK = "Layers/Layer9/GuideBookDialog(Clone)/";
		game.BootToMain();
		long now = Utils.GetCurrentTimeMilliseconds();
		// The reserved baby's times lie one millisecond before now and one hour (3600000 ms) after
		// it.
		gameData.SetFloorStateReserveBaby(0, 1, 0, now - 1, now + 3600000L);
		// Waits until the game counts one collectable position before the collect button is
		// tapped.
		Assert.True(game.WaitFor(() => gameData.GetCollectablePositionNum() == 1));
		Assert.True(game.TapWhenReady("Layers/Layer15/CollectButton(Clone)"));
		game.TapAndWaitForState("Layers/Layer16/OyajiCursorManager(Clone)/buttonPrefab(Clone)", "GET_NEW_OYAJI");

		game.TapAndWaitForState(GUIDE_BOOK + "tweetButton", "TWEET_CONFIRM");
		// After the cancelled log-in, the state goes back to GET_NEW_OYAJI, not SHOW_DIALOG.
		game.TapAndWaitForState(CONFIRM + "button2Parent/TweetButton(Clone)", "GET_NEW_OYAJI");

		Assert.Single(game.Lines("[android] jp.co.lanvivia.oyaji.SNSPlugin.logIn()"));
		Assert.Equal(0, gameData.tweetNum);
	}

	[Fact]
	public void WhenTheLogInSucceedsTheDiaryIsPostedWithItsPictureAndTheTweetIsCountedAndSaved()
	{
		OpenDiary();
		// Makes the log-in answer as successful, so the post goes ahead.
		JavaPlugins.AnswerTwitterLogIn();

		game.TapAndWaitForState(DIARY_DIALOG + "tweetButton", "TWEET_CONFIRM");
		game.TapAndWaitForState(CONFIRM + "button2Parent/TweetButton(Clone)", "SHOW_DIALOG");

		string post = game.Lines("[android] jp.co.lanvivia.oyaji.SNSPlugin.postWithImage(")[0];
		Assert.Contains(game.dataManager.GetDiaryInfo(0).title, post);
		// The log shows the picture argument only by its type and length.
		Assert.EndsWith(", byte[69])", post);
		// After posting, the plugin is logged out once.
		Assert.Single(game.Lines("[android] jp.co.lanvivia.oyaji.SNSPlugin.logOut()"));
		Assert.Equal(1, gameData.tweetNum);
		// Not fresh, so the count of 1 can only come from saved data.
		game.Boot(fresh: false);
		Assert.Equal(1, gameData.tweetNum);
	}
}
