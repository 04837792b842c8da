/*
 * Lets the player type a numeric code. Tapping the button opens the number-pad keyboard seeded
 * with the current code, and Update checks the result once the keyboard reports done. Digit-only
 * input of up to 16 characters replaces the code and its label; anything else reports an Error to
 * registered handlers and keeps the old code.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class CodeInput : MonoBehaviour
{
	public enum Error
	{
		INVALID_CODE,
		TOO_LONG
	}
	
	public delegate void EventHandler(Error error);
	private event EventHandler eventHandler;
	
	public TextObject textObject;
	public ButtonObject buttonObject;
	
	TouchScreenKeyboard keyBoard;
	
	string _code;
	
	void Awake()
	{
		buttonObject.RegisterEventHandler(ButtonEventHandler);
		_code = string.Empty;
	}
	
	void Start()
	{
		// In the editor the code starts as a fixed 16-digit value instead of empty.
		if(Application.isEditor)
		{
			_code = "0000192667140713";
			textObject.SetText(_code);
		}
	}

	public string code
	{
		get
		{
			return _code;
		}
	}
	
	public void RegisterEventHandler(EventHandler eventHandler)
	{
		this.eventHandler += eventHandler;
	}
	
	void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent)
	{
		switch(touchEvent)
		{
		case ButtonObject.TouchEvent.ENDED:	// タッチボタン
			// TouchScreenKeyboardでコードを入力
			keyBoard = TouchScreenKeyboard.Open(_code, TouchScreenKeyboardType.NumberPad, false);
			// The button stays disabled until Update handles the finished keyboard, so a second
			// keyboard cannot be opened meanwhile.
			buttonObject.collider.enabled = false;
			break;
		}
	}
	
	void Update()
	{
		// コード入力結果にアクセス
		if(keyBoard != null)
		{
			if(keyBoard.done)
			{
				string code = keyBoard.text;
				
				System.Text.RegularExpressions.Regex regex = new Regex("^\\d*$");
				// The pattern also matches an empty string, so confirming with no input clears the
				// code.
				if(regex.IsMatch(code))
				{
					if(code.Length > 16)
					{
						eventHandler(Error.TOO_LONG);
					}
					else
					{
						textObject.SetText(code);
						_code = code;
					}
				}
				else
				{
					eventHandler(Error.INVALID_CODE);
				}
				keyBoard = null;
				buttonObject.collider.enabled = true;
			}
		}
	}
}
