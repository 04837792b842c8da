/*
 * Walks the main menu through every scene and back to the title, checks that the sound switch
 * persists across restarts, and runs the debug scenes as the host's first scene. Each test boots a
 * fresh Game and disposes it at the end. The menu tests check which buttons can be tapped while a
 * submenu is open and after it closes. The sound test reboots with saved data kept and reads the
 * log to prove that nothing plays while sound is off.
 */
using System;
using UnityEngine;
using Xunit;

/** The main menu of every scene (scenes, sound, title) and the debug scenes that the host starts first. */
public class NavigationTests : IDisposable
{
	/// <summary>
	/// Path prefix under which all the menu buttons are found.
	/// </summary>
	private const string MENU = Game.MENU;

	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
	}

	[Fact]
	public void TheMainMenuReachesEverySceneAndTheTitle()
	{
		game.BootToMain();
		// a submenu's buttons work only while it is open; CLOSE closes it and the top buttons work again
		Assert.False(Engine.CanTap(MENU + "otherMenu/titleButton"));
		Assert.True(game.TapWhenReady(MENU + "topMenu/otherButton"));
		// While the other submenu is open, even the top buttons cannot be tapped.
		Assert.False(Engine.CanTap(MENU + "topMenu/doctorButton"));
		Assert.True(game.TapWhenReady(MENU + "closeButton"));
		Assert.True(game.WaitFor(() => Engine.CanTap(MENU + "topMenu/doctorButton")));
		Assert.False(Engine.CanTap(MENU + "otherMenu/titleButton"));
		// The main button stays off because the player is on the main page.
		Assert.False(Engine.CanTap(MENU + "topMenu/mainButton"));

		game.Enter<LaboratoryMenuScene>(game.MenuButton("doctorMenu/laboratoryButton"));
		// the button of the page the player is on is off
		Assert.True(game.TapWhenReady(MENU + "topMenu/doctorButton"));
		Assert.True(game.WaitFor(() => Engine.CanTap(MENU + "doctorMenu/questButton")));
		Assert.False(Engine.CanTap(MENU + "doctorMenu/laboratoryButton"));
		game.Enter<QuestScene>(MENU + "doctorMenu/questButton");
		game.Enter<GuideBookMenuScene>(game.MenuButton("bookShelfMenu/guideButton"));
		game.Enter<HelpScene>(game.MenuButton("bookShelfMenu/helpButton"));
		game.Enter<CodeScene>(game.MenuButton("otherMenu/codeButton"));
		game.Enter<MainScene>(game.MenuButton("topMenu/mainButton"));
		game.Enter<DiaryScene>(game.MenuButton("bookShelfMenu/diaryButton"));
		Assert.True(game.TapWhenReady(game.MenuButton("otherMenu/titleButton")));
		// Leaving for the title first shows an exit ad dialog, which has to be closed before the
		// title scene arrives.
		Assert.True(game.TapWhenReady("ExitAdAPIManager/exitAdDialogParent/eixtAdDialogPrefab(Clone)/closeButton"));
		Assert.True(game.WaitForScene<TitleScene>());
		Assert.True(game.WaitForState("MAIN"));
	}

	[Fact]
	public void TheSoundSwitchSilencesTheGameAndIsKeptForTheNextStart()
	{
		game.BootToMain();
		Assert.True(game.TapWhenReady(game.MenuButton("otherMenu/soundButton")));
		Assert.False(game.dataManager.optionData.isSoundOn);

		// Clearing the log lets the later check for sound lines see only what the second boot
		// produced.
		game.log.Clear();
		// Not fresh, so the saved option data with sound off is loaded again.
		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>());
		Assert.True(game.WaitForState("MAIN"));
		Assert.True(game.TapWhenReady("Layers/Layer9/TitleButton(Clone)"));
		Assert.True(game.WaitForScene<MainScene>());
		Assert.True(game.WaitForState("MAIN"));
		Assert.False(game.dataManager.optionData.isSoundOn);
		// With sound off, not a single play line is logged, not even background music.
		Assert.Empty(game.Lines("[sound] play"));

		Assert.True(game.TapWhenReady(game.MenuButton("otherMenu/soundButton")));
		Assert.True(game.dataManager.optionData.isSoundOn);
		// Turning sound back on starts the main background music looping at once.
		Assert.Contains("[sound] play BGM_MAIN (loop)", game.log);
		game.Boot(fresh: false);
		Assert.True(game.dataManager.optionData.isSoundOn);
	}

	[Fact]
	public void TheDebugScenesRunWhenTheHostStartsWithThem()
	{
		game.Boot(firstScene: new SoundTestScene());
		Assert.True(game.WaitForScene<SoundTestScene>());
		Assert.True(game.WaitForState("MAIN"));
		// The sound test scene's camera has a gray background.
		Assert.Equal(Color.gray, Camera.main.backgroundColor);

		game.Boot(firstScene: new GuideBookTestScene(0));
		Assert.True(game.WaitForScene<GuideBookTestScene>());
		// Gives the dialog ten steps to build before its text and parts are checked.
		game.player.Step(10);
		Assert.Contains(game.dataManager.GetOyajiInfo(0).name, game.Texts("Layers/Layer4/GuideBookDialog(Clone)"));
		Assert.NotNull(GameObject.Find("Layers/Layer4/GuideBookDialog(Clone)/oyajiParent/Oyaji_0(Clone)"));
		// No error dialog button appeared, so the scene ran without an error.
		Assert.Null(GameObject.Find("ErrorDialog/buttonParent/buttonPrefab(Clone)"));
	}
}
