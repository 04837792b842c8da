/*
 * Runs the per-frame upkeep of the main scene and the life cycle of the creatures in the cage's
 * floor and tree slots. BirthOyaji picks an empty slot and reserves a baby there, using LotOyaji
 * to choose the id and CalcGrowUpTime/RandomLifeTime to set absolute timestamps.
 * UpdateFloorState/UpdateTreeState then move each slot's stored type code forward against the
 * current time. UpdateFloorOyaji/UpdateTreeOyaji rebuild the on-screen object for the new code.
 * Sick and dead changes that must wait for an object to walk back to its base position are queued,
 * and the Wait* methods drain those queues on later calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;

public partial class MainScene : AbstractScene, INetworkClient
{
	protected override void PostProc ()
	{
		// Point and experience gains are gathered in addPoint/addExp during the frame and applied
		// here once, then zeroed so the same gain is never applied twice.
		base.PostProc ();

		if (addPoint != 0) {
			pointLabel.ChangePoint (pointLabel.targetPoint + addPoint);
			addPoint = 0;
		}

		if (addExp != 0) {
			// The OR keeps a level-up flag raised by an earlier frame from being cleared when this
			// frame's experience causes no level-up.
			startLevelUpEffectFlg = levelPanel.AddExp (addExp) || startLevelUpEffectFlg;
			addExp = 0;
		}

		// The pinch-start and touched-button inputs last for a single frame and are reset at its
		// end.
		pinchStartFlg = false;
		touched = Button.NONE;
	}

	private void SetAllButtonColliderEnabled (bool enabeld)
	{
		// The menu interceptors are set to the inverse of the colliders, so enabling the buttons
		// turns the interceptors off and the reverse.
		mainMenu.mainButtonInterceptor.enabled = !enabeld;
		mainMenu.doctorButtonInterceptor.enabled = !enabeld;
		mainMenu.bookShelfButtonInterceptor.enabled = !enabeld;
		mainMenu.otherButtonInterceptor.enabled = !enabeld;
		collectButton.collider.enabled = enabeld;
		itemSlot.buttonObject.collider.enabled = enabeld;
		SetDrinkButtonColliderEnabled (enabeld);
		itemBoxButton.collider.enabled = enabeld;
	}

	private void SetDrinkButtonColliderEnabled (bool enabeld)
	{
		foreach (var drinkButton in drinkButtons) {
			drinkButton.collider.enabled = enabeld;
		}
	}

	private RoomBgManager.ForceState GetRoomBgState (long currentTime)
	{
		RoomBgManager.ForceState roomBgState;

		if (GetActiveStone (4, currentTime) != null) {
			roomBgState = RoomBgManager.ForceState.DAY;
		} else if (GetActiveStone (5, currentTime) != null) {
			roomBgState = RoomBgManager.ForceState.NIGHT;
		} else {
			roomBgState = RoomBgManager.ForceState.NONE;
		}

		return roomBgState;
	}

	/// <summary>
	/// Fills the drink timer bar from full to empty over the drink's effectTime, measured from
	/// drinkStartTime. For example, effectTime 60000 and 15000 elapsed gives 1 - 0.25 = 0.75. The
	/// value is clamped to 0..1, and with no drink (drinkId below 0) the bar is 0.
	/// </summary>
	private float SetDrinkTimerGage (long currentTime)
	{
		var gage = 0f;

		if (gameData.drinkId >= 0) {
			var drinkInfo = dataManager.GetDrinkInfo (gameData.drinkId);
			long d = currentTime - gameData.drinkStartTime;
			gage = Mathf.Clamp01 ((float)(1.0 - (double)d / drinkInfo.effectTime));
		}

		levelPanel.timerGage.localScale = new Vector3 (gage, 1f, 1f);
		return gage;
	}

	private void SetDrinkButtonState (int activeDrinkId)
	{
		// The button index is the drink id, so only the active drink's button is shown down;
		// passing -1 puts every button up.
		for (int i = 0; i < drinkButtons.Length; i++) {
			drinkButtons [i].ChangeState (i == activeDrinkId ? ButtonObject.State.DOWN : ButtonObject.State.UP);
		}
	}

	private int GetDrinkId (Button touched)
	{
		switch (touched) {
		case Button.DRINK1:
			return 0;
		case Button.DRINK2:
			return 1;
		case Button.DRINK3:
			return 2;
		case Button.DRINK4:
			return 3;
		case Button.DRINK5:
			return 4;
		default:
			return -1;
		}
	}

	/// <summary>
	/// Uses the same draining-bar formula as SetDrinkTimerGage for one item slot. Slot type 0 reads
	/// its effectTime from supplement info and any other type from stone info. The gauge is still
	/// computed and returned when no item slot window is open.
	/// </summary>
	private float SetItemTimerGage (int index, long currentTime)
	{
		var gage = 0f;
		var data = gameData.GetItemSlotState (index);
		var d = currentTime - data.startTime;

		if (data.type == 0) {
			var info = dataManager.GetSupplementInfo (data.id);
			gage = Mathf.Clamp01 ((float)(1.0 - (double)d / info.effectTime));
		} else {
			var info = dataManager.GetStoneInfo (data.id);
			gage = Mathf.Clamp01 ((float)(1.0 - (double)d / info.effectTime));
		}

		if (itemSlotWindow != null) {
			itemSlotWindow.GetTimerGage (index).localScale = new Vector3 (gage, 1f, 1f);
		}

		return gage;
	}

	private OyajiObject CreateBabyObject (int id)
	{
		var oyajiInfo = dataManager.GetBabyInfo (id);
		// Every creature object is a shared skeleton prefab with a separately loaded bone
		// animation attached through SetInfo.
		var oyaji = Utils.InstantiatePrefabComponent<OyajiObject> ("Oyajis/Oyaji_Skeleton");
		var bone = Utils.InstantiatePrefabComponent<BoneAnimation> ("Oyajis/Baby_" + id);
		oyaji.SetInfo (gameScreen, oyajiInfo, bone, false);
		return oyaji;
	}

	private OyajiObject CreateOyajiObject (int id)
	{
		var oyajiInfo = dataManager.GetOyajiInfo (id);
		var oyaji = Utils.InstantiatePrefabComponent<OyajiObject> ("Oyajis/Oyaji_Skeleton");
		BoneAnimation bone;
		// The prefab folder for the bone animation depends on the info's isLocal flag.
		if (oyajiInfo.isLocal) {
			bone = Utils.InstantiatePrefabComponent<BoneAnimation> ("Oyajis/Oyaji_" + id);
		} else {
			bone = Utils.InstantiatePrefabComponent<BoneAnimation> ("Oyajis2/Oyaji_" + id);
		}
		oyaji.SetInfo (gameScreen, oyajiInfo, bone, false);
		return oyaji;
	}

	private OyajiObject CreateFlowerObject (int id)
	{
		var oyajiInfo = dataManager.GetFlowerInfo (id);
		var oyaji = Utils.InstantiatePrefabComponent<OyajiObject> ("Oyajis/Oyaji_Skeleton");
		var bone = Utils.InstantiatePrefabComponent<BoneAnimation> ("Oyajis/Flower_" + id);
		oyaji.SetInfo (gameScreen, oyajiInfo, bone, true);
		return oyaji;
	}

	/// <summary>
	/// Reserves one baby in an empty floor or tree slot and returns true only if a reservation was
	/// made. Tree slots count only when gameData.canCreateTreeOyaji is set.
	/// </summary>
	private bool BirthOyaji (long currentTime, int drindId,
		SupplementInfo growthSupplementInfo, SupplementInfo rareSupplementInfo, float lifeTimeCoefficient)
	{
		bool ret = false;

		var targetPositionTypeList = new List<int> ();
		var targetPositionNumList = new List<int> ();
		var floorPositionNum = gameData.GetEmptyFloorPositionNum (cageInfo.floorSize);
		if (floorPositionNum > 0) {
			targetPositionTypeList.Add (0);
			targetPositionNumList.Add (floorPositionNum);
		}
		var treePositionNum = gameData.canCreateTreeOyaji ? gameData.GetEmptyTreePositionNum (GetTreeSize ()) : 0;
		if (treePositionNum > 0) {
			targetPositionTypeList.Add (1);
			targetPositionNumList.Add (treePositionNum);
		}

		if (targetPositionNumList.Count > 0) {
			// The slot kind is drawn with the empty-slot counts as weights. With 3 empty floor
			// slots and 1 empty tree slot, the floor is chosen with weight 3 against 1.
			var targetPositionIndex = Utils.GetRandomIndexFromWeigthTable (targetPositionNumList.ToArray ());

			if (targetPositionTypeList [targetPositionIndex] == 0) {
				var floorInfo = dataManager.GetFloorInfo (gameData.floorId);
				var oyajiId = LotOyaji (drindId, rareSupplementInfo,
					floorInfo.GetAppearanceIdTable (), floorInfo.GetAppearanceWeightTable (), currentTime);
				if (oyajiId >= 0) {
					// The index is drawn below the count taken before LotOyaji, so it stays inside
					// the empty-position list fetched on the next line.
					var index = Utils.random.Next (floorPositionNum);
					var position = gameData.GetEmptyFloorPositionList (cageInfo.floorSize) [index];
					var levelInfo = dataManager.GetLevelInfo (gameData.level);
					// growUpTime is an absolute timestamp. lifeTime adds a randomized life span,
					// scaled by the caller's coefficient, on top of that moment, so life is
					// counted from when the baby grows up.
					long growUpTime = CalcGrowUpTime (levelInfo, growthSupplementInfo, currentTime);
					long lifeTime = growUpTime + (long)(RandomLifeTime (levelInfo.lifeTime) * lifeTimeCoefficient);
					var babyId = RandomBabyId (0);
					gameData.SetFloorStateReserveBaby (position, oyajiId, babyId, growUpTime, lifeTime);
					ret = true;
				} else {
					Debug.LogError ("There must be enable oyaji ids in floor appearanceIdTable");
				}
			} else {
				var treeInfo = dataManager.GetTreeInfo (gameData.treeId);
				var oyajiId = LotOyaji (drindId, rareSupplementInfo,
					treeInfo.GetAppearanceIdTable (), treeInfo.GetAppearanceWeightTable (), currentTime);
				if (oyajiId >= 0) {
					var index = Utils.random.Next (treePositionNum);
					var position = gameData.GetEmptyTreePositionList (GetTreeSize ()) [index];
					var levelInfo = dataManager.GetLevelInfo (gameData.level);
					long growUpTime = CalcGrowUpTime (levelInfo, growthSupplementInfo, currentTime);
					long lifeTime = growUpTime + (long)(RandomLifeTime (levelInfo.lifeTime) * lifeTimeCoefficient);
					var babyId = RandomBabyId (1);
					gameData.SetTreeStateReserveBaby (position, oyajiId, babyId, growUpTime, lifeTime);
					ret = true;
				} else {
					Debug.LogError ("There must be enable oyaji ids in tree appearanceIdTable");
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Chooses an appearance id from the given table and returns -1 when no entry passes its
	/// triggers. An entry whose triggers are null is always eligible. Otherwise every trigger must
	/// pass, and the first failing trigger excludes the entry.
	/// </summary>
	private int LotOyaji (int drindId, SupplementInfo rareSupplementInfo, int[] appearanceIdTable, int[] appearanceWeightTable, long currentTime)
	{
		var targetOyajiIdList = new List<int> ();
		var weightList = new List<int> ();

		// detect enable oyaji
		for (int i = 0; i < appearanceIdTable.Length; i++) {
			var oyajiId = appearanceIdTable [i];
			var oyajiInfo = dataManager.GetOyajiInfo (oyajiId);
			var triggers = oyajiInfo.GetTriggers ();
			if (triggers != null) {
				bool isAddTarget = true;
				foreach (var trigger in triggers) {
					if (trigger.type == OyajiInfo.Trigger.Type.DAY) {
						// Elapsed whole days since appStartTime, in milliseconds divided by
						// 86400000. A value of 3 needs at least 2 full days to have passed.
						if (trigger.GetVal (0) - 1 > (int)((currentTime - gameData.appStartTime) / 86400000L)) {
							isAddTarget = false;
							break;
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.LEVEL) {
						if (trigger.GetVal (0) > gameData.level) {
							isAddTarget = false;
							break;
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.COLLECTED_OYAJI_NUM) {
						if (gameData.GetCollectOyajiCount ((int)trigger.GetVal (0)) < trigger.GetVal (1)) {
							isAddTarget = false;
							break;
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.COLLECTED_FLOWER_NUM) {
						if (gameData.collectFlowerCount < trigger.GetVal (0)) {
							isAddTarget = false;
							break;
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.COLLECTED_SICK_NUM) {
						if (gameData.collectSickCount < trigger.GetVal (0)) {
							isAddTarget = false;
							break;
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.EXIST_OYAJI_ID) {
						if (!gameData.ExistAdult ((int)trigger.GetVal (0))) {
							isAddTarget = false;
							break;
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.TUTORIAL_ID) {
						if (!gameData.IsFinishedTutorial ((int)trigger.GetVal (0))) {
							isAddTarget = false;
							break;
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.DIARY_ID) {
						if (!gameData.IsUnlockedDiary ((int)trigger.GetVal (0))) {
							isAddTarget = false;
							break;
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.QUEST_ID) {
						// The quest named by the trigger must be in state 2 exactly.
						if (gameData.GetQuestState ((int)trigger.GetVal (0)) != 2) {
							isAddTarget = false;
							break;
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.TEMPERATURE) {
						int temperatureType = (int)trigger.GetVal (0);
						// Temperature value 0 needs neither stone kind 0 nor 1 active, value 1
						// needs kind 0 active, and value 2 needs kind 1 active. Other values
						// impose nothing.
						if (temperatureType == 0) {
							if (GetActiveStone (0, currentTime) != null || GetActiveStone (1, currentTime) != null) {
								isAddTarget = false;
								break;
							}
						} else if (temperatureType == 1) {
							if (GetActiveStone (0, currentTime) == null) {
								isAddTarget = false;
								break;
							}
						} else if (temperatureType == 2) {
							if (GetActiveStone (1, currentTime) == null) {
								isAddTarget = false;
								break;
							}
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.HUMIDITY) {
						// Works like the temperature check, but with stone kinds 2 and 3.
						int humidityType = (int)trigger.GetVal (0);
						if (humidityType == 0) {
							if (GetActiveStone (2, currentTime) != null || GetActiveStone (3, currentTime) != null) {
								isAddTarget = false;
								break;
							}
						} else if (humidityType == 1) {
							if (GetActiveStone (2, currentTime) == null) {
								isAddTarget = false;
								break;
							}
						} else if (humidityType == 2) {
							if (GetActiveStone (3, currentTime) == null) {
								isAddTarget = false;
								break;
							}
						}
					} else if (trigger.type == OyajiInfo.Trigger.Type.ENVIRONMENT_TIME) {
						// Compares against the room background's current state, so it follows the
						// day and night stones applied through GetRoomBgState.
						int environmentTime = (int)trigger.GetVal (0);
						if (environmentTime == 0) {
							if (roomBgManager.state != RoomBgManager.State.DAY) {
								isAddTarget = false;
								break;
							}
						} else if (environmentTime == 1) {
							if (roomBgManager.state != RoomBgManager.State.NIGHT) {
								isAddTarget = false;
								break;
							}
						}
					}
				}
				if (!isAddTarget) {
					continue;
				}
			}
			targetOyajiIdList.Add (oyajiId);
			// The weight kept is the one at the same index in appearanceWeightTable, so the two
			// tables must be the same length and in the same order.
			weightList.Add (appearanceWeightTable [i]);
		}

		// prefer oyaji not seen yet
		foreach (var targetOyajiId in targetOyajiIdList) {
			if (!gameData.IsKnownOyaji (targetOyajiId)) {
				gameData.SetKnownOyaji (targetOyajiId);
				return targetOyajiId;
			}
		}

		var drinkInfo = dataManager.GetDrinkInfo (drindId);
		var newWeightList = new List<int> ();
		for (int i = 0; i < targetOyajiIdList.Count; i++) {
			var targetOyajiInfo = dataManager.GetOyajiInfo (targetOyajiIdList [i]);
			// The drink's rare rate for the entry's rarity is scaled by 100 and added to the
			// weight, with the result clamped at 0. For example, weight 10 with rate -0.2 gives 10
			// - 20 = -10, clamped to 0.
			var weight = Mathf.Max (0, weightList [i] + (int)(100f * drinkInfo.GetRareRate (targetOyajiInfo.rare)));
			// An entry that had a positive weight keeps at least 1, so a modifier can make it
			// rarer but cannot remove it. In the example above the weight becomes 1.
			if (weight == 0 && weightList [i] > 0) {
				weight = 1;
			}
			newWeightList.Add (weight);
		}
		weightList = newWeightList;

		// A rare supplement stacks a second adjustment, with the same clamping, on top of the
		// drink-adjusted weights.
		if (rareSupplementInfo != null) {
			var newWeightList2 = new List<int> ();
			for (int i = 0; i < targetOyajiIdList.Count; i++) {
				var targetOyajiInfo = dataManager.GetOyajiInfo (targetOyajiIdList [i]);
				var weight = Mathf.Max (0, weightList [i] + (int)(100f * rareSupplementInfo.GetVal (targetOyajiInfo.rare)));
				if (weight == 0 && weightList [i] > 0) {
					weight = 1;
				}
				newWeightList2.Add (weight);
			}
			weightList = newWeightList2;
		}

		if (targetOyajiIdList.Count > 0) {
			var boxIndex = Utils.GetRandomIndexFromWeigthTable (weightList.ToArray ());
			return targetOyajiIdList [boxIndex];
		}

		return -1;
	}

	/// <summary>
	/// Floor babies get ids 0 to 5 and tree babies get ids 6 to 11.
	/// </summary>
	private int RandomBabyId (int positionType)
	{
		int ret = Utils.random.Next (6);

		if (positionType == 0) {
			return ret;
		} else {
			return ret + 6;
		}
	}

	private long RandomGrowthTime (long growthTime)
	{
		// Extends the base time by a random fraction between 0 and RANDOM_GROWTH_TIME_COEFFICIENT.
		// For example, 1000 with coefficient 0.5 yields 1000 to 1500.
		return growthTime + (long)(growthTime * UnityEngine.Random.Range (0f, RANDOM_GROWTH_TIME_COEFFICIENT));
	}

	private long RandomLifeTime (long lifeTime)
	{
		return lifeTime + (long)(lifeTime * UnityEngine.Random.Range (0f, RANDOM_LIFE_TIME_COEFFICIENT));
	}

	/// <summary>
	/// Returns an absolute time, currentTime plus the randomized growth duration. An active growth
	/// supplement multiplies that duration by its value 1, so a value of 0.5 halves it.
	/// </summary>
	private long CalcGrowUpTime (LevelInfo levelInfo, SupplementInfo growthSupplementInfo, long currentTime)
	{
		long growthTime;
		if (growthSupplementInfo != null) {
			growthTime = currentTime + (long)(RandomGrowthTime (levelInfo.growthTime) * growthSupplementInfo.GetVal (1));
		} else {
			growthTime = currentTime + RandomGrowthTime (levelInfo.growthTime);
		}

		return growthTime;
	}

	/// <summary>
	/// Applies a newly used item to the existing state. For item box type 0, only supplements of
	/// type 0 have an effect. Such a supplement rescales the time each slot in type code 2 has left
	/// before growUpTime by its value 1. It also rescales the wait until nextBirthBabyTime by its
	/// value 0, but only while a drink is active.
	/// </summary>
	private void ApplyNewItemEffect (int itemBoxType, int itemId, long currentTime)
	{
		if (itemBoxType == 0) {
			var supplementInfo = dataManager.GetSupplementInfo (itemId);
			if (supplementInfo.type == 0) {
				for (int i = 0; i < cageInfo.floorSize; i++) {
					var state = gameData.GetFloorState (i);
					if (state.type == 2) {
						// Only the remaining part of the wait is scaled. With 1000 ms left and a
						// factor of 0.5, growUpTime becomes currentTime + 500.
						var growUpTime = currentTime + (long)((state.growUpTime - currentTime) * supplementInfo.GetVal (1));
						gameData.UpdateFloorStateGrowUpTime (i, growUpTime);
					}
				}
				for (int i = 0; i < GetTreeSize (); i++) {
					var state = gameData.GetTreeState (i);
					if (state.type == 2) {
						var growUpTime = currentTime + (long)((state.growUpTime - currentTime) * supplementInfo.GetVal (1));
						gameData.UpdateTreeStateGrowUpTime (i, growUpTime);
					}
				}
				if (gameData.drinkId >= 0) {
					gameData.nextBirthBabyTime = currentTime + (long)((gameData.nextBirthBabyTime - currentTime) * supplementInfo.GetVal (0));
				}
			}
		} else if (itemBoxType == 1) {
			var stoneInfo = dataManager.GetStoneInfo (itemId);
			// A stone of subType 7 clears the sick flag and every slot's sick time. It pushes
			// sickStartTime past the stone's effect time plus the level's sickTime. The
			// zero-sickTime check only logs, and the reset still happens.
			if (stoneInfo.subType == 7) {
				if (dataManager.GetLevelInfo (gameData.level).sickTime == 0) {
					Debug.LogError ("levelInfo.sickTime == 0.");
				}
				gameData.isSick = false;
				var levelInfo = dataManager.GetLevelInfo (gameData.level);
				gameData.sickStartTime = currentTime + stoneInfo.effectTime + levelInfo.sickTime;
				gameData.ClearAllSickTime ();
			} else if (stoneInfo.subType == 6) {
				if (dataManager.GetLevelInfo (gameData.level).sickTime == 0) {
					Debug.LogError ("levelInfo.sickTime == 0.");
				}
				// A stone of subType 6 sets sickStartTime to the current time.
				gameData.sickStartTime = currentTime;
			}
		}
	}

	private void SetFloorStateAdult (int position, int id, long currentTime)
	{
		var levelInfo = dataManager.GetLevelInfo (gameData.level);
		long recognizeTime = currentTime;
		// The life span is scaled by drink 0's lifeTimeCoefficient whatever drink is active, and
		// the recognize time is set to now.
		long lifeTime = currentTime + (long)(RandomLifeTime (levelInfo.lifeTime) * dataManager.GetDrinkInfo (0).lifeTimeCoefficient);
		gameData.SetFloorStateAdult (position, id, recognizeTime, lifeTime, currentTime);
	}

	private void SetTreeStateAdult (int position, int id, long currentTime)
	{
		var levelInfo = dataManager.GetLevelInfo (gameData.level);
		long recognizeTime = currentTime;
		long lifeTime = currentTime + (long)(RandomLifeTime (levelInfo.lifeTime) * dataManager.GetDrinkInfo (0).lifeTimeCoefficient);
		gameData.SetTreeStateAdult (position, id, recognizeTime, lifeTime, currentTime);
	}

	/// <summary>
	/// Advances one floor slot's type code and returns whether it changed. Several steps can run in
	/// one call: 1 always becomes 2, and 2 becomes 3 once growUpTime has passed. The times compared
	/// come from the state read at the start.
	/// </summary>
	private bool UpdateFloorState (int position, long currentTime)
	{
		bool hasChanged = false;
		var state = gameData.GetFloorState (position);
		var t = state.type;
		if (t == 1) {
			gameData.UpdateFloorState (position, 2);
			t = 2;
			hasChanged = true;
		}
		if (t == 2 && currentTime >= state.growUpTime) {
			gameData.UpdateFloorState (position, 3);
			gameData.UpdateFloorStateRecognizeTime (position, currentTime);
			t = 3;
			hasChanged = true;
		}
		// A zero sickTime means no sickness is scheduled. Because the sick step sets t to 4, the
		// life check below cannot also run in the same call.
		if (t == 3 && state.sickTime > 0 && currentTime >= state.sickTime) {
			gameData.UpdateFloorState (position, 4);
			Debug.Log ("update sick");
			t = 4;
			hasChanged = true;
		}
		if (t == 3 && gameData.oyajiLifeTimeEnabled) {
			var hasActiveLifeSupplement = GetActiveSupplement (2, currentTime) != null;
			// Life only expires while oyajiLifeTimeEnabled is set, no drink is active and no
			// supplement of kind 2 is active. Otherwise a slot in type code 3 stays there past
			// lifeTime.
			if (gameData.drinkId < 0 && !hasActiveLifeSupplement && currentTime >= state.lifeTime) {
				gameData.UpdateFloorState (position, 5);
				t = 5;
				hasChanged = true;
			}
		}
		return hasChanged;
	}

	/// <summary>
	/// Rebuilds the floor slot's visible object from its new type code. Code 2 shows a baby built
	/// from babyId, 3 replaces any current object with the adult for val, 4 is a sick adult and 5
	/// is the flower for that val.
	/// </summary>
	private void UpdateFloorOyaji (int position, int beforeType)
	{
		var state = gameData.GetFloorState (position);

		if (state.type == 2) {
			var oyaji = CreateBabyObject (state.babyId);
			oyajiManager.SetFloorOyaji (position, oyaji, true, true, true);
		} else if (state.type == 3) {
			var oyaji = CreateOyajiObject (state.val);
			if (oyajiManager.IsExistFloorOyaji (position)) {
				oyajiManager.DisappearFloorOyaji (position);
			}
			oyajiManager.SetFloorOyaji (position, oyaji, true, true, true);
		} else if (state.type == 4) {
			// A slot that was already an adult (type code 3) is not rebuilt. Its position is
			// queued and the object walks to its base position, where WaitFloorSick adds the sick
			// effect. In every other case the object is created straight away with the effect.
			if (beforeType != 3) {
				var oyaji = CreateOyajiObject (state.val);
				if (oyajiManager.IsExistFloorOyaji (position)) {
					oyajiManager.DisappearFloorOyaji (position);
				}
				oyajiManager.SetFloorOyaji (position, oyaji, true, true, true);
				oyajiManager.SetFloorSickEffect (position);
			} else {
				floorSickPositionQueue.Enqueue (position);
				oyajiManager.GotoFloorBasePosition (position);
			}
		} else if (state.type == 5) {
			if (oyajiManager.IsExistFloorOyaji (position)) {
				// The flower replaces the object at once only if it is already at its base
				// position. Otherwise the position is queued for WaitFloorDead.
				if (oyajiManager.IsFloorBasePosition (position)) {
					var oyajiInfo = dataManager.GetOyajiInfo (state.val);
					var oyaji = CreateFlowerObject (oyajiInfo.flowerId);
					oyajiManager.DisappearFloorOyaji (position);
					oyajiManager.SetFloorOyaji (position, oyaji, true, true, true);
				} else {
					floorDeadPositionQueue.Enqueue (position);
					oyajiManager.GotoFloorBasePosition (position);
				}
			} else {
				var oyajiInfo = dataManager.GetOyajiInfo (state.val);
				var oyaji = CreateFlowerObject (oyajiInfo.flowerId);
				oyajiManager.SetFloorOyaji (position, oyaji, true, true, true);
			}
		}
	}

	/// <summary>
	/// Tree counterpart of UpdateFloorState with the same chain of type-code steps, conditions and
	/// ordering.
	/// </summary>
	private bool UpdateTreeState (int position, long currentTime)
	{
		bool hasChanged = false;
		var state = gameData.GetTreeState (position);
		var t = state.type;
		if (t == 1) {
			gameData.UpdateTreeState (position, 2);
			t = 2;
			hasChanged = true;
		}
		if (t == 2 && currentTime >= state.growUpTime) {
			gameData.UpdateTreeState (position, 3);
			gameData.UpdateTreeStateRecognizeTime (position, currentTime);
			t = 3;
			hasChanged = true;
		}
		if (t == 3 && state.sickTime > 0 && currentTime >= state.sickTime) {
			gameData.UpdateTreeState (position, 4);
			t = 4;
			hasChanged = true;
		}
		if (t == 3 && gameData.oyajiLifeTimeEnabled) {
			var hasActiveLifeSupplement = GetActiveSupplement (2, currentTime) != null;
			if (gameData.drinkId < 0 && !hasActiveLifeSupplement && currentTime >= state.lifeTime) {
				gameData.UpdateTreeState (position, 5);
				t = 5;
				hasChanged = true;
			}
		}
		return hasChanged;
	}

	/// <summary>
	/// Tree counterpart of UpdateFloorOyaji, using the tree queues and tree base positions.
	/// </summary>
	private void UpdateTreeOyaji (int position, int beforeType)
	{
		var state = gameData.GetTreeState (position);

		if (state.type == 2) {
			var oyaji = CreateBabyObject (state.babyId);
			oyajiManager.SetTreeOyaji (position, oyaji, true, true, true);
		} else if (state.type == 3) {
			var oyaji = CreateOyajiObject (state.val);
			if (oyajiManager.IsExistTreeOyaji (position)) {
				oyajiManager.DisappearTreeOyaji (position);
			}
			oyajiManager.SetTreeOyaji (position, oyaji, true, true, true);
		} else if (state.type == 4) {
			if (beforeType != 3) {
				var oyaji = CreateOyajiObject (state.val);
				if (oyajiManager.IsExistTreeOyaji (position)) {
					oyajiManager.DisappearTreeOyaji (position);
				}
				oyajiManager.SetTreeOyaji (position, oyaji, true, true, true);
				oyajiManager.SetTreeSickEffect (position);
			} else {
				treeSickPositionQueue.Enqueue (position);
				oyajiManager.GotoTreeBasePosition (position);
			}
		} else if (state.type == 5) {
			if (oyajiManager.IsExistTreeOyaji (position)) {
				if (oyajiManager.IsTreeBasePosition (position)) {
					var oyajiInfo = dataManager.GetOyajiInfo (state.val);
					var oyaji = CreateFlowerObject (oyajiInfo.flowerId);
					oyajiManager.DisappearTreeOyaji (position);
					oyajiManager.SetTreeOyaji (position, oyaji, true, true, true);
				} else {
					treeDeadPositionQueue.Enqueue (position);
					oyajiManager.GotoTreeBasePosition (position);
				}
			} else {
				var oyajiInfo = dataManager.GetOyajiInfo (state.val);
				var oyaji = CreateFlowerObject (oyajiInfo.flowerId);
				oyajiManager.SetTreeOyaji (position, oyaji, true, true, true);
			}
		}
	}

	/// <summary>
	/// Drains the given queue and adds the sick effect for each position whose object has reached
	/// its base position. It returns the positions still waiting, so the caller must keep the
	/// returned queue, because the queue passed in is left empty.
	/// </summary>
	private Queue<int> WaitFloorSick (Queue<int> positionQueue)
	{
		var remainPositionQueue = new Queue<int> ();
		while (positionQueue.Count > 0) {
			var position = positionQueue.Dequeue ();
			if (oyajiManager.IsFloorBasePosition (position)) {
				oyajiManager.SetFloorSickEffect (position);
			} else {
				remainPositionQueue.Enqueue (position);
			}
		}

		return remainPositionQueue;
	}

	/// <summary>
	/// Tree counterpart of WaitFloorSick with the same draining and return rule.
	/// </summary>
	private Queue<int> WaitTreeSick (Queue<int> positionQueue)
	{
		var remainPositionQueue = new Queue<int> ();
		while (positionQueue.Count > 0) {
			var position = positionQueue.Dequeue ();
			if (oyajiManager.IsTreeBasePosition (position)) {
				oyajiManager.SetTreeSickEffect (position);
			} else {
				remainPositionQueue.Enqueue (position);
			}
		}

		return remainPositionQueue;
	}

	/// <summary>
	/// Drains the queue in the same way as WaitFloorSick. Each position that has reached its base
	/// position is swapped for its flower object. waitAtBasePosition sends the new flower back to
	/// its base. isCollectMode moves every floor position on the same line to z -500.
	/// </summary>
	private Queue<int> WaitFloorDead (Queue<int> positionQueue, bool waitAtBasePosition, bool isCollectMode)
	{
		var remainPositionQueue = new Queue<int> ();
		while (positionQueue.Count > 0) {
			var position = positionQueue.Dequeue ();
			if (oyajiManager.IsFloorBasePosition (position)) {
				var oyajiInfo = dataManager.GetOyajiInfo (gameData.GetFloorState (position).val);
				var oyaji = CreateFlowerObject (oyajiInfo.flowerId);
				oyajiManager.DisappearFloorOyaji (position);
				oyajiManager.SetFloorOyaji (position, oyaji, true, true, true);
				if (waitAtBasePosition) {
					oyajiManager.GotoFloorBasePosition (position);
				}
				if (isCollectMode) {
					MoveFloorOyajiZ (cageInfo.GetOyajiPositionInfo ().GetSameLineFloorPositionList (position), -500f);
				}
			} else {
				remainPositionQueue.Enqueue (position);
			}
		}

		return remainPositionQueue;
	}

	/// <summary>
	/// Tree counterpart of WaitFloorDead, using tree states, tree base positions and the same-line
	/// tree position list.
	/// </summary>
	private Queue<int> WaitTreeDead (Queue<int> positionQueue, bool waitAtBasePosition, bool isCollectMode)
	{
		var remainPositionQueue = new Queue<int> ();
		while (positionQueue.Count > 0) {
			var position = positionQueue.Dequeue ();
			if (oyajiManager.IsTreeBasePosition (position)) {
				var oyajiInfo = dataManager.GetOyajiInfo (gameData.GetTreeState (position).val);
				var oyaji = CreateFlowerObject (oyajiInfo.flowerId);
				oyajiManager.DisappearTreeOyaji (position);
				oyajiManager.SetTreeOyaji (position, oyaji, true, true, true);
				if (waitAtBasePosition) {
					oyajiManager.GotoTreeBasePosition (position);
				}
				if (isCollectMode) {
					MoveTreeOyajiZ (cageInfo.GetOyajiPositionInfo ().GetSameLineTreePositionList (position), -500f);
				}
			} else {
				remainPositionQueue.Enqueue (position);
			}
		}

		return remainPositionQueue;
	}
}
