/*
 * Holds the whole persistent state of one player as plain fields and fixed-size arrays, and writes
 * it to or reads it from a single binary file. A new instance only allocates the arrays. Init must
 * then fill in starting values, or Load must overwrite them from disk, before the data is used.
 * Save and Load walk every field in one fixed order and hand each floor, tree and item slot to the
 * nested PositionState and ItemSlotState classes, so the two methods must stay in step. The
 * remaining methods are index-based getters and setters, plus scans that count or list floor and
 * tree positions by their type code.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

//
// ゲームデータ
//
public class GameData {

	// きろくカタログの状態
	public const int GUIDE_BOOK_MENU_STATE_LOCKED = 0;
	/// <summary>
	/// Values stored per entry in guideBookMenuStates. ExistNewGuideBookMenu looks only for the NEW
	/// value, and Init unlocks entry 1 alone.
	/// </summary>
	public const int GUIDE_BOOK_MENU_STATE_NEW = 1;
	public const int GUIDE_BOOK_MENU_STATE_UNLOCKED = 2;

	// しせつにっきの状態
	public const int DIARY_STATE_LOCKED = 0;
	/// <summary>
	/// Values stored per entry in diaryStates. IsUnlockedDiary accepts NEW or UNLOCKED,
	/// ExistNewDiary looks for NEW_HINT or NEW, and HaveNewDiaryHint looks for STAND_BY_HINT.
	/// </summary>
	public const int DIARY_STATE_STAND_BY_HINT = 1;
	public const int DIARY_STATE_NEW_HINT = 2;
	public const int DIARY_STATE_HINT = 3;
	public const int DIARY_STATE_NEW = 4;
	public const int DIARY_STATE_UNLOCKED = 5;

	// キットの状態
	public const int KIT_STATE_LOCKED = 0;
	/// <summary>
	/// Values stored in the cage, floor and tree kit arrays. Init gives entry 0 of the cage and
	/// floor kits the BUY value and locks every other kit, including all tree kits.
	/// </summary>
	public const int KIT_STATE_NEW = 1;
	public const int KIT_STATE_UNLOCKED = 2;
	public const int KIT_STATE_BUY = 3;

	// アイテムの状態
	public const int ITEM_STATE_LOCKED = 0;
	/// <summary>
	/// Values stored in supplementStates and stoneStates. ExistNewSupplement and ExistNewStone look
	/// only for NEW.
	/// </summary>
	public const int ITEM_STATE_NEW = 1;
	public const int ITEM_STATE_UNLOCKED = 2;

	// クエストの状態
	public const int QUEST_STATE_LOCKED = 0;
	/// <summary>
	/// Values stored in questStates. Init sets all 1500 entries to LOCKED.
	/// </summary>
	public const int QUEST_STATE_UNLOCKED = 1;
	public const int QUEST_STATE_CLEARED = 2;

	// オヤジ水を作成していない時のID
	public const int DRINK_ID_NONE = -1;

	// ドロップボーナスがない時のID
	public const int DROP_BONUS_ID_NONE = -1;

	// しせつにっきチュートリアル２を始めるクエストのID
	public const int TUTORIAL_DIARY_2_QUEST_ID = 21;

	// 書き出すゲームデータのファイル名
	private const string GAME_DATA_FILE = "savedata";

	// ゲームデータの現在の構成バージョン
	// バイナリデータの形式を変更する場合はインクリメントする
	private const int DATA_VERSION = 1;



	//.. 設定 .............................................
	// 最終更新時刻
	private long _lastUpdateTime;
	/// <summary>
	/// Read-only from outside. Only Init, Save and Load change it, and Save refreshes it just
	/// before writing the file.
	/// </summary>
	public long lastUpdateTime { get { return _lastUpdateTime; } }

	// アプリ起動時刻
	private long _appStartTime;
	/// <summary>
	/// Set by Init to the current time and otherwise only restored by Load. Nothing in this class
	/// advances it after that.
	/// </summary>
	public long appStartTime { get { return _appStartTime; } }
	


	// ユーザーId
	private string _userId;
	/// <summary>
	/// Saved with BinaryWriter.Write(string), which writes a length prefix before the text. Init
	/// sets it to an empty string rather than null. A null here would make Save throw, and that
	/// error is caught and logged without replacing the old file.
	/// </summary>
	public string userId { get { return _userId; } set { _userId = value; } }
	
	// ケージID
	private int _cageId;
	public int cageId { get { return _cageId; } set { _cageId = value; } }

	// 床ID
	private int _floorId;
	public int floorId { get { return _floorId; } set { _floorId = value; } }

	// 木ID
	private int _treeId;
	public int treeId { get { return _treeId; } set { _treeId = value; } }

	// ポイント
	private int _point;
	/// <summary>
	/// Only the upper end is clamped: assigning 1000500 stores 999999, while a negative value is
	/// stored unchanged. Load writes the backing field directly, so values read from the file skip
	/// this clamp.
	/// </summary>
	public int point { get { return _point; } set { _point = Mathf.Min( 999999, value ); } }

	// 監督レベル
	private int _level;
	/// <summary>
	/// Capped at 998 the same way: assigning 1200 stores 998. There is no lower bound, and Load
	/// bypasses the cap.
	/// </summary>
	public int level { get { return _level; } set { _level = Mathf.Min( 998, value ); } }

	// 経験値
	private int _exp;
	public int exp { get { return _exp; } set { _exp = value ; } }

	// オヤジ水を作成中の木ID
	private int _drinkId;
	/// <summary>
	/// Init starts it at -1, the same value as DRINK_ID_NONE.
	/// </summary>
	public int drinkId { get { return _drinkId; } set { _drinkId = value; } }

	// オヤジ水の作成開始時刻
	private long _drinkStartTime;
	public long drinkStartTime { get { return _drinkStartTime; } set { _drinkStartTime = value; } }
	
	// オヤジ水の作成終了時刻
	private long _drinkEndTime;
	public long drinkEndTime { get { return _drinkEndTime; } set { _drinkEndTime = value; } }

	// 次に赤ん坊が里オヤジから産まれる時刻
	private long _nextBirthBabyTime;
	public long nextBirthBabyTime { get { return _nextBirthBabyTime; } set { _nextBirthBabyTime = value; } }

	// 病気になるイベントがあったか
	private bool _isSick;
	public bool isSick { get { return _isSick; } set { _isSick = value; } }
	
	// 病気になった時刻
	private long _sickStartTime;
	public long sickStartTime { get { return _sickStartTime; } set { _sickStartTime = value; } }
	
	// 次に誰かがを病気に感染する時刻
	private long _nextInfectTime;
	public long nextInfectTime { get { return _nextInfectTime; } set { _nextInfectTime = value; } }

	// ドロップしたボーナスアイテム
	private int _dropBonusId;
	/// <summary>
	/// Init starts it at -1, the same value as DROP_BONUS_ID_NONE.
	/// </summary>
	public int dropBonusId { get { return _dropBonusId; } set { _dropBonusId = value; } }



	//.. 位置情報 ...........................
	// 床にいるオヤジ状態
	private PositionState[] floorStates;
	/// <summary>
	/// Ten slots each for floor and tree, allocated once in the constructor. The index into these
	/// arrays is the position number every floor and tree accessor takes, and Save writes all ten
	/// whatever size the caller passes to the position searches.
	/// </summary>
	private PositionState[] treeStates;

	// アイテムスロットの状態
	private ItemSlotState[] itemSlotStates;



	//.. 所有オプション ......................
	// きろくカタログ
	private int[] guideBookMenuStates;

	// しせつにっき
	private int[] diaryStates;

	// ケージキット
	private int[] cageKitStates;

	// 床キット
	private int[] floorKitStates;

	// 木キット
	private int[] treeKitStates;

	// サプリアイテム
	private int[] supplementStates;
	
	// いしアイテム 
	private int[] stoneStates;



	//.. オヤジ図鑑 .........................
	// 既に見つけたオヤジ
	private bool[] isKnownOyajis;

	// オヤジを捕まえた個数
	private int[] collectOyajiCounts;

	// ヒバナを捕まえた個数
	private int _collectFlowerCount;
	/// <summary>
	/// This counter and the sick counter below are plain ints with no cap, unlike
	/// collectOyajiCounts, which SetCollectOyajiCount caps at 999999.
	/// </summary>
	public int collectFlowerCount { get { return _collectFlowerCount; } set { _collectFlowerCount = value; } }

	// 病気オヤジを捕まえた個数
	private int _collectSickCount;
	public int collectSickCount { get { return _collectSickCount; } set { _collectSickCount = value; } }



	//.. アイテム所持 ..........................
	// サプリアイテム
	private bool[] isKnownSupplements;
	/// <summary>
	/// Indexed by supplement id, 24 entries each. Stock is capped at 99 through
	/// SetSupplementStockNum, while the use count is stored without a cap.
	/// </summary>
	private int[] supplementStockNums;
	private int[] supplementUseNums;

	// いしアイテム
	private bool[] isKnownStones;
	private int[] stoneStockNums;
	private int[] stoneUseNums;

	// おやじレース
	private int[] oyajiStockNums;
	/// <summary>
	/// Indexed by the same 300 ids as isKnownOyajis. SetOyajiStockNum caps stock at 99, and use
	/// counts are uncapped.
	/// </summary>
	private int[] oyajiUseNums;



	//.. クエスト ..............................
	// クエストの進行状況
	private int[] questStates;



	//.. チュートリアル .........................
	private bool[] isFinishedTutorial;



	//.. 主観フラグ ..........................
	// オヤジの寿命を有効にしているか
	private	bool _oyajiLifeTimeEnabled;
	public bool oyajiLifeTimeEnabled { get { return _oyajiLifeTimeEnabled; } set { _oyajiLifeTimeEnabled = value; } }

	// しせつにっきのイベント判定をスキップするか
	private bool _skipStayTimeDiaryEventFlg;
	public bool skipStayTimeDiaryEventFlg { get { return _skipStayTimeDiaryEventFlg; } set { _skipStayTimeDiaryEventFlg = value; } }

	// 木オヤジの作成条件ができているかどうか
	private bool _canCreateTreeOyaji;
	public bool canCreateTreeOyaji { get { return _canCreateTreeOyaji; } set { _canCreateTreeOyaji = value; } }

	// ツイート報酬
	private int _tweetNum;
	public int tweetNum { get { return _tweetNum; } set { _tweetNum = value; } }



	//.. コンストラクタ ........................
	
	public GameData() {

		// The array sizes chosen here define the file layout. Save and Load loop over each array's
		// Length, so changing any size shifts every later value in the file. Each slot gets its
		// own instance so that later code can mutate slots in place without null checks.
		floorStates = new PositionState[10];
		for ( int cnt = 0; cnt < floorStates.Length; cnt++ ) {
			floorStates[cnt] = new PositionState();
		}

		treeStates = new PositionState[10];
		for ( int cnt = 0; cnt < treeStates.Length; cnt++ ) {
			treeStates[cnt] = new PositionState();
		}
		
		itemSlotStates = new ItemSlotState[6];
		for ( int cnt = 0; cnt < itemSlotStates.Length; cnt++ ) {
			itemSlotStates[cnt] = new ItemSlotState();
		}
		
		// Value-type arrays start zeroed, which equals each LOCKED constant and false. Init still
		// rewrites them explicitly.
		guideBookMenuStates = new int[12];
		diaryStates = new int[300];
		cageKitStates = new int[24];
		floorKitStates = new int[24];
		treeKitStates = new int[24];
		supplementStates = new int[24];
		stoneStates = new int[24];

		
		isKnownOyajis = new bool[300];
		collectOyajiCounts = new int[300];

		
		isKnownSupplements = new bool[24];
		supplementStockNums = new int[24];
		supplementUseNums = new int[24];

		isKnownStones = new bool[24];
		stoneStockNums = new int[24];
		stoneUseNums = new int[24];

		oyajiStockNums = new int[300];
		oyajiUseNums = new int[300];



		// Quest ids index this array directly, so valid ids run from 0 to 1499.
		questStates = new int[1500];


		isFinishedTutorial = new bool[8];
	}

	// ゲームデータを初期化する
	public void Init() {

		// Both timestamps are taken now, so a fresh game starts with its last-update time at its
		// start time.
		_lastUpdateTime = Utils.GetCurrentTimeMilliseconds();
		_appStartTime = Utils.GetCurrentTimeMilliseconds();

		_userId = string.Empty;
		_cageId = 0;
		_floorId = 0;
		// The tree id starts at -1 while the cage and floor ids start at 0. None of these ids is
		// validated by this class.
		_treeId = -1;
		_point = 0;
		_level = 0;
		_exp = 0;
		_drinkId = -1;
		_drinkStartTime = 0;
		_drinkEndTime = 0;
		_nextBirthBabyTime = 0;
		_isSick = false;
		_sickStartTime = 0;
		_nextInfectTime = 0;
		_dropBonusId = -1;
		
		// The position and slot arrays are reset through their Clear helpers. Those helpers leave
		// every item slot with id -1, so GetBusyItemSlotNum then reports zero.
		ClearFloorStates();
		ClearTreeStates();
		ClearItemSlotStates();

		for ( int cnt = 0; cnt < guideBookMenuStates.Length; cnt++ ) {
			// Only index 1 starts unlocked: of the 12 entries, index 1 gets UNLOCKED and the other
			// 11 get LOCKED.
			guideBookMenuStates[cnt] = (cnt==1)?GUIDE_BOOK_MENU_STATE_UNLOCKED:GUIDE_BOOK_MENU_STATE_LOCKED;
		}

		for ( int cnt = 0; cnt < diaryStates.Length; cnt++ ) {
			diaryStates[cnt] = DIARY_STATE_LOCKED ;
		}

		for ( int cnt = 0; cnt < cageKitStates.Length; cnt++ ) {
			// Entry 0 gets KIT_STATE_BUY and the remaining 23 get LOCKED. The floor kits below
			// follow the same rule, while every tree kit starts locked.
			cageKitStates[cnt] = (cnt==0)?KIT_STATE_BUY:KIT_STATE_LOCKED;
		}

		for ( int cnt = 0; cnt < floorKitStates.Length; cnt++ ) {
			floorKitStates[cnt] = (cnt==0)?KIT_STATE_BUY:KIT_STATE_LOCKED;
		}

		for ( int cnt = 0; cnt < treeKitStates.Length; cnt++ ) {
			treeKitStates[cnt] = KIT_STATE_LOCKED;
		}

		// Ids listed here start UNLOCKED and every other supplement id starts LOCKED. With ids 0,
		// 1 and 2, the 24-entry array ends with three unlocked entries. Contains is a linear
		// search, which is cheap at this size.
		int[] unlockedSupplementItemIds = new int[]{ 0, 1, 2 };
		List<int> unlockedSupplementItemIdList = new List<int>( unlockedSupplementItemIds );
		for ( int cnt = 0; cnt < supplementStates.Length; cnt++ ) {
			supplementStates[cnt] = unlockedSupplementItemIdList.Contains( cnt ) ? ITEM_STATE_UNLOCKED : ITEM_STATE_LOCKED;
		}

		// Same pattern for stones, with ids 0 and 1 unlocked and the other 22 locked.
		int[] unlockedStoneItemIds = new int[]{ 0, 1 };
		List<int> unlockedStoneItemIdList = new List<int>( unlockedStoneItemIds );
		for ( int cnt = 0; cnt < stoneStates.Length; cnt++ ) {
			stoneStates[cnt] = unlockedStoneItemIdList.Contains( cnt ) ? ITEM_STATE_UNLOCKED : ITEM_STATE_LOCKED;
		}



		//.. オヤジ図鑑 ......................
		for ( int cnt = 0; cnt < isKnownOyajis.Length; cnt++ ) {
			isKnownOyajis[cnt] = false;
		}

		for ( int cnt = 0; cnt < collectOyajiCounts.Length; cnt++ ) {
			collectOyajiCounts[cnt] = 0;
		}

		_collectFlowerCount = 0;
		_collectSickCount = 0;

		
		//.. アイテム所持 ..................
		for ( int cnt = 0; cnt < isKnownSupplements.Length; cnt++ ) {
			isKnownSupplements[cnt] = false;
		}
		
		for ( int cnt = 0; cnt < supplementStockNums.Length; cnt++ ) {
			// Going through the setter with 0 leaves the known flag alone, because the setter only
			// sets it for positive counts. The known flags cleared just above therefore stay
			// false.
			SetSupplementStockNum( cnt, 0 );
		}
		
		for ( int cnt = 0; cnt < supplementUseNums.Length; cnt++ ) {
			supplementUseNums[cnt] = 0;
		}
		
		for ( int cnt = 0; cnt < isKnownStones.Length; cnt++ ) {
			isKnownStones[cnt] = false;
		}
		
		for ( int cnt = 0; cnt < stoneStockNums.Length; cnt++ ) {
			SetStoneStockNum( cnt, 0 );
		}
		
		for ( int cnt = 0; cnt < stoneUseNums.Length; cnt++ ) {
			stoneUseNums[cnt] = 0;
		}
		
		for ( int cnt = 0; cnt < oyajiStockNums.Length; cnt++ ) {
			oyajiStockNums[cnt] = 0;
		}
		
		for ( int cnt = 0; cnt < oyajiUseNums.Length; cnt++ ) {
			oyajiUseNums[cnt] = 0;
		}



		//.. クエスト ........................
		for ( int cnt = 0; cnt < questStates.Length; cnt++ ) {
			questStates[cnt] = QUEST_STATE_LOCKED;
		}
		
		

		//.. チュートリアル ...................
		for ( int cnt = 0; cnt < isFinishedTutorial.Length; cnt++ ) {
			isFinishedTutorial[cnt] = false;
		}
		
		
		
		//.. 主観フラグ ......................
		_oyajiLifeTimeEnabled = false;
		// Unlike the other flags in this group, this one starts true.
		_skipStayTimeDiaryEventFlg = true;
		_canCreateTreeOyaji = false;
		_tweetNum = 0;
	}

	// ゲームデータの保存
	public void Save() {

		// データの保存時に最終更新時刻を更新する
		// ただし現在時刻が戻って時刻の整合性がなくなるのを防ぐ
		long currentTime = Utils.GetCurrentTimeMilliseconds();
		_lastUpdateTime = Utils.Max( currentTime, _lastUpdateTime );

		// 実データを一時ファイルに保存し、書き終えてから差し替える
		string path = Utils.GetDataPath( true ) + "/" + GAME_DATA_FILE;
		// If any write throws, the catch returns before the swap at the end. The previous savedata
		// file is then left exactly as it was, and only a partial .tmp file remains.
		using ( BinaryWriter w = new BinaryWriter( File.Create( path + ".tmp" ) ) ) {
			try {

				// データバージョン
				w.Write( DATA_VERSION );

				// システム
				w.Write( _lastUpdateTime );
				// From here on every value is written with no field names or counts. Load reads
				// them back purely by position, so any insertion, removal or reorder here must be
				// mirrored there.
				w.Write( _appStartTime );
				
				w.Write( _userId );
				w.Write( _cageId );
				w.Write( _floorId );
				w.Write( _treeId );
				w.Write( _point );
				w.Write( _level );
				w.Write(_exp);
				w.Write( _drinkId );
				w.Write( _drinkStartTime );
				w.Write( _drinkEndTime );
				w.Write( _nextBirthBabyTime );
				w.Write( _isSick );
				w.Write( _sickStartTime );
				w.Write( _nextInfectTime );
				w.Write( _dropBonusId );

				// 位置情報
				for ( int n = 0; n < floorStates.Length; ++n ) floorStates[n].Save( w );
				for ( int n = 0; n < treeStates.Length; ++n ) treeStates[n].Save( w );
				// Each nested Save writes a fixed number of bytes per slot: 44 per position and 16
				// per item slot.
				for ( int n = 0; n < itemSlotStates.Length; ++n ) itemSlotStates[n].Save( w );

				// 所持オプション
				for ( int n = 0; n < guideBookMenuStates.Length; ++n ) w.Write( guideBookMenuStates[n] );
				// Writes 300 ints, one per diary entry. The count comes from the array length, not
				// from anything stored in the file.
				for ( int n = 0; n < diaryStates.Length; ++n ) w.Write( diaryStates[n] );
				for ( int n = 0; n < cageKitStates.Length; ++n ) w.Write( cageKitStates[n] );
				for ( int n = 0; n < floorKitStates.Length; ++n ) w.Write( floorKitStates[n] );
				for ( int n = 0; n < treeKitStates.Length; ++n ) w.Write( treeKitStates[n] );
				for ( int n = 0; n < supplementStates.Length; ++n ) w.Write( supplementStates[n] );
				for ( int n = 0; n < stoneStates.Length; ++n ) w.Write( stoneStates[n] );

				// オヤジ図鑑
				for ( int n = 0; n < isKnownOyajis.Length; ++n ) w.Write( isKnownOyajis[n] );
				for ( int n = 0; n < collectOyajiCounts.Length; ++n ) w.Write( collectOyajiCounts[n] );
				w.Write( _collectFlowerCount );
				w.Write( _collectSickCount );

				// アイテム所持
				for ( int n = 0; n < isKnownSupplements.Length; ++n ) w.Write( isKnownSupplements[n] );
				for ( int n = 0; n < supplementStockNums.Length; ++n ) w.Write( supplementStockNums[n] );
				for ( int n = 0; n < supplementUseNums.Length; ++n ) w.Write( supplementUseNums[n] );
				for ( int n = 0; n < isKnownStones.Length; ++n ) w.Write( isKnownStones[n] );
				for ( int n = 0; n < stoneStockNums.Length; ++n ) w.Write( stoneStockNums[n] );
				for ( int n = 0; n < stoneUseNums.Length; ++n ) w.Write( stoneUseNums[n] );
				for ( int n = 0; n < oyajiStockNums.Length; ++n ) w.Write( oyajiStockNums[n] );
				for ( int n = 0; n < oyajiUseNums.Length; ++n ) w.Write( oyajiUseNums[n] );

				// クエスト
				for ( int n = 0; n < questStates.Length; ++n ) w.Write( questStates[n] );

				// チュートリアル
				for ( int n = 0; n < isFinishedTutorial.Length; ++n ) w.Write( isFinishedTutorial[n] );

				// 主観フラグ
				w.Write( _oyajiLifeTimeEnabled );
				w.Write( _skipStayTimeDiaryEventFlg );
				w.Write( _canCreateTreeOyaji );
				w.Write( _tweetNum );

			} catch ( System.Exception e ) {
				// The error is only logged. Returning here skips the Delete and Move below.
				Debug.LogError( e );
				return;
			}
		}
		// Delete comes first because File.Move fails when the destination already exists.
		// File.Delete on a path with no file does nothing, so the very first save also succeeds.
		File.Delete( path );
		File.Move( path + ".tmp", path );
	}

	// 保存されたゲームデータを読み込み
	// 戻り値 ... 読み込みに成功したらtrue、失敗したらfalse
	public bool Load() {
		
		// The outer catch handles failure to open the file, such as when no save exists yet. The
		// inner catch handles a file that is too short or malformed. Both paths end by returning
		// false.
		try {

			// 実データを読み込み
			using ( BinaryReader r = new BinaryReader( File.OpenRead( Utils.GetDataPath( true ) + "/" + GAME_DATA_FILE ) ) ) {
				try {

					// データバージョン
					int version = r.ReadInt32();

					// システム
					_lastUpdateTime = r.ReadInt64();
					_appStartTime = r.ReadInt64();

					_userId = r.ReadString();
					_cageId = r.ReadInt32();
					_floorId = r.ReadInt32();
					_treeId = r.ReadInt32();
					_point = r.ReadInt32();
					_level = r.ReadInt32();
					_exp = r.ReadInt32();
					_drinkId = r.ReadInt32();
					_drinkStartTime = r.ReadInt64();
					_drinkEndTime = r.ReadInt64();
					_nextBirthBabyTime = r.ReadInt64();
					_isSick = r.ReadBoolean();
					_sickStartTime = r.ReadInt64();
					_nextInfectTime = r.ReadInt64();
					_dropBonusId = r.ReadInt32();

					// 位置情報
					for ( int n = 0; n < floorStates.Length; ++n ) floorStates[n].Load( r );
					// The slot objects allocated by the constructor are reused and filled in
					// place.
					for ( int n = 0; n < treeStates.Length; ++n ) treeStates[n].Load( r );
					for ( int n = 0; n < itemSlotStates.Length; ++n ) itemSlotStates[n].Load( r );

					// 所持オプション
					for ( int n = 0; n < guideBookMenuStates.Length; ++n ) guideBookMenuStates[n] = r.ReadInt32();
					for ( int n = 0; n < diaryStates.Length; ++n ) diaryStates[n] = r.ReadInt32();
					for ( int n = 0; n < cageKitStates.Length; ++n ) cageKitStates[n] = r.ReadInt32();
					for ( int n = 0; n < floorKitStates.Length; ++n ) floorKitStates[n] = r.ReadInt32();
					for ( int n = 0; n < treeKitStates.Length; ++n ) treeKitStates[n] = r.ReadInt32();
					for ( int n = 0; n < supplementStates.Length; ++n ) supplementStates[n] = r.ReadInt32();
					for ( int n = 0; n < stoneStates.Length; ++n ) stoneStates[n] = r.ReadInt32();

					// オヤジ図鑑
					for ( int n = 0; n < isKnownOyajis.Length; ++n ) isKnownOyajis[n] = r.ReadBoolean();
					for ( int n = 0; n < collectOyajiCounts.Length; ++n ) collectOyajiCounts[n] = r.ReadInt32();
					_collectFlowerCount = r.ReadInt32();
					_collectSickCount = r.ReadInt32();

					// アイテム所持
					for ( int n = 0; n < isKnownSupplements.Length; ++n ) isKnownSupplements[n] = r.ReadBoolean();
					// Stock values are stored directly. This bypasses both the 99 cap and the
					// known-flag update done by SetSupplementStockNum.
					for ( int n = 0; n < supplementStockNums.Length; ++n ) supplementStockNums[n] = r.ReadInt32();
					for ( int n = 0; n < supplementUseNums.Length; ++n ) supplementUseNums[n] = r.ReadInt32();
					for ( int n = 0; n < isKnownStones.Length; ++n ) isKnownStones[n] = r.ReadBoolean();
					for ( int n = 0; n < stoneStockNums.Length; ++n ) stoneStockNums[n] = r.ReadInt32();
					for ( int n = 0; n < stoneUseNums.Length; ++n ) stoneUseNums[n] = r.ReadInt32();
					for ( int n = 0; n < oyajiStockNums.Length; ++n ) oyajiStockNums[n] = r.ReadInt32();
					for ( int n = 0; n < oyajiUseNums.Length; ++n ) oyajiUseNums[n] = r.ReadInt32();

					// クエスト
					for ( int n = 0; n < questStates.Length; ++n ) questStates[n] = r.ReadInt32();

					// チュートリアル
					for ( int n = 0; n < isFinishedTutorial.Length; ++n ) isFinishedTutorial[n] = r.ReadBoolean();

					// 主観フラグ
					_oyajiLifeTimeEnabled = r.ReadBoolean();
					_skipStayTimeDiaryEventFlg = r.ReadBoolean();
					_canCreateTreeOyaji = r.ReadBoolean();
					_tweetNum = r.ReadInt32();

					// 汎用データバージョンの警告
					if ( version != DATA_VERSION ) {
						// A file with a different version is still read with the current layout
						// and only warned about. The method returns true below all the same.
						Debug.LogWarning( "data version is different." );
					}

					// 読み込み成功
					return true;

				} catch ( Exception e ) {
					// The error is logged, and control then leaves both the using block and the
					// outer try to reach the final return false.
					Debug.LogError( e );
				}
			}

		} catch ( Exception ) {
			// 保存されたゲームデータがない
			// 新規ゲーム開始時に通っているはずなので警告を出力する
			Debug.LogWarning( "No Save Data" );

		}

		// 読み込み失敗
		return false;
	}



	//
	// 検索
	//

	public List<int> GetAdultFloorPositionList() {
		// Returns position indexes, not oyaji ids, of the floor slots whose type is ADULT, in
		// ascending order. A floor with no adults yields an empty list.
		List<int> retList = new List<int>();
		for ( int i = 0; i < floorStates.Length; i++ ) {
			if ( floorStates[i].type == PositionState.TYPE_ADULT ) {
				retList.Add( i );
			}
		}
		return retList;
	}
	
	/// <summary>
	/// Same as the floor version, over the ten tree slots.
	/// </summary>
	public List<int> GetAdultTreePositionList() {
		List<int> retList = new List<int>();
		for ( int i = 0; i < treeStates.Length; i++ ) {
			if ( treeStates[i].type == PositionState.TYPE_ADULT ) {
				retList.Add( i );
			}
		}
		return retList;
	}
	
	// 同じオヤジが存在するかどうかを検索する
	public bool ExistAdult( int id ) {
		// Matches on val, which the Set...StateAdult methods fill with the id. Slots of any other
		// type are ignored even if their val equals the id.
		for ( int i = 0; i < floorStates.Length; i++ ) {
			if ( floorStates[i].type == PositionState.TYPE_ADULT && floorStates[i].val == id ) {
				return true;
			}
		}
		for ( int i = 0; i < treeStates.Length; i++ ) {
			if ( treeStates[i].type == PositionState.TYPE_ADULT && treeStates[i].val == id ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Reserved babies, babies and adults count as drink targets. Sick, dead, bonus and empty slots
	/// do not.
	/// </summary>
	public List<int> GetDrinkTargetFloorPositionList() {
		List<int> retList = new List<int>();
		for ( int i = 0; i < floorStates.Length; i++ ) {
			if ( floorStates[i].type == PositionState.TYPE_RESERVE_BABY || floorStates[i].type == PositionState.TYPE_BABY || floorStates[i].type == PositionState.TYPE_ADULT ) {
				retList.Add( i );
			}
		}
		return retList;
	}
	
	public List<int> GetDrinkTargetTreePositionList() {
		List<int> retList = new List<int>();
		for ( int i = 0; i < treeStates.Length; i++ ) {
			if ( treeStates[i].type == PositionState.TYPE_RESERVE_BABY || treeStates[i].type == PositionState.TYPE_BABY || treeStates[i].type == PositionState.TYPE_ADULT ) {
				retList.Add( i );
			}
		}
		return retList;
	}
	
	/// <summary>
	/// Adult, sick and dead slots are collectable. Babies and reserved babies are not.
	/// </summary>
	public List<int> GetCollectableFloorPositionList() {
		List<int> retList = new List<int>();
		for ( int i = 0; i < floorStates.Length; i++ ) {
			if ( floorStates[i].type == PositionState.TYPE_ADULT || floorStates[i].type == PositionState.TYPE_SICK || floorStates[i].type == PositionState.TYPE_DEAD ) {
				retList.Add( i );
			}
		}
		return retList;
	}
	
	public List<int> GetCollectableTreePositionList() {
		List<int> retList = new List<int>();
		for ( int i = 0; i < treeStates.Length; i++ ) {
			if ( treeStates[i].type == PositionState.TYPE_ADULT || treeStates[i].type == PositionState.TYPE_SICK || treeStates[i].type == PositionState.TYPE_DEAD ) {
				retList.Add( i );
			}
		}
		return retList;
	}
	
	/// <summary>
	/// Counts the same type set as GetCollectableFloorPositionList without building a list.
	/// </summary>
	public int GetCollectableFloorPositionNum() {
		int num = 0;
		for ( int i = 0; i < floorStates.Length; i++ ) {
			if ( floorStates[i].type == PositionState.TYPE_ADULT || floorStates[i].type == PositionState.TYPE_SICK || floorStates[i].type == PositionState.TYPE_DEAD ) {
				num++;
			}
		}
		return num;
	}
	
	public int GetCollectableTreePositionNum() {
		int num = 0;
		for ( int i = 0; i < treeStates.Length; i++ ) {
			if ( treeStates[i].type == PositionState.TYPE_ADULT || treeStates[i].type == PositionState.TYPE_SICK || treeStates[i].type == PositionState.TYPE_DEAD ) {
				num++;
			}
		}
		return num;
	}
	
	/// <summary>
	/// Sums floor and tree, so the result runs from 0 to 20.
	/// </summary>
	public int GetCollectablePositionNum() {
		return GetCollectableFloorPositionNum() + GetCollectableTreePositionNum();
	}

	/// <summary>
	/// Counts floor slots that currently hold a dropped bonus. The bonus id sits in each slot's
	/// val.
	/// </summary>
	public int GetFloorBonusNum() {
		int cnt = 0;
		for ( int i = 0; i < floorStates.Length; i++ ) {
			if ( floorStates[i].type == PositionState.TYPE_DROP_BONUS ) {
				cnt++;
			}
		}
		return cnt;
	}

	public int GetTreeBonusNum() {
		int cnt = 0;
		for ( int i = 0; i < treeStates.Length; i++ ) {
			if ( treeStates[i].type == PositionState.TYPE_DROP_BONUS ) {
				cnt++;
			}
		}
		return cnt;
	}

	public int GetDropBonusNum() {
		return GetFloorBonusNum() + GetTreeBonusNum();
	}
	
	/// <summary>
	/// Counts SICK-typed floor slots. This count is independent of the _isSick flag and of each
	/// slot's sickTime.
	/// </summary>
	public int GetSickFloorNum() {
		int cnt = 0;
		for ( int i = 0; i < floorStates.Length; i++ ) {
			if ( floorStates[i].type == PositionState.TYPE_SICK ) {
				cnt++;
			}
		}
		return cnt;
	}

	public int GetSickTreeNum() {
		int cnt = 0;
		for ( int i = 0; i < treeStates.Length; i++ ) {
			if ( treeStates[i].type == PositionState.TYPE_SICK ) {
				cnt++;
			}
		}
		return cnt;
	}

	public int GetSickNum() {
		return GetSickFloorNum() + GetSickTreeNum();
	}

	/// <summary>
	/// Only the first floorSize slots are considered, because the loop stops when i reaches
	/// floorSize. Example: with floorSize 4, slot 1 ADULT, slot 3 RESERVE_BABY and slots 0 and 2
	/// empty, the result is [0, 2, 3]. A floorSize of 0 returns an empty list. A size of 10 or
	/// more, or a negative size, scans all ten slots.
	/// </summary>
	public List<int> GetPutableFloorPositionList( int floorSize ) {
		List<int> ret = new List<int>();
		for ( int i = 0; i < floorStates.Length; ++i ) {
			
			if ( i == floorSize ) break;
			
			if ( floorStates[i].type == PositionState.TYPE_NONE || floorStates[i].type == PositionState.TYPE_RESERVE_BABY ) {
				ret.Add(i);
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Tree counterpart with the same cutoff rule. Reserved-baby slots count as putable along with
	/// empty ones.
	/// </summary>
	public List<int> GetPutableTreePositionList( int treeSize ) {
		List<int> ret = new List<int>();
		for ( int i = 0; i < treeStates.Length; ++i ) {
			
			if ( i == treeSize ) break;

			if ( treeStates[i].type == PositionState.TYPE_NONE || treeStates[i].type == PositionState.TYPE_RESERVE_BABY ) {
				ret.Add(i);
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Counts what GetPutableFloorPositionList would return, using the same floorSize cutoff.
	/// </summary>
	public int GetPutableFloorPositionNum( int floorSize ) {
		int cnt = 0;
		for ( int i = 0; i < floorStates.Length; ++i ) {
			
			if ( i == floorSize ) break;
			
			if ( floorStates[i].type == PositionState.TYPE_NONE || floorStates[i].type == PositionState.TYPE_RESERVE_BABY ) {
				cnt++;
			}
		}
		return cnt;
	}
	
	public int GetPutableTreePositionNum( int treeSize ) {
		int cnt = 0;
		for ( int i = 0; i < treeStates.Length; ++i ) {
			
			if ( i == treeSize ) break;
			
			if ( treeStates[i].type == PositionState.TYPE_NONE || treeStates[i].type == PositionState.TYPE_RESERVE_BABY ) {
				cnt++;
			}
		}
		return cnt;
	}
	
	/// <summary>
	/// Stricter than the putable list: only TYPE_NONE qualifies, so reserved-baby slots are
	/// excluded. With floorSize 4, slot 1 ADULT, slot 3 RESERVE_BABY and slots 0 and 2 empty, the
	/// result is [0, 2].
	/// </summary>
	public List<int> GetEmptyFloorPositionList( int floorSize ) {
		List<int> ret = new List<int>();
		for ( int i = 0; i < floorStates.Length; ++i ) {
			
			if ( i == floorSize ) break;

			if ( floorStates[i].type == PositionState.TYPE_NONE ) {
				ret.Add(i);
			}
		}
		return ret;
	}
	
	public List<int> GetEmptyTreePositionList( int treeSize ) {
		List<int> ret = new List<int>();
		for ( int i = 0; i < treeStates.Length; ++i ) {
			
			if ( i == treeSize ) break;
			
			if ( treeStates[i].type == PositionState.TYPE_NONE ) {
				ret.Add(i);
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Counts what GetEmptyFloorPositionList would return, with the same cutoff.
	/// </summary>
	public int GetEmptyFloorPositionNum( int floorSize ) {
		int cnt = 0;
		for ( int i = 0; i < floorStates.Length; ++i ) {
			
			if ( i == floorSize ) break;
			
			if ( floorStates[i].type == PositionState.TYPE_NONE ) {
				cnt++;
			}
		}
		return cnt;
	}
	
	public int GetEmptyTreePositionNum( int treeSize ) {
		int cnt = 0;
		for ( int i = 0; i < treeStates.Length; ++i ) {

			if ( i == treeSize ) break;
			
			if ( treeStates[i].type == PositionState.TYPE_NONE ) {
				cnt++;
			}
		}
		return cnt;
	}

	
	/// <summary>
	/// Counts baby, adult, sick and dead slots. Reserved babies and drop bonuses are not counted as
	/// oyaji.
	/// </summary>
	public int GetFloorOyajiNum() {
		int num = 0;
		foreach ( PositionState state in floorStates ) {
			if ( state.type == PositionState.TYPE_BABY || state.type == PositionState.TYPE_ADULT || state.type == PositionState.TYPE_SICK ||state.type == PositionState.TYPE_DEAD ) {
				num++;
			}
		}
		return num;
	}

	public int GetTreeOyajiNum() {
		int num = 0;
		foreach ( PositionState state in treeStates ) {
			if ( state.type == PositionState.TYPE_BABY || state.type == PositionState.TYPE_ADULT || state.type == PositionState.TYPE_SICK ||state.type == PositionState.TYPE_DEAD ) {
				num++;
			}
		}
		return num;
	}
	
	public int GetOyajiNum() {
		return GetFloorOyajiNum() + GetTreeOyajiNum();
	}

	/// <summary>
	/// Counts TYPE_DEAD floor slots. The same slots are also counted by GetFloorOyajiNum and by the
	/// collectable scans.
	/// </summary>
	public int GetFloorFlowerNum() {
		int cnt = 0;
		foreach ( PositionState state in floorStates ) {
			if ( state.type == PositionState.TYPE_DEAD ) {
				cnt++;
			}
		}
		return cnt;
	}
	
	public int GetTreeFlowerNum() {
		int cnt = 0;
		foreach ( PositionState state in treeStates ) {
			if ( state.type == PositionState.TYPE_DEAD ) {
				cnt++;
			}
		}
		return cnt;
	}
	
	/// <summary>
	/// Floor plus tree DEAD slots, so the result runs from 0 to 20.
	/// </summary>
	public int GetFlowerNum() {
		return GetFloorFlowerNum() + GetTreeFlowerNum();
	}

	
	//
	// 床状態アクセス
	//
	public PositionState GetFloorState( int position ) {
		// 値の変更で反映されると困るのでnewする
		return new PositionState( floorStates[position] );
	}

	/// <summary>
	/// Overwrites every field of the slot, so no value from the previous occupant survives. The
	/// sick and recognize times restart at 0.
	/// </summary>
	public void SetFloorStateReserveBaby( int position, int id, int babyId, long growUpTime, long lifeTime ) {
		floorStates[position].type = PositionState.TYPE_RESERVE_BABY;
		floorStates[position].val = id;
		floorStates[position].babyId = babyId;
		
		floorStates[position].growUpTime = growUpTime;
		floorStates[position].lifeTime = lifeTime;
		
		// その他の値
		floorStates[position].sickTime = 0;
		floorStates[position].recognizeTime = 0;
	}

	/// <summary>
	/// babyId and sickTime are reset to 0, while recognizeTime is taken from the caller.
	/// </summary>
	public void SetFloorStateAdult( int position, int id, long growUpTime, long lifeTime, long recognizeTime  ) {
		floorStates[position].type = PositionState.TYPE_ADULT;
		floorStates[position].val = id;
		floorStates[position].babyId = 0;
		
		floorStates[position].growUpTime = growUpTime;
		floorStates[position].lifeTime = lifeTime;
		
		// その他の値
		floorStates[position].sickTime = 0;
		floorStates[position].recognizeTime = recognizeTime;
	}
	
	/// <summary>
	/// A bonus slot keeps only the bonus id in val, and all of its times are zeroed.
	/// </summary>
	public void SetFloorStateDropBonus( int position, int id ) {
		floorStates[position].type = PositionState.TYPE_DROP_BONUS;
		floorStates[position].val = id;
		floorStates[position].babyId = 0;
		
		floorStates[position].growUpTime = 0;
		floorStates[position].lifeTime = 0;
		
		// その他の値
		floorStates[position].sickTime = 0;
		floorStates[position].recognizeTime = 0;
	}
	
	public void ClearFloorStates() {
		for ( int cnt = 0; cnt < floorStates.Length; cnt++ ) {
			ClearFloorState(cnt);
		}
	}
	
	/// <summary>
	/// Resets the slot to TYPE_NONE with every value 0, which makes it count as empty and putable
	/// in the searches above.
	/// </summary>
	public void ClearFloorState( int position ) {
		floorStates[position].type = PositionState.TYPE_NONE;
		floorStates[position].val = 0;
		floorStates[position].babyId = 0;
		floorStates[position].growUpTime = 0;
		floorStates[position].lifeTime = 0;
		floorStates[position].sickTime = 0;
		floorStates[position].recognizeTime = 0;
	}

	/// <summary>
	/// Changes only the type and keeps the id and times. For example, moving a slot from BABY to
	/// ADULT this way keeps its babyId, whereas SetFloorStateAdult zeroes it.
	/// </summary>
	public void UpdateFloorState( int position, int type ) {
		floorStates[position].type = type;
	}

	public void UpdateFloorStateGrowUpTime( int position, long growUpTime ) {
		floorStates[position].growUpTime = growUpTime;
	}
	
	public void UpdateFloorStateRecognizeTime( int position, long recognizeTime ) {
		floorStates[position].recognizeTime = recognizeTime;
	}

	public void UpdateFloorStateLifeTime( int position, long lifeTime ) {
		floorStates[position].lifeTime = lifeTime;
	}

	public void UpdateFloorStateSickTime( int position, long sickTime ) {
		floorStates[position].sickTime = sickTime;
	}

	
	//
	// 木状態アクセス
	//
	public PositionState GetTreeState( int position ) {
		// 値の変更で反映されると困るのでnewする
		return new PositionState( treeStates[position] );
	}

	/// <summary>
	/// Tree counterpart of SetFloorStateReserveBaby, writing to treeStates with the same field
	/// rules.
	/// </summary>
	public void SetTreeStateReserveBaby( int position, int id, int babyId, long growUpTime, long lifeTime ) {
		treeStates[position].type = PositionState.TYPE_RESERVE_BABY;
		treeStates[position].val = id;
		treeStates[position].babyId = babyId;
		
		treeStates[position].growUpTime = growUpTime;
		treeStates[position].lifeTime = lifeTime;
		
		// その他の値
		treeStates[position].sickTime = 0;
		treeStates[position].recognizeTime = 0;
	}
	
	public void SetTreeStateAdult( int position, int id, long growUpTime, long lifeTime, long recognizeTime ) {
		treeStates[position].type = PositionState.TYPE_ADULT;
		treeStates[position].val = id;
		treeStates[position].babyId = 0;
		
		treeStates[position].growUpTime = growUpTime;
		treeStates[position].lifeTime = lifeTime;
		
		// その他の値
		treeStates[position].sickTime = 0;
		treeStates[position].recognizeTime = recognizeTime;
	}
	
	public void SetTreeStateDropBonus( int position, int id ) {
		treeStates[position].type = PositionState.TYPE_DROP_BONUS;
		treeStates[position].val = id;
		treeStates[position].babyId = 0;
		
		treeStates[position].growUpTime = 0;
		treeStates[position].lifeTime = 0;
		
		// その他の値
		treeStates[position].sickTime = 0;
		treeStates[position].recognizeTime = 0;
	}
	
	public void ClearTreeStates() {
		for ( int cnt = 0; cnt < treeStates.Length; cnt++ ) {
			ClearTreeState(cnt);
		}
	}
	
	/// <summary>
	/// Same reset as ClearFloorState, applied to a tree slot.
	/// </summary>
	public void ClearTreeState( int position ) {
		treeStates[position].type = PositionState.TYPE_NONE;
		treeStates[position].val = 0;
		treeStates[position].babyId = 0;
		treeStates[position].growUpTime = 0;
		treeStates[position].lifeTime = 0;
		treeStates[position].sickTime = 0;
		treeStates[position].recognizeTime = 0;
	}
	
	/// <summary>
	/// Type-only change, as in UpdateFloorState.
	/// </summary>
	public void UpdateTreeState( int position, int type ) {
		treeStates[position].type = type;
	}
	
	public void UpdateTreeStateGrowUpTime( int position, long growUpTime ) {
		treeStates[position].growUpTime = growUpTime;
	}
	
	public void UpdateTreeStateRecognizeTime( int position, long recognizeTime ) {
		treeStates[position].recognizeTime = recognizeTime;
	}

	public void UpdateTreeStateLifeTime( int position, long lifeTime ) {
		treeStates[position].lifeTime = lifeTime;
	}

	public void UpdateTreeStateSickTime( int position, long sickTime ) {
		treeStates[position].sickTime = sickTime;
	}

	// 病気になるイベントを初期化する
	public void ClearAllSickTime() {
		// Works on the stored slot objects themselves, not on copies, and touches only sickTime.
		// Each slot's type, including a SICK type, is left as it is.
		foreach ( PositionState state in floorStates ) {
			state.sickTime = 0;
		}
		foreach ( PositionState state in treeStates ) {
			state.sickTime = 0;
		}
	}


	//
	// アイテムスロット状態アクセス
	//
	public int GetBusyItemSlotNum() {
		// A slot counts as busy when its id is 0 or more. ClearItemSlotStates marks empty slots
		// with id -1.
		int num = 0;
		foreach ( ItemSlotState state in itemSlotStates ) {
			if ( state.id >= 0 ) num++;
		}
		return num;
	}
	
	/// <summary>
	/// Returns the first slot index whose id is negative. When all six slots are busy the loop runs
	/// out and the result is 6, one past the last index, so callers must check the result against
	/// the slot count before indexing with it.
	/// </summary>
	public int GetEmptyItemSlotIndex() {
		int ret = 0;
		for ( ; ret < itemSlotStates.Length; ret++ ) {
			if ( itemSlotStates[ret].id < 0 ) {
				break;
			}
		}
		return ret;
	}
	
	public ItemSlotState GetItemSlotState( int index ) {
		// 値の変更で反映されると困るのでnewする
		return new ItemSlotState( itemSlotStates[index] );
	}

	/// <summary>
	/// Marks every slot empty with id -1, type -1 (ItemSlotState.TYPE_NONE) and start time 0.
	/// </summary>
	public void ClearItemSlotStates() {
		for ( int cnt = 0; cnt < itemSlotStates.Length; cnt++ ) {
			SetItemSlotState( cnt, -1, -1, 0 );
		}
	}


	/// <summary>
	/// There is no range check on index, so values outside 0 to 5 throw IndexOutOfRangeException.
	/// </summary>
	public void SetItemSlotState( int index, int id, int type, long startTime ) {
		itemSlotStates[index].id = id;
		itemSlotStates[index].type = type;
		itemSlotStates[index].startTime = startTime;
	}
	
	/// <summary>
	/// Relies on ItemSlotState.ToString for the text of each slot.
	/// </summary>
	public void DebugPrintItemSlotStates() {
		for ( int i = 0; i < itemSlotStates.Length; i++ ) {
			Debug.Log( "[" + i + "]" + itemSlotStates[i] );
		}
	}



	//
	// きろくカタログ状態アクセス
	//
	
	public bool ExistNewGuideBookMenu() {
		// Returns true as soon as any entry is NEW. LOCKED and UNLOCKED entries are skipped.
		for ( int i = 0; i < guideBookMenuStates.Length; i++ ) {
			if ( guideBookMenuStates[i] == GUIDE_BOOK_MENU_STATE_NEW ) {
				return true;
			}
		}
		return false;
	}

	public int GetGuideBookMenuState( int id ) {
		return guideBookMenuStates[id];
	}

	public void SetGuideBookMenuState( int id, int state ) {
		guideBookMenuStates[id] = state;
	}



	//
	// しせつにっき状態アクセス
	//
	
	public bool IsUnlockedDiary( int id ) {
		// Hint states, even NEW_HINT, do not count as unlocked.
		return (diaryStates[id] == DIARY_STATE_NEW || diaryStates[id] == DIARY_STATE_UNLOCKED );
	}

	/// <summary>
	/// Both NEW_HINT and NEW entries make this true, so a new hint and a new entry are treated
	/// alike.
	/// </summary>
	public bool ExistNewDiary() {
		for ( int i = 0; i < diaryStates.Length; i++ ) {
			if ( diaryStates[i] == DIARY_STATE_NEW_HINT || diaryStates[i] == DIARY_STATE_NEW ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Looks only for STAND_BY_HINT, a state that neither IsUnlockedDiary nor ExistNewDiary treats
	/// as unlocked or new.
	/// </summary>
	public bool HaveNewDiaryHint() {
		foreach ( int state in diaryStates ) {
			if ( state == DIARY_STATE_STAND_BY_HINT ) {
				return true;
			}
		}
		return false;
	}
	
	public int GetDiaryState( int id ) {
		return diaryStates[id];
	}
	
	public void SetDiaryState( int id, int state ) {
		diaryStates[id] = state;
	}



	//
	// キット状態アクセス
	//
	
	public bool ExistNewKit() {
		// True if any of the three kit arrays has a NEW entry. Evaluation stops at the first array
		// that has one.
		return ExistNewCageKit() || ExistNewFloorKit() || ExistNewTreeKit();
	}
	
	public bool ExistNewKit( int type ) {
		// Type 0 means cage and 1 means floor. Every other value, negatives included, falls
		// through to the tree kits.
		if ( type == 0 ) {
			return ExistNewCageKit();
		} else if ( type == 1 ) { 
			return ExistNewFloorKit();
		} else {
			return ExistNewTreeKit();
		}
	}
	
	public bool ExistNewCageKit() {
		for ( int i = 0; i < cageKitStates.Length; i++ ) {
			// Reads through the getter rather than the array directly; both give the same value.
			if ( GetCageKitState( i ) == KIT_STATE_NEW ) {
				return true;
			}
		}
		return false;
	}

	public bool ExistNewFloorKit() {
		for ( int i = 0; i < floorKitStates.Length; i++ ) {
			if ( GetFloorKitState( i ) == KIT_STATE_NEW ) {
				return true;
			}
		}
		return false;
	}

	public bool ExistNewTreeKit() {
		for ( int i = 0; i < treeKitStates.Length; i++ ) {
			if ( GetTreeKitState( i ) == KIT_STATE_NEW ) {
				return true;
			}
		}
		return false;
	}

	public int GetCageKitState( int id ) {
		return cageKitStates[id];
	}

	public void SetCageKitState( int id, int state ) {
		cageKitStates[id] = state;
	}
	
	public int GetFloorKitState( int id ) {
		return floorKitStates[id];
	}
	
	public void SetFloorKitState( int id, int state ) {
		floorKitStates[id] = state;
	}

	public int GetTreeKitState( int id ) {
		return treeKitStates[id];
	}

	public void SetTreeKitState( int id, int state ) {
		treeKitStates[id] = state;
	}


	
	//
	// アイテム状態アクセス
	//
	
	public bool ExistNewItem() {
		// True if either item array has a NEW entry, checking supplements first.
		return ExistNewSupplement() || ExistNewStone();
	}
	
	public bool ExistNewItem( int type ) {
		// Type 0 checks supplements, and any other value checks stones.
		if ( type == 0 ) {
			return ExistNewSupplement();
		} else {
			return ExistNewStone();
		}
	}
	
	public bool ExistNewSupplement() {
		for ( int i = 0; i < supplementStates.Length; i++ ) {
			if ( GetSupplementState( i ) == ITEM_STATE_NEW ) {
				return true;
			}
		}
		return false;
	}
	
	public bool ExistNewStone() {
		for ( int i = 0; i < stoneStates.Length; i++ ) {
			if ( GetStoneState( i ) == ITEM_STATE_NEW ) {
				return true;
			}
		}
		return false;
	}

	public int GetSupplementState( int id ) {
		return supplementStates[id];
	}

	public void SetSupplementState( int id, int state ) {
		supplementStates[id] = state;
	}

	public int GetStoneState( int id ) {
		return stoneStates[id];
	}

	public void SetStoneState( int id, int state ) {
		stoneStates[id] = state;
	}
	
	

	//
	// オヤジ図鑑
	//
	public bool IsKnownOyaji( int id ) {
		return isKnownOyajis[id];
	}

	public void SetKnownOyaji( int id ) {
		// Only ever sets the flag to true. Within this class, only Init turns it back off.
		isKnownOyajis[id] = true;
	}

	public int GetCollectOyajiCount( int id ) {
		return collectOyajiCounts[id];
	}
	
	public void SetCollectOyajiCount( int id, int num ) {

		// Capped at 999999 like point, so passing 1000000 stores 999999. The lower end is not
		// checked.
		collectOyajiCounts[id] = Mathf.Min( 999999, num );
	}

	/// <summary>
	/// Counts one medal for each of the 300 ids whose collect count is 100 or more. For example,
	/// counts of 100, 99 and 250 at three ids give 2.
	/// </summary>
	public int GetGoldMedalNum() {
		int goldMedals = 0;
		for ( int cnt = 0; cnt < collectOyajiCounts.Length; cnt++ ) {
			if ( GetCollectOyajiCount( cnt ) >= 100 ) {
				goldMedals++;
			}
		}
		
		return goldMedals;
	}



	//
	// アイテム所持
	//
	public bool IsKnownSupplement( int id ) {
		return isKnownSupplements[id];
	}
	
	public int GetSupplementStockNum( int id ) {
		return supplementStockNums[id];
	}
	
	public void SetSupplementStockNum( int id, int num ) {
		
		// 1つでもストックされたら図鑑に追加する
		if ( isKnownSupplements[id] == false && num > 0 ) {
			isKnownSupplements[id] = true;
		}

		// The cap is applied after the known check, so passing 150 marks the item known and stores
		// 99. Setting 0 later does not clear the known flag.
		supplementStockNums[id] = Mathf.Min( 99, num );
	}
	
	public int GetSupplementUseNum( int id ) {
		return supplementUseNums[id];
	}

	// サプリアイテム種別の使用数を取得する
	public int GetSupplementUseNum( DataManager dataManager, int type ) {
		// Sums the use counts of every supplement whose info type matches. Info index n is used
		// directly as the index into supplementUseNums, so the info count must not exceed 24 or
		// the loop throws.
		int num = dataManager.GetSupplementInfoNum();
		int ret = 0;
		for ( int n = 0; n < num; ++n ) {
			if ( dataManager.GetSupplementInfo( n ).type == type ) ret += supplementUseNums[n];
		}
		return ret;
	}
	
	public void SetSupplementUseNum( int id, int num ) {
		// Stored as given, with no cap.
		supplementUseNums[id] = num;
	}

	public bool IsKnownStone( int id ) {
		return isKnownStones[id];
	}
	
	public int GetStoneStockNum( int id ) {
		return stoneStockNums[id];
	}
	
	public void SetStoneStockNum( int id, int num ) {
		
		// 1つでもストックされたら図鑑に追加する
		if ( isKnownStones[id] == false && num > 0 ) {
			isKnownStones[id] = true;
		}

		// Same rule as for supplements: passing 150 marks the stone known and stores 99.
		stoneStockNums[id] = Mathf.Min( 99, num );
	}

	public int GetStoneUseNum( int id ) {
		return stoneUseNums[id];
	}
	
	public void SetStoneUseNum( int id, int num ) {
		stoneUseNums[id] = num;
	}

	public int GetOyajiStockNum( int id ) {
		return oyajiStockNums[id];
	}
	
	public void SetOyajiStockNum( int id, int num ) {
		// Capped at 99 like the other stocks, but oyaji have no known flag to update here.
		oyajiStockNums[id] = Mathf.Min( 99, num );
	}
	
	public int GetOyajiUseNum( int id ) {
		return oyajiUseNums[id];
	}
	
	public void SetOyajiUseNum( int id, int num ) {
		oyajiUseNums[id] = num;
	}


	//
	// クエスト
	//
	public int GetQuestState( int id ) {
		// Returns the raw int, which callers compare with the QUEST_STATE constants.
		return questStates[id];
	}
	
	public void SetQuestState( int id, int state ) {
		questStates[id] = state;
	}



	//
	// チュートリアル
	//
	public bool IsFinishedTutorial( int id ) {
		// Valid ids run from 0 to 7. The flag can only be set here, and only Init clears it.
		return isFinishedTutorial[id];
	}
	
	public void SetFinishedTutorial( int id ) {
		isFinishedTutorial[id] = true;
	}



	//
	// 床・木オヤジの位置状態
	//

	// 位置状態
	public class PositionState {
		/// <summary>
		/// Type codes kept in each slot's type field. The search methods in GameData classify slots
		/// only by these codes.
		/// </summary>
		public const int TYPE_NONE = 0;
		public const int TYPE_RESERVE_BABY = 1;
		public const int TYPE_BABY = 2;
		public const int TYPE_ADULT = 3;
		public const int TYPE_SICK = 4;
		public const int TYPE_DEAD = 5;
		public const int TYPE_DROP_BONUS = 6;



		private int _type;
		private int _val;
		private int _babyId;
		
		private long _growUpTime;
		private long _lifeTime;
		
		// その他の値
		private long _sickTime;
		private long _recognizeTime;
		
		
		//.. コンストラクタ ....................

		public PositionState() {
			// do nothing
		}

		/// <summary>
		/// Copies every field, so the objects handed out by GetFloorState and GetTreeState can be
		/// edited without changing the stored slot.
		/// </summary>
		public PositionState( PositionState src ) {
			_type = src.type;
			_val = src.val;
			_babyId = src.babyId;
			
			_growUpTime = src.growUpTime;
			_lifeTime = src.lifeTime;
			
			// その他の値
			_sickTime = src.sickTime;
			_recognizeTime = src.recognizeTime;
		}

		//.. プロパティ ........................

		public int type { get { return _type; } set { _type = value; } }

		/// <summary>
		/// Holds the oyaji id for adult and reserved-baby slots, and the bonus id for drop-bonus
		/// slots.
		/// </summary>
		public int val { get { return _val; } set { _val = value; } }
		
		/// <summary>
		/// Only the reserve-baby setters give it a nonzero value; the adult and bonus setters zero
		/// it.
		/// </summary>
		public int babyId { get { return _babyId; } set { _babyId = value; } }
		
		public long growUpTime { get { return _growUpTime; } set { _growUpTime = value; } }
		public long lifeTime { get { return _lifeTime; } set { _lifeTime = value; } }

		// その他の値
		public long sickTime { get { return _sickTime; } set { _sickTime = value; } }
		public long recognizeTime { get { return _recognizeTime; } set { _recognizeTime = value; } }
		
		
		//.. メソッド ..........................
		
		// ゲームデータの書き出し
		public void Save( BinaryWriter w ) {
			// Writes three ints and then four longs, 44 bytes per slot. GameData.Save calls this
			// for the ten floor slots and then the ten tree slots, and Load below must read the
			// same sequence.
			w.Write( _type );
			w.Write( _val );
			w.Write( _babyId );
			
			w.Write( _growUpTime );
			w.Write( _lifeTime );
			
			// その他の値
			w.Write( _sickTime );
			w.Write( _recognizeTime );
		}
			
		// ゲームデータの読み込み
		public void Load( BinaryReader r ) {
			// Reads back the exact sequence written by Save, ints first and then longs.
			_type = r.ReadInt32();
			_val = r.ReadInt32();
			_babyId = r.ReadInt32();
			
			_growUpTime = r.ReadInt64();
			_lifeTime = r.ReadInt64();
			
			// その他の値
			_sickTime = r.ReadInt64();
			_recognizeTime = r.ReadInt64();
		}
	}

	// アイテムスロットの状態
	public class ItemSlotState {
		
		/// <summary>
		/// Type codes for the type field. The -1 value is also what ClearItemSlotStates writes to
		/// mark a slot empty.
		/// </summary>
		public const int TYPE_NONE = -1;
		public const int TYPE_SUPPLEMENT = 0;
		public const int TYPE_STONE = 1;
		

		/// <summary>
		/// Empty slots hold -1 here. GetBusyItemSlotNum and GetEmptyItemSlotIndex decide occupancy
		/// only from the sign of this id.
		/// </summary>
		private int _id;
		private int _type;
		private long _startTime;
		
		
		//.. コンストラクタ ....................
		
		public ItemSlotState() {
			// do nothing
		}
		
		/// <summary>
		/// Field-by-field copy, so GetItemSlotState hands out a detached object.
		/// </summary>
		public ItemSlotState( ItemSlotState src ) {
			_id = src.id;
			_type = src.type;
			_startTime = src.startTime;
		}

		//.. プロパティ ........................
		
		public int id { get { return _id; } set { _id = value; } }

		public int type { get { return _type; } set { _type = value; } }

		public long startTime { get { return _startTime; } set { _startTime = value; } }
		

		//.. メソッド ..........................

		// ゲームデータの書き出し
		public void Save( BinaryWriter w ) {
			// Writes two ints and one long, 16 bytes per slot, for the six slots in GameData's
			// file.
			w.Write( _id );
			w.Write( _type );
			w.Write( _startTime );
		}

		// ゲームデータの読み込み
		public void Load( BinaryReader r ) {
			// Must read in the same order that Save writes.
			_id = r.ReadInt32();
			_type = r.ReadInt32();
			_startTime = r.ReadInt64();
		}
		
		/// <summary>
		/// Used by DebugPrintItemSlotStates and prints the raw numbers only.
		/// </summary>
		public override string ToString() {
			return string.Format( "[ItemSlotState: id={0}, type={1}, startTime={2}]", id, type, startTime );
		}
	}

}
