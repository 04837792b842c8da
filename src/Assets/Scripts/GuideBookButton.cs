/*
 * Guide book entry button that shows a character's animated figure with an optional shadow over a
 * floor, tree or locked background. While locked, the figure is darkened every frame. The figure
 * is drawn at half the scale used by the detail view.
 */
using System;

using UnityEngine;

/**
 * ガイドブックボタンクラス.
 */
public class GuideBookButton : MonoBehaviour
{
	private const float OYAJI_SCALE = 0.5f;
	public GameObject floorBgPrefab;
	public GameObject treeBgPrefab;
	public GameObject lockedBgPrefab;
	public GameObject shadowPrefab;
	public ButtonObject buttonObject;
	public Transform bgParent;
	public Transform oyajiParent;
	private SmoothMoves.BoneAnimation boneAnimation;
	private bool isLocked;

	/**
	 * 情報を設定します.
	 * @param oyajiInfo おやじ情報
	 * @param isLocked ロックされているかどうか
	 */
	public void SetInfo (OyajiInfo oyajiInfo, bool isLocked)
	{
		// ロックされているかどうか
		this.isLocked = isLocked;

		// おやじビューを初期化する
		if (oyajiInfo.isLocal) {
			// isLocal picks which resource folder the prefab is loaded from; the id selects the
			// prefab within it.
			boneAnimation = Utils.InstantiatePrefabComponent<SmoothMoves.BoneAnimation> ("Oyajis/Oyaji_" + oyajiInfo.id);
		} else {
			boneAnimation = Utils.InstantiatePrefabComponent<SmoothMoves.BoneAnimation> ("Oyajis2/Oyaji_" + oyajiInfo.id);
		}
		boneAnimation.Play (oyajiInfo.guideAnimeName);
		boneAnimation.transform.parent = oyajiParent;
		// Placed at z -1, while the shadow below is placed at z 0.
		boneAnimation.transform.localPosition = new Vector3 (oyajiInfo.guideDetailOffsetX, oyajiInfo.guideDetailOffsetY, -1);

		// シャドウが必要な場合は出す
		if (!isLocked && oyajiInfo.isShadow) {
			GameObject shadow = UnityEngine.Object.Instantiate(shadowPrefab) as GameObject;
			shadow.transform.parent = oyajiParent;
			shadow.transform.localPosition = new Vector3 (oyajiInfo.guideDetailOffsetX + oyajiInfo.shadowOffsetX, oyajiInfo.guideDetailOffsetY + oyajiInfo.shadowOffsetY, 0);
			shadow.transform.localScale = new Vector3 (oyajiInfo.shadowScaleX, oyajiInfo.shadowScaleY, 1);
		}

		// フロアツリー背景をつける
		if(isLocked){
			Utils.InstantiatePrefab (lockedBgPrefab, bgParent);
		}else if (oyajiInfo.positionType == 0) {
			Utils.InstantiatePrefab (floorBgPrefab, bgParent);
		} else {
			Utils.InstantiatePrefab (treeBgPrefab, bgParent);
		}

		// おやじの大きさを調整する
		oyajiParent.localScale = new Vector3 (oyajiInfo.guideDetailScale * OYAJI_SCALE, oyajiInfo.guideDetailScale * OYAJI_SCALE, 1);
	}

	/**
	 * 更新を行います.
	 */
	private void Update ()
	{
		// Sets a black tint with 0.5 alpha on the figure's material every frame while locked. This
		// relies on SetInfo having created boneAnimation.
		if(isLocked){
			SkinnedMeshRenderer renderer = boneAnimation.GetComponent<SkinnedMeshRenderer> ();
			renderer.material.SetColor ("_TintColor", new Color (0, 0, 0, 0.5f));
		}
	}
}
