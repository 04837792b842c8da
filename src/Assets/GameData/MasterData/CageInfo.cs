/*
 * Builds a read-only cage record from the attributes of one XML node. Whole numbers are parsed
 * with int.Parse and the Y offset is parsed as a culture-invariant float. The node's position-info
 * id is then looked up in a dictionary the caller passes in. That dictionary must already be
 * filled before any cage is built, because the lookup happens inside the constructor. After
 * construction nothing changes, and the properties only return what was parsed.
 */
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

/// <summary>
/// ケージ情報
/// </summary>
public class CageInfo {
  private const string ATTRIBUTE_CAGE_ID = "id"; //アトリビュート：ケージID
  private const string ATTRIBUTE_NAME = "name"; //アトリビュート：名前
  private const string ATTRIBUTE_PRICE = "price"; //アトリビュート：価格
  private const string ATTRIBUTE_OYAJI_POSITION_INFO_ID = "oyajiPositionInfoId"; //アトリビュート：おやじ配置情報ID
  private const string ATTRIBUTE_FLOOR_SIZE = "floorSize"; //アトリビュート：床の飼育数
  private const string ATTRIBUTE_TREE_SIZE = "treeSize"; //アトリビュート：木の飼育数
  private const string ATTRIBUTE_ITEM_SLOT_SIZE = "itemSlotSize"; //アトリビュート：アイテムスロット数
  private const string ATTRIBUTE_OFFSET_Y = "offsetY"; //アトリビュート：Y座標のオフセット値

  private int _id; //ケージID
  private string _name; //名前
  private int _price; //価格
  private int _floorSize; //床の飼育数
  private int _treeSize; //木の飼育数
  private int _itemSlotSize; //アイテムスロット数
  private float _offsetY; //Y座標のオフセット値

  private OyajiPositionInfo oyajiPositionInfo; //おやじ配置情報

  //  ---------------------------------------------
  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="oyajiPositionMaster">おやじ配置情報マスター</param>
  /// <param name="node">XMLノード</param>
  //  ---------------------------------------------
  public CageInfo( Dictionary<int, OyajiPositionInfo> oyajiPositionMaster, XmlNode node ) {
    // A missing attribute makes the indexer return null, so reading .Value throws. A non-numeric
    // value makes int.Parse throw. In either case the cage is never built.
    _id = int.Parse( node.Attributes[ATTRIBUTE_CAGE_ID].Value );
    _name = node.Attributes[ATTRIBUTE_NAME].Value;
    _price = int.Parse( node.Attributes[ATTRIBUTE_PRICE].Value );
    _floorSize = int.Parse( node.Attributes[ATTRIBUTE_FLOOR_SIZE].Value );
    _treeSize = int.Parse( node.Attributes[ATTRIBUTE_TREE_SIZE].Value );
    _itemSlotSize = int.Parse( node.Attributes[ATTRIBUTE_ITEM_SLOT_SIZE].Value );
    // The invariant culture makes "0.5" parse with a dot even on devices whose locale uses a comma
    // as the decimal mark.
    _offsetY = float.Parse( node.Attributes[ATTRIBUTE_OFFSET_Y].Value, CultureInfo.InvariantCulture );

    // This id is used only for the lookup below and is not kept as a field.
    int oyajiPositionInfoId = int.Parse( node.Attributes[ATTRIBUTE_OYAJI_POSITION_INFO_ID].Value );
    // The Dictionary indexer throws KeyNotFoundException when the id has no entry, so every cage
    // must point at a loaded position-info id.
    oyajiPositionInfo = oyajiPositionMaster[oyajiPositionInfoId];
  }

  //  ---------------------------------------------
  /// <summary>
  /// ケージID取得
  /// </summary>
  /// <value>ケージID</value>
  //  ---------------------------------------------
  public int id {
    get { return _id; }
  }

  //  ---------------------------------------------
  /// <summary>
  /// 名前取得
  /// </summary>
  /// <value>名前</value>
  //  ---------------------------------------------
  public string name {
    get { return _name; }
  }

  //  ---------------------------------------------
  /// <summary>
  /// 価格取得
  /// </summary>
  /// <value>価格</value>
  //  ---------------------------------------------
  public int price {
    get { return _price; }
  }

  //  ---------------------------------------------
  /// <summary>
  /// 床の飼育数取得
  /// </summary>
  /// <value>床の飼育数</value>
  //  ---------------------------------------------
  public int floorSize {
    get { return _floorSize; }
  }

  //  ---------------------------------------------
  /// <summary>
  /// 木の飼育数取得
  /// </summary>
  /// <value>木の飼育数</value>
  //  ---------------------------------------------
  public int treeSize {
    get { return _treeSize; }
  }

  //  ---------------------------------------------
  /// <summary>
  /// アイテムスロット数取得
  /// </summary>
  /// <value>アイテムスロット数</value>
  //  ---------------------------------------------
  public int itemSlotSize {
    get { return _itemSlotSize; }
  }

  //  ---------------------------------------------
  /// <summary>
  /// Y座標のオフセット値
  /// </summary>
  /// <value>Y座標のオフセット値</value>
  //  ---------------------------------------------
  public float offsetY {
    get { return _offsetY; }
  }

  //  ---------------------------------------------
  /// <summary>
  /// おやじ配置情報取得
  /// </summary>
  /// <returns>おやじ配置情報</returns>
  //  ---------------------------------------------
  public OyajiPositionInfo GetOyajiPositionInfo() {
    // Returns the entry that was resolved from the master dictionary at construction time.
    return oyajiPositionInfo;
  }
}
