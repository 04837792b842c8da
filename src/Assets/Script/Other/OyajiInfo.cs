/*
 * Builds one read-only record from an XML entry element, pulling ids, texts, drawing offsets,
 * shadow and collider sizes, unlock triggers and motion tables out of named child elements. The
 * constructor reads its sections in a fixed order and stores the results in private fields. After
 * that the instance is only read, through property getters and Get* methods. Some sections are
 * optional: the null check skips them and their fields keep default values. DrawMain, Shadow,
 * Collider and Motion are read without a check, so if one is missing the constructor throws. The
 * nested Trigger and Motion types hold the parsed condition and animation entries.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Globalization;

/// <summary>
/// All state is set in the constructor from one XmlNode; there are no setters, so an instance
/// reflects exactly the XML it was built from.
/// </summary>
public class OyajiInfo
{
	///////////////////constant///////////////////
	//POSITION_TYPE
	public const int POSITION_TYPE_FLOOR = 0;
	public const int POSITION_TYPE_TREE = 1;

	public const int BABY_KIND_NUM = 6;

	//TRIGGER ENVIRONMENT
	public const int TRIGGER_TEMPERATURE_NORMAL = 0;
	public const int TRIGGER_TEMPERATURE_HOT = 1;
	public const int TRIGGER_TEMPERATURE_COLD = 2;

	public const int TRIGGER_HUMIDITY_NORMAL = 0;
	public const int TRIGGER_HUMIDITY_HIGH = 1;
	public const int TRIGGER_HUMIDITY_LOW = 2;

	public const int TRIGGER_TIME_DAY = 0;
	public const int TRIGGER_TIME_NIGHT = 1;

	//REACT_TYPE
	public const int REACT_TYPE_SCALE = 0;
	public const int REACT_TYPE_MOVE = 1;

	//MOTION_WEIGHT_TABLE
	public const int MOTION_WEIGHT_TABLE_INDEX_IDLE_1 = 0;
	public const int MOTION_WEIGHT_TABLE_INDEX_IDLE_2 = 1;
	public const int MOTION_WEIGHT_TABLE_INDEX_MOVE = 2;
	public const int MOTION_WEIGHT_TABLE_INDEX_ROTATE = 3;
	//MOTION_INDEX_TABLE
	public const int MOTION_INDEX_TABLE_INDEX_IDLE_1 = 0;
	public const int MOTION_INDEX_TABLE_INDEX_IDLE_2 = 1;
	public const int MOTION_INDEX_TABLE_INDEX_MOVE = 2;
	public const int MOTION_INDEX_TABLE_INDEX_ROTATE = 3;
	public const int MOTION_INDEX_TABLE_INDEX_REACT_1 = 4;
	public const int MOTION_INDEX_TABLE_INDEX_REACT_2 = 5;
	public const int MOTION_INDEX_TABLE_INDEX_COLLECT = 6;
	//MOTION_SPEED_TABLE
	public const int MOTION_SPEED_TABLE_INDEX_IDLE_1 = 0;
	public const int MOTION_SPEED_TABLE_INDEX_IDLE_2 = 1;
	public const int MOTION_SPEED_TABLE_INDEX_MOVE = 2;
	public const int MOTION_SPEED_TABLE_INDEX_ROTATE = 3;
	public const int MOTION_SPEED_TABLE_INDEX_REACT_1 = 4;
	public const int MOTION_SPEED_TABLE_INDEX_REACT_2 = 5;
	public const int MOTION_SPEED_TABLE_INDEX_COLLECT = 6;
	//STATE_COUNTER_IDLE
	public const int STATE_COUNTER_INDEX_MIN = 0;
	public const int STATE_COUNTER_INDEX_MAX = 1;
	public const int STATE_COUNTER_NUM = 2;
	//ROTATE_INFO
	public const int ROTATE_INFO_ROTATE_INDEX_MIN = 0;
	public const int ROTATE_INFO_ROTATE_INDEX_MAX = 1;
	public const int ROTATE_INFO_ROTATE_INDEX_SPEED = 2;
	public const int ROTATE_INFO_NUM = 3;

	/////////////////////////XML/////////////////////////
	public const string TAG_MASTER_DATA = "MasterData";
	public const string TAG_OYAJI_INFO = "OyajiInfo";
	private const string TAG_DESCRIPTIONS = "Descriptions";
	private const string TAG_DESCRIPTIONS_LINE = "Line";
	private const string TAG_SUB_DESCRIPTIONS = "SubDescriptions";
	private const string TAG_SUB_DESCRIPTIONS_LINE = "Line";
	private const string TAG_BASIC_INFO = "BasicInfo";
	private const string TAG_DRAW_MAIN = "DrawMain";
	private const string TAG_DRAW_GUIDE = "DrawGuide";
	private const string TAG_EMOTION_ICON = "EmotionIcon";
	private const string TAG_SHADOW = "Shadow";
	private const string TAG_COLLIDER = "Collider";
	private const string TAG_TRIGGER = "Trigger";
	private const string TAG_TRIGGER_DAY = "Day";
	private const string TAG_TRIGGER_LEVEL = "Level";
	private const string TAG_TRIGGER_COLLECTED_OYAJI_NUM = "CollectedOyajiNum";
	private const string TAG_TRIGGER_COLLECTED_FLOWER_NUM = "CollectedFlowerNum";
	private const string TAG_TRIGGER_COLLECTED_SICK_NUM = "CollectedSickNum";
	private const string TAG_TRIGGER_EXIST_OYAJI_ID = "ExistOyajiId";
	private const string TAG_TRIGGER_TUTORIAL_ID = "TutorialId";
	private const string TAG_TRIGGER_DIARY_ID = "DiaryId";
	private const string TAG_TRIGGER_QUEST_ID = "QuestId";
	private const string TAG_TRIGGER_TEMPERATURE = "Temperature";
	private const string TAG_TRIGGER_HUMIDITY = "Humidity";
	private const string TAG_TRIGGER_ENVIRONMENT_TIME = "EnvironmentTime";
	private const string TAG_MOTION = "Motion";
	private const string TAG_MOTION_WEIGHT_TABLE = "WeightTable";
	private const string TAG_MOTION_WEIGHT = "Weight";
	private const string TAG_MOTION_ANIMATION = "Animation";
	private const string TAG_MOTION_ANIMATION_PROGRAM = "ProgramAnimation";
	private const string TAG_MOTION_ANIMATION_SMOOTHMOVE = "SmoothMoveAnimation";
	private const string TAG_MOTION_ANIMATION_INDEX_TABLE = "IndexTable";
	private const string TAG_MOTION_ANIMATION_INDEX = "Index";
	private const string TAG_MOTION_ANIMATION_SPEED_TABLE = "SpeedTable";
	private const string TAG_MOTION_ANIMATION_SPEED = "Speed";
	private const string TAG_MOTION_IDLE_1_INFO = "Idle1";
	private const string TAG_MOTION_IDLE_2_INFO = "Idle2";
	private const string TAG_MOTION_MOVE_INFO = "Move";
	private const string TAG_MOTION_ROTATE_INFO = "Rotate";
	private const string TAG_MOTION_REACT_INFO = "React";

	/// <summary>
	/// Several attribute names repeat (id, name, stateCounterMin, stateCounterMax); each is read
	/// from a different element, so the repeats do not clash.
	/// </summary>
	private const string ATTRIBUTE_ID = "id";
	private const string ATTRIBUTE_NAME = "name";
	private const string ATTRIBUTE_RELEASE_PACKAGE = "releasePackage";
	private const string ATTRIBUTE_IS_LOCAL = "isLocal";
	private const string ATTRIBUTE_FLOWER_ID = "flowerId";
	private const string ATTRIBUTE_RARE = "rare";
	private const string ATTRIBUTE_POINT = "point";
	private const string ATTRIBUTE_EXP = "exp";
	private const string ATTRIBUTE_POSITION_TYPE = "positionType";

	private const string ATTRIBUTE_MAIN_KIT_ID = "mainKitId";
	private const string ATTRIBUTE_DRAW_MAIN_SCALE = "mainScale";
	private const string ATTRIBUTE_DRAW_MAIN_OFFSET_X = "mainOffsetX";
	private const string ATTRIBUTE_DRAW_MAIN_OFFSET_Y = "mainOffsetY";
	private const string ATTRIBUTE_DRAW_MAIN_PRIORITY = "drawPriority";
	private const string ATTRIBUTE_DRAW_GUIDE_SCALE = "guideDetailScale";
	private const string ATTRIBUTE_DRAW_GUIDE_OFFSET_X = "guideDetailOffsetX";
	private const string ATTRIBUTE_DRAW_GUIDE_OFFSET_Y = "guideDetailOffsetY";
	private const string ATTRIBUTE_DRAW_GUIDE_ANIME_NAME = "animeName";
	private const string ATTRIBUTE_EMOTION_ICON_OFFSET_X = "emotionIconOffsetX";
	private const string ATTRIBUTE_EMOTION_ICON_OFFSET_Y = "emotionIconOffsetY";

	private const string ATTRIBUTE_SHADOW_FLG = "isShadow";
	private const string ATTRIBUTE_SHADOW_SCALE_X = "shadowScaleX";
	private const string ATTRIBUTE_SHADOW_SCALE_Y = "shadowScaleY";
	private const string ATTRIBUTE_SHADOW_OFFSET_X = "shadowOffsetX";
	private const string ATTRIBUTE_SHADOW_OFFSET_Y = "shadowOffsetY";

	private const string ATTRIBUTE_COLLIDER_BUTTON_WIDTH = "buttonColliderWidth";
	private const string ATTRIBUTE_COLLIDER_BUTTON_HEIGHT = "buttonColliderHeight";
	private const string ATTRIBUTE_COLLIDER_BUTTON_OFFSET_X = "buttonColliderOffsetX";
	private const string ATTRIBUTE_COLLIDER_BUTTON_OFFSET_Y = "buttonColliderOffsetY";
	private const string ATTRIBUTE_COLLIDER_MOVE_WIDTH = "moveColliderWidth";

	private const string ATTRIBUTE_TRIGGER_COLLECTED_OYAJI_ID = "id";
	private const string ATTRIBUTE_MOTION_ANIMATION_PROGRAM_NAME		= "name";
	private const string ATTRIBUTE_MOTION_ANIMATION_PROGRAM_SMOOTH_MOVE_NAME = "smoothMoveName";
	private const string ATTRIBUTE_MOTION_ANIMATION_PROGRAM_DURATION	= "duration";
	private const string ATTRIBUTE_MOTION_ANIMATION_PROGRAM_SCALE_X	= "scaleX";
	private const string ATTRIBUTE_MOTION_ANIMATION_PROGRAM_SCALE_Y	= "scaleY";
	private const string ATTRIBUTE_MOTION_ANIMATION_SMOOTH_MOVE_NAME	= "name";
	private const string ATTRIBUTE_MOTION_IDLE_1_COUNTER_MIN = "stateCounterMin";
	private const string ATTRIBUTE_MOTION_IDLE_1_COUNTER_MAX = "stateCounterMax";
	private const string ATTRIBUTE_MOTION_IDLE_2_COUNTER_MIN = "stateCounterMin";
	private const string ATTRIBUTE_MOTION_IDLE_2_COUNTER_MAX = "stateCounterMax";
	private const string ATTRIBUTE_MOTION_MOVE_SPEED = "moveSpeed";
	private const string ATTRIBUTE_MOTION_MOVE_COUNTER_MIN = "stateCounterMin";
	private const string ATTRIBUTE_MOTION_MOVE_COUNTER_MAX = "stateCounterMax";
	private const string ATTRIBUTE_MOTION_MOVE_USE_TRIGGER_FLG = "useMoveTrigger";
	private const string ATTRIBUTE_MOTION_ROTATE_MIN = "rotateMin";
	private const string ATTRIBUTE_MOTION_ROTATE_MAX = "rotateMax";
	private const string ATTRIBUTE_MOTION_ROTATE_SPEED = "rotateSpeed";

	private const string ATTRIBUTE_REACT_TYPE = "reactType";
	private const string ATTRIBUTE_REACT_COUNTER_MIN = "stateCounterMin";
	private const string ATTRIBUTE_REACT_COUNTER_MAX = "stateCounterMax";

	////////////////////param///////////////////
	int _id;
	string _name;
	/// <summary>
	/// Both description arrays stay null when their section element is missing, and are empty
	/// arrays when the section has no Line children.
	/// </summary>
	string[] descriptions;
	string[] subDescriptions;

	int _releasePackage;
	bool _isLocal;
	int _flowerId;
	int _rare;
	int _point;
	int _exp;
	int _positionType;

	int _mainKitId;
	float _mainScale;
	float _mainOffsetX;
	float _mainOffsetY;
	int _drawPriority;
	float _guideDetailScale;
	float _guideDetailOffsetX;
	float _guideDetailOffsetY;
	string _guideAnimeName;
	float _emotionIconOffsetX;
	float _emotionIconOffsetY;

	bool _isShadow;
	float _shadowScaleX;
	float _shadowScaleY;
	float _shadowOffsetX;
	float _shadowOffsetY;

	float _buttonColliderWidth;
	float _buttonColliderHeight;
	float _buttonColliderOffsetX;
	float _buttonColliderOffsetY;
	float _moveColliderWidth;

	/// <summary>
	/// One entry per child of the Trigger element, in document order; the whole array is null when
	/// there is no Trigger element.
	/// </summary>
	Trigger[] triggers;

	/// <summary>
	/// Motion tables are parsed from the Motion element; all four arrays take their lengths from
	/// the XML, not from the index constants.
	/// </summary>
	int[] motionWeightTable;
	Motion[] motions;
	int[] motionIndexTable;
	float[] motionSpeedTable;
	int[] idle1StateCounters;
	int[] idle2StateCounters;
	int[] moveStateCounters;
	/// <summary>
	/// Zero unless a Move element exists.
	/// </summary>
	float _moveSpeed;
	bool _useMoveTrigger;
	/// <summary>
	/// Null unless a Rotate element exists.
	/// </summary>
	float[] rotateInfos;

	int _reactType;
	int[] reactStateCounters;

	//optimize
	bool _hasTemperatureTrigger;
	bool _hasHumidityTrigger;
	bool _hasEnvironmentTimeTrigger;

	/////////////////////constructor////////////////////
	public OyajiInfo (XmlNode node)
	{
		// The id attribute is required: a missing attribute makes the Value access throw
		// NullReferenceException, and non-numeric text makes int.Parse throw FormatException.
		_id = int.Parse (node.Attributes[ATTRIBUTE_ID].Value);

		// SelectNodes(...)[0] returns null when no child has that name, which is what lets the
		// following null check skip an absent section; only the first matching child is ever used.
		XmlNode subNode = node.SelectNodes(TAG_DESCRIPTIONS)[0];
		if (subNode != null) {
			// The name comes from the Descriptions element, so an entry without Descriptions has a
			// null name.
			_name = subNode.Attributes[ATTRIBUTE_NAME].Value;
			XmlNodeList subNodeList = subNode.SelectNodes(TAG_DESCRIPTIONS_LINE);
			descriptions = new string[subNodeList.Count];
			for (int i = 0; i < descriptions.Length; i++) {
				descriptions[i] = subNodeList[i].InnerText;
			}
		}

		// Lines are copied as InnerText in document order, the same way as the main descriptions.
		subNode = node.SelectNodes(TAG_SUB_DESCRIPTIONS)[0];
		if (subNode != null) {
			XmlNodeList subNodeList = subNode.SelectNodes(TAG_SUB_DESCRIPTIONS_LINE);
			subDescriptions = new string[subNodeList.Count];
			for (int i = 0; i < subDescriptions.Length; i++) {
				subDescriptions[i] = subNodeList[i].InnerText;
			}
		}

		// mainKitId is read from BasicInfo, not from DrawMain; without BasicInfo every basic
		// field, including mainKitId, stays 0 or false.
		subNode = node.SelectNodes(TAG_BASIC_INFO)[0];
		if (subNode != null) {
			_releasePackage = int.Parse(subNode.Attributes[ATTRIBUTE_RELEASE_PACKAGE].Value);
			_isLocal = bool.Parse (subNode.Attributes[ATTRIBUTE_IS_LOCAL].Value);
			_flowerId = int.Parse (subNode.Attributes[ATTRIBUTE_FLOWER_ID].Value);
			_rare = int.Parse (subNode.Attributes[ATTRIBUTE_RARE].Value);
			_point = int.Parse (subNode.Attributes[ATTRIBUTE_POINT].Value);
			_exp = int.Parse (subNode.Attributes[ATTRIBUTE_EXP].Value);
			_positionType = int.Parse (subNode.Attributes[ATTRIBUTE_POSITION_TYPE].Value);
			_mainKitId = int.Parse (subNode.Attributes[ATTRIBUTE_MAIN_KIT_ID].Value);
		}

		// DrawMain has no null check, so this section and all four of its attributes are required.
		subNode = node.SelectNodes(TAG_DRAW_MAIN)[0];
		_mainScale = float.Parse (subNode.Attributes[ATTRIBUTE_DRAW_MAIN_SCALE].Value, CultureInfo.InvariantCulture);
		_mainOffsetX = float.Parse (subNode.Attributes[ATTRIBUTE_DRAW_MAIN_OFFSET_X].Value, CultureInfo.InvariantCulture);
		_mainOffsetY = float.Parse (subNode.Attributes[ATTRIBUTE_DRAW_MAIN_OFFSET_Y].Value, CultureInfo.InvariantCulture);
		_drawPriority = int.Parse (subNode.Attributes[ATTRIBUTE_DRAW_MAIN_PRIORITY].Value);

		// Optional section; without it the guide scale and offsets stay 0 and guideAnimeName stays
		// null.
		subNode = node.SelectNodes(TAG_DRAW_GUIDE)[0];
		if (subNode != null) {
			_guideDetailScale = float.Parse (subNode.Attributes[ATTRIBUTE_DRAW_GUIDE_SCALE].Value, CultureInfo.InvariantCulture);
			_guideDetailOffsetX = float.Parse (subNode.Attributes[ATTRIBUTE_DRAW_GUIDE_OFFSET_X].Value, CultureInfo.InvariantCulture);
			_guideDetailOffsetY = float.Parse (subNode.Attributes[ATTRIBUTE_DRAW_GUIDE_OFFSET_Y].Value, CultureInfo.InvariantCulture);
			_guideAnimeName = subNode.Attributes[ATTRIBUTE_DRAW_GUIDE_ANIME_NAME].Value;
		}

		subNode = node.SelectNodes(TAG_EMOTION_ICON)[0];
		if (subNode != null) {
			_emotionIconOffsetX = float.Parse (subNode.Attributes[ATTRIBUTE_EMOTION_ICON_OFFSET_X].Value, CultureInfo.InvariantCulture);
			_emotionIconOffsetY = float.Parse (subNode.Attributes[ATTRIBUTE_EMOTION_ICON_OFFSET_Y].Value, CultureInfo.InvariantCulture);		
		}

		// Shadow is required, but when isShadow parses as false the scale and offset attributes
		// are not read, may be absent, and the four fields stay 0.
		subNode = node.SelectNodes(TAG_SHADOW)[0];
		_isShadow = bool.Parse (subNode.Attributes[ATTRIBUTE_SHADOW_FLG].Value);
		if (_isShadow) {
			_shadowScaleX = float.Parse (subNode.Attributes[ATTRIBUTE_SHADOW_SCALE_X].Value, CultureInfo.InvariantCulture);
			_shadowScaleY = float.Parse (subNode.Attributes[ATTRIBUTE_SHADOW_SCALE_Y].Value, CultureInfo.InvariantCulture);
			_shadowOffsetX = float.Parse (subNode.Attributes[ATTRIBUTE_SHADOW_OFFSET_X].Value, CultureInfo.InvariantCulture);
			_shadowOffsetY = float.Parse (subNode.Attributes[ATTRIBUTE_SHADOW_OFFSET_Y].Value, CultureInfo.InvariantCulture);
		}

		// Collider is required, and all five of its attributes must be present and parse as
		// floats.
		subNode = node.SelectNodes(TAG_COLLIDER)[0];
		_buttonColliderWidth = float.Parse (subNode.Attributes[ATTRIBUTE_COLLIDER_BUTTON_WIDTH].Value, CultureInfo.InvariantCulture);
		_buttonColliderHeight = float.Parse (subNode.Attributes[ATTRIBUTE_COLLIDER_BUTTON_HEIGHT].Value, CultureInfo.InvariantCulture);
		_buttonColliderOffsetX = float.Parse (subNode.Attributes[ATTRIBUTE_COLLIDER_BUTTON_OFFSET_X].Value, CultureInfo.InvariantCulture);
		_buttonColliderOffsetY = float.Parse (subNode.Attributes[ATTRIBUTE_COLLIDER_BUTTON_OFFSET_Y].Value, CultureInfo.InvariantCulture);	
		_moveColliderWidth = float.Parse (subNode.Attributes[ATTRIBUTE_COLLIDER_MOVE_WIDTH].Value, CultureInfo.InvariantCulture);

		// Every child node becomes one Trigger at the same index, so the array length equals the
		// child count, including children the switch does not recognise.
		subNode = node.SelectNodes(TAG_TRIGGER)[0];
		if (subNode != null) {
			XmlNodeList subNodeList = subNode.ChildNodes;
			triggers = new Trigger[subNodeList.Count];
			for (int i = 0; i < triggers.Length; i++) {
				switch (subNodeList[i].Name) {
				case TAG_TRIGGER_DAY: {
						// The int is widened to long for the params long[] argument; for example,
						// <Day>3</Day> gives vals {3}, so GetVal(VAL_INDEX_DAY) returns 3.
						int day = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.DAY, day);
					}
					break;
				case TAG_TRIGGER_LEVEL: {
						int level = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.LEVEL, level);
					}
					break;
				case TAG_TRIGGER_COLLECTED_OYAJI_NUM: {
						// The id attribute goes first and the count text second, matching
						// VAL_INDEX_COLLECTED_OYAJI_ID = 0 and VAL_INDEX_COLLECTED_OYAJI_NUM = 1;
						// for example, id="5" with text 2 gives vals {5, 2}.
						int oyajiId = int.Parse (subNodeList[i].Attributes[ATTRIBUTE_TRIGGER_COLLECTED_OYAJI_ID].Value);
						int num = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.COLLECTED_OYAJI_NUM, oyajiId, num);
					}
					break;
				case TAG_TRIGGER_COLLECTED_FLOWER_NUM: {
						int num = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.COLLECTED_FLOWER_NUM, num);
				}
					break;
				case TAG_TRIGGER_COLLECTED_SICK_NUM: {
						int num = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.COLLECTED_SICK_NUM, num);
					}
					break;
				case TAG_TRIGGER_EXIST_OYAJI_ID: {
						int oyajiId = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.EXIST_OYAJI_ID, oyajiId);
					}
					break;
				case TAG_TRIGGER_TUTORIAL_ID: {
						int tutorialId = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.TUTORIAL_ID, tutorialId);
					}
					break;
				case TAG_TRIGGER_DIARY_ID: {
						int diaryId = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.DIARY_ID, diaryId);
					}
					break;
				case TAG_TRIGGER_QUEST_ID: {
						int questId = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.QUEST_ID, questId);
					}
					break;
				case TAG_TRIGGER_TEMPERATURE: {
						int temperature = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.TEMPERATURE, temperature);
						// Records that a temperature condition exists; the same pattern follows
						// for humidity and environment time.
						_hasTemperatureTrigger = true;
					}
					break;
				case TAG_TRIGGER_HUMIDITY: {
						int temperature = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.HUMIDITY, temperature);
						_hasHumidityTrigger = true;
					}
					break;
				case TAG_TRIGGER_ENVIRONMENT_TIME: {
						int temperature = int.Parse (subNodeList[i].InnerText);
						triggers [i] = new Trigger (Trigger.Type.ENVIRONMENT_TIME, temperature);
						_hasEnvironmentTimeTrigger = true;
					}
					break;
            default:
                // An unrecognised child, including an XML comment node whose name is "#comment",
                // is only logged, so its slot in triggers stays null.
                Debug.LogError("Unknown tag " + subNodeList[i].Name);
                break;
				}
			}
		}

		// Motion and its WeightTable, Animation, IndexTable, SpeedTable and React children are
		// read without null checks, so all of them are required.
		subNode = node.SelectNodes (TAG_MOTION)[0];
		
		XmlNode subNode1 = subNode.SelectNodes(TAG_MOTION_WEIGHT_TABLE)[0];
		XmlNodeList subNodeList1 = subNode1.SelectNodes(TAG_MOTION_WEIGHT);
		motionWeightTable = new int[subNodeList1.Count];
		for (int i = 0; i < motionWeightTable.Length; i++) {
			// Weights are stored in document order, so their order in the XML decides which
			// MOTION_WEIGHT_TABLE_INDEX_* slot each one fills.
			motionWeightTable[i] = int.Parse (subNodeList1[i].InnerText);
		}

		subNode1 = subNode.SelectNodes (TAG_MOTION_ANIMATION)[0];
		// Each child of Animation becomes one motion at the same index; a ProgramAnimation child
		// becomes a ProgramMotion, and a child with any other name is treated as a smooth-move
		// entry and must carry a name attribute.
		subNodeList1 = subNode1.ChildNodes;
		motions = new Motion[subNodeList1.Count];
		for (int i = 0; i < motions.Length; i++) {
			if (subNodeList1[i].Name.Equals(TAG_MOTION_ANIMATION_PROGRAM)) {
				string name = subNodeList1[i].Attributes[ATTRIBUTE_MOTION_ANIMATION_PROGRAM_NAME].Value;
				// A ProgramAnimation must carry all five attributes; the three numeric ones are
				// parsed with the invariant culture, so "0.5" reads the same under any locale.
				string smoothMoveName = subNodeList1[i].Attributes[ATTRIBUTE_MOTION_ANIMATION_PROGRAM_SMOOTH_MOVE_NAME].Value;
				float duration = float.Parse (subNodeList1[i].Attributes[ATTRIBUTE_MOTION_ANIMATION_PROGRAM_DURATION].Value, CultureInfo.InvariantCulture);
				float scaleX = float.Parse (subNodeList1[i].Attributes[ATTRIBUTE_MOTION_ANIMATION_PROGRAM_SCALE_X].Value, CultureInfo.InvariantCulture);
				float scaleY = float.Parse (subNodeList1[i].Attributes[ATTRIBUTE_MOTION_ANIMATION_PROGRAM_SCALE_Y].Value, CultureInfo.InvariantCulture);
				motions [i] = new ProgramMotion (name, smoothMoveName, duration, scaleX, scaleY);
			} else {
				string name = subNodeList1[i].Attributes[ATTRIBUTE_MOTION_ANIMATION_SMOOTH_MOVE_NAME].Value;
				motions [i] = new SmoothMoveMotion (name);
			}
		}

		subNode1 = subNode.SelectNodes (TAG_MOTION_ANIMATION_INDEX_TABLE)[0];
		subNodeList1 = subNode1.SelectNodes(TAG_MOTION_ANIMATION_INDEX);
		motionIndexTable = new int[subNodeList1.Count];
		for (int i = 0; i < motionIndexTable.Length; i++) {
			// Stored as integers in document order, aligned with the MOTION_INDEX_TABLE_INDEX_*
			// positions.
			motionIndexTable[i] = int.Parse (subNodeList1[i].InnerText);
		}

		subNode1 = subNode.SelectNodes (TAG_MOTION_ANIMATION_SPEED_TABLE)[0];
		subNodeList1 = subNode1.SelectNodes(TAG_MOTION_ANIMATION_SPEED);
		motionSpeedTable = new float[subNodeList1.Count];
		for (int i = 0; i < motionSpeedTable.Length; i++) {
			// Speeds use the invariant culture, like every float in this class, so a decimal point
			// is always '.'.
			motionSpeedTable[i] = float.Parse (subNodeList1[i].InnerText, CultureInfo.InvariantCulture);
		}

		subNode1 = subNode.SelectNodes (TAG_MOTION_IDLE_1_INFO)[0];
		// Idle1 and Idle2 are optional; when absent, their counter arrays stay null rather than
		// being filled with zeros.
		if (subNode1 != null) {
			idle1StateCounters = new int[OyajiInfo.STATE_COUNTER_NUM];
			idle1StateCounters [OyajiInfo.STATE_COUNTER_INDEX_MIN] = int.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_IDLE_1_COUNTER_MIN].Value);
			idle1StateCounters [OyajiInfo.STATE_COUNTER_INDEX_MAX] = int.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_IDLE_1_COUNTER_MAX].Value);
		}
		subNode1 = subNode.SelectNodes (TAG_MOTION_IDLE_2_INFO)[0];
		if (subNode1 != null) {
			idle2StateCounters = new int[OyajiInfo.STATE_COUNTER_NUM];
			idle2StateCounters [OyajiInfo.STATE_COUNTER_INDEX_MIN] = int.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_IDLE_2_COUNTER_MIN].Value);
			idle2StateCounters [OyajiInfo.STATE_COUNTER_INDEX_MAX] = int.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_IDLE_2_COUNTER_MAX].Value);
		}

		subNode1 = subNode.SelectNodes (TAG_MOTION_MOVE_INFO)[0];
		// All four Move attributes are read together, so a Move element must have moveSpeed, both
		// counters and useMoveTrigger, which bool.Parse accepts as "true" or "false" in any letter
		// case.
		if (subNode1 != null) {
			_moveSpeed = float.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_MOVE_SPEED].Value, CultureInfo.InvariantCulture);
			moveStateCounters = new int[OyajiInfo.STATE_COUNTER_NUM];
			moveStateCounters [OyajiInfo.STATE_COUNTER_INDEX_MIN] = int.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_MOVE_COUNTER_MIN].Value);
			moveStateCounters [OyajiInfo.STATE_COUNTER_INDEX_MAX] = int.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_MOVE_COUNTER_MAX].Value);
			_useMoveTrigger = bool.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_MOVE_USE_TRIGGER_FLG].Value);
		}

		subNode1 = subNode.SelectNodes (TAG_MOTION_ROTATE_INFO)[0];
		// Without Rotate, rotateInfos stays null.
		if (subNode1 != null) {
			rotateInfos = new float[OyajiInfo.ROTATE_INFO_NUM];
			rotateInfos [OyajiInfo.ROTATE_INFO_ROTATE_INDEX_MIN] = float.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_ROTATE_MIN].Value, CultureInfo.InvariantCulture);
			rotateInfos [OyajiInfo.ROTATE_INFO_ROTATE_INDEX_MAX] = float.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_ROTATE_MAX].Value, CultureInfo.InvariantCulture);
			rotateInfos [OyajiInfo.ROTATE_INFO_ROTATE_INDEX_SPEED] = float.Parse (subNode1.Attributes[ATTRIBUTE_MOTION_ROTATE_SPEED].Value, CultureInfo.InvariantCulture);
		}

		subNode1 = subNode.SelectNodes (TAG_MOTION_REACT_INFO)[0];
		// reactType is always read, but the min and max counters are read only for
		// REACT_TYPE_MOVE, so they may be left out of the element for other types.
		_reactType = int.Parse (subNode1.Attributes[ATTRIBUTE_REACT_TYPE].Value);
		if (_reactType == OyajiInfo.REACT_TYPE_MOVE) {
			reactStateCounters = new int[OyajiInfo.STATE_COUNTER_NUM];
			reactStateCounters [OyajiInfo.STATE_COUNTER_INDEX_MIN] = int.Parse (subNode1.Attributes[ATTRIBUTE_REACT_COUNTER_MIN].Value);
			reactStateCounters [OyajiInfo.STATE_COUNTER_INDEX_MAX] = int.Parse (subNode1.Attributes[ATTRIBUTE_REACT_COUNTER_MAX].Value);
		}
	}

	/// <summary>
	/// The properties below return the parsed fields unchanged, except price, which is derived from
	/// point.
	/// </summary>
	public int id {
		get {
			return _id;
		}
	}

	public string name {
		get {
			return _name;
		}
	}

	public int releasePackage {
		get {
			return _releasePackage;
		}
	}

	public bool isLocal {
		get {
			return _isLocal;
		}
	}

	public int flowerId {
		get {
			return _flowerId;
		}
	}

	public int rare {
		get {
			return _rare;
		}
	}

	public int point {
		get {
			return _point;
		}
	}

	public int exp {
		get {
			return _exp;
		}
	}

	public int positionType {
		get {
			return _positionType;
		}
	}

	/// <summary>
	/// Derived rather than parsed: a point value of 12 gives a price of 1200.
	/// </summary>
	public int price {
		get {
			return _point * 100;
		}
	}

	public int mainKitId {
		get {
			return _mainKitId;
		}
	}

	public float mainScale {
		get {
			return _mainScale;
		}
	}

	public float mainOffsetX {
		get {
			return _mainOffsetX;
		}
	}
	public float mainOffsetY {
		get {
			return _mainOffsetY;
		}
	}

	public int drawPriority {
		get {
			return _drawPriority;
		}
	}

	/// <summary>
	/// The guide values are 0 or null when the entry has no DrawGuide element.
	/// </summary>
	public float guideDetailScale {
		get {
			return _guideDetailScale;
		}
	}

	public float guideDetailOffsetX {
		get {
			return _guideDetailOffsetX;
		}
	}
	public float guideDetailOffsetY {
		get {
			return _guideDetailOffsetY;
		}
	}

	public string guideAnimeName {
		get {
			return _guideAnimeName;
		}
	}

	/// <summary>
	/// These are 0 when the entry has no EmotionIcon element.
	/// </summary>
	public float emotionIconOffsetX {
		get {
			return _emotionIconOffsetX;
		}
	}

	public float emotionIconOffsetY {
		get {
			return _emotionIconOffsetY;
		}
	}

	public bool isShadow{
		get {
			return _isShadow;
		}
	}
	/// <summary>
	/// The shadow scale and offset values are meaningful only when isShadow is true; otherwise they
	/// are 0.
	/// </summary>
	public float shadowScaleX {
		get {
			return _shadowScaleX;
		}
	}

	public float shadowScaleY {
		get {
			return _shadowScaleY;
		}
	}

	public float shadowOffsetX {
		get {
			return _shadowOffsetX;
		}
	}

	public float shadowOffsetY {
		get {
			return _shadowOffsetY;
		}
	}

	public float buttonColliderWidth {
		get {
			return _buttonColliderWidth;
		}
	}

	public float buttonColliderHeight {
		get {
			return _buttonColliderHeight;
		}
	}

	public float buttonColliderOffsetX {
		get {
			return _buttonColliderOffsetX;
		}
	}

	public float buttonColliderOffsetY {
		get {
			return _buttonColliderOffsetY;
		}
	}

	public float moveColliderWidth {
		get {
			return _moveColliderWidth;
		}
	}


	/// <summary>
	/// This is 0 when there is no Move element, and so indistinguishable from an explicit zero
	/// speed.
	/// </summary>
	public float moveSpeed {
		get {
			return _moveSpeed;
		}
	}

	public bool useMoveTrigger{
		get {
			return _useMoveTrigger;
		}
	}

	public int reactType {
		get {
			return _reactType;
		}
	}

	/// <summary>
	/// These flags are set only by the matching trigger tags during parsing, and stay false when
	/// there is no Trigger element.
	/// </summary>
	public bool hasTemperatureTrigger {
		get {
			return _hasTemperatureTrigger;
		}
	}

	public bool hasHumidityTrigger {
		get {
			return _hasHumidityTrigger;
		}
	}

	public bool hasEnvironmentTimeTrigger {
		get {
			return _hasEnvironmentTimeTrigger;
		}
	}

	/// <summary>
	/// These methods hand out the internal arrays themselves, so any change a caller makes to an
	/// element is seen by every other user of this instance.
	/// </summary>
	public string[] GetDescriptions() {
		return descriptions;
	}

	public string[] GetSubDescriptions() {
		return subDescriptions;
	}

	/// <summary>
	/// This may return null, and its entries may be null for unrecognised trigger tags.
	/// </summary>
	public Trigger[] GetTriggers() {
		return triggers;
	}

	public int[] GetMotionWeightTable() {
		return motionWeightTable;
	}

	public Motion[] GetMotions() {
		return motions;
	}

	public int[] GetMotionIndexTable() {
		return motionIndexTable;
	}

	public float[] GetMotionSpeedTable() {
		return motionSpeedTable;
	}

	/// <summary>
	/// This returns null when the matching motion element is absent; index it with
	/// STATE_COUNTER_INDEX_MIN and STATE_COUNTER_INDEX_MAX.
	/// </summary>
	public int[] GetIdle1StateCounters() {
		return idle1StateCounters;
	}

	public int[] GetIdle2StateCounters() {
		return idle2StateCounters;
	}

	public int[] GetMoveStateCounters() {
		return moveStateCounters;
	}

	/// <summary>
	/// This returns null without a Rotate element; index it with the ROTATE_INFO_ROTATE_INDEX_*
	/// constants.
	/// </summary>
	public float[] GetRotateInfos() {
		return rotateInfos;
	}

	/// <summary>
	/// This is non-null only when reactType equals REACT_TYPE_MOVE.
	/// </summary>
	public int[] GetReactStateCounters() {
		return reactStateCounters;
	}


	////////////trigger////////////
	public class Trigger {
		/// <summary>
		/// The explicit integer values fix each kind's number independently of declaration order;
		/// the value comments give what _vals holds for each kind.
		/// </summary>
		public enum Type : int {
			DAY = 0,	//val : day (number)
			LEVEL = 1,	//val : level (number)
			COLLECTED_OYAJI_NUM = 2,	//val : oyaji id (number),num (number)
			COLLECTED_FLOWER_NUM = 3,	//val : num (number)
			COLLECTED_SICK_NUM = 4,	//val : num (number)
			EXIST_OYAJI_ID = 5,	//val : id(number)
			TUTORIAL_ID = 6,	//val : tutrial id(number)
			DIARY_ID = 7,	//val : diary id(number)
			QUEST_ID = 8,	//val : complete quest id(number)
			TEMPERATURE = 9,		//val : temperature type(number)
			HUMIDITY = 10,			//val : humidity type(number)
			ENVIRONMENT_TIME = 11  //val : daytime type(number)
		};


		/// GENERAL ///
		public const int VAL_INDEX_DAY = 0;

		/// <summary>
		/// Positions into _vals for GetVal; every kind uses position 0, and COLLECTED_OYAJI_NUM
		/// also uses position 1.
		/// </summary>
		public const int VAL_INDEX_LEVEL = 0;

		public const int VAL_INDEX_COLLECTED_OYAJI_ID = 0;
		public const int VAL_INDEX_COLLECTED_OYAJI_NUM = 1;

		public const int VAL_INDEX_COLLECTED_FLOWER_NUM = 0;

		public const int VAL_INDEX_COLLECTED_SICK_NUM= 0;

		public const int VAL_INDEX_EXIST_OYAJI_ID= 0;

		public const int VAL_INDEX_TUTORIAL_ID= 0;

		public const int VAL_INDEX_DIARY_ID= 0;

		public const int VAL_INDEX_QUEST_ID = 0;

		public const int VAL_INDEX_TEMPERATURE = 0;

		public const int VAL_INDEX_HUMIDITY = 0;

		public const int VAL_INDEX_ENVIRONMENT_TIME = 0;

		/// MEMBER ///
		Type _type;
		/// <summary>
		/// This holds the params array exactly as passed in, and its length equals the number of
		/// values given to the constructor.
		/// </summary>
		long[] _vals;

		/// CONSTRUCTOR ///
		public Trigger(Type type, params long[] vals) {
			// The kind is not checked against the number of values, so the parse code above is
			// what keeps each kind paired with its expected values.
			_type = type;
			_vals = vals;
		}

		/// MEMBER METHOD ///
		public Type type {
			get { return _type; }
		}

		/// <summary>
		/// An index beyond the stored values throws IndexOutOfRangeException; for example,
		/// GetVal(1) on a DAY trigger, which holds one value.
		/// </summary>
		public long GetVal(int index) {
			return _vals[index];
		}

	}

	////////////motion////////////
	public abstract class Motion {
		/// <summary>
		/// Callers can switch on this tag to decide which subclass to cast a Motion to.
		/// </summary>
		public enum Type : int {
			SMOOTH_MOVE,
			PROGRAM,
		}

		/// MEMBER ///
		protected Type _type;

		public Type type {
			get { return _type; }
		}
	}

	/// <summary>
	/// This is built for every Animation child whose tag is not ProgramAnimation, and holds only
	/// the name attribute.
	/// </summary>
	public class SmoothMoveMotion : Motion {
		string _name;

		public SmoothMoveMotion(string name) {
			_type = Type.SMOOTH_MOVE;
			_name = name;
		}
		
		public string name {
			get { return _name; }
		}
	}

	/// <summary>
	/// This is built from a ProgramAnimation element; it pairs its own name with a smoothMoveName
	/// and carries a duration and an X and Y scale parsed as invariant-culture floats.
	/// </summary>
	public class ProgramMotion : Motion {
		string _name;
		string _smoothMoveName;
		float _duration;
		float _scaleX;
		float _scaleY;
		
		public ProgramMotion(string name, string smoothMoveName, float duration, float scaleX, float scaleY) {
			_type = Type.PROGRAM;
			_name = name;
			_smoothMoveName = smoothMoveName;
			_duration = duration;
			_scaleX = scaleX;
			_scaleY = scaleY;
		}
		
		public string name {
			get { return _name; }
		}
		
		public string smoothMoveName {
			get { return _smoothMoveName; }
		}
		
		public float duration {
			get { return _duration; }
		}
		
		public float scaleX {
			get { return _scaleX; }
		}
		
		public float scaleY {
			get { return _scaleY; }
		}
	}
}
