/*
 * Parses one level row from an XML node: the level number, the experience needed for the next
 * level, four time values, and a list of Bonus children that each hold an integer type and value.
 * All parsing happens in the constructor, and the object is read-only afterwards. Bonuses can be
 * counted, filtered by type into a new list, or fetched by index as a fresh copy.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// レベル情報（単品）
/// </summary>
public class LevelInfo
{
    /// <summary>
    /// XML情報（マスターデータ）
    /// レベル情報
    /// </summary>
    public const string TAG_MASTER_DATA = "MasterData";

    /// <summary>
    /// XML情報（マスターデータ／レベル情報）
    /// </summary>
    public const string TAG_LEVEL_INFO  = "LevelInfo";

    /// <summary>
    /// XML情報（レベル情報／ボーナス情報）
    /// </summary>
    private const string TAG_BONUS      = "Bonus";

    /// <summary>
    /// XML 属性情報（レベル情報／レベル）
    /// </summary>
    private const string ATTRIBUTE_LEVEL       = "level";

    /// <summary>
    /// XML 属性情報（レベル情報／次レベルまでの必要経験値）
    /// </summary>
    private const string ATTRIBUTE_EXP_NEXT    = "exp2Next";

    /// <summary>
    /// XML 属性情報（レベル情報／成長時間）
    /// </summary>
    private const string ATTRIBUTE_GROWTH_TIME = "growthTime";

    /// <summary>
    /// XML 属性情報（レベル情報／寿命時間）
    /// </summary>
    private const string ATTRIBUTE_LIFE_TIME   = "lifeTime";

    /// <summary>
    /// XML 属性情報（レベル情報／病気時間）
    /// </summary>
    private const string ATTRIBUTE_SICK_TIME   = "sickTime";

    /// <summary>
    /// XML 属性情報（レベル情報／感染時間）
    /// </summary>
    private const string ATTRIBUTE_INFECT_TIME = "infectTime";

    /// <summary>
    /// XML 属性情報（レベル情報／ボーナス情報／種別）
    /// </summary>
    private const string ATTRIBUTE_BONUS_TYPE  = "type";

    /// <summary>
    /// XML 属性情報（レベル情報／ボーナス情報／値）
    /// </summary>
    private const string ATTRIBUTE_BONUS_VAL   = "val";

    private int _level;
    private int _exp2Next;
    private long _growthTime;
    private long _lifeTime;
    private long _sickTime;
    private long _infectTime;
    
    /// <summary>
    /// Kept in the document order of the Bonus children. It is empty when the node has none.
    /// </summary>
    private Bonus[] bonuses;

    public LevelInfo(XmlNode node)
    {
        // Every attribute is required. A missing one makes the indexer return null and the access
        // throw, and a non-numeric value makes Parse throw, so one bad row stops construction.
        _level       = int.Parse(node.Attributes[ATTRIBUTE_LEVEL].Value);
        _exp2Next    = int.Parse(node.Attributes[ATTRIBUTE_EXP_NEXT].Value);
        // Times are parsed as long, so a value beyond the int range, such as 3000000000, still
        // loads.
        _growthTime  = long.Parse(node.Attributes[ATTRIBUTE_GROWTH_TIME].Value);
        _lifeTime    = long.Parse(node.Attributes[ATTRIBUTE_LIFE_TIME].Value);
        _sickTime    = long.Parse(node.Attributes[ATTRIBUTE_SICK_TIME].Value);
        _infectTime  = long.Parse(node.Attributes[ATTRIBUTE_INFECT_TIME].Value);
        
        // Selects only direct Bonus children. A Bonus without type or val throws in the same way
        // as the level attributes.
        XmlNodeList list = node.SelectNodes(TAG_BONUS);
        bonuses = new Bonus[list.Count];
        for (int i = 0; i < bonuses.Length; i ++)
        {
            int _type = int.Parse(list[i].Attributes[ATTRIBUTE_BONUS_TYPE].Value);
            int _val  = int.Parse(list[i].Attributes[ATTRIBUTE_BONUS_VAL].Value);
            bonuses[i] = new Bonus(_type, _val);
        }
    }

    public int level
    {
        get
        {
            return _level;
        }
    }

    public int exp2Next
    {
        get
        {
            return _exp2Next;
        }
    }

    public long growthTime
    {
        get
        {
            return _growthTime;
        }
    }

    public long lifeTime
    {
        get
        {
            return _lifeTime;
        }
    }

    public long sickTime
    {
        get
        {
            return _sickTime;
        }
    }

    public long infectTime
    {
        get
        {
            return _infectTime;
        }
    }

    public int GetBonusNum()
    {
        return bonuses.Length;
    }

    /// <summary>
    /// Scans every bonus in order and keeps those whose type matches. An unknown type, or a level
    /// with no bonuses, gives an empty list, never null. For example, bonuses of types 8, 0, 8
    /// filtered by 8 give the first and third.
    /// </summary>
    public List<Bonus> GetBonusList(int type)
    {
        List<Bonus> list = new List<Bonus>();
        foreach (Bonus bonus in bonuses)
        {
            if (bonus.type == type)
            {
                list.Add(bonus);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns a copy made with the copy constructor. An index outside 0 to GetBonusNum()-1 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public Bonus GetBonus(int index)
    {
        return new Bonus(bonuses[index]);
    }

    public class Bonus
    {
        /// <summary>
        /// Numbers compared against the type attribute read from XML, as GetBonusList does.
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
        public const int TYPE_CREATE_DROP_BONUS = 9;

        private int _type;
        private int _val;

        public Bonus(int type, int val)
        {
            _type = type;
            _val = val;
        }

        public Bonus(Bonus src)
        {
            _type = src.type;
            _val = src.val;
        }

        public int type
        {
            get
            {
                return _type;
            }
        }

        public int val
        {
            get
            {
                return _val;
            }
        }
    }
}
