/*
 * Runs the serial code entry screen as a state machine on top of AbstractScene. Pressing send with
 * a non-empty code sends request 103010 through the NetworkManager, and this scene writes the code
 * into it. The 203010 response fills either a queue of rewards or an error message. Each reward is
 * applied to GameData, saved and shown in its own dialog, one after another. Errors, maintenance
 * notices and the retry prompt use the same SystemDialog open, poll and close flow. The button and
 * menu handlers only record what was touched or chosen, and Proc acts on it during the next pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * シリアルコードシーン
 */
public class CodeScene : AbstractScene, INetworkClient
{
    //状態
    private enum State
    {
        /// <summary>
        /// Dialog states come in triples. The INIT state opens a dialog and queues a wait, the
        /// middle state polls touched, and the FINAL state runs after the close animations and
        /// destroys the dialog.
        /// </summary>
        INIT,
        FADE_OPEN,
        MAIN_INIT,
        MAIN,
        NETWORK_CONNECTION_INIT,
        NETWORK_CONNECTION_INIT_2,
        NETWORK_CONNECTION,
        MAINTENANCE_MESSAGE_INIT,
        MAINTENANCE_MESSAGE,
        MAINTENANCE_MESSAGE_FINAL,
        NETWORK_RETRY_CONFIRM_INIT,
        NETWORK_RETRY_CONFIRM,
        NETWORK_RETRY_CONFIRM_RETRY,
        NETWORK_RETRY_CONFIRM_CANCEL,
        GET_SOMETHING_MESSAGE_INIT,
        GET_SOMETHING_MESSAGE,
        GET_SOMETHING_MESSAGE_FINAL,
        ERROR_MESSAGE_INIT,
        ERROR_MESSAGE,
        ERROR_MESSAGE_FINAL,
        CHANGE_SCENE_INIT,
        CHANGE_SCENE,
    }

    //ボタン
    private enum Button
    {
        /// <summary>
        /// NONE is both the id given to the absent left button of single-button dialogs and the
        /// no-touch value that PostProc restores.
        /// </summary>
        NONE,
        SEND,
        YES,
        NO,
        CLOSE,
    }

    //座標
    private const float SEND_POS_X = 240;
    /// <summary>
    /// Applied with Translate, so this is an offset from the send button prefab's own position.
    /// </summary>
    private const float SEND_POS_Y = -440.5f;

    //報酬情報
    private struct BonusInfo
    {
        /// <summary>
        /// For types 7, 8 and 9, vals holds an id and a count; for any other type it holds only an
        /// id.
        /// </summary>
        public int type;
        public int[] vals;
    }

    //データ
    private GameData gameData;

    //オブジェクト
    private FadeObject sceneFade;
    private MainMenu mainMenu;
    private CodeInput codeInput;
    private FadeObject dialogFade;
    private SystemDialog systemDialog;
    private Queue<BonusInfo> bonusInfoQueue;

    //変数
    private string[] message;
    /// <summary>
    /// Result flag of the last 203010 response, checked in NETWORK_CONNECTION once the manager is
    /// no longer CONNECTING.
    /// </summary>
    private bool resutl;
    private Button touched;
    /// <summary>
    /// Set by the main menu handler; MAIN checks it before anything else, and CHANGE_SCENE passes
    /// it to the scene manager.
    /// </summary>
    private AbstractScene nextScene;

    /**
	 * マネージャーにリクエストパケットの具体的な構造を依頼するイベントハンドラです。
	 */
    void INetworkClient.Write(int requestCommand, DataOutputStream dout)
    {
        // Only request 103010 gets a body here, the entered code; this scene writes nothing for
        // other commands.
        switch (requestCommand)
        {
            case 103010:
                dout.WriteUTF8(codeInput.code, true);
                break;
        }

    }


    /**
	* マネージャーにレスポンスパケットの具体的な構造を依頼するイベントハンドラです。
	 */
    bool INetworkClient.Read(int responseTag, DataInputStream din)
    {
        switch (responseTag)
        {
            case 203010:

                // Layout: a boolean, then either a reward count followed by that many entries, or
                // a line count followed by that many UTF-8 strings.
                this.resutl = din.ReadBoolean();
                if (this.resutl == true)
                {
                    int bonusInfoNum = din.ReadInt(true);

                    for (int i = 0; i < bonusInfoNum; i++)
                    {
                        BonusInfo bonusInfo = new BonusInfo();

                        int type = din.ReadInt(true);
                        bonusInfo.type = type;

                        // Example: a type 7 entry arrives as three ints, 7, id, count, and becomes
                        // vals [id, count]; a type 0 entry arrives as 0, id and becomes vals [id].
                        if (type == 7 || type == 8 || type == 9)
                        {
                            bonusInfo.vals = new int[2];

                            int id = din.ReadInt(true);
                            bonusInfo.vals[0] = id;

                            int num = din.ReadInt(true);
                            bonusInfo.vals[1] = num;
                        }
                        else
                        {
                            bonusInfo.vals = new int[1];

                            int id = din.ReadInt(true);
                            bonusInfo.vals[0] = id;
                        }
                        // Rewards collect here and GET_SOMETHING_MESSAGE_INIT takes them out one
                        // per dialog.
                        this.bonusInfoQueue.Enqueue(bonusInfo);
                    }
                }
                else
                {
                    int messageLength = din.ReadInt(true);
                    // A non-null message is what the false-result path shows in the error dialog.
                    this.message = new string[messageLength];

                    for (int i = 0; i < this.message.Length; i++)
                    {
                        this.message[i] = din.ReadUTF8(true);
                    }
                }

                // Returning true tells the manager the tag was handled; any other tag returns
                // false.
                return true;
        }
        return false;
    }


    /**
     * 初期化処理を行います。
     */
    protected override void Init()
    {
        // Registered first so the manager calls Write and Read on this scene; Dispose unregisters
        // it while the manager reference is still set.
        networkManager.SetClient(this);

        //データの作成
        gameData = dataManager.gameData;

        //オブジェクトの作成
        sceneFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/SceneFade", "Layers/Layer1");
        // The scene starts behind a closed fade, which FADE_OPEN opens.
        sceneFade.CloseImmediately();
        StackAutoRelease(sceneFade);

        GameObject sceneTitle = Utils.InstantiatePrefab("SceneTitles/CodeSceneTitle", "Layers/Layer8");
        StackAutoRelease(sceneTitle);

        mainMenu = Utils.InstantiatePrefabComponent<MainMenu>("Commons/MainMenu", "Layers/Layer6");
        mainMenu.SetInfo(dataManager, soundManager);
        mainMenu.RegisterEventHandler(MainMenuEventHandler);
        mainMenu.SetPage(MainMenu.Page.CODE);
        StackAutoRelease(mainMenu);

        GameObject background = Utils.InstantiatePrefab("Bg/CodeBg", "Layers/Layer15");
        StackAutoRelease(background);

        codeInput = Utils.InstantiatePrefabComponent<CodeInput>("CodeScene/CodeInput", "Layers/Layer8");
        codeInput.RegisterEventHandler(CodeInputEventHandler);
        StackAutoRelease(codeInput);

        ButtonObject sendButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/SendButton", "Layers/Layer8");
        sendButton.transform.Translate(new Vector3(SEND_POS_X, SEND_POS_Y, 0));
        sendButton.id = (int)Button.SEND;
        sendButton.RegisterEventHandler(ButtonEventHandler);
        StackAutoRelease(sendButton);

        dialogFade = Utils.InstantiatePrefabComponent<FadeObject>("Commons/DialogFade", "Layers/Layer5");
        // Closed before the network call and before error dialogs, and opened again as each dialog
        // is dismissed.
        StackAutoRelease(dialogFade);

        //変数の初期化
        bonusInfoQueue = new Queue<BonusInfo>();
        touched = Button.NONE;

        //次の処理に移る
        SetNextState(State.INIT);
    }


    protected override void Dispose()
    {
        networkManager.SetClient(null);
    }


    private void MainMenuEventHandler(AbstractScene nextScene)
    {
        // Only recorded here; the switch happens on a later MAIN pass, which first fades the scene
        // out.
        this.nextScene = nextScene;
    }

    /**
     * ボタンイベントハンドラ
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
                // The id is cast back to Button, so the ids given to the send and dialog buttons
                // must be Button values.
                touched = (Button)buttonObject.id;
                break;
        }
    }

    /**
     * コードインプットのイベントハンドラ
     */
    private void CodeInputEventHandler(CodeInput.Error error)
    {
        switch (error)
        {
            case CodeInput.Error.INVALID_CODE:
            case CodeInput.Error.TOO_LONG:

                // A non-null message makes the next MAIN pass open the error dialog.
                this.message = StringConst.INVALID_CODE_MESSAGE;

                break;
        }
    }


    /**
     * 制御処理を行います。
     * @param state シーン制御の現在の状態
     */
    protected override void Proc(Enum state)
    {
        switch ((State)state)
        {
            //初期化
            case State.INIT:

                SetNextState(State.FADE_OPEN);

                break;

            //フェードを開けて
            case State.FADE_OPEN:

                // While the previous scene is still unloading, the state is kept and this check
                // repeats on every call.
                if (sceneManager.IsUnloading is false)
                {
                    //BGMを再生する。
                    soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);

                    //フェードを開く
                    sceneFade.Open(true);
                    // MAIN_INIT runs only after the fade has finished opening.
                    EnqueueWait(sceneFade);

                    SetNextState(State.MAIN_INIT);
                }

                break;

            //メイン初期化
            case State.MAIN_INIT:

                // MAIN_INIT falls through to MAIN in the same call, so input is handled without
                // waiting for another pass.
                SetNextState(State.MAIN);

                //BREAK、しないで次の処理に移る
                goto case State.MAIN;

            //メイン
            case State.MAIN:

                //他の画面に移動する
                if (nextScene != null)
                {
                    // Priority order: a menu scene change wins over a pending error message, which
                    // wins over a send touch.
                    SetNextState(State.CHANGE_SCENE_INIT);
                }
                else if (this.message != null)
                {
                    soundManager.PlaySeVo(SeVoId.SE_NG, false);
                    SetNextState(State.ERROR_MESSAGE_INIT);
                }
                else
                {
                    //選択したボタン別で処理
                    switch (touched)
                    {
                        case Button.SEND: //送信

                            // An empty code is rejected locally with its own message and is not
                            // sent.
                            if (codeInput.code.Equals(string.Empty) is true)
                            {
                                soundManager.PlaySeVo(SeVoId.SE_NG, false);
                                this.message = StringConst.CODE_LENGTH_ZERO_MESSAGE;
                                SetNextState(State.ERROR_MESSAGE_INIT);
                            }
                            else
                            {
                                soundManager.PlaySeVo(SeVoId.SE_OK, false);
                                SetNextState(State.NETWORK_CONNECTION_INIT);
                            }

                            break;
                    }

                }

                break;

            //ネットワーク接続開始
            case State.NETWORK_CONNECTION_INIT:

                // INIT_2 starts the request only after this fade finishes. A retry jumps straight
                // back to INIT_2, because the Yes path leaves the fade closed.
                dialogFade.Close();
                EnqueueWait(dialogFade);

                SetNextState(State.NETWORK_CONNECTION_INIT_2);

                break;

            //ネットワーク接続開始2
            case State.NETWORK_CONNECTION_INIT_2:

                networkManager.StartNetworkAnime();
                // The manager calls Write for this request, and Read then fills resutl and either
                // the reward queue or message from the response.
                networkManager.ConnectStart(103010);

                SetNextState(State.NETWORK_CONNECTION);

                break;

            //ネットワーク接続
            case State.NETWORK_CONNECTION:

                // Polled on each call until the manager leaves CONNECTING. NONE leads to the
                // result check, MAINTENANCE to the manager's messages, and any other state to a
                // retry prompt.
                if (networkManager.state != global::NetworkManager.State.CONNECTING)
                {
                    networkManager.FinishNetworkAnime();

                    if (networkManager.state == global::NetworkManager.State.NONE)
                    {
                        //成功
                        if (this.resutl is true)
                        {
                            SetNextState(State.GET_SOMETHING_MESSAGE_INIT);
                        }
                        else
                        {
                            soundManager.PlaySeVo(SeVoId.SE_NG, false);
                            // A false result opens the error dialog with the message lines that
                            // Read stored.
                            SetNextState(State.ERROR_MESSAGE_INIT);
                        }
                    }
                    //メンテナンス
                    else if (networkManager.state == global::NetworkManager.State.MAINTENANCE)
                    {
                        soundManager.PlaySeVo(SeVoId.SE_NG, false);
                        SetNextState(State.MAINTENANCE_MESSAGE_INIT);
                    }
                    else
                    {
                        soundManager.PlaySeVo(SeVoId.SE_NG, false);
                        SetNextState(State.NETWORK_RETRY_CONFIRM_INIT);
                    }
                }

                break;

            //メンテナンスメッセージ初期化
            case State.MAINTENANCE_MESSAGE_INIT:

                //システムダイアログを準備
                systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
                // Single-button dialog: the left button is null with id NONE, and the right button
                // is CLOSE.
                systemDialog.SetContents(networkManager.GetMessages(), 10.0f, 10.0f);
                systemDialog.SetButton(null, "SystemButtons/CloseButton", (int)Button.NONE, (int)Button.CLOSE, ButtonEventHandler);
                systemDialog.Open();
                EnqueueWait(systemDialog);

                //次の処理に移る
                SetNextState(State.MAINTENANCE_MESSAGE);

                break;

            //メンテナンスメッセージ
            case State.MAINTENANCE_MESSAGE:

                switch (touched)
                {
                    case Button.CLOSE:   //閉じるボタンが押されたら

                        soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);

                        //ダイアログフェードを開いて
                        dialogFade.Open(true);
                        EnqueueWait(dialogFade);

                        //ダイアログを閉じて
                        systemDialog.Close();
                        // Both the fade and the dialog are queued, so MAINTENANCE_MESSAGE_FINAL
                        // runs only after each of them has finished.
                        EnqueueWait(systemDialog);

                        //次の処理へ
                        SetNextState(State.MAINTENANCE_MESSAGE_FINAL);

                        break;
                }

                break;

            //メンテナンスメッセージ最後
            case State.MAINTENANCE_MESSAGE_FINAL:

                //システムダイアログを破壊
                Utils.Destroy(systemDialog);

                //次の処理に移る
                SetNextState(State.MAIN_INIT);

                break;

            //再実行確認初期化
            case State.NETWORK_RETRY_CONFIRM_INIT:

                systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
                systemDialog.SetContents(StringConst.NETWORK_RETRY_MESSAGE, 10.0f, 10.0f);
                // No is the left button and Yes the right one. The dialog is not on the
                // auto-release stack, so each path destroys it in its own follow-up state.
                systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton", (int)Button.NO, (int)Button.YES, ButtonEventHandler);
                systemDialog.Open();
                EnqueueWait(systemDialog);

                SetNextState(State.NETWORK_RETRY_CONFIRM);

                break;

            //再実行確認
            case State.NETWORK_RETRY_CONFIRM:

                switch (touched)
                {
                    case Button.YES:    //はいボタンが押されたら

                        soundManager.PlaySeVo(SeVoId.SE_OK, false);

                        //ダイアログを閉じて
                        systemDialog.Close();
                        // Unlike No, Yes leaves the dialog fade closed, because the retry connects
                        // again straight away.
                        EnqueueWait(systemDialog);

                        //次の処理へ
                        SetNextState(State.NETWORK_RETRY_CONFIRM_RETRY);

                        break;

                    case Button.NO:   //いいえボタンが押されたら

                        soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);

                        //ダイアログフェードを開いて
                        dialogFade.Open(true);
                        EnqueueWait(dialogFade);

                        //ダイアログを閉じて
                        systemDialog.Close();
                        EnqueueWait(systemDialog);

                        //次の処理へ
                        SetNextState(State.NETWORK_RETRY_CONFIRM_CANCEL);

                        break;

                }

                break;

            //再実行確認
            case State.NETWORK_RETRY_CONFIRM_RETRY:

                //システムダイアログを破壊
                Utils.Destroy(systemDialog);

                //再実行を行う
                SetNextState(State.NETWORK_CONNECTION_INIT_2);

                break;

            //再実行確認
            case State.NETWORK_RETRY_CONFIRM_CANCEL:

                //システムダイアログを破壊
                Utils.Destroy(systemDialog);

                //再実行をキャンセルする
                SetNextState(State.MAIN_INIT);

                break;

            //なんかもらえるメッセージ初期化
            case State.GET_SOMETHING_MESSAGE_INIT:

                soundManager.PlayBgmJgl(BgmJglId.JGL_UNLOCK, false);

                //キューから取り出して
                BonusInfo bonusInfo = this.bonusInfoQueue.Dequeue();

                // This state is entered after a true result and re-entered from
                // GET_SOMETHING_MESSAGE_FINAL only while rewards remain.
                string[] message = null;


                //からだぱーつ
                if (bonusInfo.type == 0)
                {
                    // Types 0 to 4 unlock an entry by setting its state to 1, and they raise the
                    // laboratory new mark on the main menu.
                    gameData.SetCageKitState(bonusInfo.vals[0], 1);
                    message = StringConst.PRODUCT_CODE_UNLOCK_CAGE;
                    mainMenu.SetLaboratoryNewMarkFlg(true);
                }
                //かいそう
                else if (bonusInfo.type == 1)
                {
                    gameData.SetFloorKitState(bonusInfo.vals[0], 1);
                    message = StringConst.PRODUCT_CODE_UNLOCK_FLOOR;
                    mainMenu.SetLaboratoryNewMarkFlg(true);
                }
                //きのぼり
                else if (bonusInfo.type == 2)
                {
                    gameData.SetTreeKitState(bonusInfo.vals[0], 1);
                    message = StringConst.PRODUCT_CODE_UNLOCK_TREE;
                    mainMenu.SetLaboratoryNewMarkFlg(true);
                }
                //サプリメント
                else if (bonusInfo.type == 3)
                {
                    gameData.SetSupplementState(bonusInfo.vals[0], 1);
                    mainMenu.SetLaboratoryNewMarkFlg(true);
                    message = StringConst.PRODUCT_CODE_UNLOCK_SUPPLEMENT;
                }
                //せき
                else if (bonusInfo.type == 4)
                {
                    gameData.SetStoneState(bonusInfo.vals[0], 1);
                    mainMenu.SetLaboratoryNewMarkFlg(true);
                    message = StringConst.PRODUCT_CODE_UNLOCK_STONE;
                }
                //コイン
                else if (bonusInfo.type == 5)
                {
                }
                //ポイント
                else if (bonusInfo.type == 6)
                {
                    // Example: a type 6 entry with vals [500] adds 500 points and formats 500 into
                    // the first message line.
                    gameData.point += bonusInfo.vals[0];
                    // Cloned so that formatting the first line does not overwrite the shared
                    // StringConst array.
                    message = (string[])StringConst.PRODUCT_CODE_GET_POINT.Clone();
                    message[0] = string.Format(message[0], bonusInfo.vals[0]);
                }
                //サプリメント個数
                else if (bonusInfo.type == 7)
                {
                    // Types 7 and 8 add vals[1] to the stock of item vals[0] and put that item's
                    // name into the message.
                    gameData.SetSupplementStockNum(bonusInfo.vals[0], gameData.GetSupplementStockNum(bonusInfo.vals[0]) + bonusInfo.vals[1]);
                    message = (string[])StringConst.PRODUCT_CODE_GET_ITEM.Clone();
                    message[0] = string.Format(message[0], dataManager.GetSupplementInfo(bonusInfo.vals[0]).name);
                }
                //せき個数
                else if (bonusInfo.type == 8)
                {
                    gameData.SetStoneStockNum(bonusInfo.vals[0], gameData.GetStoneStockNum(bonusInfo.vals[0]) + bonusInfo.vals[1]);
                    message = (string[])StringConst.PRODUCT_CODE_GET_ITEM.Clone();
                    message[0] = string.Format(message[0], dataManager.GetStoneInfo(bonusInfo.vals[0]).name);
                }
                //経験値
                else if (bonusInfo.type == 9)
                {
                }


                //セーブ
                gameData.Save();


                //システムダイアログを準備
                systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
                // By this point the reward has already been applied and saved.
                systemDialog.SetContents(message, 10.0f, 10.0f);
                systemDialog.SetButton(null, "SystemButtons/CloseButton", (int)Button.NONE, (int)Button.CLOSE, ButtonEventHandler);
                systemDialog.Open();
                EnqueueWait(systemDialog);

                //次の処理に移る
                SetNextState(State.GET_SOMETHING_MESSAGE);

                break;

            //なんかもらえるメッセージ
            case State.GET_SOMETHING_MESSAGE:

                switch (touched)
                {
                    case Button.CLOSE:   //閉じるボタンが押されたら

                        soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);

                        //ダイアログフェードを開いて
                        dialogFade.Open(true);
                        EnqueueWait(dialogFade);

                        //ダイアログを閉じて
                        systemDialog.Close();
                        EnqueueWait(systemDialog);

                        //次の処理へ
                        SetNextState(State.GET_SOMETHING_MESSAGE_FINAL);

                        break;
                }

                break;

            //なんかもらえるメッセージ最後
            case State.GET_SOMETHING_MESSAGE_FINAL:

                //BGMを再生する。
                soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);

                //システムダイアログを破壊
                Utils.Destroy(systemDialog);

                //次の処理に移る（まだもらえるものがあればそのメッセージへ）
                SetNextState(this.bonusInfoQueue.Count > 0 ? State.GET_SOMETHING_MESSAGE_INIT : State.MAIN_INIT);

                // While rewards remain, the next one gets its own dialog, so three queued rewards
                // give three dialogs in order before MAIN_INIT.
                break;

            //エラーメッセージ初期化
            case State.ERROR_MESSAGE_INIT:

                // Reached from MAIN with the fade open and from NETWORK_CONNECTION with it already
                // closed, so the fade is closed only in the first case.
                if (dialogFade.IsOpened() is true)
                {
                    dialogFade.Close();
                    EnqueueWait(dialogFade);
                }

                //システムダイアログを準備
                systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer4");
                systemDialog.SetContents(this.message, 10.0f, 10.0f);
                systemDialog.SetButton(null, "SystemButtons/CloseButton", (int)Button.NONE, (int)Button.CLOSE, ButtonEventHandler);
                systemDialog.Open();
                EnqueueWait(systemDialog);

                //次の処理に移る
                SetNextState(State.ERROR_MESSAGE);

                break;

            //エラーメッセージ
            case State.ERROR_MESSAGE:

                switch (touched)
                {
                    case Button.CLOSE:   //閉じるボタンが押されたら

                        soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);

                        //ダイアログフェードを開いて
                        dialogFade.Open(true);
                        EnqueueWait(dialogFade);

                        //ダイアログを閉じて
                        systemDialog.Close();
                        EnqueueWait(systemDialog);

                        //次の処理へ
                        SetNextState(State.ERROR_MESSAGE_FINAL);

                        break;
                }

                break;

            //エラーメッセージ最後
            case State.ERROR_MESSAGE_FINAL:

                // Cleared so the next MAIN pass does not reopen the same error.
                this.message = null;

                //システムダイアログを破壊
                Utils.Destroy(systemDialog);

                //メインメニューへ
                SetNextState(State.MAIN_INIT);

                break;

            //シーン入れ替え初期化
            case State.CHANGE_SCENE_INIT:

                //フェードを閉じて
                sceneFade.Close();
                // CHANGE_SCENE runs only after the scene fade has fully closed.
                EnqueueWait(sceneFade);

                //次の処理に移る
                SetNextState(State.CHANGE_SCENE);

                break;

            //シーン入れ替え
            case State.CHANGE_SCENE:

                //次のシーンに切り替える
                sceneManager.ChangeScene(nextScene);

                // The state is not advanced, so ChangeScene is called again on each later pass
                // while this scene is still processed.
                break;

        }
    }

    /**
	 * 制御処理が呼ばれた後の処理を行います。
	 * @see AbstractScene#PostProc()
	 */
    protected override void PostProc()
    {
        base.PostProc();
        // Runs after every ProcScene call, even when Proc was skipped for a wait, so each touch
        // reaches at most one Proc pass and touches made during a wait are dropped.
        touched = Button.NONE;
    }

}
