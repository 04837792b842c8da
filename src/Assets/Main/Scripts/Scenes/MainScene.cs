/*
 * Runs the main scene as a state machine that is stepped one call at a time. Proc receives the
 * current State, does one step of work for it, and picks the next step with SetNextState; a few
 * steps use goto case to fall straight into the next one in the same call. MAIN_INIT is the hub:
 * it checks pending quests, packages, tutorials and the special diary in priority order before
 * entering MAIN, which advances every floor and tree position with currentTime and routes to
 * collection, diary events, pinch zoom, drinks or the item box. Most side flows follow an INIT,
 * wait-for-button, FINAL pattern that creates a dialog, reads the pressed button from touched,
 * then destroys the dialog and returns to MAIN_INIT or to a recorded state. Shared fields carry
 * data between steps, such as the selected drink and item, the position queues filled by the
 * cursor handler, and afterTweetState and afterAidAdState, which tell the tweet, LINE and ad flows
 * where to resume.
 */
#define CONSOLE_DEBUG

using UnityEngine;
using System;
using System.Collections.Generic;
using SmoothMoves;

public partial class MainScene : AbstractScene, INetworkClient {
	/// <summary>
	/// Handles exactly one step per call. Locals declared in one case (contents, levelInfo, list,
	/// messages, statusChanged, diaryInfo, newOyajiId, stockNum, tutorialOyajiObject) share the
	/// switch's scope and are reused by later cases, so a rename in one case can break another.
	/// Anything that must survive to a later call is kept in fields instead.
	/// </summary>
	protected override void Proc(Enum state){
		// The state name is stored as text each call, so it always shows the step being run right
		// now.
		debugState = ((State)state).ToString();
		// While the hint banner's dialog is open no step runs at all. The state is left unchanged,
		// so the same step runs again once the dialog is gone.
		if(hintBannerManager.IsShownDialog()){
			return;
		}
		switch((State)state){
			
		// INIT only forwards to the opening fade.
		case State.INIT:
			SetNextState(State.FADE_OPEN);
			break;
			
		case State.FADE_OPEN:
			// The opening fade is held back while the scene manager is still unloading. Since the
			// state stays FADE_OPEN, this check repeats on each call until unloading ends.
			if(!sceneManager.IsUnloading){
				sceneFade.Open(true);
				EnqueueWait(sceneFade);
				// Players who have finished the intro tutorial go to normal play. Everyone else
				// gets the main BGM, has isTutorial set, and starts the scripted intro chain.
				if(gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_INTRO)){
					// The banner has a percentage chance of appearing: Next(100) gives 0 to 99, so
					// with HINT_BANNER_DISPLAY_RATE at 30, draws 0 to 29 enable it, about 30 times
					// in 100. It is only considered when a new diary hint exists.
					if(gameData.HaveNewDiaryHint()
						&& Utils.random.Next(100) < HINT_BANNER_DISPLAY_RATE){
						hintBannerManager.SetEnabeld(true);
					}
					SetNextState(State.MAIN_INIT);
				}
				else{
					soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
					isTutorial = true;
					SetNextState(State.INTRO_TUTORIAL_MESSAGE_1_INIT);
				}
			}
			break;
			
		// MAIN_INIT is where nearly every flow comes back to. It takes at most one pending event
		// per pass in a fixed priority: the time error, cleared quests, new quests, new packages,
		// the tweet tutorial, the second diary tutorial, and the special diary. Only when none
		// apply does it enter MAIN.
		case State.MAIN_INIT:
			// timeErrorDispFlg is set when the time error dialog opens and Proc never clears it.
			// So MAIN_INIT raises the message by itself only once; after that it appears only when
			// COLLECT, a drink button or ITEM_BOX is pressed in MAIN.
			if(!timeErrorDispFlg && isTimeError){
				soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
				SetNextState(State.TIME_ERROR_MESSAGE_INIT);
			}
			else{
				// All three queues are rebuilt on each pass. The first non-empty one wins, and its
				// flow ends back in MAIN_INIT, which rebuilds them again. Quests are therefore
				// handled before packages even when both are pending.
				clearQuestIdQueue = CreateClearQuestIdQueue();
				newQuestIdQueue = CreateNewQuestIdQueue();
				newPackageIdQueue = CreateNewPackageIdQueue();
				if(clearQuestIdQueue.Count > 0){
					soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
					// Main-screen buttons are switched off before any popup flow, so presses
					// behind the dialog cannot be picked up in MAIN later. The final else turns
					// them back on.
					SetAllButtonColliderEnabled(false);
					SetNextState(State.CLEAR_QUEST_INIT);
				}
				else if(newQuestIdQueue.Count > 0){
					soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
					SetAllButtonColliderEnabled(false);
					SetNextState(State.GET_NEW_QUEST_INIT);
				}
				else if(newPackageIdQueue.Count > 0){
					SetAllButtonColliderEnabled(false);
					SetNextState(State.GET_NEW_PACKAGE_INIT);
				}
				else if(!gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_TWEET)
					&& gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_DIARY_1)){
					// The tweet tutorial runs after the first diary tutorial is finished and
					// before the tweet tutorial is marked done. DIARY_TUTORIAL_1_MESSAGE_1 also
					// goes straight to it, so this branch mainly catches a run that stopped
					// between the two.
					SetNextState(State.TWEET_TUTORIAL_MESSAGE_1_INIT);
				}
				else if(!gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_DIARY_2)
					&& gameData.GetQuestState(GameData.TUTORIAL_DIARY_2_QUEST_ID) == 2){
					// The second diary tutorial starts once its quest reports state 2 and the
					// tutorial is not yet finished. The special diary below is triggered by the
					// same value on its own quest.
					SetNextState(State.DIARY_TUTORIAL_2_MESSAGE_1_INIT);
				}
				else if(!gameData.IsUnlockedDiary(OL_KANA_PACK_SP_DIARY_ID)
					&& gameData.GetQuestState(OL_KANA_PACK_SP_DIARY_TRIGER_QUEST_ID) == 2){
					// The special diary is offered only while it is still locked. SP_DIARY_INIT
					// unlocks it straight away, so after that this branch no longer matches.
					spDiaryId = OL_KANA_PACK_SP_DIARY_ID;
					SetNextState(State.SP_DIARY_INIT);
				}
				else{
					soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
					// canCreateTreeOyaji is turned on once the tree tutorial is finished. The flag
					// check saves the game only on that first pass, not on every return to
					// MAIN_INIT.
					if(!gameData.canCreateTreeOyaji && gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_TREE)){
						gameData.canCreateTreeOyaji = true;
						gameData.Save();
					}
					CheckNewHint();
					SetAllButtonColliderEnabled(true);
					SetNextState(State.MAIN);
					// goto case runs MAIN in this same call rather than waiting one more call.
					goto case State.MAIN;
				}
			}
			break;
			
		case State.MAIN:
			// A cursor pointing at the drink buttons is shown while no drink is active. The null
			// check keeps it to a single instance, and each branch below that leaves MAIN destroys
			// it.
			if(gameData.drinkId == GameData.DRINK_ID_NONE
				&& tutorialCursor == null){
				tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer8");
				tutorialCursor.transform.Translate(200F, ITEM_BOX_BACK_BUTTON_POS_Y, 0F);
				tutorialCursor.SetInfo(423F, 109F);
			}
			// These lists let all position updates finish before any visuals change. Positions
			// whose type was 1 before updating are passed to CheckDiaryEvent. Positions that
			// changed are stored as pairs of position and previous type for UpdateFloorOyaji and
			// UpdateTreeOyaji.
			bool statusChanged = false;
			List<int> floorOyajiPowerReducedPositions = new List<int>();
			List<int> treeOyajiPowerReducedPositions = new List<int>();
			List<int[]> newFloorStates = new List<int[]>();
			List<int[]> newTreeStates = new List<int[]>();
			// The type is read before UpdateFloorState runs, so each stored pair keeps the type
			// the position had before this update.
			for(int i = 0; i < cageInfo.floorSize; i++){
				int orgType = gameData.GetFloorState(i).type;
				if(orgType == 1){
					floorOyajiPowerReducedPositions.Add(i);
				}
				if(UpdateFloorState(i, currentTime)){
					newFloorStates.Add(new int[]{i, orgType});
				}
			}
			// Trees get the same treatment, bounded by GetTreeSize() rather than a field of
			// cageInfo.
			for(int i = 0; i < GetTreeSize(); i++){
				int orgType = gameData.GetTreeState(i).type;
				if(orgType == 1){
					treeOyajiPowerReducedPositions.Add(i);
				}
				if(UpdateTreeState(i, currentTime)){
					newTreeStates.Add(new int[]{i, orgType});
				}
			}
			// The supplement in GetActiveSupplement slot 0 is looked up once and given to
			// CheckDiaryEvent together with the power-reduced positions.
			SupplementInfo activeSupplement = GetActiveSupplement(0, currentTime);
			// CheckDiaryEvent fills diaryEventQueue. The loop below clears the saved state of
			// every position where an event will create an oyaji, before any visual update.
			CheckDiaryEvent(diaryEventQueue, floorOyajiPowerReducedPositions, treeOyajiPowerReducedPositions, currentTime, activeSupplement);
			foreach(DiaryEventInfo diaryEventInfo in diaryEventQueue){
				for(int i = 0; i < diaryEventInfo.GetCreationPositionNum(); i++){
					int position = diaryEventInfo.GetCreationPosition(i);
					// One int encodes both areas: values below 10 are floor slots, and 10 or above
					// are tree slots given by position % 10. For example, 3 is floor slot 3 and 13
					// is tree slot 3.
					if(position < 10){
						gameData.ClearFloorState(position);
					}
					else{
						gameData.ClearTreeState(position % 10);
					}
				}
			}
			// statusChanged is derived from the two lists, so it is true when at least one floor
			// or tree position changed type on this pass.
			statusChanged = newFloorStates.Count > 0 || newTreeStates.Count > 0;
			// Visuals are updated from the stored previous type, after the diary clearing above,
			// so an oyaji replaced by an event is not redrawn from stale state.
			foreach(int[] newFloorState in newFloorStates){
				UpdateFloorOyaji(newFloorState[0], newFloorState[1]);
			}
			foreach(int[] newTreeState in newTreeStates){
				UpdateTreeOyaji(newTreeState[0], newTreeState[1]);
			}
			// Each Wait call gets the pending queue and its result is stored back. Whatever it
			// returns is what the next call, here or in the collect or diary steps, continues
			// with.
			floorSickPositionQueue = WaitFloorSick(floorSickPositionQueue);
			treeSickPositionQueue = WaitTreeSick(treeSickPositionQueue);
			floorDeadPositionQueue = WaitFloorDead(floorDeadPositionQueue, false, false);
			treeDeadPositionQueue = WaitTreeDead(treeDeadPositionQueue, false, false);
			// The title counter is refreshed only when something changed, from GetOyajiNum().
			if(statusChanged){
				title.SetCurrentNum(gameData.GetOyajiNum());
				// Saving is held off until the item tutorial is finished. The same guard appears
				// after a drink is used, so progress made before that tutorial is not written
				// here.
				if(gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_ITEM)) {
					gameData.Save();
				}
			}
			bool isFirstOyajiMessageEnable = false;
			bool isFirstFlowerMessageEnable = false;
			bool isFirstSickMessageEnable = false;
			// Each first-time tutorial becomes due when it is unfinished and its count turns
			// positive: any oyaji for the item tutorial, any flower for the flower tutorial, any
			// sick one for the sick tutorial.
			if(!gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_ITEM)) {
				isFirstOyajiMessageEnable = gameData.GetOyajiNum() > 0;
			}
			if(!gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_FLOWER)) {
				isFirstFlowerMessageEnable = gameData.GetFlowerNum() > 0;
			}
			if(!gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_SICK)) {
				isFirstSickMessageEnable = gameData.GetSickNum() > 0;
			}
			// Only one branch runs per call, in this order: a pending scene change, diary events,
			// first-time tutorials, the start of a pinch, then button presses. nextScene is set
			// outside this method.
			if(nextScene != null){
				hintBannerManager.SetEnabeld(false);
				SetAllButtonColliderEnabled(false);
				Utils.Destroy(tutorialCursor);
				SetNextState(State.CHANGE_SCENE_INIT);
			}else if(diaryEventQueue.Count > 0){
				// The sub menu and the item slot window are put away before a diary event so
				// neither is left over the event view.
				if(mainMenu.mode == MainMenu.Mode.SUB){
					mainMenu.CloseSubMenu();
				}
				if(itemSlotWindow){
					itemSlotWindow.PlayDisappearAnimation();
				}
				hintBannerManager.SetEnabeld(false);
				SetAllButtonColliderEnabled(false);
				Utils.Destroy(tutorialCursor);
				SetNextState(State.DIARY_EVENT_MODE_INIT);
			}else if(isFirstOyajiMessageEnable || isFirstFlowerMessageEnable || isFirstSickMessageEnable){
				if(mainMenu.mode == MainMenu.Mode.SUB){
					mainMenu.CloseSubMenu();
				}
				if(itemSlotWindow){
					itemSlotWindow.PlayDisappearAnimation();
				}
				SetAllButtonColliderEnabled(false);
				// When several tutorials are due, the item one runs first, then the flower one,
				// then the sick one. The others stay due because their finished flags are still
				// unset, and they fire on later passes through MAIN.
				if(isFirstOyajiMessageEnable){
					// A 1.5 second wait is queued before the item tutorial message.
					EnqueueWait(new WaitTimer(1.5F));
					SetNextState(State.ITEM_TUTORIAL_MESSAGE_1_INIT);
				}
				else if(isFirstFlowerMessageEnable){
					SetNextState(State.FLOWER_TUTORIAL_MESSAGE_INIT);
				}
				else{
					SetNextState(State.SICK_TUTORIAL_MESSAGE_INIT);
				}
				Utils.Destroy(tutorialCursor);
			}else if(pinchStartFlg){
				// Pinch mode only begins from MAIN; the tutorial cursor is removed first.
				Utils.Destroy(tutorialCursor);
				SetNextState(State.PINCH_MODE_INIT);
			}else{
				// touched holds the button reported for this call. Buttons not listed here are
				// ignored in MAIN.
				switch(touched){
					
				case Button.COLLECT:
					// A time error blocks collecting, drinks and the item box alike; each of them
					// plays the open sound and shows the time error dialog instead. Otherwise
					// collecting needs at least one collectable position or a drop bonus lying on
					// the field, and the NG sound and a message answer when neither exists.
					if(isTimeError){
						soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
						SetNextState(State.TIME_ERROR_MESSAGE_INIT);
					}
					else if(gameData.GetCollectablePositionNum() > 0
						|| gameData.GetDropBonusNum() > 0){
						soundManager.PlaySeVo(SeVoId.SE_WHISTLE, false);
						// When every floor and tree position is sick and no drop bonus is chosen
						// yet, one is picked for the current level and saved. COLLECT_OYAJI_MODE
						// later drops it at the last position collected.
						if(gameData.GetSickNum() == (cageInfo.floorSize + GetTreeSize()) && gameData.dropBonusId < 0) {
							gameData.dropBonusId = dataManager.GetRandomDropBonusId(gameData.level);
							gameData.Save();
						}
						// The sick-collection counter restarts for each collect session.
						// COLLECT_OYAJI_MODE_FINAL_3 reads it to decide whether sickness ends.
						tempCollectedSickOyajiNum = 0;
						SetAllButtonColliderEnabled(false);
						SetNextState(State.COLLECT_OYAJI_MODE_INIT);
					}
					else{
						soundManager.PlaySeVo(SeVoId.SE_NG, false);
						SetAllButtonColliderEnabled(false);
						SetNextState(State.NO_COLLECT_OYAJI_MESSAGE_INIT);
					}
					Utils.Destroy(tutorialCursor);
					break;
					
				case Button.ITEM_SLOT:
					soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
					// The item slot window is created fresh on each press, and the state stays
					// MAIN, so main-screen play carries on while it is shown.
					itemSlotWindow = CreateItemSlotWindow();
					itemSlotWindow.PlayAppearAnimation();
					break;
					
				case Button.DRINK1:
				case Button.DRINK2:
				case Button.DRINK3:
				case Button.DRINK4:
				case Button.DRINK5:
					if(isTimeError){
						soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
						SetNextState(State.TIME_ERROR_MESSAGE_INIT);
					}
					else{
						soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
						// GetDrinkId turns the pressed drink button into a drink id, which the
						// confirm dialog and the USE branch read later.
						selectedDrinkId = GetDrinkId(touched);
						SetAllButtonColliderEnabled(false);
						SetNextState(State.USE_DRINK_CONFIRM_INIT);
					}
					Utils.Destroy(tutorialCursor);
					break;
					
				case Button.ITEM_BOX:
					if(isTimeError){
						soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
						SetNextState(State.TIME_ERROR_MESSAGE_INIT);
					}
					else{
						soundManager.PlaySeVo(SeVoId.SE_OK, false);
						SetAllButtonColliderEnabled(false);
						SetNextState(State.ITEM_BOX_MODE_INIT);
					}
					Utils.Destroy(tutorialCursor);
					break;
					
				case Button.CLOSE:
					soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
					// CLOSE here hides the item slot window with its disappear animation; MAIN
					// keeps running.
					itemSlotWindow.PlayDisappearAnimation();
					break;
				}
			}
			break;
			
		// Zoom works by parenting the scene layers under a new empty GameObject placed at the
		// pinch centre, so scaling that parent scales around the fingers. All UI is first moved
		// down by the screen height.
		case State.PINCH_MODE_INIT:
			MoveAllUI(gameScreen.height);
			pinchParent = new GameObject();
			// Screen y is turned into world y by measuring down from the required height and
			// negating. For example, with a required height of 960 and a pinch centre at y 300,
			// the parent goes to y -(960 - 300) = -660.
			pinchParent.transform.Translate(pinchStartCenterPos.x, -(gameScreen.requireHeight - pinchStartCenterPos.y), 0);
			// pinchParentBasePosition is the fixed point that every drag and pinch offset in
			// PINCH_MODE is measured from.
			pinchParentBasePosition = pinchParent.transform.position;
			layersTransform.parent = pinchParent.transform;
			pinchBackButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/BackButton");
			pinchBackButton.transform.localPosition = new Vector3(gameScreen.width / 2F, PINCH_BACK_BUTTON_POS_Y, 0);
			pinchBackButton.id = (int)Button.BACK;
			pinchBackButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			// Zoom restarts at 1 on each entry, because PINCH_MODE_FINAL resets the scale and puts
			// the layers back at the origin.
			currentZoomRatio = 1;
			pinchDistance = 0;
			pinchModeFlg = true;
			SetNextState(State.PINCH_MODE);
			break;
			
		// Each call handles one input phase. A new pinch re-anchors the pivot, an active pinch
		// zooms and pans, a one-finger move pans, and when nothing is held the result is
		// committed. Clamping then keeps the zoomed layers covering the screen.
		case State.PINCH_MODE:
			// Setting Transform.parent keeps world position, so detaching, moving the parent to
			// the new pinch centre and reattaching shifts the zoom pivot without the layers
			// jumping on screen.
			if(pinchStartFlg){
				layersTransform.parent = null;
				pinchParent.transform.position = Vector3.zero;
				pinchParent.transform.Translate(pinchStartCenterPos.x, -(gameScreen.requireHeight - pinchStartCenterPos.y), 0);
				pinchParentBasePosition = pinchParent.transform.position;
				layersTransform.parent = pinchParent.transform;
			}else if(isPinching){
				// The zoom step is the pinch distance divided by the visible width at the current
				// zoom. With a width of 640 at zoom 1, a distance of 320 gives 1 + 320 / 640 =
				// 1.5; at zoom 2 the same distance gives 2 + 320 / 320 = 3.
				tempZoomRatio = currentZoomRatio + pinchDistance / (gameScreen.requireWidth / currentZoomRatio);
				// The parent also follows the pinch centre: its position is the base minus how far
				// the centre has moved since the pinch began.
				Vector2 d = pinchStartCenterPos - pinchCenterPos;
				pinchParent.transform.position = new Vector3(pinchParentBasePosition.x - d.x, pinchParentBasePosition.y - d.y, pinchParentBasePosition.z);
			}else if(isPinchMoving){
				// A one-finger drag pans the same way, measured from where the move started.
				Vector2 d = pinchMoveStartPosition - pinchMovePosition;
				pinchParent.transform.position = new Vector3(pinchParentBasePosition.x - d.x, pinchParentBasePosition.y - d.y, pinchParentBasePosition.z);
			}else{
				// With no input the pending zoom becomes the current zoom, and the base position
				// is saved so the next gesture starts from where this one ended.
				if(tempZoomRatio != currentZoomRatio){
					currentZoomRatio = tempZoomRatio;
				}
				pinchParentBasePosition = pinchParent.transform.position;
			}
			// The zoom is limited to the range 1 to 3 before it is applied as the parent's x and y
			// scale.
			tempZoomRatio = Mathf.Clamp(tempZoomRatio, 1F, 3F);
			pinchParent.transform.localScale = new Vector3(tempZoomRatio, tempZoomRatio, 1);
			bool isFixed = false;
			// Horizontal clamp: the layers' left edge may not pass 0, and their right edge,
			// requireWidth × zoom + x, may not fall short of requireWidth. At zoom 2 with a width
			// of 640, x is kept between -640 and 0; an x of -700 is moved right by (640 - 1280) +
			// 700 = 60.
			if(layersTransform.position.x > 0){
				isFixed = true;
				pinchParent.transform.Translate(-layersTransform.position.x, 0, 0);
			}
			else if(gameScreen.requireWidth * tempZoomRatio + layersTransform.position.x < gameScreen.requireWidth){
				isFixed = true;
				pinchParent.transform.Translate((gameScreen.requireWidth - gameScreen.requireWidth * tempZoomRatio)
					- layersTransform.position.x, 0, 0);
			}
			// If a drag was clamped, the x parts of the base and the drag start are reset to where
			// things now stand. Otherwise, continuing the drag would compute from the old start
			// and the layers would snap back past the edge.
			if(isFixed){
				isFixed = false;
				if(isPinchMoving){
					pinchParentBasePosition = new Vector3(pinchParent.transform.position.x, 
						pinchParentBasePosition.y, pinchParentBasePosition.z);
					pinchMoveStartPosition = new Vector2(pinchMovePosition.x, pinchMoveStartPosition.y);
				}
			}
			// Vertical clamp over the visible height, requireHeight - AD_AREA_HEIGHT: y may not
			// drop below 0, and y - visible × zoom may not rise above -visible. With 800 visible
			// at zoom 2, y is kept between 0 and 800.
			if(layersTransform.position.y < 0){
				isFixed = true;
				pinchParent.transform.Translate(0, -layersTransform.position.y, 0);
			}
			else if(layersTransform.position.y - (gameScreen.requireHeight - AD_AREA_HEIGHT) * tempZoomRatio > -(gameScreen.requireHeight - AD_AREA_HEIGHT)){
				isFixed = true;
				pinchParent.transform.Translate(0, -(gameScreen.requireHeight - AD_AREA_HEIGHT)
					- layersTransform.position.y + (gameScreen.requireHeight - AD_AREA_HEIGHT) * tempZoomRatio, 0);
			}
			// The same reset is done for y, so a drag that hits the top or bottom edge continues
			// smoothly.
			if(isFixed && isPinchMoving){
				pinchParentBasePosition = new Vector3(pinchParentBasePosition.x, 
					pinchParent.transform.position.y, pinchParentBasePosition.z);
				pinchMoveStartPosition = new Vector2(pinchMoveStartPosition.x, pinchMovePosition.y);
			}
			switch(touched){
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				SetNextState(State.PINCH_MODE_FINAL);
				break;
			}
			break;
			
		// PINCH_MODE_FINAL undoes PINCH_MODE_INIT in reverse order and returns to MAIN_INIT, which
		// also rechecks pending events.
		case State.PINCH_MODE_FINAL:
			// The scale is reset before the layers are detached. Transform.parent keeps world
			// scale, so detaching while zoomed would move the zoom into the layers' own scale.
			pinchParent.transform.localScale = Vector3.one;
			layersTransform.parent = null;
			layersTransform.position = Vector3.zero;
			Utils.Destroy(pinchBackButton);
			Utils.Destroy(pinchParent);
			// The UI comes back up by the same screen height it was moved down by on entry.
			MoveAllUI(-gameScreen.height);
			pinchModeFlg = false;
			SetNextState(State.MAIN_INIT);
			break;
			
		case State.USE_DRINK_CONFIRM_INIT:
			// Unused assets are unloaded before the confirm dialog is built.
			Resources.UnloadUnusedAssets();
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			// The StringConst array is cloned before formatting, so the shared constant keeps its
			// placeholder for the next time the dialog is shown.
			string[] contents = (string[])StringConst.USE_DRINK_CONFIRM.Clone();
			contents[0] = string.Format(contents[0], dataManager.GetDrinkInfo(selectedDrinkId).name);
			// PINCH_MOVE_THRESHOLD is passed as both layout numbers of SetContents for the system
			// dialogs in this method; only the tweet dialog passes other values.
			systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton("SystemButtons/BackButton", "SystemButtons/UseButton",
				(int)Button.BACK, (int)Button.USE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.USE_DRINK_CONFIRM);
			break;
			
		case State.USE_DRINK_CONFIRM:
			switch(touched){
				
			case Button.USE:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				SetDrinkButtonState(selectedDrinkId);
				DrinkInfo drinkInfo = dataManager.GetDrinkInfo(selectedDrinkId);
				// endTime is when the new drink stops working; each targeted position's life time
				// is moved relative to it.
				long endTime = currentTime + drinkInfo.effectTime;
				List<int> floorTargetPositionList = gameData.GetDrinkTargetFloorPositionList();
				// Each targeted position keeps its remaining life time, counted from the end of
				// the running drink if there is one, or from now if not, and that remainder is
				// added to the new end time. Example: now 1000 and effectTime 500 give endTime
				// 1500. A lifeTime of 1800 with no drink becomes 1500 + 800 = 2300; with a drink
				// ending at 1200 it becomes 1500 + 600 = 2100.
				foreach(int position in floorTargetPositionList){
					GameData.PositionState positionState = gameData.GetFloorState(position);
					if(gameData.drinkId >= 0){
						gameData.UpdateFloorStateLifeTime(position, endTime + (positionState.lifeTime - gameData.drinkEndTime));
					} else {
						gameData.UpdateFloorStateLifeTime(position, endTime + (positionState.lifeTime - currentTime));
					}
				}
				List<int> treeTargetPositionList = gameData.GetDrinkTargetTreePositionList();
				foreach(int position in treeTargetPositionList){
					GameData.PositionState positionState = gameData.GetTreeState(position);
					if(gameData.drinkId >= 0){
						gameData.UpdateTreeStateLifeTime(position, endTime + (positionState.lifeTime - gameData.drinkEndTime));
					} else {
						gameData.UpdateTreeStateLifeTime(position, endTime + (positionState.lifeTime - currentTime));
					}
				}
				// The start and end times are stored after the loops because the loops read the
				// old drinkEndTime.
				gameData.drinkStartTime = currentTime;
				gameData.drinkEndTime = endTime;
				// Using the first drink on an empty field schedules a baby right away. Otherwise
				// the next birth is now plus the drink's birth time, multiplied by the active
				// supplement's drink-time coefficient; for example, birthTime 600 with a
				// coefficient of 0.5 gives now + 300.
				if(gameData.drinkId == GameData.DRINK_ID_NONE
					&& gameData.GetOyajiNum() == 0) {
					gameData.nextBirthBabyTime = currentTime;
				}else {
					SupplementInfo supplement = GetActiveSupplement(0, currentTime);
					if(supplement != null){
						gameData.nextBirthBabyTime = currentTime + (long)(drinkInfo.birthTime * supplement.GetVal(SupplementInfo.GROWTH_VAL_DRINK_TIME_COEFFICIENT));
					}else{
						gameData.nextBirthBabyTime = currentTime + drinkInfo.birthTime;
					}
				}
				// drinkId is written last because the checks above need its previous value.
				gameData.drinkId = selectedDrinkId;
				// As in MAIN, saving waits until the item tutorial is finished.
				if(gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_ITEM)) {
					gameData.Save();
				}
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.USE_DRINK_CONFIRM_FINAL);
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.USE_DRINK_CONFIRM_FINAL);
				break;
			}
			break;
			
		case State.USE_DRINK_CONFIRM_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
			
		// Collect mode closes its fade, shifts the collectable oyaji by -500 in z, moves the drop
		// bonuses to Layer17, and sends every oyaji to its base position. It then falls straight
		// into INIT_2 in the same call.
		case State.COLLECT_OYAJI_MODE_INIT:
			collectModeFade.Close();
			EnqueueWait(collectModeFade);
			// FINAL_3 later shifts the remaining collectable oyaji by COLLECT_OYAJI_MODE_OFFSET_Z,
			// and the drop bonuses go back to Layer22.
			MoveOyajiZ(gameData.GetCollectableFloorPositionList(),
				gameData.GetCollectableTreePositionList(), -500F);
			MoveLayer(dropBonusManager.transform, "Layers/Layer17");
			oyajiManager.mode = OyajiManager.Mode.COLLECT;
			oyajiManager.GotoBasePosition();
			SetNextState(State.COLLECT_OYAJI_MODE_INIT_2);
			goto case State.COLLECT_OYAJI_MODE_INIT_2;
			
		// Sick and dead transitions still pending from MAIN play out first. The dead queues get
		// true, true here, while the diary and flower steps pass true, false.
		case State.COLLECT_OYAJI_MODE_INIT_2:
			if(floorSickPositionQueue.Count > 0 || treeSickPositionQueue.Count > 0|| floorDeadPositionQueue.Count > 0|| treeDeadPositionQueue.Count > 0){
				floorSickPositionQueue = WaitFloorSick(floorSickPositionQueue);
				treeSickPositionQueue = WaitTreeSick(treeSickPositionQueue);
				// Once all four queues are empty, a wait of OYAJI_UPDATE_WAIT is queued before
				// INIT_3. If nothing was pending at all, INIT_3 runs in this same call with no
				// wait.
				floorDeadPositionQueue = WaitFloorDead(floorDeadPositionQueue, true, true);
				treeDeadPositionQueue = WaitTreeDead(treeDeadPositionQueue, true, true);
				if(floorSickPositionQueue.Count == 0 && treeSickPositionQueue.Count == 0 && floorDeadPositionQueue.Count == 0 && treeDeadPositionQueue.Count == 0){
					EnqueueWait(new WaitTimer(OYAJI_UPDATE_WAIT));
					SetNextState(State.COLLECT_OYAJI_MODE_INIT_3);
				}
			}else{
				SetNextState(State.COLLECT_OYAJI_MODE_INIT_3);
				goto case State.COLLECT_OYAJI_MODE_INIT_3;
			}
			break;

		// Nothing happens until every oyaji is waiting at its base. Then shadows are hidden, tap
		// cursors are built over each collectable floor and tree position, a back button is
		// placed, and the colliders are turned on.
		case State.COLLECT_OYAJI_MODE_INIT_3:
			if(oyajiManager.IsWaitingAtBase()){
				oyajiManager.SetFloorShadowRenderersEnabled(false);
				oyajiManager.SetTreeShadowRenderersEnabled(false);
				// levelUpAfterGuideBook is set when a guide book or drop bonus flow is left while
				// the back button is gone. On the pass that returns here with it set, nothing is
				// rebuilt; the flag is cleared below, so the next arrival builds the cursors
				// again.
				if(!levelUpAfterGuideBook){
					oyajiCursorManager = Utils.InstantiatePrefabComponent<OyajiCursorManager>("MainScene/OyajiCursorManager", "Layers/Layer16");
					oyajiCursorManager.SetInfo(cageInfo.GetOyajiPositionInfo(), gameData.GetCollectableFloorPositionList().ToArray(),
						gameData.GetCollectableTreePositionList().ToArray(), true);
					oyajiCursorManager.RegisterEventHandler(new OyajiCursorManager.EventHandler(OyajiCursorEventHandler));
				}
				// The back button is built only once per session and only while something remains
				// to collect. It takes the collect button's x and y and keeps its own z.
				if(!levelUpAfterGuideBook && collectBackButton == null) {
					if(gameData.GetCollectablePositionNum() > 0
						|| gameData.GetDropBonusNum() > 0)
					{
						collectBackButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/BackButton", "Layers/Layer17");
						collectBackButton.transform.position = new Vector3(collectButton.transform.position.x,
							collectButton.transform.position.y, collectBackButton.transform.position.z);
						collectBackButton.id = (int)Button.BACK;
						collectBackButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
					}
				}
				if(!levelUpAfterGuideBook) {
					Utils.SetCollidersEnabled(oyajiCursorManager.transform, true);
					Utils.SetCollidersEnabled(dropBonusManager.transform, true);
				}
				// The flag is cleared on each pass through here, whether or not it was set.
				levelUpAfterGuideBook = false;
				SetNextState(State.COLLECT_OYAJI_MODE);
			}
			break;
			
		// This step empties the floor and tree queues filled by the cursor handler since the last
		// call, so several taps in one frame are all collected here.
		case State.COLLECT_OYAJI_MODE:
			bool isCollected = false;
			bool forceUpdateTitle = false;
			while(selectedFloorPositionQueue.Count > 0){
				int position = selectedFloorPositionQueue.Dequeue();
				// CollectFloorOyaji returns the oyaji id. Its dead or sick type is read from
				// gameData before the position is cleared further down.
				int oyajiId = oyajiManager.CollectFloorOyaji(position);
				bool isDeadOyaji = (gameData.GetFloorState(position).type == GameData.PositionState.TYPE_DEAD);
				bool isSickOyaji = (gameData.GetFloorState(position).type == GameData.PositionState.TYPE_SICK);
				// Dead oyaji only play the dead sound. Sick ones play a voice and are counted for
				// the sickness check without giving points or exp. Healthy ones give their points
				// and exp.
				if(isDeadOyaji){
					soundManager.PlaySeVo(GetDeadSe(), false);
				}
				else{
					soundManager.PlaySeVo(GetVoice(), false);
					if(isSickOyaji) {
						tempCollectedSickOyajiNum++;
					}
					else {
						OyajiInfo oyajiInfo = dataManager.GetOyajiInfo(oyajiId);
						gameData.point += oyajiInfo.point;
						// AddExp is on the left of || so it runs for every healthy oyaji. Written
						// the other way round, once isCollected was true the call would be skipped
						// and the exp lost.
						isCollected = AddExp(gameData.level, oyajiInfo.exp) || isCollected;
					}
				}
				// The collect count is raised for every kind of oyaji, with the dead and sick
				// flags telling the counter which one it was.
				IncreaseCollectNum(oyajiId, isDeadOyaji, isSickOyaji);
				// The count is taken before this position is cleared, so a value of 1 means it is
				// the last collectable. If a drop bonus is chosen but none lies on the field yet,
				// it is placed here instead of clearing the position.
				if(gameData.GetCollectablePositionNum() == 1 && gameData.dropBonusId >= 0 && gameData.GetDropBonusNum() == 0) {
					dropBonusManager.SetFloorDropBonus(position, true);
					gameData.SetFloorStateDropBonus(position, gameData.dropBonusId);
				}
				else {
					gameData.ClearFloorState(position);
				}
				forceUpdateTitle = true;
			}
			// Tree positions repeat the floor logic through selectedTreePotisionQueue and the tree
			// variants of each call.
			while(selectedTreePotisionQueue.Count > 0){
				int position = selectedTreePotisionQueue.Dequeue();
				int oyajiId = oyajiManager.CollectTreeOyaji(position);
				bool isDeadOyaji = (gameData.GetTreeState(position).type == GameData.PositionState.TYPE_DEAD);
				bool isSickOyaji = (gameData.GetTreeState(position).type == GameData.PositionState.TYPE_SICK);
				if(isDeadOyaji){
					soundManager.PlaySeVo(GetDeadSe(), false);
				}
				else{
					soundManager.PlaySeVo(GetVoice(), false);
					if(isSickOyaji) {
						tempCollectedSickOyajiNum++;
					}
					else {
						OyajiInfo oyajiInfo = dataManager.GetOyajiInfo(oyajiId);
						gameData.point += oyajiInfo.point;
						isCollected = AddExp(gameData.level, oyajiInfo.exp) || isCollected;
					}
				}
				IncreaseCollectNum(oyajiId, isDeadOyaji, isSickOyaji);
				if(gameData.GetCollectablePositionNum() == 1 && gameData.dropBonusId >= 0 && gameData.GetDropBonusNum() == 0) {
					dropBonusManager.SetTreeDropBonus(position, true);
					gameData.SetTreeStateDropBonus(position, gameData.dropBonusId);
				}
				else {
					gameData.ClearTreeState(position);
				}
				forceUpdateTitle = true;
			}
			// When any AddExp call returned true, the sickness timer starts if it is not running
			// and the level's sickTime is positive: for example, sickTime 3000 gives now + 3000.
			// The back button is removed, and isWaitingLevelUpEffect stops this mode from
			// finishing before the effect starts.
			if(isCollected){
				// A sickStartTime of 0 is treated as not running; a running timer is left alone.
				if(gameData.sickStartTime == 0){
					LevelInfo currentLevelInfo = dataManager.GetLevelInfo(gameData.level);
					if(currentLevelInfo.sickTime > 0){
						gameData.sickStartTime = currentTime + currentLevelInfo.sickTime;
					}
				}
				Utils.Destroy(collectBackButton);
				collectBackButton = null;
				isWaitingLevelUpEffect = true;
			}
			if(forceUpdateTitle){
				title.SetCurrentNum(gameData.GetOyajiNum());
			}
			// After collecting, one path is chosen: show a new guide book entry, start the
			// level-up effect, finish because nothing is left, or read the buttons.
			if(newGuideBookQueue.Count > 0){
				Utils.Destroy(oyajiCursorManager);
				Utils.SetCollidersEnabled(dropBonusManager.transform, false);
				// The back button is destroyed whenever an AddExp call returns true, so a missing
				// one marks that case. levelUpAfterGuideBook is then set for
				// COLLECT_OYAJI_MODE_INIT_3, while an existing button is destroyed here.
				if(collectBackButton == null) {
					levelUpAfterGuideBook = true;
				}else{
					Utils.Destroy(collectBackButton);
					collectBackButton = null;
				}
				SetNextState(State.GET_NEW_OYAJI_INIT);
			}else if(startLevelUpEffectFlg){
				startLevelUpEffectFlg = false;
				isWaitingLevelUpEffect = false;
				Utils.Destroy(oyajiCursorManager);
				Utils.SetCollidersEnabled(dropBonusManager.transform, false);
				SetNextState(State.LEVEL_UP_INIT);
			}else if(!isWaitingLevelUpEffect
				&& gameData.GetCollectablePositionNum() == 0
				&& gameData.GetDropBonusNum() == 0)
			{
				// The mode ends only when no level-up is pending and there is nothing left to
				// collect or pick up. FINAL then waits for the collect animations.
				Utils.Destroy(oyajiCursorManager);
				Utils.SetCollidersEnabled(dropBonusManager.transform, false);
				Utils.Destroy(collectBackButton);
				collectBackButton = null;
				SetNextState(State.COLLECT_OYAJI_MODE_FINAL);
			}
			else{
				switch(touched){
					
				// Tapping a drop bonus clears its position, grants it, removes its object, and
				// goes to the message. GET_DROP_BONUS_MESSAGE_INIT reads dropBonusId before
				// resetting it, so the grant and the message both see the same id.
				case Button.FLOOR_DROP_ITEM:
					soundManager.PlaySeVo(SeVoId.SE_POINT, false);
					gameData.ClearFloorState(selectedDropBonusPosition);
					GetDropBonus(gameData.dropBonusId);
					Utils.Destroy(oyajiCursorManager);
					dropBonusManager.DestroyFloorDropBonus(selectedDropBonusPosition);
					Utils.SetCollidersEnabled(dropBonusManager.transform, false);
					// The same back-button check as for guide books decides whether the collect
					// setup is skipped on the return to INIT_3.
					if(collectBackButton == null) {
						levelUpAfterGuideBook = true;
					}else {
						Utils.Destroy(collectBackButton);
						collectBackButton = null;
					}
					SetNextState(State.GET_DROP_BONUS_MESSAGE_INIT);
					break;

				case Button.TREE_DROP_ITEM:
					soundManager.PlaySeVo(SeVoId.SE_POINT, false);
					gameData.ClearTreeState(selectedDropBonusPosition);
					GetDropBonus(gameData.dropBonusId);
					Utils.Destroy(oyajiCursorManager);
					dropBonusManager.DestroyTreeDropBonus(selectedDropBonusPosition);
					Utils.SetCollidersEnabled(dropBonusManager.transform, false);
					if(collectBackButton == null) {
						levelUpAfterGuideBook = true;
					}else {
						Utils.Destroy(collectBackButton);
						collectBackButton = null;
					}
					SetNextState(State.GET_DROP_BONUS_MESSAGE_INIT);
					break;
					
				// Back skips COLLECT_OYAJI_MODE_FINAL, whose only job is the back sound after
				// collecting ends; FINAL_2 still waits for running collections.
				case Button.BACK:
					soundManager.PlaySeVo(SeVoId.SE_BACK, false);
					Utils.Destroy(oyajiCursorManager);
					Utils.SetCollidersEnabled(dropBonusManager.transform, false);
					Utils.Destroy(collectBackButton);
					collectBackButton = null;
					SetNextState(State.COLLECT_OYAJI_MODE_FINAL_2);
					break;
				}
			}
			break;
			
		// Waits for collect animations to end before playing the back sound.
		case State.COLLECT_OYAJI_MODE_FINAL:
			if(!oyajiManager.IsCollecting()){
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				SetNextState(State.COLLECT_OYAJI_MODE_FINAL_2);
			}
			break;
			
		// This wait is repeated because the BACK path comes here directly, possibly while an oyaji
		// is still being collected.
		case State.COLLECT_OYAJI_MODE_FINAL_2:
			if(!oyajiManager.IsCollecting()){
				collectModeFade.Open(true);
				EnqueueWait(collectModeFade);
				oyajiManager.SetFloorShadowRenderersEnabled(true);
				oyajiManager.SetTreeShadowRenderersEnabled(true);
				SetNextState(State.COLLECT_OYAJI_MODE_FINAL_3);
			}
			break;
			
		case State.COLLECT_OYAJI_MODE_FINAL_3:
			// Sickness ends only when it is on, at least one sick oyaji was collected this
			// session, and none remain. The next sickness is then scheduled as now + the level's
			// sickTime, multiplied by the stone in GetActiveStone slot 6 if there is one: sickTime
			// 1000 with a coefficient of 1.5 gives now + 1500.
			if(gameData.isSick && tempCollectedSickOyajiNum > 0 && gameData.GetSickNum() == 0) {
				gameData.isSick = false;
				LevelInfo currentLevelInfo = dataManager.GetLevelInfo(gameData.level);
				StoneInfo activeStone = GetActiveStone(6, currentTime);
				if(activeStone != null){
					gameData.sickStartTime = currentTime + (long)(currentLevelInfo.sickTime * activeStone.GetVal(StoneInfo.GERM_VAL_SICK_TIME_COEFFICIENT));
				} else {
					gameData.sickStartTime = currentTime + currentLevelInfo.sickTime;
				}
				// All per-position sick timers are cleared together with the flag.
				gameData.ClearAllSickTime();
			}
			// Unlike MAIN, collect mode saves here without waiting for the item tutorial.
			gameData.Save();
			// Oyaji still collectable go back by COLLECT_OYAJI_MODE_OFFSET_Z and the drop bonuses
			// return to Layer22, after which motion restarts in main mode.
			MoveOyajiZ(gameData.GetCollectableFloorPositionList(),
				gameData.GetCollectableTreePositionList(), COLLECT_OYAJI_MODE_OFFSET_Z);
			MoveLayer(dropBonusManager.transform, "Layers/Layer22");
			oyajiManager.mode = OyajiManager.Mode.MAIN;
			oyajiManager.RestartMotion();
			SetNextState(State.MAIN_INIT);
			break;
			
		// Shows one guide book entry per pass from newGuideBookQueue. The dialog fade is closed
		// only if it is open, because this step repeats for each queued entry while the fade is
		// already closed.
		case State.GET_NEW_OYAJI_INIT:
			if(dialogFade.IsOpened()){
				dialogFade.Close();
				EnqueueWait(dialogFade);
			}
			int newOyajiId = newGuideBookQueue.Dequeue();
			guideBookDialog = Utils.InstantiatePrefabComponent<GuideBookDialog>("Commons/GuideBookDialog", "Layers/Layer9");
			guideBookDialog.SetInfo(dataManager, newOyajiId, dataManager.GetGuideBookId(newOyajiId), true);
			guideBookDialog.closeButton.id = (int)Button.CLOSE;
			guideBookDialog.closeButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			guideBookDialog.tweetButton.id = (int)Button.TWEET;
			guideBookDialog.tweetButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			guideBookDialog.lineButton.id = (int)Button.LINE;
			guideBookDialog.lineButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			guideBookDialog.SlideIn();
			EnqueueWait(guideBookDialog);
			// tweetGuideBookId remembers the entry so the tweet and LINE messages can describe it.
			tweetGuideBookId = newOyajiId;
			SetNextState(State.GET_NEW_OYAJI_INIT_2);
			break;
			
		case State.GET_NEW_OYAJI_INIT_2:
			soundManager.PlayBgmJgl(BgmJglId.JGL_BOOK, false);
			newGuideBookAnimation = Utils.InstantiatePrefabComponent<BoneAnimation>("Effects/NewGuideBookAnimation", "Layers/Layer8");
			newGuideBookAnimation.Play(NEW_GUIDE_BOOK_ANIMATION_NAME);
			newGuideBookEffect = Utils.InstantiatePrefabComponent<ParticleSystem>("Effects/NewGuideBookEffect", "Layers/Layer7");
			EnqueueWait(new WaitTimer(0.5F));
			SetNextState(State.GET_NEW_OYAJI_INIT_3);
			break;
			
		case State.GET_NEW_OYAJI_INIT_3:
			guideBookDialog.ShowButtons();
			SetNextState(State.GET_NEW_OYAJI);
			break;
			
		case State.GET_NEW_OYAJI:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				Utils.Destroy(newGuideBookEffect);
				Utils.Destroy(newGuideBookAnimation);
				// With more entries queued, the dialog is destroyed at once and the next one opens
				// without the fade or slide-out. The last entry slides out and reopens the fade.
				if(newGuideBookQueue.Count > 0){
					Utils.Destroy(guideBookDialog);
					SetNextState(State.GET_NEW_OYAJI_INIT);
				}
				else{
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					guideBookDialog.SlideOut();
					EnqueueWait(guideBookDialog);
					// Outside the editor, the Android activity is asked to run _showAidAd, and
					// WAIT_AID_AD polls until it closes before going to afterAidAdState. The Java
					// handles are disposed right after the call.
					if(!Application.isEditor){
						afterAidAdState = State.GET_NEW_OYAJI_FINAL;
						AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
						AndroidJavaObject activityObject = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
						activityObject.Call("_showAidAd");
						activityObject.Dispose();
						pluginClass.Dispose();
						SetNextState(State.WAIT_AID_AD);
					}else{
						SetNextState(State.GET_NEW_OYAJI_FINAL);
					}
				}
				break;
				
			// afterTweetState brings the tweet flow back to this same dialog, which stays open
			// behind the tweet confirm.
			case Button.TWEET:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				tweetMode = TweetMode.GUIDE_BOOK;
				afterTweetState = State.GET_NEW_OYAJI;
				SetNextState(State.TWEET_CONFIRM_INIT);
				break;
				
			case Button.LINE:
				// A successful LINE send counts toward tweetNum just like a tweet. A failure shows
				// the LINE error and then returns here.
				if(snsManager.SendLineMessage(string.Join("\n", CreateLineMessage(TweetMode.GUIDE_BOOK)))){
					gameData.tweetNum += 1;
				}else{
					tweetMode = TweetMode.GUIDE_BOOK;
					afterTweetState = State.GET_NEW_OYAJI;
					SetNextState(State.LINE_ERROR_MESSAGE_INIT);
				}
				break;
			}
			break;
			
		case State.GET_NEW_OYAJI_FINAL:
			// The main BGM is restarted only when levelUpAfterGuideBook is not set.
			if(!levelUpAfterGuideBook) {
				soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			}
			Utils.Destroy(guideBookDialog);
			SetNextState(State.COLLECT_OYAJI_MODE_INIT_3);
			break;
			
		// Level-up plays the jingle and animation, waits 0.5 seconds, adds the light effect and a
		// full-screen tap button, then runs a 4-second timer.
		case State.LEVEL_UP_INIT:
		    soundManager.PlayBgmJgl(BgmJglId.JGL_LEVELUP, false);

			levelUpAnimation = Utils.InstantiatePrefabComponent<BoneAnimation>("Effects/LevelUpAnimation", "Layers/Layer12");
			levelUpAnimation.Play(LEVEL_UP_ANIMATION_NAME);
			EnqueueWait(new WaitTimer(0.5F));
			SetNextState(State.LEVEL_UP_INIT_2);
			break;

		case State.LEVEL_UP_INIT_2:
			levelUpEffect = Utils.InstantiatePrefabComponent<ParticleSystem>("Effects/LevelUp_hikari001", "Layers/Layer15");
                  screenButton = Utils.InstantiatePrefabComponent<ButtonObject>("Commons/ScreenButton", "Layers/Layer15");
			screenButton.id = (int)Button.SCREEN;
                  screenButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			// timer is counted down in LEVEL_UP; the value 4 matches the 4.0F used there to work
			// out elapsed time.
			timer = 4;
                  SetNextState(State.LEVEL_UP);
			break;

		// The tap only ends the effect early once 2 seconds have passed. A tap at timer 2.5 (1.5
		// seconds elapsed) is ignored; a tap at 1.8 (2.2 elapsed) sets the timer to 0.
		case State.LEVEL_UP:
			timer -= Time.deltaTime;
			switch(touched) {

			case Button.SCREEN:
				if((4.0F - timer) >= 2F) {
					timer = 0;
				}
				break;
			}
			if(timer <= 0){
				SetNextState(State.LEVEL_UP_FINAL);
			}
			break;
			
		// After the effect is cleaned up, level bonuses of TYPE_CREATE_DROP_BONUS are skipped and
		// the first other bonus is shown. If none is left, the ad is shown outside the editor, and
		// play returns to collect mode.
		case State.LEVEL_UP_FINAL:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
                  Utils.Destroy(screenButton);
			Utils.Destroy(levelUpEffect);
			Utils.Destroy(levelUpAnimation);
			// The level is read again from gameData.level, after AddExp has already changed it.
			LevelInfo levelInfo = dataManager.GetLevelInfo(gameData.level);
			if(levelInfo.GetBonusNum() > 0){
				// For example, bonuses [drop, drop, point] leave bonusIndex at 2 and show the
				// point bonus. A single [drop] leaves it at 1, equal to the count, so no dialog
				// appears.
				bonusIndex = 0;
				while(bonusIndex < levelInfo.GetBonusNum()
					&& levelInfo.GetBonus(bonusIndex).type == LevelInfo.Bonus.TYPE_CREATE_DROP_BONUS) {
					bonusIndex++;
				}
				if(bonusIndex == levelInfo.GetBonusNum()){
					if(!Application.isEditor){
						afterAidAdState = State.COLLECT_OYAJI_MODE_INIT_3;
						AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
						AndroidJavaObject activityObject = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
						activityObject.Call("_showAidAd");
						activityObject.Dispose();
						pluginClass.Dispose();
						SetNextState(State.WAIT_AID_AD);
					}else{
						SetNextState(State.COLLECT_OYAJI_MODE_INIT_3);
					}
				}
				else{
					SetNextState(State.LEVEL_UP_BONUS_INIT);
				}
			}
			else{
				if(!Application.isEditor){
					afterAidAdState = State.COLLECT_OYAJI_MODE_INIT_3;
					AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject activityObject = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");
					activityObject.Call("_showAidAd");
					activityObject.Dispose();
					pluginClass.Dispose();
					SetNextState(State.WAIT_AID_AD);
				}else{
					SetNextState(State.COLLECT_OYAJI_MODE_INIT_3);
				}
			}
			break;
			
		// Each bonus is applied to gameData when its dialog opens, not when it closes; the save
		// happens when collect mode ends.
		case State.LEVEL_UP_BONUS_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			// levelInfo and contents are the locals declared in earlier cases of this switch,
			// assigned again here.
			levelInfo = dataManager.GetLevelInfo(gameData.level);
			LevelInfo.Bonus bonus = levelInfo.GetBonus(bonusIndex);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			// contents starts as null, so a bonus type not listed below opens a dialog with no
			// text set.
			contents = null;
			// Unlock bonuses mark a cage, floor or tree kit, supplement or stone as new and light
			// the laboratory mark. The remaining types add one stock or add points to both point
			// and addPoint.
			if(bonus.type == LevelInfo.Bonus.TYPE_UNLOCK_CAGE){
				gameData.SetCageKitState(bonus.val, GameData.KIT_STATE_NEW);
				mainMenu.SetLaboratoryNewMarkFlg(true);
				contents = StringConst.LEVEL_UP_BONUS_UNLOCK_CAGE;
				systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			}
			else if(bonus.type == LevelInfo.Bonus.TYPE_UNLOCK_FLOOR){
				gameData.SetFloorKitState(bonus.val, GameData.KIT_STATE_NEW);
				mainMenu.SetLaboratoryNewMarkFlg(true);
				contents = StringConst.LEVEL_UP_BONUS_UNLOCK_FLOOR;
				systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			}
			else if(bonus.type == LevelInfo.Bonus.TYPE_UNLOCK_TREE){
				gameData.SetTreeKitState(bonus.val, GameData.KIT_STATE_NEW);
				mainMenu.SetLaboratoryNewMarkFlg(true);
				contents = StringConst.LEVEL_UP_BONUS_UNLOCK_TREE;
				systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			}
			else if(bonus.type == LevelInfo.Bonus.TYPE_UNLOCK_SUPPLEMENT){
				gameData.SetSupplementState(bonus.val, GameData.ITEM_STATE_NEW);
				mainMenu.SetLaboratoryNewMarkFlg(true);
				contents = StringConst.LEVEL_UP_BONUS_UNLOCK_SUPPLEMENT;
				systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			}
			else if(bonus.type == LevelInfo.Bonus.TYPE_UNLOCK_STONE){
				gameData.SetStoneState(bonus.val, GameData.ITEM_STATE_NEW);
				mainMenu.SetLaboratoryNewMarkFlg(true);
				contents = StringConst.LEVEL_UP_BONUS_UNLOCK_STONE;
				systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			}
			else if(bonus.type == LevelInfo.Bonus.TYPE_GET_SUPPLEMENT){
				// Stock bonuses add exactly one, read back from the current stock count.
				gameData.SetSupplementStockNum(bonus.val, gameData.GetSupplementStockNum(bonus.val) + 1);
				contents = (string[])StringConst.LEVEL_UP_BONUS_GET_ITEM.Clone();
				contents[1] = string.Format(contents[1], dataManager.GetSupplementInfo(bonus.val).name);
				systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			}
			else if(bonus.type == LevelInfo.Bonus.TYPE_GET_STONE){
				gameData.SetStoneStockNum(bonus.val, gameData.GetStoneStockNum(bonus.val) + 1);
				contents = (string[])StringConst.LEVEL_UP_BONUS_GET_ITEM.Clone();
				contents[1] = string.Format(contents[1], dataManager.GetStoneInfo(bonus.val).name);
				systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			}
			else if(bonus.type == LevelInfo.Bonus.TYPE_GET_POINT){
				// Points go both into the saved total and into addPoint.
				gameData.point += bonus.val;
				addPoint += bonus.val;
				contents = (string[])StringConst.LEVEL_UP_BONUS_GET_POINT.Clone();
				contents[1] = string.Format(contents[1], bonus.val);
				systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			}
			systemDialog.SetButton(null, "SystemButtons/CloseButton",
				0, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.LEVEL_UP_BONUS);
			break;
			
		// Closing moves bonusIndex past the shown bonus and past any drop-bonus entries after it.
		// The last one closes the fade and dialog; otherwise the dialog is destroyed and the next
		// bonus opens at once.
		case State.LEVEL_UP_BONUS:
			levelInfo = dataManager.GetLevelInfo(gameData.level);
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				bonusIndex++;
				while(bonusIndex < levelInfo.GetBonusNum()
					&& levelInfo.GetBonus(bonusIndex).type == LevelInfo.Bonus.TYPE_CREATE_DROP_BONUS) {
					bonusIndex++;
				}
				// When the index equals the count, every bonus has been shown and the dialog can
				// close.
				if(bonusIndex == levelInfo.GetBonusNum()){
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					systemDialog.Close();
					EnqueueWait(systemDialog);
					SetNextState(State.LEVEL_UP_BONUS_FINAL);
				}
				else{
					// The dialog is destroyed at once between bonuses, with no close animation, so
					// the next one replaces it right away.
					Utils.Destroy(systemDialog);
					SetNextState(State.LEVEL_UP_BONUS_INIT);
				}
				break;
			}
			break;
			
		case State.LEVEL_UP_BONUS_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.COLLECT_OYAJI_MODE_INIT_3);
			break;
			
		// Shows what the picked-up drop bonus gave: a supplement or stone by name, or any other
		// type as a point value.
		case State.GET_DROP_BONUS_MESSAGE_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			DropBonusInfo dropBonusInfo = dataManager.GetDropBonusInfo(gameData.dropBonusId);
			// dropBonusId is reset to none right after its info is read, so the same bonus cannot
			// drop again in this or a later session.
			gameData.dropBonusId = GameData.DROP_BONUS_ID_NONE;
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			if(dropBonusInfo.type == DropBonusInfo.TYPE_SUPPLEMENT) {
				SupplementInfo supplementInfo = dataManager.GetSupplementInfo(dropBonusInfo.val);
				contents = (string[])StringConst.DROP_BONUS_GET_ITEM.Clone();
				contents[1] = string.Format(contents[1], supplementInfo.name);
			} else if(dropBonusInfo.type == DropBonusInfo.TYPE_STONE) {
				StoneInfo stoneInfo = dataManager.GetStoneInfo(dropBonusInfo.val);
				contents = (string[])StringConst.DROP_BONUS_GET_ITEM.Clone();
				contents[1] = string.Format(contents[1], stoneInfo.name);
			} else {
				// Any type other than supplement or stone is shown with the point message.
				contents = (string[])StringConst.DROP_BONUS_GET_POINT.Clone();
				contents[1] = string.Format(contents[1], dropBonusInfo.val);
			}
			systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton(null, "SystemButtons/CloseButton",
				0, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.GET_DROP_BONUS_MESSAGE);
			break;

		case State.GET_DROP_BONUS_MESSAGE:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.GET_DROP_BONUS_MESSAGE_FINAL);
				break;
			}
			break;
			
		case State.GET_DROP_BONUS_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.COLLECT_OYAJI_MODE_INIT_3);
			break;
			
		// Shown when COLLECT is pressed with nothing to collect; it only needs a close press.
		case State.NO_COLLECT_OYAJI_MESSAGE_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			systemDialog.SetContents(StringConst.NO_COLLECT_OYAJI_MESSAGE, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton(null, "SystemButtons/CloseButton",
				0, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.NO_COLLECT_OYAJI_MESSAGE);
			break;
			
		case State.NO_COLLECT_OYAJI_MESSAGE:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.NO_COLLECT_OYAJI_MESSAGE_FINAL);
				break;
			}
			break;
			
		case State.NO_COLLECT_OYAJI_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
			
		// Diary event mode closes its fade, takes the current batch of events from
		// diaryEventQueue, shifts their oyaji by -900 in z, and sends every oyaji to base. It then
		// falls into INIT_2 in the same call.
		case State.DIARY_EVENT_MODE_INIT:
			diaryEventModeFade.Close();
			EnqueueWait(diaryEventModeFade);
			// CreateCurrentDiaryEventInfoList is given the queue itself; STEP_5 checks the queue's
			// Count to decide whether more batches remain.
			currentDiaryEventInfoList = CreateCurrentDiaryEventInfoList(diaryEventQueue);
			foreach(DiaryEventInfo currentDiaryEventInfo in currentDiaryEventInfoList){
				MoveDiaryEventOyajiZ(currentDiaryEventInfo, -900F);
			}
			oyajiManager.mode = OyajiManager.Mode.DIARY;
			oyajiManager.GotoBasePosition();
			SetNextState(State.DIARY_EVENT_MODE_INIT_2);
			goto case State.DIARY_EVENT_MODE_INIT_2;

		case State.DIARY_EVENT_MODE_INIT_2:
			// As in collect mode, pending sick and dead transitions finish first; the dead queues
			// get true, false here.
			if(floorSickPositionQueue.Count > 0 || treeSickPositionQueue.Count > 0 || floorDeadPositionQueue.Count > 0 || treeDeadPositionQueue.Count > 0) {
				floorSickPositionQueue = WaitFloorSick(floorSickPositionQueue);
				treeSickPositionQueue = WaitTreeSick(treeSickPositionQueue);
				floorDeadPositionQueue = WaitFloorDead(floorDeadPositionQueue, true, false);
				treeDeadPositionQueue = WaitTreeDead(treeDeadPositionQueue, true, false);
				if(floorSickPositionQueue.Count == 0 && treeSickPositionQueue.Count == 0 && floorDeadPositionQueue.Count == 0 && treeDeadPositionQueue.Count == 0) {
					EnqueueWait(new WaitTimer(OYAJI_UPDATE_WAIT));
					SetNextState(State.DIARY_EVENT_MODE_INIT_3);
				}
			} else {
				SetNextState(State.DIARY_EVENT_MODE_INIT_3);
				goto case State.DIARY_EVENT_MODE_INIT_3;
			}
			break;

		// Waits until every oyaji is at base, then hides the shadows of those taking part.
		case State.DIARY_EVENT_MODE_INIT_3:
			if(oyajiManager.IsWaitingAtBase()){
				foreach(DiaryEventInfo currentDiaryEventInfo in currentDiaryEventInfoList){
					SetDiaryEventShadowRenderersEnabled(currentDiaryEventInfo, false);
				}
				SetNextState(State.DIARY_EVENT_MODE_STEP_1);
			}
			break;
			
		// Only the first event's diary is read, and its icons are set on every event in the batch.
		// emotionIconIds is indexed by the change-position index i, so the diary needs one icon
		// per change position.
		case State.DIARY_EVENT_MODE_STEP_1:
			soundManager.PlaySeVo(SeVoId.SE_EVENT, false);
			DiaryInfo diaryInfo = dataManager.GetDiaryInfo(currentDiaryEventInfoList[0].id);
			int[] emotionIconIds = diaryInfo.GetEmotionIconIds();
			foreach(DiaryEventInfo currentDiaryEventInfo in currentDiaryEventInfoList){
				for(int i = 0; i < currentDiaryEventInfo.GetChangePositionNum(); i++){
					int position = currentDiaryEventInfo.GetChangePosition(i);
					if(position < 10){
						// The usual split applies: below 10 is a floor slot, and otherwise
						// position % 10 is a tree slot.
						oyajiManager.SetFloorEmotionIcon(position, emotionIconIds[i]);
					}
					else{
						oyajiManager.SetTreeEmotionIcon(position % 10, emotionIconIds[i]);
					}
				}
			}
			EnqueueWait(new WaitTimer(EMOTION_ICON_WAIT));
			SetNextState(State.DIARY_EVENT_MODE_STEP_2);
			break;
			
		// The event window shows the diary title, and a full-screen button lets the player cut the
		// 2-second timer short.
		case State.DIARY_EVENT_MODE_STEP_2:
			eventWindow = Utils.InstantiatePrefabComponent<EventWindow>("MainScene/EventWindow", "Layers/Layer11");
			eventWindow.SetInfo(dataManager.GetDiaryInfo(currentDiaryEventInfoList[0].id).title);
			eventWindow.PlayAppearAnimation();
			EnqueueWait(eventWindow);
			screenButton = Utils.InstantiatePrefabComponent<ButtonObject>("Commons/ScreenButton", "Layers/Layer13");
			screenButton.id = (int)Button.SCREEN;
			screenButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			timer = 2;
			SetNextState(State.DIARY_EVENT_MODE_STEP_3);
			break;
			
		// A screen tap ends the wait at once; there is no minimum time here, unlike the level-up
		// effect. After the wait the emotion icons are removed.
		case State.DIARY_EVENT_MODE_STEP_3:
			timer -= Time.deltaTime;
			switch(touched){
				
			case Button.SCREEN:
				timer = 0;
				break;
			}
			if(timer <= 0){
				Utils.Destroy(screenButton);
				foreach(DiaryEventInfo currentDiaryEventInfo in currentDiaryEventInfoList){
					for(int i = 0; i < currentDiaryEventInfo.GetChangePositionNum(); i++){
						int position = currentDiaryEventInfo.GetChangePosition(i);
						if(position < 10){
							oyajiManager.RemoveFloorEmotionIcon(position);
						}
						else{
							oyajiManager.RemoveTreeEmotionIcon(position % 10);
						}
					}
				}
				// A new diary skips the window's disappear animation and opens the diary dialog;
				// SHOW_DIARY_DIALOG_FINAL then leads to STEP_4, so results are applied after the
				// player has read it.
				if(currentDiaryEventInfoList[0].isNew){
					Utils.Destroy(eventWindow);
					SetNextState(State.SHOW_DIARY_DIALOG_INIT);
				}
				else{
					eventWindow.PlayDisappearAnimation();
					EnqueueWait(eventWindow);
					SetNextState(State.DIARY_EVENT_MODE_STEP_4);
				}
			}
			break;
			
		// Applies the diary's results by index. changeResults[i] of -1 only refreshes the
		// recognize time, -2 removes the oyaji, and any other value is the oyaji id the position
		// turns into. creationResults[i] is the oyaji placed at each creation position.
		case State.DIARY_EVENT_MODE_STEP_4:
			Utils.Destroy(eventWindow);
			diaryInfo = dataManager.GetDiaryInfo(currentDiaryEventInfoList[0].id);
			int[] changeResults = diaryInfo.GetChangeResults();
			int[] creationResults = diaryInfo.GetCreationResults();
			float waitTimer = 0;
			foreach(DiaryEventInfo currentDiaryEventInfo in currentDiaryEventInfoList){
				for(int i = 0; i < currentDiaryEventInfo.GetChangePositionNum(); i++){
					int position = currentDiaryEventInfo.GetChangePosition(i);
					// Both result arrays are indexed by position index and read for every event in
					// the batch from the first event's diary.
					if(changeResults[i] == -1){
						if(position < 10){
							gameData.UpdateFloorStateRecognizeTime(position, currentTime);
						}
						else{
							// The position is reduced in place to its tree index, for example 12
							// becomes tree slot 2, before the tree calls.
							position %= 10;
							gameData.UpdateTreeStateRecognizeTime(position, currentTime);
						}
					}
					else if(changeResults[i] == -2){
						// A removal clears the state and plays the disappear; waitTimer then gives
						// that animation time before STEP_5.
						if(position < 10){
							gameData.ClearFloorState(position);
							oyajiManager.DisappearFloorOyaji(position);
						}
						else{
							position %= 10;
							gameData.ClearTreeState(position);
							oyajiManager.DisappearTreeOyaji(position);
						}
						// The wait is 1 second however many oyaji were removed.
						waitTimer = 1;
					}
					else if(position < 10){
						// A change replaces the old oyaji with a new adult created at base,
						// shifted by -900 in z with the diary oyaji, and plays the smoke effect.
						SetFloorStateAdult(position, changeResults[i], currentTime);
						oyajiManager.DisappearFloorOyaji(position);
						OyajiObject oyajiObject = CreateOyajiObject(changeResults[i]);
						oyajiManager.SetFloorOyaji(position, oyajiObject, true, false, false);
						oyajiManager.GotoFloorBasePosition(position);
						MoveFloorOyajiZ(position, -900F);
						oyajiManager.SetFloorSmokeEffect(position);
					}
					else{
						position %= 10;
						SetTreeStateAdult(position, changeResults[i], currentTime);
						oyajiManager.DisappearTreeOyaji(position);
						OyajiObject oyajiObject = CreateOyajiObject(changeResults[i]);
						oyajiManager.SetTreeOyaji(position, oyajiObject, true, false, false);
						oyajiManager.GotoTreeBasePosition(position);
						MoveTreeOyajiZ(position, -900F);
						oyajiManager.SetTreeSmokeEffect(position);
					}
				}
				// Creation positions were cleared in MAIN before this mode began; the new adults
				// appear with the put effect.
				for(int i = 0; i < currentDiaryEventInfo.GetCreationPositionNum(); i++){
					int position = currentDiaryEventInfo.GetCreationPosition(i);
					if(position < 10){
						SetFloorStateAdult(position, creationResults[i], currentTime);
						OyajiObject oyajiObject = CreateOyajiObject(creationResults[i]);
						oyajiManager.SetFloorOyaji(position, oyajiObject, true, false, false);
						oyajiManager.GotoFloorBasePosition(position);
						MoveFloorOyajiZ(position, -900F);
						oyajiManager.SetFloorPutEffect(position);
					}
					else{
						position %= 10;
						SetTreeStateAdult(position, creationResults[i], currentTime);
						OyajiObject oyajiObject = CreateOyajiObject(creationResults[i]);
						oyajiManager.SetTreeOyaji(position, oyajiObject, true, false, false);
						oyajiManager.GotoTreeBasePosition(position);
						MoveTreeOyajiZ(position, -900F);
						oyajiManager.SetTreePutEffect(position);
					}
				}
			}
			// The wait is queued only when something was removed.
			if(waitTimer > 0){
				EnqueueWait(new WaitTimer(waitTimer));
			}
			SetNextState(State.DIARY_EVENT_MODE_STEP_5);
			break;
			
		// Once the smoke and put effects end, the batch's oyaji return to their z and get their
		// shadows back, and the oyaji are re-sorted. If more events are queued, the next batch
		// starts at STEP_1 with the fade still closed; otherwise the mode ends.
		case State.DIARY_EVENT_MODE_STEP_5:
			if(!oyajiManager.IsPlayingSmokeEffect() && !oyajiManager.IsPlayingPutEffect()){
				// The diary id is taken before the list is cleared, because the tutorial check
				// below needs it.
				int diaryId = currentDiaryEventInfoList[0].id;
				foreach(DiaryEventInfo currentDiaryEventInfo in currentDiaryEventInfoList){
					MoveDiaryEventOyajiZ(currentDiaryEventInfo, 900F);
					SetDiaryEventShadowRenderersEnabled(currentDiaryEventInfo, true);
				}
				oyajiManager.SortOyajis();
				currentDiaryEventInfoList.Clear();
				// The next batch is moved and its shadows hidden here, since INIT and INIT_3 are
				// not run again for it.
				if(diaryEventQueue.Count > 0){
					currentDiaryEventInfoList = CreateCurrentDiaryEventInfoList(diaryEventQueue);
					foreach(DiaryEventInfo currentDiaryEventInfo in currentDiaryEventInfoList){
						MoveDiaryEventOyajiZ(currentDiaryEventInfo, -900F);
						SetDiaryEventShadowRenderersEnabled(currentDiaryEventInfo, false);
					}
					SetNextState(State.DIARY_EVENT_MODE_STEP_1);
				}
				else{
					oyajiManager.mode = OyajiManager.Mode.MAIN;
					oyajiManager.RestartMotion();
					// Ending on the first diary tutorial's trigger diary, while that tutorial is
					// unfinished, hands over to it with the fade still closed. Otherwise the fade
					// opens, the game is saved, and play returns.
					if(diaryId == TutorialConst.DIARY_TUTORIAL_1_TRIGGER_DIARY_ID
						&& !gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_DIARY_1)){
						SetNextState(State.DIARY_TUTORIAL_1_MESSAGE_1_INIT);
					}
					else{
						diaryEventModeFade.Open(true);
						EnqueueWait(diaryEventModeFade);
						gameData.Save();
						SetNextState(State.MAIN_INIT);
					}
				}
			}
			break;
			
		// The dialog fade closes first; the connection starts on the next call.
		case State.NETWORK_CONNECTION_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			SetNextState(State.NETWORK_CONNECTION_INIT_2);
			break;
			
		case State.NETWORK_CONNECTION_INIT_2:
			networkManager.StartNetworkAnime();
			// downloadDiaryId is set before the connection starts.
			downloadDiaryId = currentDiaryEventInfoList[0].id;
			// The connection is started with the fixed value 102010; the same value is used by the
			// special diary path.
			networkManager.ConnectStart(102010);
			SetNextState(State.NETWORK_CONNECTION);
			break;
			
		// The step waits while the manager is CONNECTING. A return to NONE moves on to waiting for
		// the asset bundle. Any other result marks the diary as new on the menu and shows the
		// network error diary instead.
		case State.NETWORK_CONNECTION:
			if(networkManager.state != NetworkManager.State.CONNECTING){
				if(networkManager.state == NetworkManager.State.NONE){
					SetNextState(State.ASSET_BUNDLE_CREATE);
				}else{
					// After a failed connection the diary is kept as new in gameData, and the
					// diary menu mark is lit.
					gameData.SetDiaryState(currentDiaryEventInfoList[0].id, GameData.DIARY_STATE_NEW);
					mainMenu.SetDiaryNewMarkFlg(true);
					networkManager.FinishNetworkAnime();
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					SetNextState(State.SHOW_DIARY_DIALOG_INIT_2);
				}
			}
			break;
			
		// Waits for assetBundleCreateRequest to finish, then ends the network animation and opens
		// the diary.
		case State.ASSET_BUNDLE_CREATE:
			if(assetBundleCreateRequest.isDone){
				networkManager.FinishNetworkAnime();
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				SetNextState(State.SHOW_DIARY_DIALOG_INIT);
			}
			break;
			
		// The diary dialog opens with the dark BGM. Whether the diary is local comes from its
		// info, and close, tweet and LINE buttons are wired up.
		case State.SHOW_DIARY_DIALOG_INIT:
			soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			diaryDialog = Utils.InstantiatePrefabComponent<DiaryDialog>("Commons/DiaryDialog", "Layers/Layer9");
			// The id shown is that of the first event in the current batch.
			diaryDialog.SetInfo(dataManager, soundManager, dataManager.GetDiaryInfo(currentDiaryEventInfoList[0].id).isLocal,
				currentDiaryEventInfoList[0].id, false, true, true);
			diaryDialog.closeButton.id = (int)Button.CLOSE;
			diaryDialog.closeButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.tweetButton.id = (int)Button.TWEET;
			diaryDialog.tweetButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.lineButton.id = (int)Button.LINE;
			diaryDialog.lineButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.SlideIn();
			EnqueueWait(diaryDialog);
			SetNextState(State.SHOW_DIARY_DIALOG);
			break;

		// The error variant shows NETWORK_ERROR_DIARY_ID as a local diary with only a close
		// button.
		case State.SHOW_DIARY_DIALOG_INIT_2:
			soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			diaryDialog = Utils.InstantiatePrefabComponent<DiaryDialog>("Commons/DiaryDialog", "Layers/Layer9");
			diaryDialog.SetInfo(dataManager, soundManager, true,
				NETWORK_ERROR_DIARY_ID, false, true, false);
			diaryDialog.closeButton.id = (int)Button.CLOSE;
			diaryDialog.closeButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.SlideIn();
			EnqueueWait(diaryDialog);
			SetNextState(State.SHOW_DIARY_DIALOG);
			break;
			
		// Closing leads through SHOW_DIARY_DIALOG_FINAL to DIARY_EVENT_MODE_STEP_4, which applies
		// the results. Tweet and LINE return here.
		case State.SHOW_DIARY_DIALOG:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				diaryDialog.SlideOut();
				EnqueueWait(diaryDialog);
				SetNextState(State.SHOW_DIARY_DIALOG_FINAL);
				break;
				
			case Button.TWEET:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				tweetMode = TweetMode.DIARY;
				// tweetDiaryId is set before the tweet flow so its message and image come from
				// this diary.
				tweetDiaryId = currentDiaryEventInfoList[0].id;
				afterTweetState = State.SHOW_DIARY_DIALOG;
				SetNextState(State.TWEET_CONFIRM_INIT);
				break;
				
			case Button.LINE:
				// LINE sends immediately from here, using the message built for this diary.
				tweetDiaryId = currentDiaryEventInfoList[0].id;
				if(snsManager.SendLineMessage(string.Join("\n", CreateLineMessage(TweetMode.DIARY)))){
					gameData.tweetNum += 1;
				}else{
					tweetMode = TweetMode.DIARY;
					afterTweetState = State.SHOW_DIARY_DIALOG;
					SetNextState(State.LINE_ERROR_MESSAGE_INIT);
				}
				break;
			}
			break;
			
		case State.SHOW_DIARY_DIALOG_FINAL:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			Utils.Destroy(diaryDialog);
			SetNextState(State.DIARY_EVENT_MODE_STEP_4);
			break;
			
		// The item box opens on the supplement tab at page 0 with three page objects: previous,
		// current and next. Its colliders stay off until the appear animation ends.
		case State.ITEM_BOX_MODE_INIT:
			itemBoxModeFade.Close();
			EnqueueWait(itemBoxModeFade);
			// itemBoxNextType is changed by the tab handler; ITEM_BOX_MODE notices the difference
			// and rebuilds the pages.
			itemBoxType = itemBoxNextType = ItemShopScene.KIND_SUPPLEMENT;
			itemBoxCurrentPageNo = 0;
			itemBoxTotalPageNum = GetItemBoxTotalPageNum(itemBoxType);
			itemBox = Utils.InstantiatePrefabComponent<ItemBox>("MainScene/ItemBox", "Layers/Layer13");
			itemBox.tabMenu.SetInfo(soundManager);
			itemBox.tabMenu.RegisterCollectEventHandler(new TabMenu.TabButtonEventHandler(TabMenuEventHandler));
			itemBox.scroller.RegisterEventHandler(new ScrollObject.EventHandler(ScrollEventHandler));
			itemBox.scroller.RegisterEventHandler(new PageScrollObject.EventHandler(PageScrollEventHandler));
			itemBox.flickGesture.RegisterEventHandler(new GestureObject.EventHandler(GestureEventHandler));
			itemBox.leftArrowButton.id = (int)Button.LEFT;
			itemBox.leftArrowButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			itemBox.rightArrowButton.id = (int)Button.RIGHT;
			itemBox.rightArrowButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			itemBox.pageInfo.currentPangNum.SetNumber(itemBoxCurrentPageNo + 1, 0, false);
			itemBox.pageInfo.totalPageNum.SetNumber(itemBoxTotalPageNum, 0, false);
			itemBox.PlayAppearAnimation();
			// The middle slot holds the visible page and the outer slots hold its neighbours, so a
			// swipe either way always has a page ready. ShiftPageToLeft and ShiftPageToRight
			// rotate them.
			pages = new ItemBoxPage[3];
			pages[0] = CreatePrevPage(itemBoxType, itemBoxCurrentPageNo, itemBoxTotalPageNum);
			pages[1] = CreatePage(itemBox, itemBoxType, itemBoxCurrentPageNo, itemBoxTotalPageNum);
			pages[2] = CreateNextPage(itemBoxType, itemBoxCurrentPageNo, itemBoxTotalPageNum);
			itemBox.SetCollidersEnabeld(false);
			SetPagesCollidersEnabled(false);
			SetNextState(State.ITEM_BOX_MODE_INIT_2);
			break;

		case State.ITEM_BOX_MODE_INIT_2:
			// The title and back button are added only after the appear animation, and then the
			// box and pages become tappable.
			if(!itemBox.animation.isPlaying){
				itemBoxTitle = Utils.InstantiatePrefab("MainScene/ItemBoxTitle", "Layers/Layer13");
				itemBoxBackButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/BackButton", "Layers/Layer13");
				itemBoxBackButton.transform.Translate(new Vector3(ITEM_BOX_BACK_BUTTON_POS_X, ITEM_BOX_BACK_BUTTON_POS_Y, 0));
				itemBoxBackButton.id = (int)Button.BACK;
				itemBoxBackButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
				itemBox.SetCollidersEnabeld(true);
				SetPagesCollidersEnabled(true);
				SetNextState(State.ITEM_BOX_MODE);
			}
			break;
			
		case State.ITEM_BOX_MODE:
			// After a tab change, the page count is recomputed, the counter and scroller reset,
			// and all three pages rebuilt from page 0.
			if(itemBoxType != itemBoxNextType){
				itemBoxType = itemBoxNextType;
				itemBoxCurrentPageNo = 0;
				itemBoxTotalPageNum = GetItemBoxTotalPageNum(itemBoxType);
				itemBox.pageInfo.currentPangNum.SetNumber(itemBoxCurrentPageNo + 1, 0, false);
				itemBox.pageInfo.totalPageNum.SetNumber(itemBoxTotalPageNum, 0, false);
				itemBox.scroller.Reset();
				foreach(ItemBoxPage itemBoxPage in pages){
					Utils.Destroy(itemBoxPage);
				}
				pages[0] = CreatePrevPage(itemBoxType, itemBoxCurrentPageNo, itemBoxTotalPageNum);
				pages[1] = CreatePage(itemBox, itemBoxType, itemBoxCurrentPageNo, itemBoxTotalPageNum);
				pages[2] = CreateNextPage(itemBoxType, itemBoxCurrentPageNo, itemBoxTotalPageNum);
			}
			// When a page scroll lands on a neighbour, GetPageNo is non-zero. The pages are
			// shifted and StartForceScroll(0) is called so the shown page returns to the middle
			// slot.
			if(itemBox.scroller.isPageScrolling){
				int pageNo = itemBox.scroller.GetPageNo();
				if(pageNo > 0){
					ShiftPageToLeft();
					itemBox.scroller.StartForceScroll(0);
				}else if(pageNo < 0){
					ShiftPageToRight();
					itemBox.scroller.StartForceScroll(0);
				}
			}
			// While scrolling, the counter shows the page being moved to, wrapping in both
			// directions. With 5 pages at page 0, an offset of -1 gives -1 % 5 = -1, corrected to
			// 4, shown as 5.
			if(itemBox.scroller.isScrolling){
				int currentPageNo = (itemBoxCurrentPageNo + itemBox.scroller.GetPageNo()) % itemBoxTotalPageNum;
				if(currentPageNo < 0){
					currentPageNo += itemBoxTotalPageNum;
				}
				itemBox.pageInfo.currentPangNum.SetNumber(currentPageNo + 1, 0, true);
			}
			switch(touched){
				
			// An item already in a slot asks whether to remove it. One with no stock asks whether
			// to go to the shop. Anything else asks whether to use it.
			case Button.ITEM:
				soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
				if(IsUsingItem(itemBoxType, selectedItemBoxItemId)){
					SetNextState(State.REMOVE_ITEM_CONFIRM_INIT);
				}else if(GetItemBoxStockNum(itemBoxType, selectedItemBoxItemId) == 0){
					SetNextState(State.BUY_ITEM_CONFIRM_INIT);
				}else{
					SetNextState(State.USE_ITEM_CONFIRM_INIT);
				}
				break;

			// If a page scroll is still running, the scroller is first snapped to a whole page
			// worked out from the target offset divided by pageSize and truncated toward zero.
			// When target x is not negative, one is subtracted and the pages are shifted right
			// before the forced scroll of -1 starts.
			case Button.LEFT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(itemBox.scroller.isPageScrolling){
					bool isShifted = false;
					int currentPageNo;
					// For example, with pageSize 100 and the scroller at x 0, a target at -150
					// gives (int)-1.5 = -1, while a target at 150 gives 1 - 1 = 0 plus a shift.
					if(itemBox.scroller.target.position.x < 0){
						currentPageNo = (int)((itemBox.scroller.target.position.x - itemBox.scroller.transform.position.x)
							/ itemBox.scroller.pageSize);
					}else{
						currentPageNo = (int)((itemBox.scroller.target.position.x - itemBox.scroller.transform.position.x)
							/ itemBox.scroller.pageSize) - 1;
						isShifted = true;
					}
					itemBox.scroller.MovePageImmediately(currentPageNo);
					if(isShifted){
						ShiftPageToRight();
					}
					itemBox.scroller.StartForceScroll(-1);
				}else{
					itemBox.scroller.StartForceScroll(-1);
				}
				// Page colliders are switched off while the forced scroll runs, so an item cannot
				// be tapped mid-slide.
				SetPagesCollidersEnabled(false);
				break;
				
			case Button.RIGHT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(itemBox.scroller.isPageScrolling){
					bool isShifted = false;
					int currentPageNo;
					if(itemBox.scroller.target.position.x > 0){
						currentPageNo = (int)((itemBox.scroller.target.position.x - itemBox.scroller.transform.position.x) 
							/ itemBox.scroller.pageSize);
					}else{
						currentPageNo = (int)((itemBox.scroller.target.position.x - itemBox.scroller.transform.position.x)
							/ itemBox.scroller.pageSize) + 1;
						isShifted = true;
					}
					itemBox.scroller.MovePageImmediately(currentPageNo);
					if(isShifted){
						ShiftPageToLeft();
					}
					itemBox.scroller.StartForceScroll(1);
				}else{
					itemBox.scroller.StartForceScroll(1);
				}
				SetPagesCollidersEnabled(false);
				break;
				
			// Back turns off all colliders, reopens the fade, removes the title and back button,
			// and plays the disappear animation; FINAL waits for it to end.
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				itemBox.SetCollidersEnabeld(false);
				SetPagesCollidersEnabled(false);
				itemBoxModeFade.Open(true);
				EnqueueWait(itemBoxModeFade);
				Utils.Destroy(itemBoxTitle);
				Utils.Destroy(itemBoxBackButton);
				itemBox.PlayDisappearAnimation();
				SetNextState(State.ITEM_BOX_MODE_FINAL);
				break;
			}
			break;
			
		// The item box is destroyed only after its disappear animation has finished.
		case State.ITEM_BOX_MODE_FINAL:
			if(!itemBox.animation.isPlaying){
				Utils.Destroy(itemBox);
				SetNextState(State.MAIN_INIT);
			}
			break;
			
		// Builds the shop prompt from the item's bracketed name, its descriptions, and
		// GOTO_SHOP_CONFIRM. Only supplements and stones add lines; any other kind leaves the list
		// empty.
		case State.BUY_ITEM_CONFIRM_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			List<string> list = new List<string>();
			if(itemBoxType == ItemShopScene.KIND_SUPPLEMENT){
				SupplementInfo supplementInfo = dataManager.GetSupplementInfo(selectedItemBoxItemId);
				list.Add(string.Format("【{0}】", supplementInfo.name));
				string[] descriptions = supplementInfo.GetDescriptions();
				foreach(string description in descriptions){
					list.Add(description);
				}
				string[] confirm = StringConst.GOTO_SHOP_CONFIRM;
				foreach(string confirmString in confirm){
					list.Add(confirmString);
				}
			}else if(itemBoxType == ItemShopScene.KIND_STONE){
				StoneInfo stone = dataManager.GetStoneInfo(selectedItemBoxItemId);
				list.Add(string.Format("【{0}】", stone.name));
				string[] descriptions = stone.GetDescriptions();
				foreach(string description in descriptions){
					list.Add(description);
				}
				string[] confirm = StringConst.GOTO_SHOP_CONFIRM;
				foreach(string confirmString in confirm){
					list.Add(confirmString);
				}
			}
			systemDialog.SetContents(list.ToArray(), PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton",
				(int)Button.NO, (int)Button.YES, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.BUY_ITEM_CONFIRM);
			break;
			
		case State.BUY_ITEM_CONFIRM:
			switch(touched){
				
			// YES records an ItemShopScene for the selected kind and item, with MAIN as its back
			// scene, and closes the scene fade. GOTO_SHOP then destroys the box and changes scene.
			case Button.YES:
				soundManager.PlaySeVo(SeVoId.SE_DECIDE, false);
				if(itemBoxType == ItemShopScene.KIND_SUPPLEMENT){
					nextScene = new ItemShopScene(ItemShopScene.KIND_SUPPLEMENT, selectedItemBoxItemId, ItemShopScene.BackSecne.MAIN);
				}else if(itemBoxType == ItemShopScene.KIND_STONE){
					nextScene = new ItemShopScene(ItemShopScene.KIND_STONE, selectedItemBoxItemId, ItemShopScene.BackSecne.MAIN);
				}
				sceneFade.Close();
				EnqueueWait(sceneFade);
				SetNextState(State.BUY_ITEM_CONFIRM_GOTO_SHOP);
				break;
				
			case Button.NO:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.BUY_ITEM_CONFIRM_CANCEL);
				break;
			}
			break;
			
		// The item box parts and the dialog are destroyed just before the scene changes; this step
		// does not choose a next state.
		case State.BUY_ITEM_CONFIRM_GOTO_SHOP:
			Utils.Destroy(itemBox);
			Utils.Destroy(itemBoxTitle);
			Utils.Destroy(itemBoxBackButton);
			Utils.Destroy(systemDialog);
			sceneManager.ChangeScene(nextScene);
			break;
			
		// NO returns to the open item box.
		case State.BUY_ITEM_CONFIRM_CANCEL:
			Utils.Destroy(systemDialog);
			SetNextState(State.ITEM_BOX_MODE);
			break;
			
		// Builds the use prompt. Supplements and stones list their descriptions; any other kind is
		// treated as an oyaji, shown by name with USE_OYAJI_CONFIRM.
		case State.USE_ITEM_CONFIRM_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			list = new List<string>();
			if(itemBoxType == ItemShopScene.KIND_SUPPLEMENT){
				SupplementInfo supplementInfo = dataManager.GetSupplementInfo(selectedItemBoxItemId);
				list.Add(string.Format("【{0}】", supplementInfo.name));
				string[] descriptions = supplementInfo.GetDescriptions();
				foreach(string description in descriptions){
					list.Add(description);
				}
				string[] confirm = StringConst.USE_ITEM_CONFIRM;
				foreach(string confirmString in confirm){
					list.Add(confirmString);
				}
			}
			else if(itemBoxType == ItemShopScene.KIND_STONE){
				StoneInfo stone = dataManager.GetStoneInfo(selectedItemBoxItemId);
				list.Add(string.Format("【{0}】", stone.name));
				string[] descriptions = stone.GetDescriptions();
				foreach(string description in descriptions){
					list.Add(description);
				}
				string[] confirm = StringConst.USE_ITEM_CONFIRM;
				foreach(string confirmString in confirm){
					list.Add(confirmString);
				}
			}
			else{
				OyajiInfo oyajiInfo = dataManager.GetOyajiInfo(selectedItemBoxItemId);
				list.Add(string.Format("【{0}】", oyajiInfo.name));
				string[] confirm = StringConst.USE_OYAJI_CONFIRM;
				foreach(string confirmString in confirm){
					list.Add(confirmString);
				}
			}
			systemDialog.SetContents(list.ToArray(), PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton("SystemButtons/BackButton", "SystemButtons/UseButton",
				(int)Button.BACK, (int)Button.USE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.USE_ITEM_CONFIRM);
			break;
			
		// USE checks, in order: an oyaji needs a free position of its own type; an item whose
		// effect type is already in a slot asks to replace it; otherwise a free slot is needed.
		case State.USE_ITEM_CONFIRM:
			switch(touched){
				
			case Button.USE:
				// For oyaji, the free-position count uses the cage's floor size or GetTreeSize(),
				// depending on the oyaji's positionType.
				if(itemBoxType == ItemShopScene.KIND_OYAJI){
					OyajiInfo oyajiInfo = dataManager.GetOyajiInfo(selectedItemBoxItemId);
					int emptyPositionNum;
					if(oyajiInfo.positionType == OyajiInfo.POSITION_TYPE_FLOOR){
						emptyPositionNum = gameData.GetPutableFloorPositionNum(cageInfo.floorSize);
					}else{
						emptyPositionNum = gameData.GetPutableTreePositionNum(GetTreeSize());
					}
					// With no free position the dialog is destroyed at once and the full message
					// follows. With one, put mode begins with the item box still in memory.
					if(emptyPositionNum == 0){
						soundManager.PlaySeVo(SeVoId.SE_NG, false);
						Utils.Destroy(systemDialog);
						SetNextState(State.FULL_OYAJI_MESSAGE_INIT);
					}else {
						soundManager.PlaySeVo(SeVoId.SE_OK, false);
						Utils.Destroy(systemDialog);
						SetNextState(State.PUT_OYAJI_MODE_INIT);
					}
				}
				else if(ExistSameEffectTypeItem(itemBoxType, selectedItemBoxItemId)){
					// ExistSameEffectTypeItem sends the player to a replace prompt before slot
					// space is checked, so a full slot bar can still accept a replacement.
					soundManager.PlaySeVo(SeVoId.SE_NG, false);
					Utils.Destroy(systemDialog);
					SetNextState(State.SAME_EFFECT_TYPE_ITEM_MESSAGE_INIT);
				}
				else if(gameData.GetBusyItemSlotNum() < cageInfo.itemSlotSize){
					// A slot is free when the busy count is below the cage's itemSlotSize.
					soundManager.PlaySeVo(SeVoId.SE_OK, false);
					// The stock goes down by one, the use is counted, the first empty slot gets
					// the item with currentTime, its effect is applied, and the game is saved
					// before the box closes.
					int stockNum = GetItemBoxStockNum(itemBoxType, selectedItemBoxItemId);
					SetItemBoxStockNum(itemBoxType, selectedItemBoxItemId, stockNum - 1);
					IncreaseItemUseNum(itemBoxType, selectedItemBoxItemId);
					// GetEmptyItemSlotIndex is read into targetItemSlotIndex, which
					// USE_ITEM_CONFIRM_USE needs after the animation.
					targetItemSlotIndex = gameData.GetEmptyItemSlotIndex();
					SetItemSlotState(targetItemSlotIndex, selectedItemBoxItemId, itemBoxType, currentTime);
					ApplyNewItemEffect(itemBoxType, selectedItemBoxItemId, currentTime);
					gameData.Save();
					// The page shows the reduced stock at once, computed from the value read
					// before it was lowered.
					SetPageStockNum(selectedItemBoxItemId, stockNum - 1);
					itemBox.SetCollidersEnabeld(false);
					SetPagesCollidersEnabled(false);
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					systemDialog.Close();
					EnqueueWait(systemDialog);
					itemBoxModeFade.Open(true);
					EnqueueWait(itemBoxModeFade);
					Utils.Destroy(itemBoxTitle);
					Utils.Destroy(itemBoxBackButton);
					itemBox.PlayDisappearAnimation();
					SetNextState(State.USE_ITEM_CONFIRM_USE);
				}
				else{
					// With every slot busy, the full-slot message is shown and the player returns
					// to the box.
					soundManager.PlaySeVo(SeVoId.SE_NG, false);
					Utils.Destroy(systemDialog);
					SetNextState(State.FULL_ITEM_SLOT_MESSAGE_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.USE_ITEM_CONFIRM_CANCEL);
				break;
			}
			break;
			
		// After the box disappears, the item slot window opens and shows the new item in
		// targetItemSlotIndex.
		case State.USE_ITEM_CONFIRM_USE:
			if(!itemBox.animation.isPlaying){
				itemSlotWindow = CreateItemSlotWindow();
				itemSlotWindow.PlayAppearAnimation();
				SetItemSlot(itemBoxType, targetItemSlotIndex);
				Utils.Destroy(itemBox);
				Utils.Destroy(systemDialog);
				SetNextState(State.MAIN_INIT);
			}
			break;
			
		case State.USE_ITEM_CONFIRM_CANCEL:
			Utils.Destroy(systemDialog);
			SetNextState(State.ITEM_BOX_MODE);
			break;
			
		// The remove prompt lists name, descriptions, and REMOVE_ITEM_CONFIRM for supplements and
		// stones.
		case State.REMOVE_ITEM_CONFIRM_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			list = new List<string>();
			if(itemBoxType == ItemShopScene.KIND_SUPPLEMENT){
				SupplementInfo supplementInfo = dataManager.GetSupplementInfo(selectedItemBoxItemId);
				list.Add(string.Format("【{0}】", supplementInfo.name));
				string[] descriptions = supplementInfo.GetDescriptions();
				foreach(string description in descriptions){
					list.Add(description);
				}
				string[] confirm = StringConst.REMOVE_ITEM_CONFIRM;
				foreach(string confirmString in confirm){
					list.Add(confirmString);
				}
			}
			else if(itemBoxType == ItemShopScene.KIND_STONE){
				StoneInfo stone = dataManager.GetStoneInfo(selectedItemBoxItemId);
				list.Add(string.Format("【{0}】", stone.name));
				string[] descriptions = stone.GetDescriptions();
				foreach(string description in descriptions){
					list.Add(description);
				}
				string[] confirm = StringConst.REMOVE_ITEM_CONFIRM;
				foreach(string confirmString in confirm){
					list.Add(confirmString);
				}
			}
			systemDialog.SetContents(list.ToArray(), PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton",
				(int)Button.NO, (int)Button.YES, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.REMOVE_ITEM_CONFIRM);
			break;
			
		case State.REMOVE_ITEM_CONFIRM:
			switch(touched){
				
			case Button.YES:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				int typeInSlot;
				// Any kind other than supplement is looked up as a stone slot.
				if(itemBoxType == ItemShopScene.KIND_SUPPLEMENT){
					typeInSlot = GameData.ItemSlotState.TYPE_SUPPLEMENT;
				}else{
					typeInSlot = GameData.ItemSlotState.TYPE_STONE;
				}
				// The slot is found by its slot type and item id, and both its saved state and its
				// visual are removed.
				int slotIndex = GetItemSlotIndex(typeInSlot, selectedItemBoxItemId);
				RemoveItemSLotState(slotIndex);
				itemSlot.RemoveItem(slotIndex);
				gameData.Save();
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				itemBoxModeFade.Open(true);
				EnqueueWait(itemBoxModeFade);
				Utils.Destroy(itemBoxTitle);
				Utils.Destroy(itemBoxBackButton);
				itemBox.PlayDisappearAnimation();
				SetNextState(State.REMOVE_ITEM_CONFIRM_YES);
				break;
				
			case Button.NO:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.REMOVE_ITEM_CONFIRM_NO);
				break;
			}
			break;
			
		// Removing also leaves the item box and returns to MAIN_INIT.
		case State.REMOVE_ITEM_CONFIRM_YES:
			Utils.Destroy(itemBox);
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
			
		case State.REMOVE_ITEM_CONFIRM_NO:
			Utils.Destroy(systemDialog);
			SetNextState(State.ITEM_BOX_MODE);
			break;
			
		// Put mode hides the item box, its title and its back button by moving them down one
		// screen height instead of destroying them, so a cancel can move them back.
		case State.PUT_OYAJI_MODE_INIT:
			// The dialog fade opens at once rather than animating, since the item box view is
			// replaced straight away.
			dialogFade.OpenImmediately();
			itemBoxTitle.transform.Translate(0, -Screen.height, 0);
			itemBox.transform.Translate(0, -Screen.height, 0);
			itemBoxBackButton.transform.Translate(0, -Screen.height, 0);
			// The oyaji are moved to Layer13 with the item box, collectable ones are shifted by
			// 900 in z, and every oyaji jumps straight to base.
			MoveLayer(oyajiManager.transform, "Layers/Layer13");
			MoveOyajiZ(gameData.GetCollectableFloorPositionList(),
				gameData.GetCollectableTreePositionList(), 900F);
			oyajiManager.mode = OyajiManager.Mode.PUT;
			oyajiManager.GotoBasePositionImmediately();
			int[] floorPositionInfo = null;
			int[] treePositionInfo = null;
			// Only the area that fits the oyaji gets cursors; the other position list is left
			// null.
			if(dataManager.GetOyajiInfo(selectedItemBoxItemId).positionType == OyajiInfo.POSITION_TYPE_FLOOR){
				floorPositionInfo = gameData.GetPutableFloorPositionList(cageInfo.floorSize).ToArray();
			}else{
				treePositionInfo = gameData.GetPutableTreePositionList(GetTreeSize()).ToArray();
			}
			// The last argument false, against true in collect mode, is what this cursor manager
			// is given for put mode.
			oyajiCursorManager = Utils.InstantiatePrefabComponent<OyajiCursorManager>("MainScene/OyajiCursorManager", "Layers/Layer12");
			oyajiCursorManager.SetInfo(cageInfo.GetOyajiPositionInfo(), floorPositionInfo, treePositionInfo, false);
			oyajiCursorManager.RegisterEventHandler(new OyajiCursorManager.EventHandler(OyajiCursorEventHandler));
			Utils.SetCollidersEnabled(oyajiCursorManager.transform, true);
			putBackButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/BackButton", "Layers/Layer12");
			putBackButton.transform.position = new Vector3(collectButton.transform.position.x,
			                                               collectButton.transform.position.y, putBackButton.transform.position.z);
			putBackButton.id = (int)Button.BACK;
			putBackButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			SetNextState(State.PUT_OYAJI_MODE);
			break;
			
		// The first queued position is read with Peek, not Dequeue, so it stays in the queue for
		// PUT_OYAJI_MODE_PUT_3 to sort.
		case State.PUT_OYAJI_MODE:
			if(selectedFloorPositionQueue.Count > 0){
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				Utils.Destroy(putBackButton);
				Utils.Destroy(oyajiCursorManager);
				// A new adult is created at base with the put effect and saved as an adult at
				// currentTime, and the stock goes down by one.
				int position = selectedFloorPositionQueue.Peek();
				OyajiObject oyajiObject = CreateOyajiObject(selectedItemBoxItemId);
				oyajiManager.SetFloorOyaji(position, oyajiObject, true, false, false);
				oyajiManager.GotoFloorBasePosition(position);
				oyajiManager.SetFloorPutEffect(position);
				SetFloorStateAdult(position, selectedItemBoxItemId, currentTime);
				// The new stock comes from GetOyajiStockNum, since itemBoxType is the oyaji kind
				// on this path.
				SetItemBoxStockNum(itemBoxType, selectedItemBoxItemId, gameData.GetOyajiStockNum(selectedItemBoxItemId) - 1);
				IncreaseItemUseNum(itemBoxType, selectedItemBoxItemId);
				gameData.Save();
				SetNextState(State.PUT_OYAJI_MODE_PUT);
			}else if(selectedTreePotisionQueue.Count > 0){
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				Utils.Destroy(putBackButton);
				Utils.Destroy(oyajiCursorManager);
				int position = selectedTreePotisionQueue.Peek();
				OyajiObject oyajiObject = CreateOyajiObject(selectedItemBoxItemId);
				oyajiManager.SetTreeOyaji(position, oyajiObject, true, false, false);
				oyajiManager.GotoTreeBasePosition(position);
				oyajiManager.SetTreePutEffect(position);
				SetTreeStateAdult(position, selectedItemBoxItemId, currentTime);
				SetItemBoxStockNum(itemBoxType, selectedItemBoxItemId, gameData.GetOyajiStockNum(selectedItemBoxItemId) - 1);
				IncreaseItemUseNum(itemBoxType, selectedItemBoxItemId);
				gameData.Save();
				SetNextState(State.PUT_OYAJI_MODE_PUT);
			}else{
				switch(touched){
					
				case Button.BACK:
					soundManager.PlaySeVo(SeVoId.SE_BACK, false);
					SetNextState(State.PUT_OYAJI_MODE_CANCEL);
					break;
				}
			}
			break;
			
		// Waits for the put effect to finish.
		case State.PUT_OYAJI_MODE_PUT:
			if(!oyajiManager.IsPlayingPutEffect()){
				SetNextState(State.PUT_OYAJI_MODE_PUT_2);
			}
			break;
			
		// Shadows come back and the item box fade opens.
		case State.PUT_OYAJI_MODE_PUT_2:
			oyajiManager.SetFloorShadowRenderersEnabled(true);
			oyajiManager.SetTreeShadowRenderersEnabled(true);
			itemBoxModeFade.Open(true);
			EnqueueWait(itemBoxModeFade);
			SetNextState(State.PUT_OYAJI_MODE_PUT_3);
			break;
			
		// The oyaji go back to Layer22 and shift by -900 in z. The position is taken from
		// whichever queue holds it, the queue is emptied so taps made during put mode do not carry
		// over, and the new oyaji is sorted in.
		case State.PUT_OYAJI_MODE_PUT_3:
			MoveLayer(oyajiManager.transform, "Layers/Layer22");
			MoveOyajiZ(gameData.GetCollectableFloorPositionList(), gameData.GetCollectableTreePositionList(), -900F);
			// The floor queue is checked first; otherwise the tree queue is assumed to hold the
			// position.
			if(selectedFloorPositionQueue.Count > 0){
				int position = selectedFloorPositionQueue.Dequeue();
				selectedFloorPositionQueue.Clear();
				oyajiManager.SortFloorOyaji(position);
			}else{
				int position = selectedTreePotisionQueue.Dequeue();
				selectedTreePotisionQueue.Clear();
				oyajiManager.SortTreeOyaji(position);
			}
			oyajiManager.mode = OyajiManager.Mode.MAIN;
			oyajiManager.RestartMotion();
			Utils.Destroy(itemBoxTitle);
			Utils.Destroy(itemBox);
			Utils.Destroy(itemBoxBackButton);
			SetNextState(State.MAIN_INIT);
			break;
			
		// Cancel undoes put mode: cursors and back button are destroyed, the oyaji return to
		// Layer22 with shadows and main motion, and the item box moves back up by one screen
		// height.
		case State.PUT_OYAJI_MODE_CANCEL:
			Utils.Destroy(putBackButton);
			Utils.Destroy(oyajiCursorManager);
			MoveLayer(oyajiManager.transform, "Layers/Layer22");
			MoveOyajiZ(gameData.GetCollectableFloorPositionList(),
				gameData.GetCollectableTreePositionList(), -900F);
			oyajiManager.SetFloorShadowRenderersEnabled(true);
			oyajiManager.SetTreeShadowRenderersEnabled(true);
			oyajiManager.mode = OyajiManager.Mode.MAIN;
			oyajiManager.RestartMotion();
			// These translations mirror the downward moves in PUT_OYAJI_MODE_INIT, both using
			// Screen.height.
			itemBoxTitle.transform.Translate(0, Screen.height, 0);
			itemBox.transform.Translate(0, Screen.height, 0);
			itemBoxBackButton.transform.Translate(0, Screen.height, 0);
			SetNextState(State.ITEM_BOX_MODE);
			break;
			
		// The message names which effect type is already in use. Supplements have three texts, for
		// growth, rare and the rest; stones have four, for temperature, humidity, time and the
		// rest.
		case State.SAME_EFFECT_TYPE_ITEM_MESSAGE_INIT:
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			string[] messages;
			// Any kind other than supplement is looked up as a stone here.
			if(itemBoxType == ItemShopScene.KIND_SUPPLEMENT){
				SupplementInfo supplementInfo = dataManager.GetSupplementInfo(selectedItemBoxItemId);
				if(supplementInfo.type == SupplementInfo.EFFECT_TYPE_GROWTH){
					messages = StringConst.SAME_EFFECT_TYPE_SUPPLEMENT_MESSAGE_1;
				}else if(supplementInfo.type == SupplementInfo.EFFECT_TYPE_RARE){
					messages = StringConst.SAME_EFFECT_TYPE_SUPPLEMENT_MESSAGE_2;
				}else{
					messages = StringConst.SAME_EFFECT_TYPE_SUPPLEMENT_MESSAGE_3;
				}
			}else{
				StoneInfo stoneInfo = dataManager.GetStoneInfo(selectedItemBoxItemId);
				if(stoneInfo.type == StoneInfo.EFFECT_TYPE_TEMPERATURE){
					messages = StringConst.SAME_EFFECT_TYPE_STONE_MESSAGE_1;
				}
				else if(stoneInfo.type == StoneInfo.EFFECT_TYPE_HUMIDITY){
					messages = StringConst.SAME_EFFECT_TYPE_STONE_MESSAGE_2;
				}else if(stoneInfo.type == StoneInfo.EFFECT_TYPE_TIME){
					messages = StringConst.SAME_EFFECT_TYPE_STONE_MESSAGE_3;
				}else{
					messages = StringConst.SAME_EFFECT_TYPE_STONE_MESSAGE_4;
				}
			}
			systemDialog.SetContents(messages, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton("SystemButtons/NoButton", "SystemButtons/YesButton", 
				(int)Button.NO, (int)Button.YES, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.SAME_EFFECT_TYPE_ITEM_MESSAGE);
			break;
			
		case State.SAME_EFFECT_TYPE_ITEM_MESSAGE:
			switch(touched){
				
			// YES replaces the slotted item that has the same effect type: stock goes down, the
			// use is counted, the old slot is emptied, and the new item takes the first empty
			// slot.
			case Button.YES:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				int stockNum = GetItemBoxStockNum(itemBoxType, selectedItemBoxItemId);
				SetItemBoxStockNum(itemBoxType, selectedItemBoxItemId, stockNum - 1);
				IncreaseItemUseNum(itemBoxType, selectedItemBoxItemId);
				int typeInItem;
				int type;
				if(itemBoxType == ItemShopScene.KIND_SUPPLEMENT){
					typeInItem = GameData.ItemSlotState.TYPE_SUPPLEMENT;
					type = dataManager.GetSupplementInfo(selectedItemBoxItemId).type;
				}else{
					typeInItem = GameData.ItemSlotState.TYPE_STONE;
					type = dataManager.GetStoneInfo(selectedItemBoxItemId).type;
				}
				// GetItemSlotIndexWithEffectType returns a negative index when nothing matches,
				// and then nothing is removed.
				int slotIndexWithEffectType = GetItemSlotIndexWithEffectType(typeInItem, type);
				if(slotIndexWithEffectType >= 0){
					RemoveItemSLotState(slotIndexWithEffectType);
					itemSlot.RemoveItem(slotIndexWithEffectType);
				}
				// The empty slot is looked up after the removal, so the freed slot can be reused.
				targetItemSlotIndex = gameData.GetEmptyItemSlotIndex();
				SetItemSlotState(targetItemSlotIndex, selectedItemBoxItemId, itemBoxType, currentTime);
				ApplyNewItemEffect(itemBoxType, selectedItemBoxItemId, currentTime);
				gameData.Save();
				SetPageStockNum(selectedItemBoxItemId, stockNum - 1);
				itemBox.SetCollidersEnabeld(false);
				SetPagesCollidersEnabled(false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				itemBoxModeFade.Open(true);
				EnqueueWait(itemBoxModeFade);
				Utils.Destroy(itemBoxTitle);
				Utils.Destroy(itemBoxBackButton);
				itemBox.PlayDisappearAnimation();
				SetNextState(State.SAME_EFFECT_TYPE_ITEM_MESSAGE_USE);
				break;
				
			case Button.NO:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.SAME_EFFECT_TYPE_ITEM_MESSAGE_CANCEL);
				break;
			}
			break;
			
		// Same finish as USE_ITEM_CONFIRM_USE: once the box has disappeared, the slot window opens
		// showing the new item.
		case State.SAME_EFFECT_TYPE_ITEM_MESSAGE_USE:
			if(!itemBox.animation.isPlaying){
				itemSlotWindow = CreateItemSlotWindow();
				itemSlotWindow.PlayAppearAnimation();
				SetItemSlot(itemBoxType, targetItemSlotIndex);
				Utils.Destroy(itemBox);
				Utils.Destroy(systemDialog);
				SetNextState(State.MAIN_INIT);
			}
			break;
			
		case State.SAME_EFFECT_TYPE_ITEM_MESSAGE_CANCEL:
			Utils.Destroy(systemDialog);
			SetNextState(State.ITEM_BOX_MODE);
			break;
			
		// Shown when every item slot is busy; closing returns to the item box.
		case State.FULL_ITEM_SLOT_MESSAGE_INIT:
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			systemDialog.SetContents(StringConst.FULL_ITEM_SLOT_MESSAGE, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton(null, "SystemButtons/CloseButton",
				0, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.FULL_ITEM_SLOT_MESSAGE);
			break;
			
		case State.FULL_ITEM_SLOT_MESSAGE:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.FULL_ITEM_SLOT_MESSAGE_FINAL);
				break;
			}
			break;
			
		case State.FULL_ITEM_SLOT_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.ITEM_BOX_MODE);
			break;
			
		// The full message names the floor or the tree, depending on the oyaji's position type.
		case State.FULL_OYAJI_MESSAGE_INIT:
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			if(dataManager.GetOyajiInfo(selectedItemBoxItemId).positionType == OyajiInfo.POSITION_TYPE_FLOOR){
				messages = StringConst.FULL_FLOOR_MESSAGE;
			}else{
				messages = StringConst.FULL_TREE_MESSAGE;
			}
			systemDialog.SetContents(messages, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton(null, "SystemButtons/CloseButton",
				0, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.FULL_OYAJI_MESSAGE);
			break;
			
		case State.FULL_OYAJI_MESSAGE:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.FULL_OYAJI_MESSAGE_FINAL);
				break;
			}
			break;
			
		case State.FULL_OYAJI_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.ITEM_BOX_MODE);
			break;
			
		// One new package is shown per pass. An unlockType of 0 unlocks a floor kit and 1 a tree
		// kit; any other value unlocks nothing and leaves contents null.
		case State.GET_NEW_PACKAGE_INIT:
			soundManager.PlayBgmJgl(BgmJglId.JGL_UNLOCK, true);
			// The fade is closed only when it is open, because this step repeats for each queued
			// package.
			if(dialogFade.IsOpened()){
				dialogFade.Close();
				EnqueueWait(dialogFade);
			}
			NewPackageInfo newPackageInfo = dataManager.GetNewPackageInfo(newPackageIdQueue.Dequeue());
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			contents = null;
			if(newPackageInfo.unlockType == 0){
				contents = StringConst.NEW_PACKAGE_UNLOCK_FLOOR;
				gameData.SetFloorKitState(newPackageInfo.unlockId, GameData.KIT_STATE_NEW);
				mainMenu.SetLaboratoryNewMarkFlg(true);
			}
			else if(newPackageInfo.unlockType == 1){
				contents = StringConst.NEW_PACKAGE_UNLOCK_TREE;
				gameData.SetTreeKitState(newPackageInfo.unlockId, GameData.KIT_STATE_NEW);
				mainMenu.SetLaboratoryNewMarkFlg(true);
			}
			systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton(null, "SystemButtons/CloseButton",
				0, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.GET_NEW_PACKAGE);
			break;
			
		case State.GET_NEW_PACKAGE:
			switch(touched){
				
			// With more packages queued, the dialog is destroyed and the next one opens at once.
			// The last one closes with the fade, and FINAL saves.
			case Button.CLOSE:
				if(newPackageIdQueue.Count > 0){
					Utils.Destroy(systemDialog);
					SetNextState(State.GET_NEW_PACKAGE_INIT);
				}else{
					soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					systemDialog.Close();
					EnqueueWait(systemDialog);
					SetNextState(State.GET_NEW_PACKAGE_FINAL);
				}
				break;
			}
			break;
			
		// Package unlocks are saved here in one save.
		case State.GET_NEW_PACKAGE_FINAL:
			gameData.Save();
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
			
		// The quest is marked unlocked as soon as it is taken from the queue; the save happens in
		// GET_NEW_QUEST_FINAL.
		case State.GET_NEW_QUEST_INIT:
			int questId = newQuestIdQueue.Dequeue();
			gameData.SetQuestState(questId, GameData.QUEST_STATE_UNLOCKED);
			if(dialogFade.IsOpened()){
				dialogFade.Close();
				EnqueueWait(dialogFade);
			}
			questDialog = Utils.InstantiatePrefabComponent<QuestDialog>("Commons/QuestDialog", "Layers/Layer9");
			questDialog.SetInfo(dataManager, questId, "SystemButtons/CloseButton",
				(int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler), false, false);
			questDialog.Open();
			EnqueueWait(questDialog);
			SetNextState(State.GET_NEW_QUEST_STEP_1);
			break;
			
		case State.GET_NEW_QUEST_STEP_1:
			soundManager.PlayBgmJgl(BgmJglId.JGL_QUEST, true);
			newQuestAnimation = Utils.InstantiatePrefabComponent<BoneAnimation>("Effects/NewQuestAnimation", "Layers/Layer8");
			newQuestAnimation.Play(NEW_QUEST_ANIMATION_NAME);
			newQuestEffect = Utils.InstantiatePrefabComponent<ParticleSystem>("Effects/NewQuestEffect", "Layers/Layer7");
			SetNextState(State.GET_NEW_QUEST_STEP_2);
			break;
			
		// The close button appears only after the new quest animation stops playing.
		case State.GET_NEW_QUEST_STEP_2:
			if(!newQuestAnimation.isPlaying){
				questDialog.ShowButton();
				SetNextState(State.GET_NEW_QUEST);
			}
			break;
			
		case State.GET_NEW_QUEST:
			switch(touched){
				
			case Button.CLOSE:
				Utils.Destroy(newQuestAnimation);
				Utils.Destroy(newQuestEffect);
				// More new quests reopen the dialog at once. The last one closes with the fade and
				// is saved in FINAL.
				if(newQuestIdQueue.Count > 0){
					soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
					Utils.Destroy(questDialog);
					SetNextState(State.GET_NEW_QUEST_INIT);
				}
				else{
					soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					questDialog.Close();
					EnqueueWait(questDialog);
					SetNextState(State.GET_NEW_QUEST_FINAL);
				}
				break;
			}
			break;
			
		// Saves the unlocked quest states and returns to the hub.
		case State.GET_NEW_QUEST_FINAL:
			gameData.Save();
			Utils.Destroy(questDialog);
			SetNextState(State.MAIN_INIT);
			break;
			
		// The cleared quest is only peeked here. It stays at the front of the queue through
		// CLEAR_QUEST, which marks it and grants rewards, until CLEAR_QUEST_REWARD dequeues it.
		case State.CLEAR_QUEST_INIT:
			if(dialogFade.IsOpened()){
				dialogFade.Close();
				EnqueueWait(dialogFade);
			}
			questDialog = Utils.InstantiatePrefabComponent<QuestDialog>("Commons/QuestDialog", "Layers/Layer9");
			// The true argument here, against false for new quests, selects the cleared version of
			// the quest dialog.
			questDialog.SetInfo(dataManager, clearQuestIdQueue.Peek(),
				"SystemButtons/CloseButton", (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler), true, false);
			questDialog.Open();
			EnqueueWait(questDialog);
			SetNextState(State.CLEAR_QUEST_STEP_1);
			break;

		// The stamp animation plays first; STEP_2 waits for it before the shake, the jingle and
		// the clear effects.
		case State.CLEAR_QUEST_STEP_1:
			questDialog.PlayStampAnimation();
			SetNextState(State.CLEAR_QUEST_STEP_2);
			break;
			
		// The clear effects start only once the stamp's animation has finished.
		case State.CLEAR_QUEST_STEP_2:
			if(!questDialog.stamp.animation.isPlaying){
				soundManager.PlayBgmJgl(BgmJglId.JGL_CLEAR, true);
				questDialog.PlayShakeAnimation();
				clearQuestAnimation = Utils.InstantiatePrefabComponent<BoneAnimation>("Effects/ClearQuestAnimation", "Layers/Layer8");
				clearQuestAnimation.Play(CLEAR_QUEST_ANIMATION_NAME);
				clearQuestEffect = Utils.InstantiatePrefabComponent<ParticleSystem>("Effects/ClearQuestEffect", "Layers/Layer7");
				SetNextState(State.CLEAR_QUEST_STEP_3);
			}
			break;
			
		case State.CLEAR_QUEST_STEP_3:
			if(!clearQuestAnimation.isPlaying){
				questDialog.ShowButton();
				SetNextState(State.CLEAR_QUEST);
			}
			break;
			
		case State.CLEAR_QUEST:
			switch(touched){
				
			// On close the quest is marked cleared and each reward is applied. The quest dialog
			// and effects are replaced by a reward dialog built from the quest's reward message.
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
				int currentQuestId = clearQuestIdQueue.Peek();
				gameData.SetQuestState(currentQuestId, GameData.QUEST_STATE_CLEARED);
				QuestInfo questInfo = dataManager.GetQuestInfo(currentQuestId);
				// Unlock rewards mark kits or items as new and light the laboratory mark. Get
				// rewards add one stock. Points go into both point and addPoint.
				foreach(QuestInfo.Reward reward in questInfo.GetRewards()){
					if(reward.type == QuestInfo.Reward.TYPE_UNLOCK_CAGE) {
						gameData.SetCageKitState(reward.val, GameData.KIT_STATE_NEW);
						mainMenu.SetLaboratoryNewMarkFlg(true);
					}
				   else if(reward.type == QuestInfo.Reward.TYPE_UNLOCK_FLOOR) {
						gameData.SetFloorKitState(reward.val, GameData.KIT_STATE_NEW);
						mainMenu.SetLaboratoryNewMarkFlg(true);
				   }else if(reward.type == QuestInfo.Reward.TYPE_UNLOCK_TREE) {
						gameData.SetTreeKitState(reward.val, GameData.KIT_STATE_NEW);
						mainMenu.SetLaboratoryNewMarkFlg(true);
					}else if(reward.type == QuestInfo.Reward.TYPE_UNLOCK_SUPPLEMENT) {
						gameData.SetSupplementState(reward.val, GameData.ITEM_STATE_NEW);
						mainMenu.SetLaboratoryNewMarkFlg(true);
					}else if(reward.type == QuestInfo.Reward.TYPE_UNLOCK_STONE) {
						gameData.SetStoneState(reward.val, GameData.ITEM_STATE_NEW);
						mainMenu.SetLaboratoryNewMarkFlg(true);
					}else if(reward.type == QuestInfo.Reward.TYPE_UNLOCK_HINT) {
						// A hint reward unlocks its diary only if it is still locked; in any other
						// state it logs an error and grants nothing.
						if(gameData.GetDiaryState(reward.val) == GameData.DIARY_STATE_LOCKED) {
							gameData.SetDiaryState(reward.val, GameData.DIARY_STATE_UNLOCKED);
							mainMenu.SetDiaryNewMarkFlg(true);
						}else {
							Debug.LogError("quest reward error. can't unlock hint.");
						}
					}else if(reward.type == QuestInfo.Reward.TYPE_GET_SUPPLEMENT) {
						gameData.SetSupplementStockNum(reward.val, gameData.GetSupplementStockNum(reward.val) + 1);
						}else if(reward.type == QuestInfo.Reward.TYPE_GET_STONE) {
						gameData.SetStoneStockNum(reward.val, gameData.GetStoneStockNum(reward.val) + 1);
					}else if(reward.type == QuestInfo.Reward.TYPE_GET_POINT) {
						gameData.point += reward.val;
						addPoint += reward.val;
					}
				}
				// systemDialog is reused for the reward list; the quest dialog behind it is
				// destroyed a few lines later.
				systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
				string[] rewardContents = questInfo.GetRewardMessage(dataManager);
				systemDialog.SetContents(rewardContents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
				systemDialog.SetButton(null, "SystemButtons/CloseButton",
					0, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
				systemDialog.Open();
				EnqueueWait(systemDialog);
				Utils.Destroy(clearQuestAnimation);
				Utils.Destroy(clearQuestEffect);
				Utils.Destroy(questDialog);
				SetNextState(State.CLEAR_QUEST_REWARD);
				break;
			}
			break;
			
		// The quest leaves the queue only when its reward dialog is closed.
		case State.CLEAR_QUEST_REWARD:
			switch(touched){
				
			case Button.CLOSE:
				int clearedQuestId = clearQuestIdQueue.Dequeue();
				// Clearing the tree tutorial's trigger quest, while that tutorial is unfinished,
				// starts the tree tutorial straight away. The rest of the queue is not shown in
				// this pass, and no save happens on this path.
				if(clearedQuestId == TutorialConst.TREE_TUTORIAL_TRIGGER_QUEST_ID
					&& !gameData.IsFinishedTutorial(TutorialConst.TUTORIAL_TREE)){
					SetAllButtonColliderEnabled(false);
					Utils.Destroy(systemDialog);
					SetNextState(State.TREE_TUTORIAL_MESSAGE_1_INIT);
				}
				else if(clearQuestIdQueue.Count > 0){
					// With more cleared quests queued, the dialog is destroyed and the next quest
					// opens at once.
					soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
					Utils.Destroy(systemDialog);
					SetNextState(State.CLEAR_QUEST_INIT);
				}
				else{
					soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					systemDialog.Close();
					EnqueueWait(systemDialog);
					SetNextState(State.CLEAR_QUEST_FINAL);
				}
				break;
			}
			break;
			
		// Saves the rewards and returns to the hub.
		case State.CLEAR_QUEST_FINAL:
			gameData.Save();
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
			
		// Shows how far the clock is behind the last update. The gap is counted in whole minutes
		// plus one, so any positive gap shows at least 1.
		case State.TIME_ERROR_MESSAGE_INIT:
			// Setting this flag stops MAIN_INIT from raising the message again by itself.
			timeErrorDispFlg = true;
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			string[] timeErrorSystemMessage = (string[])StringConst.TIME_ERROR_MESSAGE.Clone();
			// With times in milliseconds, a lastUpdateTime 90,000 ahead of currentTime gives
			// 90,000 / 1000 / 60 = 1 by integer division, plus 1 = 2 minutes.
			long timeErrorMinute = (gameData.lastUpdateTime - currentTime) / 1000 / 60 + 1;
			timeErrorSystemMessage[2] = string.Format(timeErrorSystemMessage[2], timeErrorMinute);
			systemDialog.SetContents(timeErrorSystemMessage, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton(null, "SystemButtons/CloseButton",
				0, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.TIME_ERROR_MESSAGE);
			break;
			
		case State.TIME_ERROR_MESSAGE:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.TIME_ERROR_MESSAGE_FINAL);
				break;
			}
			break;
			
		case State.TIME_ERROR_MESSAGE_FINAL:
			Utils.Destroy(systemDialog);
			SetNextState(State.MAIN_INIT);
			break;
			
		// The intro tutorial is a fixed chain: messages, a sample diary, a drink pick, babies
		// appearing, a second diary, the babies becoming adults, then collecting and the final
		// messages. Nothing in it is saved until INTRO_TUTORIAL_MESSAGE_FINAL.
		case State.INTRO_TUTORIAL_MESSAGE_1_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_INTRO_1, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_1);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_1:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				// Tutorial message steps share one pattern: NEXT turns the page or, on the last
				// page, moves on; BACK turns back one page.
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.INTRO_TUTORIAL_DIARY_1_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		case State.INTRO_TUTORIAL_DIARY_1_INIT:
			Utils.Destroy(tutorialDialog);
			soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			diaryDialog = Utils.InstantiatePrefabComponent<DiaryDialog>("Commons/DiaryDialog", "Layers/Layer9");
			// The intro diaries are shown by the fixed ids -1 here and -2 later, with the next
			// button that only these dialogs use.
			diaryDialog.SetInfo(dataManager, soundManager, true, -1, true, true, false);
			diaryDialog.nextButton.id = (int)Button.NEXT;
			diaryDialog.nextButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.SlideIn();
			EnqueueWait(diaryDialog);
			SetNextState(State.INTRO_TUTORIAL_DIARY_1);
			break;
			
		case State.INTRO_TUTORIAL_DIARY_1:
			switch(touched){
				
			case Button.NEXT:
				diaryDialog.SlideOut();
				EnqueueWait(diaryDialog);
				SetNextState(State.INTRO_TUTORIAL_DIARY_1_FINAL);
				break;
			}
			break;
			
		case State.INTRO_TUTORIAL_DIARY_1_FINAL:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			Utils.Destroy(diaryDialog);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_2_INIT);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_2_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_INTRO_2, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_2);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_2:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.INTRO_TUTORIAL_DRINK_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// Reached from MESSAGE_2 and again when the drink confirm is backed out of. The system
		// dialog left open by that back path is destroyed here, together with any tutorial dialog.
		case State.INTRO_TUTORIAL_DRINK_INIT:
			Utils.Destroy(systemDialog);
			Utils.Destroy(tutorialDialog);
			tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer11");
			tutorialCursor.transform.Translate(200F, ITEM_BOX_BACK_BUTTON_POS_Y, 0);
			tutorialCursor.SetInfo(109F, 109F);
			// Only the drink buttons are made tappable, with a cursor over them.
			SetDrinkButtonColliderEnabled(true);
			SetNextState(State.INTRO_TUTORIAL_DRINK);
			break;
			
		case State.INTRO_TUTORIAL_DRINK:
			switch(touched){
				
			case Button.DRINK1:
			case Button.DRINK2:
			case Button.DRINK3:
			case Button.DRINK4:
			case Button.DRINK5:
				soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
				SetDrinkButtonColliderEnabled(false);
				selectedDrinkId = GetDrinkId(touched);
				Utils.Destroy(tutorialCursor);
				SetNextState(State.INTRO_TUTORIAL_USE_DRINK_CONFIRM_INIT);
				break;
			}
			break;
			
		// The same drink confirm as in play, built from a cloned USE_DRINK_CONFIRM.
		case State.INTRO_TUTORIAL_USE_DRINK_CONFIRM_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			contents = (string[])StringConst.USE_DRINK_CONFIRM.Clone();
			contents[0] = string.Format(contents[0], dataManager.GetDrinkInfo(selectedDrinkId).name);
			systemDialog.SetContents(contents, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton("SystemButtons/BackButton", "SystemButtons/UseButton",
				(int)Button.BACK, (int)Button.USE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.INTRO_TUTORIAL_USE_DRINK_CONFIRM);
			break;
			
		case State.INTRO_TUTORIAL_USE_DRINK_CONFIRM:
			switch(touched){
				
			// In the tutorial, using the drink only changes the drink button's look and fills the
			// timer gauge; no drink time or gameData value is written.
			case Button.USE:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				SetDrinkButtonState(selectedDrinkId);
				// The gauge's x scale is set to 1 here and back to 0 in
				// INTRO_TUTORIAL_CREATE_ADULT.
				levelPanel.timerGage.localScale = new Vector3(1, 1, 1);
				Utils.Destroy(systemDialog);
				SetNextState(State.INTRO_TUTORIAL_MESSAGE_3_INIT);
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				// Backing out returns to the drink pick, where the leftover dialog is destroyed.
				SetNextState(State.INTRO_TUTORIAL_DRINK_INIT);
				break;
			}
			break;

		case State.INTRO_TUTORIAL_MESSAGE_3_INIT:
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_INTRO_3, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_3);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_3:
			switch(touched){
				
			case Button.NEXT:
				if(tutorialDialog.HasNextPage()){
					soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
					tutorialDialog.NextPage();
				}
				else{
					soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
					Utils.Destroy(tutorialDialog);
					SetNextState(State.INTRO_TUTORIAL_MESSAGE_4_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;

		// The drink buttons are raised to Layer9 while this message explains them, and MESSAGE_4
		// moves them back to MAIN_UI_LAYER.
		case State.INTRO_TUTORIAL_MESSAGE_4_INIT:
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_INTRO_4, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			// Drink buttons go to Layer9 for this message.
			MoveDrinkButtons("Layers/Layer9");
			tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer8");
			tutorialCursor.transform.Translate(200F, ITEM_BOX_BACK_BUTTON_POS_Y, 0);
			tutorialCursor.SetInfo(423F, 109F);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_4);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_4:
			switch(touched){
				
			case Button.NEXT:
				if(tutorialDialog.HasNextPage()){
					soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
					tutorialDialog.NextPage();
				}
				else{
					// On the last page the drink buttons go back to MAIN_UI_LAYER before the
					// dialog and cursor are removed.
					MoveDrinkButtons(MAIN_UI_LAYER);
					soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
					Utils.Destroy(tutorialDialog);
					Utils.Destroy(tutorialCursor);
					SetNextState(State.INTRO_TUTORIAL_MESSAGE_5_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_5_INIT:
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_INTRO_5, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			// The level panel is raised to Layer9 for this message, and MESSAGE_5 drops it to
			// Layer15 when the message ends.
			MoveLayer(levelPanel.transform, "Layers/Layer9");
			tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer8");
			tutorialCursor.transform.Translate(232F, -545F, 0);
			tutorialCursor.SetInfo(221F, 80F);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_5);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_5:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					// The level panel is moved to Layer15 as the message closes.
					MoveLayer(levelPanel.transform, "Layers/Layer15");
					Utils.Destroy(tutorialCursor);
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.INTRO_TUTORIAL_CREATE_BABY);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// Puts one baby per pass at the next position from TUTORIAL_INTRO_BABY_POSITION_TABLE and
		// repeats this step after TUTORIAL_BABY_WAIT_1. After the last one it waits 1.5 seconds
		// and opens the second diary.
		case State.INTRO_TUTORIAL_CREATE_BABY:
			Utils.Destroy(tutorialDialog);
			// The baby's id comes from RandomBabyId(0), and it is placed on screen only; no
			// gameData state is written for it.
			OyajiObject tutorialOyajiObject = CreateBabyObject(RandomBabyId(0));
			oyajiManager.SetFloorOyaji(TutorialConst.TUTORIAL_INTRO_BABY_POSITION_TABLE[tutorialBabyIndex],
				tutorialOyajiObject, true, true, true);
			// The title counts up with the index, so with a three-entry table it shows 1, 2 and 3.
			tutorialBabyIndex++;
			title.SetCurrentNum(tutorialBabyIndex);
			// When the index reaches the table length, every entry has been used.
			if(tutorialBabyIndex == TutorialConst.TUTORIAL_INTRO_BABY_POSITION_TABLE.Length){
				EnqueueWait(new WaitTimer(1.5F));
				SetNextState(State.INTRO_TUTORIAL_DIARY_2_INIT);
			}
			else{
				EnqueueWait(new WaitTimer(TUTORIAL_BABY_WAIT_1));
				SetNextState(State.INTRO_TUTORIAL_CREATE_BABY);
			}
			break;
			
		case State.INTRO_TUTORIAL_DIARY_2_INIT:
			soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			diaryDialog = Utils.InstantiatePrefabComponent<DiaryDialog>("Commons/DiaryDialog", "Layers/Layer9");
			diaryDialog.SetInfo(dataManager, soundManager, true, -2, true, true, false);
			diaryDialog.nextButton.id = (int)Button.NEXT;
			diaryDialog.nextButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.SlideIn();
			EnqueueWait(diaryDialog);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			SetNextState(State.INTRO_TUTORIAL_DIARY_2);
			break;
			
		case State.INTRO_TUTORIAL_DIARY_2:
			switch(touched){
				
			case Button.NEXT:
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				diaryDialog.SlideOut();
				EnqueueWait(diaryDialog);
				SetNextState(State.INTRO_TUTORIAL_DIARY_2_FINAL);
				break;
			}
			break;
			
		case State.INTRO_TUTORIAL_DIARY_2_FINAL:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			Utils.Destroy(diaryDialog);
			// The index is reset once the baby phase is over.
			tutorialBabyIndex = 0;
			SetNextState(State.INTRO_TUTORIAL_CREATE_ADULT);
			break;
			
		// Every tutorial baby is swapped for the TUTORIAL_OYAJI_ID adult, and each of those
		// positions is written to gameData with the value 3, so later collect steps find them
		// collectable.
		case State.INTRO_TUTORIAL_CREATE_ADULT:
			// The gauge and drink button go back to their no-drink look before the adults appear.
			levelPanel.timerGage.localScale = new Vector3(0, 1, 1);
			SetDrinkButtonState(GameData.DRINK_ID_NONE);
			for(int i = 0; i < TutorialConst.TUTORIAL_INTRO_BABY_POSITION_TABLE.Length; i++){
				int position = TutorialConst.TUTORIAL_INTRO_BABY_POSITION_TABLE[i];
				OyajiObject babyObject = CreateOyajiObject(TutorialConst.TUTORIAL_OYAJI_ID);
				oyajiManager.DisappearFloorOyaji(position);
				oyajiManager.SetFloorOyaji(position, babyObject, true, true, true);
				// This is the intro's only write to position state before collecting.
				gameData.UpdateFloorState(position, 3);
			}
			EnqueueWait(new WaitTimer(2F));
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_6_INIT);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_6_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_INTRO_6, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_6);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_6:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.INTRO_TUTORIAL_COLLECT_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;

		// Only the collect button is made tappable, with a cursor pointing at it.
		case State.INTRO_TUTORIAL_COLLECT_INIT:
			Utils.Destroy(tutorialDialog);
			tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer11");
			tutorialCursor.transform.Translate(68F, -105F, 0);
			tutorialCursor.SetInfo(153F, 80F);
			// Just this collider is enabled; the other main buttons stay off.
			collectButton.collider.enabled = true;
			SetNextState(State.INTRO_TUTORIAL_COLLECT);
			break;
			
		case State.INTRO_TUTORIAL_COLLECT:
			switch(touched){
				
			case Button.COLLECT:
				soundManager.PlaySeVo(SeVoId.SE_WHISTLE, false);
				Utils.Destroy(tutorialCursor);
				SetNextState(State.INTRO_TUTORIAL_MESSAGE_7_INIT);
				break;
			}
			break;
			
		// Starts collect mode for the tutorial. Only floor positions are shifted by -500 in z, and
		// the chain falls into INIT_2 in the same call.
		case State.INTRO_TUTORIAL_MESSAGE_7_INIT:
			collectModeFade.Close();
			EnqueueWait(collectModeFade);
			// Only the floor is used here; tree positions are not touched in the intro.
			MoveFloorOyajiZ(gameData.GetCollectableFloorPositionList(), -500F);
			oyajiManager.mode = OyajiManager.Mode.COLLECT;
			oyajiManager.GotoBasePosition();
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_7_INIT_2);
			goto case State.INTRO_TUTORIAL_MESSAGE_7_INIT_2;
			
		// Once every oyaji is at base, the dialog fade closes and the collect fade opens at once,
		// so the explanation shows over the collect view.
		case State.INTRO_TUTORIAL_MESSAGE_7_INIT_2:
			if(oyajiManager.IsWaitingAtBase()){
				soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
				// CloseImmediately and OpenImmediately swap the two fades with no animation.
				dialogFade.CloseImmediately();
				collectModeFade.OpenImmediately();
				tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
				tutorialDialog.SetTutorial(
					TutorialConst.TUTORIAL_MESSAGE_INTRO_7, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
				tutorialDialog.Open();
				EnqueueWait(tutorialDialog);
				SetNextState(State.INTRO_TUTORIAL_MESSAGE_7);
			}
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_7:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.INTRO_TUTORIAL_COLLECT_MODE_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// The fades swap back, shadows are hidden, and cursors are placed on the collectable floor
		// positions only (trees get null).
		case State.INTRO_TUTORIAL_COLLECT_MODE_INIT:
			Utils.Destroy(tutorialDialog);
			dialogFade.OpenImmediately();
			collectModeFade.CloseImmediately();
			oyajiManager.SetFloorShadowRenderersEnabled(false);
			oyajiManager.SetTreeShadowRenderersEnabled(false);
			oyajiCursorManager = Utils.InstantiatePrefabComponent<OyajiCursorManager>("MainScene/OyajiCursorManager", "Layers/Layer16");
			// The cursor list is rebuilt from the current collectable positions, so coming back
			// from the guide book covers only the oyaji still left.
			oyajiCursorManager.SetInfo(cageInfo.GetOyajiPositionInfo(), gameData.GetCollectableFloorPositionList().ToArray(), null, true);
			oyajiCursorManager.RegisterEventHandler(new OyajiCursorManager.EventHandler(OyajiCursorEventHandler));
			Utils.SetCollidersEnabled(oyajiCursorManager.transform, true);
			SetNextState(State.INTRO_TUTORIAL_COLLECT_MODE);
			break;
			
		// A simpler collect loop: every tapped oyaji gives points and exp and its position is
		// cleared. There are no sick or dead cases, and AddExp's result is ignored here, so no
		// level-up flow runs.
		case State.INTRO_TUTORIAL_COLLECT_MODE:
			statusChanged = false;
			while(selectedFloorPositionQueue.Count > 0){
				int position = selectedFloorPositionQueue.Dequeue();
				int oyajiId = oyajiManager.CollectFloorOyaji(position);
				soundManager.PlaySeVo(GetVoice(), false);
				OyajiInfo oyajiInfo = dataManager.GetOyajiInfo(oyajiId);
				gameData.point += oyajiInfo.point;
				// The AddExp result is ignored here, unlike in COLLECT_OYAJI_MODE.
				AddExp(gameData.level, oyajiInfo.exp);
				IncreaseCollectNum(oyajiId, false, false);
				gameData.ClearFloorState(position);
				statusChanged = true;
			}
			if(statusChanged){
				title.SetCurrentNum(gameData.GetOyajiNum());
			}
			// A new guide book entry leads through the guide book steps and MESSAGE_8 back to
			// COLLECT_MODE_INIT for the rest. Once nothing is collectable, the tutorial moves on.
			if(newGuideBookQueue.Count > 0){
				Utils.Destroy(oyajiCursorManager);
				SetNextState(State.INTRO_TUTORIAL_GUIDE_BOOK_INIT);
			}else if(gameData.GetCollectablePositionNum() == 0){
				// With nothing left, the cursors are removed and the drop bonus colliders are
				// switched off before the finish.
				Utils.Destroy(oyajiCursorManager);
				Utils.SetCollidersEnabled(dropBonusManager.transform, false);
				SetNextState(State.INTRO_TUTORIAL_COLLECT_MODE_FINAL);
			}
			break;
			
		// Waits for the collect animations before returning the oyaji to main mode.
		case State.INTRO_TUTORIAL_COLLECT_MODE_FINAL:
			if(!oyajiManager.IsCollecting()){
				oyajiManager.mode = OyajiManager.Mode.MAIN;
				SetNextState(State.INTRO_TUTORIAL_MESSAGE_9_INIT);
			}
			break;
			
		// The fades swap at once, and the first queued guide book entry is shown as in
		// GET_NEW_OYAJI_INIT.
		case State.INTRO_TUTORIAL_GUIDE_BOOK_INIT:
			// The dialog fade closes and the collect fade opens without animation.
			dialogFade.CloseImmediately();
			collectModeFade.OpenImmediately();
			newOyajiId = newGuideBookQueue.Dequeue();
			guideBookDialog = Utils.InstantiatePrefabComponent<GuideBookDialog>("Commons/GuideBookDialog", "Layers/Layer9");
			guideBookDialog.SetInfo(dataManager, newOyajiId, dataManager.GetGuideBookId(newOyajiId), true);
			guideBookDialog.closeButton.id = (int)Button.CLOSE;
			guideBookDialog.closeButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			guideBookDialog.tweetButton.id = (int)Button.TWEET;
			guideBookDialog.tweetButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			guideBookDialog.lineButton.id = (int)Button.LINE;
			guideBookDialog.lineButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			guideBookDialog.SlideIn();
			EnqueueWait(guideBookDialog);
			tweetGuideBookId = newOyajiId;
			SetNextState(State.INTRO_TUTORIAL_GUIDE_BOOK_INIT_2);
			break;
			
		case State.INTRO_TUTORIAL_GUIDE_BOOK_INIT_2:
			soundManager.PlayBgmJgl(BgmJglId.JGL_BOOK, false);
			newGuideBookAnimation = Utils.InstantiatePrefabComponent<BoneAnimation>("Effects/NewGuideBookAnimation", "Layers/Layer8");
			newGuideBookAnimation.Play(NEW_GUIDE_BOOK_ANIMATION_NAME);
			newGuideBookEffect = Utils.InstantiatePrefabComponent<ParticleSystem>("Effects/NewGuideBookEffect", "Layers/Layer7");
			EnqueueWait(new WaitTimer(0.5F));
			SetNextState(State.INTRO_TUTORIAL_GUIDE_BOOK_INIT_3);
			break;
			
		case State.INTRO_TUTORIAL_GUIDE_BOOK_INIT_3:
			guideBookDialog.ShowButtons();
			SetNextState(State.INTRO_TUTORIAL_GUIDE_BOOK);
			break;
			
		case State.INTRO_TUTORIAL_GUIDE_BOOK:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				Utils.Destroy(newGuideBookEffect);
				Utils.Destroy(newGuideBookAnimation);
				guideBookDialog.SlideOut();
				EnqueueWait(guideBookDialog);
				SetNextState(State.INTRO_TUTORIAL_GUIDE_BOOK_FINAL);
				break;
				
			case Button.TWEET:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				tweetMode = TweetMode.GUIDE_BOOK;
				afterTweetState = State.INTRO_TUTORIAL_GUIDE_BOOK;
				SetNextState(State.TWEET_CONFIRM_INIT);
				break;
				
			case Button.LINE:
				if(snsManager.SendLineMessage(string.Join("\n", CreateLineMessage(TweetMode.GUIDE_BOOK)))){
					gameData.tweetNum += 1;
				}else{
					tweetMode = TweetMode.GUIDE_BOOK;
					afterTweetState = State.INTRO_TUTORIAL_GUIDE_BOOK;
					SetNextState(State.LINE_ERROR_MESSAGE_INIT);
				}
				break;
			}
			break;
			
		case State.INTRO_TUTORIAL_GUIDE_BOOK_FINAL:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			Utils.Destroy(guideBookDialog);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_8_INIT);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_8_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_INTRO_8, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_8);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_8:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					// After MESSAGE_8 the tutorial goes back to collecting whatever is left.
					SetNextState(State.INTRO_TUTORIAL_COLLECT_MODE_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_9_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_INTRO_9, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer11");
			tutorialCursor.transform.Translate(232F, -522F, 0);
			tutorialCursor.SetInfo(221F, 80F);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_9);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_9:
			switch(touched){
				
			case Button.NEXT:
				if(tutorialDialog.HasNextPage()){
					soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
					tutorialDialog.NextPage();
				}
				else{
					soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
					Utils.Destroy(tutorialDialog);
					Utils.Destroy(tutorialCursor);
					SetNextState(State.INTRO_TUTORIAL_MESSAGE_10_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_10_INIT:
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_INTRO_10, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer11");
			tutorialCursor.transform.Translate(85F, -539F, 0);
			tutorialCursor.SetInfo(161F, 80F);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_10);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_10:
			switch(touched){
				
			case Button.NEXT:
				if(tutorialDialog.HasNextPage()){
					soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
					tutorialDialog.NextPage();
				}
				else{
					soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
					// The fades are swapped back to the normal view and shadows return before the
					// final message.
					collectModeFade.OpenImmediately();
					dialogFade.CloseImmediately();
					oyajiManager.SetFloorShadowRenderersEnabled(true);
					oyajiManager.SetTreeShadowRenderersEnabled(true);
					Utils.Destroy(tutorialCursor);
					Utils.Destroy(tutorialDialog);
					SetNextState(State.INTRO_TUTORIAL_MESSAGE_FINAL_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_FINAL_INIT:
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_INTRO_11, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.INTRO_TUTORIAL_MESSAGE_FINAL);
			break;
			
		case State.INTRO_TUTORIAL_MESSAGE_FINAL:
			switch(touched){
				
			case Button.NEXT:
				if(tutorialDialog.HasNextPage()){
					soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
					tutorialDialog.NextPage();
				}
				else{
					// Only here is the intro recorded: isTutorial is cleared, the intro is marked
					// finished, diary 0 is unlocked, and the game is saved.
					isTutorial = false;
					gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_INTRO);
					gameData.SetDiaryState(0, GameData.DIARY_STATE_UNLOCKED);
					gameData.Save();
					Utils.Destroy(tutorialDialog);
					SetNextState(State.MAIN_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// Runs right after the first diary event ends, while the diary fade is still closed, and
		// leads into the tweet tutorial.
		case State.DIARY_TUTORIAL_1_MESSAGE_1_INIT:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_DIARY_1_1, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.DIARY_TUTORIAL_1_MESSAGE_1);
			break;
			
		case State.DIARY_TUTORIAL_1_MESSAGE_1:
			switch(touched){
				
			case Button.NEXT:
				if(tutorialDialog.HasNextPage()){
					soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
					tutorialDialog.NextPage();
				}
				else{
					// The first diary tutorial is marked done and saved before the tweet tutorial
					// begins.
					gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_DIARY_1);
					gameData.Save();
					Utils.Destroy(tutorialDialog);
					// This tutorial hands over directly instead of going back through MAIN_INIT.
					SetNextState(State.TWEET_TUTORIAL_MESSAGE_1_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		case State.DIARY_TUTORIAL_2_MESSAGE_1_INIT:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_DIARY_2_1,
				(int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.DIARY_TUTORIAL_2_MESSAGE_1);
			break;
			
		case State.DIARY_TUTORIAL_2_MESSAGE_1:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.DIARY_TUTORIAL_2_MESSAGE_1_FINAL);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// If any oyaji are on the field, they are faded out first; otherwise the tutorial oyaji is
		// created directly.
		case State.DIARY_TUTORIAL_2_MESSAGE_1_FINAL:
			Utils.Destroy(tutorialDialog);
			// The count comes from gameData, so saved positions decide the branch.
			if(gameData.GetOyajiNum() > 0){
				SetNextState(State.DIARY_TUTORIAL_2_REMOVE_OYAJI);
			}
			else{
				SetNextState(State.DIARY_TUTORIAL_2_CREATE_OYAJI);
			}
			break;
			
		// Only the visuals are removed. The saved positions stay untouched, and GUIDE_BOOK_FINAL
		// redraws them later.
		case State.DIARY_TUTORIAL_2_REMOVE_OYAJI:
			title.SetCurrentNum(0);
			for(int i = 0; i < cageInfo.floorSize; i++){
				if(oyajiManager.IsExistFloorOyaji(i)){
					oyajiManager.DisappearFloorOyaji(i);
				}
			}
			for(int i = 0; i < GetTreeSize(); i++){
				if(oyajiManager.IsExistTreeOyaji(i)){
					oyajiManager.DisappearTreeOyaji(i);
				}
			}
			EnqueueWait(new WaitTimer(1F));
			SetNextState(State.DIARY_TUTORIAL_2_CREATE_OYAJI);
			break;
			
		// The oyaji manager is replaced by one for cage 0 holding a single tutorial oyaji at floor
		// 1. gameData is not written, so the real field survives the tutorial.
		case State.DIARY_TUTORIAL_2_CREATE_OYAJI:
			// The old manager is destroyed before the temporary one is built.
			Utils.Destroy(oyajiManager);
			// The temporary manager uses the layout of cage 0 rather than the player's cage.
			oyajiManager = CreateOyajiManager(dataManager.GetCageInfo(0));
			tutorialOyajiObject = CreateOyajiObject(TutorialConst.TUTORIAL_OYAJI_ID);
			// Floor slot 1 is fixed for the tutorial oyaji and is used again by the later diary
			// and collect steps.
			oyajiManager.SetFloorOyaji(1, tutorialOyajiObject, true, true, true);
			oyajiManager.SetFloorPutEffect(1);
			title.SetCurrentNum(1);
			EnqueueWait(new WaitTimer(2F));
			SetNextState(State.DIARY_TUTORIAL_2_MESSAGE_2_INIT);
			break;
			
		case State.DIARY_TUTORIAL_2_MESSAGE_2_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_DIARY_2_2,
				(int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.DIARY_TUTORIAL_2_MESSAGE_2);
			break;
			
		case State.DIARY_TUTORIAL_2_MESSAGE_2:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.DIARY_TUTORIAL_2_EVENT_MODE_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;

		// The tutorial event runs its steps by hand for diary 1 and floor slot 1, following the
		// pattern of the real diary event mode.
		case State.DIARY_TUTORIAL_2_EVENT_MODE_INIT:
			Utils.Destroy(tutorialDialog);
			dialogFade.OpenImmediately();
			diaryEventModeFade.CloseImmediately();
			// Only floor slot 1 is shifted by -900 in z before the oyaji go to base; the chain
			// then falls into INIT_2 in the same call.
			MoveFloorOyajiZ(1, -900F);
			oyajiManager.mode = OyajiManager.Mode.DIARY;
			oyajiManager.GotoBasePosition();
			SetNextState(State.DIARY_TUTORIAL_2_EVENT_MODE_INIT_2);
			goto case State.DIARY_TUTORIAL_2_EVENT_MODE_INIT_2;
			
		case State.DIARY_TUTORIAL_2_EVENT_MODE_INIT_2:
			if(oyajiManager.IsWaitingAtBase()){
				oyajiManager.SetFloorShadowRendererEnabled(1, false);
				SetNextState(State.DIARY_TUTORIAL_2_EVENT_MODE_STEP_1);
			}
			break;
			
		// Diary 1 supplies the single emotion icon, the title and the change result.
		case State.DIARY_TUTORIAL_2_EVENT_MODE_STEP_1:
			soundManager.PlaySeVo(SeVoId.SE_EVENT, false);
			// Fixed diary id 1; only its first icon and first change result are used.
			diaryInfo = dataManager.GetDiaryInfo(1);
			oyajiManager.SetFloorEmotionIcon(1, diaryInfo.GetEmotionIconIds()[0]);
			EnqueueWait(new WaitTimer(EMOTION_ICON_WAIT));
			SetNextState(State.DIARY_TUTORIAL_2_EVENT_MODE_STEP_2);
			break;
			
		case State.DIARY_TUTORIAL_2_EVENT_MODE_STEP_2:
			eventWindow = Utils.InstantiatePrefabComponent<EventWindow>("MainScene/EventWindow", "Layers/Layer11");
			eventWindow.SetInfo(dataManager.GetDiaryInfo(1).title);
			eventWindow.PlayAppearAnimation();
			// Two waits are queued in a row: the window's appear animation, then 2 seconds.
			EnqueueWait(eventWindow);
			EnqueueWait(new WaitTimer(2));
			SetNextState(State.DIARY_TUTORIAL_2_EVENT_MODE_STEP_3);
			break;
			
		case State.DIARY_TUTORIAL_2_EVENT_MODE_STEP_3:
			oyajiManager.RemoveFloorEmotionIcon(1);
			Utils.Destroy(eventWindow);
			SetNextState(State.DIARY_TUTORIAL_2_DIARY_DIALOG_INIT);
			break;
			
		case State.DIARY_TUTORIAL_2_DIARY_DIALOG_INIT:
			soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			diaryDialog = Utils.InstantiatePrefabComponent<DiaryDialog>("Commons/DiaryDialog", "Layers/Layer9");
			diaryDialog.SetInfo(dataManager, soundManager, true, 1, false, true, true);
			diaryDialog.closeButton.id = (int)Button.CLOSE;
			diaryDialog.closeButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.tweetButton.id = (int)Button.TWEET;
			diaryDialog.tweetButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.lineButton.id = (int)Button.LINE;
			diaryDialog.lineButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.SlideIn();
			EnqueueWait(diaryDialog);
			SetNextState(State.DIARY_TUTORIAL_2_DIARY_DIALOG);
			break;
			
		case State.DIARY_TUTORIAL_2_DIARY_DIALOG:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				diaryDialog.SlideOut();
				EnqueueWait(diaryDialog);
				SetNextState(State.DIARY_TUTORIAL_2_DIARY_DIALOG_FINAL);
				break;
				
			case Button.TWEET:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				tweetMode = TweetMode.DIARY;
				// The tweet and LINE messages here use the fixed diary id 1.
				tweetDiaryId = 1;
				afterTweetState = State.DIARY_TUTORIAL_2_DIARY_DIALOG;
				SetNextState(State.TWEET_CONFIRM_INIT);
				break;
				
			case Button.LINE:
				tweetDiaryId = 1;
				if(snsManager.SendLineMessage(string.Join("\n", CreateLineMessage(TweetMode.DIARY)))){
					gameData.tweetNum += 1;
				}else{
					tweetMode = TweetMode.DIARY;
					afterTweetState = State.DIARY_TUTORIAL_2_DIARY_DIALOG;
					SetNextState(State.LINE_ERROR_MESSAGE_INIT);
				}
				break;
			}
			break;
			
		case State.DIARY_TUTORIAL_2_DIARY_DIALOG_FINAL:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			Utils.Destroy(diaryDialog);
			SetNextState(State.DIARY_TUTORIAL_2_EVENT_MODE_STEP_4);
			break;
			
		// Plays the diary's first change result on floor slot 1 with smoke, on screen only.
		case State.DIARY_TUTORIAL_2_EVENT_MODE_STEP_4:
			Utils.Destroy(eventWindow);
			diaryInfo = dataManager.GetDiaryInfo(1);
			oyajiManager.DisappearFloorOyaji(1);
			// The new oyaji is created from the first change result of diary 1; gameData is not
			// written.
			tutorialOyajiObject = CreateOyajiObject(diaryInfo.GetChangeResults()[0]);
			oyajiManager.SetFloorOyaji(1, tutorialOyajiObject, true, false, false);
			oyajiManager.GotoFloorBasePosition(1);
			MoveFloorOyajiZ(1, -900F);
			oyajiManager.SetFloorSmokeEffect(1);
			SetNextState(State.DIARY_TUTORIAL_2_EVENT_MODE_STEP_5);
			break;
			
		// Waits for the smoke, then 1 second, before the next message.
		case State.DIARY_TUTORIAL_2_EVENT_MODE_STEP_5:
			if(!oyajiManager.IsPlayingSmokeEffect()){
				EnqueueWait(new WaitTimer(1F));
				SetNextState(State.DIARY_TUTORIAL_2_MESSAGE_3_INIT);
			}
			break;
			
		case State.DIARY_TUTORIAL_2_MESSAGE_3_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			oyajiManager.SetFloorShadowRendererEnabled(1, true);
			oyajiManager.SortOyajis();
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_DIARY_2_3,
				(int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.DIARY_TUTORIAL_2_MESSAGE_3);
			break;
			
		case State.DIARY_TUTORIAL_2_MESSAGE_3:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.DIARY_TUTORIAL_2_COLLECT_MODE_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// Collect mode for floor slot 1 only. The cursor layout is taken from cage 0 to match the
		// temporary manager, and noAddPointExpFlg is raised for the tutorial collect.
		case State.DIARY_TUTORIAL_2_COLLECT_MODE_INIT:
			Utils.Destroy(tutorialDialog);
			diaryEventModeFade.OpenImmediately();
			collectModeFade.CloseImmediately();
			MoveFloorOyajiZ(1, -500F);
			oyajiManager.SetFloorShadowRenderersEnabled(false);
			oyajiManager.mode = OyajiManager.Mode.COLLECT;
			oyajiCursorManager = Utils.InstantiatePrefabComponent<OyajiCursorManager>("MainScene/OyajiCursorManager", "Layers/Layer16");
			// The cursor list holds slot 1 alone.
			oyajiCursorManager.SetInfo(dataManager.GetCageInfo(0).GetOyajiPositionInfo(), new int[]{1}, null, true);
			oyajiCursorManager.RegisterEventHandler(new OyajiCursorManager.EventHandler(OyajiCursorEventHandler));
			Utils.SetCollidersEnabled(oyajiCursorManager.transform, true);
			// noAddPointExpFlg stays raised until DIARY_TUTORIAL_2_GUIDE_BOOK_FINAL clears it.
			noAddPointExpFlg = true;
			SetNextState(State.DIARY_TUTORIAL_2_COLLECT_MODE);
			break;
			
		// Collecting here only counts the oyaji for the guide book. No points, exp or saved state
		// change, and the title goes back to 0.
		case State.DIARY_TUTORIAL_2_COLLECT_MODE:
			statusChanged = false;
			while(selectedFloorPositionQueue.Count > 0){
				int position = selectedFloorPositionQueue.Dequeue();
				int oyajiId = oyajiManager.CollectFloorOyaji(position);
				soundManager.PlaySeVo(GetVoice(), false);
				// IncreaseCollectNum is what can queue the guide book entry that the check below
				// waits for.
				IncreaseCollectNum(oyajiId, false, false);
				statusChanged = true;
			}
			if(statusChanged){
				title.SetCurrentNum(0);
			}
			// This mode ends only when a guide book entry is queued; there is no back button or
			// other way out.
			if(newGuideBookQueue.Count > 0){
				Utils.Destroy(oyajiCursorManager);
				SetNextState(State.DIARY_TUTORIAL_2_GUIDE_BOOK_INIT);
			}
			break;
			
		case State.DIARY_TUTORIAL_2_GUIDE_BOOK_INIT:
			dialogFade.CloseImmediately();
			collectModeFade.OpenImmediately();
			newOyajiId = newGuideBookQueue.Dequeue();
			guideBookDialog = Utils.InstantiatePrefabComponent<GuideBookDialog>("Commons/GuideBookDialog", "Layers/Layer9");
			guideBookDialog.SetInfo(dataManager, newOyajiId, dataManager.GetGuideBookId(newOyajiId), true);
			guideBookDialog.closeButton.id = (int)Button.CLOSE;
			guideBookDialog.closeButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			guideBookDialog.tweetButton.id = (int)Button.TWEET;
			guideBookDialog.tweetButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			guideBookDialog.lineButton.id = (int)Button.LINE;
			guideBookDialog.lineButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			guideBookDialog.SlideIn();
			EnqueueWait(guideBookDialog);
			tweetGuideBookId = newOyajiId;
			SetNextState(State.DIARY_TUTORIAL_2_GUIDE_BOOK_INIT_2);
			break;
			
		case State.DIARY_TUTORIAL_2_GUIDE_BOOK_INIT_2:
			soundManager.PlayBgmJgl(BgmJglId.JGL_BOOK, false);
			newGuideBookAnimation = Utils.InstantiatePrefabComponent<BoneAnimation>("Effects/NewGuideBookAnimation", "Layers/Layer8");
			newGuideBookAnimation.Play(NEW_GUIDE_BOOK_ANIMATION_NAME);
			newGuideBookEffect = Utils.InstantiatePrefabComponent<ParticleSystem>("Effects/NewGuideBookEffect", "Layers/Layer7");
			EnqueueWait(new WaitTimer(0.5F));
			SetNextState(State.DIARY_TUTORIAL_2_GUIDE_BOOK_INIT_3);
			break;
			
		case State.DIARY_TUTORIAL_2_GUIDE_BOOK_INIT_3:
			guideBookDialog.ShowButtons();
			SetNextState(State.DIARY_TUTORIAL_2_GUIDE_BOOK);
			break;
			
		case State.DIARY_TUTORIAL_2_GUIDE_BOOK:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				Utils.Destroy(newGuideBookEffect);
				Utils.Destroy(newGuideBookAnimation);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				guideBookDialog.SlideOut();
				EnqueueWait(guideBookDialog);
				SetNextState(State.DIARY_TUTORIAL_2_GUIDE_BOOK_FINAL);
				break;
				
			case Button.TWEET:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				tweetMode = TweetMode.GUIDE_BOOK;
				afterTweetState = State.DIARY_TUTORIAL_2_GUIDE_BOOK;
				SetNextState(State.TWEET_CONFIRM_INIT);
				break;
				
			case Button.LINE:
				if(snsManager.SendLineMessage(string.Join("\n", CreateLineMessage(TweetMode.GUIDE_BOOK)))){
					gameData.tweetNum += 1;
				}else{
					tweetMode = TweetMode.GUIDE_BOOK;
					afterTweetState = State.DIARY_TUTORIAL_2_GUIDE_BOOK;
					SetNextState(State.LINE_ERROR_MESSAGE_INIT);
				}
				break;
			}
			break;
			
		// Ends the second diary tutorial. The temporary manager is replaced by one for the
		// player's cage, the tutorial is recorded and saved, and the real field is redrawn from
		// gameData.
		case State.DIARY_TUTORIAL_2_GUIDE_BOOK_FINAL:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			// The flag raised for the tutorial collect is cleared here.
			noAddPointExpFlg = false;
			// The player's own oyaji manager is rebuilt from cageInfo.
			Utils.Destroy(oyajiManager);
			oyajiManager = CreateOyajiManager(cageInfo);
			Utils.Destroy(guideBookDialog);
			// The tutorial is marked finished and the tutorial diary unlocked;
			// skipStayTimeDiaryEventFlg is cleared, and the game is saved.
			gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_DIARY_2);
			gameData.SetDiaryState(TutorialConst.DIARY_TUTORIAL_DIARY_ID, GameData.DIARY_STATE_UNLOCKED);
			// skipStayTimeDiaryEventFlg is cleared along with finishing the tutorial.
			gameData.skipStayTimeDiaryEventFlg = false;
			gameData.Save();
			// The redraw, including drop bonuses, runs only when GetOyajiNum() is positive, and
			// the 1-second wait is queued only then.
			if(gameData.GetOyajiNum() > 0){
				for(int i = 0; i < cageInfo.floorSize; i++){
					GameData.PositionState positionState = gameData.GetFloorState(i);
					// Babies are redrawn from babyId. Adults and sick oyaji are redrawn from val,
					// sick ones with the sick effect. Dead ones become the flower of their oyaji.
					// Drop bonus positions go to the drop bonus manager.
					if(positionState.type == GameData.PositionState.TYPE_BABY){
						OyajiObject oyajiObject = CreateBabyObject(positionState.babyId);
						oyajiManager.SetFloorOyaji(i, oyajiObject, true, true, true);
					}
					else if(positionState.type == GameData.PositionState.TYPE_ADULT || positionState.type == GameData.PositionState.TYPE_SICK){
						OyajiObject oyajiObject = CreateOyajiObject(positionState.val);
						oyajiManager.SetFloorOyaji(i, oyajiObject, true, true, true);
						if(positionState.type == GameData.PositionState.TYPE_SICK){
							oyajiManager.SetFloorSickEffect(i);
						}
					}
					else if(positionState.type == GameData.PositionState.TYPE_DEAD){
						// A dead position still holds its oyaji id in val; the flower shown comes
						// from that oyaji's flowerId.
						OyajiInfo oyajiInfo = dataManager.GetOyajiInfo(positionState.val);
						OyajiObject oyajiObject = CreateFlowerObject(oyajiInfo.flowerId);
						oyajiManager.SetFloorOyaji(i, oyajiObject, true, true, true);
					}
					else if(positionState.type == GameData.PositionState.TYPE_DROP_BONUS){
						// Drop bonuses are placed with false here, where collect mode passes true
						// when one first drops.
						dropBonusManager.SetFloorDropBonus(i, false);
					}
				}
				// Tree positions are redrawn the same way.
				for(int i = 0; i < GetTreeSize(); i++){
					GameData.PositionState positionState = gameData.GetTreeState(i);
					if(positionState.type == GameData.PositionState.TYPE_BABY){
						OyajiObject oyajiObject = CreateBabyObject(positionState.babyId);
						oyajiManager.SetTreeOyaji(i, oyajiObject, true, true, true);
					}else if(positionState.type == GameData.PositionState.TYPE_ADULT || positionState.type == GameData.PositionState.TYPE_SICK){
						OyajiObject oyajiObject = CreateOyajiObject(positionState.val);
						oyajiManager.SetTreeOyaji(i, oyajiObject, true, true, true);
						if(positionState.type == GameData.PositionState.TYPE_SICK){
							oyajiManager.SetTreeSickEffect(i);
						}
					}else if(positionState.type == GameData.PositionState.TYPE_DEAD){
						OyajiInfo oyajiInfo = dataManager.GetOyajiInfo(positionState.val);
						OyajiObject oyajiObject = CreateFlowerObject(oyajiInfo.flowerId);
						oyajiManager.SetTreeOyaji(i, oyajiObject, true, true, true);
					}
					else if(positionState.type == GameData.PositionState.TYPE_DROP_BONUS){
						dropBonusManager.SetTreeDropBonus(i, false);
					}
				}
				EnqueueWait(new WaitTimer(1F));
			}
			SetNextState(State.MAIN_INIT);
			break;
			
		// The tree tutorial guides the player through the menu to the laboratory scene.
		// mainMenu.isTreeTutorial tells the menu it is running.
		case State.TREE_TUTORIAL_MESSAGE_1_INIT:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_TREE_1, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			// mainMenu.isTreeTutorial is raised as the first message opens.
			mainMenu.isTreeTutorial = true;
			SetNextState(State.TREE_TUTORIAL_MESSAGE_1);
			break;
			
		case State.TREE_TUTORIAL_MESSAGE_1:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.TREE_TUTORIAL_MESSAGE_1_FINAL);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		case State.TREE_TUTORIAL_MESSAGE_1_FINAL:
			Utils.Destroy(tutorialDialog);
			SetNextState(State.TREE_TUTORIAL_DOCTOR_INIT);
			break;
			
		// Waits for the menu animation, then points at the doctor button and disables its
		// interceptor so it can be pressed.
		case State.TREE_TUTORIAL_DOCTOR_INIT:
			if(!mainMenu.animation.isPlaying){
				tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer11");
				tutorialCursor.transform.Translate(280F, -42F, 0);
				tutorialCursor.SetInfo(109F, 109F);
				// doctorButtonInterceptor is switched off at this point.
				mainMenu.doctorButtonInterceptor.enabled = false;
				SetNextState(State.TREE_TUTORIAL_DOCTOR);
			}
			break;
			
		// Opening the sub menu is the signal to move on; no button id is read.
		case State.TREE_TUTORIAL_DOCTOR:
			if(mainMenu.mode == MainMenu.Mode.SUB){
				Utils.Destroy(tutorialCursor);
				SetNextState(State.TREE_TUTORIAL_LABORATORY_INIT);
			}
			break;

		case State.TREE_TUTORIAL_LABORATORY_INIT:
			if(!mainMenu.animation.isPlaying){
				tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer11");
				tutorialCursor.transform.Translate(240F, -72F, 0);
				tutorialCursor.SetInfo(109F, 109F);
				SetNextState(State.TREE_TUTORIAL_LABORATORY);
			}
			break;
			
		// A scene chosen from the menu starts the move to the laboratory. If the player returns to
		// the main menu instead, the cursor goes back to the doctor button.
		case State.TREE_TUTORIAL_LABORATORY:
			if(nextScene != null){
				hintBannerManager.SetEnabeld(false);
				SetAllButtonColliderEnabled(false);
				Utils.Destroy(tutorialCursor);
				SetNextState(State.TREE_TUTORIAL_GOTO_LABORATORY_INIT);
			}else if(mainMenu.mode == MainMenu.Mode.MAIN){
				// Returning to the main menu restarts the doctor-button step.
				Utils.Destroy(tutorialCursor);
				SetNextState(State.TREE_TUTORIAL_DOCTOR_INIT);
			}
			break;
			
		case State.TREE_TUTORIAL_GOTO_LABORATORY_INIT:
			sceneFade.Close();
			EnqueueWait(sceneFade);
			SetNextState(State.TREE_TUTORIAL_GOTO_LABORATORY);
			break;
			
		// Changes to the scene chosen from the menu.
		case State.TREE_TUTORIAL_GOTO_LABORATORY:
			sceneManager.ChangeScene(nextScene);
			break;
			
		// The item tutorial gives one supplement and walks through using it from the item box.
		case State.ITEM_TUTORIAL_MESSAGE_1_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(
				TutorialConst.TUTORIAL_MESSAGE_ITEM_1, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.ITEM_TUTORIAL_MESSAGE_1);
			break;
			
		case State.ITEM_TUTORIAL_MESSAGE_1:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					// One unit of supplement 2 is added, so the tutorial has stock to use.
					gameData.SetSupplementStockNum(2, gameData.GetSupplementStockNum(2) + 1);
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.ITEM_TUTORIAL_ITEM_BOX_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// Only the item box button is enabled, with a cursor over it.
		case State.ITEM_TUTORIAL_ITEM_BOX_INIT:
			Utils.Destroy(tutorialDialog);
			tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer11");
			tutorialCursor.transform.Translate(441F, ITEM_BOX_BACK_BUTTON_POS_Y, 0);
			tutorialCursor.SetInfo(101F, 109F);
			// Only this collider is turned on; it is turned off again when pressed.
			itemBoxButton.collider.enabled = true;
			SetNextState(State.ITEM_TUTORIAL_ITEM_BOX);
			break;
			
		case State.ITEM_TUTORIAL_ITEM_BOX:
			switch(touched){
				
			case Button.ITEM_BOX:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				itemBoxButton.collider.enabled = false;
				Utils.Destroy(tutorialCursor);
				SetNextState(State.ITEM_TUTORIAL_ITEM_BOX_MODE_INIT);
				break;
			}
			break;
			
		// A reduced item box: type 0, only the middle page, and no tab, scroll, gesture or arrow
		// handlers. The player can only pick an item.
		case State.ITEM_TUTORIAL_ITEM_BOX_MODE_INIT:
			itemBoxModeFade.Close();
			EnqueueWait(itemBoxModeFade);
			// The tutorial box uses type 0 directly instead of ItemShopScene.KIND_SUPPLEMENT.
			itemBoxType = 0;
			itemBoxCurrentPageNo = 0;
			itemBoxTotalPageNum = GetItemBoxTotalPageNum(itemBoxType);
			itemBox = Utils.InstantiatePrefabComponent<ItemBox>("MainScene/ItemBox", "Layers/Layer13");
			itemBox.pageInfo.currentPangNum.SetNumber(itemBoxCurrentPageNo + 1, 0, false);
			itemBox.pageInfo.totalPageNum.SetNumber(itemBoxTotalPageNum, 0, false);
			itemBox.PlayAppearAnimation();
			// Only pages[1] is filled; the outer slots stay null because this box cannot scroll.
			pages = new ItemBoxPage[3];
			pages[1] = CreatePage(itemBox, itemBoxType, itemBoxCurrentPageNo, itemBoxTotalPageNum);
			itemBox.SetCollidersEnabeld(false);
			SetPagesCollidersEnabled(false);
			SetNextState(State.ITEM_TUTORIAL_ITEM_BOX_MODE_INIT_2);
			break;

		case State.ITEM_TUTORIAL_ITEM_BOX_MODE_INIT_2:
			if(!itemBox.animation.isPlaying){
				itemBoxTitle = Utils.InstantiatePrefab("MainScene/ItemBoxTitle", "Layers/Layer13");
				itemBoxBackButton = Utils.InstantiatePrefabComponent<ButtonObject>("SystemButtons/BackButton", "Layers/Layer13");
				itemBoxBackButton.transform.Translate(new Vector3(ITEM_BOX_BACK_BUTTON_POS_X, ITEM_BOX_BACK_BUTTON_POS_Y, 0));
				// The back button is created but its colliders are switched off, so the tutorial
				// cannot be left from here.
				Utils.SetCollidersEnabled(itemBoxBackButton.transform, false);
				SetPagesCollidersEnabled(true);
				SetNextState(State.ITEM_TUTORIAL_ITEM_BOX_MODE_INIT_3);
			}
			break;
			
		// Points the cursor at an item and waits in ITEM_TUTORIAL_ITEM_BOX_MODE in the same call.
		// A cancelled confirm also comes back here, getting a new cursor.
		case State.ITEM_TUTORIAL_ITEM_BOX_MODE_INIT_3:
			tutorialCursor = Utils.InstantiatePrefabComponent<TutorialCursor>("Commons/TutorialCursor", "Layers/Layer11");
			tutorialCursor.transform.Translate(130F, -306F, 0);
			tutorialCursor.SetInfo(133F, 153F);
			SetNextState(State.ITEM_TUTORIAL_ITEM_BOX_MODE);
			// goto case checks the buttons in this same call.
			goto case State.ITEM_TUTORIAL_ITEM_BOX_MODE;
			
		case State.ITEM_TUTORIAL_ITEM_BOX_MODE:
			switch(touched){
				
			case Button.ITEM:
				soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
				Utils.Destroy(tutorialCursor);
				SetNextState(State.ITEM_TUTORIAL_USE_ITEM_CONFIRM_INIT);
				break;
			}
			break;
			
		case State.ITEM_TUTORIAL_ITEM_BOX_MODE_FINAL:
			if(!itemBox.animation.isPlaying){
				Utils.Destroy(itemBox);
				SetNextState(State.ITEM_TUTORIAL_ITEM_BOX_INIT);
			}
			break;
			
		// The confirm is built from the selected item as a supplement, with no check of its kind.
		case State.ITEM_TUTORIAL_USE_ITEM_CONFIRM_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer9");
			list = new List<string>();
			// The tutorial item is always looked up as a supplement.
			SupplementInfo tutorialSupplementInfo = dataManager.GetSupplementInfo(selectedItemBoxItemId);
			list.Add(string.Format("【{0}】", tutorialSupplementInfo.name));
			string[] tutorialDescriptions = tutorialSupplementInfo.GetDescriptions();
			foreach(string description in tutorialDescriptions){
				list.Add(description);
			}
			string[] tutorialConfirm = StringConst.USE_ITEM_CONFIRM;
			foreach(string confirmString in tutorialConfirm){
				list.Add(confirmString);
			}
			systemDialog.SetContents(list.ToArray(), PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton("SystemButtons/BackButton", "SystemButtons/UseButton",
				(int)Button.BACK, (int)Button.USE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.ITEM_TUTORIAL_USE_ITEM_CONFIRM);
			break;
			
		// Same as the real use path except that there is no slot or effect-type check and no save;
		// the save happens when MESSAGE_2 ends.
		case State.ITEM_TUTORIAL_USE_ITEM_CONFIRM:
			switch(touched){
				
			case Button.USE:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				// Stock is lowered and the slot filled exactly as in USE_ITEM_CONFIRM.
				int stockNum = GetItemBoxStockNum(itemBoxType, selectedItemBoxItemId);
				SetItemBoxStockNum(itemBoxType, selectedItemBoxItemId, stockNum - 1);
				IncreaseItemUseNum(itemBoxType, selectedItemBoxItemId);
				targetItemSlotIndex = gameData.GetEmptyItemSlotIndex();
				SetItemSlotState(targetItemSlotIndex, selectedItemBoxItemId, itemBoxType, currentTime);
				ApplyNewItemEffect(itemBoxType, selectedItemBoxItemId, currentTime);
				SetPageStockNum(selectedItemBoxItemId, stockNum - 1);
				itemBox.SetCollidersEnabeld(false);
				SetPagesCollidersEnabled(false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				itemBoxModeFade.Open(true);
				EnqueueWait(itemBoxModeFade);
				Utils.Destroy(itemBoxTitle);
				Utils.Destroy(itemBoxBackButton);
				itemBox.PlayDisappearAnimation();
				SetNextState(State.ITEM_TUTORIAL_USE_ITEM_CONFIRM_USE);
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.ITEM_TUTORIAL_USE_ITEM_CONFIRM_CANCEL);
				break;
			}
			break;
			
		// After the box disappears, the slot window shows the item, and 1.5 seconds pass before
		// the last message.
		case State.ITEM_TUTORIAL_USE_ITEM_CONFIRM_USE:
			if(!itemBox.animation.isPlaying){
				itemSlotWindow = CreateItemSlotWindow();
				itemSlotWindow.PlayAppearAnimation();
				SetItemSlot(itemBoxType, targetItemSlotIndex);
				Utils.Destroy(itemBox);
				Utils.Destroy(systemDialog);
				// The 1.5-second wait lets the slot window appear before the message.
				EnqueueWait(new WaitTimer(1.5F));
				SetNextState(State.ITEM_TUTORIAL_MESSAGE_2_INIT);
			}
			break;
			
		// Backing out returns to the item selection with a new cursor.
		case State.ITEM_TUTORIAL_USE_ITEM_CONFIRM_CANCEL:
			Utils.Destroy(systemDialog);
			// Going back through INIT_3 recreates the cursor that was destroyed when the item was
			// tapped.
			SetNextState(State.ITEM_TUTORIAL_ITEM_BOX_MODE_INIT_3);
			break;
			
		case State.ITEM_TUTORIAL_MESSAGE_2_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_ITEM_2,
				(int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			dialogFade.Close();
			EnqueueWait(dialogFade);
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.ITEM_TUTORIAL_MESSAGE_2);
			break;
			
		case State.ITEM_TUTORIAL_MESSAGE_2:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					// Finishing marks the tutorial done, turns on oyaji life time, and saves. From
					// here on MAIN and drink use also save.
					gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_ITEM);
					// oyajiLifeTimeEnabled is turned on only when this tutorial ends.
					gameData.oyajiLifeTimeEnabled = true;
					gameData.Save();
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					Utils.Destroy(tutorialDialog);
					// The slot window opened for the tutorial is hidden as play resumes.
					itemSlotWindow.PlayDisappearAnimation();
					SetNextState(State.MAIN_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// Waits for pending deaths to play out, then 1.5 seconds, before the flower tutorial.
		case State.FLOWER_TUTORIAL_MESSAGE_INIT:
			// Only the dead queues matter here; they get true, false as in diary mode.
			if(floorDeadPositionQueue.Count > 0 || treeDeadPositionQueue.Count > 0) {
				floorDeadPositionQueue = WaitFloorDead(floorDeadPositionQueue, true, false);
				treeDeadPositionQueue = WaitTreeDead(treeDeadPositionQueue, true, false);
				if(floorDeadPositionQueue.Count == 0 && treeDeadPositionQueue.Count == 0) {
					EnqueueWait(new WaitTimer(1.5F));
					SetNextState(State.FLOWER_TUTORIAL_MESSAGE_INIT_2);
				}
			} else {
				// With nothing pending it still waits 1.5 seconds.
				EnqueueWait(new WaitTimer(1.5F));
				SetNextState(State.FLOWER_TUTORIAL_MESSAGE_INIT_2);
			}
			break;
			
		case State.FLOWER_TUTORIAL_MESSAGE_INIT_2:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_FLOWER_1, (int)Button.NEXT,
				(int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.FLOWER_TUTORIAL_MESSAGE);
			break;
			
		case State.FLOWER_TUTORIAL_MESSAGE:
			switch(touched){
				
			case Button.NEXT:
				if(tutorialDialog.HasNextPage()){
					soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
					tutorialDialog.NextPage();
				}
				else{
					gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_FLOWER);
					gameData.Save();
					Utils.Destroy(tutorialDialog);
					SetNextState(State.MAIN_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// Same as the flower case, for pending sick transitions, with TUTORIAL_SICK_WAIT as the
		// wait.
		case State.SICK_TUTORIAL_MESSAGE_INIT:
			if(floorSickPositionQueue.Count > 0 || treeSickPositionQueue.Count > 0) {
				floorSickPositionQueue = WaitFloorSick(floorSickPositionQueue);
				treeSickPositionQueue = WaitTreeSick(treeSickPositionQueue);
				if(floorSickPositionQueue.Count == 0 && treeSickPositionQueue.Count == 0) {
					// TUTORIAL_SICK_WAIT is used whether or not transitions were pending.
					EnqueueWait(new WaitTimer(TUTORIAL_SICK_WAIT));
					SetNextState(State.SICK_TUTORIAL_MESSAGE_INIT_2);
				}
			} else {
				EnqueueWait(new WaitTimer(TUTORIAL_SICK_WAIT));
				SetNextState(State.SICK_TUTORIAL_MESSAGE_INIT_2);
			}
			break;
			
		case State.SICK_TUTORIAL_MESSAGE_INIT_2:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			dialogFade.Close();
			EnqueueWait(dialogFade);
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_SICK_1, (int)Button.NEXT,
				(int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.SICK_TUTORIAL_MESSAGE);
			break;
			
		case State.SICK_TUTORIAL_MESSAGE:
			switch(touched){
				
			case Button.NEXT:
				if(tutorialDialog.HasNextPage()){
					soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
					tutorialDialog.NextPage();
				}
				else{
					gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_SICK);
					gameData.Save();
					Utils.Destroy(tutorialDialog);
					SetNextState(State.MAIN_INIT);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// Follows the first diary tutorial or MAIN_INIT. The diary fade is closed only when it is
		// open.
		case State.TWEET_TUTORIAL_MESSAGE_1_INIT:
			soundManager.PlaySeVo(SeVoId.SE_OPEN, false);
			// The fade may already be closed when arriving from the diary tutorial, so it is
			// closed only if open.
			if(diaryEventModeFade.IsOpened()){
				diaryEventModeFade.Close();
				EnqueueWait(diaryEventModeFade);
			}
			tutorialDialog = Utils.InstantiatePrefabComponent<TutorialDialog>("Commons/TutorialDialog", "Layers/Layer9");
			tutorialDialog.SetTutorial(TutorialConst.TUTORIAL_MESSAGE_TWEET_1, (int)Button.NEXT, (int)Button.BACK, new ButtonObject.EventHandler(ButtonEventHandler));
			tutorialDialog.Open();
			EnqueueWait(tutorialDialog);
			SetNextState(State.TWEET_TUTORIAL_MESSAGE_1);
			break;
			
		case State.TWEET_TUTORIAL_MESSAGE_1:
			switch(touched){
				
			case Button.NEXT:
				soundManager.PlaySeVo(SeVoId.SE_NEXT, false);
				if(tutorialDialog.HasNextPage()){
					tutorialDialog.NextPage();
				}
				else{
					diaryEventModeFade.Open(true);
					EnqueueWait(diaryEventModeFade);
					tutorialDialog.Close();
					EnqueueWait(tutorialDialog);
					SetNextState(State.TWEET_TUTORIAL_MESSAGE_1_FINAL);
				}
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				tutorialDialog.PrevPage();
				break;
			}
			break;
			
		// The tweet tutorial is marked done and saved, and play resumes.
		case State.TWEET_TUTORIAL_MESSAGE_1_FINAL:
			Utils.Destroy(tutorialDialog);
			gameData.SetFinishedTutorial(TutorialConst.TUTORIAL_TWEET);
			gameData.Save();
			SetNextState(State.MAIN_INIT);
			break;
			
		// The tweet confirm goes on Layers/Layer2, and the text comes from CreateTweetMessage for
		// the current tweetMode.
		case State.TWEET_CONFIRM_INIT:
			twitterFade.Close();
			EnqueueWait(twitterFade);
			// Layer2 is used here and for the tweet and LINE error dialogs, where the other system
			// dialogs use Layer9.
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer2");
			tweetMessage = CreateTweetMessage(tweetMode);
			// A guide book tweet passes 8 and 8 as layout numbers and a diary tweet passes 7 and
			// 7.
			if(tweetMode == TweetMode.GUIDE_BOOK) {
				systemDialog.SetContents(tweetMessage, 8, 8);
			}else {
				systemDialog.SetContents(tweetMessage, 7, 7);
			}
			systemDialog.SetButton("SystemButtons/BackButton", "SystemButtons/TweetButton", (int)Button.BACK, (int)Button.TWEET, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.TWEET_CONFIRM);
			break;
			
		case State.TWEET_CONFIRM:
			switch(touched){

			// Confirming starts the post. For a diary the BGM stops, and TWEET_FINIFH or the error
			// step restarts the dark BGM.
			case Button.TWEET:
				// Only a diary tweet stops the BGM here.
				if(tweetMode == TweetMode.DIARY){
					soundManager.StopBgmJgl();
				}
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				// The network manager's fade closes over everything while posting.
				networkManager.fadeObject.Close();
				EnqueueWait(networkManager.fadeObject);
				SetNextState(State.TWEET_INIT);
				break;
				
			case Button.BACK:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				twitterFade.Open(true);
				EnqueueWait(twitterFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.TWEET_CONFIRM_CANCEL);
				break;
			}
			break;
			
		// Backing out returns to the flow that asked for the tweet.
		case State.TWEET_CONFIRM_CANCEL:
			Utils.Destroy(systemDialog);
			SetNextState(afterTweetState);
			break;
			
		// The network animation starts and the SNS manager is initialised; the next steps wait for
		// its state.
		case State.TWEET_INIT:
			networkManager.StartNetworkAnime();
			snsManager.Init();
			SetNextState(State.TWEET_INIT_2);
			break;
			
		// Login is requested only once the manager reports READY_TO_LOGIN; until then this step
		// repeats.
		case State.TWEET_INIT_2:
			if(snsManager.state == SNSManager.State.READY_TO_LOGIN){
				snsManager.LogIn();
				SetNextState(State.TWEET_INIT_3);
			}
			break;
			
		// After login, a guide book tweet is sent as text only. A diary tweet adds a PNG of the
		// diary page currently shown, taken from the diary dialog still open behind.
		case State.TWEET_INIT_3:
			if(snsManager.state == SNSManager.State.LOGIN_SUCCESSED){
				// A guide book post is text only.
				if(tweetMode == TweetMode.GUIDE_BOOK) {
					snsManager.Post(string.Join("\n",tweetMessage));
				}else {
					// The image comes from the open diary dialog.
					byte[] imageData = diaryDialog.GetCurrentPNGImage();
					snsManager.PostWithImage(string.Join("\n", tweetMessage), imageData);
				}
				// tweetMessage is cleared once it has been posted.
				tweetMessage = null;
				SetNextState(State.TWEET);
			}else if(snsManager.state == SNSManager.State.LOGIN_CANCELED){
				// A cancelled login closes the network fade, the tweet fade and the confirm dialog
				// without posting or counting.
				networkManager.FinishNetworkAnime();
				networkManager.fadeObject.Open(true);
				EnqueueWait(networkManager.fadeObject);
				twitterFade.Open(true);
				EnqueueWait(twitterFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.TWEET_FINIFH);
			}
			break;
			
		// Waits until posting ends, then logs out if still logged in. An error state leads to the
		// error message; any other state counts as a success and adds one to tweetNum.
		case State.TWEET:
			if(snsManager.state != SNSManager.State.POSTING){
				networkManager.FinishNetworkAnime();
				networkManager.fadeObject.Open(true);
				EnqueueWait(networkManager.fadeObject);
				// The session is ended after each post.
				if(snsManager.IsLoggedIn()){
					snsManager.LogOut();
				}
				// On error the confirm dialog is destroyed at once and the error dialog takes its
				// place; the tweet fade stays closed.
				if(snsManager.state == SNSManager.State.ERROR){
					Utils.Destroy(systemDialog);
					SetNextState(State.TWEET_ERROR_MESSAGE_INIT);
				}
				else{
					// tweetNum counts successful tweets; a successful LINE send adds to it too.
					gameData.tweetNum++;
					twitterFade.Open(true);
					EnqueueWait(twitterFade);
					systemDialog.Close();
					EnqueueWait(systemDialog);
					SetNextState(State.TWEET_FINIFH);
				}
			}
			break;
			
		// Restores the dark BGM for a diary, destroys the dialog, and resumes afterTweetState.
		case State.TWEET_FINIFH:
			if(tweetMode == TweetMode.DIARY){
				soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			}
			Utils.Destroy(systemDialog);
			SetNextState(afterTweetState);
			break;
			
		// For a diary the dark BGM is restarted before the error sound.
		case State.TWEET_ERROR_MESSAGE_INIT:
			if(tweetMode == TweetMode.DIARY){
				soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			}
			soundManager.PlaySeVo(SeVoId.SE_NG, false);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer2");
			systemDialog.SetContents(StringConst.TWEET_ERROR_MESSAGE, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton(null, "SystemButtons/CloseButton", 0, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.TWEET_ERROR_MESSAGE);
			break;

		case State.TWEET_ERROR_MESSAGE:
			switch(touched){

			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				twitterFade.Open(true);
				EnqueueWait(twitterFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.TWEET_ERROR_MESSAGE_FINISH);
				break;
			}
			break;

		case State.TWEET_ERROR_MESSAGE_FINISH:
			Utils.Destroy(systemDialog);
			SetNextState(afterTweetState);
			break;
			
		// Shown when a LINE send fails. The diary BGM is restarted and the tweet fade closed for
		// it, and closing returns to afterTweetState.
		case State.LINE_ERROR_MESSAGE_INIT:
			if(tweetMode == TweetMode.DIARY){
				soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			}
			soundManager.PlaySeVo(SeVoId.SE_NG, false);
			// This step closes twitterFade itself, because the LINE send does not pass through
			// TWEET_CONFIRM_INIT.
			twitterFade.Close();
			EnqueueWait(twitterFade);
			systemDialog = Utils.InstantiatePrefabComponent<SystemDialog>("Commons/SystemDialog", "Layers/Layer2");
			systemDialog.SetContents(StringConst.LINE_ERROR_MESSAGE, PINCH_MOVE_THRESHOLD, PINCH_MOVE_THRESHOLD);
			systemDialog.SetButton(null, "SystemButtons/CloseButton", 0, (int)Button.CLOSE, new ButtonObject.EventHandler(ButtonEventHandler));
			systemDialog.Open();
			EnqueueWait(systemDialog);
			SetNextState(State.LINE_ERROR_MESSAGE);
			break;

		case State.LINE_ERROR_MESSAGE:
			switch(touched){

			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_CLOSE, false);
				twitterFade.Open(true);
				EnqueueWait(twitterFade);
				systemDialog.Close();
				EnqueueWait(systemDialog);
				SetNextState(State.LINE_ERROR_MESSAGE_FINISH);
				break;
			}
			break;

		case State.LINE_ERROR_MESSAGE_FINISH:
			Utils.Destroy(systemDialog);
			SetNextState(afterTweetState);
			break;
			
		// The special diary is unlocked as soon as it is shown, which stops MAIN_INIT from picking
		// it again.
		case State.SP_DIARY_INIT:
			diaryEventModeFade.Close();
			EnqueueWait(diaryEventModeFade);
			// Unlocking here is what keeps the special diary branch in MAIN_INIT from matching
			// again.
			gameData.SetDiaryState(spDiaryId, GameData.DIARY_STATE_UNLOCKED);
			SetNextState(State.SHOW_SP_DIARY_DIALOG_INIT);
			break;
			
		// The special diary's network steps mirror the regular diary path, using spDiaryId.
		case State.SP_NETWORK_CONNECTION_INIT:
			dialogFade.Close();
			EnqueueWait(dialogFade);
			SetNextState(State.SP_NETWORK_CONNECTION_INIT_2);
			break;
			
		case State.SP_NETWORK_CONNECTION_INIT_2:
			networkManager.StartNetworkAnime();
			// downloadDiaryId comes from spDiaryId here.
			downloadDiaryId = spDiaryId;
			networkManager.ConnectStart(102010);
			SetNextState(State.SP_NETWORK_CONNECTION);
			break;
			
		// A failed connection marks the special diary as new on the menu and shows the network
		// error diary.
		case State.SP_NETWORK_CONNECTION:
			if(networkManager.state != NetworkManager.State.CONNECTING){
				if(networkManager.state == NetworkManager.State.NONE){
					SetNextState(State.SP_ASSET_BUNDLE_CREATE);
				}else{
					gameData.SetDiaryState(spDiaryId, GameData.DIARY_STATE_NEW);
					mainMenu.SetDiaryNewMarkFlg(true);
					networkManager.FinishNetworkAnime();
					dialogFade.Open(true);
					EnqueueWait(dialogFade);
					SetNextState(State.SHOW_SP_DIARY_DIALOG_INIT_2);
				}
			}
			break;
			
		case State.SP_ASSET_BUNDLE_CREATE:
			if(assetBundleCreateRequest.isDone){
				networkManager.FinishNetworkAnime();
				dialogFade.Open(true);
				EnqueueWait(dialogFade);
				SetNextState(State.SHOW_SP_DIARY_DIALOG_INIT);
			}
			break;
			
		// The special diary dialog, with close, tweet and LINE buttons, is shown with the dark
		// BGM.
		case State.SHOW_SP_DIARY_DIALOG_INIT:
			soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			diaryDialog = Utils.InstantiatePrefabComponent<DiaryDialog>("Commons/DiaryDialog", "Layers/Layer9");
			diaryDialog.SetInfo(dataManager, soundManager, dataManager.GetDiaryInfo(spDiaryId).isLocal, spDiaryId, false, true, true);
			diaryDialog.closeButton.id = (int)Button.CLOSE;
			diaryDialog.closeButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.tweetButton.id = (int)Button.TWEET;
			diaryDialog.tweetButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.lineButton.id = (int)Button.LINE;
			diaryDialog.lineButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.SlideIn();
			EnqueueWait(diaryDialog);
			SetNextState(State.SHOW_SP_DIARY_DIALOG);
			break;

		// Error variant with NETWORK_ERROR_DIARY_ID and only a close button.
		case State.SHOW_SP_DIARY_DIALOG_INIT_2:
			soundManager.PlayBgmJgl(BgmJglId.BGM_DARK, false);
			diaryDialog = Utils.InstantiatePrefabComponent<DiaryDialog>("Commons/DiaryDialog", "Layers/Layer9");
			diaryDialog.SetInfo(dataManager, soundManager, true, NETWORK_ERROR_DIARY_ID, false, true, false);
			diaryDialog.closeButton.id = (int)Button.CLOSE;
			diaryDialog.closeButton.RegisterEventHandler(new ButtonObject.EventHandler(ButtonEventHandler));
			diaryDialog.SlideIn();
			EnqueueWait(diaryDialog);
			SetNextState(State.SHOW_SP_DIARY_DIALOG);
			break;
			
		case State.SHOW_SP_DIARY_DIALOG:
			switch(touched){
				
			case Button.CLOSE:
				soundManager.PlaySeVo(SeVoId.SE_BACK, false);
				diaryDialog.SlideOut();
				EnqueueWait(diaryDialog);
				SetNextState(State.SHOW_SP_DIARY_DIALOG_FINAL);
				break;
				
			case Button.TWEET:
				soundManager.PlaySeVo(SeVoId.SE_OK, false);
				tweetMode = TweetMode.DIARY;
				tweetDiaryId = spDiaryId;
				afterTweetState = State.SHOW_SP_DIARY_DIALOG;
				SetNextState(State.TWEET_CONFIRM_INIT);
				break;
				
			case Button.LINE:
				tweetDiaryId = spDiaryId;
				if(snsManager.SendLineMessage(string.Join("\n", CreateLineMessage(TweetMode.DIARY)))){
					gameData.tweetNum += 1;
				}else{
					tweetMode = TweetMode.DIARY;
					afterTweetState = State.SHOW_SP_DIARY_DIALOG;
					SetNextState(State.LINE_ERROR_MESSAGE_INIT);
				}
				break;
			}
			break;
			
		// Closing restores the main BGM, opens the diary fade, saves, and returns to the hub.
		case State.SHOW_SP_DIARY_DIALOG_FINAL:
			soundManager.PlayBgmJgl(BgmJglId.BGM_MAIN, false);
			Utils.Destroy(diaryDialog);
			diaryEventModeFade.Open(true);
			EnqueueWait(diaryEventModeFade);
			// The save keeps the diary unlocked by SP_DIARY_INIT.
			gameData.Save();
			SetNextState(State.MAIN_INIT);
			break;
			
		// Closes the scene fade before the change.
		case State.CHANGE_SCENE_INIT:
			sceneFade.Close();
			EnqueueWait(sceneFade);
			SetNextState(State.CHANGE_SCENE);
			break;
			
		// Saves, then changes to nextScene; this step sets no next state.
		case State.CHANGE_SCENE:
			// The save comes first so nothing from this scene is lost in the change.
			gameData.Save();
			sceneManager.ChangeScene(nextScene);
			break;
			
		// Polls the Android activity on each call, creating and disposing the Java handles each
		// time, until _isOpenAidAd returns false. It then resumes afterAidAdState.
		case State.WAIT_AID_AD:
			AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
			// The call returns whether the ad is still showing.
			bool isOpend = currentActivity.Call<bool>("_isOpenAidAd");
			currentActivity.Dispose();
			unityPlayerClass.Dispose();
			// While it is open the state stays WAIT_AID_AD and this check repeats on the next
			// call.
			if(!isOpend){
				SetNextState(afterAidAdState);
			}
			break;
		}
	}
}
