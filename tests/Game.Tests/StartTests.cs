/*
 * Checks the start-up path. Booting starts InitScene, which moves on to DOWNLOAD_RESOURCE. Moving
 * from title to main unloads the old scene first and inits the new one once. Sound log lines
 * appear only while the saved sound option is on.
 */
using System;
using UnityEngine;
using Xunit;

/** The start: the host builds the scene's objects, SceneManager starts InitScene and switches scenes. */
public class StartTests : IDisposable
{
	private const string TITLE_BUTTON = "Layers/Layer9/TitleButton(Clone)";

	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
	}

	[Fact]
	public void TheGameStartsWithInitSceneWhichFindsItsManagers()
	{
		game.Boot();
		game.player.Step();

		Assert.IsType<InitScene>(game.player.currentScene);
		Assert.True(game.WaitForState("DOWNLOAD_RESOURCE", 10));
	}

	[Fact]
	public void ASceneChangeDisposesTheOldSceneAndInitsTheNewOneOnceAfterTheUnload()
	{
		game.BootToTitle();
		Assert.True(game.TapWhenReady(TITLE_BUTTON));

		Assert.True(game.WaitForScene<MainScene>(100));
		SceneManager sceneManager = Utils.GetSceneManager();
		// The title button is already gone while IsUnloading is still true; one more frame clears
		// the flag.
		Assert.True(sceneManager.IsUnloading);
		Assert.Null(GameObject.Find(TITLE_BUTTON));
		game.player.Step();
		Assert.False(sceneManager.IsUnloading);

		game.player.Step(60);
		// After 60 more frames, a single scene line and a single MainMenu under Layer6 show the
		// new scene was set up only once.
		Assert.Single(game.Lines("[scene] MainScene"));
		int menus = 0;
		foreach (Transform child in GameObject.Find("Layers/Layer6").transform) {
			menus += child.name == "MainMenu(Clone)" ? 1 : 0;
		}
		Assert.Equal(1, menus);
	}

	[Fact]
	public void SoundPlaysOnlyWhileTheSoundSettingIsOn()
	{
		game.BootToTitle();
		Assert.NotEmpty(game.Lines("[sound] play"));

		game.dataManager.optionData.isSoundOn = false;
		// Saved so that the following non-fresh boot loads the sound setting as off.
		game.dataManager.optionData.Save();
		game.log.Clear();
		game.BootToTitle(fresh: false);
		Assert.True(game.TapWhenReady(TITLE_BUTTON));
		Assert.True(game.WaitForState("INTRO_TUTORIAL_MESSAGE_1"));
		Assert.Empty(game.Lines("[sound] play"));
	}
}
