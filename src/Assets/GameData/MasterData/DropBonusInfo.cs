/*
 * Holds one drop bonus entry read from the attributes of an XML element. The id, type, value,
 * needed level and weight are all parsed as int in the constructor and afterwards only read back;
 * there are no child elements and no shared state.
 */
using UnityEngine;
using System.Xml;

public class DropBonusInfo {
  //落下ギフトの種類
  public const int TYPE_SUPPLEMENT  = 0;  //サプリメント
  public const int TYPE_STONE       = 1;  //石
  public const int TYPE_POINT       = 2;  //ポイント

  public const string TAG_MASTER_DATA = "MasterData"; //タグ：マスターデータ
  public const string TAG_DROP_BONUS_INFO = "DropBonusInfo"; //タグ：落下ギフト情報

  private const string ATTRIBUTE_ID = "id"; //アトリビュート：ID
  private const string ATTRIBUTE_TYPE = "type"; //アトリビュート：種類
  private const string ATTRIBUTE_VAL = "val"; //アトリビュート：値
  private const string ATTRIBUTE_NEED_LEVEL = "needLevel"; //アトリビュート：復活に必要なレベル
  private const string ATTRIBUTE_WEIGHT = "weight"; //アトリビュート：重み

  private int _id; //落下ギフトID
  private int _type; //落下ギフトの種類
  private int _val; //落下ギフトの値
  private int _needLevel; //落下ギフトを復活させるのに必要なレベル
  private int _weight; //抽選重み

  //  ---------------------------------------------
  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="node">XMLノード</param>
  //  ---------------------------------------------
  public DropBonusInfo( XmlNode node ) {
    // All five attributes are required: a missing one makes the indexer return null so .Value
    // throws, and non-numeric text makes int.Parse throw.
    _id = int.Parse( node.Attributes[ATTRIBUTE_ID].Value );
    _type = int.Parse( node.Attributes[ATTRIBUTE_TYPE].Value );
    _val = int.Parse( node.Attributes[ATTRIBUTE_VAL].Value );
    _needLevel = int.Parse( node.Attributes[ATTRIBUTE_NEED_LEVEL].Value );
    _weight = int.Parse( node.Attributes[ATTRIBUTE_WEIGHT].Value );
  }

  //  ---------------------------------------------
  /// <summary>
  /// 落下ギフトID取得
  /// </summary>
  /// <value>落下ギフトID</value>
  //  ---------------------------------------------
  public int id {
    get { return _id; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// 落下ギフトの種類取得
  /// </summary>
  /// <value>落下ギフトの種類</value>
  //  ---------------------------------------------
  public int type {
    get { return _type; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// 落下ギフトの値取得
  /// </summary>
  /// <value>落下ギフトの値</value>
  //  ---------------------------------------------
  public int val {
    get { return _val; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// 落下ギフトを復活させるのに必要なレベル
  /// </summary>
  /// <value>落下ギフトを復活させるのに必要なレベル</value>
  //  ---------------------------------------------
  public int needLevel {
    get { return _needLevel; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// 抽選重み
  /// </summary>
  /// <value>抽選重み</value>
  //  ---------------------------------------------
  public int weight {
    // Returned exactly as read; nothing here checks its sign or relates it to other entries.
    get { return _weight; }
  }
}
