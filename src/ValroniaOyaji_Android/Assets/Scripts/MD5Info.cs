/*
 * Holds one file name and its MD5 string, taken from the file and md5 attributes of an XML node.
 * Both are stored as the text written there, with no check of their format.
 */
using System.Xml;

public class MD5Info
{
    /// <summary>
    /// XML情報（マスターデータ）
    /// ファイルのMD5情報
    /// </summary>
    public const string TAG_MASTER_DATA = "MasterData";

    /// <summary>
    /// XML情報（マスターデータ／ファイルのMD5情報）
    /// </summary>
    public const string TAG_MD5_INFO = "MD5Info";

    /// <summary>
    /// 属性情報（MD5情報／ファイル名）
    /// </summary>
    private const string ATTRIBUTE_FILE = "file";

    /// <summary>
    /// 属性情報（MD5情報／MD5）
    /// </summary>
    private const string ATTRIBUTE_MD5 = "md5";

    private string _file;
    private string _md5;

    /// <summary>
    /// A missing attribute makes the indexer return null, so construction throws.
    /// </summary>
    public MD5Info(XmlNode node)
    {
        _file = node.Attributes[ATTRIBUTE_FILE].Value;
        _md5 = node.Attributes[ATTRIBUTE_MD5].Value;
    }

    public string file
    {
        get
        {
            return _file;
        }
    }

    public string md5
    {
        get
        {
            return _md5;
        }
    }
}
