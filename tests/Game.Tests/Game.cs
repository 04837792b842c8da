using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/**
 * Runs the game as the program joins it: the host (UnityPlayer) with the server stand-in, on one data
 * folder (the game keeps its data folder for the whole process, as on a device).
 */
public class Game : IDisposable
{
	public const string MENU = "Layers/Layer6/MainMenu(Clone)/";
	public static readonly GameServer server = StartServer();
	public static readonly string dataPath = Path.Combine(Path.GetTempPath(), "oyaji-tests-" + Environment.ProcessId);

	public readonly UnityPlayer player = new UnityPlayer();
	public readonly List<string> log = new List<string>();

	public Game()
	{
		Engine.logged += log.Add;
	}

	private static GameServer StartServer()
	{
		GameServer gameServer = new GameServer(0);
		gameServer.writeLog = Engine.Log;
		gameServer.Start();
		return gameServer;
	}

	/** Starts the app; fresh: with an empty data folder, as on a first start; server: where its requests go. */
	public void Boot(bool fresh = true, AbstractScene firstScene = null, string server = null)
	{
		if (fresh && Directory.Exists(dataPath)) {
			Directory.Delete(dataPath, true);
		}
		player.Boot(dataPath, server ?? "127.0.0.1:" + Game.server.port, firstScene);
	}

	/** Starts the app and waits for the title, closing the new-package dialogs that it shows. */
	public void BootToTitle(bool fresh = true)
	{
		Boot(fresh);
		Assert.True(WaitForScene<TitleScene>(600));
		while (TapWhenReady("Layers/Layer2/SystemDialog(Clone)/button2Parent/CloseButton(Clone)", 90)) {
		}
		Assert.True(WaitForState("MAIN"));
	}

	/**
	 * Starts the app with every tutorial marked finished (the test's own call), enters the cage and closes
	 * the dialogs that greet the player there (new quests), until the cage waits for the player.
	 */
	public void BootToMain(bool fresh = true)
	{
		BootToTitle(fresh);
		for (int i = 0; i < TutorialConst.TUTORIAL_NUM; i++) {
			dataManager.gameData.SetFinishedTutorial(i);
		}
		dataManager.gameData.Save();
		Assert.True(TapWhenReady("Layers/Layer9/TitleButton(Clone)"));
		Assert.True(WaitForScene<MainScene>());
		Assert.True(WaitFor(() => {
			if (player.currentState == "MAIN" && !player.isWaiting) {
				return true;
			}
			string close = player.ButtonPaths().Find(path => path.EndsWith("/CloseButton(Clone)"));
			if (close != null && !player.isWaiting) {
				player.Tap(close);
			}
			return false;
		}));
	}

	/** Steps until the condition holds; false after maxFrames. */
	public bool WaitFor(Func<bool> condition, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames && !Engine.quitRequested; i++) {
			if (condition()) {
				return true;
			}
			player.Step();
		}
		return condition();
	}

	/** Taps the object at the path once it can be tapped and the scene reads taps (UnityPlayer.WaitUntilTappable). */
	public bool TapWhenReady(string path, int maxFrames = 600)
	{
		return player.WaitUntilTappable(path, maxFrames) && player.Tap(path);
	}

	/**
	 * The path of a button of the main menu ("topMenu/mainButton", "doctorMenu/laboratoryButton"): a button of a
	 * submenu is reached by opening the submenu first with its button of the top menu.
	 */
	public string MenuButton(string path)
	{
		string menu = path.Substring(0, path.IndexOf('/'));
		if (menu != "topMenu") {
			Assert.True(TapWhenReady(MENU + "topMenu/" + menu.Replace("Menu", "Button")));
		}
		return MENU + path;
	}

	/** Taps the button when it is ready and waits for the scene to reach the state. */
	public void TapAndWaitForState(string path, string state)
	{
		Assert.True(TapWhenReady(path));
		Assert.True(WaitForState(state));
	}

	/** Taps the button when it is ready and waits for the scene of type T to wait for the player (state MAIN). */
	public void Enter<T>(string path) where T : AbstractScene
	{
		Assert.True(TapWhenReady(path));
		Assert.True(WaitForScene<T>());
		Assert.True(WaitForState("MAIN"));
	}

	/** Lines of the log that start with the prefix. */
	public List<string> Lines(string prefix)
	{
		return log.FindAll(line => line.StartsWith(prefix));
	}

	/** The texts shown under the object at the path (what its TextObjects write), in the order they were made. */
	public List<string> Texts(string path)
	{
		List<string> texts = new List<string>();
		GameObject root = GameObject.Find(path);
		if (root != null) {
			foreach (TextMesh textMesh in root.GetComponentsInChildren<TextMesh>()) {
				texts.Add(textMesh.text);
			}
		}
		return texts;
	}

	public bool WaitForScene<T>(int maxFrames = 600) where T : AbstractScene
	{
		return WaitFor(() => player.currentScene is T, maxFrames);
	}

	public bool WaitForState(string state, int maxFrames = 600)
	{
		return WaitFor(() => player.currentState == state, maxFrames);
	}

	public DataManager dataManager {
		get { return Utils.GetDataManager(); }
	}

	public void Dispose()
	{
		Engine.logged -= log.Add;
		player.realTime = false;
		server.maintenanceMessages = null;
	}
}
