/*
 * Shows one decimal digit by enabling only the renderer at that index; when isConstant is true,
 * the other renderers are destroyed so the digit cannot change.
 */
using UnityEngine;

public class Digit : MonoBehaviour {
    public int width;
    public int height;
    //0-9
    public Renderer[] digitRenderers = new Renderer[ 10 ];

    public void SetDigit( int digit, bool isConstant ) {
        for ( int i = 0; i < digitRenderers.Length; i++ ) {
            digitRenderers[ i ].enabled = ( i == digit );
            // If digit is constant, other numbers are deleted
            if ( ( i != digit ) && isConstant ) {
                Utils.Destroy( digitRenderers[ i ] );
            }
        }
    }
}
