/*
 * Fills in the error number, makes the number and message texts visible, and creates a new button
 * under buttonParent.
 */
using UnityEngine;

/**
 * エラーダイアログクラス.
 */
public class ErrorDialog : MonoBehaviour
{
	public GameObject buttonPrefab;
	public Transform buttonParent;
	public TextObject errorNo;
	public TextObject message;
	public ButtonObject button;

	/**
	 * エラーを設定します.
	 * @param errorNo エラー番号
	 */
	public void SetError(int errorNo){
		// Concatenating with an empty string converts the int to text, so 42 becomes "42".
		this.errorNo.SetText(string.Empty + errorNo);
		this.errorNo.enabled = true;
		this.message.enabled = true;
		// Replaces whatever was assigned to button, and each call creates another instance.
		button = Utils.InstantiatePrefabComponent<ButtonObject>(buttonPrefab, buttonParent);
	}
}
