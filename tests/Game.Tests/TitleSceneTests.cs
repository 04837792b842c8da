/*
 * Checks TitleScene's new-package dialogs and its promotion buttons. Each released package is
 * closed once, and the closes are recorded as bits in PlayerPrefs, so a reboot shows none again.
 * Each promotion button is checked against the log line of the Android call it makes, and the
 * scene stays TitleScene.
 */
using System;
using UnityEngine;
using Xunit;

/** TitleScene: the new-package announcements and the promotion buttons. */
public class TitleSceneTests : IDisposable
{
	private const string CLOSE_BUTTON = "Layers/Layer2/SystemDialog(Clone)/button2Parent/CloseButton(Clone)";

	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
	}

	[Fact]
	public void EachReleasedUnseenPackageIsShownOnceAndRememberedOnClose()
	{
		game.Boot();
		Assert.True(game.WaitForScene<TitleScene>(600));
		int released = 0;
		for (int i = 0; i < game.dataManager.GetNewPackageInfoNum(); i++) {
			released += game.dataManager.GetNewPackageInfo(i).isReleased ? 1 : 0;
		}
		int closed = 0;
		// Keeps closing dialogs until TapWhenReady returns false, counting how many appeared.
		while (game.TapWhenReady(CLOSE_BUTTON, 90)) {
			closed++;
		}
		Assert.Equal(released, closed);
		// One bit per shown package: for example, with 3 released packages the flag must be (1 <<
		// 3) - 1 = 7.
		Assert.Equal((1 << released) - 1, PlayerPrefs.GetInt(TitleScene.PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1));

		game.log.Clear();
		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>(30));
		Assert.True(game.WaitForState("MAIN", 90));
		Assert.DoesNotContain("[state] TitleScene NEW_PACKAGE_MESSAGE", game.log);
	}

	/// <summary>
	/// Each row pairs a button path with the exact log line its Android call must produce.
	/// </summary>
	[Theory]
	[InlineData("Layers/Layer5/TitleMenuButton(Clone)/buttonObject", "[android] currentActivity.openGooglePlayList(\"サンプル開発\")")]
	[InlineData("Layers/Layer5/TitleMenuButton3(Clone)/buttonObject", "[android] currentActivity.openGooglePlayDetail(\"jp.co.lanvivia.oyajikit\")")]
	[InlineData("Layers/Layer5/TitleMenuButton2(Clone)/buttonObject", "[android] currentActivity.openBrowser(\"https://twitter.com/ExampleAccount\")")]
	[InlineData("Layers/Layer5/GameFeatButton(Clone)", "[android] com.amoad.amoadsdk.unity.WallPlugin.showWall(currentActivity)")]
	public void APromotionButtonReachesTheAndroidSideWithItsArguments(string button, string call)
	{
		game.BootToTitle();

		Assert.True(game.player.Tap(button));
		game.player.Step();

		Assert.Contains(call, game.log);
		Assert.IsType<TitleScene>(game.player.currentScene);
	}
}
