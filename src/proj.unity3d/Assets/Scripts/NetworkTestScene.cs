using System;
using UnityEngine;

/**
 * NetworkTestシーン
 */
public class NetworkTestScene : AbstractScene, INetworkClient
{
	/**
	 * Constructor
	 */
	public NetworkTestScene()
	{
	}


	/**
	 * マネージャーにリクエストパケットの具体的な構造を依頼するイベントハンドラです。
	 */
	void INetworkClient.Write(int requestCommand,DataOutputStream dout)
	{
		
	}


	/**
	* マネージャーにレスポンスパケットの具体的な構造を依頼するイベントハンドラです。 
	 */
	bool INetworkClient.Read(int responseTag,DataInputStream din)
	{
		return false;		//はずれている
	}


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
