/*
 * Wraps static calls into an Android SNS plugin. Init, login and posting finish asynchronously and
 * report back through On* messages that set state. IsLoggedIn and SendLineMessage return the Java
 * result directly. Only Init passes the object name the plugin replies to.
 */
using UnityEngine;

/**
 * SNS管理クラス（Twitter・LINE）.
 * アプリのJava側のSNSプラグインを呼び出し、結果はプラグインからのメッセージ（UnitySendMessage）で受け取ります。
 */
public class SNSManager : MonoBehaviour
{
	/**
	 * Twitterの状態.
	 */
	public enum State
	{
		NONE,
		READY_TO_LOGIN,
		LOGIN_SUCCESSED,
		LOGIN_CANCELED,
		POSTING,
		POSTED,
		ERROR
	}

	private const string PLUGIN_CLASS = "jp.co.lanvivia.oyaji.SNSPlugin";
	private const string RESULT_SUCCESS = "SUCCESS";

	/// <summary>
	/// Set to NONE by Init and to POSTING by the post methods; every other value comes from plugin
	/// callbacks.
	/// </summary>
	private State _state;

	public State state {
		get { return _state; }
	}

	/**
	 * Twitterクライアントを初期化します.
	 * 準備ができるとREADY_TO_LOGINになります。
	 */
	public void Init()
	{
		_state = State.NONE;
		// The object name lets the plugin's messages reach this object's On* methods.
		CallPlugin("init", gameObject.name);
	}

	/**
	 * Twitterにログインします.
	 * LOGIN_SUCCESSEDかLOGIN_CANCELEDになります。
	 */
	public void LogIn()
	{
		// Leaves state unchanged until OnLogIn arrives.
		CallPlugin("logIn");
	}

	public void LogOut()
	{
		CallPlugin("logOut");
	}

	public bool IsLoggedIn()
	{
		return CallPlugin<bool>("isLoggedIn");
	}

	/**
	 * ツイートします.
	 * POSTINGのあと、POSTEDかERRORになります。
	 * @param text ツイートの文章
	 */
	public void Post(string text)
	{
		_state = State.POSTING;
		CallPlugin("post", text);
	}

	/**
	 * 画像つきでツイートします.
	 * @param text ツイートの文章
	 * @param png 画像（PNG）
	 */
	public void PostWithImage(string text, byte[] png)
	{
		_state = State.POSTING;
		// The PNG bytes are passed as a byte array argument to the Java method.
		CallPlugin("postWithImage", text, png);
	}

	/**
	 * LINEでメッセージを送ります.
	 * @param text メッセージ
	 * @return LINEがインストールされていなければfalse
	 */
	public bool SendLineMessage(string text)
	{
		return CallPlugin<bool>("sendLineMessage", text);
	}

	private void CallPlugin(string methodName, params object[] args)
	{
		AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS);
		plugin.CallStatic(methodName, args);
		plugin.Dispose();
	}

	private T CallPlugin<T>(string methodName, params object[] args)
	{
		AndroidJavaClass plugin = new AndroidJavaClass(PLUGIN_CLASS);
		// Returns the Java static method's value converted to T.
		T result = plugin.CallStatic<T>(methodName, args);
		plugin.Dispose();
		return result;
	}

	/**
	 * プラグインから：初期化の完了.
	 */
	private void OnInit(string message)
	{
		// The message text is ignored; any init reply means ready.
		_state = State.READY_TO_LOGIN;
	}

	/**
	 * プラグインから：ログインの結果.
	 */
	private void OnLogIn(string message)
	{
		// Any reply other than SUCCESS counts as canceled.
		_state = message == RESULT_SUCCESS ? State.LOGIN_SUCCESSED : State.LOGIN_CANCELED;
	}

	/**
	 * プラグインから：ツイートの結果.
	 */
	private void OnPost(string message)
	{
		_state = message == RESULT_SUCCESS ? State.POSTED : State.ERROR;
	}
}
