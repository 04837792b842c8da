using System.Collections.Generic;

/**
 * しせつにっきのイベント情報です.
 * 位置は床が0〜9、木が10＋木の位置です。
 */
public class DiaryEventInfo {

	/** にっきID */
	private int _id;
	public int id { get { return _id; } }

	/** 新しく入手するにっきかどうか */
	private bool _isNew;
	public bool isNew { get { return _isNew; } }

	/** 変化するおやじの位置 */
	private List<int> changePositions;

	/** おやじが生まれる位置 */
	private List<int> creationPositions;

	/**
	 * コンストラクタ.
	 * @param id にっきID
	 * @param changePositions 変化するおやじの位置
	 * @param creationPositions おやじが生まれる位置
	 * @param isNew 新しく入手するにっきかどうか
	 */
	public DiaryEventInfo(int id, List<int> changePositions, List<int> creationPositions, bool isNew) {
		_id = id;
		this.changePositions = changePositions;
		this.creationPositions = creationPositions;
		_isNew = isNew;
	}

	/** 変化するおやじの数を取得します. */
	public int GetChangePositionNum() {
		return changePositions.Count;
	}

	/** 変化するおやじの位置を取得します. */
	public int GetChangePosition(int index) {
		return changePositions[index];
	}

	/** おやじが生まれる位置の数を取得します. */
	public int GetCreationPositionNum() {
		return creationPositions.Count;
	}

	/** おやじが生まれる位置を取得します. */
	public int GetCreationPosition(int index) {
		return creationPositions[index];
	}
}
