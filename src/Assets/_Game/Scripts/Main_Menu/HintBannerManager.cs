/*
 * Runs the main menu hint banner. SetEnabeld shows or hides the tappable banner, swapping it with
 * the banner ad, and Update hides it again after DISP_TIME seconds. Tapping promotes the first
 * diary entry in standby-hint state to new-hint, saves, flags the diary on the main menu and opens
 * a system dialog. The dialog's button is wired back into ButtonEventHandler. SHOWN lasts from the
 * tap until the dialog is destroyed and the fade object is open again.
 */
using UnityEngine;

public class HintBannerManager : MonoBehaviour
{
    private enum Button
    {
        BANNER,
        CLOSE,
    }

    private enum State
    {
        HIDDEN,
        SHOWN,
    }

    /// <summary>
    /// バナー表示時間（秒）
    /// </summary>
    private const float DISP_TIME = 60.0f;

    public GameObject dialogPrefab;

    public DataManager dataManager;

    public SoundManager soundManager;

    public AdManager adManager;

    public ButtonObject buttonObject;

    public FadeObject fadeObject;

    public Renderer base_;

    public Transform dialogParent;

    private GameData gameData;

    private State state;

    private SystemDialog systemDialog;

    private bool isEnabled;

    private float timer;

    private void Start()
    {
        // gameData is cached here, so taps and Update rely on Start having run.
        this.gameData = this.dataManager.gameData;
        
        this.buttonObject.id = (int)Button.BANNER;
        this.buttonObject.RegisterEventHandler( this.ButtonEventHandler );

        this.state = State.HIDDEN;
    }

    public void SetEnabeld( bool enabled )
    {
        this.buttonObject.collider.enabled = enabled;
        base_.enabled = enabled;

		if (enabled) {
			// timer stores the absolute expiry time, for example shown at 30 seconds expires at
			// 90.
			timer = Time.time + DISP_TIME;
			// The banner ad is hidden while the hint banner shows, and shown again when it hides.
			adManager.setBannerAdVisivliry(false);
		} else {
			adManager.setBannerAdVisivliry(true);
		}

		this.isEnabled = enabled;
    }

    private void ButtonEventHandler( ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent )
    {
        switch ( touchEvent )
        {
        case ButtonObject.TouchEvent.ENDED:
            {
                switch ( (Button)buttonObject.id )
                {
                case Button.BANNER:
                    this.soundManager.PlaySeVo( SeVoId.SE_OPEN, false );
                    this.state = State.SHOWN;
                    this.fadeObject.Close();

                    //新着状態から取得済み状態にする
                    for ( int i = 0; i < 300; ++i )
                    {
                        // Only the first diary entry in standby-hint state, among ids 0 to 299, is
                        // promoted, then the loop breaks.
                        if ( gameData.GetDiaryState( i ) == GameData.DIARY_STATE_STAND_BY_HINT )
                        {
                            gameData.SetDiaryState( i, GameData.DIARY_STATE_NEW_HINT );
                            gameData.Save();
                            MainMenu mainMenu = (MainMenu)FindObjectOfType( typeof(MainMenu) );
                            mainMenu.SetDiaryNewMarkFlg( true );
                            break;
                        }
                    }
                
                    //ダイアログ表示
                    systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>( dialogPrefab, dialogParent );
                    systemDialog.SetContents( StringConst.GET_NEW_HINT_MESSAGE, 10f, 10f );
                    systemDialog.SetButton( null, "SystemButtons/CloseButton", 0, 1, ButtonEventHandler );
                    systemDialog.Open();
                    // Hiding the banner after the tap also brings the banner ad back.
                    this.SetEnabeld( false );
                    break;
                case Button.CLOSE:
                    this.soundManager.PlaySeVo( SeVoId.SE_CLOSE, false );
                    this.fadeObject.Open( true );
                    // The dialog is only asked to close here; Update destroys it once it reports
                    // closed.
                    systemDialog.Close();
                    break;
                }
                break;
            }
        }
    }

    public bool IsShownDialog()
    {
        // The reference is non-null from the tap until Update destroys the closed dialog.
        return this.systemDialog != null;
    }

    private void Update()
    {
        if ( this.state == State.SHOWN )
        {
            if ( this.systemDialog != null && this.systemDialog.IsClosed() )
            {
                // Clearing the reference makes IsShownDialog false and lets the check below return
                // the state to HIDDEN.
                Utils.Destroy( this.systemDialog );
                this.systemDialog = null;
            }

            //ダイアログを閉じつつフェードイン状態なら、元の状態に戻す
            if ( this.systemDialog == null && this.fadeObject.IsOpened() )
            {
                this.state = State.HIDDEN;
            }
        }
		
		//isEnabled == true が冗長にみえるが、Awakeで先にDisabledにさせた場合にうまく動かないので。。。
        if ( isEnabled == true && this.timer < Time.time )
        {
			// Once Time.time passes the stored expiry, the banner hides and the ad returns.
			this.SetEnabeld( false );
        }
    }
}
