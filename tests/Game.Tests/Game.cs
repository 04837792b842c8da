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
		gameServer.Start();
		return gameServer;
	}

	/** Starts the app; fresh: with an empty data folder, as on a first start. */
	public void Boot(bool fresh = true, AbstractScene firstScene = null)
	{
		if (fresh && Directory.Exists(dataPath)) {
			Directory.Delete(dataPath, true);
		}
		player.Boot(dataPath, "127.0.0.1:" + server.port, firstScene);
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
