using System;
using UnityEngine;

/**
 * ダウンロードアセットを解凍する
 */
public class DecompressTestScene : AbstractScene
{
	/**
	 * 初期化処理を行います。
	 */
	protected override void Init()
	{
	}


	/**
	 * 終了処理を行います。
	 */
	protected override void Dispose()
	{
	}


	/**
	 * 制御処理を行います。
	 */
	protected override void Proc(Enum state)
	{
	}
}
