/*
 * Places a bonus object and a touch button at numbered floor or tree slots and reports button
 * releases to registered listeners. SetInfo must supply the position source before any
 * SetFloorDropBonus or SetTreeDropBonus call, since both read slot offsets from it. Each slot
 * keeps its bonus object and button in parallel arrays, so DestroyFloorDropBonus or
 * DestroyTreeDropBonus can remove both by the same index. The buttons' release events pass through
 * FloorButtonEventHandler or TreeButtonEventHandler, which add the slot kind and the button's id
 * before calling the shared delegate.
 */
using UnityEngine;
using System;

/**
 * ドロップボーナスマネージャクラス.
 */
public class DropBonusManager : MonoBehaviour
{
	/// <summary>
	/// Added only to the bonus object's y. For a slot offset of (10, 20, 0) the bonus sits at local
	/// (10, 58.5, 0), while its button is moved by just (10, 20, 0).
	/// </summary>
	private const float POSITION_OFFSET_Y = 38.5f;
	public GameObject dropBonusPrefab;
	public GameObject buttonPrefab;
	private OyajiPositionInfo oyajiPositionInfo;
	/// <summary>
	/// The four slot arrays are indexed by position and sized to 10 in Awake, so valid positions
	/// are 0 to 9 for both floor and tree.
	/// </summary>
	private GameObject[] floorDropBonuses;
	private ButtonObject[] floorButtons;
	private GameObject[] treeDropBonuses;
	private ButtonObject[] treeButtons;
	/// <summary>
	/// Multicast delegate built up by RegisterEventHandler and invoked by both button handlers.
	/// </summary>
	private EventHandler eventHandler;

	/**
	 * 位置の種類.
	 */
	public enum PositionType
	{
		/** フロア */
		FLOOR,

		/** ツリー */
		TREE
	}

	/**
	 * 初期化を行います.
	 */
	private void Awake()
	{
		floorDropBonuses = new GameObject[10];
		treeDropBonuses = new GameObject[10];
		floorButtons = new ButtonObject[10];
		treeButtons = new ButtonObject[10];
	}

	/**
	 * 位置情報を設定します.
	 * @param oyajiPositionInfo 位置情報
	 */
	public void SetInfo (OyajiPositionInfo oyajiPositionInfo)
	{
		this.oyajiPositionInfo = oyajiPositionInfo;
	}

	/**
	 * フロアのドロップボーナスを設定します.
	 * @param position 位置
	 * @param buttonColliderEnabled ボタンの当たり判定
	 */
	public void SetFloorDropBonus (int position, bool buttonColliderEnabled)
	{
		// Reads oyajiPositionInfo, so SetInfo must have run first.
		Vector3 offset = oyajiPositionInfo.GetFloorPosition (position);

		floorDropBonuses [position] = Utils.InstantiatePrefab (dropBonusPrefab, transform);
		floorDropBonuses [position].transform.localPosition = new Vector3 (offset.x, offset.y + POSITION_OFFSET_Y, offset.z);

		floorButtons [position] = Utils.InstantiatePrefabComponent<ButtonObject> (buttonPrefab, transform);
		// Translate moves the button relative to where the prefab was placed, along its own axes,
		// rather than setting its position outright.
		floorButtons [position].transform.Translate (offset);
		// The id is the only link from a pressed button back to its slot; the handlers pass it on
		// as the position argument.
		floorButtons [position].id = position;
		floorButtons [position].RegisterEventHandler (FloorButtonEventHandler);
		floorButtons [position].collider.enabled = buttonColliderEnabled;
	}

	/**
	 * ツリーのドロップボーナスを設定します.
	 * @param position 位置
	 * @param buttonColliderEnabled ボタンの当たり判定
	 */
	public void SetTreeDropBonus (int position, bool buttonColliderEnabled)
	{
		Vector3 offset = oyajiPositionInfo.GetTreePosition (position);

		treeDropBonuses [position] = Utils.InstantiatePrefab (dropBonusPrefab, transform);
		treeDropBonuses [position].transform.localPosition = new Vector3 (offset.x, offset.y + POSITION_OFFSET_Y, offset.z);

		treeButtons [position] = Utils.InstantiatePrefabComponent<ButtonObject> (buttonPrefab, transform);
		treeButtons [position].transform.Translate (offset);
		treeButtons [position].id = position;
		treeButtons [position].RegisterEventHandler (TreeButtonEventHandler);
		treeButtons [position].collider.enabled = buttonColliderEnabled;
	}

	/**
	 * 指定のフロアのドロップボーナスを破棄します.
	 * @param position 位置
	 */
	public void DestroyFloorDropBonus (int position)
	{
		// The array slots still hold their references afterwards; the next SetFloorDropBonus for
		// this position overwrites them.
		Utils.Destroy (floorDropBonuses [position]);
		Utils.Destroy (floorButtons [position]);
	}

	/**
	 * 指定のツリーのドロップボーナスを破棄します.
	 * @param position 位置
	 */
	public void DestroyTreeDropBonus (int position)
	{
		Utils.Destroy (treeDropBonuses [position]);
		Utils.Destroy (treeButtons [position]);
	}

	/**
	 * イベントハンドラを登録します.
	 * @param eventHandler イベントハンドラ
	 */
	public void RegisterEventHandler (EventHandler eventHandler)
	{
		// Uses += so every registered handler is kept and called in turn.
		this.eventHandler += eventHandler;
	}

	/**
	 * フロアーのボタンで呼び出されるイベントハンドラです.
	 * @param button ボタン
	 * @param touchEvent タッチイベント
	 */
	private void FloorButtonEventHandler (ButtonObject button, ButtonObject.TouchEvent touchEvent)
	{
		// Only ENDED is forwarded; every other touch event is dropped. The delegate is called
		// directly, so a handler must be registered before any button can be released.
		switch (touchEvent) {
		case ButtonObject.TouchEvent.ENDED:

			eventHandler (PositionType.FLOOR, button.id, touchEvent);
			break;
		}
	}

	/**
	 * ツリーのボタンで呼び出されるイベントハンドラです.
	 * @param button ボタン
	 * @param touchEvent タッチイベント
	 */
	private void TreeButtonEventHandler (ButtonObject button, ButtonObject.TouchEvent touchEvent)
	{
		switch (touchEvent) {
		case ButtonObject.TouchEvent.ENDED:

			eventHandler (PositionType.TREE, button.id, touchEvent);
			break;
		}
	}

	/**
	 * イベントハンドラです.
	 * @param positionType 位置の種類
	 * @param position 位置
	 * @param touchEvent タッチイベント
	 */
	public delegate void EventHandler (PositionType positionType, int position, ButtonObject.TouchEvent touchEvent);
}
