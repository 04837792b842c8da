/*
 * Sets up the main cage scene and feeds its state machine. Init instantiates each prefab on its
 * layer and rebuilds every floor and tree slot from saved game data. It also wires event handlers,
 * which only record input into fields such as touched, nextScene and the position queues; the
 * state machine elsewhere reads and clears them. PreProc advances time-driven game data on each
 * call: baby births while a drink lasts, sickness and infection, item expiry, and day and night.
 * As a network client, the scene requests a file named from downloadDiaryId, saves the reply and
 * starts building an asset bundle from it. Dispose destroys the objects that Init did not hand to
 * auto-release.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SmoothMoves;

/**
 * メインシーン（飼育ケージ）の状態、ボタン、変数、初期化、終了処理、前処理、通信とイベントハンドラです.
 */
public partial class MainScene : AbstractScene, INetworkClient {

	/** 状態 */
	private enum State {
		/// <summary>
		/// States come in groups per flow, such as INIT, working and FINAL steps. Init starts the
		/// machine at INIT through SetNextState. The transitions themselves are driven by
		/// SetNextState calls in the state processing.
		/// </summary>
		INIT,
		FADE_OPEN,

		MAIN_INIT,
		MAIN,

		PINCH_MODE_INIT,
		PINCH_MODE,
		PINCH_MODE_FINAL,

		USE_DRINK_CONFIRM_INIT,
		USE_DRINK_CONFIRM,
		USE_DRINK_CONFIRM_FINAL,

		COLLECT_OYAJI_MODE_INIT,
		COLLECT_OYAJI_MODE_INIT_2,
		COLLECT_OYAJI_MODE_INIT_3,
		COLLECT_OYAJI_MODE,
		COLLECT_OYAJI_MODE_FINAL,
		COLLECT_OYAJI_MODE_FINAL_2,
		COLLECT_OYAJI_MODE_FINAL_3,

		GET_NEW_OYAJI_INIT,
		GET_NEW_OYAJI_INIT_2,
		GET_NEW_OYAJI_INIT_3,
		GET_NEW_OYAJI,
		GET_NEW_OYAJI_FINAL,

		LEVEL_UP_INIT,
		LEVEL_UP_INIT_2,
		LEVEL_UP,
		LEVEL_UP_FINAL,

		LEVEL_UP_BONUS_INIT,
		LEVEL_UP_BONUS,
		LEVEL_UP_BONUS_FINAL,

		GET_DROP_BONUS_MESSAGE_INIT,
		GET_DROP_BONUS_MESSAGE,
		GET_DROP_BONUS_MESSAGE_FINAL,

		NO_COLLECT_OYAJI_MESSAGE_INIT,
		NO_COLLECT_OYAJI_MESSAGE,
		NO_COLLECT_OYAJI_MESSAGE_FINAL,

		DIARY_EVENT_MODE_INIT,
		DIARY_EVENT_MODE_INIT_2,
		DIARY_EVENT_MODE_INIT_3,
		DIARY_EVENT_MODE_STEP_1,
		DIARY_EVENT_MODE_STEP_2,
		DIARY_EVENT_MODE_STEP_3,
		DIARY_EVENT_MODE_STEP_4,
		DIARY_EVENT_MODE_STEP_5,

		NETWORK_CONNECTION_INIT,
		NETWORK_CONNECTION_INIT_2,
		NETWORK_CONNECTION,

		ASSET_BUNDLE_CREATE,

		SHOW_DIARY_DIALOG_INIT,
		SHOW_DIARY_DIALOG_INIT_2,
		SHOW_DIARY_DIALOG,
		SHOW_DIARY_DIALOG_FINAL,

		ITEM_BOX_MODE_INIT,
		ITEM_BOX_MODE_INIT_2,
		ITEM_BOX_MODE,
		ITEM_BOX_MODE_FINAL,

		BUY_ITEM_CONFIRM_INIT,
		BUY_ITEM_CONFIRM,
		BUY_ITEM_CONFIRM_GOTO_SHOP,
		BUY_ITEM_CONFIRM_CANCEL,

		USE_ITEM_CONFIRM_INIT,
		USE_ITEM_CONFIRM,
		USE_ITEM_CONFIRM_USE,
		USE_ITEM_CONFIRM_CANCEL,

		REMOVE_ITEM_CONFIRM_INIT,
		REMOVE_ITEM_CONFIRM,
		REMOVE_ITEM_CONFIRM_YES,
		REMOVE_ITEM_CONFIRM_NO,

		PUT_OYAJI_MODE_INIT,
		PUT_OYAJI_MODE,
		PUT_OYAJI_MODE_PUT,
		PUT_OYAJI_MODE_PUT_2,
		PUT_OYAJI_MODE_PUT_3,
		PUT_OYAJI_MODE_CANCEL,

		SAME_EFFECT_TYPE_ITEM_MESSAGE_INIT,
		SAME_EFFECT_TYPE_ITEM_MESSAGE,
		SAME_EFFECT_TYPE_ITEM_MESSAGE_USE,
		SAME_EFFECT_TYPE_ITEM_MESSAGE_CANCEL,

		FULL_ITEM_SLOT_MESSAGE_INIT,
		FULL_ITEM_SLOT_MESSAGE,
		FULL_ITEM_SLOT_MESSAGE_FINAL,

		FULL_OYAJI_MESSAGE_INIT,
		FULL_OYAJI_MESSAGE,
		FULL_OYAJI_MESSAGE_FINAL,

		GET_NEW_PACKAGE_INIT,
		GET_NEW_PACKAGE,
		GET_NEW_PACKAGE_FINAL,

		GET_NEW_QUEST_INIT,
		GET_NEW_QUEST_STEP_1,
		GET_NEW_QUEST_STEP_2,
		GET_NEW_QUEST,
		GET_NEW_QUEST_FINAL,

		CLEAR_QUEST_INIT,
		CLEAR_QUEST_STEP_1,
		CLEAR_QUEST_STEP_2,
		CLEAR_QUEST_STEP_3,
		CLEAR_QUEST,
		CLEAR_QUEST_REWARD,
		CLEAR_QUEST_FINAL,

		TIME_ERROR_MESSAGE_INIT,
		TIME_ERROR_MESSAGE,
		TIME_ERROR_MESSAGE_FINAL,

		INTRO_TUTORIAL_MESSAGE_1_INIT,
		INTRO_TUTORIAL_MESSAGE_1,
		INTRO_TUTORIAL_DIARY_1_INIT,
		INTRO_TUTORIAL_DIARY_1,
		INTRO_TUTORIAL_DIARY_1_FINAL,
		INTRO_TUTORIAL_MESSAGE_2_INIT,
		INTRO_TUTORIAL_MESSAGE_2,
		INTRO_TUTORIAL_DRINK_INIT,
		INTRO_TUTORIAL_DRINK,
		INTRO_TUTORIAL_USE_DRINK_CONFIRM_INIT,
		INTRO_TUTORIAL_USE_DRINK_CONFIRM,
		INTRO_TUTORIAL_MESSAGE_3_INIT,
		INTRO_TUTORIAL_MESSAGE_3,
		INTRO_TUTORIAL_MESSAGE_4_INIT,
		INTRO_TUTORIAL_MESSAGE_4,
		INTRO_TUTORIAL_MESSAGE_5_INIT,
		INTRO_TUTORIAL_MESSAGE_5,
		INTRO_TUTORIAL_CREATE_BABY,
		INTRO_TUTORIAL_DIARY_2_INIT,
		INTRO_TUTORIAL_DIARY_2,
		INTRO_TUTORIAL_DIARY_2_FINAL,
		INTRO_TUTORIAL_CREATE_ADULT,
		INTRO_TUTORIAL_MESSAGE_6_INIT,
		INTRO_TUTORIAL_MESSAGE_6,
		INTRO_TUTORIAL_COLLECT_INIT,
		INTRO_TUTORIAL_COLLECT,
		INTRO_TUTORIAL_MESSAGE_7_INIT,
		INTRO_TUTORIAL_MESSAGE_7_INIT_2,
		INTRO_TUTORIAL_MESSAGE_7,
		INTRO_TUTORIAL_COLLECT_MODE_INIT,
		INTRO_TUTORIAL_COLLECT_MODE,
		INTRO_TUTORIAL_COLLECT_MODE_FINAL,
		INTRO_TUTORIAL_GUIDE_BOOK_INIT,
		INTRO_TUTORIAL_GUIDE_BOOK_INIT_2,
		INTRO_TUTORIAL_GUIDE_BOOK_INIT_3,
		INTRO_TUTORIAL_GUIDE_BOOK,
		INTRO_TUTORIAL_GUIDE_BOOK_FINAL,
		INTRO_TUTORIAL_MESSAGE_8_INIT,
		INTRO_TUTORIAL_MESSAGE_8,
		INTRO_TUTORIAL_MESSAGE_9_INIT,
		INTRO_TUTORIAL_MESSAGE_9,
		INTRO_TUTORIAL_MESSAGE_10_INIT,
		INTRO_TUTORIAL_MESSAGE_10,
		INTRO_TUTORIAL_MESSAGE_FINAL_INIT,
		INTRO_TUTORIAL_MESSAGE_FINAL,

		DIARY_TUTORIAL_1_MESSAGE_1_INIT,
		DIARY_TUTORIAL_1_MESSAGE_1,

		DIARY_TUTORIAL_2_MESSAGE_1_INIT,
		DIARY_TUTORIAL_2_MESSAGE_1,
		DIARY_TUTORIAL_2_MESSAGE_1_FINAL,
		DIARY_TUTORIAL_2_REMOVE_OYAJI,
		DIARY_TUTORIAL_2_CREATE_OYAJI,
		DIARY_TUTORIAL_2_MESSAGE_2_INIT,
		DIARY_TUTORIAL_2_MESSAGE_2,
		DIARY_TUTORIAL_2_EVENT_MODE_INIT,
		DIARY_TUTORIAL_2_EVENT_MODE_INIT_2,
		DIARY_TUTORIAL_2_EVENT_MODE_STEP_1,
		DIARY_TUTORIAL_2_EVENT_MODE_STEP_2,
		DIARY_TUTORIAL_2_EVENT_MODE_STEP_3,
		DIARY_TUTORIAL_2_DIARY_DIALOG_INIT,
		DIARY_TUTORIAL_2_DIARY_DIALOG,
		DIARY_TUTORIAL_2_DIARY_DIALOG_FINAL,
		DIARY_TUTORIAL_2_EVENT_MODE_STEP_4,
		DIARY_TUTORIAL_2_EVENT_MODE_STEP_5,
		DIARY_TUTORIAL_2_MESSAGE_3_INIT,
		DIARY_TUTORIAL_2_MESSAGE_3,
		DIARY_TUTORIAL_2_COLLECT_MODE_INIT,
		DIARY_TUTORIAL_2_COLLECT_MODE,
		DIARY_TUTORIAL_2_GUIDE_BOOK_INIT,
		DIARY_TUTORIAL_2_GUIDE_BOOK_INIT_2,
		DIARY_TUTORIAL_2_GUIDE_BOOK_INIT_3,
		DIARY_TUTORIAL_2_GUIDE_BOOK,
		DIARY_TUTORIAL_2_GUIDE_BOOK_FINAL,

		TREE_TUTORIAL_MESSAGE_1_INIT,
		TREE_TUTORIAL_MESSAGE_1,
		TREE_TUTORIAL_MESSAGE_1_FINAL,
		TREE_TUTORIAL_DOCTOR_INIT,
		TREE_TUTORIAL_DOCTOR,
		TREE_TUTORIAL_LABORATORY_INIT,
		TREE_TUTORIAL_LABORATORY,
		TREE_TUTORIAL_GOTO_LABORATORY_INIT,
		TREE_TUTORIAL_GOTO_LABORATORY,

		ITEM_TUTORIAL_MESSAGE_1_INIT,
		ITEM_TUTORIAL_MESSAGE_1,
		ITEM_TUTORIAL_ITEM_BOX_INIT,
		ITEM_TUTORIAL_ITEM_BOX,
		ITEM_TUTORIAL_ITEM_BOX_MODE_INIT,
		ITEM_TUTORIAL_ITEM_BOX_MODE_INIT_2,
		ITEM_TUTORIAL_ITEM_BOX_MODE_INIT_3,
		ITEM_TUTORIAL_ITEM_BOX_MODE,
		ITEM_TUTORIAL_ITEM_BOX_MODE_FINAL,
		ITEM_TUTORIAL_USE_ITEM_CONFIRM_INIT,
		ITEM_TUTORIAL_USE_ITEM_CONFIRM,
		ITEM_TUTORIAL_USE_ITEM_CONFIRM_USE,
		ITEM_TUTORIAL_USE_ITEM_CONFIRM_CANCEL,
		ITEM_TUTORIAL_MESSAGE_2_INIT,
		ITEM_TUTORIAL_MESSAGE_2,

		FLOWER_TUTORIAL_MESSAGE_INIT,
		FLOWER_TUTORIAL_MESSAGE_INIT_2,
		FLOWER_TUTORIAL_MESSAGE,

		SICK_TUTORIAL_MESSAGE_INIT,
		SICK_TUTORIAL_MESSAGE_INIT_2,
		SICK_TUTORIAL_MESSAGE,

		TWEET_TUTORIAL_MESSAGE_1_INIT,
		TWEET_TUTORIAL_MESSAGE_1,
		TWEET_TUTORIAL_MESSAGE_1_FINAL,

		TWEET_CONFIRM_INIT,
		TWEET_CONFIRM,
		TWEET_CONFIRM_CANCEL,

		TWEET_INIT,
		TWEET_INIT_2,
		TWEET_INIT_3,
		TWEET,
		TWEET_FINIFH,

		TWEET_ERROR_MESSAGE_INIT,
		TWEET_ERROR_MESSAGE,
		TWEET_ERROR_MESSAGE_FINISH,

		LINE_ERROR_MESSAGE_INIT,
		LINE_ERROR_MESSAGE,
		LINE_ERROR_MESSAGE_FINISH,

		SP_DIARY_INIT,
		SP_NETWORK_CONNECTION_INIT,
		SP_NETWORK_CONNECTION_INIT_2,
		SP_NETWORK_CONNECTION,
		SP_ASSET_BUNDLE_CREATE,
		SHOW_SP_DIARY_DIALOG_INIT,
		SHOW_SP_DIARY_DIALOG_INIT_2,
		SHOW_SP_DIARY_DIALOG,
		SHOW_SP_DIARY_DIALOG_FINAL,

		CHANGE_SCENE_INIT,
		CHANGE_SCENE,

		/// <summary>
		/// The state to resume afterwards is kept in afterAidAdState.
		/// </summary>
		WAIT_AID_AD,
	}

	/** ボタンID */
	private enum Button {
		/// <summary>
		/// NONE means no pending input. ButtonEventHandler casts a ButtonObject id straight to this
		/// enum, so ids and member order must agree.
		/// </summary>
		NONE,

		COLLECT,
		ITEM_SLOT,
		/// <summary>
		/// DRINK1 through DRINK5 must stay consecutive and in this order, because Init assigns each
		/// drink button the id DRINK1 + i.
		/// </summary>
		DRINK1,
		DRINK2,
		DRINK3,
		DRINK4,
		DRINK5,
		ITEM_BOX,

		FLOOR_DROP_ITEM,
		TREE_DROP_ITEM,
		SCREEN,

		ITEM,
		LEFT,
		RIGHT,

		CLOSE,
		BACK,
		NEXT,
		USE,
		YES,
		NO,
		TWEET,
		LINE,
	}

	/** ツイートの種類 */
	private enum TweetMode {
		/// <summary>
		/// Chooses the first line and the extra body that CreateTweetMessage and CreateLineMessage
		/// build.
		/// </summary>
		GUIDE_BOOK,
		DIARY,
	}

	/** ヒントバナーを表示する割合 */
	private const int HINT_BANNER_DISPLAY_RATE = 100;

	/** OLかなパックの特別なにっきID */
	private const int OL_KANA_PACK_SP_DIARY_ID = 200;
	/** OLかなパックの特別なにっきを始めるクエストID */
	private const int OL_KANA_PACK_SP_DIARY_TRIGER_QUEST_ID = 200;

	/** 通信エラーのにっきID */
	private const int NETWORK_ERROR_DIARY_ID = -3;

	/** メイン画面のUIのレイヤー */
	private const string MAIN_UI_LAYER = LayerConst.LAYER_15;

	/** 広告の領域の高さ */
	private const float AD_AREA_HEIGHT = 100f;

	/** ピンチ中の戻るボタンのY座標 */
	private const float PINCH_BACK_BUTTON_POS_Y = -602f;

	/** ピンチ中にケージを動かし始める移動量（ダイアログの文字の大きさにも使う） */
	private const float PINCH_MOVE_THRESHOLD = 10f;

	/** アイテム箱の戻るボタンの座標 */
	private const float ITEM_BOX_BACK_BUTTON_POS_X = 397f;
	private const float ITEM_BOX_BACK_BUTTON_POS_Y = -602f;

	/** 採集モードでおやぢを手前に出した分を戻すZ */
	private const float COLLECT_OYAJI_MODE_OFFSET_Z = 500f;

	/** 待ち時間（秒） */
	private const float OYAJI_UPDATE_WAIT = 1f;
	private const float EMOTION_ICON_WAIT = 2f;
	private const float TUTORIAL_BABY_WAIT_1 = 0.5f;
	private const float TUTORIAL_SICK_WAIT = 1.5f;

	/** 成長時間と寿命のばらつき */
	private const float RANDOM_GROWTH_TIME_COEFFICIENT = 0.5f;
	private const float RANDOM_LIFE_TIME_COEFFICIENT = 0.5f;

	/** 演出のアニメーション名 */
	private const string LEVEL_UP_ANIMATION_NAME = "LevelUp";
	private const string NEW_GUIDE_BOOK_ANIMATION_NAME = "NewGuideBook";
	private const string NEW_QUEST_ANIMATION_NAME = "NewQuest";
	private const string CLEAR_QUEST_ANIMATION_NAME = "ClearQuest";

	/** 採集したおやぢの声 */
	private static readonly SeVoId[][] VOICE_TABLE = {
		new SeVoId[]{ SeVoId.VO_OYAJI1_1, SeVoId.VO_OYAJI1_2, SeVoId.VO_OYAJI1_3 },
		new SeVoId[]{ SeVoId.VO_OYAJI2_1, SeVoId.VO_OYAJI2_2, SeVoId.VO_OYAJI2_3 },
		new SeVoId[]{ SeVoId.VO_OYAJI3_1, SeVoId.VO_OYAJI3_2, SeVoId.VO_OYAJI3_3 },
		new SeVoId[]{ SeVoId.VO_OYAJI4_1, SeVoId.VO_OYAJI4_2, SeVoId.VO_OYAJI4_3 },
	};
	/// <summary>
	/// Holds four equal weights, one for each of the four rows of VOICE_TABLE. Keep both tables the
	/// same length.
	/// </summary>
	private static readonly int[] VOICE_WEIGHT_TABLE = { 25, 25, 25, 25 };

	/** 採集した花の音 */
	private static readonly List<SeVoId> DEAD_SE_TABLE = new List<SeVoId>{ SeVoId.SE_DEAD_1, SeVoId.SE_DEAD_2, SeVoId.SE_DEAD_3 };

	// マネージャーとデータ
	private HintBannerManager hintBannerManager;
	private SNSManager snsManager;
	private GameData gameData;
	private CageInfo cageInfo;
	/// <summary>
	/// Milliseconds from Utils.GetCurrentTimeMilliseconds. It is refreshed in Init and at the start
	/// of every PreProc, and every time comparison in PreProc uses it.
	/// </summary>
	private long currentTime;
	/// <summary>
	/// Set by PreProc when the device clock reads earlier than the last saved update time.
	/// </summary>
	private bool isTimeError;
	private bool timeErrorDispFlg;
	/// <summary>
	/// While this is true, PreProc skips updating the drink timer gauge.
	/// </summary>
	private bool isTutorial;

	// フェード
	private FadeObject sceneFade;
	private FadeObject dialogFade;
	private FadeObject collectModeFade;
	private FadeObject diaryEventModeFade;
	private FadeObject itemBoxModeFade;
	private FadeObject twitterFade;

	// ケージとUI
	private RoomBgManager roomBgManager;
	private OyajiManager oyajiManager;
	private DropBonusManager dropBonusManager;
	private OyajiCursorManager oyajiCursorManager;
	private MainSceneTitle title;
	private MainMenu mainMenu;
	private ButtonObject collectButton;
	private PointLabel pointLabel;
	private LevelPanel levelPanel;
	private ItemSlot itemSlot;
	private ItemSlotWindow itemSlotWindow;
	private ButtonObject[] drinkButtons;
	private ButtonObject itemBoxButton;
	private Transform layersTransform;

	// ダイアログと演出
	private SystemDialog systemDialog;
	private TutorialDialog tutorialDialog;
	private TutorialCursor tutorialCursor;
	private GuideBookDialog guideBookDialog;
	private DiaryDialog diaryDialog;
	private QuestDialog questDialog;
	private EventWindow eventWindow;
	private ButtonObject screenButton;
	private BoneAnimation newGuideBookAnimation;
	private ParticleSystem newGuideBookEffect;
	private BoneAnimation levelUpAnimation;
	private ParticleSystem levelUpEffect;
	private BoneAnimation newQuestAnimation;
	private ParticleSystem newQuestEffect;
	private BoneAnimation clearQuestAnimation;
	private ParticleSystem clearQuestEffect;
	private float timer;

	// 入力と遷移
	private Button touched;
	/// <summary>
	/// Set by MainMenuEventHandler when the menu asks to leave the scene.
	/// </summary>
	private AbstractScene nextScene;
	private State afterTweetState;
	private State afterAidAdState;

	// ピンチ
	private bool pinchStartFlg;
	/// <summary>
	/// Gates pinch dragging: SIMPLE_MOVE only starts moving the cage while this is set.
	/// </summary>
	private bool pinchModeFlg;
	private bool isPinching;
	private bool isPinchMoving;
	private Vector2 pinchStartCenterPos;
	private Vector2 pinchCenterPos;
	private float pinchDistance;
	private Vector2 pinchMoveStartPosition;
	private Vector2 pinchMovePosition;
	private GameObject pinchParent;
	private Vector3 pinchParentBasePosition;
	private ButtonObject pinchBackButton;
	private float currentZoomRatio;
	private float tempZoomRatio;

	// 飲み物
	private int selectedDrinkId;

	// 採集
	private ButtonObject collectBackButton;
	/// <summary>
	/// Floor and tree positions picked through the cursor handler are queued here in the order they
	/// were touched.
	/// </summary>
	private Queue<int> selectedFloorPositionQueue;
	private Queue<int> selectedTreePotisionQueue;
	private int selectedDropBonusPosition;
	private Queue<int> floorSickPositionQueue;
	private Queue<int> treeSickPositionQueue;
	private Queue<int> floorDeadPositionQueue;
	private Queue<int> treeDeadPositionQueue;
	private Queue<int> newGuideBookQueue;
	private int tempCollectedSickOyajiNum;
	private bool levelUpAfterGuideBook;
	private bool isWaitingLevelUpEffect;
	private bool startLevelUpEffectFlg;
	/// <summary>
	/// While this is set, CollectEventHandler drops the reported point and exp instead of adding
	/// them.
	/// </summary>
	private bool noAddPointExpFlg;
	/// <summary>
	/// Points and exp gathered from collect events since these totals were last used.
	/// </summary>
	private int addPoint;
	private int addExp;
	private int bonusIndex;
	/// <summary>
	/// Has one slot per VOICE_TABLE row and is sized from that table in Init.
	/// </summary>
	private int[] voiceIndexs;
	private int deadSeTableIndex;

	// しせつにっき
	private Queue<DiaryEventInfo> diaryEventQueue;
	private List<DiaryEventInfo> currentDiaryEventInfoList;
	/// <summary>
	/// Names both the resource requested in Write and the local file saved in Read, so it must be
	/// set before the request is sent.
	/// </summary>
	private int downloadDiaryId;
	private int spDiaryId;
	/// <summary>
	/// Filled by Read. The bundle is created asynchronously, so the request has to be checked for
	/// completion before it is used.
	/// </summary>
	private AssetBundleCreateRequest assetBundleCreateRequest;

	// クエストとパッケージ
	private Queue<int> clearQuestIdQueue;
	private Queue<int> newQuestIdQueue;
	private Queue<int> newPackageIdQueue;

	// アイテム箱
	private ItemBox itemBox;
	private GameObject itemBoxTitle;
	private ButtonObject itemBoxBackButton;
	/// <summary>
	/// Holds the previous, current and next item box pages at indexes 0, 1 and 2. ShiftPageToLeft
	/// and ShiftPageToRight rotate them.
	/// </summary>
	private ItemBoxPage[] pages;
	private int itemBoxType;
	/// <summary>
	/// Written by TabMenuEventHandler. It stays separate from itemBoxType until a tab change is
	/// applied.
	/// </summary>
	private int itemBoxNextType;
	/// <summary>
	/// Zero-based page index. The page label shows it plus one.
	/// </summary>
	private int itemBoxCurrentPageNo;
	private int itemBoxTotalPageNum;
	private int selectedItemBoxItemId;
	private int targetItemSlotIndex;
	private ButtonObject putBackButton;

	// チュートリアル
	private int tutorialBabyIndex;

	// ツイート
	private TweetMode tweetMode;
	private int tweetGuideBookId;
	private int tweetDiaryId;
	private string[] tweetMessage;

	#region implements INetworkClient

	/// <summary>
	/// Writes a body only for the resource command; any other command writes nothing.
	/// </summary>
	void INetworkClient.Write(int requestCommand, DataOutputStream dout){
		switch(requestCommand){
		case ServletConst.REQCMD_RESOURCE:
			// The requested name is the diary file header followed by the decimal digits of
			// downloadDiaryId. Read saves the reply under this same name.
			dout.WriteUTF8(DiaryScene.DIARY_DATA_FILE_HEADER + downloadDiaryId, true);
			break;
		}
	}

	/// <summary>
	/// Handles only the resource tag and returns true once its bytes have been consumed. Any other
	/// tag returns false without reading from the stream.
	/// </summary>
	bool INetworkClient.Read(int responseTag, DataInputStream din){
		switch(responseTag){
		case ServletConst.RESTAG_RESOURCE:
			// The payload is length-prefixed: an int size comes first, then exactly that many
			// bytes.
			int size = din.ReadInt(true);
			byte[] data = din.ReadBytes(size, false);
			// The same bytes are saved to local storage and then passed to
			// AssetBundle.CreateFromMemory, which builds the bundle asynchronously.
			Utils.SaveLocalFile(DiaryScene.DIARY_DATA_FILE_HEADER + downloadDiaryId, data, true);
			assetBundleCreateRequest = AssetBundle.CreateFromMemory(data);
			return true;
		}
		return false;
	}

	#endregion

	/// <summary>
	/// Builds the whole scene in a fixed order, with backgrounds first, then the cage occupants,
	/// the UI, gestures and fades. debugStep advances after each block, so its value shows how far
	/// Init got.
	/// </summary>
	protected override void Init(){
		debugStep = DebugStepConst.MAIN_SCENE_INIT_STEP;

		// Dispose sets the client back to null.
		networkManager.SetClient(this);
		hintBannerManager = Utils.GetHintBannerManager();
		snsManager = Utils.GetSNSManager();
		gameData = dataManager.gameData;
		// cageInfo supplies the slot counts and position info that the manager creation and the
		// occupant loops below depend on, so it must be loaded first.
		cageInfo = dataManager.GetCageInfo(gameData.cageId);
		currentTime = Utils.GetCurrentTimeMilliseconds();
		layersTransform = GameObject.Find(LayerConst.LAYERS).transform;
		debugStep++;

		// シーンフェード
		sceneFade = Utils.InstantiatePrefabComponent<FadeObject>(PrefabConst.SCENE_FADE, LayerConst.LAYER_1);
		// The scene fade starts fully closed, so the screen stays covered while the rest of the
		// scene is built.
		sceneFade.CloseImmediately();
		// Objects passed to StackAutoRelease are released by the base scene. oyajiManager and
		// itemSlotWindow are not passed here, so Dispose destroys them itself.
		StackAutoRelease(sceneFade);
		debugStep++;

		// 部屋の背景
		roomBgManager = Utils.InstantiatePrefabComponent<RoomBgManager>(PrefabConst.ROOM_BG_MANAGER, LayerConst.LAYER_24);
		// The day or night state comes from currentTime. PreProc keeps it updated through Proc.
		roomBgManager.SetInfo(gameData.cageId, LayerConst.LAYER_24, LayerConst.LAYER_23, GetRoomBgState(currentTime));
		StackAutoRelease(roomBgManager);
		debugStep++;

		// ケージ背景
		CageBg cageBg = Utils.InstantiatePrefabComponent<CageBg>(PrefabConst.CAGE_BG, LayerConst.LAYER_23);
		cageBg.SetInfo(dataManager, gameData.cageId);
		StackAutoRelease(cageBg);
		debugStep++;

		// 床と木の背景
		FloorTreeBg floorTreeBg = Utils.InstantiatePrefabComponent<FloorTreeBg>(PrefabConst.FLOOR_TREE_BG, LayerConst.LAYER_23);
		floorTreeBg.SetInfo(dataManager, gameData.floorId, gameData.treeId);
		StackAutoRelease(floorTreeBg);
		debugStep++;

		// おやぢとドロップボーナス
		oyajiManager = CreateOyajiManager(cageInfo);
		dropBonusManager = Utils.InstantiatePrefabComponent<DropBonusManager>(PrefabConst.DROP_BONUS_MANAGER, LayerConst.LAYER_22);
		dropBonusManager.SetInfo(cageInfo.GetOyajiPositionInfo());
		dropBonusManager.RegisterEventHandler(new DropBonusManager.EventHandler(DropBonusEventHandler));
		StackAutoRelease(dropBonusManager);
		// Rebuilds each floor slot from 0 to floorSize - 1 from its saved state. A baby gets a
		// baby object from babyId. An adult or sick slot gets an oyaji built from val, and a sick
		// one also gets the sick effect. A dead slot gets a flower taken from that oyaji's info. A
		// drop bonus slot goes to dropBonusManager. Any other type leaves the slot empty.
		for(int i = 0; i < cageInfo.floorSize; i++){
			GameData.PositionState positionState = gameData.GetFloorState(i);
			if(positionState.type == GameData.PositionState.TYPE_BABY){
				oyajiManager.SetFloorOyaji(i, CreateBabyObject(positionState.babyId), true, true, true);
			}
			else if(positionState.type == GameData.PositionState.TYPE_ADULT || positionState.type == GameData.PositionState.TYPE_SICK){
				oyajiManager.SetFloorOyaji(i, CreateOyajiObject(positionState.val), true, true, true);
				if(positionState.type == GameData.PositionState.TYPE_SICK){
					oyajiManager.SetFloorSickEffect(i);
				}
			}
			else if(positionState.type == GameData.PositionState.TYPE_DEAD){
				// For dead slots, val still holds the oyaji id, which is used to look up its
				// flowerId.
				oyajiManager.SetFloorOyaji(i, CreateFlowerObject(dataManager.GetOyajiInfo(positionState.val).flowerId), true, true, true);
			}
			else if(positionState.type == GameData.PositionState.TYPE_DROP_BONUS){
				dropBonusManager.SetFloorDropBonus(i, false);
			}
		}
		// Uses GetTreeSize rather than cageInfo.treeSize, so when no tree is placed (treeId < 0)
		// no tree slots are loaded, whatever the cage allows.
		for(int i = 0; i < GetTreeSize(); i++){
			GameData.PositionState positionState = gameData.GetTreeState(i);
			if(positionState.type == GameData.PositionState.TYPE_BABY){
				oyajiManager.SetTreeOyaji(i, CreateBabyObject(positionState.babyId), true, true, true);
			}
			else if(positionState.type == GameData.PositionState.TYPE_ADULT || positionState.type == GameData.PositionState.TYPE_SICK){
				oyajiManager.SetTreeOyaji(i, CreateOyajiObject(positionState.val), true, true, true);
				if(positionState.type == GameData.PositionState.TYPE_SICK){
					oyajiManager.SetTreeSickEffect(i);
				}
			}
			else if(positionState.type == GameData.PositionState.TYPE_DEAD){
				oyajiManager.SetTreeOyaji(i, CreateFlowerObject(dataManager.GetOyajiInfo(positionState.val).flowerId), true, true, true);
			}
			else if(positionState.type == GameData.PositionState.TYPE_DROP_BONUS){
				dropBonusManager.SetTreeDropBonus(i, false);
			}
		}
		debugStep++;

		// シーンタイトル（おやぢの数）
		title = Utils.InstantiatePrefabComponent<MainSceneTitle>(PrefabConst.MAIN_SCENE_TITLE, LayerConst.LAYER_8);
		// The capacity counts tree slots only when a tree exists. For example, 10 floor slots plus
		// 5 tree slots gives 15 with a tree and 10 without one.
		title.SetInfo(cageInfo.floorSize + GetTreeSize());
		title.SetCurrentNum(gameData.GetOyajiNum());
		StackAutoRelease(title);
		debugStep++;

		// メインメニュー
		mainMenu = Utils.InstantiatePrefabComponent<MainMenu>(PrefabConst.MAIN_MENU, LayerConst.LAYER_6);
		mainMenu.SetInfo(dataManager, soundManager);
		mainMenu.RegisterEventHandler(new MainMenu.EventHandler(MainMenuEventHandler));
		mainMenu.SetPage(MainMenu.Page.MAIN);
		StackAutoRelease(mainMenu);
		debugStep++;

		// 採集ボタン
		collectButton = Utils.InstantiatePrefabComponent<ButtonObject>(PrefabConst.COLLECTION_BUTTON, MAIN_UI_LAYER);
		collectButton.id = (int)Button.COLLECT;
		collectButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(collectButton);
		debugStep++;

		// ポイントラベル
		pointLabel = Utils.InstantiatePrefabComponent<PointLabel>(PrefabConst.POINT_LABEL, MAIN_UI_LAYER);
		pointLabel.SetInfo(gameData.point);
		StackAutoRelease(pointLabel);
		debugStep++;

		// レベルパネル
		levelPanel = Utils.InstantiatePrefabComponent<LevelPanel>(PrefabConst.LEVEL_PANEL, MAIN_UI_LAYER);
		levelPanel.SetInfo(dataManager);
		StackAutoRelease(levelPanel);
		debugStep++;

		// アイテムスロット
		itemSlot = Utils.InstantiatePrefabComponent<ItemSlot>(PrefabConst.ITEM_SLOT, MAIN_UI_LAYER);
		itemSlot.SetInfo(dataManager);
		itemSlot.buttonObject.id = (int)Button.ITEM_SLOT;
		itemSlot.buttonObject.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(itemSlot);
		debugStep++;

		// 飲むボタン
		string[] drinkButtonPrefabs = { PrefabConst.DRINK_BUTTON_1, PrefabConst.DRINK_BUTTON_2, PrefabConst.DRINK_BUTTON_3,
			PrefabConst.DRINK_BUTTON_4, PrefabConst.DRINK_BUTTON_5 };
		// The button array length follows the prefab list, which has five entries, one for each of
		// DRINK1 to DRINK5.
		drinkButtons = new ButtonObject[drinkButtonPrefabs.Length];
		for(int i = 0; i < drinkButtons.Length; i++){
			drinkButtons[i] = Utils.InstantiatePrefabComponent<ButtonObject>(drinkButtonPrefabs[i], MAIN_UI_LAYER);
			// Loop indexes 0 to 4 give the ids DRINK1 to DRINK5.
			drinkButtons[i].id = (int)Button.DRINK1 + i;
			drinkButtons[i].RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			StackAutoRelease(drinkButtons[i]);
		}
		// Makes the buttons match the drink saved in gameData.
		SetDrinkButtonState(gameData.drinkId);
		debugStep++;

		// アイテム箱ボタン
		itemBoxButton = Utils.InstantiatePrefabComponent<ButtonObject>(PrefabConst.ITEM_BOX_BUTTON, MAIN_UI_LAYER);
		itemBoxButton.id = (int)Button.ITEM_BOX;
		itemBoxButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		StackAutoRelease(itemBoxButton);
		debugStep++;

		// ケージのジェスチャ（ピンチ）
		GestureObject cageGesture = Utils.InstantiatePrefabComponent<GestureObject>(PrefabConst.CAGE_GESTURE, LayerConst.LAYER_17);
		cageGesture.RegisterEventHandler(new GestureObject.EventHandler(GestureEventHandler));
		StackAutoRelease(cageGesture);
		debugStep++;

		// ダイアログフェード
		dialogFade = Utils.InstantiatePrefabComponent<FadeObject>(PrefabConst.DIALOG_FADE, LayerConst.LAYER_10);
		StackAutoRelease(dialogFade);
		debugStep++;

		// アイテム箱モードのフェード
		itemBoxModeFade = Utils.InstantiatePrefabComponent<FadeObject>(PrefabConst.DIALOG_FADE, LayerConst.LAYER_14);
		StackAutoRelease(itemBoxModeFade);
		debugStep++;

		// にっきイベントモードのフェード
		diaryEventModeFade = Utils.InstantiatePrefabComponent<FadeObject>(PrefabConst.DIALOG_FADE, LayerConst.LAYER_14);
		StackAutoRelease(diaryEventModeFade);
		debugStep++;

		// 採集モードのフェード
		collectModeFade = Utils.InstantiatePrefabComponent<FadeObject>(PrefabConst.DIALOG_FADE, LayerConst.LAYER_18);
		StackAutoRelease(collectModeFade);
		debugStep++;

		// ツイッターのフェード
		twitterFade = Utils.InstantiatePrefabComponent<FadeObject>(PrefabConst.DIALOG_FADE, LayerConst.LAYER_3);
		StackAutoRelease(twitterFade);
		debugStep++;

		// These queues must exist before any cursor, collect or diary handler runs, because the
		// handlers enqueue into them without checks.
		selectedFloorPositionQueue = new Queue<int>();
		selectedTreePotisionQueue = new Queue<int>();
		floorSickPositionQueue = new Queue<int>();
		treeSickPositionQueue = new Queue<int>();
		floorDeadPositionQueue = new Queue<int>();
		treeDeadPositionQueue = new Queue<int>();
		newGuideBookQueue = new Queue<int>();
		diaryEventQueue = new Queue<DiaryEventInfo>();
		voiceIndexs = new int[VOICE_TABLE.Length];
		// Buttons start with their colliders off, so taps are ignored until a state turns them
		// back on. touched is cleared to match.
		SetAllButtonColliderEnabled(false);
		touched = Button.NONE;

		// 初期状態
		SetNextState(State.INIT);
		debugStep++;
	}

	/// <summary>
	/// Destroys the two objects that were not given to StackAutoRelease, then unregisters as
	/// network client so replies no longer reach this scene.
	/// </summary>
	protected override void Dispose(){
		Utils.Destroy(itemSlotWindow);
		Utils.Destroy(oyajiManager);

		networkManager.SetClient(null);
	}

	/// <summary>
	/// Runs the base step first, then moves debugStep into the PreProc range for progress tracking.
	/// </summary>
	protected override void PreProc(){
		base.PreProc();
		debugStep = DebugStepConst.MAIN_SCENE_PREPROC_STEP;

		// 端末の時刻が最後に保存した時刻より前に戻されていないか
		currentTime = Utils.GetCurrentTimeMilliseconds();
		// For example, if the last save was at 1000 and the clock now reads 900, this is true.
		isTimeError = currentTime < gameData.lastUpdateTime;
		debugStep++;

		// オヤジ水が効いている間は赤ん坊が産まれ、効果が切れたら止める
		if(gameData.drinkId >= 0){
			if(gameData.nextBirthBabyTime <= currentTime && gameData.nextBirthBabyTime <= gameData.drinkEndTime){
				// The birth is stamped at its scheduled time, not at currentTime, so the schedule
				// stays regular. With birthTime 60000 and a birth scheduled at 100000, the next
				// birth is at 160000. A growth coefficient of 0.5 would make it 130000. If the
				// game was away for a long time, one overdue birth happens per call until the
				// schedule catches up.
				long birthTime = gameData.nextBirthBabyTime;
				DrinkInfo drinkInfo = dataManager.GetDrinkInfo(gameData.drinkId);
				SupplementInfo growthSupplementInfo = GetActiveSupplement(SupplementInfo.EFFECT_TYPE_GROWTH, birthTime);
				BirthOyaji(birthTime, gameData.drinkId, growthSupplementInfo,
					GetActiveSupplement(SupplementInfo.EFFECT_TYPE_RARE, birthTime), drinkInfo.lifeTimeCoefficient);
				if(growthSupplementInfo != null){
					gameData.nextBirthBabyTime = birthTime + (long)(drinkInfo.birthTime * growthSupplementInfo.GetVal(SupplementInfo.GROWTH_VAL_DRINK_TIME_COEFFICIENT));
				}else{
					gameData.nextBirthBabyTime = birthTime + drinkInfo.birthTime;
				}
			}
			else if(currentTime >= gameData.drinkEndTime){
				gameData.drinkId = GameData.DRINK_ID_NONE;
				SetDrinkButtonState(GameData.DRINK_ID_NONE);
			}
		}
		debugStep++;

		// 病気の発生と感染
		if(gameData.isSick ? (gameData.nextInfectTime > 0 && currentTime >= gameData.nextInfectTime)
			: (gameData.sickStartTime > 0 && currentTime >= gameData.sickStartTime)){
			List<int> floorPositionList = gameData.GetAdultFloorPositionList();
			List<int> treePositionList = gameData.GetAdultTreePositionList();
			int adultNum = floorPositionList.Count + treePositionList.Count;
			// With no adults nothing changes, and the condition stays true, so the check is tried
			// again on the next call.
			if(adultNum > 0){
				// One index covers the floor list followed by the tree list. With 3 floor adults
				// and 2 tree adults, index 4 selects tree entry 1.
				int index = Utils.random.Next(adultNum);
				if(index < floorPositionList.Count){
					gameData.UpdateFloorStateSickTime(floorPositionList[index], currentTime);
				}else{
					gameData.UpdateTreeStateSickTime(treePositionList[index - floorPositionList.Count], currentTime);
				}
				long infectTime = dataManager.GetLevelInfo(gameData.level).infectTime;
				StoneInfo germStone = GetActiveStone(StoneInfo.EFFECT_SUB_TYPE_GERM_UP, currentTime);
				if(germStone != null){
					// An active germ-up stone scales the level's infection interval by its
					// coefficient.
					infectTime = (long)(infectTime * germStone.GetVal(StoneInfo.GERM_VAL_INFECT_TIME_COEFFICIENT));
				}
				gameData.isSick = true;
				// An interval of 0 or less sets nextInfectTime to 0. That stops any further
				// spread, because the check above requires a value above 0.
				gameData.nextInfectTime = infectTime > 0 ? currentTime + infectTime : 0;
			}
		}
		debugStep++;

		// タイマーゲージ、効果の切れたアイテムはスロットから外す
		if(!isTutorial){
			SetDrinkTimerGage(currentTime);
		}
		// Walks down from the last busy slot. If removing a slot shifts the later ones, the
		// indexes still to be checked are below i and do not move.
		for(int i = gameData.GetBusyItemSlotNum() - 1; i >= 0; i--){
			// A gauge value of 0 or less means the item's effect has ended, so the item is cleared
			// from both the saved slot state and the slot UI.
			if(SetItemTimerGage(i, currentTime) <= 0F){
				RemoveItemSLotState(i);
				itemSlot.RemoveItem(i);
			}
		}
		debugStep++;

		// 昼と夜
		roomBgManager.Proc(GetRoomBgState(currentTime));
		debugStep++;
	}

	/// <summary>
	/// The manager reports collections through CollectEventHandler, which adds to addPoint and
	/// addExp. The caller owns the returned object.
	/// </summary>
	private OyajiManager CreateOyajiManager(CageInfo cageInfo){
		OyajiManager manager = Utils.InstantiatePrefabComponent<OyajiManager>(PrefabConst.OYAJI_MANAGER, LayerConst.LAYER_22);
		manager.SetInfo(cageInfo.GetOyajiPositionInfo());
		manager.RegisterCollectEventHandler(new OyajiManager.CollectEventHandler(CollectEventHandler));
		return manager;
	}

	/// <summary>
	/// The window's button carries the CLOSE id and shares ButtonEventHandler, so closing arrives
	/// as touched == Button.CLOSE.
	/// </summary>
	private ItemSlotWindow CreateItemSlotWindow(){
		ItemSlotWindow window = Utils.InstantiatePrefabComponent<ItemSlotWindow>(PrefabConst.ITEM_SLOT_WINDOW, LayerConst.LAYER_9);
		window.SetInfo(dataManager);
		window.buttonObject.id = (int)Button.CLOSE;
		window.buttonObject.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
		return window;
	}

	private int GetTreeSize(){
		// A negative treeId means no tree is placed, so there are no tree slots.
		return gameData.treeId >= 0 ? cageInfo.treeSize : 0;
	}

	/// <summary>
	/// An item counts as in use when it occupies some item slot, that is, when its slot index is 0
	/// or more.
	/// </summary>
	private bool IsUsingItem(int type, int id){
		return GetItemSlotIndex(type, id) >= 0;
	}

	/// <summary>
	/// The first line is the formatted oyaji name in guide book mode or the diary title otherwise.
	/// Diary mode then adds the text currently shown in diaryDialog, so that dialog must be open.
	/// The common tweet lines come last.
	/// </summary>
	private string[] CreateTweetMessage(TweetMode mode){
		List<string> messages = new List<string>();
		if(mode == TweetMode.GUIDE_BOOK){
			messages.Add(string.Format(StringConst.TWEET_GUIDE_BOOK_FORMAT[0], dataManager.GetOyajiInfo(tweetGuideBookId).name));
		}else{
			messages.Add(string.Format(StringConst.TWEET_DIARY_FORMAT[0], dataManager.GetDiaryInfo(tweetDiaryId).title));
			messages.AddRange(diaryDialog.GetCurrentText());
		}
		messages.AddRange(StringConst.TWEET_COMMON_MESSAGE);
		return messages.ToArray();
	}

	/// <summary>
	/// Built like the tweet message, except that it ends with the LINE common lines.
	/// </summary>
	private string[] CreateLineMessage(TweetMode mode){
		List<string> messages = new List<string>();
		if(mode == TweetMode.GUIDE_BOOK){
			messages.Add(string.Format(StringConst.TWEET_GUIDE_BOOK_FORMAT[0], dataManager.GetOyajiInfo(tweetGuideBookId).name));
		}else{
			messages.Add(string.Format(StringConst.TWEET_DIARY_FORMAT[0], dataManager.GetDiaryInfo(tweetDiaryId).title));
			messages.AddRange(diaryDialog.GetCurrentText());
		}
		messages.AddRange(StringConst.LINE_COMMON_MESSAGE);
		return messages.ToArray();
	}

	#region ItemBox

	/// <summary>
	/// Counts the known supplements, the known stones, or, for any other type, the guide book oyaji
	/// with stock above 0. It then rounds up to whole pages. With ITEM_NUM 8, 9 items give (9 + 7)
	/// / 8 = 2 pages, and 0 items give 0, which is raised to 1 so the box always has a page.
	/// </summary>
	private int GetItemBoxTotalPageNum(int type){
		int itemNum = 0;
		if(type == ItemShopScene.KIND_SUPPLEMENT){
			for(int i = 0; i < dataManager.GetSupplementInfoNum(); i++){
				if(gameData.IsKnownSupplement(i)){
					itemNum++;
				}
			}
		}else if(type == ItemShopScene.KIND_STONE){
			for(int i = 0; i < dataManager.GetStoneInfoNum(); i++){
				if(gameData.IsKnownStone(i)){
					itemNum++;
				}
			}
		}else{
			foreach(int id in dataManager.MargeGuideBookOyajiIdTable()){
				if(gameData.GetOyajiStockNum(id) > 0){
					itemNum++;
				}
			}
		}
		return Mathf.Max(1, (itemNum + ItemBoxPage.ITEM_NUM - 1) / ItemBoxPage.ITEM_NUM);
	}

	private ItemBoxPage CreatePrevPage(int type, int pageNo, int totalPageNum){
		ItemBoxPage page = Utils.InstantiatePrefabComponent<ItemBoxPage>(PrefabConst.ITEM_BOX_PAGE, itemBox.scroller.target);
		// Wraps backward: page 0 of 3 gives (0 - 1 + 3) % 3 = 2.
		page.SetInfo(dataManager, type, (pageNo - 1 + totalPageNum) % totalPageNum);
		page.RegisterEventHandler(new ItemBoxPage.EventHandler(PageEventHandler));
		page.transform.Translate(-itemBox.scroller.pageSize, 0, 0);
		return page;
	}

	/// <summary>
	/// Only the center page decides whether the "no item" marker shows, which happens when its
	/// SetInfo reports 0 items. It uses the itemBox passed in as a parameter rather than the field.
	/// </summary>
	private ItemBoxPage CreatePage(ItemBox itemBox, int type, int pageNo, int totalPageNum){
		ItemBoxPage page = Utils.InstantiatePrefabComponent<ItemBoxPage>(PrefabConst.ITEM_BOX_PAGE, itemBox.scroller.target);
		itemBox.noItem.enabled = page.SetInfo(dataManager, type, pageNo) == 0;
		page.RegisterEventHandler(new ItemBoxPage.EventHandler(PageEventHandler));
		return page;
	}

	private ItemBoxPage CreateNextPage(int type, int pageNo, int totalPageNum){
		ItemBoxPage page = Utils.InstantiatePrefabComponent<ItemBoxPage>(PrefabConst.ITEM_BOX_PAGE, itemBox.scroller.target);
		// Wraps forward: page 2 of 3 gives 0.
		page.SetInfo(dataManager, type, (pageNo + 1) % totalPageNum);
		page.RegisterEventHandler(new ItemBoxPage.EventHandler(PageEventHandler));
		page.transform.Translate(itemBox.scroller.pageSize, 0, 0);
		return page;
	}

	/// <summary>
	/// Moves to the next page. The leftmost page is destroyed, the other two slide one page left,
	/// and a new next page is built on the right. The scroller target then moves one page right, so
	/// the content on screen does not jump. With 3 pages, page 2 becomes page 0.
	/// </summary>
	private void ShiftPageToLeft(){
		itemBoxCurrentPageNo = (itemBoxCurrentPageNo + 1) % itemBoxTotalPageNum;
		itemBox.pageInfo.currentPangNum.SetNumber(itemBoxCurrentPageNo + 1, 0, false);
		Utils.Destroy(pages[0]);
		pages[0] = pages[1];
		pages[0].transform.Translate(-itemBox.scroller.pageSize, 0, 0);
		pages[1] = pages[2];
		pages[1].transform.Translate(-itemBox.scroller.pageSize, 0, 0);
		pages[2] = CreateNextPage(itemBoxType, itemBoxCurrentPageNo, itemBoxTotalPageNum);
		itemBox.scroller.target.Translate(itemBox.scroller.pageSize, 0, 0);
	}

	/// <summary>
	/// The mirror of ShiftPageToLeft: the rightmost page is destroyed, a new previous page is built
	/// on the left, and the target moves one page left.
	/// </summary>
	private void ShiftPageToRight(){
		itemBoxCurrentPageNo = (itemBoxCurrentPageNo - 1 + itemBoxTotalPageNum) % itemBoxTotalPageNum;
		itemBox.pageInfo.currentPangNum.SetNumber(itemBoxCurrentPageNo + 1, 0, false);
		Utils.Destroy(pages[2]);
		pages[2] = pages[1];
		pages[2].transform.Translate(itemBox.scroller.pageSize, 0, 0);
		pages[1] = pages[0];
		pages[1].transform.Translate(itemBox.scroller.pageSize, 0, 0);
		pages[0] = CreatePrevPage(itemBoxType, itemBoxCurrentPageNo, itemBoxTotalPageNum);
		itemBox.scroller.target.Translate(-itemBox.scroller.pageSize, 0, 0);
	}

	/// <summary>
	/// Skips empty entries in pages.
	/// </summary>
	private void SetPagesCollidersEnabled(bool enabled){
		foreach(ItemBoxPage page in pages){
			if(page != null){
				page.SetCollidersEnabled(enabled);
			}
		}
	}

	/// <summary>
	/// Updates every page that holds the id. With a single page, the previous, current and next
	/// pages are all page 0, so all three get updated.
	/// </summary>
	private void SetPageStockNum(int id, int num){
		foreach(ItemBoxPage page in pages){
			if(page != null && page.ContaintId(id)){
				page.SetStockNum(id, num);
			}
		}
	}

	#endregion

	#region EventHandler

	/// <summary>
	/// Only touch ENDED records a press, and a later press overwrites an earlier one that has not
	/// been handled yet.
	/// </summary>
	private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent){
		switch(touchEvent){
		case ButtonObject.TouchEvent.ENDED:
			touched = (Button)buttonObject.id;
			break;
		}
	}

	private void MainMenuEventHandler(AbstractScene nextScene){
		this.nextScene = nextScene;
	}

	/// <summary>
	/// The totals only grow here; resetting them happens outside this handler.
	/// </summary>
	private void CollectEventHandler(int point, int exp){
		if(!noAddPointExpFlg){
			addPoint += point;
			addExp += exp;
		}
	}

	/// <summary>
	/// The touch phase is ignored, and each report queues its position by floor or tree.
	/// </summary>
	private void OyajiCursorEventHandler(OyajiCursorManager.PositionType positionType, int position, ButtonObject.TouchEvent touchEvent){
		if(positionType == OyajiCursorManager.PositionType.FLOOR){
			selectedFloorPositionQueue.Enqueue(position);
		}else{
			selectedTreePotisionQueue.Enqueue(position);
		}
	}

	/// <summary>
	/// Records the slot and turns the floor or tree type into the matching pseudo-button.
	/// </summary>
	private void DropBonusEventHandler(DropBonusManager.PositionType positionType, int position, ButtonObject.TouchEvent touchEvent){
		selectedDropBonusPosition = position;
		touched = (positionType == DropBonusManager.PositionType.FLOOR) ? Button.FLOOR_DROP_ITEM : Button.TREE_DROP_ITEM;
	}

	/// <summary>
	/// An item tap is reported as Button.ITEM, with its id kept in selectedItemBoxItemId.
	/// </summary>
	private void PageEventHandler(int id){
		selectedItemBoxItemId = id;
		touched = Button.ITEM;
	}

	private void TabMenuEventHandler(int index){
		itemBoxNextType = index;
	}

	/// <summary>
	/// Page colliders are turned off once a scroll starts, so dragging does not count as a tap.
	/// PageScrollEventHandler turns them back on.
	/// </summary>
	private void ScrollEventHandler(ScrollObject scrollObject, ScrollObject.ScrollEvent scrollEvent){
		switch(scrollEvent){
		case ScrollObject.ScrollEvent.BEGAN:
			SetPagesCollidersEnabled(false);
			break;
		}
	}

	private void PageScrollEventHandler(int page){
		SetPagesCollidersEnabled(true);
	}

	/// <summary>
	/// Flicks only scroll an open item box with no pending input, where left moves forward one page
	/// and right moves back one. The pinch and simple-touch events keep the pinch fields up to date
	/// for the pinch mode states.
	/// </summary>
	public void GestureEventHandler(GestureObject gestureObject, GestureObject.GestureEvent gestureEvent, params object[] args){
		switch(gestureEvent){
		case GestureObject.GestureEvent.FLICK_LEFT:
			if(itemBox != null && touched == Button.NONE){
				itemBox.scroller.StartForceScroll(1);
			}
			break;

		case GestureObject.GestureEvent.FLICK_RIGHT:
			if(itemBox != null && touched == Button.NONE){
				itemBox.scroller.StartForceScroll(-1);
			}
			break;

		case GestureObject.GestureEvent.PINCH_BEGAN:
			pinchStartFlg = true;
			isPinching = true;
			// PINCH_BEGAN passes the center as args[0]. Both the start and current centers are set
			// to it, and the distance is reset.
			pinchStartCenterPos = pinchCenterPos = (Vector2)args[0];
			pinchDistance = 0;
			break;

		case GestureObject.GestureEvent.PINCH_MOVE:
			// PINCH_MOVE passes the distance in args[0] and the center in args[1]. The casts throw
			// if the argument types differ.
			pinchDistance = (float)args[0];
			pinchCenterPos = (Vector2)args[1];
			break;

		case GestureObject.GestureEvent.PINCH_END:
			isPinching = false;
			break;

		case GestureObject.GestureEvent.SIMPLE_BEGAN:
			pinchMoveStartPosition = pinchMovePosition = (Vector2)args[0];
			break;

		case GestureObject.GestureEvent.SIMPLE_MOVE:
			pinchMovePosition = (Vector2)args[0];
			// Dragging starts only in pinch mode and only after moving at least
			// PINCH_MOVE_THRESHOLD (10) from the start point. The start point is then reset so
			// later movement is measured from there.
			if(pinchModeFlg && !isPinchMoving
				&& Vector2.Distance(pinchMoveStartPosition, pinchMovePosition) >= PINCH_MOVE_THRESHOLD){
				isPinchMoving = true;
				pinchMoveStartPosition = pinchMovePosition;
			}
			break;

		case GestureObject.GestureEvent.SIMPLE_END:
		case GestureObject.GestureEvent.SIMPLE_CANCEL:
			// Ending or cancelling the touch stops any cage drag in progress.
			isPinchMoving = false;
			break;
		}
	}

	#endregion
}
