/*
 * Sends framed binary requests to the servlet with Unity's WWW and checks them each frame in
 * Update, turning the reply into a State. ConnectStart starts the main request. The current client
 * writes its body and reads its tagged reply, while the manager handles the transaction id, server
 * error and maintenance tags itself. A separate KPI request can run alongside, with the manager
 * acting as its own client, and it never changes state. The same object also creates and destroys
 * the connecting animation and the download gauge under one parent.
 */
using System;
using System.IO;
using UnityEngine;

/**
 * 通信管理クラス.
 * サーブレットへのリクエストを1つずつ送り、レスポンスの読み書きを通信クライアント（INetworkClient）に依頼します。
 * 通信中アニメーションとダウンロードゲージの表示も行います。
 */
public class NetworkManager : MonoBehaviour, INetworkClient
{
	/**
	 * 通信の状態.
	 * 通信が成功して終わるとNONEに戻ります。
	 */
	public enum State
	{
		NONE,
		CONNECTING,
		MAINTENANCE,
		ERROR
	}

	public FadeObject fadeObject;
	public GameObject networkAnimePrefab;
	public GameObject downloadGagePrefab;
	public Transform networkAnimeParent;

	/// <summary>
	/// Only Update moves this out of CONNECTING, once the main request finishes.
	/// </summary>
	private State _state;
	private INetworkClient client;
	/// <summary>
	/// Set by ConnectStart; Update disposes it and sets it back to null when it finishes.
	/// </summary>
	private WWW www;
	private WWW kpiWww;
	/// <summary>
	/// Last transaction id read from any reply, kept across replies and added to server error logs.
	/// </summary>
	private string transactionId;
	/// <summary>
	/// Null until a maintenance reply arrives; each later maintenance reply replaces it.
	/// </summary>
	private string[] messages;
	private GameObject networkAnime;
	private DownloadGage downloadGage;

	public State state {
		get { return _state; }
	}

	/**
	 * 通信クライアントを設定します.
	 * @param client リクエストの書き込みとレスポンスの読み込みを行うクライアント（nullで解除）
	 */
	public void SetClient(INetworkClient client)
	{
		// The client is used twice, once when ConnectStart writes the body and again when Update
		// reads the reply, so changing it in between hands the reply to a different client.
		this.client = client;
	}

	/**
	 * 通信を開始します.
	 * 状態はすぐにCONNECTINGになり、終わるとNONE（成功）、MAINTENANCE、ERRORのどれかになります。
	 * @param requestCommand リクエストプロトコル
	 */
	public void ConnectStart(int requestCommand)
	{
		_state = State.CONNECTING;
		www = new WWW(ServletConst.SERVLET, CreateRequest(requestCommand, client));
	}

	/**
	 * メンテナンス中のメッセージを取得します.
	 */
	public string[] GetMessages()
	{
		return messages;
	}

	/**
	 * KPI（セーブID）を送信します.
	 * 結果は待たず、他の通信の状態やクライアントには影響しません。
	 */
	public void SendKPI()
	{
		// Passes this manager as the client, so the body carries the user id and any reply tag
		// beyond the common ones counts as a failure.
		kpiWww = new WWW(ServletConst.SERVLET, CreateRequest(ServletConst.REQCMD_SEND_KPI, this));
	}

	/**
	 * 通信中アニメーションを表示します.
	 */
	public void StartNetworkAnime()
	{
		// Removing the old animation first keeps repeated calls to at most one instance.
		FinishNetworkAnime();
		networkAnime = Utils.InstantiatePrefab(networkAnimePrefab, networkAnimeParent);
	}

	/**
	 * 通信中アニメーションを終了します.
	 */
	public void FinishNetworkAnime()
	{
		if (networkAnime != null) {
			Utils.Destroy(networkAnime);
			networkAnime = null;
		}
	}

	/**
	 * ダウンロードゲージを作成します.
	 */
	public void CreateDownloadGage()
	{
		// Same rule as the animation: at most one gauge exists, and a new one starts at 0.
		DestroyDownloadGage();
		downloadGage = Utils.InstantiatePrefabComponent<DownloadGage>(downloadGagePrefab, networkAnimeParent);
		downloadGage.parcentage.SetNumber(0);
	}

	/**
	 * ダウンロードゲージを設定します.
	 * @param percent 進み具合（0～100）
	 */
	public void SetDownloadGage(int percent)
	{
		downloadGage.parcentage.SetNumber(percent);
	}

	/**
	 * ダウンロードゲージを破棄します.
	 */
	public void DestroyDownloadGage()
	{
		if (downloadGage != null) {
			Utils.Destroy(downloadGage);
			downloadGage = null;
		}
	}

	private void Update()
	{
		// The state check comes first because www is only non-null while CONNECTING.
		if (_state == State.CONNECTING && www.isDone) {
			// A transport error wins over the body; otherwise the parsed reply decides NONE,
			// MAINTENANCE or ERROR.
			_state = www.error != null ? State.ERROR : ReadResponse(www.bytes, client);
			if (www.error != null) {
				Debug.LogError(www.error);
			}
			www.Dispose();
			www = null;
		}

		// A KPI result is only logged; it never touches _state or the main client.
		if (kpiWww != null && kpiWww.isDone) {
			if (kpiWww.error != null || ReadResponse(kpiWww.bytes, this) != State.NONE) {
				Debug.LogWarning("KPI not sent");
			}
			kpiWww.Dispose();
			kpiWww = null;
		}
	}

	/**
	 * リクエストを作成します.
	 * REQUEST_START、プロトコルバージョン、リクエストプロトコル、クライアントの書き込み、REQUEST_ENDの順です。
	 */
	private byte[] CreateRequest(int requestCommand, INetworkClient client)
	{
		// With a null client the frame is exactly four ints: start marker, protocol version,
		// command and end marker.
		MemoryStream ms = new MemoryStream();
		DataOutputStream dout = new DataOutputStream(ms);
		dout.WriteInt(ServletConst.REQUEST_START, true);
		dout.WriteInt(ServletConst.PROTOCOL_VERSION, true);
		dout.WriteInt(requestCommand, true);
		if (client != null) {
			client.Write(requestCommand, dout);
		}
		dout.WriteInt(ServletConst.REQUEST_END, true);
		return ms.ToArray();
	}

	/**
	 * レスポンスを読み込みます.
	 * 処理ID、サーバーエラー、メンテナンスはここで扱い、それ以外のタグはクライアントに読み込みを依頼します。
	 * @return 読み込み後の状態
	 */
	private State ReadResponse(byte[] data, INetworkClient client)
	{
		try {
			DataInputStream din = new DataInputStream(new MemoryStream(data));
			// A reply that does not open with RESPONSE_START is rejected before any tag is read.
			if (din.ReadInt(true) != ServletConst.RESPONSE_START) {
				return State.ERROR;
			}
			// Tags carry no count, so reading continues until an end, error or maintenance tag
			// returns.
			while (true) {
				int responseTag = din.ReadInt(true);
				switch (responseTag) {
				case ServletConst.RESPONSE_END:
					return State.NONE;

				case ServletConst.RESTAG_TRANSACTION_ID:
					transactionId = din.ReadUTF8(true);
					break;

				case ServletConst.RESTAG_SERVER_ERROR:
					Debug.LogError("server error " + din.ReadInt(true) + " (" + transactionId + ")");
					return State.ERROR;

				case ServletConst.RESTAG_SERVER_MAINTENANCE:
					// Reads a count and then that many strings. It returns MAINTENANCE at once and
					// does not read the rest of the reply.
					messages = new string[din.ReadInt(true)];
					for (int i = 0; i < messages.Length; i++) {
						messages[i] = din.ReadUTF8(true);
					}
					return State.MAINTENANCE;

				default:
					// The manager cannot skip an unknown tag's payload. The client must consume it
					// and return true; a false result or a null client stops the reply as ERROR.
					if (client == null || !client.Read(responseTag, din)) {
						return State.ERROR;
					}
					break;
				}
			}
		} catch (Exception e) {
			// Failures while reading, such as a reply that ends early, become ERROR rather than
			// escaping Update.
			Debug.LogError(e);
			return State.ERROR;
		}
	}

	/**
	 * KPIのリクエストにセーブIDを書き込みます.
	 */
	void INetworkClient.Write(int requestCommand, DataOutputStream dout)
	{
		// The KPI body is just the user id taken from the saved game data.
		dout.WriteUTF8(Utils.GetDataManager().gameData.userId, true);
	}

	/**
	 * KPIのレスポンスには処理ID以外のタグはありません.
	 */
	bool INetworkClient.Read(int responseTag, DataInputStream din)
	{
		// Returning false makes any extra tag in a KPI reply count as not sent.
		return false;
	}
}
