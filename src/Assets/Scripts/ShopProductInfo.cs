/*
 * Holds one shop product's string id, type code and point amount as read-only values;
 * PRODUCT_TYPE_POINT is the only type code defined.
 */
using UnityEngine;

public class ShopProductInfo {
    public const int PRODUCT_TYPE_POINT = 0;

	string _id;
	int _type;
    int _point;

	public ShopProductInfo(string id, int type, int point) {
		_id = id;
		_type = type;
        _point = point;
    }

	public string id {
		get { return _id; }
	}

	public int type {
		get { return _type; }
	}

	public int point {
		get { return _point; }
	}
}
