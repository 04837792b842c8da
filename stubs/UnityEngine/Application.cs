// Stand-in of the Unity engine: Time, Application, Screen, Debug and PlayerPrefs.
// The game runs as on an Android device: isEditor is false. OpenURL and Quit are recorded in the log;
// Quit ends the host's loop. PlayerPrefs are kept in a file in the data folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return Engine.frameCount * Engine.FRAME_TIME; } }
		public static float deltaTime { get { return Engine.FRAME_TIME; } }
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }

		public static void OpenURL(string url)
		{
			Engine.Log("[app] OpenURL " + url);
		}

		public static void Quit()
		{
			Engine.Log("[app] Quit");
			Engine.RequestQuit();
		}
	}

	public static class Screen
	{
		public static int width { get { return Engine.screenWidth; } }
		public static int height { get { return Engine.screenHeight; } }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log("[debug] " + message);
		}

		public static void LogWarning(object message)
		{
			Engine.Log("[warning] " + message);
		}

		public static void LogError(object message)
		{
			Engine.Log("[error] " + message);
		}
	}

	public static class PlayerPrefs
	{
		private const string FILE_NAME = "PlayerPrefs.txt";
		private static readonly Dictionary<string, int> values = new Dictionary<string, int>();

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> pair in values) {
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(Path.Combine(Engine.dataPath, FILE_NAME), lines);
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		internal static void Reload()
		{
			values.Clear();
			string file = Path.Combine(Engine.dataPath, FILE_NAME);
			if (File.Exists(file)) {
				foreach (string line in File.ReadAllLines(file)) {
					int separator = line.LastIndexOf('=');
					values[line.Substring(0, separator)] = int.Parse(line.Substring(separator + 1));
				}
			}
		}
	}
}
