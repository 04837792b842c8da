/*
 * Shows one GuideBookDialog for the id passed to the constructor, with the guide book id looked up
 * through DataManager, on a gray camera background. Proc does nothing, and the auto-release stack
 * destroys the dialog when the scene is disposed.
 */
using System;
using UnityEngine;

/**
 * 図鑑テストシーン
 */
public class GuideBookTestScene : AbstractScene {
    //状態
    private enum State {
        INIT,
    }

    //カメラ設定
    private Color backgroundColor;

    //変数
    private int id;
    private GuideBookDialog guideBookDialog;

    /**
	 * Constructor
	 */
    public GuideBookTestScene(int id) {
        this.id = id;
    }

    /**
	 * 初期化
     * @see AbstractScene#Init()
     */
    protected override void Init() {
        //カメラ設定
        this.backgroundColor = Camera.main.backgroundColor;
        // The previous color is saved first so Dispose can restore it.
        Camera.main.backgroundColor = Color.gray;

        //図鑑ダイアログ
        GuideBookDialog guideBookDialog = Utils.InstantiatePrefabComponent<GuideBookDialog>("Commons/GuideBookDialog", "Layers/Layer4");
        guideBookDialog.SetInfo(dataManager, this.id, dataManager.GetGuideBookId(this.id), true);
        StackAutoRelease(guideBookDialog);

        //次の処理
        SetNextState(State.INIT);
    }

    /**
	 * 終了
     * @see AbstractScene#Dispose()
     */
    protected override void Dispose() {
        //カメラを戻す
        Camera.main.backgroundColor = this.backgroundColor;
    }

    /**
     * 制御
	 * @param state 状態
     * @see AbstractScene#Proc(int)
     */
    protected override void Proc(Enum state) {
    }

}
