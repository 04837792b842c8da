using System;
using UnityEngine;

/**
 * デバッグ用シーン
 */
public class DebugScene : AbstractScene
{
	/**
	 * 初期化
	 * @see AbstractScene#Init()
	 */
	protected override void Init()
	{
	}


	/**
	 * 終了
	 * @see AbstractScene#Dispose()
	 */
	protected override void Dispose()
	{
	}


	/**
	 * 制御
	 * @param state 状態
	 * @see AbstractScene#Proc(int)
	 */
	protected override void Proc(Enum state)
	{
	}

}
