/*
 * Extends the base diary button with a title written to four text objects, a label prefab picked
 * by levelType and a row of five stars.
 */
using UnityEngine;

public class DiaryButton : BaseDiaryButton
{
	public GameObject[] levelLabelPrefabs;
	
	public GameObject levelStarOnPrefab;
	public GameObject levelStarOffPrefab;
	
	public TextObject titleOn;
	public TextObject titleOff;
	
	public TextObject titleShadowOn;
	public TextObject titleShadowOff;
	
	public Transform levelLabelParent;
	public Transform[] levelParents;
	
	public void SetInfo(int id, string title, int levelType, int level, bool isNew)
	{
		SetInfo(id, isNew);

		titleOn.SetText(title);
		titleOff.SetText(title);
		titleShadowOn.SetText(title);
		titleShadowOff.SetText(title);

		Utils.InstantiatePrefab(levelLabelPrefabs[levelType], levelLabelParent);
		// The first level slots get lit stars, so level 3 gives three on and two off; levelParents
		// needs at least five entries.
		for(int i = 0; i < 5; i++)
		{
			Utils.InstantiatePrefab(i < level ? levelStarOnPrefab : levelStarOffPrefab, levelParents[i]);
		}
	}
}
