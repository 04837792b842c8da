/**
 * 通信を行うクラスのインターフェース
 * <p>
 * このインターフェースを継承し、インスタンスをNetworkClientに与えることで通信プロトコルの送受信が行われる。
 * 引数にはDataOutputStreamとDataInputStreamが与えられ、読み書きのメソッドはjava.io.と同じ名前を持つ。
 * </p>
 */
public interface INetworkClient {

	/**
	 * 書き込み
	 *
	 * @param	request	リクエストプロトコル
	 * @param	dout	打ち込みストリーム
	 */
	void Write( int requestCommand, DataOutputStream dout );

	/**
	 * 読み込み
	 *
	 * @param	res レスポンスプロトコル
	 * @param	din     読み込みストリーム
	 */
	bool Read( int responseTag, DataInputStream dout );
}
