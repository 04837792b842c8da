/*
 * Runs a sound test. Init saves the camera background color, sets it to gray and fills one list of
 * BGM and jingle ids and one list of SE and voice ids. Dispose clears both lists and restores the
 * color. Proc stops all sounds in INIT, then stays in MAIN, which does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * サウンドテストシーン
 */
public class SoundTestScene : AbstractScene
{
	//状態
	private enum State
	{
		INIT,
		MAIN,
	}

	//カメラ設定
	private Color backgroundColor;
	/// <summary>
	/// The order of the Add calls in Init fixes each id's position in these lists.
	/// </summary>
	private List<BgmJglId> bgmJglList;
	private List<SeVoId> seVoList;
	private int bgmJglIndex;
	private int seVoIndex;
	private int seIndex;
	private int voIndex;

	/**
	 * Constructor
	 */
	public SoundTestScene()
	{
	}


	/**
	 * 初期化
	 * @see AbstractScene#Init()
	 */
	protected override void Init()
	{
		//カメラ設定
		this.backgroundColor = Camera.main.backgroundColor;
		Camera.main.backgroundColor = Color.gray;

		//テスト用ボタン
		bgmJglList = new List<BgmJglId>();
		bgmJglList.Add(BgmJglId.BGM_MAIN);
		bgmJglList.Add(BgmJglId.BGM_DARK);
		bgmJglList.Add(BgmJglId.JGL_LEVELUP);
		bgmJglList.Add(BgmJglId.JGL_BOOK);
		bgmJglList.Add(BgmJglId.JGL_QUEST);
		bgmJglList.Add(BgmJglId.JGL_CLEAR);
		bgmJglList.Add(BgmJglId.JGL_UNLOCK);
		seVoList = new List<SeVoId>();
		seVoList.Add(SeVoId.SE_DECIDE);
		seVoList.Add(SeVoId.SE_NEXT);
		seVoList.Add(SeVoId.SE_BACK);
		seVoList.Add(SeVoId.SE_OK);
		seVoList.Add(SeVoId.SE_OPEN);
		seVoList.Add(SeVoId.SE_CLOSE);
		seVoList.Add(SeVoId.SE_NG);
		seVoList.Add(SeVoId.SE_WHISTLE);
		seVoList.Add(SeVoId.SE_POINT);
		seVoList.Add(SeVoId.SE_EVENT);
		seVoList.Add(SeVoId.SE_DEAD_1);
		seVoList.Add(SeVoId.VO_OYAJI1_1);
		seVoList.Add(SeVoId.VO_OYAJI2_1);
		seVoList.Add(SeVoId.VO_OYAJI3_1);
		seVoList.Add(SeVoId.VO_OYAJI4_1);

		//次の処理
		SetNextState(State.INIT);
	}


	/**
	 * 終了
	 * @see AbstractScene#Dispose()
	 */
	protected override void Dispose()
	{
		seVoList.Clear();
		bgmJglList.Clear();
		// Restores the color that Init saved before setting it to gray.
		Camera.main.backgroundColor = this.backgroundColor;
	}


	/**
	 * 制御
	 * @param state 状態
	 * @see AbstractScene#Proc(int)
	 */
	protected override void Proc(Enum state)
	{
		switch ((State)state)
		{
			case State.INIT:

				//音を止める
				soundManager.StopAll();

				//次の処理に移る
				SetNextState(State.MAIN);

				// INIT is set only by Init and falls through to MAIN in the same call, so StopAll
				// runs once per scene.
				goto case State.MAIN;

			case State.MAIN:

				break;

		}

	}

}
