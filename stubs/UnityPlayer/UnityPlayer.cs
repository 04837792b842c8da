// Stand-in of the Unity player on the device (the host's part). It builds the root objects that the game's
// Unity scene held, each with the game's own component and the Inspector references between them, then
// steps the engine, feeds it taps by object path, and prints each scene change and each state change of
// the current scene. The host program and the tests both run the game through this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

public class UnityPlayer
{
	public const int REQUIRE_WIDTH = 640;
	public const int REQUIRE_HEIGHT = 960;
	public const int LAYER_NUM = 24;
	/** Steps that a script's tap waits at most for its object to be tappable and the scene to read taps (10 s). */
	public const int TAP_WAIT_FRAMES = 300;
	/** Length of the main menu's slide (seconds). */
	public const float MENU_SLIDE_TIME = 0.3f;

	/** The host names that the code's URLs name: all go to the server given to Boot. */
	private static readonly string[] SERVER_HOSTS = { "game-server.example", "dev.game-server.example", "adserver.example", "dev.adserver.example" };

	/** The managers of the game's scene, each on an object of its own name. */
	private static readonly Type[] MANAGER_TYPES = {
		typeof(DataManager), typeof(InputManager), typeof(SceneManager), typeof(SoundManager), typeof(NetworkManager),
		typeof(AdManager), typeof(ExitAdAPIManager), typeof(PurchaseManager), typeof(SNSManager), typeof(ExchangerManager),
		typeof(HintBannerManager), typeof(ErrorDialog)
	};

	/** Scripts that the project's prefabs carried where the game asks a prefab for a base class and casts. */
	private static readonly Dictionary<string, Type> PREFAB_SCRIPTS = new Dictionary<string, Type> {
		{ "ItemBoxPage.itemButtonPrefab", typeof(ItemBoxPageButton) },
		{ "ItemBoxPage.oyajiButtonPrefab", typeof(ItemBoxPageOyajiButton) }
	};

	/** Values that the project's prefabs held where the game's code needs more than a blank 0: a page is a screen wide. */
	private static readonly Dictionary<string, object> PREFAB_VALUES = new Dictionary<string, object> {
		{ "PageScrollObject.pageSize", (float)REQUIRE_WIDTH }
	};

	/** Parts of the project's prefabs that held others: the main menu's buttons are in its top menu and its submenus. */
	private static readonly Dictionary<string, string> PREFAB_PARENTS = new Dictionary<string, string> {
		{ "MainMenu.mainButton", "MainMenu.topMenu" },
		{ "MainMenu.doctorButton", "MainMenu.topMenu" },
		{ "MainMenu.bookShelfButton", "MainMenu.topMenu" },
		{ "MainMenu.otherButton", "MainMenu.topMenu" },
		{ "MainMenu.laboratoryButton", "MainMenu.doctorMenu" },
		{ "MainMenu.questButton", "MainMenu.doctorMenu" },
		{ "MainMenu.guideButton", "MainMenu.bookShelfMenu" },
		{ "MainMenu.diaryButton", "MainMenu.bookShelfMenu" },
		{ "MainMenu.helpButton", "MainMenu.bookShelfMenu" },
		{ "MainMenu.soundButton", "MainMenu.otherMenu" },
		{ "MainMenu.codeButton", "MainMenu.otherMenu" },
		{ "MainMenu.titleButton", "MainMenu.otherMenu" },
		{ "MainMenu.gamefeatButton", "MainMenu.otherMenu" }
	};

	private static readonly FieldInfo CURRENT_SCENE = typeof(SceneManager).GetField("currentScene", BindingFlags.Instance | BindingFlags.NonPublic);
	private static readonly FieldInfo DEBUG_STATE = typeof(AbstractScene).GetField("debugState", BindingFlags.Instance | BindingFlags.NonPublic);
	private static readonly FieldInfo STATE = typeof(AbstractScene).GetField("state", BindingFlags.Instance | BindingFlags.NonPublic);
	private static readonly FieldInfo WAIT_QUEUE = typeof(AbstractScene).GetField("waitQueue", BindingFlags.Instance | BindingFlags.NonPublic);

	/** Whether each step lasts 1/30 s of real time, as on the device: the game's own clocks are real time. */
	public bool realTime;

	private SceneManager sceneManager;
	private AbstractScene lastScene;
	private string lastState;
	private DateTime nextFrameTime;

	/**
	 * Starts the app: the data folder, where the code's server host names go ("127.0.0.1:PORT"), and the
	 * first scene (null: the game's own first scene).
	 */
	public void Boot(string dataPath, string server, AbstractScene firstScene)
	{
		Engine.dataPath = Path.GetFullPath(dataPath);
		Engine.hostMap.Clear();
		foreach (string host in SERVER_HOSTS) {
			Engine.hostMap[host] = server;
		}
		foreach (KeyValuePair<string, Type> prefabScript in PREFAB_SCRIPTS) {
			Engine.prefabScripts[prefabScript.Key] = prefabScript.Value;
		}
		foreach (KeyValuePair<string, object> prefabValue in PREFAB_VALUES) {
			Engine.prefabValues[prefabValue.Key] = prefabValue.Value;
		}
		foreach (KeyValuePair<string, string> prefabParent in PREFAB_PARENTS) {
			Engine.prefabParents[prefabParent.Key] = prefabParent.Value;
		}
		Engine.prefabClips["MainMenu.animation"] = MenuSlideClip();
		Engine.Reset();
		lastScene = null;
		lastState = null;
		Engine.LoadScene(delegate {
			GameObject screen = new GameObject("GameScreen");
			Camera camera = screen.AddComponent<Camera>();
			camera.tag = "MainCamera";
			GameScreen gameScreen = screen.AddComponent<GameScreen>();
			gameScreen.camera_ = camera;
			gameScreen.requireWidth = REQUIRE_WIDTH;
			gameScreen.requireHeight = REQUIRE_HEIGHT;

			List<Component> managers = new List<Component>();
			managers.Add(gameScreen);
			foreach (Type type in MANAGER_TYPES) {
				managers.Add(new GameObject(type.Name).AddComponent(type));
			}
			GameObject layers = new GameObject("Layers");
			for (int i = 1; i <= LAYER_NUM; i++) {
				new GameObject("Layer" + i).transform.parent = layers.transform;
			}
			Wire(managers);
			sceneManager = (SceneManager)managers.Find(m => m is SceneManager);
			sceneManager.firstScene = firstScene;
		});
		// as the scene held them: the hint banner hidden until MainScene shows it, no error dialog's button until SetError makes one
		HintBannerManager hintBannerManager = Utils.GetHintBannerManager();
		hintBannerManager.buttonObject.collider.enabled = false;
		hintBannerManager.base_.enabled = false;
		GameObject.Find("ErrorDialog").GetComponent<ErrorDialog>().button.collider.enabled = false;
	}

	/**
	 * The main menu's slide: played forward when a submenu opens, its end tells the menu to turn the submenu's
	 * buttons on; played backwards when it closes, its start tells the menu to turn the top buttons on again.
	 */
	private static AnimationClip MenuSlideClip()
	{
		AnimationClip clip = new AnimationClip();
		clip.name = "slide";
		clip.SetCurve(string.Empty, typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, 0f, MENU_SLIDE_TIME, REQUIRE_WIDTH));
		AnimationEvent slideIn = new AnimationEvent();
		slideIn.time = 0f;
		slideIn.functionName = "OnSlideInAnimationEnd";
		clip.AddEvent(slideIn);
		AnimationEvent slideOut = new AnimationEvent();
		slideOut.time = MENU_SLIDE_TIME;
		slideOut.functionName = "OnSlideOutAnimationEnd";
		clip.AddEvent(slideOut);
		return clip;
	}

	/** The Inspector references of the scene: a field of a manager's type refers to that manager. */
	private static void Wire(List<Component> managers)
	{
		foreach (Component component in managers) {
			foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				Component target = managers.Find(m => m.GetType() == field.FieldType);
				if (target != null && field.GetValue(component) == null) {
					field.SetValue(component, target);
				}
			}
		}
	}

	public AbstractScene currentScene {
		get { return (AbstractScene)CURRENT_SCENE.GetValue(sceneManager); }
	}

	/** The state of the current scene, as the scene writes it for debugging (a scene that writes none: the state it is in). */
	public string currentState {
		get {
			AbstractScene scene = currentScene;
			if (scene == null) {
				return null;
			}
			string state = (string)DEBUG_STATE.GetValue(scene);
			if (string.IsNullOrEmpty(state) && STATE.GetValue(scene) != null) {
				state = STATE.GetValue(scene).ToString();
			}
			return state;
		}
	}

	/** Whether the current scene waits for a fade or a dialog to finish (meanwhile its Proc, which reads taps, does not run). */
	public bool isWaiting {
		get {
			if (currentScene == null) {
				return false;
			}
			foreach (IWaitable waitable in (Queue<IWaitable>)WAIT_QUEUE.GetValue(currentScene)) {
				if (waitable.IsWaiting()) {
					return true;
				}
			}
			return false;
		}
	}

	/** One frame; prints a scene change or a state change of the current scene. */
	public void Step()
	{
		if (realTime) {
			TimeSpan wait = nextFrameTime - DateTime.UtcNow;
			if (wait > TimeSpan.Zero) {
				Thread.Sleep(wait);
			}
			nextFrameTime = DateTime.UtcNow.AddSeconds(Engine.FRAME_TIME);
		}
		Engine.Step();
		AbstractScene scene = currentScene;
		if (scene != lastScene) {
			lastScene = scene;
			Engine.Log("[scene] " + scene.GetType().Name);
		}
		string state = currentState;
		if (state != lastState) {
			lastState = state;
			if (!string.IsNullOrEmpty(state)) {
				Engine.Log("[state] " + scene.GetType().Name + " " + state);
			}
		}
	}

	public void Step(int frames)
	{
		for (int i = 0; i < frames && !Engine.quitRequested; i++) {
			Step();
		}
	}

	/**
	 * Steps until the object at the path can be tapped (an object there has its collider on) and the scene reads
	 * taps (waits for no fade or dialog, and its scene and state are those of the step before: a new scene's INIT
	 * and a state it passes through read none), and a step more, as a player taps once the screen has settled (the
	 * game ignores a touch that begins on the step right after one ended); false after maxFrames.
	 */
	public bool WaitUntilTappable(string path, int maxFrames)
	{
		int readySteps = 0;
		AbstractScene scene = currentScene;
		string state = currentState;
		for (int i = 0; ; i++) {
			bool settled = currentScene == scene && currentState == state;
			scene = currentScene;
			state = currentState;
			readySteps = settled && Engine.CanTap(path) && !isWaiting ? readySteps + 1 : 0;
			if (readySteps > 1) {
				return true;
			}
			if (i >= maxFrames || Engine.quitRequested) {
				return false;
			}
			Step();
		}
	}

	/** Taps the object at the path (PATH#N: the N-th tappable one there): the touch begins on one step and ends on the next. */
	public bool Tap(string path)
	{
		if (!Engine.Tap(path)) {
			Engine.Log("[host] nothing to tap at " + path + " (no such object, or its collider is off)");
			return false;
		}
		Engine.Log("[host] tap " + path);
		Step(2);
		return true;
	}

	/** Pinches out on the object at the path with two fingers: they touch, spread apart over some steps and lift. */
	public bool Pinch(string path)
	{
		if (!Engine.Pinch(path)) {
			Engine.Log("[host] nothing to pinch at " + path + " (no such object, or its collider is off)");
			return false;
		}
		Engine.Log("[host] pinch " + path);
		Step(Engine.PINCH_STEPS + 1);
		return true;
	}

	/** Presses the Android Back key. */
	public void Back()
	{
		Engine.PressBack();
		Step();
	}

	/** Types into the open software keyboard. */
	public bool Type(string text)
	{
		if (!Engine.TypeText(text)) {
			Engine.Log("[host] no keyboard is open");
			return false;
		}
		Engine.Log("[host] type " + text);
		Step();
		return true;
	}

	/** The paths of the buttons that a tap can reach now (enabled collider), in the form that reaches each (PATH#N). */
	public List<string> ButtonPaths()
	{
		List<string> paths = new List<string>();
		foreach (Component component in Engine.AllComponents()) {
			if (component is ButtonObject) {
				Collider collider = (Collider)component.GetComponent(typeof(Collider));
				if (collider != null && collider.enabled) {
					paths.Add(Engine.TapPathOf(component.gameObject));
				}
			}
		}
		return paths;
	}

	/**
	 * Runs a script: one command a line: `wait N` (steps), `tap PATH` (first waits, TAP_WAIT_FRAMES at most,
	 * until it can be tapped), `pinch PATH`, `back`, `type TEXT`, `list`, `texts [PATH]`, `quit`.
	 * Lines starting with # are comments.
	 */
	public void Run(IEnumerable<string> lines)
	{
		foreach (string raw in lines) {
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			if (Engine.quitRequested) {
				return;
			}
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string argument = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
			switch (command) {
			case "wait":
				Step(int.Parse(argument));
				break;
			case "tap":
				WaitUntilTappable(argument, TAP_WAIT_FRAMES);
				Tap(argument);
				break;
			case "pinch":
				Pinch(argument);
				break;
			case "back":
				Back();
				break;
			case "type":
				Type(argument);
				break;
			case "list":
				foreach (string path in ButtonPaths()) {
					Engine.Log("[list] " + path);
				}
				break;
			case "texts":
				GameObject root = GameObject.Find(argument.Length == 0 ? "Layers" : argument);
				foreach (TextMesh textMesh in root == null ? new TextMesh[0] : root.GetComponentsInChildren<TextMesh>()) {
					if (textMesh.renderer == null || textMesh.renderer.enabled) {
						Engine.Log("[text] " + Engine.PathOf(textMesh.gameObject) + " " + textMesh.text);
					}
				}
				break;
			case "quit":
				return;
			default:
				Engine.Log("[host] unknown command: " + line);
				break;
			}
		}
	}
}
