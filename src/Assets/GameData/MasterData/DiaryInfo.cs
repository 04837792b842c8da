/*
 * Builds one diary's master-data record from an XML element, reading everything in the constructor
 * and exposing it afterwards through read-only properties and array getters. Attributes on the
 * element give the id, title and two flags. Optional child elements Rank, HintTrigger (with Hint),
 * EventTrigger, Change and Creation fill the remaining fields, and a missing child leaves its
 * fields at their defaults of 0, false or null. Trigger children become HintTrigger or
 * EventTrigger objects, each a type tag plus an int array read back by index. The class writes no
 * field after construction, so the getters can be called in any order.
 */
using UnityEngine;
using System.Xml;

/// <summary>
/// One instance per diary element; the constructor does all the parsing, and a malformed element
/// throws out of it instead of producing a partial object.
/// </summary>
public class DiaryInfo {
  /// <summary>
  /// The temperature, humidity and time groups reuse the values 0, 1 and 2, so a number alone does
  /// not say which group it belongs to; it has to be read together with the kind of condition it
  /// came from.
  /// </summary>
  public const int EVENT_TRIGGER_TEMPERATURE_NORMAL		= 0;//通常
  public const int EVENT_TRIGGER_TEMPERATURE_HOT		= 1;//暑い
  public const int EVENT_TRIGGER_TEMPERATURE_COLD		= 2;//寒い
  public const int EVENT_TRIGGER_HUMIDITY_NORMAL		= 0;//通常
  public const int EVENT_TRIGGER_HUMIDITY_HIGH			= 1;//高い
  public const int EVENT_TRIGGER_HUMIDITY_LOW			= 2;//低い
  public const int EVENT_TRIGGER_TIME_DAY				= 0;//昼
  public const int EVENT_TRIGGER_TIME_NIGHT				= 1;//夜
  public const int EVENT_RESULT_NOT_CHANGE				= -1;	//おやじ変化なし
  public const int EVENT_RESULT_DISAPPEAR				= -2;	//おやじ消滅

  /// <summary>
  /// The constructor reads none of these six names; they are public, so other code can refer to
  /// them.
  /// </summary>
  public const string TAG_MASTER_DATA		= "MasterData";//タグ：マスターデータ
  public const string TAG_INDEX_TABLE		= "IndexTable";//タグ：インデックステーブル	
  public const string TAG_INDEX_TABLE_ID	= "Id";//タグ：日記ID(IndexTable)	
  public const string TAG_PRIORITY_TABLE	= "PriorityTable";//タグ：優先度テーブル	
  public const string TAG_PRIORITY_TABLE_ID	= "Id";//タグ：日記ID(PriorityTable)	
  public const string TAG_DIARY_INFO		= "DiaryInfo";//タグ：日記情報	

  /// <summary>
  /// Hint and event child names are separate constants holding the same strings, such as Level and
  /// DiaryId, so both switches match the same element names; changing one constant affects only its
  /// own switch.
  /// </summary>
  private const string TAG_RANK					= "Rank";//タグ：ランク
  private const string TAG_HINT_TRIGGER			= "HintTrigger";//タグ：ヒントトリガー
  private const string TAG_HINT_TRIGGER_LEVEL	= "Level";//タグ：レベル(ヒントトリガー)	
  private const string TAG_HINT_TRIGGER_COLLECTED_OYAJI_NUM		= "CollectedOyajiNum";//タグ：収集済みおやじ数(ヒントトリガー)	
  private const string TAG_HINT_TRIGGER_COLLECTED_FLOWER_NUM	= "CollectedFlowerNum";//タグ：収集済み花数(ヒントトリガー)	
  private const string TAG_HINT_TRIGGER_COLLECTED_SICK_NUM		= "CollectedSickNum";//タグ：収集済み病気数(ヒントトリガー)	
  private const string TAG_HINT_TRIGGER_TUTORIAL_ID				= "TutorialId";//タグ：チュートリアルID(ヒントトリガー)	
  private const string TAG_HINT_TRIGGER_DIARY_ID				= "DiaryId";//タグ：日記ID(ヒントトリガー)	
  private const string TAG_HINT_TRIGGER_QUEST_ID				= "QuestId";//タグ：クエストID(ヒントトリガー)	
  private const string TAG_HINT						= "Hint";//タグ：ヒント	
  private const string TAG_HINT_LINE				= "Line";//タグ：行(ヒント)	
  private const string TAG_EVENT_TRIGGER			= "EventTrigger";//タグ：イベントトリガー	
  private const string TAG_EVENT_TRIGGER_LEVEL	= "Level";//タグ：レベル(イベントトリガー)	
  private const string TAG_EVENT_TRIGGER_COLLECTED_OYAJI_NUM	= "CollectedOyajiNum";//タグ：収集済みおやじ数(イベントトリガー)	
  private const string TAG_EVENT_TRIGGER_COLLECTED_FLOWER_NUM	= "CollectedFlowerNum";//タグ：収集済み花数(イベントトリガー)	
  private const string TAG_EVENT_TRIGGER_COLLECTED_SICK_NUM		= "CollectedSickNum";//タグ：収集済み病気数(イベントトリガー)	
  private const string TAG_EVENT_TRIGGER_TUTORIAL_ID			= "TutorialId";//タグ：チュートリアルID(イベントトリガー)	
  private const string TAG_EVENT_TRIGGER_DIARY_ID				= "DiaryId";//タグ：日記ID(イベントトリガー)	
  private const string TAG_EVENT_TRIGGER_QUEST_ID				= "QuestId";//タグ：クエストID(イベントトリガー)	
  private const string TAG_EVENT_TRIGGER_TEMPERATURE	= "Temperature";//タグ：環境温度(イベントトリガー)
  private const string TAG_EVENT_TRIGGER_HUMIDITY		= "Humidity";//タグ：環境湿度(イベントトリガー)
  private const string TAG_EVENT_TRIGGER_ENVIRONMENT_TIME= "EnvironmentTime";//タグ：環境時間(イベントトリガー)
  private const string TAG_EVENT_TRIGGER_FLOOR_ID		= "FloorId";//タグ：床ID(イベントトリガー)
  private const string TAG_EVENT_TRIGGER_TREE_ID		= "TreeId";//タグ：木ID(イベントトリガー)
  private const string TAG_CHANGE					= "Change";//タグ：変化	
  public const string TAG_CHANGE_INFO				= "ChangeInfo";	//タグ：変化情報
  private const string TAG_CREATION					= "Creation";//タグ：創造	
  public const string TAG_CREATION_INFO				= "CreationInfo";//タグ：創造情報	

  /// <summary>
  /// Several attribute constants share the value id but are looked up on different elements: the
  /// diary element itself, a CollectedOyajiNum trigger child and a ChangeInfo element.
  /// </summary>
  private const string ATTRIBUTE_DIARY_ID								= "id";//アトリビュート：日記ID
  private const string ATTRIBUTE_MANUAL_FLAG							= "isManual";//アトリビュート：マニュアルフラグ
  private const string ATTRIBUTE_LOCAL_FLAG								= "isLocal";//アトリビュート：ローカルフラグ
  private const string ATTRIBUTE_TITLE									= "title";//アトリビュート：タイトル
  private const string ATTRIBUTE_HINT_TRIGGER_COLLECTED_OYAJI_ID		= "id";//アトリビュート：おやじID(ヒントトリガー)
  private const string ATTRIBUTE_RANK_TYPE								= "type";//アトリビュート：タイプ(ランク)
  private const string ATTRIBUTE_RANK									= "rank";//アトリビュート：ランク(ランク)
  private const string ATTRIBUTE_ONE_SHOT_FLG							= "oneShot";//アトリビュート：ワンショットフラグ
  private const string ATTRIBUTE_STAY_TIME								= "stayTime";//アトリビュート：滞在時間
  private const string ATTRIBUTE_EVENT_TRIGGER_COLLECTED_OYAJI_ID		= "id";//アトリビュート：おやじID(イベントトリガー)
  private const string ATTRIBUTE_CHANGE_INFO_ID							= "id";//アトリビュート：ID(変化情報)
  private const string ATTRIBUTE_CHANGE_INFO_EMOTION					= "emotion";//アトリビュート：感情(変化情報)
  private const string ATTRIBUTE_CHANGE_INFO_RESULT						= "result";//アトリビュート：結果(変化情報)
  private const string ATTRIBUTE_CREATION_INFO_SPACE					= "space";//アトリビュート：スペース(創造情報)	
  private const string ATTRIBUTE_CREATION_INFO_RESULT					= "result";//アトリビュート：結果(創造情報)

  /// <summary>
  /// Only CREATION_SPACE_FLOOR is compared in the constructor; any other space value, not just 1,
  /// is counted as a tree space.
  /// </summary>
  private const int CREATION_SPACE_FLOOR	= 0;	//創造スペース：床
  private const int CREATION_SPACE_TREE		= 1;	//創造スペース：木

  /// <summary>
  /// One hint condition: a type tag plus a variable-length int array whose layout depends on the
  /// type, as given by the VAL_INDEX constants.
  /// </summary>
  public class HintTrigger {
    public enum Type {
      LEVEL = 0,
      COLLECTED_OYAJI_NUM,
      COLLECTED_FLOWER_NUM,
      COLLECTED_SICK_NUM,
      TUTORIAL_ID,
      DIARY_ID,
      QUEST_ID,
    }

    /// <summary>
    /// Positions within the value array for each type. COLLECTED_OYAJI_NUM is the only type with
    /// two values, the id at 0 and the count at 1; every other type stores one value at 0, so
    /// asking any other type for index 1 throws IndexOutOfRangeException.
    /// </summary>
    public const int VAL_INDEX_LEVEL				= 0;
    public const int VAL_INDEX_COLLECTED_OYAJI_ID	= 0;
    public const int VAL_INDEX_COLLECTED_OYAJI_NUM	= 1;
    public const int VAL_INDEX_COLLECTED_FLOWER_NUM	= 0;
    public const int VAL_INDEX_COLLECTED_SICK_NUM	= 0;
    public const int VAL_INDEX_TUTORIAL_ID			= 0;
    public const int VAL_INDEX_DIARY_ID				= 0;
    public const int VAL_INDEX_QUEST_ID				= 0;

    private DiaryInfo.HintTrigger.Type _type;	//条件タイプ
    private int[] _vals;						//値テーブル

    //  ---------------------------------------------
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="type">条件タイプ</param>
    /// <param name="vals">値可変長引数</param>
    //  ---------------------------------------------
    public HintTrigger( DiaryInfo.HintTrigger.Type type, params int[] vals ) {
      // The params array is kept as passed, so an array handed in directly stays shared with the
      // caller; the constructor in this file passes separate arguments, which builds a new array
      // for each trigger.
      _type = type;
      _vals = vals;
    }

    //  ---------------------------------------------
    /// <summary>
    /// 条件タイプ取得
    /// </summary>
    /// <value>条件タイプ</value>
    //  ---------------------------------------------
    public DiaryInfo.HintTrigger.Type type {
      get { return _type; }
    }

    //  ---------------------------------------------
    /// <summary>
    /// 値取得
    /// </summary>
    /// <returns>値</returns>
    /// <param name="index">インデックス</param>
    //  ---------------------------------------------
    public int GetVal( int index ) {
      // No bounds check: the index must fit the layout of this trigger's type. A
      // COLLECTED_OYAJI_NUM trigger built from id 5 and count 3 returns 3 for
      // GetVal(VAL_INDEX_COLLECTED_OYAJI_NUM) and 5 for index 0.
      return _vals[index];
    }
  }

  /// <summary>
  /// Event condition with the same type-plus-values layout as HintTrigger, extended by temperature,
  /// humidity, time, floor and tree conditions; it shares no code with HintTrigger, so a change to
  /// one has to be repeated in the other.
  /// </summary>
  public class EventTrigger {
    public enum Type {
      LEVEL = 0,
      COLLECTED_OYAJI_NUM,
      COLLECTED_FLOWER_NUM,
      COLLECTED_SICK_NUM,
      TUTORIAL_ID,
      DIARY_ID,
      QUEST_ID,
      TEMPERATURE,
      HUMIDITY,
      ENVIRONMENT_TIME,
      FLOOR_ID,
      TREE_ID,
    }

    /// <summary>
    /// Same layout as HintTrigger: only COLLECTED_OYAJI_NUM holds two values, and the five added
    /// types each hold one value at index 0.
    /// </summary>
    public const int VAL_INDEX_LEVEL				= 0;
    public const int VAL_INDEX_COLLECTED_OYAJI_ID	= 0;
    public const int VAL_INDEX_COLLECTED_OYAJI_NUM	= 1;
    public const int VAL_INDEX_COLLECTED_FLOWER_NUM	= 0;
    public const int VAL_INDEX_COLLECTED_SICK_NUM	= 0;
    public const int VAL_INDEX_TUTORIAL_ID			= 0;
    public const int VAL_INDEX_DIARY_ID				= 0;
    public const int VAL_INDEX_QUEST_ID				= 0;
    public const int VAL_INDEX_TEMPERATURE			= 0;	//温度
    public const int VAL_INDEX_HUMIDITY				= 0;	//湿度
    public const int VAL_INDEX_ENVIRONMENT_TIME		= 0;	//環境時間
    public const int VAL_INDEX_FLOOR_ID				= 0;	//床ID
    public const int VAL_INDEX_TREE_ID				= 0;	//木ID

    private DiaryInfo.EventTrigger.Type _type;	//条件タイプ
    private int[] _vals;						//値テーブル

    //  ---------------------------------------------
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="type">条件タイプ</param>
    /// <param name="vals">値可変長引数</param>
    //  ---------------------------------------------
    public EventTrigger( DiaryInfo.EventTrigger.Type type, params int[] vals ) {
      // Keeps the array reference as given, exactly like HintTrigger.
      _type = type;
      _vals = vals;
    }

    //  ---------------------------------------------
    /// <summary>
    /// 条件タイプ取得
    /// </summary>
    /// <value>条件タイプ</value>
    //  ---------------------------------------------
    public DiaryInfo.EventTrigger.Type type {
      get { return _type; }
    }

    //  ---------------------------------------------
    /// <summary>
    /// 値取得
    /// </summary>
    /// <returns>値</returns>
    /// <param name="index">インデックス</param>
    //  ---------------------------------------------
    public int GetVal( int index ) {
      // Throws IndexOutOfRangeException for an index outside the array; a TEMPERATURE trigger
      // holding 1 answers 1 for GetVal(VAL_INDEX_TEMPERATURE) and throws for index 1.
      return _vals[index];
    }
  }

  /// <summary>
  /// The id, title and both flags come from required attributes of the diary element; the fields
  /// from rank onward stay at their defaults when their child element is missing.
  /// </summary>
  private int _id;		//日記ID
  private string _title;	//タイトル
  private bool _isManual;	//マニュアルフラグ
  private bool _isLocal;	//ローカルフラグ

  /// <summary>
  /// Both stay 0 when the diary has no Rank element, so 0 here also covers the case where no rank
  /// was given.
  /// </summary>
  private int _rankType;	//ランクタイプ
  private int _rank;		//ランク

  /// <summary>
  /// Null when there is no HintTrigger element; otherwise one slot per child node of that element,
  /// in document order.
  /// </summary>
  private DiaryInfo.HintTrigger[]	hintTriggers;		//ヒントトリガー
  /// <summary>
  /// Filled only while reading HintTrigger, so it is null whenever hintTriggers is null.
  /// </summary>
  private string[]					hints;				//ヒント

  private int						_level;	//レベル

  /// <summary>
  /// Null without an EventTrigger element; in that case _isOneShot stays false and _stayTime stays
  /// 0, because both come from that element's attributes.
  /// </summary>
  private DiaryInfo.EventTrigger[]	eventTriggers;		//イベントトリガー
  private bool						_isOneShot;			//ワンショットフラグ
  private long						_stayTime;			//滞在時間

  /// <summary>
  /// Parallel arrays: index i of all three comes from the i-th ChangeInfo element, so they always
  /// have the same length and must be read together.
  /// </summary>
  private int[] changeIds;			//変化情報IDテーブル
  private int[] emotionIconIds;		//感情アイコンIDテーブル
  private int[] changeResults;		//変化結果テーブル

  /// <summary>
  /// Counts of CreationInfo elements split by space; together they always add up to the length of
  /// creationResults.
  /// </summary>
  private int _requireFloorSpaceNum;	//必要床スペース数
  private int _requireTreeSpaceNum;		//必要木スペース数

  /// <summary>
  /// One result per CreationInfo element in document order; null without a Creation element.
  /// </summary>
  private int[] creationResults;		//創造結果テーブル

  //  ---------------------------------------------
  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="node">XMLノード</param>
  //  ---------------------------------------------
  public DiaryInfo( XmlNode node ) {
    // These four attributes are required: a missing one makes the indexer return null and .Value
    // throws NullReferenceException, and bool.Parse accepts only true or false in any letter case.
    _id = int.Parse( node.Attributes["id"].Value );
    _title = node.Attributes[ATTRIBUTE_TITLE].Value;
    _isManual = bool.Parse( node.Attributes[ATTRIBUTE_MANUAL_FLAG].Value );
    _isLocal = bool.Parse( node.Attributes[ATTRIBUTE_LOCAL_FLAG].Value );
    //ランク
    XmlNode rankNode = node.SelectNodes( TAG_RANK )[0];
    // The XmlNodeList indexer returns null for an index past the end, so [0] on an empty selection
    // gives null instead of throwing. This null check is what makes Rank optional, and any Rank
    // element after the first is ignored.
    if( rankNode != null ) {
      _rankType = int.Parse( rankNode.Attributes[ATTRIBUTE_RANK_TYPE].Value );
      _rank = int.Parse( rankNode.Attributes[ATTRIBUTE_RANK].Value );
    }
    //ヒントトリガー
    XmlNode hintTriggerNode = node.SelectNodes( TAG_HINT_TRIGGER )[0];
    // HintTrigger is optional through the same [0] and null check; only its first occurrence is
    // read.
    if( hintTriggerNode != null ) {
      XmlNodeList childNodeList = hintTriggerNode.ChildNodes;
      // Sized by ChildNodes, which counts every child node and not only elements, so
      // hintTriggers.Length equals that count.
      hintTriggers = new DiaryInfo.HintTrigger[childNodeList.Count];
      for( int i = 0 ; i < hintTriggers.Length ; ++i ) {
        // Each child becomes one trigger at the same index, so hintTriggers keeps the XML order;
        // the value comes from the child's inner text.
        switch( childNodeList[i].Name ) {
        case TAG_HINT_TRIGGER_LEVEL:	//レベル
          {
            int level = int.Parse( childNodeList[i].InnerText );
            hintTriggers[i] = new DiaryInfo.HintTrigger( DiaryInfo.HintTrigger.Type.LEVEL, level );
          }
          break;
        case TAG_HINT_TRIGGER_COLLECTED_OYAJI_NUM:	//収集済みおやじ数
          {
            // This is the only hint child that also has an attribute. The id is taken from the
            // attribute and the count from the text, and they are passed as id then count, the
            // order that VAL_INDEX_COLLECTED_OYAJI_ID and VAL_INDEX_COLLECTED_OYAJI_NUM expect.
            // For example, a CollectedOyajiNum child with id 5 and text 3 gives GetVal(0) == 5 and
            // GetVal(1) == 3.
            int oyajiId;
            oyajiId = int.Parse( childNodeList[i].Attributes[ATTRIBUTE_HINT_TRIGGER_COLLECTED_OYAJI_ID].Value );
            int oyajiNum;
            oyajiNum = int.Parse( childNodeList[i].InnerText );
            hintTriggers[i] = new DiaryInfo.HintTrigger( DiaryInfo.HintTrigger.Type.COLLECTED_OYAJI_NUM, oyajiId, oyajiNum );
          }
          break;
        case TAG_HINT_TRIGGER_COLLECTED_FLOWER_NUM:	//収集済み花数
          {
            int flowerNum = int.Parse( childNodeList[i].InnerText );
            hintTriggers[i] = new DiaryInfo.HintTrigger( DiaryInfo.HintTrigger.Type.COLLECTED_FLOWER_NUM, flowerNum );
          }
          break;
        case TAG_HINT_TRIGGER_COLLECTED_SICK_NUM:	//収集済み病気数
          {
            int sickNum = int.Parse( childNodeList[i].InnerText );
            hintTriggers[i] = new DiaryInfo.HintTrigger( DiaryInfo.HintTrigger.Type.COLLECTED_SICK_NUM, sickNum );
          }
          break;
        case TAG_HINT_TRIGGER_TUTORIAL_ID:	//チュートリアルID
          {
            int tutorialId = int.Parse( childNodeList[i].InnerText );
            hintTriggers[i] = new DiaryInfo.HintTrigger( DiaryInfo.HintTrigger.Type.TUTORIAL_ID, tutorialId );
          }
          break;
        case TAG_HINT_TRIGGER_DIARY_ID:	//日記ID
          {
            int diaryId = int.Parse( childNodeList[i].InnerText );
            hintTriggers[i] = new DiaryInfo.HintTrigger( DiaryInfo.HintTrigger.Type.DIARY_ID, diaryId );
          }
          break;
        case TAG_HINT_TRIGGER_QUEST_ID:	//クエストID
          {
            int questId = int.Parse( childNodeList[i].InnerText );
            hintTriggers[i] = new DiaryInfo.HintTrigger( DiaryInfo.HintTrigger.Type.QUEST_ID, questId );
          }
          break;
        // An unmatched child name is logged and parsing goes on with the next child; the slot for
        // that child stays null, so callers of GetHintTriggers can meet null entries.
        default:
          Debug.LogError( "Unknown tag " + childNodeList[i].Name );
          break;
        }
      }
      //ヒント
      XmlNode hintNode = node.SelectNodes( TAG_HINT )[0];
      // Hint is looked up only after HintTrigger has been found, so without a HintTrigger element
      // hints stays null even if Hint lines are present; Line elements are stored one string each,
      // in document order.
      childNodeList = hintNode.SelectNodes( TAG_HINT_LINE );
      hints = new string[childNodeList.Count];
      for( int i = 0 ; i < hints.Length ; ++i ) {
        hints[i] = childNodeList[i].InnerText;
      }
    }
    // EventTrigger is optional in the same way as Rank, and it is read whether or not HintTrigger
    // exists.
    XmlNode eventTriggerNode = node.SelectNodes( TAG_EVENT_TRIGGER )[0];	//イベントトリガー
    if( eventTriggerNode != null ) {
      // Once EventTrigger is present, its oneShot and stayTime attributes are required; stayTime
      // is parsed as a long.
      _isOneShot = bool.Parse( eventTriggerNode.Attributes[ATTRIBUTE_ONE_SHOT_FLG].Value );
      _stayTime = long.Parse( eventTriggerNode.Attributes[ATTRIBUTE_STAY_TIME].Value );
      XmlNodeList childNodeList = eventTriggerNode.ChildNodes;
      // Sized and filled like the hint triggers: one slot per child node, and the slot stays null
      // for a name that no case matches.
      eventTriggers = new DiaryInfo.EventTrigger[childNodeList.Count];
      for( int i = 0 ; i < eventTriggers.Length ; ++i ) {
        switch( childNodeList[i].Name ) {
        case TAG_EVENT_TRIGGER_LEVEL:	//レベル
          {
            int level = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.LEVEL, level );
          }
          break;
        case TAG_EVENT_TRIGGER_COLLECTED_OYAJI_NUM:		//収集済みおやじ数
          {
            int oyajiId;
            // Reads the id attribute and the count text exactly as the hint version does, so the
            // values again come out as the id at index 0 and the count at index 1.
            oyajiId = int.Parse( childNodeList[i].Attributes[ATTRIBUTE_EVENT_TRIGGER_COLLECTED_OYAJI_ID].Value );
            int oyajiNum;
            oyajiNum = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.COLLECTED_OYAJI_NUM, oyajiId, oyajiNum );
          }
          break;
        case TAG_EVENT_TRIGGER_COLLECTED_FLOWER_NUM:		//収集済み花数
          {
            int flowerNum = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.COLLECTED_FLOWER_NUM, flowerNum );
          }
          break;
        case TAG_EVENT_TRIGGER_COLLECTED_SICK_NUM:		//収集済み病気数
          {
            int sickNum = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.COLLECTED_SICK_NUM, sickNum );
          }
          break;
        case TAG_EVENT_TRIGGER_TUTORIAL_ID:		//チュートリアルID
          {
            int tutorialId = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.TUTORIAL_ID, tutorialId );
          }
          break;
        case TAG_EVENT_TRIGGER_DIARY_ID:		//日記ID
          {
            int diaryId = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.DIARY_ID, diaryId );
          }
          break;
        case TAG_EVENT_TRIGGER_QUEST_ID:		//クエストID
          {
            int questId = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.QUEST_ID, questId );
          }
          break;
        // The temperature, humidity and time cases store the integer from the text as it stands;
        // any int is accepted here, not only the 0 to 2 constants at the top.
        case TAG_EVENT_TRIGGER_TEMPERATURE:	//環境温度
          {
            int temperature = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.TEMPERATURE, temperature );
          }
          break;
        case TAG_EVENT_TRIGGER_HUMIDITY:		//環境湿度
          {
            int humidity = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.HUMIDITY, humidity );
          }
          break;
        case TAG_EVENT_TRIGGER_ENVIRONMENT_TIME://環境時間
          {
            int environmentTime = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.ENVIRONMENT_TIME, environmentTime );
          }
          break;
        case TAG_EVENT_TRIGGER_FLOOR_ID:		//床ID
          {
            int floorId = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.FLOOR_ID, floorId );
          }
          break;
        case TAG_EVENT_TRIGGER_TREE_ID:		//木ID
          {
            int treeId = int.Parse( childNodeList[i].InnerText );
            eventTriggers[i] = new DiaryInfo.EventTrigger( DiaryInfo.EventTrigger.Type.TREE_ID, treeId );
          }
          break;
        default:
          Debug.LogError( "Unknown tag " + childNodeList[i].Name );
          break;
        }
      }
    }
    //変化
    XmlNode changeNode = node.SelectNodes( TAG_CHANGE )[0];
    // Change is optional; without it all three change arrays stay null, while an empty Change
    // element gives three empty arrays.
    if( changeNode != null ) {
      XmlNodeList changeInfoNodeList = changeNode.SelectNodes( TAG_CHANGE_INFO );
      // All three arrays take their length from the ChangeInfo count, and each ChangeInfo must
      // carry id, emotion and result attributes or parsing throws.
      changeIds = new int[changeInfoNodeList.Count];
      emotionIconIds = new int[changeInfoNodeList.Count];
      changeResults = new int[changeInfoNodeList.Count];
      for( int i = 0 ; i < changeInfoNodeList.Count ; ++i ) {
        changeIds[i] = int.Parse( changeInfoNodeList[i].Attributes[ATTRIBUTE_CHANGE_INFO_ID].Value );
        emotionIconIds[i] = int.Parse( changeInfoNodeList[i].Attributes[ATTRIBUTE_CHANGE_INFO_EMOTION].Value );
        changeResults[i] = int.Parse( changeInfoNodeList[i].Attributes[ATTRIBUTE_CHANGE_INFO_RESULT].Value );
      }
    }
    //創造
    XmlNode creationNode = node.SelectNodes( TAG_CREATION )[0];
    // Creation is optional; without it creationResults is null and both space counts stay 0.
    if( creationNode != null ) {
      XmlNodeList creationInfoNodeList = creationNode.SelectNodes( TAG_CREATION_INFO );
      creationResults = new int[creationInfoNodeList.Count];
      for( int i = 0 ; i < creationInfoNodeList.Count ; ++i ) {
        int space = int.Parse( creationInfoNodeList[i].Attributes[ATTRIBUTE_CREATION_INFO_SPACE].Value );
        // Only an exact 0 counts as a floor space; every other value, including 2 or a negative
        // number, increments the tree count. For example, spaces 0, 1, 0 end with a floor count of
        // 2 and a tree count of 1.
        if( space == CREATION_SPACE_FLOOR ) {
          ++_requireFloorSpaceNum;
        } else {
          ++_requireTreeSpaceNum;
        }
        // Results are stored in element order, so creationResults[i] belongs to the i-th
        // CreationInfo whatever its space.
        creationResults[i] = int.Parse( creationInfoNodeList[i].Attributes[ATTRIBUTE_CREATION_INFO_RESULT].Value );
      }
    }
  }

  //  ---------------------------------------------
  /// <summary>
  /// 日記ID取得
  /// </summary>
  /// <value>日記ID</value>
  //  ---------------------------------------------
  public int id {
    get { return _id; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// タイトル取得
  /// </summary>
  /// <value>タイトル</value>
  //  ---------------------------------------------
  public string title {
    get { return _title; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// マニュアルフラグ取得
  /// </summary>
  /// <value>マニュアルフラグ</value>
  //  ---------------------------------------------
  public bool isManual {
    get { return _isManual; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// ローカルフラグ取得
  /// </summary>
  /// <value>ローカルフラグ</value>
  //  ---------------------------------------------
  public bool isLocal {
    get { return _isLocal; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// ランクタイプ取得
  /// </summary>
  /// <value>ランクタイプ</value>
  //  ---------------------------------------------
	public int rankType {
		// Stays 0 when the Rank element is missing; rank behaves the same way.
		get { return _rankType; }
	}
  //  ---------------------------------------------
  /// <summary>
  /// ランク取得
  /// </summary>
  /// <value>ランク</value>
  //  ---------------------------------------------
	public int rank {
		get { return _rank; }
	}
  //  ---------------------------------------------
  /// <summary>
  /// ワンショットフラグを取得する
  /// </summary>
  /// <value>ワンショットフラグ</value>
  //  ---------------------------------------------
  public bool isOneShot {
    // False when there is no EventTrigger element, and stayTime is then 0.
    get { return _isOneShot; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// 滞在時間を取得する
  /// </summary>
  /// <value>滞在時間</value>
  //  ---------------------------------------------
  public long stayTime {
    get { return _stayTime; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// 必要床スペース数
  /// </summary>
  /// <value>必要床スペース数</value>
  //  ---------------------------------------------
  public int requireFloorSpaceNum {
    // Counted in the constructor's Creation loop rather than read from an attribute; 0 without a
    // Creation element.
    get { return _requireFloorSpaceNum; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// 必要木スペース数
  /// </summary>
  /// <value>必要木スペース数</value>
  //  ---------------------------------------------
  public int requireTreeSpaceNum {
    get { return _requireTreeSpaceNum; }
  }

  //  ---------------------------------------------
  /// <summary>
  /// ヒントトリガーテーブル取得
  /// </summary>
  /// <returns>ヒントトリガーテーブル</returns>
  //  ---------------------------------------------
  public DiaryInfo.HintTrigger[] GetHintTriggers() {
    // Returns the stored array itself, not a copy, so writes by a caller change this record; null
    // without HintTrigger, and it can hold null slots for unknown child names.
    return hintTriggers;
  }
  //  ---------------------------------------------
  /// <summary>
  /// ヒント文字列テーブル取得
  /// </summary>
  /// <returns>ヒント文字列テーブル</returns>
  //  ---------------------------------------------
  public string[] GetHints() {
    // Shares the stored array in the same way; null unless HintTrigger was present.
    return hints;
  }
  //  ---------------------------------------------
  /// <summary>
  /// イベントトリガーテーブル取得
  /// </summary>
  /// <returns>イベントトリガーテーブル</returns>
  //  ---------------------------------------------
  public DiaryInfo.EventTrigger[] GetEventTriggers() {
    // The stored array, not a copy; null without EventTrigger, and it can hold null slots for
    // unknown child names.
    return eventTriggers;
  }
  //  ---------------------------------------------
  /// <summary>
  /// 変化情報IDテーブル取得
  /// </summary>
  /// <returns>変化情報IDテーブル</returns>
  //  ---------------------------------------------
  public int[] GetChangeIds() {
    // Null without a Change element and empty when Change has no ChangeInfo; index it together
    // with GetEmotionIconIds and GetChangeResults.
    return changeIds;
  }
  //  ---------------------------------------------
  /// <summary>
  /// 感情アイコンIDテーブル取得
  /// </summary>
  /// <returns>感情アイコンIDテーブル</returns>
  //  ---------------------------------------------
  public int[] GetEmotionIconIds() {
    return emotionIconIds;
  }
  //  ---------------------------------------------
  /// <summary>
  /// 変化結果テーブル取得
  /// </summary>
  /// <returns>変化結果テーブル</returns>
  //  ---------------------------------------------
  public int[] GetChangeResults() {
    return changeResults;
  }
  //  ---------------------------------------------
  /// <summary>
  /// 創造結果テーブル取得
  /// </summary>
  /// <returns>創造結果テーブル</returns>
  //  ---------------------------------------------
  public int[] GetCreationResults() {
    // Null when there was no Creation element, otherwise the stored array itself; an empty
    // Creation element gives an empty array rather than null.
    if( creationResults == null ) {
      return null;
    }
    return creationResults;
  }
}
