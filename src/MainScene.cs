/*
 * Part of the main scene: it turns the saved game state in gameData and the master tables in
 * dataManager into events, unlocks and item-slot changes. CheckDiaryEvent scans the grown
 * occupants of the floor and tree positions and fills a queue with diary events.
 * CreateCurrentDiaryEventInfoList then drains that queue one batch at a time, and the Z, shadow
 * and UI helpers move the affected objects. The quest, hint and package builders test trigger
 * lists against the same counters that IncreaseCollectNum and AddExp update. The remaining helpers
 * read and write the six item slots and the item stock and use counts.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;

public partial class MainScene : AbstractScene, INetworkClient {

	/// <summary>
	/// Fills diaryEventQueue with events whose triggers hold and whose required occupants are
	/// present and have stayed long enough. Floor positions keep their number and tree positions
	/// get 10 added, so floor 3 is id 3 and tree 3 is id 13. The caller's two cancelable lists are
	/// changed here: a cancelable position used by an event is removed from them.
	/// </summary>
	private void CheckDiaryEvent(Queue<DiaryEventInfo> diaryEventQueue, List<int> cancelableFloorPositionList, List<int> cancelableTreePositionList, long currentTime, SupplementInfo growthSupplementInfo) {
		List<int> positionIdList = new List<int>();
		List<int> adultFloorPositionList = gameData.GetAdultFloorPositionList();
		foreach(int position in adultFloorPositionList) {
			positionIdList.Add(position);
		}
		List<int> adultTreePositionList = gameData.GetAdultTreePositionList();
		foreach(int position in adultTreePositionList) {
			positionIdList.Add(10 + position);
		}
		// The putable lists also take in the cancelable positions, so a spot an event frees can
		// count as free room.
		List<int> putableFloorPositionList = gameData.GetPutableFloorPositionList(cageInfo.floorSize);
		putableFloorPositionList.AddRange(cancelableFloorPositionList);
		List<int> putableTreePositionList = gameData.GetPutableTreePositionList(GetTreeSize());
		putableTreePositionList.AddRange(cancelableTreePositionList);
		int[] orderTable = dataManager.GetDiaryPriorityTable();
		// The priority table is walked from its last entry to its first, so later entries claim
		// occupants first; once every occupied position has been claimed, the scan stops.
		for(int i = orderTable.Length - 1; i >= 0; i--) {
			if(positionIdList.Count == 0) {
				break;
			}
			int id = orderTable[i];
			DiaryInfo diaryInfo = dataManager.GetDiaryInfo(id);
			// Skipped when the flag is set and the diary needs a stay time, or when it is manual,
			// or when it is one-shot and already unlocked.
			if(gameData.skipStayTimeDiaryEventFlg && diaryInfo.stayTime > 0) {
				continue;
			}
			if(diaryInfo.isManual) {
				continue;
			}
			if(diaryInfo.isOneShot && gameData.IsUnlockedDiary(id)) {
				continue;
			}
			DiaryInfo.EventTrigger[] triggers = diaryInfo.GetEventTriggers();
			bool isMet = true;
			// Every trigger must pass; the first failing one ends the check. Trigger types not
			// listed here always pass.
			foreach(DiaryInfo.EventTrigger trigger in triggers) {
				if(trigger.type == DiaryInfo.EventTrigger.Type.LEVEL) {
					if(trigger.GetVal(0) > gameData.level) {
						isMet = false;
						break;
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.COLLECTED_OYAJI_NUM) {
					if(gameData.GetCollectOyajiCount(trigger.GetVal(0)) < trigger.GetVal(1)) {
						isMet = false;
						break;
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.COLLECTED_FLOWER_NUM) {
					if(gameData.collectFlowerCount < trigger.GetVal(0)) {
						isMet = false;
						break;
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.COLLECTED_SICK_NUM) {
					if(gameData.collectSickCount < trigger.GetVal(0)) {
						isMet = false;
						break;
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.TUTORIAL_ID) {
					if(!gameData.IsFinishedTutorial(trigger.GetVal(0))) {
						isMet = false;
						break;
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.DIARY_ID) {
					if(!gameData.IsUnlockedDiary(trigger.GetVal(0))) {
						isMet = false;
						break;
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.QUEST_ID) {
					if(gameData.GetQuestState(trigger.GetVal(0)) != 2) {
						isMet = false;
						break;
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.TEMPERATURE) {
					int val = trigger.GetVal(0);
					// A value of 0 needs neither stone subtype 0 nor 1 to be active; 1 and 2 each
					// need their own subtype. Other values pass.
					if(val == 0) {
						if(GetActiveStone(0, currentTime) != null || GetActiveStone(1, currentTime) != null) {
							isMet = false;
							break;
						}
					} else if(val == 1) {
						if(GetActiveStone(0, currentTime) == null) {
							isMet = false;
							break;
						}
					} else if(val == 2) {
						if(GetActiveStone(1, currentTime) == null) {
							isMet = false;
							break;
						}
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.HUMIDITY) {
					// Same scheme as temperature, using stone subtypes 2 and 3.
					int val = trigger.GetVal(0);
					if(val == 0) {
						if(GetActiveStone(2, currentTime) != null || GetActiveStone(3, currentTime) != null) {
							isMet = false;
							break;
						}
					} else if(val == 1) {
						if(GetActiveStone(2, currentTime) == null) {
							isMet = false;
							break;
						}
					} else if(val == 2) {
						if(GetActiveStone(3, currentTime) == null) {
							isMet = false;
							break;
						}
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.ENVIRONMENT_TIME) {
					int val = trigger.GetVal(0);
					if(val == 0) {
						if(roomBgManager.state != RoomBgManager.State.DAY) {
							isMet = false;
							break;
						}
					} else if(val == 1) {
						if(roomBgManager.state != RoomBgManager.State.NIGHT) {
							isMet = false;
							break;
						}
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.FLOOR_ID) {
					if(gameData.floorId != trigger.GetVal(0)) {
						isMet = false;
						break;
					}
				} else if(trigger.type == DiaryInfo.EventTrigger.Type.TREE_ID) {
					if(gameData.treeId != trigger.GetVal(0)) {
						isMet = false;
						break;
					}
				}
			}
			if(!isMet) {
				continue;
			}
			// Collects each occupied position whose occupant id is among this diary's change ids
			// and whose stay time has run out.
			List<int> forRemoveIds = new List<int>(diaryInfo.GetChangeIds());
			List<int> forRemovePositionIdList = new List<int>();
			List<int> forRemoveOyajiIdList = new List<int>();
			for(int j = 0; j < positionIdList.Count; j++) {
				GameData.PositionState positionState;
				int newPositionId = positionIdList[j];
				if(newPositionId < 10) {
					positionState = gameData.GetFloorState(newPositionId);
				} else {
					positionState = gameData.GetTreeState(newPositionId % 10);
				}
				int newOyajiId = positionState.val;
				if(forRemoveIds.Contains(newOyajiId)) {
					// With an active growth supplement the stay time is scaled by its third value;
					// if that factor is 0.5, a stayTime of 600 becomes 300.
					long stayTime = growthSupplementInfo == null ? diaryInfo.stayTime : (long)(diaryInfo.stayTime * growthSupplementInfo.GetVal(2));
					if(currentTime >= positionState.recognizeTime + stayTime) {
						forRemovePositionIdList.Add(newPositionId);
						forRemoveOyajiIdList.Add(newOyajiId);
					}
				}
			}
			if(forRemovePositionIdList.Count == 0) {
				continue;
			}
			bool existsNewDiaryCandidate = false;
			// Each pass builds one more event for this diary from the remaining candidates, until
			// candidates, free room or a full set of change ids runs out.
			while(forRemovePositionIdList.Count > 0) {
				List<int> tmpPositionIdList = new List<int>(forRemovePositionIdList);
				List<int> tmpOyajiIdList = new List<int>(forRemoveOyajiIdList);
				List<int> tmpForRemovePositionIdList = new List<int>();
				bool isEnableRemove = true;
				// Picks one position for each change id. It is removed from the temporary lists
				// right away, so a change id listed twice needs two different positions.
				foreach(int forRemoveId in forRemoveIds) {
					int tmpForRemoveIndex = -1;
					int tmpIndex = -1;
					bool containsCancelableOyaji = false;
					// Steps through the matches for this id and stops at the first one that is not
					// cancelable. If every match is cancelable, the last one found is kept, so
					// non-cancelable positions are used first.
					do {
						tmpIndex = tmpOyajiIdList.IndexOf(forRemoveId, tmpIndex + 1);
						if(tmpIndex >= 0) {
							tmpForRemoveIndex = tmpIndex;
							int tmpPositionId = tmpPositionIdList[tmpForRemoveIndex];
							containsCancelableOyaji = false;
							if(tmpPositionId < 10) {
								if(cancelableFloorPositionList.Contains(tmpPositionId)) {
									containsCancelableOyaji = true;
								}
							} else {
								if(cancelableTreePositionList.Contains(tmpPositionId - 10)) {
									containsCancelableOyaji = true;
								}
							}
						}
					}
					while(tmpIndex >= 0 && containsCancelableOyaji && tmpIndex < tmpOyajiIdList.Count - 1);
					if(tmpForRemoveIndex >= 0) {
						tmpForRemovePositionIdList.Add(tmpPositionIdList[tmpForRemoveIndex]);
						tmpPositionIdList.RemoveAt(tmpForRemoveIndex);
						tmpOyajiIdList.RemoveAt(tmpForRemoveIndex);
					} else {
						isEnableRemove = false;
						break;
					}
				}
				// One change id had no position left, so no more events can be built from these
				// candidates.
				if(!isEnableRemove) {
					forRemovePositionIdList.Clear();
					break;
				}
				// A chosen cancelable position will be taken out of the putable lists below, so it
				// is counted off the free room first.
				int workPutableFloorNum = putableFloorPositionList.Count;
				int workPutableTreeNum = putableTreePositionList.Count;
				foreach(int tmpForRemovePositionId in tmpForRemovePositionIdList) {
					if(tmpForRemovePositionId < 10) {
						if(cancelableFloorPositionList.Contains(tmpForRemovePositionId)) {
							workPutableFloorNum--;
						}
					} else {
						if(cancelableTreePositionList.Contains(tmpForRemovePositionId - 10)) {
							workPutableTreeNum--;
						}
					}
				}
				// Not enough room for the new occupants ends this diary's loop. Passing these
				// checks ensures the random picks below always have a non-empty list to draw from.
				if(diaryInfo.requireFloorSpaceNum > workPutableFloorNum) {
					break;
				}
				if(diaryInfo.requireTreeSpaceNum > workPutableTreeNum) {
					break;
				}
				// Commits the chosen positions: they leave the candidate lists and the position
				// list, so later diaries in the priority scan cannot claim them again.
				foreach(int tmpForRemovePositionId in tmpForRemovePositionIdList) {
					int tmpForRemoveIndex = forRemovePositionIdList.IndexOf(tmpForRemovePositionId);
					forRemovePositionIdList.RemoveAt(tmpForRemoveIndex);
					forRemoveOyajiIdList.RemoveAt(tmpForRemoveIndex);
					tmpForRemoveIndex = positionIdList.IndexOf(tmpForRemovePositionId);
					positionIdList.RemoveAt(tmpForRemoveIndex);
					if(tmpForRemovePositionId < 10) {
						if(cancelableFloorPositionList.Contains(tmpForRemovePositionId)) {
							cancelableFloorPositionList.Remove(tmpForRemovePositionId);
							putableFloorPositionList.Remove(tmpForRemovePositionId);
						}
					} else {
						if(cancelableTreePositionList.Contains(tmpForRemovePositionId - 10)) {
							cancelableTreePositionList.Remove(tmpForRemovePositionId - 10);
							putableTreePositionList.Remove(tmpForRemovePositionId - 10);
						}
					}
				}
				List<int> newIdList = new List<int>();
				// For each needed floor spot it prefers a putable position whose state type is 0.
				// If there is none, it picks any putable position. Each pick is removed so it is
				// not picked twice.
				for(int j = 0; j < diaryInfo.requireFloorSpaceNum; j++) {
					List<int> tmpPutableFloorPositionList = new List<int>();
					foreach(int tmpForRemovePositionId in putableFloorPositionList) {
	 					if(gameData.GetFloorState(tmpForRemovePositionId).type == 0) {
							tmpPutableFloorPositionList.Add(tmpForRemovePositionId);
						}
					}
					if(tmpPutableFloorPositionList.Count > 0) {
						int newIdIndex = Utils.random.Next(tmpPutableFloorPositionList.Count);
						int newId = tmpPutableFloorPositionList[newIdIndex];
						newIdList.Add(newId);
						putableFloorPositionList.Remove(newId);
					} else {
						int newIdIndex = Utils.random.Next(putableFloorPositionList.Count);
						newIdList.Add(putableFloorPositionList[newIdIndex]);
						putableFloorPositionList.RemoveAt(newIdIndex);
					}
				}
				// Same picking for tree spots, with 10 added to the id to mark a tree position.
				for(int j = 0; j < diaryInfo.requireTreeSpaceNum; j++) {
					List<int> tmpPutableTreePositionList = new List<int>();
					foreach(int tmpForRemovePositionId in putableTreePositionList) {
	 					if(gameData.GetTreeState(tmpForRemovePositionId).type == 0) {
							tmpPutableTreePositionList.Add(tmpForRemovePositionId);
						}
					}
					if(tmpPutableTreePositionList.Count > 0) {
						int newIdIndex = Utils.random.Next(tmpPutableTreePositionList.Count);
						int newId = tmpPutableTreePositionList[newIdIndex];
						newIdList.Add(10 + newId);
						putableTreePositionList.Remove(newId);
					} else {
						int newIdIndex = Utils.random.Next(putableTreePositionList.Count);
						newIdList.Add(10 + putableTreePositionList[newIdIndex]);
						putableTreePositionList.RemoveAt(newIdIndex);
					}
				}
				// Only the first event built for a not yet unlocked diary in this call is marked
				// new.
				bool isNew = !gameData.IsUnlockedDiary(id) && !existsNewDiaryCandidate;
				if(isNew) {
					existsNewDiaryCandidate = true;
				}
				diaryEventQueue.Enqueue(new DiaryEventInfo(id, tmpForRemovePositionIdList, newIdList, isNew));
				// A one-shot diary yields at most one event per call.
				if(diaryInfo.isOneShot) {
					break;
				}
			}
		}
	}

	/// <summary>
	/// Dequeues one batch of events to play together. The batch ends after the first new event, or
	/// when the next queued event has a different diary id. For example, queued ids A, A, B (none
	/// new) return A, A and leave B queued.
	/// </summary>
	private List<DiaryEventInfo> CreateCurrentDiaryEventInfoList(Queue<DiaryEventInfo> diaryEventQueue) {
		List<DiaryEventInfo> diaryEventInfoList = new List<DiaryEventInfo>();
		while(diaryEventQueue.Count > 0) {
			DiaryEventInfo diaryEventInfo = diaryEventQueue.Dequeue();
			diaryEventInfoList.Add(diaryEventInfo);
			// A new event sets its diary state to 5. The menu's new mark is cleared once no new
			// diary remains.
			if(diaryEventInfo.isNew) {
				gameData.SetDiaryState(diaryEventInfo.id, 5);
				if(!gameData.ExistNewDiary()) {
					mainMenu.SetDiaryNewMarkFlg(false);
				}
				break;
			} else {
				if(diaryEventQueue.Count > 0 && diaryEventInfo.id != diaryEventQueue.Peek().id) {
					break;
				}
			}
		}
		return diaryEventInfoList;
	}

	/// <summary>
	/// Only positions that still have an occupant are moved; tree ids are turned back into tree
	/// positions with % 10.
	/// </summary>
	private void MoveDiaryEventOyajiZ(DiaryEventInfo diaryEventInfo, float moveZ) {
		List<int> floorPositionList = new List<int>();
		List<int> treePositionList = new List<int>();
		for(int i = 0; i < diaryEventInfo.GetChangePositionNum(); i++) {
			int changePositionId = diaryEventInfo.GetChangePosition(i);
			if(changePositionId < 10) {
				if(oyajiManager.IsExistFloorOyaji(changePositionId)) {
					floorPositionList.Add(changePositionId);
				}
			} else {
				changePositionId = changePositionId % 10;
				if(oyajiManager.IsExistTreeOyaji(changePositionId)) {
					treePositionList.Add(changePositionId);
				}
			}
		}
		MoveOyajiZ(floorPositionList, treePositionList, moveZ);
	}

	/// <summary>
	/// Unlike the Z move, this does not check for an occupant before calling the manager.
	/// </summary>
	private void SetDiaryEventShadowRenderersEnabled(DiaryEventInfo diaryEventInfo, bool shadowEnabled) {
		for(int i = 0; i < diaryEventInfo.GetChangePositionNum(); i++) {
			int changePositionId = diaryEventInfo.GetChangePosition(i);
			if(changePositionId < 10) {
				oyajiManager.SetFloorShadowRendererEnabled(changePositionId, shadowEnabled);
			} else {
				changePositionId = changePositionId % 10;
				oyajiManager.SetTreeShadowRendererEnabled(changePositionId, shadowEnabled);
			}
		}
	}

	/// <summary>
	/// Shifts each main UI element, and each drink button, by the same vertical amount.
	/// </summary>
	private void MoveAllUI(float moveY) {
		title.transform.Translate(0f, moveY, 0f);
		mainMenu.transform.Translate(0f, moveY, 0f);
		collectButton.transform.Translate(0f, moveY, 0f);
		pointLabel.transform.Translate(0f, moveY, 0f);
		levelPanel.transform.Translate(0f, moveY, 0f);
		itemSlot.transform.Translate(0f, moveY, 0f);
		foreach(ButtonObject drinkButton in drinkButtons) {
			drinkButton.transform.Translate(0f, moveY, 0f);
		}
		itemBoxButton.transform.Translate(0f, moveY, 0f);
	}

	/// <summary>
	/// Puts the transform under the named layer object, keeping its x and y and taking the layer's
	/// z. The new z is set before the parent so the position the object keeps is the adjusted one.
	/// </summary>
	private void MoveLayer(Transform transform, string layer) {
		Transform parentTransform = GameObject.Find(layer).transform;
		transform.position = new Vector3(transform.position.x, transform.position.y, parentTransform.position.z);
		transform.parent = parentTransform;
	}

	private void MoveDrinkButtons(string layer) {
		foreach(ButtonObject drinkButton in drinkButtons) {
			MoveLayer(drinkButton.transform, layer);
		}
	}

	private void MoveFloorOyajiZ(int position, float moveZ) {
		oyajiManager.MoveFloorOyajiZ(position, moveZ);
	}

	private void MoveTreeOyajiZ(int position, float moveZ) {
		oyajiManager.MoveTreeOyajiZ(position, moveZ);
	}

	private void MoveFloorOyajiZ(List<int> floorPositionList, float moveZ) {
		foreach (int floorPosition in floorPositionList) {
			MoveFloorOyajiZ(floorPosition, moveZ);
		}
	}

	private void MoveTreeOyajiZ(List<int> treePositionList, float moveZ) {
		foreach (int treePosition in treePositionList) {
			MoveTreeOyajiZ(treePosition, moveZ);
		}
	}

	private void MoveOyajiZ(List<int> floorPositionList, List<int> treePositionList, float moveZ) {
		MoveFloorOyajiZ(floorPositionList, moveZ);
		MoveTreeOyajiZ(treePositionList, moveZ);
	}

	/// <summary>
	/// Picks one of four voice groups by weight, then cycles through three voices inside that
	/// group. The position in the cycle is kept per group in voiceIndexs.
	/// </summary>
	private SeVoId GetVoice() {
		int voiceIndex = Utils.GetRandomIndexFromWeigthTable(new int[]{VOICE_WEIGHT_TABLE[0], VOICE_WEIGHT_TABLE[1], VOICE_WEIGHT_TABLE[2], VOICE_WEIGHT_TABLE[3]});
		SeVoId voice = VOICE_TABLE[voiceIndex][voiceIndexs[voiceIndex]];
		// Each group's counter wraps from 2 back to 0, so a group plays its voices in order 0, 1,
		// 2, 0.
		voiceIndexs[voiceIndex] = (voiceIndexs[voiceIndex] + 1) % 3;
		return voice;
	}

	/// <summary>
	/// Returns the dead sound effects in turn, wrapping to the first after the last.
	/// </summary>
	private SeVoId GetDeadSe() {
		SeVoId deadSe = DEAD_SE_TABLE[deadSeTableIndex];
		deadSeTableIndex = (deadSeTableIndex + 1) % DEAD_SE_TABLE.Count;
		return deadSe;
	}

	/// <summary>
	/// Adds exp and returns true if the level went up. One call raises the level by at most one,
	/// and the leftover exp carries over. For example, with exp2Next 100, exp 90 plus 30 gives
	/// level + 1 and exp 20.
	/// </summary>
	private bool AddExp(int level, int exp) {
		LevelInfo levelInfo = dataManager.GetLevelInfo(level);
		gameData.exp += exp;
		if (gameData.exp >= levelInfo.exp2Next) {
			// When the next level is the max level, exp stops at exp2Next - 1 and the level does
			// not change.
			if (dataManager.GetMaxLevel() == level + 1) {
				gameData.exp = levelInfo.exp2Next - 1;
			} else {
				gameData.exp -= levelInfo.exp2Next;
				gameData.level++;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A dead occupant only raises the flower count. Otherwise the per-id count goes up, a sick one
	/// also raises the sick count, and the first time an id is collected it is queued for the guide
	/// book.
	/// </summary>
	private void IncreaseCollectNum(int id, bool isDead, bool isSick) {
		if(isDead) {
			gameData.collectFlowerCount++;
		} else {
			int collectNumById = gameData.GetCollectOyajiCount(id);
			if(collectNumById == 0) {
				newGuideBookQueue.Enqueue(id);
			}
			collectNumById ++;
			gameData.SetCollectOyajiCount(id, collectNumById);
			if(isSick) {
				gameData.collectSickCount++;
			}
		}
	}

	/// <summary>
	/// Moves each diary in state 0 whose hint triggers all hold to state 1. A diary with no hint
	/// triggers is skipped. The banner and a save happen once, and only if at least one diary
	/// changed.
	/// </summary>
	private void CheckNewHint() {
		int[] indexTable = dataManager.GetDiaryIndexTable();
		bool addNewDiaryFlg = false;
		foreach(int id in indexTable) {
			if(gameData.GetDiaryState(id) == 0) {
				DiaryInfo diaryInfo = dataManager.GetDiaryInfo(id);
				DiaryInfo.HintTrigger[] triggers = diaryInfo.GetHintTriggers();
				if(triggers == null) {
					continue;
				}
				bool isMet = true;
				// Unlisted hint trigger types always pass.
				foreach(DiaryInfo.HintTrigger trigger in triggers) {
					if(trigger.type == DiaryInfo.HintTrigger.Type.LEVEL) {
						if(trigger.GetVal(0) > gameData.level) {
							isMet = false;
							break;
						}
					} else if(trigger.type == DiaryInfo.HintTrigger.Type.COLLECTED_OYAJI_NUM) {
						if(gameData.GetCollectOyajiCount(trigger.GetVal(0)) < trigger.GetVal(1)) {
							isMet = false;
							break;
						}
					} else if(trigger.type == DiaryInfo.HintTrigger.Type.COLLECTED_FLOWER_NUM) {
						if(gameData.collectFlowerCount < trigger.GetVal(0)) {
							isMet = false;
							break;
						}
					} else if(trigger.type == DiaryInfo.HintTrigger.Type.COLLECTED_SICK_NUM) {
						if(gameData.collectSickCount < trigger.GetVal(0)) {
							isMet = false;
							break;
						}
					} else if(trigger.type == DiaryInfo.HintTrigger.Type.TUTORIAL_ID) {
						if(!gameData.IsFinishedTutorial(trigger.GetVal(0))) {
							isMet = false;
							break;
						}
					} else if(trigger.type == DiaryInfo.HintTrigger.Type.DIARY_ID) {
						if(!gameData.IsUnlockedDiary(trigger.GetVal(0))) {
							isMet = false;
							break;
						}
					} else if(trigger.type == DiaryInfo.HintTrigger.Type.QUEST_ID) {
						if(gameData.GetQuestState(trigger.GetVal(0)) != 2) {
							isMet = false;
							break;
						}
					}
				}
				if(isMet) {
					gameData.SetDiaryState(id, 1);
					addNewDiaryFlg = true;
				}
			}
		}
		if(addNewDiaryFlg) {
			hintBannerManager.SetEnabeld(true);
			gameData.Save();
		}
	}

	/// <summary>
	/// Queues the ids of new packages that are enabled in a stored bit mask, whose triggers hold,
	/// and whose kit is still in state 0.
	/// </summary>
	private Queue<int> CreateNewPackageIdQueue() {
		Queue<int> newPackageIdQueue = new Queue<int>();
		for(int i = 0; i < dataManager.GetNewPackageInfoNum(); i++) {
			NewPackageInfo newPackageInfo = dataManager.GetNewPackageInfo(i);
			int showFlg = PlayerPrefs.GetInt("jp.co.lanvivia.oyaji.newpackageflg1", 0);
			// Bit i of the stored mask enables package i; >> binds tighter than &, so the test is
			// (showFlg >> i) & 1. A package with its bit clear is skipped.
			if((showFlg >> i & 1) == 0) {
				continue;
			} else {
				NewPackageInfo.Trigger[] triggers = newPackageInfo.GetTriggers();
				bool isMet = true;
				foreach(NewPackageInfo.Trigger trigger in triggers) {
					if(trigger.type == NewPackageInfo.Trigger.Type.DIARY_ID) {
						if(!gameData.IsUnlockedDiary(trigger.GetVal(0))) {
							isMet = false;
							break;
						}
					} else if(trigger.type == NewPackageInfo.Trigger.Type.QUEST_ID) {
						if(gameData.GetQuestState(trigger.GetVal(0)) != 2) {
							isMet = false;
							break;
						}
					}
				}
				if(isMet) {
					// Unlock type 0 checks the floor kit and 1 the tree kit; other unlock types
					// are never queued.
					if(newPackageInfo.unlockType == 0) {
						if(gameData.GetFloorKitState(newPackageInfo.unlockId) == 0) {
							newPackageIdQueue.Enqueue(newPackageInfo.id);
						}
					} else if(newPackageInfo.unlockType == 1) {
						if(gameData.GetTreeKitState(newPackageInfo.unlockId) == 0) {
							newPackageIdQueue.Enqueue(newPackageInfo.id);
						}
					}
				}
			}
		}
		return newPackageIdQueue;
	}

	/// <summary>
	/// Queues, in index-table order, each quest in state 0 whose triggers all hold. Quest triggers
	/// also count as met when the referenced quest is in state 2, or when the referenced kit,
	/// supplement or stone is in state 1.
	/// </summary>
	private Queue<int> CreateNewQuestIdQueue() {
		Queue<int> newQuestIdQueue = new Queue<int>();
		int[] indexTable = dataManager.GetQuestIndexTable();
		foreach(int id in indexTable) {
			if(gameData.GetQuestState(id) == 0) {
				QuestInfo questInfo = dataManager.GetQuestInfo(id);
				QuestInfo.Trigger[] triggers = questInfo.GetTriggers();
				bool isMet = true;
				foreach(QuestInfo.Trigger trigger in triggers) {
					if(trigger.type == QuestInfo.Trigger.Type.LEVEL) {
						if(trigger.GetVal(0) > gameData.level) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.COLLECTED_OYAJI_NUM) {
						if(gameData.GetCollectOyajiCount(trigger.GetVal(0)) < trigger.GetVal(1)) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.COLLECTED_FLOWER_NUM) {
						if(gameData.collectFlowerCount < trigger.GetVal(0)) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.COLLECTED_SICK_NUM) {
						if(gameData.collectSickCount < trigger.GetVal(0)) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.TUTORIAL_ID) {
						if(!gameData.IsFinishedTutorial(trigger.GetVal(0))) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.DIARY_ID) {
						if(!gameData.IsUnlockedDiary(trigger.GetVal(0))) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.QUEST_ID) {
						if(gameData.GetQuestState(trigger.GetVal(0)) != 2) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.UNLOCK_CAGE_ID) {
						if(gameData.GetCageKitState(trigger.GetVal(0)) != 1) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.UNLOCK_FLOOR_ID) {
						if(gameData.GetFloorKitState(trigger.GetVal(0)) != 1) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.UNLOCK_TREE_ID) {
						if(gameData.GetTreeKitState(trigger.GetVal(0)) != 1) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.UNLOCK_SUPPLEMENT_ID) {
						if(gameData.GetSupplementState(trigger.GetVal(0)) != 1) {
							isMet = false;
							break;
						}
					} else if(trigger.type == QuestInfo.Trigger.Type.UNLOCK_STONE_ID) {
						if(gameData.GetStoneState(trigger.GetVal(0)) != 1) {
							isMet = false;
							break;
						}
					}
				}
				if(isMet) {
					newQuestIdQueue.Enqueue(id);
				}
			}
		}
		return newQuestIdQueue;
	}

	/// <summary>
	/// Queues each quest in state 1 whose goal is now reached. The goal is chosen by quest type,
	/// and types not handled here are never cleared.
	/// </summary>
	private Queue<int> CreateClearQuestIdQueue() {
		Queue<int> clearQuestIdQueue = new Queue<int>();
		int[] indexTable = dataManager.GetQuestIndexTable();
		foreach(int id in indexTable) {
			if(gameData.GetQuestState(id) == 1) {
				QuestInfo questInfo = dataManager.GetQuestInfo(id);
				bool isAchived = false;
				if(questInfo.type == 0) {
					if(gameData.GetCollectOyajiCount(questInfo.GetVal(0)) >= questInfo.GetVal(1)) {
						isAchived = true;
					}
				} else if(questInfo.type == 1) {
					if(gameData.collectFlowerCount >= questInfo.GetVal(0)) {
						isAchived = true;
					}
				} else if(questInfo.type == 2) {
					if(gameData.collectSickCount >= questInfo.GetVal(0)) {
						isAchived = true;
					}
				} else if(questInfo.type == 3) {
					if(gameData.level >= questInfo.GetVal(0)) {
						isAchived = true;
					}
				} else if(questInfo.type == 4) {
					if(gameData.IsUnlockedDiary(questInfo.GetVal(0))) {
						isAchived = true;
					}
				} else if(questInfo.type == 5) {
					// Type 5 is reached once any occupant with the given position type has been
					// collected at least once.
					foreach(OyajiInfo oyajiInfo in dataManager.GetOyajiInfos()) {
						if(oyajiInfo.positionType == questInfo.GetVal(0) && gameData.GetCollectOyajiCount(oyajiInfo.id) > 0) {
							isAchived = true;
							break;
						}
					}
				} else if(questInfo.type == 6) {
					if(gameData.cageId == questInfo.GetVal(0)) {
						isAchived = true;
					}
				} else if(questInfo.type == 7) {
					if(gameData.floorId == questInfo.GetVal(0)) {
						isAchived = true;
					}
				} else if(questInfo.type == 8) {
					if(gameData.treeId == questInfo.GetVal(0)) {
						isAchived = true;
					}
				} else if(questInfo.type == 9) {
					if(gameData.GetSupplementUseNum(dataManager, questInfo.GetVal(0)) >= questInfo.GetVal(1)) {
						isAchived = true;
					}
				} else if(questInfo.type == 10) {
					if(gameData.GetStoneUseNum(questInfo.GetVal(0)) >= questInfo.GetVal(1)) {
						isAchived = true;
					}
				} else if(questInfo.type == 11) {
					// Types 11 to 13 are reached once any collected occupant has a temperature,
					// humidity or time trigger with the quest's value. The inner break ends only
					// the trigger scan, so the outer check repeats it.
					foreach(OyajiInfo oyajiInfo in dataManager.GetOyajiInfos()) {
						if(oyajiInfo.hasTemperatureTrigger && gameData.GetCollectOyajiCount(oyajiInfo.id) > 0) {
							OyajiInfo.Trigger[] triggers = oyajiInfo.GetTriggers();
							foreach(OyajiInfo.Trigger trigger in triggers) {
								if(trigger.type == OyajiInfo.Trigger.Type.TEMPERATURE) {
									int val = (int)trigger.GetVal(0);
									if(val == questInfo.GetVal(0)) {
										isAchived = true;
										break;
									}
								}
							}
							if(isAchived) {
								break;
							}
						}
					}
				} else if(questInfo.type == 12) {
					foreach(OyajiInfo oyajiInfo in dataManager.GetOyajiInfos()) {
						if(oyajiInfo.hasHumidityTrigger && gameData.GetCollectOyajiCount(oyajiInfo.id) > 0) {
							OyajiInfo.Trigger[] triggers = oyajiInfo.GetTriggers();
							foreach(OyajiInfo.Trigger trigger in triggers) {
								if(trigger.type == OyajiInfo.Trigger.Type.HUMIDITY) {
									int val = (int)trigger.GetVal(0);
									if(val == questInfo.GetVal(0)) {
										isAchived = true;
										break;
									}
								}
							}
							if(isAchived) {
								break;
							}
						}
					}
				} else if(questInfo.type == 13) {
					foreach(OyajiInfo oyajiInfo in dataManager.GetOyajiInfos()) {
						if(oyajiInfo.hasEnvironmentTimeTrigger && gameData.GetCollectOyajiCount(oyajiInfo.id) > 0) {
							OyajiInfo.Trigger[] triggers = oyajiInfo.GetTriggers();
							foreach(OyajiInfo.Trigger trigger in triggers) {
								if(trigger.type == OyajiInfo.Trigger.Type.ENVIRONMENT_TIME) {
									int val = (int)trigger.GetVal(0);
									if(val == questInfo.GetVal(0)) {
										isAchived = true;
										break;
									}
								}
							}
							if(isAchived) {
								break;
							}
						}
					}
				} else if(questInfo.type == 14) {
					if(gameData.tweetNum >= questInfo.GetVal(0)) {
						isAchived = true;
					}
				} else if(questInfo.type == 15) {
					if(gameData.GetGoldMedalNum() >= questInfo.GetVal(0)) {
						isAchived = true;
					}
				}
				if(isAchived) {
					clearQuestIdQueue.Enqueue(id);
				}
			}
		}
		return clearQuestIdQueue;
	}

	/// <summary>
	/// Type 0 adds one supplement and type 1 one stone; any other type adds val points to both the
	/// saved total and addPoint.
	/// </summary>
	private void GetDropBonus(int id) {
		DropBonusInfo dropBonusInfo = dataManager.GetDropBonusInfo(id);
		if(dropBonusInfo.type == 0) {
			gameData.SetSupplementStockNum(dropBonusInfo.val, gameData.GetSupplementStockNum(dropBonusInfo.val) + 1);
		} else if(dropBonusInfo.type == 1) {
			gameData.SetStoneStockNum(dropBonusInfo.val, gameData.GetStoneStockNum(dropBonusInfo.val) + 1);
		} else {
			gameData.point += dropBonusInfo.val;
			addPoint += dropBonusInfo.val;
		}
	}

	/// <summary>
	/// Item type 0 is a supplement, 1 a stone, and any other value an occupant stock; the setter
	/// and use counter below follow the same mapping.
	/// </summary>
	private int GetItemBoxStockNum(int type, int id) {
		int itemBoxStockNum;
		if(type == 0) {
			itemBoxStockNum = gameData.GetSupplementStockNum(id);
		} else if(type == 1) {
			itemBoxStockNum = gameData.GetStoneStockNum(id);
		} else {
			itemBoxStockNum = gameData.GetOyajiStockNum(id);
		}
		return itemBoxStockNum;
	}

	private void SetItemBoxStockNum(int type, int id, int num) {
		if(type == 0) {
			gameData.SetSupplementStockNum(id, num);
		} else if(type == 1) {
			gameData.SetStoneStockNum(id, num);
		} else {
			gameData.SetOyajiStockNum(id, num);
		}
	}

	private void IncreaseItemUseNum(int type, int id) {
		if(type == 0) {
			gameData.SetSupplementUseNum(id, gameData.GetSupplementUseNum(id) + 1);
		} else if(type == 1) {
			gameData.SetStoneUseNum(id, gameData.GetStoneUseNum(id) + 1);
		} else {
			gameData.SetOyajiUseNum(id, gameData.GetOyajiUseNum(id) + 1);
		}
	}

	/// <summary>
	/// True if any of the six slots holds an item of the same category with the same effect type.
	/// Stones are compared by type, not by subType.
	/// </summary>
	private bool ExistSameEffectTypeItem(int type, int id) {
		int effectType;
		if(type == 0) {
			effectType = dataManager.GetSupplementInfo(id).type;
		} else {
			effectType = dataManager.GetStoneInfo(id).type;
		}
		for(int i = 0; i < 6; i++) {
			GameData.ItemSlotState itemSlotState = gameData.GetItemSlotState(i);
			// Empty slots have id -1 and are skipped.
			if(itemSlotState.id >= 0) {
				if(itemSlotState.type == 0) {
					int activeEffectType = dataManager.GetSupplementInfo(itemSlotState.id).type;
					if(type == 0 && effectType == activeEffectType) {
						return true;
					}
				} else {
					int activeSubEffectType = dataManager.GetStoneInfo(itemSlotState.id).type;
					if(type == 1 && effectType == activeSubEffectType) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first supplement with this effect type whose effect is still running. The end
	/// time counts as running, since the test is startTime + effectTime &gt;= currentTime. Only the
	/// cage's itemSlotSize slots are scanned, not all six.
	/// </summary>
	private SupplementInfo GetActiveSupplement(int effectType, long currentTime) {
		for(int i = 0; i < cageInfo.itemSlotSize; i++) {
			GameData.ItemSlotState itemSlotState = gameData.GetItemSlotState(i);
			// Cleared slots have type -1, so the type test also skips empty slots.
			if(itemSlotState.type == 0) {
				SupplementInfo supplementInfo = dataManager.GetSupplementInfo(itemSlotState.id);
				long limitTime = itemSlotState.startTime + supplementInfo.effectTime;
				if(supplementInfo.type == effectType && currentTime <= limitTime) {
					return supplementInfo;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Same as the supplement lookup, but stones are matched by subType. This is what the diary
	/// temperature and humidity triggers query.
	/// </summary>
	private StoneInfo GetActiveStone(int effectSubType, long currentTime) {
		for(int i = 0; i < cageInfo.itemSlotSize; i++) {
			GameData.ItemSlotState itemSlotState = gameData.GetItemSlotState(i);
			if(itemSlotState.type == 1) {
				StoneInfo stoneInfo = dataManager.GetStoneInfo(itemSlotState.id);
				long limitTime = itemSlotState.startTime + stoneInfo.effectTime;
				if(stoneInfo.subType == effectSubType && currentTime <= limitTime) {
					return stoneInfo;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Index of the first of the six slots holding this exact item, or -1.
	/// </summary>
	private int GetItemSlotIndex(int itemType, int id) {
		for(int i = 0; i < 6; i++) {
			GameData.ItemSlotState itemSlotState = gameData.GetItemSlotState(i);
			if(itemSlotState.type == itemType && itemSlotState.id == id) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Index of the first occupied slot whose item of this type has the given effect type, or -1.
	/// Any nonzero itemType is looked up as a stone.
	/// </summary>
	private int GetItemSlotIndexWithEffectType(int itemType, int effectType) {
		for(int i = 0; i < 6; i++) {
			GameData.ItemSlotState itemSlotState = gameData.GetItemSlotState(i);
			if(itemSlotState.id >= 0 && itemSlotState.type == itemType) {
				if(itemType == 0) {
					if(effectType == dataManager.GetSupplementInfo(itemSlotState.id).type) {
						return i;
					}
				} else {
					if(effectType == dataManager.GetStoneInfo(itemSlotState.id).type) {
						return i;
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Any nonzero type is passed on as 1.
	/// </summary>
	private void SetItemSlot(int type, int index) {
		if(type == 0) {
			itemSlot.SetItem(0, index);
		} else {
			itemSlot.SetItem(1, index);
		}
	}

	/// <summary>
	/// Same mapping: 0 stays a supplement and any other type is stored as 1.
	/// </summary>
	private void SetItemSlotState(int index, int id, int type, long currentTime) {
		if(type == 0) {
			gameData.SetItemSlotState(index, id, 0, currentTime);
		} else {
			gameData.SetItemSlotState(index, id, 1, currentTime);
		}
	}

	/// <summary>
	/// Clears the slot, then moves each occupied later slot down one place. [A,B,C,D,-,-] with
	/// index 1 becomes [A,C,D,-,-,-]. An empty slot inside the later part is not closed, so
	/// [A,B,-,D] with index 0 becomes [B,-,D,-].
	/// </summary>
	private void RemoveItemSLotState(int index) {
		gameData.SetItemSlotState(index, -1, -1, 0);
		for(int i = index + 1; i < 6; i++) {
			GameData.ItemSlotState itemSlotState = gameData.GetItemSlotState(i);
			if(itemSlotState.id >= 0) {
				gameData.SetItemSlotState(i - 1, itemSlotState.id, itemSlotState.type, itemSlotState.startTime);
				gameData.SetItemSlotState(i, -1, -1, 0);
			}
		}
	}

}
