/*
 * Reads one guide book entry from an XML node: the id, name and buttonIndex attributes, plus the
 * text of each OyajiId child as an integer. All parsing happens in the constructor, so the getters
 * only return stored values.
 */
using System.Xml;
using UnityEngine;

/// <summary>
/// 親父図鑑（単品）
/// </summary>
public class GuideBookInfo
{
    /// <summary>
    /// XML情報（マスターデータ）
    /// 親父図鑑
    /// </summary>
    public const string TAG_MASTER_DATA     = "MasterData";

    /// <summary>
    /// XML情報（マスターデータ／親父図鑑）
    /// </summary>
    public const string TAG_GUIDE_BOOK_INFO = "GuideBookInfo";

    /// <summary>
    /// XML情報（親父図鑑／親父ID）
    /// </summary>
    private const string TAG_OYAJI_ID       = "OyajiId";
    
    /// <summary>
    /// タグ属性情報：前親父図鑑／ID
    /// </summary>
    private const string ATTRIBUTE_ID           = "id";
    
    /// <summary>
    /// タグ属性情報：前親父図鑑／図鑑名
    /// </summary>
    private const string ATTRIBUTE_NAME         = "name";
    
    /// <summary>
    /// タグ属性情報：前親父図鑑／選択肢番号
    /// </summary>
    private const string ATTRIBUTE_BUTTON_INDEX = "buttonIndex";

    private int _id;
    private string _name;
    private int _buttonIndex;

    private int[] oyajiIdTable;

    public GuideBookInfo(XmlNode node)
    {
        // A missing attribute makes the indexer return null and this line throw. A non-numeric
        // value makes int.Parse throw.
        _id = int.Parse(node.Attributes[ATTRIBUTE_ID].Value);
        _name = node.Attributes[ATTRIBUTE_NAME].Value;
        _buttonIndex = int.Parse(node.Attributes[ATTRIBUTE_BUTTON_INDEX].Value);

        // A bare name selects only direct OyajiId children, in document order. If there are none,
        // the table is empty.
        XmlNodeList list = node.SelectNodes(TAG_OYAJI_ID);
        oyajiIdTable = new int[list.Count];
        for (int i = 0; i < oyajiIdTable.Length; i ++)
        {
            oyajiIdTable[i] = int.Parse(list[i].InnerText);
        }
    }

    public int id
    {
        get
        {
            return _id;
        }
    }

    public string name
    {
        get
        {
            return _name;
        }
    }

    public int buttonIndex
    {
        get
        {
            return _buttonIndex;
        }
    }

    /// <summary>
    /// Returns the stored array itself, so a caller's changes alter this entry.
    /// </summary>
    public int[] GetOyajiIdTable()
    {
        return oyajiIdTable;
    }
}
