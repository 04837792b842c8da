/*
 * Downloads an exit advertisement from a web API and shows it in a dialog. GetExitAd runs a
 * coroutine that reads an XML reply; when status is 1 it stores the link URL and label, then
 * starts a second coroutine that loads the ad image into a texture. networkState stays CONNECTING
 * across both downloads, becomes IDLE only once the image has loaded, and becomes ERROR at any
 * failing step. ShowExitAd and HideExitAd only request a state change; Update builds the dialog
 * from the stored label and texture, and later waits for it to finish closing before destroying it
 * and freeing that data.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class ExitAdAPIManager : MonoBehaviour {
	
	/// <summary>
	/// Values are assigned as ButtonObject ids so the single handler can tell the two dialog
	/// buttons apart.
	/// </summary>
	private enum Button {
		AD,
		CLOSE
	}
	
	/// <summary>
	/// OPEN and CLOSE are requests that Update acts on; OPENED and CLOSED are the states Update
	/// leaves behind.
	/// </summary>
	private enum DialogState {
		OPEN,
		OPENED,
		CLOSE,
		CLOSED
	}
	
	public GameObject eixtAdDialogPrefab = null;
	public Transform exitAdDialogParent = null;
	public SoundManager soundManager = null;
	
	private const string DEBUG_URL_FORMAT = "http://dev.adserver.example/api/getadsinfo?apid={0}&imgtype=2";
	private const string RELEASE_URL_FORMAT = "http://adserver.example/api/getadsinfo?apid={0}&imgtype=2";
	
	private string url = null;
	
	public enum NetworkState {
		IDLE,
		CONNECTING,
		ERROR
	}
	
	private NetworkState _networkState;
	public NetworkState networkState {
		get { return _networkState; }
	}
	
	private DialogState dialogState;
	
	private ExitAPIAdDialog eixtAdDialog;
	
	private string lnkurl;
	private string lnklabel;
	private Texture2D adTexture;
	
	/// <summary>
	/// True from ShowExitAd until Update has finished tearing down the closed dialog.
	/// </summary>
	public bool IsShownExitAd () {
		return dialogState != DialogState.CLOSED;
	}
	
	void Awake () {
		int adid = 8; // 本番用再生数ID
		url = string.Format(RELEASE_URL_FORMAT, adid);
		_networkState = NetworkState.IDLE;
		dialogState = DialogState.CLOSED;
	}
	
	public void GetExitAd () {
		_networkState = NetworkState.CONNECTING;
		StartCoroutine("GetAdInfo");
	}
	
	public void ShowExitAd () {
		dialogState = DialogState.OPEN;
	}
	
	private void HideExitAd () {
		soundManager.PlaySeVo(SeVoId.SE_OK);
		eixtAdDialog.Close();
		dialogState = DialogState.CLOSE;
	}
	
	/// <summary>
	/// Only a touch end acts: AD opens the stored link and leaves the dialog open, CLOSE starts
	/// closing it.
	/// </summary>
	private void ButtonEventHandler (ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent) {
		switch (touchEvent) {
		case ButtonObject.TouchEvent.ENDED: // タッチ終了イベント
			if (buttonObject.id == (int)Button.AD) {
				Utils.OpenURL(lnkurl);
			} else if (buttonObject.id == (int)Button.CLOSE) {
				HideExitAd();
			}
			break;
		}
	}

	void Update () {
		switch (dialogState) {
		case DialogState.OPEN:
			// The label and texture come from the last successful download; they are only filled
			// in once networkState returns to IDLE.
			eixtAdDialog = Utils.InstantiatePrefab(eixtAdDialogPrefab, exitAdDialogParent).GetComponent<ExitAPIAdDialog>();
			eixtAdDialog.label.SetText(lnklabel);
			eixtAdDialog.adMaterial.mainTexture = adTexture;
			eixtAdDialog.adButton.id = (int)Button.AD;
			eixtAdDialog.adButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			eixtAdDialog.closeButton.id = (int)Button.CLOSE;
			eixtAdDialog.closeButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			eixtAdDialog.Open();
			dialogState = DialogState.OPENED;
			break;
		case DialogState.CLOSE:
			// Polled every frame until the dialog's close finishes; only then are the dialog, link
			// data and downloaded texture released.
			if (eixtAdDialog.IsClosed()) {
				Utils.Destroy(eixtAdDialog);
				eixtAdDialog = null;
				lnkurl = null;
				lnklabel = null;
				Destroy(adTexture);
				adTexture = null;
				dialogState = DialogState.CLOSED;
			}
			break;
		}
	}
	
	private IEnumerator GetAdInfo () {
		WWW www = new WWW(url);
		yield return www;
		
		if (www.error != null) {
			_networkState = NetworkState.ERROR;
			//レスポンス エラー
			Debug.LogError(www.error);
		} else {
			try {
				XmlDocument xmlDocument = new XmlDocument();
				// A null resolver stops the parser from fetching any external resources referenced
				// by the reply.
				xmlDocument.XmlResolver = null;
				xmlDocument.LoadXml(www.text);
				XmlNode root = xmlDocument.SelectSingleNode("root");
				// A missing node throws a NullReferenceException and a non-numeric status throws a
				// FormatException; both are caught below and set ERROR.
				int status = int.Parse(root.SelectSingleNode("status").InnerText);
			
				//レスポンス 成功
				if (status == 1) {
					XmlNode adsinfo = root.SelectSingleNode("adsinfo");
					string imgurl = adsinfo.SelectSingleNode("imgurl").InnerText;
					lnkurl = adsinfo.SelectSingleNode("lnkurl").InnerText;
					lnklabel = adsinfo.SelectSingleNode("lnklabel").InnerText;
					// The state is left at CONNECTING here; _GetImage sets IDLE once the image has
					// arrived.
					GetImage(imgurl);
				} else {
					_networkState = NetworkState.ERROR;
					//レスポンス 失敗
				}
			} catch (System.Exception e) {
				_networkState = NetworkState.ERROR;
				//レスポンス 不正
				Debug.LogError(e);
			}
		}
		
		www.Dispose();
	}
	
	private void GetImage (string imgurl) {
		StartCoroutine("_GetImage", imgurl);
	}
	
	private IEnumerator _GetImage (string imgurl) {
		WWW www = new WWW(imgurl);
		yield return www;
		
		if (www.error != null) {
			_networkState = NetworkState.ERROR;
			//レスポンス エラー
			Debug.LogError(www.error);
		} else {
			// Starts as a 1x1 texture; LoadImage resizes it to the decoded image.
			adTexture = new Texture2D(1, 1);
			adTexture.LoadImage(www.bytes);
			_networkState = NetworkState.IDLE;
		}
		
		www.Dispose();
	}
}
