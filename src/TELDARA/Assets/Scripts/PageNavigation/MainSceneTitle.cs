/*
 * Shows the current count over the cage size, in red when the count equals cageSizeNum and in
 * green otherwise, hiding the renderers of the unused pair. SetInfo sets the size before
 * SetCurrentNum is called.
 */
using UnityEngine;

public class MainSceneTitle : MonoBehaviour {
    public Number greenCurrentNum;
    public Number greenCageSize;
    public Number redCurrentNum;
    public Number redCageSize;
    public Renderer greenSlash;
    public Renderer redSlash;

    private int cageSizeNum;

    public void SetInfo( int cageSizeNum ) {
        this.cageSizeNum = cageSizeNum;
    }
    public void SetCurrentNum( int num ) {
        // With cage size 5, num 5 shows red 5/5, while num 3 shows green 3/5.
        if ( num == cageSizeNum ) {
            Utils.SetRenderersEnabled( greenCurrentNum.transform, false );
            Utils.SetRenderersEnabled( greenCageSize.transform, false );
            greenSlash.enabled = false;
            redCurrentNum.SetNumber( num );
            redCageSize.SetNumber( cageSizeNum );
            redSlash.enabled = true;
        }
        else {
            Utils.SetRenderersEnabled( redCurrentNum.transform, false );
            Utils.SetRenderersEnabled( redCageSize.transform, false );
            redSlash.enabled = false;
            greenCurrentNum.SetNumber( num );
            greenCageSize.SetNumber( cageSizeNum );
            greenSlash.enabled = true;
        }
    }
}
