/*
 * Holds, for one id, a list of floor positions and a list of tree positions as 3D points. The
 * lists come either from arrays passed in or from a master-data element whose Floor and Tree
 * children contain Position entries. Positions are addressed by index, and the same-line queries
 * group indices by equal y coordinate.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

public class OyajiPositionInfo {

    public const string TAG_MASTER_DATA = "MasterData";
    public const string TAG_OYAJI_POSITION_INFO = "OyajiPositionInfo";

    public const string TAG_FLOOR = "Floor";
    public const string TAG_TREE = "Tree";

    public const string TAG_POSITION = "Position";
    const string ATTRIBUTE_ID = "id";
    const string ATTRIBUTE_POSITION_X = "x";
    const string ATTRIBUTE_POSITION_Y = "y";
    const string ATTRIBUTE_POSITION_Z = "z";

    int _id;

    Vector3[] floorPosisions;
    Vector3[] treePosisions;

    /// <summary>
    /// Stores the given arrays without copying, so later changes the caller makes to them are seen
    /// here.
    /// </summary>
    public OyajiPositionInfo(int id, Vector3[] floorPosisions, Vector3[] treePosisions) {
        _id = id;
        this.floorPosisions = floorPosisions;
        this.treePosisions = treePosisions;
    }

    /// <summary>
    /// Both Floor and Tree children are required, and each Position needs x, y and z attributes.
    /// They are parsed with invariant culture so decimal points read the same under any locale.
    /// </summary>
    public OyajiPositionInfo(XmlNode node) {
        _id = int.Parse(node.Attributes[ATTRIBUTE_ID].Value);

        XmlNode tmpNode = node.SelectNodes(TAG_FLOOR)[0];
        XmlNodeList nodes = tmpNode.SelectNodes(TAG_POSITION);
        floorPosisions = new Vector3[nodes.Count];
        for (int i = 0; i < floorPosisions.Length; ++i) {
            float x = float.Parse(nodes[i].Attributes[ATTRIBUTE_POSITION_X].Value, CultureInfo.InvariantCulture);
            float y = float.Parse(nodes[i].Attributes[ATTRIBUTE_POSITION_Y].Value, CultureInfo.InvariantCulture);
            float z = float.Parse(nodes[i].Attributes[ATTRIBUTE_POSITION_Z].Value, CultureInfo.InvariantCulture);
            floorPosisions[i] = new Vector3(x, y, z);
        }

        tmpNode = node.SelectNodes(TAG_TREE)[0];
        nodes = tmpNode.SelectNodes(TAG_POSITION);
        treePosisions = new Vector3[nodes.Count];
        for (int i = 0; i < treePosisions.Length; ++i) {
            float x = float.Parse(nodes[i].Attributes[ATTRIBUTE_POSITION_X].Value, CultureInfo.InvariantCulture);
            float y = float.Parse(nodes[i].Attributes[ATTRIBUTE_POSITION_Y].Value, CultureInfo.InvariantCulture);
            float z = float.Parse(nodes[i].Attributes[ATTRIBUTE_POSITION_Z].Value, CultureInfo.InvariantCulture);
            treePosisions[i] = new Vector3(x, y, z);
        }
    }

    public int id {
        get {
            return _id;
        }
    }

    public int GetFloorPositionNum() {
        return floorPosisions.Length;
    }

    public int GetTreePositionNum() {
        return treePosisions.Length;
    }

    /// <summary>
    /// Returns a new vector built from the stored components; position must be a valid index into
    /// the floor list.
    /// </summary>
    public Vector3 GetFloorPosition(int position) {
        return new Vector3(floorPosisions[position].x, floorPosisions[position].y, floorPosisions[position].z);
    }

    public Vector3 GetTreePosition(int position) {
        return new Vector3(treePosisions[position].x, treePosisions[position].y, treePosisions[position].z);
    }

    /// <summary>
    /// Collects every floor index whose y equals the y at the given index, compared exactly as
    /// floats and including the index itself. With y values 0, 1, 0 and position 2, the result is
    /// indices 0 and 2.
    /// </summary>
    public List<int> GetSameLineFloorPositionList(int position) {
        List<int> list = new List<int>();
        for (int i = 0; i < floorPosisions.Length; ++i) {
            if (floorPosisions[position].y == floorPosisions[i].y) {
                list.Add(i);
            }
        }
        return list;
    }

    /// <summary>
    /// The same grouping for tree positions: every index whose y exactly equals the y at the given
    /// index, including that index.
    /// </summary>
    public List<int> GetSameLineTreePositionList(int position) {
        List<int> list = new List<int>();
        for (int i = 0; i < treePosisions.Length; ++i) {
            if (treePosisions[position].y == treePosisions[i].y) {
                list.Add(i);
            }
        }
        return list;
    }
}
