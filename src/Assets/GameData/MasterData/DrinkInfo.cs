/*
 * Reads one drink's master data from an XML element in the constructor. An id, a name, two long
 * times and a lifetime coefficient come from attributes, and a table of rates comes from the Rate
 * children of the first Rare element. The values are then only read back through properties and
 * GetRareRate.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public class DrinkInfo {
  public const string TAG_MASTER_DATA			= "MasterData";		//タグ：マスターデータ
  public const string TAG_DRINK_INFO			= "DrinkInfo";		//タグ：ドリンク情報
  public const string TAG_RARE					= "Rare";		//タグ：レア度

  private const string TAG_RARE_RATE			= "Rate";//タグ：レア度(ドリンク情報)

  private const string ATTRIBUTE_ID					= "id";		//アトリビュート：ID
  private const string ATTRIBUTE_NAME				= "name";	//アトリビュート：名前
  private const string ATTRIBUTE_EFFECT_TIME		= "effectTime";//アトリビュート：効果時間
  private const string ATTRIBUTE_BIRTH_TIME			= "birthTime";//アトリビュート：生成時間
  private const string ATTRIBUTE_LIFE_TIME_COEFFICIENT = "lifeTimeCoefficient";//アトリビュート：寿命の変化係数

  private int _id;		//ドリンクID
  private string _name;	//ドリンク名
  private long _effectTime;	//効果時間
  private long _birthTime;	//生成時間
  private float _lifeTimeCoefficient;	//寿命の変化係数

  private float[] rareRates;	//レア度テーブル

  //  ---------------------------------------------
  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="node">XMLノード</param>
  //  ---------------------------------------------
  public DrinkInfo( XmlNode node ) {
    _id = int.Parse( node.Attributes[ATTRIBUTE_ID].Value );
    _name = node.Attributes[ATTRIBUTE_NAME].Value;
    _effectTime = long.Parse( node.Attributes[ATTRIBUTE_EFFECT_TIME].Value );
    _birthTime = long.Parse( node.Attributes[ATTRIBUTE_BIRTH_TIME].Value );
    // The coefficient and the rates are parsed with the invariant culture, so "1.5" reads as one
    // and a half on any device locale, while the int and long values above use the current
    // culture.
    _lifeTimeCoefficient = float.Parse( node.Attributes[ATTRIBUTE_LIFE_TIME_COEFFICIENT].Value, CultureInfo.InvariantCulture );

    // Rare is required: without it, [0] yields null and the next line throws
    // NullReferenceException.
    XmlNode rareNode = node.SelectNodes( TAG_RARE )[0];
    XmlNodeList rareRateNodeList = rareNode.SelectNodes( TAG_RARE_RATE );
    // One rate per Rate element in document order, so GetRareRate(i) returns the i-th Rate.
    rareRates = new float[rareRateNodeList.Count];
    for( int i = 0; i < rareRates.Length; ++i ) {
      rareRates[i] = float.Parse( rareRateNodeList[i].InnerText, CultureInfo.InvariantCulture );
    }
  }

  //  ---------------------------------------------
  /// <summary>
  /// ドリンクID取得
  /// </summary>
  /// <value>ドリンクID</value>
	//  ---------------------------------------------
  public int id {
    get { return _id; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// ドリンク名取得
  /// </summary>
  /// <value>ドリンク名</value>
	//  ---------------------------------------------
  public string name {
    get { return _name; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// 効果時間取得
  /// </summary>
  /// <value>効果時間</value>
	//  ---------------------------------------------
  public long effectTime {
    get { return _effectTime; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// 生成時間取得
  /// </summary>
  /// <value>生成時間</value>
	//  ---------------------------------------------
  public long birthTime {
    get { return _birthTime; }
  }
  //  ---------------------------------------------
  /// <summary>
  /// 寿命の変化係数取得
  /// </summary>
  /// <value>寿命の変化係数</value>
	//  ---------------------------------------------
  public float lifeTimeCoefficient {
    get { return _lifeTimeCoefficient; }
  }

  //  ---------------------------------------------
  /// <summary>
  /// レア度取得
  /// </summary>
  /// <returns>レア度</returns>
  /// <param name="index">レア度インデックス</param>
	//  ---------------------------------------------
  public float GetRareRate( int index ) {
    // No bounds check: an index at or beyond the number of Rate elements throws
    // IndexOutOfRangeException.
    return rareRates[index];
  }
}
