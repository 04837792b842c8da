/*
 * Parses one quest element of the master-data XML into an id, a type, an integer value list,
 * optional description and sub-description lines, a list of triggers and a list of rewards, and
 * turns them into display text. The constructor reads everything once, and afterwards the object
 * is only read. GetDescriptions returns the XML lines when there are any. Otherwise it builds
 * lines from the quest type and its values, taking names from a DataManager. GetAllRewardText and
 * GetRewardMessage walk the same reward list: the first produces a single slash-separated summary
 * and the second a list of message lines.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Xml;

public class QuestInfo {
    /// <summary>
    /// One condition read from a child of the Trigger element: the kind of condition plus the
    /// integers it carries, which the VAL_INDEX constants below locate by position.
    /// </summary>
    public class Trigger {
        public enum Type {
            LEVEL,
            COLLECTED_OYAJI_NUM,
            COLLECTED_FLOWER_NUM,
            COLLECTED_SICK_NUM,
            TUTORIAL_ID,
            DIARY_ID,
            QUEST_ID,
            UNLOCK_CAGE_ID,
            UNLOCK_FLOOR_ID,
            UNLOCK_TREE_ID,
            UNLOCK_SUPPLEMENT_ID,
            UNLOCK_STONE_ID
        }

        /// <summary>
        /// Slot of each value inside a trigger's value array. Only COLLECTED_OYAJI_NUM carries two
        /// values, the id at 0 and the count at 1, so every other kind uses slot 0.
        /// </summary>
        public const int VAL_INDEX_LEVEL = 0;
        public const int VAL_INDEX_COLLECTED_OYAJI_ID = 0;
        public const int VAL_INDEX_COLLECTED_OYAJI_NUM = 1;
        public const int VAL_INDEX_COLLECTED_FLOWER_NUM = 0;
        public const int VAL_INDEX_COLLECTED_SICK_NUM = 0;
        public const int VAL_INDEX_TUTORIAL_ID = 0;
        public const int VAL_INDEX_DIARY_ID = 0;
        public const int VAL_INDEX_QUEST_ID = 0;
        public const int VAL_INDEX_UNLOCK_CAGE_ID = 0;
        public const int VAL_INDEX_UNLOCK_FLOOR_ID = 0;
        public const int VAL_INDEX_UNLOCK_TREE_ID = 0;
        public const int VAL_INDEX_UNLOCK_SUPPLEMENT_ID = 0;
        public const int VAL_INDEX_UNLOCK_STONE_ID = 0;

        Type _type;
        /// <summary>
        /// Holds the params array as passed, in the order the constructor's switch supplies the
        /// values.
        /// </summary>
        int[] _vals;

        public Trigger(Type type, params int[] vals) {
            _type = type;
            _vals = vals;
        }

        public Type type {
            get { return _type; }
        }

        /// <summary>
        /// The index must be below the number of values given at construction; a LEVEL trigger has
        /// one value, so GetVal(1) on it throws IndexOutOfRangeException.
        /// </summary>
        public int GetVal(int index) {
            return _vals[index];
        }
    }

    /// <summary>
    /// One reward read from a Reward element: a type code and one integer whose meaning depends on
    /// the type.
    /// </summary>
    public class Reward {
        /// <summary>
        /// Codes 0 to 5 unlock something, and the texts built below ignore their val; codes 6 to 8
        /// grant something and use val as a supplement id, a stone id or a point amount.
        /// </summary>
        public const int TYPE_UNLOCK_CAGE = 0;
        public const int TYPE_UNLOCK_FLOOR = 1;
        public const int TYPE_UNLOCK_TREE = 2;
        public const int TYPE_UNLOCK_SUPPLEMENT = 3;
        public const int TYPE_UNLOCK_STONE = 4;
        public const int TYPE_UNLOCK_HINT = 5;
        
        public const int TYPE_GET_SUPPLEMENT = 6;
        public const int TYPE_GET_STONE = 7;
        public const int TYPE_GET_POINT = 8;

        int _type;
        int _val;

        public Reward(int type, int val) {
            _type = type;
            _val = val;
        }

        public int type {
            get { return _type; }
        }

        public int val {
            get { return _val; }
        }
    }

    /// <summary>
    /// Quest type codes. When no description lines were read, GetDescriptions can generate text for
    /// every code here except POSITION, TEMPERATURE, HUMIDITY and ENVIRONMENT_TIME.
    /// </summary>
    public const int TYPE_COLLECT_OYAJI = 0;
    public const int TYPE_COLLECT_FLOWER = 1;
    public const int TYPE_COLLECT_SICK = 2;
    public const int TYPE_LEVEL = 3;
    public const int TYPE_DIARY = 4;
    public const int TYPE_POSITION = 5;
    public const int TYPE_CHANGE_CAGE = 6;
    public const int TYPE_CHANGE_FLOOR = 7;
    public const int TYPE_CHANGE_TREE = 8;
    public const int TYPE_USE_SUPPLEMENT = 9;
    public const int TYPE_USE_STONE = 10;
    public const int TYPE_TEMPERATURE = 11;
    public const int TYPE_HUMIDITY = 12;
    public const int TYPE_ENVIRONMENT_TIME = 13;
    public const int TYPE_TWEET = 14;
    public const int TYPE_GOLD_MEDAL = 15;
    
    /// <summary>
    /// Positions inside the quest's own vals array, filled from the Val children of Vals. The
    /// two-value types COLLECT_OYAJI, USE_SUPPLEMENT and USE_STONE keep an id or type at 0 and a
    /// count at 1.
    /// </summary>
    public const int VAL_INDEX_COLLECT_OYAJI_ID = 0;
    public const int VAL_INDEX_COLLECT_OYAJI_NUM = 1;
    public const int VAL_INDEX_COLLECT_FLOWER_NUM = 0;
    public const int VAL_INDEX_COLLECT_SICK_NUM = 0;
    public const int VAL_INDEX_LEVEL = 0;
    public const int VAL_INDEX_DIARY_ID = 0;
    public const int VAL_INDEX_POSITION_TYPE = 0;
    public const int VAL_INDEX_CHANGE_CAGE_ID = 0;
    public const int VAL_INDEX_CHANGE_FLOOR_ID = 0;
    public const int VAL_INDEX_CHANGE_TREE_ID = 0;
    public const int VAL_INDEX_USE_SUPPLEMENT_TYPE = 0;
    public const int VAL_INDEX_USE_SUPPLEMENT_NUM = 1;
    public const int VAL_INDEX_USE_STONE_ID = 0;
    public const int VAL_INDEX_USE_STONE_NUM = 1;
    public const int VAL_INDEX_TEMPERATURE_TYPE = 0;
    public const int VAL_INDEX_HUMIDITY_TYPE = 0;
    public const int VAL_INDEX_ENVIRONMENT_TIME_TYPE = 0;
    public const int VAL_INDEX_TWEET_NUM = 0;
    public const int VAL_INDEX_GOLD_MEDAL_NUM = 0;

    public const string TAG_MASTER_DATA = "MasterData";
    public const string TAG_INDEX_TABLE = "IndexTable";
    public const string TAG_INDEX_TABLE_ID = "Id";
    public const string TAG_QUEST_INFO = "QuestInfo";

    const string TAG_VALS = "Vals";
    const string TAG_VAL = "Val";

    /// <summary>
    /// The description element is read under the name Description here, while StoneInfo and
    /// SupplementInfo read Descriptions.
    /// </summary>
    const string TAG_DESCRIPTIONS = "Description";
    const string TAG_DESCRIPTIONS_LINE = "Line";

    const string TAG_SUB_DESCRIPTIONS = "SubDescription";
    const string TAG_SUB_DESCRIPTIONS_LINE = "Line";
    const string TAG_TRIGGER = "Trigger";
    const string TAG_TRIGGER_LEVEL = "Level";
    const string TAG_TRIGGER_COLLECTED_OYAJI_NUM = "CollectedOyajiNum";
    const string TAG_TRIGGER_COLLECTED_FLOWER_NUM = "CollectedFlowerNum";
    const string TAG_TRIGGER_COLLECTED_SICK_NUM = "CollectedSickNum";
    const string TAG_TRIGGER_TUTORIAL_ID = "TutorialId";
    const string TAG_TRIGGER_DIARY_ID = "DiaryId";
    const string TAG_TRIGGER_QUEST_ID = "QuestId";
    const string TAG_TRIGGER_UNLOCK_CAGE_ID = "UnlockCageId";
    const string TAG_TRIGGER_UNLOCK_FLOOR_ID = "UnlockFloorId";
    const string TAG_TRIGGER_UNLOCK_TREE_ID = "UnlockTreeId";
    const string TAG_TRIGGER_UNLOCK_SUPPLEMENT_ID = "UnlockSupplementId";
    const string TAG_TRIGGER_UNLOCK_STONE_ID = "UnlockStoneId";

    const string TAG_REWARDS = "Rewards";
    const string TAG_REWARD = "Reward";

    const string ATTRIBUTE_ID = "id";
    const string ATTRIBUTE_TYPE = "type";
    const string ATTRIBUTE_TITLE = "title";

    const string ATTRIBUTE_COLLECTED_OYAJI_ID = "id";

    const string ATTRIBUTE_REWARD_TYPE = "type";
    const string ATTRIBUTE_REWARD_VAL = "val";

    int _id;
    int _type;
    string _title;
    int[] vals;
    /// <summary>
    /// These stay null when the quest has no Description or SubDescription element; GetDescriptions
    /// relies on that null to decide whether to generate text.
    /// </summary>
    string[] descriptions;
    string[] subDescriptions;
    Trigger[] triggers;
    Reward[] rewards;

    /// <summary>
    /// Reads the id, type and title attributes and then the child elements, using only the first
    /// match of each child name. Vals, Trigger and Rewards must be present because their first
    /// match is used directly. Description and SubDescription may be missing.
    /// </summary>
    public QuestInfo(XmlNode node) {
        _id = int.Parse(node.Attributes[ATTRIBUTE_ID].Value);
        _type = int.Parse(node.Attributes[ATTRIBUTE_TYPE].Value);
        _title = node.Attributes[ATTRIBUTE_TITLE].Value;

        // Each Val text becomes one integer in document order; a non-numeric text makes int.Parse
        // throw, and the whole quest fails to load.
        XmlNode tmpNode = node.SelectNodes(TAG_VALS)[0];
        XmlNodeList nodes = tmpNode.SelectNodes(TAG_VAL);
        vals = new int[nodes.Count];
        for (int i = 0; i < vals.Length; ++i) {
            vals[i] = int.Parse(nodes[i].InnerText);
        }

        // SelectNodes(...)[0] yields null when no child matches, because the XmlNodeList indexer
        // returns null for an out-of-range index; that is what this check catches.
        tmpNode = node.SelectNodes(TAG_DESCRIPTIONS)[0];
        if (tmpNode != null) {
            nodes = tmpNode.SelectNodes(TAG_DESCRIPTIONS_LINE);
            descriptions = new string[nodes.Count];
            for (int i = 0; i < descriptions.Length; ++i) {
                descriptions[i] = nodes[i].InnerText;
            }
        }

        tmpNode = node.SelectNodes(TAG_SUB_DESCRIPTIONS)[0];
        if (tmpNode != null) {
            nodes = tmpNode.SelectNodes(TAG_SUB_DESCRIPTIONS_LINE);
            subDescriptions = new string[nodes.Count];
            for (int i = 0; i < subDescriptions.Length; ++i) {
                subDescriptions[i] = nodes[i].InnerText;
            }
        }

        // Every child node of Trigger takes one slot in order, and its name picks the trigger
        // kind. A name matching no case only logs an error and leaves that slot null, so users of
        // GetTriggers can meet null entries.
        tmpNode = node.SelectNodes(TAG_TRIGGER)[0];
        nodes = tmpNode.ChildNodes;
        triggers = new Trigger[nodes.Count];
        for (int i = 0; i < triggers.Length; ++i) {
            switch (nodes[i].Name) {
                case TAG_TRIGGER_LEVEL:
                    int level = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.LEVEL, level);
                    break;
                // The only trigger with two values: the oyaji id comes from the id attribute and
                // the count from the text. They are stored in that order to match
                // VAL_INDEX_COLLECTED_OYAJI_ID and VAL_INDEX_COLLECTED_OYAJI_NUM.
                case TAG_TRIGGER_COLLECTED_OYAJI_NUM:
                    int collectOyajiId = int.Parse(nodes[i].Attributes[ATTRIBUTE_COLLECTED_OYAJI_ID].Value);
                    int collectOyajiNum = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.COLLECTED_OYAJI_NUM, collectOyajiId, collectOyajiNum);
                    break;
                case TAG_TRIGGER_COLLECTED_FLOWER_NUM:
                    int collectFlowerNum = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.COLLECTED_FLOWER_NUM, collectFlowerNum);
                    break;
                case TAG_TRIGGER_COLLECTED_SICK_NUM:
                    int collectSickNum = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.COLLECTED_SICK_NUM, collectSickNum);
                    break;
                case TAG_TRIGGER_TUTORIAL_ID:
                    int tutorialId = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.TUTORIAL_ID, tutorialId);
                    break;
                case TAG_TRIGGER_DIARY_ID:
                    int diaryId = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.DIARY_ID, diaryId);
                    break;
                case TAG_TRIGGER_QUEST_ID:
                    int questId = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.QUEST_ID, questId);
                    break;
                case TAG_TRIGGER_UNLOCK_CAGE_ID:
                    int unlockCageId = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.UNLOCK_CAGE_ID, unlockCageId);
                    break;
                case TAG_TRIGGER_UNLOCK_FLOOR_ID:
                    int unlockFloorId = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.UNLOCK_FLOOR_ID, unlockFloorId);
                    break;
                case TAG_TRIGGER_UNLOCK_TREE_ID:
                    int unlockTreeId = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.UNLOCK_TREE_ID, unlockTreeId);
                    break;
                case TAG_TRIGGER_UNLOCK_SUPPLEMENT_ID:
                    int unlockSupplementId = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.UNLOCK_SUPPLEMENT_ID, unlockSupplementId);
                    break;
                case TAG_TRIGGER_UNLOCK_STONE_ID:
                    int unlockStoneId = int.Parse(nodes[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.UNLOCK_STONE_ID, unlockStoneId);
                    break;
                default:
                    Debug.LogError("Unknown tag " + nodes[i].Name);
                    break;
            }
        }

        // Each Reward element must supply integer type and val attributes; an empty Rewards
        // element gives an empty array, and both reward texts then contain only their fixed parts.
        tmpNode = node.SelectNodes(TAG_REWARDS)[0];
        nodes = tmpNode.SelectNodes(TAG_REWARD);
        rewards = new Reward[nodes.Count];
        for (int i = 0; i < rewards.Length; ++i) {
            int type = int.Parse(nodes[i].Attributes[ATTRIBUTE_TYPE].Value);
            int val = int.Parse(nodes[i].Attributes[ATTRIBUTE_REWARD_VAL].Value);
            rewards[i] = new Reward(type, val);
        }
    }

    public int id {
        get { return _id; }
    }

    public int type {
        get { return _type; }
    }

    public string title {
        get { return _title; }
    }

    /// <summary>
    /// Throws for an index beyond the count of Val elements read; the VAL_INDEX constants give the
    /// slot each quest type expects.
    /// </summary>
    public int GetVal(int index) {
        return vals[index];
    }

    /// <summary>
    /// Returns the stored XML lines when there are any; otherwise picks a StringConst template by
    /// quest type and fills its placeholders with string.Format. Templates that get filled are
    /// cloned first, so the shared StringConst arrays keep their placeholders for the next call. An
    /// unsupported type logs an error and returns null.
    /// </summary>
    public string[] GetDescriptions(DataManager dataManager) {
        string[] tmp = descriptions;
        if (tmp == null) {
            if (_type == TYPE_COLLECT_OYAJI) {
                int oyajiId = GetVal(VAL_INDEX_COLLECT_OYAJI_ID);
                int num = GetVal(VAL_INDEX_COLLECT_OYAJI_NUM);
                // A count of exactly 1 uses the first template, with the guide-book entry's name
                // on line one and GetGuideBookId on line two. Any other count uses the second
                // template with the oyaji name and the count; an oyaji id with count 5 fills its
                // name and 5.
                if (num == 1) {
                    tmp = (string[])StringConst.QUEST_DESCRIPTION_COLLECT_OYAJI_FORMAT_1.Clone();
                    tmp[0] = string.Format(tmp[0], dataManager.GetGuideBookInfo(dataManager.GetGuideBookInfoId(oyajiId)).name);
                    tmp[1] = string.Format(tmp[1], dataManager.GetGuideBookId(oyajiId));
                }
                else {
                    tmp = (string[])StringConst.QUEST_DESCRIPTION_COLLECT_OYAJI_FORMAT_2.Clone();
                    tmp[0] = string.Format(tmp[0], dataManager.GetOyajiInfo(oyajiId).name, num);
                }
            }
            else if (_type == TYPE_COLLECT_FLOWER) {
                int num = GetVal(VAL_INDEX_COLLECT_FLOWER_NUM);
                tmp = (string[])StringConst.QUEST_DESCRIPTION_COLLECT_FLOWER_FORMAT.Clone();
                tmp[0] = string.Format(tmp[0], num);
            }
            else if (_type == TYPE_COLLECT_SICK) {
                int num = GetVal(VAL_INDEX_COLLECT_SICK_NUM);
                tmp = (string[])StringConst.QUEST_DESCRIPTION_COLLECT_SICK_FORMAT.Clone();
                tmp[0] = string.Format(tmp[0], num);
            }
            else if (_type == TYPE_LEVEL) {
                // The stored level is shown plus one, so a value of 4 puts 5 into the template's
                // second line.
                int num = GetVal(VAL_INDEX_LEVEL);
                tmp = (string[])StringConst.QUEST_DESCRIPTION_LEVEL_FORMAT.Clone();
                tmp[1] = string.Format(tmp[1], num + 1);
            }
            else if (_type == TYPE_DIARY) {
                tmp = (string[])StringConst.QUEST_DESCRIPTION_DIARY_FORMAT.Clone();
                // The diary id is turned into an index through the DataManager and shown plus one,
                // so an index of 0 displays as 1.
                tmp[0] = string.Format(tmp[0], dataManager.GetDiaryIndex(GetVal(VAL_INDEX_DIARY_ID)) + 1);
            }
            else if(_type == TYPE_CHANGE_CAGE) {
                // These three templates have nothing to fill and are returned as the shared
                // StringConst arrays themselves, so a caller must not write into the result.
                tmp = StringConst.QUEST_DESCRIPTION_CHANGE_CAGE;
            }
            else if (_type == TYPE_CHANGE_FLOOR) {
                tmp = StringConst.QUEST_DESCRIPTION_CHANGE_FLOOR;
            }
            else if (_type == TYPE_CHANGE_TREE) {
                tmp = StringConst.QUEST_DESCRIPTION_CHANGE_TREE;
            }
            else if (_type == TYPE_USE_SUPPLEMENT) {
                // Supplement use and stone use share one template. The first placeholder takes the
                // supplement category name or the stone name, and the second takes the count from
                // slot 1.
                tmp = (string[])StringConst.QUEST_DESCRIPTION_USE_ITEM_FORMAT.Clone();
                tmp[0] = string.Format(tmp[0], dataManager.GetSupplementCategoryName(GetVal(VAL_INDEX_USE_SUPPLEMENT_TYPE)), GetVal(VAL_INDEX_USE_SUPPLEMENT_NUM));
            }
            else if (_type == TYPE_USE_STONE) {
                StoneInfo stoneInfo = dataManager.GetStoneInfo(GetVal(VAL_INDEX_USE_STONE_ID));
                tmp = (string[])StringConst.QUEST_DESCRIPTION_USE_ITEM_FORMAT.Clone();
                tmp[0] = string.Format(tmp[0], stoneInfo.name, GetVal(VAL_INDEX_USE_STONE_NUM));
            }
            else if (_type == TYPE_TWEET) {
                tmp = (string[])StringConst.QUEST_TWEET_FORMAT.Clone();
                tmp[0] = string.Format(tmp[0], GetVal(VAL_INDEX_TWEET_NUM));
            }
            else if (_type == TYPE_GOLD_MEDAL) {
                tmp = (string[])StringConst.QUEST_GOLD_MEDAL_FORMAT.Clone();
                // This template's placeholder sits on its second line, so index 1 is formatted, as
                // with the level template.
                tmp[1] = string.Format(tmp[1], GetVal(VAL_INDEX_GOLD_MEDAL_NUM));
            }
            else {
                // Reached for POSITION, TEMPERATURE, HUMIDITY, ENVIRONMENT_TIME and any unknown
                // code; tmp is still null here and is returned as null.
                Debug.LogError("Not support programable descriptions.");
            }
        }
        return tmp;
    }

    /// <summary>
    /// Returns the stored array, or null when the quest had no SubDescription element.
    /// </summary>
    public string[] GetSubDescriptions() {
        return subDescriptions != null ? subDescriptions : null;
    }

    /// <summary>
    /// Returns the internal array, so a caller's changes show up in this quest; entries can be null
    /// for unknown trigger tags.
    /// </summary>
    public Trigger[] GetTriggers() {
        return triggers;
    }
    public Reward[] GetRewards() {
        return rewards;
    }

    /// <summary>
    /// Joins one short label per reward with " / " in reward order. Unlock rewards give a fixed
    /// label, item rewards the supplement or stone name looked up by val, and point rewards val
    /// followed by DP. For GET_POINT 100 followed by an unlock-cage reward, the result starts with
    /// "100DP / ". A type code outside 0 to 8 adds no label, but the separator before it is still
    /// written.
    /// </summary>
    public string GetAllRewardText(DataManager dataManager) {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < rewards.Length; ++i) {
            if (i > 0) {
                stringBuilder.Append(" / ");
            }
            switch (rewards[i].type) {
                case Reward.TYPE_UNLOCK_CAGE:
                    stringBuilder.Append("新しいケージ");
                    break;
                case Reward.TYPE_UNLOCK_FLOOR:
                    stringBuilder.Append("新しい床材");
                    break;
                case Reward.TYPE_UNLOCK_TREE:
                    stringBuilder.Append("新しい登り木");
                    break;
                case Reward.TYPE_UNLOCK_SUPPLEMENT:
                    stringBuilder.Append("新しいサプリ");
                    break;
                case Reward.TYPE_UNLOCK_STONE:
                    stringBuilder.Append("新しいパワーストーン");
                    break;
                case Reward.TYPE_UNLOCK_HINT:
                    stringBuilder.Append("おやじの飼育ヒント");
                    break;
                case Reward.TYPE_GET_SUPPLEMENT:
                    SupplementInfo supplementInfo = dataManager.GetSupplementInfo(rewards[i].val);
                    stringBuilder.Append(supplementInfo.name);
                    break;
                case Reward.TYPE_GET_STONE:
                    StoneInfo stoneInfo = dataManager.GetStoneInfo(rewards[i].val);
                    stringBuilder.Append(stoneInfo.name);
                    break;
                case Reward.TYPE_GET_POINT:
                    stringBuilder.AppendFormat("{0}DP", rewards[i].val);
                    break;
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Builds the lines of the quest-clear message. A fixed header line with [CMD] color markup
    /// comes first, then lines for each reward in order. Unlock rewards append all lines of their
    /// StringConst array. Item and point rewards each add one bracketed line, such as 【100DP】 for
    /// 100 points.
    /// </summary>
    public string[] GetRewardMessage(DataManager dataManager) {
        List<string> messageList = new List<string>();
        messageList.Add("[CMD]color:2[CMD]宿題クリアボーナス！");
        // Set by any item or point reward, so the closing line is added once after all rewards no
        // matter how many there are; a quest with only unlock rewards gets no closing line.
        bool endForPresentMessage = false;
        for (int i = 0; i < rewards.Length; ++i) {
            switch (rewards[i].type) {
                case Reward.TYPE_UNLOCK_CAGE:
                    AppendStrings(messageList, StringConst.QUEST_UNLOCK_CAGE);
                    break;
                case Reward.TYPE_UNLOCK_FLOOR:
                    AppendStrings(messageList, StringConst.QUEST_UNLOCK_FLOOR);
                    break;
                case Reward.TYPE_UNLOCK_TREE:
                    AppendStrings(messageList, StringConst.QUEST_UNLOCK_TREE);
                    break;
                case Reward.TYPE_UNLOCK_SUPPLEMENT:
                    AppendStrings(messageList, StringConst.QUEST_UNLOCK_SUPPLEMENT);
                    break;
                case Reward.TYPE_UNLOCK_STONE:
                    AppendStrings(messageList, StringConst.QUEST_UNLOCK_STONE);
                    break;
                case Reward.TYPE_UNLOCK_HINT:
                    AppendStrings(messageList, StringConst.QUEST_UNLOCK_HINT);
                    break;
                case Reward.TYPE_GET_SUPPLEMENT:
                    SupplementInfo supplementInfo = dataManager.GetSupplementInfo(rewards[i].val);
                    messageList.Add(string.Format("【{0}】", supplementInfo.name));
                    endForPresentMessage = true;
                    break;
                case Reward.TYPE_GET_STONE:
                    StoneInfo stoneInfo = dataManager.GetStoneInfo(rewards[i].val);
                    messageList.Add(string.Format("【{0}】", stoneInfo.name));
                    endForPresentMessage = true;
                    break;
                case Reward.TYPE_GET_POINT:
                    messageList.Add(string.Format("【{0}DP】", rewards[i].val));
                    endForPresentMessage = true;
                    break;
            }
        }
        if (endForPresentMessage) {
            messageList.Add("をプレゼントじゃ！");
        }
        return messageList.ToArray();
    }

    /// <summary>
    /// Adds every string of strs to list in order; strs must not be null.
    /// </summary>
    private void AppendStrings(List<string> list, string[] strs) {
        foreach (string str in strs) {
            list.Add(str);
        }
    }
}
