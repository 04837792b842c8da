/*
 * Runs one AbstractScene at a time. Start initializes firstScene, or a new InitScene when it is
 * unset. Each Update runs ProcScene and then applies at most one pending ChangeScene. A switch
 * disposes the old scene, starts unloading unused assets and a GC, then initializes the new scene.
 */
using UnityEngine;

/**
 * シーン管理クラス.
 * 最初のシーン（InitScene）を開始し、毎フレーム現在のシーンの制御処理を呼び出して、シーンの切り替えを行います。
 */
public class SceneManager : MonoBehaviour
{
	/** 最初に開始するシーン（デバッグ用：未設定の場合はInitScene） */
	public AbstractScene firstScene;

	private AbstractScene currentScene;
	/// <summary>
	/// Non-null only between ChangeScene and the next Update.
	/// </summary>
	private AbstractScene nextScene;
	private AsyncOperation unloadOperation;

	/**
	 * アンロード処理中かどうか.
	 * 前のシーンのリソースを解放している間はtrueになります。
	 */
	public bool IsUnloading {
		// False before any switch, since unloadOperation is still null.
		get { return unloadOperation != null && !unloadOperation.isDone; }
	}

	/**
	 * すべてのマネージャーのAwakeのあとに最初のシーンを開始します.
	 */
	private void Start()
	{
		currentScene = firstScene;
		if (currentScene == null) {
			currentScene = new InitScene();
		}
		currentScene.InitScene();
	}

	/**
	 * 現在のシーンの制御処理を行い、切り替えが要求されていればシーンを切り替えます.
	 */
	private void Update()
	{
		currentScene.ProcScene();

		if (nextScene != null) {
			// The old scene is disposed before UnloadUnusedAssets so its assets can count as
			// unused.
			currentScene.DisposeScene();
			currentScene = nextScene;
			nextScene = null;

			unloadOperation = Resources.UnloadUnusedAssets();
			System.GC.Collect();

			currentScene.InitScene();
		}
	}

	/**
	 * シーンの切り替えを要求します.
	 * 現在のシーンの制御処理が終わったあとに切り替わります。切り替わるまでの同じ要求は無視されます。
	 * @param nextScene 次のシーン
	 */
	public void ChangeScene(AbstractScene nextScene)
	{
		// The first request wins until the switch happens; asking for the current scene is
		// ignored.
		if (this.nextScene == null && nextScene != currentScene) {
			this.nextScene = nextScene;
		}
	}

	/**
	 * アプリのポーズ・レジュームを現在のシーンに伝えます.
	 */
	private void OnApplicationPause(bool pause)
	{
		// currentScene is null until Start runs, so an early pause event is dropped.
		if (currentScene == null) {
			return;
		}
		if (pause) {
			currentScene.OnPause();
		} else {
			currentScene.OnResume();
		}
	}
}
