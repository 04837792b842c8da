/*
 * Fills up to ten slots of a diary list page with buttons built from one of three prefabs, chosen
 * by each diary's state. A release on any of them becomes an event carrying that diary's id. Awake
 * must run before SetInfo, because it creates the slot arrays.
 */
using UnityEngine;

public class DiaryPage : MonoBehaviour
{
	public delegate void EventHandler(int id);
	private event EventHandler eventHandler;
	
	public const int ITEM_NUM	= 10;
	
	public GameObject buttonPrefab;
	public GameObject hintButtonPrefab;
	public GameObject lockedButtonPrefab;
	
	public Transform[] itemParents;
	
	BaseDiaryButton[] buttons;
	ButtonObject[] buttonObjects;
	
	public void SetInfo(DataManager dataManager, int pageNo)
	{
		GameData record = dataManager.gameData;
		
		for(int i = 0; i < buttonObjects.Length; i++)
		{
			// Slot i of page pageNo shows entry i + pageNo * 10, so page 2 slot 3 is entry 23,
			// displayed as 24; slots past the end of the index table stay empty.
			int idIndex = i + pageNo * buttonObjects.Length;
			int[] indexTable = dataManager.GetDiaryIndexTable();

			if(idIndex < indexTable.Length)
			{
				int id = indexTable[idIndex];

				int state = record.GetDiaryState(id);
				
				// States 0 and 1 get the locked button with no new mark, and 2 and 3 get the hint
				// button, with a new mark only for 2. Any other state gets the full button, with a
				// new mark only for 4.
				if(state == 0 || state == 1)
				{
					buttons[i] = Utils.InstantiatePrefabComponent<BaseDiaryButton>(lockedButtonPrefab, itemParents[i]);
					buttons[i].SetInfo(idIndex + 1, false);
					buttonObjects[i] = buttons[i].buttonObject;
				}
				else if(state == 2 || state == 3)
				{	
					buttons[i] = Utils.InstantiatePrefabComponent<BaseDiaryButton>(hintButtonPrefab, itemParents[i]);
					buttons[i].SetInfo(idIndex + 1, state == 2);
					buttonObjects[i] = buttons[i].buttonObject;
				}
				else
				{
					DiaryInfo diaryInfo = dataManager.GetDiaryInfo(id);
					buttons[i] = Utils.InstantiatePrefabComponent<DiaryButton>(buttonPrefab, itemParents[i]);
					((DiaryButton)buttons[i]).SetInfo(idIndex + 1, diaryInfo.title, diaryInfo.rankType, diaryInfo.rank, state == 4);
					buttonObjects[i] = buttons[i].buttonObject;
				}
				
				// The id stored here is the diary id taken from the table, not the slot or entry
				// number.
				buttonObjects[i].id = id;
				buttonObjects[i].RegisterEventHandler(ButtonEventHandler);
			}
		}
	}

	void Awake()
	{
		buttons = new BaseDiaryButton[ITEM_NUM];
		buttonObjects = new ButtonObject[ITEM_NUM];
	}

	public void RegisterEventHandler(EventHandler eventHandler)
	{
		this.eventHandler += eventHandler;
	}
	
	void ButtonEventHandler(ButtonObject button, ButtonObject.TouchEvent touchEvent)
	{
		switch(touchEvent)
		{
		case ButtonObject.TouchEvent.ENDED:
			eventHandler(button.id);
			break;
		}
	}
	
	public void SetCollidersEnabled(bool enabled)
	{
		foreach(ButtonObject buttonObject in buttonObjects)
		{
			if(buttonObject != null)
			{
				buttonObject.collider.enabled = enabled;
			}
		}
	}
	
	public int GetNewMarkIndex(int id)
	{
		for(int i = 0; i < buttonObjects.Length; i++)
		{
			if(buttonObjects[i] != null && buttonObjects[i].id == id)
			{
				return i;
			}
		}
		// Returns -1 when no filled slot has that id.
		return -1;
	}

	public void SetNewMarkFlg(int index, bool enabled)
	{
		buttons[index].newMark.enabled = enabled;
	}
}
