/*
 * Places a cursor and a touch button at each enabled floor and tree position, both stored by
 * position index, and reports touches on them to registered listeners. Awake must create the four
 * ten-slot arrays before SetInfo fills them. SetInfo reads each position from OyajiPositionInfo
 * and wires every button to the floor or tree handler. When a button gets an accepted touch, its
 * cursor and button go to Utils.Destroy and the listeners receive the position type, index and
 * touch event.
 */
using UnityEngine;

/// <summary>
/// こんだてカーソルの管理
/// </summary>
public class OyajiCursorManager : MonoBehaviour
{
	public enum PositionType
	{
		FLOOR,
		TREE,
	}
	/// <summary>
	/// Receives whether the touched spot was floor or tree, its index in that group, and the touch
	/// event that triggered it.
	/// </summary>
	public delegate void EventHandler(PositionType positionType, int position, ButtonObject.TouchEvent touchEvent);
	private event EventHandler eventHandler = null;

	/// <summary>
	/// 「こんだてカーソル」のPrefab
	/// </summary>
	public GameObject cursorPrefab = null;
	/// <summary>
	/// 「こんだてカーソル」配置ボタンのprefab
	/// </summary>
	public GameObject buttonPrefab = null;
	/// <summary>
	/// 点滅アニメーションコントロール
	/// </summary>
	public AlphaBlinkAnimation alphaBlinkAnimation = null;
	/// <summary>
	/// カーソル親
	/// </summary>
	public Transform rendererParent = null;

	/// <summary>
	/// 配置したカーソル
	/// </summary>
	private GameObject[] floorRenderers;
	private GameObject[] treeRenderers;
	/// <summary>
	/// 配置ボタン
	/// </summary>
	private ButtonObject[] floorButtons;
	private ButtonObject[] treeButtons;
	/// <summary>
	/// スワイプモードかどうか
	/// </summary>
	private bool isSwipeMode;



	private void Awake()
	{
		// Each group holds ten slots, so every index in the enabled arrays passed to SetInfo must
		// be 0 to 9, or SetInfo throws.
		floorRenderers = new GameObject[10];
		treeRenderers = new GameObject[10];
		floorButtons = new ButtonObject[10];
		treeButtons = new ButtonObject[10];
	}

	public void SetInfo(OyajiPositionInfo oyajiPositionInfo, int[] enabledFloorPositions, int[] enabledTreePositions, bool isSwipeMode)
	{
		// 床
		if (enabledFloorPositions != null)
		{
			for (int i = 0; i < enabledFloorPositions.Length; i++)
			{
				int floorIndex = enabledFloorPositions[i];
				// Translate moves the new instance by this vector from where it was instantiated,
				// rather than setting an absolute position.
				Vector3 floorPosition = oyajiPositionInfo.GetFloorPosition(floorIndex);
				floorRenderers[floorIndex] = Utils.InstantiatePrefab(cursorPrefab, rendererParent);
				floorRenderers[floorIndex].transform.Translate(floorPosition);

				floorButtons[floorIndex] = Utils.InstantiatePrefabComponent<ButtonObject>(buttonPrefab, transform);
				floorButtons[floorIndex].transform.Translate(floorPosition);
				// The id lets the shared handler map a touch back to its slot; for example, a
				// touch on the button at index 3 clears floorRenderers[3] and floorButtons[3].
				floorButtons[floorIndex].id = floorIndex;
				floorButtons[floorIndex].RegisterEventHandler(FloorButtonEventHandler);
			}
		}
		// 木
		if (enabledTreePositions != null)
		{
			for (int i = 0; i < enabledTreePositions.Length; i++)
			{
				int treeIndex = enabledTreePositions[i];
				Vector3 treePosition = oyajiPositionInfo.GetTreePosition(treeIndex);
				treeRenderers[treeIndex] = Utils.InstantiatePrefab(cursorPrefab, rendererParent);
				treeRenderers[treeIndex].transform.Translate(treePosition);

				treeButtons[treeIndex] = Utils.InstantiatePrefabComponent<ButtonObject>(buttonPrefab, transform);
				treeButtons[treeIndex].transform.Translate(treePosition);
				treeButtons[treeIndex].id = treeIndex;
				treeButtons[treeIndex].RegisterEventHandler(TreeButtonEventHandler);
			}
		}
		// Colliders under this object start disabled, including the buttons just created.
		Utils.SetCollidersEnabled(transform, false);
		this.isSwipeMode = isSwipeMode;
	}

	/// <summary>
	/// カーソルがクリックされた時のイベントハンドラ登録
	/// </summary>
	/// <param name="eventHandler"></param>
	public void RegisterEventHandler(EventHandler eventHandler)
	{
		// Uses multicast +=, so a handler registered twice is called twice per touch.
		this.eventHandler += eventHandler;
	}

	private void FloorButtonEventHandler(ButtonObject button, ButtonObject.TouchEvent touchEvent)
	{
		// In swipe mode, a touch that begins on a button or is dragged over it claims the spot.
		if (isSwipeMode)
		{
			switch (touchEvent)
			{
				case ButtonObject.TouchEvent.BEGAN:
				case ButtonObject.TouchEvent.OVER:
					{
						int position = button.id;
						Utils.Destroy(floorRenderers[position]);
						Utils.Destroy(floorButtons[position]);
						// Listeners are notified after the cursor and button for that index are
						// handed to Utils.Destroy.
						eventHandler(PositionType.FLOOR, position, touchEvent);
					}
					break;
			}
		}
		else
		{
			// Without swipe mode, only a touch that ends on the button counts, as in a tap.
			switch (touchEvent)
			{
				case ButtonObject.TouchEvent.ENDED:
					{
						int position = button.id;
						Utils.Destroy(floorRenderers[position]);
						Utils.Destroy(floorButtons[position]);
						eventHandler(PositionType.FLOOR, position, touchEvent);
					}
					break;
			}
		}
	}

	/// <summary>
	/// Same rules as FloorButtonEventHandler, applied to the tree arrays and reported as TREE.
	/// </summary>
	private void TreeButtonEventHandler(ButtonObject button, ButtonObject.TouchEvent touchEvent)
	{
		if (isSwipeMode)
		{
			switch (touchEvent)
			{
				case ButtonObject.TouchEvent.BEGAN:
				case ButtonObject.TouchEvent.OVER:
					{
						int position = button.id;
						Utils.Destroy(treeRenderers[position]);
						Utils.Destroy(treeButtons[position]);
						eventHandler(PositionType.TREE, position, touchEvent);
					}
					break;
			}
		}
		else
		{
			switch (touchEvent)
			{
				case ButtonObject.TouchEvent.ENDED:
					{
						int position = button.id;
						Utils.Destroy(treeRenderers[position]);
						Utils.Destroy(treeButtons[position]);
						eventHandler(PositionType.TREE, position, touchEvent);
					}
					break;
			}
		}
	}
}
