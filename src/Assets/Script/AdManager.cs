/*
 * Shows an exit ad dialog whose content comes from one of several locally stored asset bundles,
 * and forwards banner and icon ad visibility to the Android activity through Java calls. Init must
 * run first: it checks that every bundle file exists and picks a random starting ad. ShowExitAd
 * starts an asynchronous bundle load. Update then moves a small state machine along: it builds the
 * dialog when the load completes, and destroys the dialog after the close button has been pressed
 * and the dialog reports closed. Both ad buttons route through one shared handler.
 */
using UnityEngine;

public class AdManager : MonoBehaviour
{

	public const int EXIT_AD_DISP_PERCENT = 100;

	public GameObject eixtAdDialogPrefab;
	public Transform exitAdDialogParent;
	public SoundManager soundManager;

	/// <summary>
	/// Each name is used both as a local file name and as the asset name loaded from inside that
	/// file's bundle.
	/// </summary>
	private string[] exitAdNames = new string[]{
		"ExitAd_1",
		"ExitAd_4",
		"ExitAd_5",
		"ExitAd_6"
	};

	private AssetBundleCreateRequest assetBundleCreateRequest;
	private ExitAdDialog eixtAdDialog;
	private ExitAd currentAd;
	private int exitAdIndex;
	private bool existExtiAdData;
	private State state;
	private bool initFlg = false;

	public bool IsShownExitAd()
	{
		if (initFlg == false) {
			return false;
		}
		return state != State.CLOSED;
	}

	public string[] GetExitAdNames()
	{
		return exitAdNames;
	}

	public void Init()
	{
		// Every Android call creates its own Java wrappers and disposes them right away. The
		// editor has no Android activity, so it skips the call.
		if (!Application.isEditor) {
			var adManegerProxy = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity = adManegerProxy.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("initAd");
			activity.Dispose();
			adManegerProxy.Dispose();
		}

		state = State.CLOSED;
		existExtiAdData = true;

		// If any one bundle file is missing, exit ads are disabled entirely and ShowExitAd returns
		// without doing anything.
		foreach (var adName in exitAdNames) {
			if (!Utils.IsExistLocalFile(adName, true)) {
				existExtiAdData = false;
				break;
			}
		}

		if (existExtiAdData) {
			// With four names, the starting index is 0 to 3.
			exitAdIndex = Utils.random.Next(exitAdNames.Length);
		}

		initFlg = true;
	}

	public void setBannerAdVisivliry(bool visivlity)
	{
		if (!Application.isEditor) {
			var adManegerProxy = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity = adManegerProxy.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("setBannerAdVisivliry", visivlity);
			activity.Dispose();
			adManegerProxy.Dispose();
		}
	}

	public void setTopIconAdVisivliry(bool visivlity)
	{
		if (!Application.isEditor) {
			var aspectRatio = (float)Screen.height / (float)Screen.width;
			// The call is made only when height/width is at least 1.775. For example, 1920x1080
			// gives 1.777 and calls through, while 1280x800 gives 1.6 and does nothing.
			if (1.775f <= aspectRatio) {						// 9:16以上はTopアイコンを表示しない
				var adManegerProxy = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				var activity = adManegerProxy.GetStatic<AndroidJavaObject>("currentActivity");
				activity.Call("setTopIconAdVisivliry", visivlity);
				activity.Dispose();
				adManegerProxy.Dispose();
			}
		}
	}

	public void setBottomIconAdVisivliry(bool visivlity)
	{
		if (!Application.isEditor) {
			var adManegerProxy = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity = adManegerProxy.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("setBottomIconAdVisivliry", visivlity);
			activity.Dispose();
			adManegerProxy.Dispose();
		}
	}

	/// <summary>
	/// Returns at once if Init was never called, because existExtiAdData starts false. The file is
	/// read synchronously, but the bundle is created asynchronously and finished in Update.
	/// </summary>
	public void ShowExitAd()
	{
		if (!existExtiAdData) {
			return;
		}
		var dataByte = Utils.LoadLocalFile(exitAdNames[exitAdIndex]);
		assetBundleCreateRequest = AssetBundle.CreateFromMemory(dataByte);
		state = State.OPEN;
	}

	void HideExitAd()
	{
		soundManager.PlaySeVo(SeVoId.SE_OK, false);
		eixtAdDialog.Close();
		state = State.CLOSE;
	}

	void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		switch ((Button)buttonObject.id) {
		case Button.AD:
			switch (touchEvent) {
			case ButtonObject.TouchEvent.ENDED:
				// Tapping the ad opens its URL but leaves the dialog open.
				Utils.OpenURL(currentAd.GetURL());
				break;
			default:
				break;
			}
			break;

		case Button.CLOSE:
			switch (touchEvent) {
			case ButtonObject.TouchEvent.ENDED:
				HideExitAd();
				break;
			default:
				break;
			}
			break;

		default:
			break;
		}
	}

	void Update()
	{
		if (initFlg == false) {
			return;
		}

		switch (state) {
		case State.OPEN:
			// Polled every frame until the asynchronous bundle creation completes.
			if (assetBundleCreateRequest.isDone) {
				eixtAdDialog = Utils.InstantiatePrefab(eixtAdDialogPrefab, exitAdDialogParent).GetComponent<ExitAdDialog>();
				currentAd = Utils.InstantiatePrefabComponent<ExitAd>(assetBundleCreateRequest.assetBundle.Load(exitAdNames[exitAdIndex]), eixtAdDialog.adParent);
				// Passing false frees the bundle data but keeps the objects already loaded from
				// it, so the instantiated ad stays intact.
				assetBundleCreateRequest.assetBundle.Unload(false);

				currentAd.buttonObject.id = (int)Button.AD;
				currentAd.buttonObject.RegisterEventHandler(ButtonEventHandler);

				eixtAdDialog.closeButton.id = (int)Button.CLOSE;
				eixtAdDialog.closeButton.RegisterEventHandler(ButtonEventHandler);

				eixtAdDialog.Open();
				// Rotates to the next ad for the following show. With four names, index 3 wraps to
				// 0.
				exitAdIndex = (exitAdIndex + 1) % exitAdNames.Length;

				state = State.OPENED;
			}
			break;

		case State.CLOSE:
			// The dialog is destroyed only after it reports closed, and only then does the state
			// return to CLOSED.
			if (eixtAdDialog.IsClosed()) {
				Utils.Destroy(eixtAdDialog);
				eixtAdDialog = null;
				currentAd = null;
				state = State.CLOSED;
			}
			break;
		}
	}

	private enum Button
	{
		AD,
		CLOSE
	}

	/// <summary>
	/// The states cycle OPEN, OPENED, CLOSE, CLOSED. IsShownExitAd reports true in the first three.
	/// </summary>
	private enum State
	{
		OPEN,
		OPENED,
		CLOSE,
		CLOSED
	}
}
