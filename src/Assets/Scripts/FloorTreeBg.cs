/*
 * Builds a background from a numbered floor prefab and an optional tree prefab. Each is raised by
 * the offset from its DataManager entry and textured from an image file chosen through a lookup
 * table.
 */
using System;
using UnityEngine;

/**
 * フロアーツリー背景クラス.
 */
public class FloorTreeBg : MonoBehaviour
{
	/** フロアーのイメージ群IDテーブル */
	public static int[] FLOOR_IMAGE_ID_TABLE = new int[] { 0,1,2,3,4,5,8,9,10,11 };

	/** ツリーのイメージ群IDテーブル */
	public static int[] TREE_IMAGE_ID_TABLE = new int[] { 0,5,2,3,6,7,8,9 };
	public Transform floorParent;
	public Transform treeParent;

	/**
	 * 情報を設定します.
	 * @param dataManager データマネージャー
	 * @param floorId フロアーID
	 * @param treeId ツリーID
	 */
	public void SetInfo (DataManager dataManager, int floorId, int treeId)
	{
		GameObject floor = Utils.InstantiatePrefab ("Kits/Floor_" + floorId, floorParent);
		floor.transform.Translate (0, dataManager.GetFloorInfo (floorId).offsetY, 0);
		// The table maps the id to the file number, which is padded to two digits; floor id 6
		// reads entry 8 and loads "floor_08.img".
		floor.renderer.material.mainTexture = Utils.CreateTextureFromImgFile (String.Format ("floor_{0:D2}.img", FLOOR_IMAGE_ID_TABLE [floorId]));

		// A negative treeId means no tree is created; id 1 would load "tree_05.img" from entry 5.
		if (treeId >= 0) {
			GameObject tree = Utils.InstantiatePrefab ("Kits/Tree_" + treeId, treeParent);
			tree.transform.Translate (0, dataManager.GetTreeInfo (treeId).offsetY, 0);
			tree.renderer.material.mainTexture = Utils.CreateTextureFromImgFile (String.Format ("tree_{0:D2}.img", TREE_IMAGE_ID_TABLE [treeId]));
		}
	}
}
