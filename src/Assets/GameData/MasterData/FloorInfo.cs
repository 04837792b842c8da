/*
 * Reads one floor's master data from an XML element. The id, name, price, guide book id and a
 * float Y offset come from attributes, and two parallel tables are built from the element's Oyaji
 * children. The tables pair each listed id with its weight by index and are returned as the stored
 * arrays.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

/// <summary>
/// 床情報
/// </summary>
public class FloorInfo {
  public const string TAG_MASTER_DATA = "MasterData"; //タグ：マスターデータ
  public const string TAG_FLOOR_INFO = "FloorInfo"; //タグ：床情報

  private const string TAG_APPEARANCE = "Oyaji"; //タグ：おやじ(出現おやじ)

  private const string ATTRIBUTE_FLOOR_ID = "id"; //アトリビュート：床ID
  private const string ATTRIBUTE_NAME = "name"; //アトリビュート：名前
  private const string ATTRIBUTE_PRICE = "price"; //アトリビュート：価格
  private const string ATTRIBUTE_GUIDE_BOOK_INFO_ID = "guideBookInfoId"; //アトリビュート：図鑑情報ID
  private const string ATTRIBUTE_OFFSET_Y = "offsetY"; //アトリビュート：Y座標のオフセット値

  private const string ATTRIBUTE_APPEARANCE_ID = "id"; //アトリビュート：おやじID(出現おやじ)
  private const string ATTRIBUTE_APPEARANCE_WEIGHT = "weight"; //アトリビュート：重み(出現おやじ)

  private int _id; //床ID
  private string _name; //名前
  private int _price; //価格
  private int _guideBookInfoId; //図鑑情報ID
  private float _offsetY; //Y座標のオフセット値

  private int[] appearanceIdTable; //出現おやじIDテーブル
  private int[] appearanceWeightTable; //出現おやじ重みテーブル

  //  ---------------------------------------------
  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="node">XMLノード</param>
  //  ---------------------------------------------
  public FloorInfo( XmlNode node ) {
    _id = int.Parse( node.Attributes["id"].Value );
    _name = node.Attributes[ATTRIBUTE_NAME].Value;
    _price = int.Parse( node.Attributes[ATTRIBUTE_PRICE].Value );
    _guideBookInfoId = int.Parse( node.Attributes[ATTRIBUTE_GUIDE_BOOK_INFO_ID].Value );
    // Parsed with the invariant culture, so a dot is the decimal separator on any locale; the int
    // attributes above use the current culture.
    _offsetY = float.Parse( node.Attributes[ATTRIBUTE_OFFSET_Y].Value, CultureInfo.InvariantCulture );

    // Only direct Oyaji children are selected, and they are optional: with none, both tables are
    // empty arrays, not null.
    XmlNodeList appearanceNodeList = node.SelectNodes( TAG_APPEARANCE );
    // Parallel arrays: appearanceIdTable[i] and appearanceWeightTable[i] come from the same Oyaji
    // element, so they always have the same length. For example, children with id 3 and weight 10,
    // then id 7 and weight 30, give ids {3, 7} and weights {10, 30}.
    appearanceIdTable = new int[appearanceNodeList.Count];
    appearanceWeightTable = new int[appearanceNodeList.Count];
    for( int i = 0 ; i < appearanceNodeList.Count ; ++i ) {
      // Each Oyaji child needs both an id and a weight attribute; a missing one throws
      // NullReferenceException.
      appearanceIdTable[i] = int.Parse( appearanceNodeList[i].Attributes["id"].Value );
      appearanceWeightTable[i] = int.Parse( appearanceNodeList[i].Attributes[ATTRIBUTE_APPEARANCE_WEIGHT].Value );
    }
  }

  //  ---------------------------------------------
  /// <summary>
  /// 床ID取得
  /// </summary>
  /// <value>床ID</value>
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
  /// <returns>価格</returns>
  //  ---------------------------------------------
  public int price {
    get { return _price; }
  }

  //  ---------------------------------------------
  /// <summary>
  /// 図鑑情報ID取得
  /// </summary>
  /// <returns>図鑑情報ID</returns>
  //  ---------------------------------------------
  public int guideBookInfoId {
    get { return _guideBookInfoId; }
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
  /// おやじIDテーブル取得(出現おやじ)
  /// </summary>
  /// <returns>おやじIDテーブル</returns>
  //  ---------------------------------------------
  public int[] GetAppearanceIdTable() {
    // Returns the stored array, not a copy, so a caller that changes it changes this floor's data;
    // read it together with GetAppearanceWeightTable by index.
    return appearanceIdTable;
  }

  //  ---------------------------------------------
  /// <summary>
  /// 重みテーブル取得(出現おやじ)
  /// </summary>
  /// <returns>重みテーブル</returns>
  //  ---------------------------------------------
  public int[] GetAppearanceWeightTable() {
    return appearanceWeightTable;
  }
}
