/*
 * Parses one tree master-data element into an id, name, price, guide-book entry id and vertical
 * offset, plus a weighted table of the oyaji that can appear with it. Each Oyaji child adds one
 * entry at the same index to two parallel arrays, an id and its weight, so the two tables always
 * have equal length. With no Oyaji children both tables are empty.
 */
using System.Xml;
using System.Globalization;

public class TreeInfo {
    public const string TAG_MASTER_DATA = "MasterData";
    public const string TAG_TREE_INFO = "TreeInfo";
    const string TAG_APPEARANCE = "Oyaji";

    const string ATTRIBUTE_TREE_ID = "id";
    const string ATTRIBUTE_NAME = "name";
    const string ATTRIBUTE_PRICE = "price";
    const string ATTRIBUTE_GUIDE_BOOK_INFO_ID = "guideBookInfoId";
    const string ATTRIBUTE_OFFSET_Y = "offsetY";
    const string ATTRIBUTE_APPEARANCE_ID = "id";
    const string ATTRIBUTE_APPEARANCE_WEIGHT = "weight";

    int _id;
    string _name;
    int _price;
    int _guideBookInfoId;
    float _offsetY;
    int[] appearanceIdTable;
    int[] appearanceWeightTable;

    public TreeInfo(XmlNode node) {
        _id = int.Parse(node.Attributes[ATTRIBUTE_TREE_ID].Value);
        _name = node.Attributes[ATTRIBUTE_NAME].Value;
        _price = int.Parse(node.Attributes[ATTRIBUTE_PRICE].Value);
        _guideBookInfoId = int.Parse(node.Attributes[ATTRIBUTE_GUIDE_BOOK_INFO_ID].Value);
        // Invariant culture keeps a decimal point such as in 0.25 readable under locales that use
        // a comma.
        _offsetY = float.Parse(node.Attributes[ATTRIBUTE_OFFSET_Y].Value, CultureInfo.InvariantCulture);

        XmlNodeList nodes = node.SelectNodes(TAG_APPEARANCE);
        appearanceIdTable = new int[nodes.Count];
        appearanceWeightTable = new int[nodes.Count];
        for (int i = 0; i < nodes.Count; ++i) {
            appearanceIdTable[i] = int.Parse(nodes[i].Attributes[ATTRIBUTE_APPEARANCE_ID].Value);
            appearanceWeightTable[i] = int.Parse(nodes[i].Attributes[ATTRIBUTE_APPEARANCE_WEIGHT].Value);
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

    public int guideBookInfoId {
        get { return _guideBookInfoId; }
    }

    public float offsetY {
        get { return _offsetY; }
    }

    /// <summary>
    /// Returns the internal arrays; index i of the id table pairs with index i of the weight table.
    /// </summary>
    public int[] GetAppearanceIdTable() {
        return appearanceIdTable;
    }

    public int[] GetAppearanceWeightTable() {
        return appearanceWeightTable;
    }
}
