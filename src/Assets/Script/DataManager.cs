/*
 * Builds every read-only master table at startup by loading XML text assets from Resources under
 * "MasterData/" into dictionaries keyed by each record's id, level or file name. It also rebuilds
 * a mutable shop product table from a binary file in the data path, then loads or initializes the
 * saved GameData and OptionData. The public getters mostly index these dictionaries directly. The
 * guide book, diary and drop bonus methods also combine master data with gameData state. Awake
 * must finish before any getter is called, because every table starts out null.
 */
using UnityEngine;

using System.Xml;
using System.IO;
using System.Collections.Generic;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Each name is combined with "MasterData/" and passed to Resources.Load, so it names a text
    /// asset in a Resources folder, given without its file extension.
    /// </summary>
    private const string OYAJI_POSITION_MASTER_FILE = "OyajiPositionMaster";
    private const string CAGE_MASTER_FILE = "CageMaster";
    private const string FLOOR_MASTER_FILE = "FloorMaster";
    private const string TREE_MASTER_FILE = "TreeMaster";
    private const string SUPPLEMENT_MASTER_FILE = "SupplementMaster";
    private const string STONE_MASTER_FILE = "StoneMaster";
    private const string LEVEL_MASTER_FILE = "LevelMaster";
    private const string DRINK_MASTER_FILE = "DrinkMaster";
    private const string BABY_MASTER_FILE = "BabyMaster";
    private const string FLOWER_MASTER_FILE = "FlowerMaster";
    private const string OYAJI_MASTER_FILE = "OyajiMaster";
    private const string GUIDE_BOOK_MASTER_FILE = "GuideBookMaster";
    private const string DIARY_MASTER_FILE = "DiaryMaster";
    private const string QUEST_MASTER_FILE = "QuestMaster";
    private const string DROP_BONUS_MASTER_FILE = "DropBonusMaster";
    private const string NEW_PACKAGE_MASTER_FILE = "NewPackageMaster";
    /// <summary>
    /// The keys of md5Master come from the file values of the MD5Info records in this asset, not
    /// from numeric ids.
    /// </summary>
    private const string MD5_MASTER_FILE = "MD5AndroidMaster";

    /// <summary>
    /// Each Create method fills its dictionary with Dictionary.Add, so a duplicate key in a master
    /// file throws ArgumentException and aborts Awake.
    /// </summary>
    private Dictionary<int,OyajiPositionInfo>   oyajiPositionMaster = null;
    private Dictionary<int,CageInfo>            cageMaster = null;
    private Dictionary<int,FloorInfo>           floorMaster = null;
    private Dictionary<int,TreeInfo>            treeMaster = null;
    /// <summary>
    /// This array is filled as a side effect of CreateSupplementMaster. Its index is the document
    /// order of the SupplementCategoryName elements.
    /// </summary>
    private string[]                            supplementCategoryNames = null;
    private Dictionary<int,SupplementInfo>      supplementMaster = null;
    private Dictionary<int,StoneInfo>           stoneMaster = null;
    private Dictionary<int,LevelInfo>           levelMaster = null;
    private Dictionary<int,DrinkInfo>           drinkMaster = null;
    /// <summary>
    /// The baby, oyaji and flower tables share the OyajiInfo type and are built by the same method,
    /// each from its own file.
    /// </summary>
    private Dictionary<int,OyajiInfo>           babyMaster = null;
    private Dictionary<int,OyajiInfo>           oyajiMaster = null;
    private Dictionary<int,OyajiInfo>           flowerMaster = null;
    private Dictionary<int,GuideBookInfo>       guideBookMaster = null;
    /// <summary>
    /// These three arrays are filled as side effects of CreateDiaryMaster and CreateQuestMaster
    /// rather than returned by them. Each slot holds an id in document order.
    /// </summary>
    private int[]                               diaryIndexTable = null;
    private int[]                               diaryPriorityTable = null;
    private int[]                               questIndexTable = null;
    private Dictionary<int,DiaryInfo>           diaryMaster = null;
    private Dictionary<int,QuestInfo>           questMaster = null;
    private Dictionary<int,DropBonusInfo>       dropBonusMaster = null;

    /// <summary>
    /// The file lives under Utils.GetDataPath(true), not in Resources, and is written by
    /// SaveShopProductInfo at runtime.
    /// </summary>
    private const string SHOP_PRODUCT_DATA_FILE = "shopdata";
    /// <summary>
    /// Unlike the XML masters, this table is keyed by a string product id and can be cleared, added
    /// to and saved while the game runs.
    /// </summary>
    private Dictionary<string,ShopProductInfo>  shopProductMaster = null;

    private Dictionary<int,NewPackageInfo>      newPackageMaster = null;

    private Dictionary<string,MD5Info>          md5Master = null;

    // Value
    private GameData                            _gameData = null;
    private OptionData                          _optionData = null;

    // Get Set
    public GameData gameData
    {
        get{ return _gameData; }
    }
    public OptionData optionData
    {
        get{ return _optionData; }
    }

    void Awake()
    {
        // Create Master
        oyajiPositionMaster = CreateOyajiPositionMaster(OYAJI_POSITION_MASTER_FILE);
        // The cage table must be built after the position table because each CageInfo receives it.
        // Swapping these two lines would pass null.
        cageMaster = CreateCageMaster( oyajiPositionMaster, CAGE_MASTER_FILE );
        floorMaster = CreateFloorMaster(FLOOR_MASTER_FILE);
        treeMaster = CreateTreeMaster(TREE_MASTER_FILE);
        // This call also sets supplementCategoryNames.
        supplementMaster = CreateSupplementMaster(SUPPLEMENT_MASTER_FILE);
        stoneMaster = CreateStoneMaster(STONE_MASTER_FILE);
        levelMaster = CreateLevelMaster(LEVEL_MASTER_FILE);
        drinkMaster = CreateDrinkMaster(DRINK_MASTER_FILE);
        babyMaster = CreateOyajiInfoMaster(BABY_MASTER_FILE);
        flowerMaster = CreateOyajiInfoMaster(FLOWER_MASTER_FILE);
        oyajiMaster = CreateOyajiInfoMaster(OYAJI_MASTER_FILE);
        guideBookMaster = CreateGuideBookMaster(GUIDE_BOOK_MASTER_FILE);
        // Besides the returned table, this call sets diaryIndexTable and diaryPriorityTable, and
        // the next call sets questIndexTable.
        diaryMaster = CreateDiaryMaster(DIARY_MASTER_FILE);
        questMaster = CreateQuestMaster(QUEST_MASTER_FILE);
        dropBonusMaster = CreateDropBonusMaster(DROP_BONUS_MASTER_FILE);

        // ショップのプロダクトマスター作成
        shopProductMaster = new Dictionary<string,ShopProductInfo>();
        // load時に生成しておく
        LoadShopProductInfo();

        // ニューパッケージマスター作成
        newPackageMaster = CreateNewPackageMaster(NEW_PACKAGE_MASTER_FILE);

        // create md5 master
        md5Master = CreateMD5Master(MD5_MASTER_FILE);

        // The guide book, diary and drop bonus methods read gameData, so they depend on this step
        // having run.
        _gameData = new GameData();
        if( !_gameData.Load() )
        {
            // 前回のデータが無いのでゲームデータの初期化する。
            _gameData.Init();
            _gameData.Save();
        }
        _optionData = new OptionData();
        if( !_optionData.Load() )
        {
            // 前回のデータが無いのでオプションデータの初期化する。
            _optionData.Init();
            _optionData.Save();
        }
    }

    /// <summary>
    /// Parses the asset text as XML, takes the first MasterData element and turns each
    /// OyajiPositionInfo child into a record keyed by its id. A missing asset makes Resources.Load
    /// return null, so reading .text throws out of Awake.
    /// </summary>
    private Dictionary<int,OyajiPositionInfo> CreateOyajiPositionMaster(string fileName)
    {
        Dictionary<int,OyajiPositionInfo> master = new Dictionary<int,OyajiPositionInfo>();
        TextAsset textAsset = ( TextAsset )Resources.Load( "MasterData/" + fileName );
        XmlDocument document = new XmlDocument();
        document.LoadXml( textAsset.text );
        // The [0] indexer requires a MasterData root. XmlNodeList returns null for an absent item,
        // so the chained SelectNodes would then throw.
        XmlNodeList xml_list = document.SelectNodes( "MasterData" )[0].SelectNodes( "OyajiPositionInfo" );
        foreach( XmlNode xml in xml_list )
        {
            OyajiPositionInfo info = new OyajiPositionInfo(xml);
            master.Add(info.id, info);
        }
        return master;
    }

    /// <summary>
    /// Same parse pattern as the position master, except each CageInfo constructor is also handed
    /// the already built position table.
    /// </summary>
    private Dictionary<int,CageInfo> CreateCageMaster( Dictionary<int,OyajiPositionInfo> oyajiPositionMaster, string fileName )
    {
        Dictionary<int,CageInfo> master = new Dictionary<int,CageInfo>();
		TextAsset textAsset = ( TextAsset )Resources.Load( "MasterData/" + fileName );
        XmlDocument document = new XmlDocument();
        document.LoadXml( textAsset.text );
        XmlNodeList xml_list = document.SelectNodes( "MasterData" )[0].SelectNodes( "CageInfo" );
        foreach( XmlNode xml in xml_list )
        {
            // The position dictionary passed here is the one built in Awake, so CageInfo reads the
            // same instance the class holds.
            CageInfo info = new CageInfo(oyajiPositionMaster, xml);
            master.Add( info.id, info );
        }
        return master;
    }
    private Dictionary<int,FloorInfo> CreateFloorMaster(string fileName)
    {
        Dictionary<int,FloorInfo> master = new Dictionary<int,FloorInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);
        XmlNodeList xml_list = document.SelectNodes("MasterData")[0].SelectNodes("FloorInfo");
        foreach (XmlNode xml in xml_list)
        {
            FloorInfo info = new FloorInfo(xml);
            master.Add(info.id, info);
        }
        return master;
    }
    private Dictionary<int,TreeInfo> CreateTreeMaster(string fileName)
    {
        Dictionary<int,TreeInfo> master = new Dictionary<int,TreeInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);
        XmlNodeList xml_list = document.SelectNodes("MasterData")[0].SelectNodes("TreeInfo");
        foreach (XmlNode xml in xml_list)
        {
            TreeInfo info = new TreeInfo(xml);
            master.Add(info.id, info);
        }
        return master;
    }

    /// <summary>
    /// Reads two kinds of children from one MasterData element: category names into the shared
    /// array first, then SupplementInfo records into the returned table.
    /// </summary>
    private Dictionary<int,SupplementInfo> CreateSupplementMaster(string fileName)
    {
        Dictionary<int,SupplementInfo> master = new Dictionary<int,SupplementInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);

        XmlNode xml = document.SelectNodes("MasterData")[0];
        // サプリカテゴリ名取得
        XmlNodeList supplementCategoryNameList = xml.SelectNodes("SupplementCategoryName");
        supplementCategoryNames = new string[ supplementCategoryNameList.Count ];
        for( int i = 0; i < supplementCategoryNames.Length; i++ )
        {
            // InnerText is stored as is. GetSupplementCategoryName(i) returns the i-th
            // SupplementCategoryName element in document order.
            supplementCategoryNames[i] = supplementCategoryNameList[i].InnerText;
        }

        // Info取得
        XmlNodeList supplementInfoList = xml.SelectNodes("SupplementInfo");
        foreach (XmlNode info in supplementInfoList)
        {
            SupplementInfo supInfo = new SupplementInfo(info);
            master.Add( supInfo.id, supInfo );
        }
        return master;
    }
    private Dictionary<int,StoneInfo> CreateStoneMaster(string fileName)
    {
        Dictionary<int,StoneInfo> master = new Dictionary<int,StoneInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);
        XmlNodeList xml_list = document.SelectNodes("MasterData")[0].SelectNodes("StoneInfo");
        foreach (XmlNode xml in xml_list)
        {
            StoneInfo info = new StoneInfo(xml);
            master.Add(info.id, info);
        }
        return master;
    }

    private Dictionary<int,LevelInfo> CreateLevelMaster(string fileName)
    {
        Dictionary<int,LevelInfo> master = new Dictionary<int,LevelInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);
        XmlNodeList xml_list = document.SelectNodes("MasterData")[0].SelectNodes("LevelInfo");
        foreach (XmlNode xml in xml_list)
        {
            LevelInfo info = new LevelInfo(xml);
            // This table is keyed by each record's level rather than an id. GetMaxLevel returns
            // Count, which equals the highest level only when levels run from 1 without gaps. For
            // example, levels 1..20 give Count 20.
            master.Add(info.level, info);
        }
        return master;
    }

    private Dictionary<int,DrinkInfo> CreateDrinkMaster(string fileName)
    {
        Dictionary<int,DrinkInfo> master = new Dictionary<int,DrinkInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);
        XmlNodeList xml_list = document.SelectNodes("MasterData")[0].SelectNodes("DrinkInfo");
        foreach (XmlNode xml in xml_list)
        {
            DrinkInfo info = new DrinkInfo(xml);
            master.Add(info.id, info);
        }
        return master;
    }

    /// <summary>
    /// Shared by three files, so each of the baby, flower and oyaji assets must use OyajiInfo
    /// elements under MasterData.
    /// </summary>
    private Dictionary<int,OyajiInfo> CreateOyajiInfoMaster(string fileName)
    {
        Dictionary<int,OyajiInfo> master = new Dictionary<int,OyajiInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);
        XmlNodeList xml_list = document.SelectNodes("MasterData")[0].SelectNodes("OyajiInfo");
        foreach (XmlNode xml in xml_list)
        {
            OyajiInfo info = new OyajiInfo(xml);
            master.Add(info.id, info);
        }
        return master;
    }

    private Dictionary<int,GuideBookInfo> CreateGuideBookMaster(string fileName)
    {
        Dictionary<int,GuideBookInfo> master = new Dictionary<int,GuideBookInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);
        XmlNodeList xmlList = document.SelectNodes("MasterData")[0].SelectNodes("GuideBookInfo");
        foreach (XmlNode xml in xmlList)
        {
            GuideBookInfo info = new GuideBookInfo(xml);
            master.Add(info.id, info);
        }
        return master;
    }

    /// <summary>
    /// Parses an IndexTable and a PriorityTable of Id values into the shared arrays before reading
    /// the DiaryInfo records. Both tables must exist, because each is taken with [0].
    /// </summary>
    private Dictionary<int,DiaryInfo> CreateDiaryMaster(string fileName)
    {
        Dictionary<int,DiaryInfo> master = new Dictionary<int,DiaryInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);

        XmlNode xml = document.SelectNodes("MasterData")[0];

        // Index取得
        XmlNodeList indexList = xml.SelectNodes("IndexTable")[0].SelectNodes("Id");
        diaryIndexTable = new int[indexList.Count];
        for( int i = 0; i < diaryIndexTable.Length; i++ )
        {
            // int.Parse throws FormatException on non-numeric text. The position i set here is
            // what GetDiaryIndex later returns for that id.
            diaryIndexTable[i] = int.Parse(indexList[i].InnerText);
        }

        // Priority取得
        XmlNodeList priorityList = xml.SelectNodes("PriorityTable")[0].SelectNodes("Id");
        diaryPriorityTable = new int[priorityList.Count];
        for( int i = 0; i < diaryPriorityTable.Length; i++ )
        {
            diaryPriorityTable[i] = int.Parse(priorityList[i].InnerText);
        }

        // Info取得
        XmlNodeList xmlList = xml.SelectNodes("DiaryInfo");
        foreach (XmlNode info in xmlList)
        {
            DiaryInfo dInfo = new DiaryInfo( info );
            master.Add( dInfo.id, dInfo );
        }
        return master;
    }

    /// <summary>
    /// Same layout as the diary master, with only an IndexTable before the QuestInfo records.
    /// </summary>
    private Dictionary<int,QuestInfo> CreateQuestMaster(string fileName)
    {
        Dictionary<int,QuestInfo> master = new Dictionary<int,QuestInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);

        XmlNode xml = document.SelectNodes("MasterData")[0];

        // Index取得
        XmlNodeList indexList = xml.SelectNodes("IndexTable")[0].SelectNodes("Id");
        questIndexTable = new int[indexList.Count];
        for( int i = 0; i < questIndexTable.Length; i++ )
        {
            questIndexTable[i] = int.Parse(indexList[i].InnerText);
        }

        // Info取得
        XmlNodeList xmlList = xml.SelectNodes("QuestInfo");
        foreach (XmlNode info in xmlList)
        {
            QuestInfo qInfo = new QuestInfo( info );
            master.Add( qInfo.id, qInfo );
        }
        return master;
    }

    private Dictionary<int,DropBonusInfo> CreateDropBonusMaster(string fileName)
    {
        Dictionary<int,DropBonusInfo> master = new Dictionary<int,DropBonusInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);
        XmlNodeList xml_list = document.SelectNodes("MasterData")[0].SelectNodes("DropBonusInfo");
        foreach (XmlNode xml in xml_list)
        {
            DropBonusInfo info = new DropBonusInfo(xml);
            master.Add(info.id, info);
        }
        return master;
    }

    private Dictionary<int,NewPackageInfo> CreateNewPackageMaster(string fileName)
    {
        Dictionary<int,NewPackageInfo> master = new Dictionary<int,NewPackageInfo>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);

        // The loop variable below reuses the name supplementInfoList, but it holds NewPackageInfo
        // nodes.
        XmlNode xml = document.SelectNodes("MasterData")[0];
        // Info取得
        XmlNodeList supplementInfoList = xml.SelectNodes("NewPackageInfo");
        foreach (XmlNode info in supplementInfoList)
        {
            NewPackageInfo newPackageInfo = new NewPackageInfo(info);
            master.Add( newPackageInfo.id, newPackageInfo );
        }
        return master;
    }

    /// <summary>
    /// Keys are the file strings of the MD5Info records, so two records naming the same file make
    /// Add throw.
    /// </summary>
    private Dictionary<string,MD5Info> CreateMD5Master(string fileName)
    {
    	Dictionary<string,MD5Info> master = new Dictionary<string,MD5Info>();
        TextAsset textAsset = (TextAsset)Resources.Load("MasterData/" + fileName);
        XmlDocument document = new XmlDocument();
        document.LoadXml(textAsset.text);

        XmlNode xml = document.SelectNodes("MasterData")[0];
        // Info取得
        XmlNodeList supplementInfoList = xml.SelectNodes("MD5Info");
        foreach (XmlNode info in supplementInfoList)
        {
            MD5Info MD5Info = new MD5Info(info);
            master.Add( MD5Info.file, MD5Info );
        }
        return master;
    }

    // === CageMaster ===
    // CageInfoの数を取得
    public int GetCageInfoNum()
    {
        return cageMaster.Count;
    }
    // 指定したIDのCageInfoを取得
    public CageInfo GetCageInfo(int id)
    {
        // The dictionary indexer throws KeyNotFoundException for an id not in the file. The other
        // single-record getters below behave the same way.
        return cageMaster[id];
    }

    // FloorInfoの数を取得
    public int GetFloorInfoNum()
    {
        return floorMaster.Count;
    }
    // 指定したIDのFloorInfoを取得
    public FloorInfo GetFloorInfo(int id)
    {
        return floorMaster[id];
    }

    // TreeInfoの数を取得
    public int GetTreeInfoNum()
    {
        return treeMaster.Count;
    }
    // 指定したIDのTreeInfoを取得
    public TreeInfo GetTreeInfo(int id)
    {
        return treeMaster[id];
    }

    // 指定したIDのサプリカテゴリ名の取得
    public string GetSupplementCategoryName(int id)
    {
        // This indexes an array by document position, so an id outside 0..Length-1 throws
        // IndexOutOfRangeException.
        return supplementCategoryNames[id];
    }
    // SupplementInfoの数を取得
    public int GetSupplementInfoNum()
    {
        return supplementMaster.Count;
    }
    // 指定したIDのSupplementInfoを取得
    public SupplementInfo GetSupplementInfo(int id)
    {
        return supplementMaster[id];
    }

    // StoneInfoの数を取得
    public int GetStoneInfoNum()
    {
        return stoneMaster.Count;
    }
    // 指定したIDのStoneInfoを取得
    public StoneInfo GetStoneInfo(int id)
    {
        return stoneMaster[id];
    }

    /// <summary>
    /// Returns the number of level records, used as the top level. See the rule noted where the
    /// level table is built.
    /// </summary>
    public int GetMaxLevel()
    {
        return levelMaster.Count;
    }
    // 指定したレベルのLevelInfoを取得
    public LevelInfo GetLevelInfo(int level)
    {
        return levelMaster[level];
    }

    // 指定したIDのDrinkInfoを取得
    public DrinkInfo GetDrinkInfo(int id)
    {
        return drinkMaster[id];
    }

    // 指定したIDのOyajiInfoを取得
    public OyajiInfo GetBabyInfo(int id)
    {
        return babyMaster[id];
    }

    // オヤジId存在確認
    public bool isExistOyajiInfo(int id)
    {
        // Lets callers check an id before GetOyajiInfo, whose indexer would throw for an unknown
        // id.
        return oyajiMaster.ContainsKey( id );
    }
    // オヤジInfo取得
    public Dictionary<int,OyajiInfo>.ValueCollection GetOyajiInfos()
    {
        // Returns the dictionary's live value view rather than a copy. The Dictionary contract
        // does not guarantee enumeration order.
        return oyajiMaster.Values;
    }
    // 指定したIDのオヤジInfo取得
    public OyajiInfo GetOyajiInfo( int id )
    {
        return oyajiMaster[id];
    }
    // 指定したIDの花Info取得
    public OyajiInfo GetFlowerInfo( int id )
    {
        return flowerMaster[id];
    }

    public QuestInfo GetQuestInfo( int id )
    {
        return questMaster[id];
    }

    // GuideBookInfo取得
    public Dictionary<int,GuideBookInfo>.ValueCollection GetGuideBookInfos()
    {
        return guideBookMaster.Values;
    }
    // GuideBookInfoの数を取得
    public int GetGuideBookInfoNum()
    {
        return guideBookMaster.Count;
    }
    // 指定したIDのGuideBookInfo取得
    public GuideBookInfo GetGuideBookInfo( int id )
    {
        return guideBookMaster[id];
    }
    // 指定したoyajiIdのGuideBookInfoId取得
    public int GetGuideBookInfoId( int oyajiId )
    {
        // Scans guide books in enumeration order and returns the id of the first one whose oyaji
        // table contains oyajiId, or -1 if none does. Each book's array is copied into a List only
        // to call Contains.
        foreach(GuideBookInfo info in guideBookMaster.Values)
        {
            int[] table = info.GetOyajiIdTable();
            List<int> oyajiIdList = new List<int>(table);
            if( oyajiIdList.Contains( oyajiId ) )
            {
                return info.id;
            }
        }
        return -1;
    }
    // 指定したIDのGuideBookのコンプリート率取得
    public int GetGuideBookCompletePercentage( int id )
    {
        // Counts the book's oyaji with a collect count above zero and returns an integer
        // percentage that is truncated. For example, 3 of 8 collected gives 300/8 = 37. An empty
        // table divides by zero.
        int[] oyajiIdTable = guideBookMaster[id].GetOyajiIdTable();
        int cnt = 0;
        foreach( int  oyajiId in oyajiIdTable )
        {
            if( gameData.GetCollectOyajiCount(oyajiId) > 0 )
            {
                cnt++;
            }
        }
        return  cnt * 100 / oyajiIdTable.Length;
    }

    // 指定したoyajiIdのGuideBookID取得
    public int GetGuideBookId( int oyajiId )
    {
        // Returns a 1-based position inside the book's oyaji table, not a book id. For example,
        // table {12,7,30} with oyajiId 7 gives IndexOf 1, so the result is 2. It returns -1 when
        // no book lists the oyaji.
        foreach(GuideBookInfo info in guideBookMaster.Values)
        {
            int[] table = info.GetOyajiIdTable();
            List<int> oyajiIdList = new List<int>(table);
            if( oyajiIdList.Contains( oyajiId ) )
            {
                return oyajiIdList.IndexOf( oyajiId ) + 1;
            }
        }
        return -1;
    }

    /// <summary>
    /// Concatenates the oyaji tables of every book whose menu state is non-zero, in loop order,
    /// keeping duplicates. Looping i from 0 to Count-1 and indexing with guideBookMaster[i]
    /// requires book ids to be exactly 0..Count-1.
    /// </summary>
    public int[] MargeGuideBookOyajiIdTable()
    {
        List<int> allList = new List<int>();
        for (int i = 0; i < GetGuideBookInfoNum(); i++)
        {
            if( gameData.GetGuideBookMenuState(i) != 0 )
            {
                allList.AddRange( new List<int>( guideBookMaster[i].GetOyajiIdTable() ) );
            }
        }
        return allList.ToArray();
    }

    // 日記Indexテーブル取得
    public int[] GetDiaryIndexTable()
    {
        // Returns the class's own array, so a caller that writes into it changes it for every
        // other caller too.
        return diaryIndexTable;
    }

    // 日記Index取得
    public int GetDiaryIndex(int id)
    {
        // Linear search returning the table position of id, or -1. For example, table {5,9,2} with
        // id 9 returns 1.
        for( int i = 0; i < diaryIndexTable.Length; i++ )
        {
            if( diaryIndexTable[i] == id )
            {
                return i;
            }
        }
        return -1;
    }

    // 日記Priority取得
    public int[] GetDiaryPriorityTable()
    {
        return diaryPriorityTable;
    }

    // クエスト表示Index取得
    public int[] GetQuestIndexTable()
    {
        return questIndexTable;
    }

    public DiaryInfo GetDiaryInfo( int id )
    {
        return diaryMaster[id];
    }

    /// <summary>
    /// Skips records with negative ids, counts diary states 4 and 5 as complete and returns an
    /// integer percentage. For example, 3 complete out of 10 counted gives 30. If no record has a
    /// non-negative id, total stays 0 and the division throws.
    /// </summary>
    public int GetDiaryCompletePercentage()
    {
        int total = 0;
        int completeNum = 0;
        foreach(DiaryInfo diaryInfo in diaryMaster.Values)
        {
            if( diaryInfo.id < 0 )
                continue;
            total++;
            int curDiaryState = gameData.GetDiaryState(diaryInfo.id);
            if( curDiaryState == 4 || curDiaryState == 5 )
            {
                completeNum++;
            }
        }
        return completeNum * 100 / total;
    }

    // ドロップボーナスIDをランダムで取得
    public int GetRandomDropBonusId(int level)
    {
        // Builds one weight per drop bonus, reading dropBonusMaster[i] by position, so ids must
        // run 0..Count-1. The position of a weight therefore equals its bonus id.
        List<int> weightTable = new List<int>();
        for( int i = 0; i < dropBonusMaster.Count; i++ )
        {
            DropBonusInfo info = dropBonusMaster[i];
            bool isEnable = true;
            // invalid check
            if( info.type == 0 &&
                gameData.GetSupplementState(info.val) == 0 )
            {
                isEnable = false;
                Debug.LogWarning("invalid drop bonues supplement.");
            }
            else
            if( info.type == 1 &&
                 gameData.GetStoneState(info.val) == 0 )
            {
                isEnable = false;
                Debug.LogWarning("invalid drop bonues stone.");
            }

            // A disabled entry or one above the player's level gets weight 0. For example, at
            // level 5 with needLevel 1, 3 and 8 and weights 10, 20 and 30, the table is {10,20,0}.
            weightTable.Add( isEnable && level >= info.needLevel ? info.weight : 0 );
        }

        return Utils.GetRandomIndexFromWeigthTable(weightTable.ToArray());
    }

    public DropBonusInfo GetDropBonusInfo( int id )
    {
        return dropBonusMaster[id];
    }

    public int GetShopProductMasterSize()
    {
        return shopProductMaster.Count;
    }
    public void ClearShopProductMaster()
    {
        shopProductMaster.Clear();
    }
    public void AddShopProductInfo( ShopProductInfo shopProductInfo )
    {
        // Add throws on an id already present, so callers refilling the table need
        // ClearShopProductMaster first.
        shopProductMaster.Add( shopProductInfo.id, shopProductInfo );
    }
    public ShopProductInfo GetShopProductInfo( string id )
    {
        return shopProductMaster[id];
    }
    public string[] GetShopProductIds()
    {
        // Copies the keys into a new array, so callers may change the table while holding the
        // result.
        List<string> list = new List<string>();
        foreach( string id in shopProductMaster.Keys )
        {
            list.Add( id );
        }
        return list.ToArray();
    }
    public void SaveShopProductInfo()
    {
        // File.Create replaces any existing file. Errors opening it occur outside the try and
        // reach the caller, while errors during writing are only logged.
        using( BinaryWriter writer = new BinaryWriter( File.Create( Utils.GetDataPath(true) + "/" + SHOP_PRODUCT_DATA_FILE ) ) )
        {
            try
            {
                // The layout is an Int32 count followed by, for each entry, the id written as a
                // length-prefixed string, then type, then point. LoadShopProductInfo reads this
                // back as string, Int32, Int32, so order and types must stay in step.
                writer.Write( shopProductMaster.Count );
                foreach( ShopProductInfo info in shopProductMaster.Values )
                {
                    writer.Write( info.id );
                    writer.Write( info.type );
                    writer.Write( info.point );
                }
            }
            catch( System.Exception e )
            {
                Debug.LogError( e );
            }
        }
    }
    public void LoadShopProductInfo()
    {
        // The outer catch covers failure to open the file, such as on the first run, and only logs
        // a warning. The table is then left as it was.
        try
        {
            using( BinaryReader reader = new BinaryReader(  File.OpenRead( Utils.GetDataPath(true) + "/" + SHOP_PRODUCT_DATA_FILE ) ) )
            {
                try
                {
                    // Read errors, truncated data or a duplicate id in Add are caught here and
                    // logged. Entries read before the failure stay in the table.
                    int num = reader.ReadInt32();
                    for( int i = 0; i < num; i++ )
                    {
                        string id = reader.ReadString();
                        int type = reader.ReadInt32();
                        int point = reader.ReadInt32();
                        ShopProductInfo info = new ShopProductInfo( id, type, point );
                        // Because Add is used, calling this again without clearing the table
                        // throws on the first repeated id, and the inner catch logs it.
                        shopProductMaster.Add( info.id, info );
                    }
                }
                catch( System.Exception e )
                {
                    Debug.LogError( e );
                }
            }
        }
        catch( System.Exception )
        {
            // 初回時はファイルがないので
            Debug.LogWarning( "No Shop Product Data" );
        }
    }

    // ニューパッケージ情報取得
    public NewPackageInfo GetNewPackageInfo(int id)
    {
        // Throws KeyNotFoundException for an id not in NewPackageMaster.
        return newPackageMaster[id];
    }
    // ニューパッケージ情報の数取得
    public int GetNewPackageInfoNum()
    {
        return newPackageMaster.Count;
    }

    // MD5情報取得
    public MD5Info GetMD5Info( string file )
    {
        // Looks up by the exact file string stored in the MD5 master, so an unlisted file name
        // throws KeyNotFoundException.
        return md5Master[file];
    }
}
