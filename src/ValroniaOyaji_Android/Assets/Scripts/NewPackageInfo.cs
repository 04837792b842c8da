/*
 * Reads one new-room entry from XML: its id, a released flag, the kind of feature it unlocks and
 * that feature's id. It also reads a Description element with text size, line spacing and Line
 * texts, and a Trigger element whose children become typed Trigger objects. All parsing happens in
 * the constructor. The getters return the stored values or arrays.
 */
using System;
using System.Xml;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 新部屋利用情報（単品）
/// </summary>
public class NewPackageInfo
{
    /// <summary>
    /// Numbers to compare unlockType against. They differ from LevelInfo.Bonus, where floor is 1
    /// and tree is 2.
    /// </summary>
    public const int TYPE_UNLOCK_FLOOR   = 0;
    public const int TYPE_UNLOCK_TREE    = 1;

    /// <summary>
    /// XML情報（マスターデータ）
    /// 新部屋利用情報
    /// </summary>
    public const string TAG_MASTER_DATA          = "MasterData";

    /// <summary>
    /// XML情報（マスターデータ／新部屋利用情報）
    /// </summary>
    public const string TAG_NEW_PACKAGE_INFO     = "NewPackageInfo";

    /// <summary>
    /// XML情報（新部屋利用情報／説明）
    /// </summary>
    private const string TAG_DESCRIPTIONS        = "Description";
    
    /// <summary>
    /// XML情報（新部屋利用情報／説明／説明行）
    /// </summary>
    private const string TAG_DESCRIPTIONS_LINE   = "Line";
    
    /// <summary>
    /// XML情報（新部屋利用情報／説明トリガー）
    /// </summary>
    private const string TAG_TRIGGER             = "Trigger";
    
    /// <summary>
    /// XML情報（新部屋利用情報／説明トリガー／親父日記取得）
    /// </summary>
    private const string TAG_TRIGGER_DIARY_ID    = "DiaryId";
    
    /// <summary>
    /// XML情報（新部屋利用情報／説明トリガー／クエストクリア）
    /// </summary>
    private const string TAG_TRIGGER_QUEST_ID    = "QuestId";

    /// <summary>
    /// XML 属性情報（新部屋リリース情報／リリースID）
    /// </summary>
    private const string ATTRIBUTE_ID = "id";

    /// <summary>
    /// XML 属性情報（新部屋リリース情報／リリース済フラグ） 
    /// </summary>
    private const string ATTRIBUTE_IS_RELEASED = "isReleased";

    /// <summary>
    /// XML 属性情報（新部屋リリース情報／リリースされる機能種別）
    /// </summary>
    private const string ATTRIBUTE_UNLOCK_TYPE = "unlockType";

    /// <summary>
    /// XML 属性情報（新部屋リリース情報／リリースされる機能のID）
    /// </summary>
    private const string ATTRIBUTE_UNLOCK_ID = "unlockId";

    /// <summary>
    /// XML 属性情報（新部屋利用情報／説明／文字サイズ）
    /// </summary>
    private const string ATTRIBUTE_CHARACTER_SIZE = "characterSize";

    /// <summary>
    /// XML 属性情報（新部屋利用情報／説明／行間）
    /// </summary>
    private const string ATTRIBUTE_LINE_SPACE = "lineSpace";

    private int _id;
    private bool _isReleased;    
    private int _unlockType;
    private int _unlockId;
    private float _characterSize;
    private float _lineSpace;

    private string[] descriptions;
    private Trigger[] triggers;

    public NewPackageInfo(XmlNode node)
    {
        _id         = int.Parse(node.Attributes[ATTRIBUTE_ID].Value);
        // bool.Parse accepts true or false in any letter case with surrounding spaces; 1 or yes
        // throws.
        _isReleased = bool.Parse(node.Attributes[ATTRIBUTE_IS_RELEASED].Value);    
        _unlockType = int.Parse(node.Attributes[ATTRIBUTE_UNLOCK_TYPE].Value);
        _unlockId   = int.Parse(node.Attributes[ATTRIBUTE_UNLOCK_ID].Value);
        
        // Only the first Description child is used. If there is none, the indexer gives null and
        // the next line throws.
        XmlNode des = node.SelectNodes(TAG_DESCRIPTIONS)[0];
        // InvariantCulture makes 1.5 parse the same on devices whose locale uses a comma as the
        // decimal separator.
        _characterSize = float.Parse(des.Attributes[ATTRIBUTE_CHARACTER_SIZE].Value, CultureInfo.InvariantCulture);
        _lineSpace     = float.Parse(des.Attributes[ATTRIBUTE_LINE_SPACE].Value, CultureInfo.InvariantCulture);
        XmlNodeList list = des.SelectNodes(TAG_DESCRIPTIONS_LINE);
        descriptions = new string[list.Count];
        for (int i = 0; i < descriptions.Length; i ++)
        {
            descriptions[i] = list[i].InnerText;
        }

        // Only the first Trigger element counts. Each of its child nodes becomes one array slot,
        // in document order.
        XmlNode tri = node.SelectNodes(TAG_TRIGGER)[0];
        list = tri.ChildNodes;
        triggers = new Trigger[list.Count];
        for (int i = 0; i < triggers.Length; i ++)
        {
            // The element name picks the trigger type, and the inner text is its single id. Any
            // other child, such as one named Foo or an XML comment node, is logged and leaves its
            // slot null, so GetTriggers can return null entries.
            switch(list[i].Name)
            {
                case TAG_TRIGGER_DIARY_ID :
                    int diaryId = int.Parse(list[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.DIARY_ID, diaryId);
                    break;
                case TAG_TRIGGER_QUEST_ID :
                    int questId = int.Parse(list[i].InnerText);
                    triggers[i] = new Trigger(Trigger.Type.QUEST_ID, questId);
                    break;

                default :
                    Debug.LogError("Unknown tag " + list[i].Name);
                    break;
            }
        }
    }

    public int id
    {
        get
        {
            return _id;
        }
    }

    public bool isReleased
    {
        get
        {
            return _isReleased;
        }
    }

    public int unlockType
    {
        get
        {
            return _unlockType;
        }
    }

    public int unlockId
    {
        get
        {
            return _unlockId;
        }
    }

    public float characterSize
    {
        get
        {
            return _characterSize;
        }
    }

    public float lineSpace
    {
        get
        {
            return _lineSpace;
        }
    }

    /// <summary>
    /// Both array getters return the stored arrays, so a caller's edits change this object.
    /// </summary>
    public string[] GetDescriptions()
    {
        return descriptions;
    }

    public Trigger[] GetTriggers()
    {
        return triggers;
    }

    public class Trigger
    {
        /// <summary>
        /// Both indexes are 0 because each trigger built in the constructor holds exactly one
        /// value.
        /// </summary>
        public const int VAL_INDEX_DIARY_ID = 0;
        public const int VAL_INDEX_QUEST_ID = 0;

        public enum Type
        {
            DIARY_ID,
            QUEST_ID,
        }

        private Type _type;
        private int[] _vals;

        /// <summary>
        /// The params array is kept as passed, so Trigger(Type.QUEST_ID, 12) stores a one-element
        /// array.
        /// </summary>
        public Trigger(Type type, params int[] vals)
        {
            _type = type;
            _vals = vals;
        }

        public Type type
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// An index at or beyond the number of stored values throws IndexOutOfRangeException.
        /// </summary>
        public int GetVal(int index)
        {
            return _vals[index];
        }
    }
}
