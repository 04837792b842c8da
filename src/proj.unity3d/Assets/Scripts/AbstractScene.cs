/*
 * Runs the lifecycle shared by all scenes. InitScene fetches the shared managers from Utils,
 * resets per-scene state and calls the subclass Init. After that, each ProcScene call runs
 * PreProc, then the subclass Proc for the current state, then PostProc. DisposeScene calls the
 * subclass Dispose, destroys the registered objects and drops every reference. Proc is held back
 * while an exit dialog, exit ad or exchanger is shown, or while the front of the wait queue is
 * still waiting. An exception from Init, PreProc, Proc or PostProc opens the ErrorDialog and stops
 * all further processing of the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * 場面制御の基底クラスです。
 * 様々な場面はこのクラスを継承して制御を行います。
 */
public abstract class AbstractScene
{
    //各種マネージャーへの参照
    protected GameScreen gameScreen;
    protected DataManager dataManager;
    protected InputManager inputManager;
    protected SceneManager sceneManager;
    protected SoundManager soundManager;
    protected AdManager adManager;
    protected ExitAdAPIManager exitAdAPIManager;
    protected PurchaseManager purchaseManager;
    protected NetworkManager networkManager;
    protected ExchangerManager exchangerManager;

    /// <summary>
    /// Finished items are removed only from the front, so a later item is not checked until every
    /// earlier one has stopped waiting.
    /// </summary>
    private Queue<IWaitable> waitQueue;							//待ち可能なオブジェクトを待つためのキュー
    /// <summary>
    /// Stored as Enum so each subclass can keep its own nested State values here and cast them back
    /// in Proc.
    /// </summary>
    private Enum state;											//シーン制御の状態
    /// <summary>
    /// Popped in DisposeScene, so objects are destroyed in reverse order of registration.
    /// </summary>
    private Stack<UnityEngine.Object> autoReleaseStack;			//シーン終了時に自動で後始末を行うオブジェクト
    protected int debugStep;									//デバッグ用：エラー出力用
    protected string debugState;								//デバッグ用：現在のシーンの状態
    /// <summary>
    /// Only ShowError sets this, and nothing here clears it; once it is true, ProcScene returns at
    /// once on every call.
    /// </summary>
    private bool hasError;										//エラーがあるかどうか
    private string error;										//エラー内容

    /**
     * 具象クラスの初期化処理
     * @see #InitScene()
     */
    protected abstract void Init();

    /**
	 * 具象クラスの終了処理
	 * @see #DisposeScene()
	 */
    protected abstract void Dispose();

    /**
	 * 具象クラスの制御処理
	 * @param state シーン制御の現在の状態
	 * @see #ProcScene()
	 */
    protected abstract void Proc(Enum state);


    /**
	 * 初期化処理
	 * 具象クラスの初期化処理を呼び出して始めに必要な処理を行います。
	 */
    public void InitScene()
    {
        //各種マネージャーへの参照を取得
        gameScreen = Utils.GetGameScreen();
        dataManager = Utils.GetDataManager();
        inputManager = Utils.GetInputManager();
        sceneManager = Utils.GetSceneManager();
        soundManager = Utils.GetSoundManager();
        adManager = Utils.GetAdManager();
        exitAdAPIManager = Utils.GetExitAdAPIManager();
        purchaseManager = Utils.GetPurchaseManager();
        networkManager = Utils.GetNetworkManager();
        exchangerManager = Utils.GetExchangerManager();

        //変数の初期化
        waitQueue = new Queue<IWaitable>();
        autoReleaseStack = new Stack<UnityEngine.Object>();
        debugStep = 0;
        debugState = string.Empty;

        // Init runs after the managers and collections are ready, so it may use them and call
        // StackAutoRelease, EnqueueWait and SetNextState. If Init throws, the scene stays in the
        // error state.
        try
        {
            Init();
        }
        catch (Exception e)
        {
            ShowError("InitScene():" + debugStep + "\n" + e);
        }
    }

    /**
	 * エラー表示（Android）
	 */
    private void ShowError(string error)
    {
        hasError = true;

        this.error = error;

        // Needs a scene object named ErrorDialog. The dialog shows only debugStep, while the full
        // text with the exception is kept in error for the mail.
        ErrorDialog errorDialog = GameObject.Find("ErrorDialog").GetComponent<ErrorDialog>();
        errorDialog.SetError(debugStep);
        errorDialog.button.id = 1;
        errorDialog.button.RegisterEventHandler(ButtonEventHandler);
    }

    /**
	 * エラーダイアログのボタンイベントハンドラ
	 */
    private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
    {
        ButtonObject.TouchEvent eventType = (ButtonObject.TouchEvent)touchEvent;

        switch (eventType)
        {
            case ButtonObject.TouchEvent.BEGAN:
                break;

            case ButtonObject.TouchEvent.CNACELED:
                break;

            case ButtonObject.TouchEvent.ENDED:

                if (buttonObject.id == 1)
                {
                    //メールアプリを起動する
                    Application.OpenURL(string.Format(StringConst.SYSTEM_ERROR_MAIL_FORMAT, 1 + "." + 10, "android", Uri.EscapeDataString(this.error)));
                }
                break;
        }
    }


    /**
	 * アプリのポーズイベント
	 */
    public virtual void OnPause()
    {
    }

    /**
	 * アプリのレジュームイベント
	 */
    public virtual void OnResume()
    {
    }

    /**
     * このシーンがが画面スタックの 最上部になったとき
     */
    public virtual void PoppedUp()
    {
    }

    /**
     * このシーンがが画面スタックの 最上部ではなくなったとき
     */
    public virtual void PushedDown()
    {
    }


    /**
     * 終了時の後始末を行います。
     * 具象クラスの終了処理をして始末に必要な処理を行います。
     * シーン切り替え時の最後の処理になります。
     */
    public void DisposeScene()
    {
        //終了処理を行います。
        PushedDown();
        // PushedDown and the subclass Dispose run before any reference is cleared, so they can
        // still use the managers and the auto-release objects.
        Dispose();

        while (autoReleaseStack.Count > 0)
        {
            Utils.Destroy(autoReleaseStack.Pop());
        }
        waitQueue.Clear();
        // From here on the queue and the managers are null, so ProcScene and EnqueueWait must not
        // be called on this instance again.
        waitQueue = null;

        //各種マネージャーへの参照をクリア
        exchangerManager = null;
        networkManager = null;
        purchaseManager = null;
        adManager = null;
        exitAdAPIManager = null;
        soundManager = null;
        sceneManager = null;
        inputManager = null;
        dataManager = null;
        gameScreen = null;
    }


    /**
     * 制御処理を行います。
     * シーン終了デバッグ用関数を呼んだ後に、具象クラスの制御処理を行います。
     */
    public void ProcScene()
    {
        if (hasError)
        {
            return;
        }

        try
        {
            PreProc();
        }
        catch (Exception e)
        {
            ShowError("PreProc():" + debugStep + "\n" + e);
            return;
        }

        // When any of these overlays is shown, Proc is skipped but PreProc and PostProc still run,
        // and the state is kept so Proc resumes where it left off.
        bool isExecuteProc = !inputManager.IsShownExitAppDialog() && !adManager.IsShownExitAd() && !exitAdAPIManager.IsShownExitAd() && !exchangerManager.isShowing;

        // Example: with the queue [finished fade, open dialog, pending fade], the finished fade is
        // dequeued, the loop stops at the dialog and Proc is skipped.
        while (waitQueue.Count > 0)
        {
            if (waitQueue.Peek().IsWaiting() == true)
            {
                isExecuteProc = false;

                break;
            }
            else
            {
                waitQueue.Dequeue();
            }

        }

        if (isExecuteProc == true)
        {
            try
            {
                // The state is read once per call, so a SetNextState made inside Proc takes effect
                // on the next ProcScene call.
                Proc(this.state);
            }
            catch (Exception e)
            {
                ShowError("Proc():" + debugState + "\n" + e);
                return;
            }
        }

        try
        {
            PostProc();
        }
        catch (Exception e)
        {
            ShowError("PostProc():" + debugStep + "\n" + e);
        }
    }


    /**
     * 制御処理が呼ばれる前の処理を行います。
     * 具象クラスで処理を定義したい場合はoverrideを行ってください。
     */
    protected virtual void PreProc()
    {
    }


    /**
     * 制御処理が呼ばれた後の処理を行います。
     * 具象クラスで処理を定義したい場合はoverrideを行ってください。
     */
    protected virtual void PostProc()
    {
    }


    /**
     * 自動解放オブジェクトリストに追加します。
     * このシーンが終了時した時にリストに登録されたオブジェクトを自動で解放します。
     */
    protected void StackAutoRelease(UnityEngine.Object obj)
    {
        autoReleaseStack.Push(obj);
    }


    /**
     * 次にシーン制御が行われる状態を設定します
     * @param state シーン制御の次の状態
     * @see #ProcScene()
     */
    protected void SetNextState(Enum state)
    {
        this.state = state;
    }


    /**
     * 待ち可能なオブジェクトが待つためのキューに追加します。
     * キューが空になるまで次のシーン制御の状態には遷移しないため、待ちが必要かつ順番が守られて欲しい場合に使用して下さい。
     * @param waitableObject 待ち可能なオブジェクト
     * @see IWaitable
     */
    protected void EnqueueWait(IWaitable waitableObject)
    {
        waitQueue.Enqueue(waitableObject);
    }

}
