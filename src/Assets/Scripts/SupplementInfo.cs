/*
 * Parses one supplement master-data element into an id, name, price, effect type and effect time,
 * plus optional description lines and optional float parameters, and exposes them read-only. It
 * reads the same way as StoneInfo but has no sub-type. Missing Descriptions or Vals children leave
 * those arrays null.
 */
using System.Xml;
using System.Globalization;

public class SupplementInfo {
    public const int EFFECT_TYPE_GROWTH = 0;
    public const int EFFECT_TYPE_RARE = 1;
    public const int EFFECT_TYPE_LIFE = 2;

    /// <summary>
    /// For a growth-type supplement, vals holds three coefficients at these slots: drink time at 0,
    /// growth time at 1 and event time at 2.
    /// </summary>
    public const int GROWTH_VAL_DRINK_TIME_COEFFICIENT = 0;
    public const int GROWTH_VAL_GROWTH_TIME_COEFFICIENT = 1;
    public const int GROWTH_VAL_EVENT_TIME_COEFFICIENT = 2;

    public const string TAG_MASTER_DATA = "MasterData";
    public const string TAG_SUPPLEMENT_CATEGORY_NAME = "SupplementCategoryName";
    public const string TAG_SUPPLEMENT_INFO = "SupplementInfo";
    const string TAG_DESCRIPTIONS = "Descriptions";
    const string TAG_DESCRIPTIONS_LINE = "Line";
    const string TAG_VALS = "Vals";
    const string TAG_VAL = "Val";

    const string ATTRIBUTE_ID = "id";
    const string ATTRIBUTE_NAME = "name";
    const string ATTRIBUTE_PRICE = "price";
    const string ATTRIBUTE_TYPE = "type";
    const string ATTRIBUTE_EFFECT_TIME = "effectTime";

    int _id;
    string _name;
    string[] descriptions;
    int _price;
    int _type;
    long _effectTime;
    float[] vals;

    public SupplementInfo(XmlNode node) {
        _id = int.Parse(node.Attributes[ATTRIBUTE_ID].Value);
        _name = node.Attributes[ATTRIBUTE_NAME].Value;
        _price = int.Parse(node.Attributes[ATTRIBUTE_PRICE].Value);
        _type = int.Parse(node.Attributes[ATTRIBUTE_TYPE].Value);
        // Parsed as long, so values beyond the int range are accepted; any missing attribute above
        // throws before the child elements are read.
        _effectTime = long.Parse(node.Attributes[ATTRIBUTE_EFFECT_TIME].Value);

        XmlNode tmpNode = node.SelectNodes(TAG_DESCRIPTIONS)[0];
        XmlNodeList nodes;
        if (tmpNode != null) {
            nodes = tmpNode.SelectNodes(TAG_DESCRIPTIONS_LINE);
            descriptions = new string[nodes.Count];
            for (int i = 0; i < descriptions.Length; ++i) {
                descriptions[i] = nodes[i].InnerText;
            }
        }

        // A missing Vals child leaves vals null, since the indexer on an empty node list returns
        // null and the block is skipped.
        tmpNode = node.SelectNodes(TAG_VALS)[0];
        if (tmpNode != null) {
            nodes = tmpNode.SelectNodes(TAG_VAL);
            vals = new float[nodes.Count];
            for (int i = 0; i < vals.Length; ++i) {
                // Invariant culture keeps a decimal point such as in 0.5 readable under locales
                // that use a comma.
                vals[i] = float.Parse(nodes[i].InnerText, CultureInfo.InvariantCulture);
            }
        }
    }

    public int id {
        get { return _id; }
    }

    public string name {
        get { return _name; }
    }

    public int price {
        get { return _price; }
    }

    public int type {
        get { return _type; }
    }

    public long effectTime {
        get { return _effectTime; }
    }

    public string[] GetDescriptions() {
        return descriptions;
    }

    /// <summary>
    /// Valid only when a Vals child was present and the index is below its Val count; otherwise the
    /// call throws.
    /// </summary>
    public float GetVal(int index) {
        return vals[index];
    }
}
