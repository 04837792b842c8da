/**
 * 待ち可能インターフェース
 */
public interface IWaitable {

	/**
	 * 待機中か
	 *
	 * @return	true..待機中		false..待機中でない
	 */
	bool IsWaiting();

}
