using UnityEngine;

public class MainMenu : MonoBehaviour {
    public enum Mode {
        MAIN,
        SUB
    };
    public enum Page {
        MAIN,
        LABORATORY,
        QUEST,
        GUIDE_BOOK,
        DIARY,
        HELP,
        CODE
    };
    public enum Button {
        MAIN,
        DOCTOR,
        BOOK_SHELF,
        OTHER,
        LABORATORY,
        QUEST,
        GUIDE_BOOK,
        DIARY,
        HELP,
        SOUND,
        CODE,
        TITLE,
        CLOSE,
        GAME_FEAT
    }
    public ButtonObject mainButton;
    public ButtonObject doctorButton;
    public ButtonObject bookShelfButton;
    public ButtonObject otherButton;
    public ButtonObject laboratoryButton;
    public ButtonObject questButton;
    public ButtonObject guideButton;
    public ButtonObject diaryButton;
    public ButtonObject helpButton;
    public ButtonObject soundButton;
    public ButtonObject codeButton;
    public ButtonObject titleButton;
    public ButtonObject closeButton;
	public ButtonObject gamefeatButton;

    public Collider mainButtonInterceptor;
    public Collider doctorButtonInterceptor;
    public Collider bookShelfButtonInterceptor;
    public Collider otherButtonInterceptor;
    public Collider behindTouchInterceptor;

    public GameObject topMenu;
    public GameObject doctorMenu;
    public GameObject bookShelfMenu;
    public GameObject otherMenu;

    public Renderer doctorNewMark;
    public Renderer bookShelfNewMark;
    public Renderer laboratoryNewMark;
    public Renderer guideNewMark;
    public Renderer diaryNewMark;

    public delegate void EventHandler( AbstractScene nextScene );
    private event EventHandler eventHandler;

    private DataManager dataManager;
    private SoundManager soundManager;
    private Mode _mode;
    private Page page;
    private GameObject activeSubMenu;

    private bool laboratoryNewMarkFlg;
    private bool guideNewMarkFlg;
    private bool diaryNewMarkFlg;
    private bool _isTreeTutorial;
    private bool _isBgmDark;

    public Mode mode {get{return _mode;}}
    public bool isTreeTutorial {get{return _isTreeTutorial;}set{_isTreeTutorial = value;}}
    public bool isBgmDark {set{_isBgmDark = value;}}

    private void Awake() {
        mainButton.id = (int)Button.MAIN;
        mainButton.RegisterEventHandler( ButtonEventHandler );
        doctorButton.id = (int)Button.DOCTOR;
        doctorButton.RegisterEventHandler( ButtonEventHandler );
        bookShelfButton.id = (int)Button.BOOK_SHELF;
        bookShelfButton.RegisterEventHandler( ButtonEventHandler );
        otherButton.id = (int)Button.OTHER;
        otherButton.RegisterEventHandler( ButtonEventHandler );
        laboratoryButton.id = (int)Button.LABORATORY;
        laboratoryButton.RegisterEventHandler( ButtonEventHandler );
        questButton.id = (int)Button.QUEST;
        questButton.RegisterEventHandler( ButtonEventHandler );
        guideButton.id = (int)Button.GUIDE_BOOK;
        guideButton.RegisterEventHandler( ButtonEventHandler );
        diaryButton.id = (int)Button.DIARY;
        diaryButton.RegisterEventHandler( ButtonEventHandler );
        helpButton.id = (int)Button.HELP;
        helpButton.RegisterEventHandler( ButtonEventHandler );
        soundButton.id = (int)Button.SOUND;
        soundButton.RegisterEventHandler( ButtonEventHandler );
        codeButton.id = (int)Button.CODE;
        codeButton.RegisterEventHandler( ButtonEventHandler );
        titleButton.id = (int)Button.TITLE;
        titleButton.RegisterEventHandler( ButtonEventHandler );
		gamefeatButton.id = (int)Button.GAME_FEAT;
		gamefeatButton.RegisterEventHandler( ButtonEventHandler );
        closeButton.id = (int)Button.CLOSE;
        closeButton.RegisterEventHandler( ButtonEventHandler );
        closeButton.collider.enabled = false;

        behindTouchInterceptor.enabled = false;
        Utils.SetRenderersEnabled( doctorMenu.transform, false );
        Utils.SetCollidersEnabled( doctorMenu.transform, false );
        Utils.SetRenderersEnabled( bookShelfMenu.transform, false );
        Utils.SetCollidersEnabled( bookShelfMenu.transform, false );
        Utils.SetRenderersEnabled( otherMenu.transform, false );
        Utils.SetCollidersEnabled( otherMenu.transform, false );

        _mode = Mode.MAIN;
    }
    
    public void SetInfo( DataManager dataManager, SoundManager soundManager ) {
        this.dataManager = dataManager;
        this.soundManager = soundManager;

        GameData gameData = dataManager.gameData;
        laboratoryNewMarkFlg = ( gameData.ExistNewKit() || gameData.ExistNewItem() );
        guideNewMarkFlg = gameData.ExistNewGuideBookMenu();
        diaryNewMarkFlg = gameData.ExistNewDiary();
        doctorNewMark.enabled = laboratoryNewMarkFlg;
        bookShelfNewMark.enabled = guideNewMarkFlg || diaryNewMarkFlg;
    }

    public void RegisterEventHandler( EventHandler eventHandler ) {
        this.eventHandler += eventHandler;
    }

    public void OnSlideInAnimationEnd() {
        switch ( _mode ) {
            case Mode.MAIN:
                SetPage( page );
                Utils.SetRenderersEnabled( activeSubMenu.transform, false );
                break;
        }
    }
    public void OnSlideOutAnimationEnd() {
        switch ( _mode ) {
            case Mode.SUB:
                Utils.SetCollidersEnabled( activeSubMenu.transform, true );
                if ( _isTreeTutorial ) {
                    questButton.collider.enabled = false;
                }
                if ( page == Page.LABORATORY ) {
                    laboratoryButton.collider.enabled = false;
                }
                else if ( page == Page.QUEST ) {
                    questButton.collider.enabled = false;
                }
                else if ( page == Page.GUIDE_BOOK ) {
                    guideButton.collider.enabled = false;
                }
                else if ( page == Page.DIARY ) {
                    diaryButton.collider.enabled = false;
                }
                else if ( page == Page.HELP ) {
                    helpButton.collider.enabled = false;
                }
                else if ( page == Page.CODE ) {
                    codeButton.collider.enabled = false;
                }
                closeButton.collider.enabled = true;
                break;
        }
    }
    public void SetPage( Page page ) {
        this.page = page;
        Utils.SetCollidersEnabled( topMenu.transform, true );
        mainButton.ChangeState( ButtonObject.State.UP );
        doctorButton.ChangeState( ButtonObject.State.UP );
        bookShelfButton.ChangeState( ButtonObject.State.UP );
        otherButton.ChangeState( ButtonObject.State.UP );
        switch ( page ) {
            case Page.MAIN:
                mainButton.ChangeState( ButtonObject.State.DOWN );
                mainButton.collider.enabled = false;
                break;
        }
    }
    public void SetLaboratoryNewMarkFlg( bool enabled ) {
        laboratoryNewMarkFlg = enabled;
        doctorNewMark.enabled = enabled;
    }
    public void SetGuideNewMarkFlg( bool enabled ) {
        guideNewMarkFlg = enabled;
        if ( enabled ) {
            bookShelfNewMark.enabled = true;
        }
        else {
            if ( !diaryNewMarkFlg ) {
                bookShelfNewMark.enabled = false;
            }
        }
    }
    public void SetDiaryNewMarkFlg( bool enabled ) {
        diaryNewMarkFlg = enabled;
        if ( enabled ) {
            bookShelfNewMark.enabled = true;
        }
        else {
            if ( !guideNewMarkFlg ) {
                bookShelfNewMark.enabled = false;
            }
        }
    }

    private void ButtonEventHandler( ButtonObject button, ButtonObject.TouchEvent touchEvent ) {
        switch ( touchEvent ) {
            case ButtonObject.TouchEvent.ENDED:
                switch ( button.id ) {
                    case (int)Button.MAIN:
                        soundManager.PlaySeVo( SeVoId.SE_DECIDE );
                        eventHandler( new MainScene() );
                        break;
                    case (int)Button.DOCTOR:
                        soundManager.PlaySeVo( SeVoId.SE_NEXT );
                        OpenSubMenu( doctorMenu );
                        if ( page == Page.LABORATORY ) {
                            laboratoryButton.ChangeState( ButtonObject.State.DOWN );
                        }
                        else if( page == Page.QUEST ) {
                            questButton.ChangeState( ButtonObject.State.DOWN );
                        }
                        laboratoryNewMark.enabled = laboratoryNewMarkFlg;
                        break;
                    case (int)Button.BOOK_SHELF:
                        soundManager.PlaySeVo( SeVoId.SE_NEXT );
                        OpenSubMenu( bookShelfMenu );
                        if ( page == Page.GUIDE_BOOK ) {
                            guideButton.ChangeState( ButtonObject.State.DOWN );
                        }
                        else if ( page == Page.DIARY ) {
                            diaryButton.ChangeState( ButtonObject.State.DOWN );
                        }
                        else if ( page == Page.HELP ) {
                            helpButton.ChangeState( ButtonObject.State.DOWN );
                        }
                        guideNewMark.enabled = guideNewMarkFlg;
                        diaryNewMark.enabled = diaryNewMarkFlg;
                        break;
                    case (int)Button.OTHER:
                        soundManager.PlaySeVo( SeVoId.SE_NEXT );
                        OpenSubMenu( otherMenu );
                        if ( page == Page.CODE ) {
                            codeButton.ChangeState( ButtonObject.State.DOWN );
                        }
                        soundButton.ChangeState( dataManager.optionData.isSoundOn ? ButtonObject.State.UP : ButtonObject.State.DOWN );
                        break;
                    case (int)Button.LABORATORY:
                        soundManager.PlaySeVo( SeVoId.SE_DECIDE );
                        eventHandler( new LaboratoryMenuScene( _isTreeTutorial ) );
                        break;
                    case (int)Button.QUEST:
                        soundManager.PlaySeVo( SeVoId.SE_DECIDE );
                        eventHandler( new QuestScene() );
                        break;
                    case (int)Button.GUIDE_BOOK:
                        soundManager.PlaySeVo( SeVoId.SE_DECIDE );
                        eventHandler( new GuideBookMenuScene( -1 ) );
                        break;
                    case (int)Button.DIARY:
                        soundManager.PlaySeVo( SeVoId.SE_DECIDE );
                        eventHandler( new DiaryScene() );
                        break;
                    case (int)Button.HELP:
                        soundManager.PlaySeVo( SeVoId.SE_DECIDE );
                        eventHandler( new HelpScene() );
                        break;
                    case (int)Button.SOUND:
                        bool soundOn = !dataManager.optionData.isSoundOn;
                        dataManager.optionData.isSoundOn = soundOn;
                        dataManager.optionData.Save();
                        if ( soundOn ) {
                            if ( _isBgmDark ) {
                                soundManager.PlayBgmJgl( BgmJglId.BGM_DARK );
                            }
                            else {
                                soundManager.PlayBgmJgl( BgmJglId.BGM_MAIN );
                            }
                        }
                        else {
                            soundManager.StopAll();
                        }
                        soundButton.ChangeState( dataManager.optionData.isSoundOn ? ButtonObject.State.UP : ButtonObject.State.DOWN );
                        break;
                    case (int)Button.CODE:
                        soundManager.PlaySeVo( SeVoId.SE_DECIDE );
                        eventHandler( new CodeScene() );
                        break;
                    case (int)Button.TITLE:
                        soundManager.PlaySeVo( SeVoId.SE_DECIDE );
                        eventHandler( new TitleScene() );
                        break;
                    case (int)Button.CLOSE:
                        soundManager.PlaySeVo( SeVoId.SE_BACK );
                        CloseSubMenu();
                        break;
                    case (int)Button.GAME_FEAT:
						#if UNITY_ANDROID
							AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
							AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"); 
							AndroidJavaObject controller = new AndroidJavaObject( "jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController");
							controller.Call( "show", currentActivity);
							controller.Dispose();
							unityPlayer.Dispose();
							currentActivity.Dispose();
						#endif
                        break;
                }
                break;
        }
    }
    private void didShowGameFeat(string _msg){
    }
     
    private void didCloseGameFeat(string _msg){
    }

    private void OpenSubMenu( GameObject subMenu ) {
        _mode = Mode.SUB;
        Utils.SetCollidersEnabled( topMenu.transform, false );
        Utils.SetCollidersEnabled( subMenu.transform, false );
        behindTouchInterceptor.enabled = true;
        foreach ( ButtonObject button in subMenu.GetComponentsInChildren<ButtonObject>() ) {
            button.ChangeState( ButtonObject.State.UP );
        }

        PlayAnimation( this.animation );
        PlayAnimation( subMenu.animation );

        activeSubMenu = subMenu;
    }

    public void CloseSubMenu() {
        _mode = Mode.MAIN;
        closeButton.collider.enabled = false;
        behindTouchInterceptor.enabled = false;
        Utils.SetCollidersEnabled( activeSubMenu.transform, false );

        PlayBackwardsAnimation( this.animation );
        PlayBackwardsAnimation( activeSubMenu.animation );
    }

    private void PlayAnimation( Animation animation ) {
        foreach ( AnimationState state in animation ) {
            state.speed = 1;
        }
        animation.Play();
    }

    private void PlayBackwardsAnimation( Animation animation ) {
        foreach ( AnimationState state in animation ) {
            state.speed = -1;
            state.normalizedTime = 1;
        }
        animation.Play();
    }
}
