// Stand-in of the Unity engine's bridge to the app's Java side (AndroidJavaClass / AndroidJavaObject) and
// of that Java side: the activity "com.unity3d.player.UnityPlayer".currentActivity and the plug-ins that
// the code names. The Java side cannot be had here: every call is written to the log with its arguments,
// and a call that returns a value answers the plain value (an ad is not open, getFilesDir is the data folder,
// decompress succeeds on a file that exists).
using System;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private const string UNITY_PLAYER = "com.unity3d.player.UnityPlayer";
		private const string ACTIVITY = "currentActivity";
		private const string FILE = "java.io.File";

		private readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			if (!(this is AndroidJavaClass)) {
				Engine.Log("[android] new " + className + "(" + Arguments(args) + ")");
			}
		}

		private AndroidJavaObject(string className)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Answer(methodName, args);
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			object answer = Answer(methodName, args);
			return answer == null ? default(ReturnType) : (ReturnType)answer;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Answer(methodName, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return Call<ReturnType>(methodName, args);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			if (className == UNITY_PLAYER && fieldName == ACTIVITY) {
				return (FieldType)(object)new AndroidJavaObject(ACTIVITY);
			}
			Engine.Log("[android] " + className + "." + fieldName);
			return default(FieldType);
		}

		public void Dispose()
		{
		}

		/** What the Java side answers: the plain value of each call. */
		private object Answer(string methodName, object[] args)
		{
			Engine.Log("[android] " + className + "." + methodName + "(" + Arguments(args) + ")");
			if (className == JavaPlugins.BILLING_PLUGIN) {
				return JavaPlugins.AnswerBilling(methodName, args);
			}
			if (className == JavaPlugins.SNS_PLUGIN) {
				return JavaPlugins.AnswerSNS(methodName, args);
			}
			switch (methodName) {
			case "getFilesDir":
				return new AndroidJavaObject(FILE);
			case "getCanonicalPath":
				return Path.GetFullPath(Engine.dataPath);
			case "decompress":
				return File.Exists((string)args[0]);
			case "_isOpenAidAd":
				return false;
			}
			return null;
		}

		private static string Arguments(object[] args)
		{
			string[] texts = new string[args.Length];
			for (int i = 0; i < args.Length; i++) {
				if (args[i] is string) {
					texts[i] = "\"" + args[i] + "\"";
				} else if (args[i] is byte[]) {
					texts[i] = "byte[" + ((byte[])args[i]).Length + "]";
				} else {
					texts[i] = args[i] is AndroidJavaObject ? ((AndroidJavaObject)args[i]).className : Convert.ToString(args[i]);
				}
			}
			return string.Join(", ", texts);
		}

	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, new object[0])
		{
		}
	}
}
