// Stand-in of the Unity player on the device, as a program: starts the game as the device would (30 frames
// a second of real time), with the server stand-in in-process unless --server names another one, and runs a tap script.
//   --data DIR          data folder (getFilesDir of the app), default ./LocalData
//   --server HOST:PORT  where the code's server host names go; default: the server stand-in on a free port
//   --script FILE       lines: wait N, tap PATH[#N], pinch PATH[#N], back, type TEXT, list, texts [PATH], quit
//   --frames N          steps to run after the script (default 300)
//   --scene NAME[:N]    first scene, for the debug scenes (e.g. SoundTestScene, GuideBookTestScene:0)
//   --no-billing        a device without Google Play billing
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

internal static class Program
{
	private static int Main(string[] args)
	{
		string dataPath = "LocalData";
		string server = null;
		string script = null;
		int frames = 300;
		AbstractScene firstScene = null;
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
			case "--data":
				dataPath = args[++i];
				break;
			case "--server":
				server = args[++i];
				break;
			case "--script":
				script = args[++i];
				break;
			case "--frames":
				frames = int.Parse(args[++i]);
				break;
			case "--scene":
				firstScene = CreateScene(args[++i]);
				break;
			case "--no-billing":
				JavaPlugins.billingSupported = false;
				break;
			default:
				Console.Error.WriteLine("unknown option " + args[i]);
				return 2;
			}
		}

		GameServer gameServer = null;
		if (server == null) {
			gameServer = new GameServer(0);
			gameServer.Start();
			server = "127.0.0.1:" + gameServer.port;
		}

		UnityPlayer player = new UnityPlayer();
		player.realTime = true;
		player.Boot(dataPath, server, firstScene);
		if (script != null) {
			player.Run(File.ReadAllLines(script));
		}
		player.Step(frames);

		if (gameServer != null) {
			gameServer.Stop();
		}
		return 0;
	}

	/** A debug scene by its class name, with an int argument after a colon. */
	private static AbstractScene CreateScene(string name)
	{
		string[] parts = name.Split(':');
		List<object> arguments = new List<object>();
		for (int i = 1; i < parts.Length; i++) {
			arguments.Add(int.Parse(parts[i]));
		}
		return (AbstractScene)Activator.CreateInstance(typeof(AbstractScene).Assembly.GetType(parts[0]), arguments.ToArray());
	}
}
