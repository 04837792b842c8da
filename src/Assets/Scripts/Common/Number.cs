/*
 * Renders a non-negative integer as a row of Digit prefab children, starting with defaultNumber in
 * Awake. SetNumber destroys the old children, then places one Digit per place from the ones digit
 * leftward, starting at an offset chosen by anchor. A call with isConstant true locks the value
 * against later calls.
 */
using UnityEngine;

public class Number : MonoBehaviour {
    /// <summary>
    /// Both center flags are 0, so CENTER is 0, and placement is decided by testing the TOP,
    /// BOTTOM, LEFT and RIGHT bits alone.
    /// </summary>
    public enum Anchor {
        CENTER = ANCHOR_HCENTER | ANCHOR_VCENTER,
        TOP = ANCHOR_TOP | ANCHOR_HCENTER,
        BOTTOM = ANCHOR_BOTTOM | ANCHOR_HCENTER,
        LEFT = ANCHOR_LEFT | ANCHOR_VCENTER,
        RIGHT = ANCHOR_RIGHT | ANCHOR_VCENTER,
        TOP_LEFT = ANCHOR_TOP | ANCHOR_LEFT,
        TOP_RIGHT = ANCHOR_TOP | ANCHOR_RIGHT,
        BOTTOM_LEFT = ANCHOR_BOTTOM | ANCHOR_LEFT,
        BOTTOM_RIGHT = ANCHOR_BOTTOM | ANCHOR_RIGHT
    }

    private const int ANCHOR_TOP = 1;
	private const int ANCHOR_BOTTOM = 2;
	private const int ANCHOR_LEFT = 4;
	private const int ANCHOR_RIGHT = 8;
    private const int ANCHOR_HCENTER = 0;
    private const int ANCHOR_VCENTER = 0;

    public int defaultNumber;
    public Digit digitPrefab;
    public Anchor anchor;
    public float digitSpacing;

    private int _currentNumber;
    public int currentNumber { get { return _currentNumber; } }

    private float _width;
    public float width { get { return _width; } }
    private float _height;
    public float height { get { return _height; } }
    private bool isConstant;

    private void Awake() {
        SetNumber( defaultNumber );
    }

    //Numbers begin from the most right.
    public void SetNumber( int number, int digitNum = 0, bool needCheckDifference = false, bool isConstant = false ) {
        // The field is only assigned at the end, so the call that passes isConstant true still
        // builds its digits.
        if ( this.isConstant ) {
            Debug.LogError( "This number object is defined as constant." );
            return;
        }
        if ( number < 0 ) {
            throw new System.ArgumentOutOfRangeException();
        }
        if ( needCheckDifference ) {
            if ( _currentNumber == number ) {
                return;
            }
        }
        _currentNumber = number;

        foreach ( Transform child in this.transform ) {
            Destroy( child.gameObject );
        }
        // 0 still yields one digit; digitNum only widens the count, padding with zeros, so 42 with
        // digitNum 4 shows 0042.
        int digit = number.ToString().Length;
        if ( digitNum > 0 ) {
            digit = Mathf.Max( digit, digitNum );
        }

        float sum = digitPrefab.width + digitSpacing;

        // Calclate HCenter
        float hPos;
        // hPos is the x of the ones digit. With width 10, spacing 2 and two digits (sum 12), LEFT
        // puts them at 14 and 2, RIGHT at -10 and -22, and center at 2 and -10.
        if ( ( anchor & Anchor.LEFT ) != 0 ) {
            hPos = -digitPrefab.width + sum * digit;
        }
        else if ( ( anchor & Anchor.RIGHT ) != 0 ) {
            hPos = -digitPrefab.width;
        }
        else {
            hPos = -digitPrefab.width + sum * digit / 2;
        }

        // Calclate VCenter
        float vPos;
        if ( ( anchor & Anchor.TOP ) != 0 ) {
            vPos = 0;
        }
        else if ( ( anchor & Anchor.BOTTOM ) != 0 ) {
            vPos = digitPrefab.height;
        }
        else {
            vPos = digitPrefab.height / 2f;
        }

        for ( int i = 0; i < digit; i++ ) {
            Digit newDigit = ( Digit )Instantiate( digitPrefab );
            newDigit.transform.parent = this.transform;
            newDigit.transform.localPosition = new Vector3( hPos - sum * i, vPos, 0 );
            newDigit.SetDigit( number % 10, isConstant );
            number /= 10;
        }
        // Excludes the spacing between digits.
        _width = digitPrefab.width * digit;
        _height = digitPrefab.height;

        this.isConstant = isConstant;
    }
}
