/**
 * 待機タイマー
 */
public class WaitTimer : IWaitable {

	/**
	 * メンバ
	 */
	float timer;
	float wait;

	/**
	 * コンストラクタ
	 *
	 * @param	wait	待機時間(秒)
	 */
	public WaitTimer( float wait ) {

		// 待機時間を設定する
		this.wait = (float)wait;

		// タイマを開始する
		timer = UnityEngine.Time.time;
	}	

	/**
	 * 待機中か
	 *
	 * @param	getter	なし
	 * @return	true:待機中false:待機終了中
	 */
	bool IWaitable.IsWaiting() {

		// 待機時間内なら待機中
		if( UnityEngine.Time.time - timer < wait ) return true;

		// 待機時間を0に設定する
		wait = 0f;

		// 待機停止中
		return false;
	}
}
