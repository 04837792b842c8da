// Stand-in of the Unity engine: the player loop and the controls that the host program (stubs/UnityPlayer)
// uses in place of a device: settings, loading the scene, one step per frame, taps and pinches by object
// path, Back.
// Time advances by a fixed 1/30 s each step; nothing sleeps. A WWW request started in one step is
// complete (or failed) when the next step begins, so every run sees the same order of events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FRAME_TIME = 1f / 30f;
		/** A pinch by the host: its steps and the distance between its two fingers at the start and the end (pixels). */
		public const int PINCH_STEPS = 10;
		public const float PINCH_START_SPREAD = 100f;
		public const float PINCH_END_SPREAD = 420f;
		private const int REQUEST_TIMEOUT_MILLISECONDS = 30000;

		/** Data folder: getFilesDir() of the app and the PlayerPrefs file. */
		public static string dataPath = Path.GetFullPath("LocalData");
		/** Folder that Resources.Load reads TextAssets from. */
		public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		/** Host names of the code's URLs mapped to "127.0.0.1:PORT", so that no run leaves this machine. */
		public static readonly Dictionary<string, string> hostMap = new Dictionary<string, string>();
		/**
		 * What the project's prefabs carried where a blank one cannot tell: "Script.field" of a prefab field
		 * to the script that the prefab held (the host fills it).
		 */
		public static readonly Dictionary<string, Type> prefabScripts = new Dictionary<string, Type>();
		/** "Script.field" of a value field to the value that the project's prefabs held where a blank one has 0. */
		public static readonly Dictionary<string, object> prefabValues = new Dictionary<string, object>();
		/** "Script.field" of a reference field to "Script.field" of the part of the prefab that held it: its blank one is made under that part. */
		public static readonly Dictionary<string, string> prefabParents = new Dictionary<string, string>();
		/** "Script.animation" to the clip of the Animation of the prefab that carried the script (a blank Animation gets it). */
		public static readonly Dictionary<string, AnimationClip> prefabClips = new Dictionary<string, AnimationClip>();
		public static int screenWidth = 640;
		public static int screenHeight = 960;
		/** Every log line (Debug, Android-side calls, requests) also goes to these listeners. */
		public static event Action<string> logged;

		private static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly List<Object> destroyQueue = new List<Object>();
		private static readonly List<MonoBehaviour> awakeQueue = new List<MonoBehaviour>();
		private static readonly List<WWW> requests = new List<WWW>();
		private static readonly Queue<string[]> messages = new Queue<string[]>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static bool loading;
		private static int frame;
		private static GameObject tapTarget;
		private static int tapFrame = -10;
		/** Steps from the touch's Began to its Ended (1 for a tap) and its fingers (1 for a tap, 2 for a pinch). */
		private static int touchSteps = 1;
		private static int fingers = 1;
		private static int backFrame = -10;
		private static bool quit;

		public static int frameCount { get { return frame; } }
		public static bool quitRequested { get { return quit; } }

		/** Forgets every object, the time, the input and the caches: a fresh start of the app. */
		public static void Reset()
		{
			roots.Clear();
			destroyQueue.Clear();
			awakeQueue.Clear();
			requests.Clear();
			messages.Clear();
			frame = 0;
			tapTarget = null;
			tapFrame = -10;
			backFrame = -10;
			quit = false;
			TouchScreenKeyboard.current = null;
			Directory.CreateDirectory(dataPath);
			PlayerPrefs.Reload();
			Resources.ClearCache();
			JavaPlugins.Reset();
		}

		/** Builds the objects of the scene: Awake runs once every object and component of the scene exists. */
		public static void LoadScene(Action build)
		{
			loading = true;
			try {
				build();
			} finally {
				loading = false;
			}
			List<MonoBehaviour> scripts = new List<MonoBehaviour>(awakeQueue);
			awakeQueue.Clear();
			foreach (MonoBehaviour script in scripts) {
				Placeholders.Fill(script);
			}
			foreach (MonoBehaviour script in scripts) {
				Awake(script);
			}
		}

		/** One frame: Start, Update, coroutines, animations, then the objects marked by Destroy go. */
		public static void Step()
		{
			frame++;
			CompleteRequests();
			for (int count = messages.Count; count > 0; count--) {
				string[] message = messages.Dequeue();
				GameObject target = Find(message[0]);
				if (target != null) {
					target.SendMessage(message[1], message[2]);
				}
			}
			List<Component> components = new List<Component>(AllComponents());
			foreach (Component component in components) {
				MonoBehaviour script = component as MonoBehaviour;
				if (script != null && IsRunning(script) && !script.started) {
					script.started = true;
					Invoke(script, "Start");
				}
			}
			foreach (Component component in components) {
				MonoBehaviour script = component as MonoBehaviour;
				if (script != null && IsRunning(script) && script.started) {
					Invoke(script, "Update");
				}
			}
			foreach (Component component in components) {
				MonoBehaviour script = component as MonoBehaviour;
				if (script != null && !script.destroyed) {
					foreach (Coroutine coroutine in script.coroutines.ToArray()) {
						AdvanceCoroutine(coroutine);
						if (coroutine.finished) {
							script.coroutines.Remove(coroutine);
						}
					}
				}
				if (component is Animation && !component.destroyed) {
					((Animation)component).Advance(FRAME_TIME);
				} else if (component is SmoothMoves.BoneAnimation && !component.destroyed) {
					((SmoothMoves.BoneAnimation)component).Advance(FRAME_TIME);
				}
			}
			DestroyMarked();
			if (frame > tapFrame + touchSteps) {
				tapTarget = null;
			}
		}

		/**
		 * Taps the object at the path: a touch Began on the next step and Ended on the one after.
		 * Of same-named objects at the path, the first whose collider is on (PATH#N: the N-th); false when there
		 * is none (the tap would reach nothing).
		 */
		public static bool Tap(string path)
		{
			GameObject target = FindNth(path, IsTappable);
			if (target == null) {
				return false;
			}
			tapTarget = target;
			tapFrame = frame + 1;
			touchSteps = 1;
			fingers = 1;
			return true;
		}

		/**
		 * Pinches out on the object at the path: two fingers on either side of its screen point touch on the
		 * next step, spread apart from PINCH_START_SPREAD to PINCH_END_SPREAD pixels over PINCH_STEPS steps, and
		 * lift on the last one. False when there is no such object or its collider is off (a placeholder
		 * answers its blank collider, as the prefab's gesture area would have one). PATH#N: the N-th such object.
		 */
		public static bool Pinch(string path)
		{
			GameObject target = FindNth(path, gameObject => gameObject.collider != null && gameObject.collider.enabled);
			if (target == null) {
				return false;
			}
			tapTarget = target;
			tapFrame = frame + 1;
			touchSteps = PINCH_STEPS;
			fingers = 2;
			return true;
		}

		/** Whether a tap at the path would reach an object now (Tap would not answer false). */
		public static bool CanTap(string path)
		{
			return FindNth(path, IsTappable) != null;
		}

		/** The path by which a tap reaches the object: its path, and #N when it is the N-th tappable object there. */
		public static string TapPathOf(GameObject gameObject)
		{
			string path = PathOf(gameObject);
			int number = 0;
			Find(path, candidate => IsTappable(candidate) && ++number > 0 && candidate == gameObject);
			return number > 1 ? path + "#" + number : path;
		}

		/** Presses the Android Back key: Input.GetKeyUp(KeyCode.Escape) is true on the next step. */
		public static void PressBack()
		{
			backFrame = frame + 1;
		}

		/** Types the text into the open software keyboard and closes it (done). */
		public static bool TypeText(string text)
		{
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.current;
			if (keyboard == null || keyboard.done) {
				return false;
			}
			keyboard.text = text;
			keyboard.done = true;
			return true;
		}

		/** The app goes to the background (true) or comes back (false): OnApplicationPause of every script. */
		public static void Pause(bool paused)
		{
			foreach (Component component in new List<Component>(AllComponents())) {
				if (component is MonoBehaviour) {
					MethodInfo method = FindMethod(component.GetType(), "OnApplicationPause");
					if (method != null) {
						method.Invoke(component, new object[] { paused });
					}
				}
			}
		}

		/** What a native plug-in does with UnitySendMessage: the message reaches the object at the next step. */
		public static void UnitySendMessage(string objectName, string methodName, string message)
		{
			messages.Enqueue(new string[] { objectName, methodName, message });
		}

		public static void Log(string line)
		{
			Console.WriteLine(line);
			Action<string> listeners = logged;
			if (listeners != null) {
				listeners(line);
			}
		}

		public static IEnumerable<Component> AllComponents()
		{
			foreach (GameObject root in roots.ToArray()) {
				if (!root.destroyed) {
					foreach (Component component in root.AllComponentsInChildren()) {
						yield return component;
					}
				}
			}
		}

		/** The path of an object as GameObject.Find takes it ("Layers/Layer5/Button(Clone)"). */
		public static string PathOf(GameObject gameObject)
		{
			Transform parent = gameObject.transform.parent;
			return parent == null ? gameObject.name : PathOf(parent.gameObject) + "/" + gameObject.name;
		}

		internal static IEnumerable<GameObject> Roots()
		{
			return roots.ToArray();
		}

		internal static void AddRoot(GameObject gameObject)
		{
			roots.Add(gameObject);
		}

		internal static void RemoveRoot(GameObject gameObject)
		{
			roots.Remove(gameObject);
		}

		internal static GameObject Find(string name)
		{
			return Find(name, null);
		}

		/** Of the objects of the same name at the path, the first that accept takes (null: any). */
		private static GameObject Find(string name, Func<GameObject, bool> accept)
		{
			if (name.Contains("/")) {
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject root in roots) {
					if (!root.destroyed && root.name == parts[0]) {
						GameObject found = Descend(root, parts, 1, accept);
						if (found != null) {
							return found;
						}
					}
				}
				return null;
			}
			foreach (GameObject root in roots) {
				GameObject found = Search(root, name, accept);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/** Of the objects at the path that accept takes, the N-th for "PATH#N", the first for "PATH". */
		private static GameObject FindNth(string path, Func<GameObject, bool> accept)
		{
			int hash = path.LastIndexOf('#');
			int number;
			if (hash < 0 || !int.TryParse(path.Substring(hash + 1), out number)) {
				return Find(path, accept);
			}
			return Find(path.Substring(0, hash), gameObject => accept(gameObject) && --number == 0);
		}

		private static bool IsTappable(GameObject gameObject)
		{
			Collider collider = (Collider)gameObject.GetComponent(typeof(Collider));
			return collider != null && collider.enabled;
		}

		private static GameObject Descend(GameObject current, string[] parts, int index, Func<GameObject, bool> accept)
		{
			if (index == parts.Length) {
				return accept == null || accept(current) ? current : null;
			}
			foreach (Transform child in current.transform.children) {
				if (!child.destroyed && child.gameObject.name == parts[index]) {
					GameObject found = Descend(child.gameObject, parts, index + 1, accept);
					if (found != null) {
						return found;
					}
				}
			}
			return null;
		}

		private static GameObject Search(GameObject current, string name, Func<GameObject, bool> accept)
		{
			if (current.destroyed) {
				return null;
			}
			if (current.name == name && (accept == null || accept(current))) {
				return current;
			}
			foreach (Transform child in current.transform.children) {
				GameObject found = Search(child.gameObject, name, accept);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		internal static void Awake(MonoBehaviour script)
		{
			if (loading) {
				awakeQueue.Add(script);
			} else {
				Invoke(script, "Awake");
			}
		}

		internal static void MarkDestroy(Object obj)
		{
			if (!destroyQueue.Contains(obj)) {
				destroyQueue.Add(obj);
			}
		}

		private static void DestroyMarked()
		{
			while (destroyQueue.Count > 0) {
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (obj.destroyed) {
					continue;
				}
				if (obj is GameObject) {
					GameObject gameObject = (GameObject)obj;
					Transform parent = gameObject.transform.parent;
					if (parent != null) {
						parent.children.Remove(gameObject.transform);
					} else {
						roots.Remove(gameObject);
					}
					DestroyTree(gameObject);
				} else if (obj is Component) {
					Component component = (Component)obj;
					component.gameObject.components.Remove(component);
					DestroyComponent(component);
				} else {
					obj.destroyed = true;
				}
			}
		}

		private static void DestroyTree(GameObject gameObject)
		{
			gameObject.destroyed = true;
			foreach (Component component in gameObject.components.ToArray()) {
				DestroyComponent(component);
			}
			foreach (Transform child in gameObject.transform.children.ToArray()) {
				DestroyTree(child.gameObject);
			}
		}

		private static void DestroyComponent(Component component)
		{
			if (component.destroyed) {
				return;
			}
			component.destroyed = true;
			if (component is MonoBehaviour) {
				Invoke((MonoBehaviour)component, "OnDestroy");
			}
		}

		private static bool IsRunning(MonoBehaviour script)
		{
			return !script.destroyed && script.enabled && !script.gameObject.destroyed;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo method;
			if (!methods.TryGetValue(key, out method)) {
				for (Type t = type; t != null && method == null; t = t.BaseType) {
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (candidate.Name == name && candidate.GetParameters().Length <= 1) {
							method = candidate;
							break;
						}
					}
				}
				methods[key] = method;
			}
			return method;
		}

		private static void Invoke(MonoBehaviour script, string name)
		{
			MethodInfo method = FindMethod(script.GetType(), name);
			if (method == null || method.GetParameters().Length != 0) {
				return;
			}
			try {
				method.Invoke(script, null);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}

		/** Runs a coroutine up to its next yield, unless what it waits for is not done yet. */
		internal static void AdvanceCoroutine(Coroutine coroutine)
		{
			while (!coroutine.finished) {
				if (coroutine.waitingFor != null) {
					if (!IsDone(coroutine.waitingFor)) {
						return;
					}
					coroutine.waitingFor = null;
				}
				IEnumerator routine = coroutine.routines.Peek();
				bool hasNext;
				try {
					hasNext = routine.MoveNext();
				} catch (Exception e) {
					Debug.LogError(e);
					hasNext = false;
				}
				if (!hasNext) {
					coroutine.routines.Pop();
					coroutine.finished = coroutine.routines.Count == 0;
					continue;
				}
				object current = routine.Current;
				if (current is IEnumerator) {
					coroutine.routines.Push((IEnumerator)current);
					continue;
				}
				coroutine.waitingFor = current is WWW || current is AsyncOperation || current is Coroutine ? current : null;
				return;
			}
		}

		private static bool IsDone(object waitingFor)
		{
			if (waitingFor is WWW) {
				return ((WWW)waitingFor).isDone;
			}
			if (waitingFor is AsyncOperation) {
				return ((AsyncOperation)waitingFor).isDone;
			}
			return ((Coroutine)waitingFor).finished;
		}

		internal static void AddRequest(WWW request)
		{
			requests.Add(request);
		}

		private static void CompleteRequests()
		{
			foreach (WWW request in requests.ToArray()) {
				request.Complete(REQUEST_TIMEOUT_MILLISECONDS);
			}
			requests.Clear();
		}

		/** The fingers on the screen in this step: none, the one of a tap or the two of a pinch. */
		internal static Touch[] CurrentTouches()
		{
			if (tapTarget == null || frame < tapFrame || frame > tapFrame + touchSteps) {
				return new Touch[0];
			}
			TouchPhase phase = frame == tapFrame ? TouchPhase.Began : frame == tapFrame + touchSteps ? TouchPhase.Ended : TouchPhase.Moved;
			Vector2 center = ScreenPoint(tapTarget.transform.position);
			Touch[] touches = new Touch[fingers];
			float spread = fingers == 1 ? 0f : Mathf.Lerp(PINCH_START_SPREAD, PINCH_END_SPREAD, (frame - tapFrame) / (float)touchSteps);
			for (int i = 0; i < fingers; i++) {
				touches[i].position = new Vector2(center.x + (i == 0 ? -spread : spread) / 2f, center.y);
				touches[i].phase = phase;
			}
			return touches;
		}

		internal static GameObject TapTarget()
		{
			return CurrentTouches().Length == 0 || tapTarget.destroyed ? null : tapTarget;
		}

		internal static bool IsBackReleased()
		{
			return frame == backFrame;
		}

		internal static void RequestQuit()
		{
			quit = true;
		}

		private static Vector2 ScreenPoint(Vector3 world)
		{
			Camera camera = Camera.main;
			if (camera == null) {
				return new Vector2(world.x, world.y);
			}
			Vector3 center = camera.transform.position;
			float unitsPerPixel = camera.orthographicSize > 0f ? camera.orthographicSize * 2f / screenHeight : 1f;
			return new Vector2((world.x - center.x) / unitsPerPixel + screenWidth / 2f, (world.y - center.y) / unitsPerPixel + screenHeight / 2f);
		}
	}
}
