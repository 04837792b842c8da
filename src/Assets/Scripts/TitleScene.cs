/*
 * Runs the title screen: a full-screen tap leads to MainScene, the menu buttons call into Android
 * or open a web page, and on entry each released notice not yet seen is shown in turn. Proc is a
 * state machine driven by touched, which ButtonEventHandler sets from the released button's id and
 * PostProc clears after every pass. Seen notices are kept as bits in one PlayerPrefs integer.
 * HasNewPackage reads those bits and also picks the notice to show through currentNewPackage.
 */
using UnityEngine;

public class TitleScene : AbstractScene {

	/// <summary>
	/// Bit i of the stored integer is set once notice i has been closed. A missing key reads as 0,
	/// so every released notice counts as unseen.
	/// </summary>
	public const string PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1 = "jp.co.lanvivia.oyaji.newpackageflg1";
	private const float PLAY_MORE_BUTTON_POSITION_X = 82.0f;
	private const float PLAY_MORE_BUTTON_POSITION_Y = -517.0f;
	private const float REVIEW_BUTTON_POSITION_X = 245.0f;
	private const float REVIEW_BUTTON_POSITION_Y = -517.0f;
	private const float TWITTER_BUTTON_POSITION_X = 130.0f;
	private const float TWITTER_BUTTON_POSITION_Y = -577.0f;
	private const float GAME_FEAT_BUTTON_POSITION_X = 391.0f;
	private const float GAME_FEAT_BUTTON_POSITION_Y = -550.0f;

	private enum Button {
		NONE,
		SCREEN,
		PLAY_MORE,
		REVIEW,
		TWITTER,
		CLOSE,
		GAMEFEAT,
	}
	
	private enum State {
		INIT,
		FADE_OPEN,
		MAIN_INIT,
		MAIN,
		NEW_PACKAGE_MESSAGE_INIT,
		NEW_PACKAGE_MESSAGE,
		NEW_PACKAGE_MESSAGE_FINAL,
		CHANGE_SCENE_INIT,
		CHANGE_SCENE,
	}

	private FadeObject sceneFade;
	private FadeObject dialogFade;
	private SystemDialog systemDialog;
	private AlphaBlinkAnimation blinkAnimation;
	private Button touched;
	private AbstractScene nextScene;
	private int currentNewPackage;

	protected override void Init() {
		debugStep = 20000;
		
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
		sceneFade.CloseImmediately();
		StackAutoRelease(sceneFade);

		++debugStep;
		dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer3");
		StackAutoRelease(dialogFade);

		++debugStep;
		GameObject bg = Utils.InstantiatePrefab("TitleScene/TitleBg", "Layers/Layer9");
		bg.renderer.material.mainTexture = Utils.CreateTextureFromImgFile("bg_title.img");
		StackAutoRelease(bg);

		++debugStep;
		
		ButtonObject titleButton = Utils.InstantiatePrefabComponent<ButtonObject>("TitleScene/TitleButton", "Layers/Layer9");
		// ButtonEventHandler casts ids back to Button, so each id set here must be a Button value.
		titleButton.id = (int)Button.SCREEN;
		titleButton.RegisterEventHandler(ButtonEventHandler);
		StackAutoRelease(titleButton);

		++debugStep;
		blinkAnimation = Utils.InstantiatePrefabComponent<AlphaBlinkAnimation>("TitleScene/TouchToStart", "Layers/Layer5");
		StackAutoRelease(blinkAnimation); 

		++debugStep;
		TitleMenuButton playMoreButton = Utils.InstantiatePrefabComponent<TitleMenuButton>("TitleScene/TitleMenuButton", "Layers/Layer5");
		playMoreButton.SetInfo("もっと遊ぶ");
		playMoreButton.buttonObject.id = (int)Button.PLAY_MORE;
		playMoreButton.buttonObject.RegisterEventHandler(ButtonEventHandler);
		playMoreButton.transform.Translate(PLAY_MORE_BUTTON_POSITION_X, PLAY_MORE_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(playMoreButton);

		++debugStep;
		TitleMenuButton reviewButton = Utils.InstantiatePrefabComponent<TitleMenuButton>("TitleScene/TitleMenuButton3", "Layers/Layer5");
		reviewButton.SetInfo("レビュー");
		reviewButton.buttonObject.id = (int)Button.REVIEW;
		reviewButton.buttonObject.RegisterEventHandler(ButtonEventHandler);
		reviewButton.transform.Translate(REVIEW_BUTTON_POSITION_X, REVIEW_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(reviewButton);

		++debugStep;
		TitleMenuButton twitterButton = Utils.InstantiatePrefabComponent<TitleMenuButton>("TitleScene/TitleMenuButton2", "Layers/Layer5");
		twitterButton.SetInfo("おやじをフォローする");
		twitterButton.buttonObject.id = (int)Button.TWITTER;
		twitterButton.buttonObject.RegisterEventHandler(ButtonEventHandler);
		twitterButton.transform.Translate(TWITTER_BUTTON_POSITION_X, TWITTER_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(twitterButton);
		
		++debugStep;
		ButtonObject gameFeatButton = Utils.InstantiatePrefabComponent<ButtonObject>("TitleScene/GameFeatButton", "Layers/Layer5");
		gameFeatButton.id = (int)Button.GAMEFEAT;
		gameFeatButton.RegisterEventHandler(ButtonEventHandler);
		gameFeatButton.transform.Translate(GAME_FEAT_BUTTON_POSITION_X, GAME_FEAT_BUTTON_POSITION_Y, 0.0f);
		StackAutoRelease(gameFeatButton);
		
		++debugStep;
		touched = Button.NONE;
		
		SetNextState(State.INIT);

		++debugStep;
	}

	protected override void Dispose() {
	}

	// ボタンイベントハンドラ
	private void ButtonEventHandler(ButtonObject button, ButtonObject.TouchEvent touchEvent) {
		switch (touchEvent) {
		case ButtonObject.TouchEvent.ENDED:
			touched = (Button)button.id;
			break;
		}
	}

	// 処理
	protected override void Proc(System.Enum state) {
		// デバッグ用
		debugState = ((State)state).ToString();
		
		switch ((State)state) {
		case State.INIT:
			soundManager.StopBgmJgl();
			SetNextState(State.FADE_OPEN);
			break;

		case State.FADE_OPEN:
			// アンロード処理中は開けない
			if(!this.sceneManager.IsUnloading)
			{
				// The fade starts before the notice check, and the check then decides between the
				// notice dialog and the main loop.
				sceneFade.Open(true);
				EnqueueWait(sceneFade);

				// NEW PACKAGEを確認する
				if (HasNewPackage(PlayerPrefs.GetInt(PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1))) {
					SetNextState(State.NEW_PACKAGE_MESSAGE_INIT);
				} else {
					SetNextState(State.MAIN_INIT);
				}
			}
			break;

		case State.MAIN_INIT:
			blinkAnimation.Play();
			SetNextState(State.MAIN);
			// MAIN also runs in this same pass.
			goto case State.MAIN;

		case State.MAIN:
			switch (touched) {
			case Button.SCREEN:
				soundManager.PlaySeVo(SeVoId.SE_DECIDE);
				nextScene = new MainScene();
				SetNextState(State.CHANGE_SCENE_INIT);
				break;

			// もっと遊ぶ
			case Button.PLAY_MORE :
				// These Android calls are skipped inside the editor. Each gets the current
				// activity from UnityPlayer, calls a method on it by name, then disposes the Java
				// handles. The state stays MAIN.
				if (!Application.isEditor) {
					AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");
					currentActivity.Call("openGooglePlayList", "サンプル開発");
					currentActivity.Dispose();
					ajc.Dispose();
				}
				break;
			
			// レビュー
			case Button.REVIEW :
				if (!Application.isEditor) {
					AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");
					currentActivity.Call("openGooglePlayDetail", "jp.co.lanvivia.oyajikit");
					currentActivity.Dispose();
					ajc.Dispose();
				}
				break;

			// Twitter
			case Button.TWITTER :
				// Opens a fixed web page; the scene stays in MAIN.
				Utils.OpenURL("https://twitter.com/ExampleAccount");
				break;
				
			// GameFeats
			case Button.GAMEFEAT :
				if (!Application.isEditor) {
					AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity");
					
					AndroidJavaClass amoadplugin = new AndroidJavaClass("com.amoad.amoadsdk.unity.WallPlugin");
					amoadplugin.CallStatic("showWall",currentActivity);
					amoadplugin.Dispose();
					
					ajc.Dispose();
					currentActivity.Dispose();
				}
				break;
			}
			break;

		case State.NEW_PACKAGE_MESSAGE_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN);
			// Closed only when open, since this state runs once for each notice in a chain.
			if (dialogFade.IsOpened()) {
				// ダイアログフェードが開いていたら閉じる
				dialogFade.Close();
				EnqueueWait(dialogFade);
			}
			// currentNewPackage was set by the latest HasNewPackage call that returned true.
			NewPackageInfo newPackageInfo = dataManager.GetNewPackageInfo(currentNewPackage);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer2");
			systemDialog.SetContents(newPackageInfo.GetDescriptions(), newPackageInfo.characterSize, newPackageInfo.lineSpace);
			systemDialog.SetButton(null, "SystemButtons/CloseButton", 0, (int)Button.CLOSE, ButtonEventHandler);
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.NEW_PACKAGE_MESSAGE);
			break;

		case State.NEW_PACKAGE_MESSAGE:
			switch (touched) {
			case Button.CLOSE:
				// 確認のチェックを入れる
				int bitFlg = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1);
				// Marks the shown notice as seen: with a stored 0b001 and notice 1 shown, the
				// value becomes 0b011.
				bitFlg |= (1 << currentNewPackage);
				PlayerPrefs.SetInt(PLAYER_PREFS_KEY_NEW_PACKAGE_FLG_1, bitFlg);

				// If another notice is pending, HasNewPackage has already moved currentNewPackage
				// to it. The old dialog is destroyed without a close animation, and the INIT state
				// opens the next one.
				if (HasNewPackage(bitFlg)) {
					// 次の確認を促す
					Utils.Destroy(systemDialog);
					SetNextState(State.NEW_PACKAGE_MESSAGE_INIT);
				} else {
					// 最終確認完了
					soundManager.PlaySeVo(SeVoId.SE_CLOSE);
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					systemDialog.Close();
					EnqueueWait(systemDialog);
					SetNextState(State.NEW_PACKAGE_MESSAGE_FINAL);
				}
				break;
			}
			break;

		case State.NEW_PACKAGE_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;

		case State.CHANGE_SCENE_INIT:
			sceneFade.Close();
			EnqueueWait(sceneFade);
			SetNextState(State.CHANGE_SCENE);
			break;

		case State.CHANGE_SCENE:
			sceneManager.ChangeScene(nextScene);
			break;
		}
	}

	// 終了のあと処理
	protected override void PostProc() {
		base.PostProc();

		// Cleared after every pass, so a tap counts only in the pass that reads it.
		touched = Button.NONE;
	}

	// NEW PACKAGEを確認
	private bool HasNewPackage(int bitFlg) {
		int cnt = dataManager.GetNewPackageInfoNum();
		for (int i = 0; i < cnt; ++i) {
			NewPackageInfo newPackageInfo = dataManager.GetNewPackageInfo(i);
			
			// リリースしてない場合は飛ばす
			if (!newPackageInfo.isReleased) {
				continue;
			}
			
			int confirmed = (bitFlg >> i) & 1;
			
			// 未確認のダイアログがある
			if (confirmed == 0) {
				currentNewPackage = i;
				return true;
			}
		}

		return false;
	}
}
