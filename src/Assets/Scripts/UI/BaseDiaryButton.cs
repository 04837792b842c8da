/*
 * Shows a diary number on both the on and off Number displays and toggles the new mark, skipping
 * any of the three that is unassigned.
 */
using UnityEngine;

public class BaseDiaryButton : MonoBehaviour
{
	public Number idOn;
	public Number idOff;
	
	public ButtonObject buttonObject;
	public Renderer newMark;
	
	public void SetInfo(int id, bool isNew)
	{
		if(idOn != null)
		{
			idOn.SetNumber(id, 3, true, true);
		}
		if(idOff != null)
		{
			idOff.SetNumber(id, 3, true, true);
		}
		if(newMark != null)
		{
			newMark.enabled = isNew;
		}
	}
}
