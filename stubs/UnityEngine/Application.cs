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
		/// <summary>
		/// Game time is the step count times FRAME_TIME, unlike Unity, where it grows by each
		/// frame's measured duration.
		/// </summary>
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
		private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			int number;
			return values.TryGetValue(key, out value) && int.TryParse(value, out number) ? number : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString());
		}

		public static string GetString(string key)
		{
			string value;
			return values.TryGetValue(key, out value) ? value : string.Empty;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
			// Every change is written to the file at once, unlike Unity, which writes on Save or
			// at quit.
			Write();
		}

		public static bool HasKey(string key)
		{
			return values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			values.Remove(key);
			Write();
		}

		private static void Write()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values) {
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(Path.Combine(Engine.dataPath, FILE_NAME), lines);
		}

		internal static void Reload()
		{
			values.Clear();
			string file = Path.Combine(Engine.dataPath, FILE_NAME);
			if (File.Exists(file)) {
				foreach (string line in File.ReadAllLines(file)) {
					int separator = line.IndexOf('=');
					values[line.Substring(0, separator)] = line.Substring(separator + 1);
				}
			}
		}
	}
}
