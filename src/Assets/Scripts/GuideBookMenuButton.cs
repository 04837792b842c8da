/*
 * Fills in a menu button's labels, completion display and new mark; the same name goes to the up
 * and over labels and their shadows.
 */
using UnityEngine;

/**
 * ガイドブックメニューボタンクラス.
 */
public class GuideBookMenuButton : MonoBehaviour
{
	public TextObject labelUp;
	public TextObject labelShadowUp;
	public TextObject labelOver;
	public TextObject labelShadowOver;
	public ButtonObject buttonObject;
	public Number parcentage;
	public Renderer unit;
	public Renderer completeMark;
	public Renderer newMark;

	/**
	 * 情報を設定します.
	 * @param name　名前
	 * @param parcentage パーセンテージ
	 */
	public void SetInfo (string name, int parcentage, bool isNew)
	{
		// 名前を設定する
		if (name != null) {
			labelUp.SetText (name);
			labelShadowUp.SetText (name);
			labelOver.SetText (name);
			labelShadowOver.SetText (name);
		}

		// パーセンテージ設定する
		if (parcentage == 100) {
			completeMark.enabled = true;
			Utils.SetRenderersEnabled (this.parcentage.transform, false);
			unit.enabled = false;
		} else {
			this.parcentage.SetNumber (parcentage);
		}

		// 新規マークを設定する
		newMark.enabled = isNew;
	}
}
