/*
 * Shows the zero-based level as level + 1 next to an experience gauge; SetInfo must be called
 * first to load dataManager, level and exp.
 */
using UnityEngine;

public class LevelPanel : MonoBehaviour {
    public Number levelNum;
    public Transform expGage;
    public Transform timerGage;

    private DataManager dataManager;
    private int level;
    private int exp;

    public void SetInfo( DataManager dataManager ) {
        this.dataManager = dataManager;
        level = dataManager.gameData.level;
        SetLevel( level );
        exp = dataManager.gameData.exp;
        SetExpGage( level, exp );
    }

    public bool AddExp( int addExp ) {
        bool levelUpFlg = false;
        LevelInfo levelInfo = dataManager.GetLevelInfo( level );
        exp += addExp;
        // Carries surplus over each level: at level 0 with exp2Next 100, exp 90 plus 30 becomes
        // level 1 with exp 20. At the last level (level + 1 equals GetMaxLevel), exp is clamped to
        // exp2Next - 1, which ends the loop.
        while ( exp >= levelInfo.exp2Next ) {
            if ( dataManager.GetMaxLevel() == ( level + 1 ) ) {
                exp = levelInfo.exp2Next - 1;
            }
            else {
                exp -= levelInfo.exp2Next;
                level++;
                SetLevel( level );
                levelUpFlg = true;
                levelInfo = dataManager.GetLevelInfo( level );
            }
        }
        SetExpGage( level, exp );
        return levelUpFlg;
    }
    private void SetLevel( int level ) {
        levelNum.SetNumber( level + 1 );
    }
    private void SetExpGage( int level, int exp ) {
        LevelInfo levelInfo = dataManager.GetLevelInfo( level );
        // The gauge is full at exp2Next - 1, the clamp value at the last level.
        expGage.localScale = new Vector3( ( float )exp / ( levelInfo.exp2Next - 1 ), 1, 1 );
    }
}
