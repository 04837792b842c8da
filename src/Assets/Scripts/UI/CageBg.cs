/*
 * Instantiates the cage prefab for id under cageParent, raises it by that cage's offsetY and
 * replaces its texture with an image file chosen through CAGE_IMAGE_ID_TABLE. For example, id 1
 * maps to 3, giving cage_03.img, and id must be 0 to 5 to index the table.
 */
using UnityEngine;

public class CageBg : MonoBehaviour
{
	public static int[] CAGE_IMAGE_ID_TABLE = new int[]{ 0, 3, 1, 4, 5, 2 };

	public Transform cageParent;
	
	public void SetInfo(DataManager dataManager, int id)
	{
		CageInfo cageInfo = dataManager.GetCageInfo(id);
		GameObject cageBg = Utils.InstantiatePrefab("Kits/Cage_" + id, cageParent);
		cageBg.transform.Translate(0, cageInfo.offsetY, 0);
		
		cageBg.renderer.material.mainTexture = Utils.CreateTextureFromImgFile(string.Format("cage_{0:D2}.img", CAGE_IMAGE_ID_TABLE[id]));
	}
}
