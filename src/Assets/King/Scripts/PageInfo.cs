/*
 * Holds the two number displays for the current and total page counts and has no logic of its own.
 */
using UnityEngine;

public class PageInfo : MonoBehaviour {

    public Number currentPangNum;
    public Number totalPageNum;
}
