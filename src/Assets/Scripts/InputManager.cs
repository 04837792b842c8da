/*
 * Routes touch input each frame to buttons, scroll areas and gesture objects found by raycasts on
 * separate layers, and handles app exit. Update first runs any pending quit countdown, sends
 * Escape to a native Android call, and then passes the first touch to ScrollManager and
 * ButtonManager and every touch to GestureManager. The nested managers reach back into this
 * object: a button release cancels a scroll on the same touch and sets a one-frame input skip, and
 * a scroll drag that starts cancels the pressed button. Update also destroys the exit dialog once
 * its close has finished and manages a network animation instance.
 */
using UnityEngine;

public class InputManager : MonoBehaviour {
	
	/// <summary>
	/// Bits 8 to 11 as layer masks; a hit on the interceptor layer caps the raycast distance for
	/// the other three.
	/// </summary>
	private const int TOUCH_INTERCEPTOR_LAYER = 1 << 8;
	private const int BUTTON_OBJECT_LAYER = 1 << 9;
	private const int SCROLL_OBJECT_LAYER = 1 << 10;
	private const int GESTURE_OBJECT_LAYER = 1 << 11;
	
	private enum Button {
		YES,
		NO
	}
	
	public GameObject exitAppDialogPrefab = null;
	public GameObject networkAnimePrefab = null; // 通信中アニメーションのPrefab
	public Transform exitAppDialogParent = null;
	public FadeObject[] fadeObjects = null;
	public GameScreen gameScreen = null;
	public HintBannerManager hintBannerManager = null;
	public SoundManager soundManager = null;
	
	private ButtonManager buttonManager;
	private ScrollManager scrollManager;
	private GestureManager gestureManager;
	
	/// <summary>
	/// Number of upcoming frames whose touch input is ignored; set to 1 after a button release or
	/// cancel so the same touch is not processed again on the next frame.
	/// </summary>
	private int consecutiveInputSkipCount;
	
	private SystemDialog exitAppDialog;
	
	private bool sissorDialogFlg = false;
	
	// アプリケーション終了処理に使用
	private bool isFinishingApp = false;
	private int finishingAppCounter = 0;
	
	private ExchangerManager exchangerManager;
	
	private GameObject networkAnime; // 通信中アニメーションのインスタンス
	
	private bool isOpenAidAd;
	
	/// <summary>
	/// Needs at least one fade object; the dialog counts as shown whenever the first one is not
	/// open.
	/// </summary>
	public bool IsShownExitAppDialog () {
		return !fadeObjects[0].IsOpened();
	}
	
	public void SetSissorDialogFlg(bool flg) {
		sissorDialogFlg = flg;
		
		if (exitAppDialog != null) {
			// Renderers go to layer 15 while the flag is set and back to layer 0 when it is
			// cleared.
			exitAppDialog.transform.SetRenderersLayer(flg ? 15 : 0);
		}
	}
	
	void Awake () {
		buttonManager = new ButtonManager(this);
		scrollManager = new ScrollManager(this);
		gestureManager = new GestureManager(this);
		
		exchangerManager = Utils.GetExchangerManager();
		
		isOpenAidAd = false;
	}
	
	private void ButtonEventHandler (ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent) {
		switch (touchEvent) {
		case ButtonObject.TouchEvent.ENDED: // タッチ終了イベント
			// Disabling the dialog's colliders prevents any further presses while the quit
			// countdown in Update runs.
			if (buttonObject.id == (int)Button.YES) {
				buttonObject.ChangeState(ButtonObject.State.OVER);
				exitAppDialog.transform.SetCollidersEnabled(false);
				isFinishingApp = true;
				finishingAppCounter = 2;
			} else if (buttonObject.id == (int)Button.NO) {
				soundManager.PlaySeVo(SeVoId.SE_CLOSE);
				// Every fade object is reopened and the dialog starts closing; Update destroys it
				// once IsClosed reports true.
				for (int i = 0; i < fadeObjects.Length; i++) {
					fadeObjects[i].Open(true);
				}
				exitAppDialog.Close();
			}
			break;
		}
	}
	
	// ボタンタッチ中にアプリケーションを終了させた際に呼ばれるメソッド
	public void OpenFadeObject() {
		for (int i = 0; i < fadeObjects.Length; i++) {
			fadeObjects[i].Open(true);
		}
	}
	
	#region 通信ステートメソッド　***********************************
	
	/// <summary>
	/// 通信アニメーションを再生直す。
	/// </summary>
	private void StartNetworkAnime() {
		
		// インスタンス化
		networkAnime = Utils.InstantiatePrefab(networkAnimePrefab, exitAppDialogParent);
	}
	
	/// <summary>
	/// 通信アニメーションを終了する。
	/// </summary>
	public void FinishNetworkAnime() {
		
		if(networkAnime != null) {
			Utils.Destroy(networkAnime);
			networkAnime = null;
		}
	}
	
	#endregion　**********************************************
	
	void Update () {
		// With the counter at 2 the frames go 2 to 1, then 1 to 0, and on the third frame
		// Application.Quit runs. All input is ignored during this countdown.
		if (isFinishingApp) {
			if (finishingAppCounter == 0) {
				Application.Quit();
			}
			
			finishingAppCounter--;
			
			return;
		}
		
		// Esc押下時、終了時広告を表示
		if (Input.GetKeyUp(KeyCode.Escape)) {
			
			// Outside the editor, Escape calls a method on the current Android activity; nothing
			// in this class clears isOpenAidAd, so this happens at most once.
			if(!Application.isEditor && !isOpenAidAd) {
				
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic <AndroidJavaObject> ("currentActivity");
				jo.Call("_showAidAdBackKey");
				jo.Dispose();
				jc.Dispose();
				
				isOpenAidAd = true;
			}
			
		// Android（端末依存）終了ボタン押下時、何もしない
		} else if (Input.GetKeyUp(KeyCode.Home)) {
			
		} else {
			// Returning here also skips the dialog cleanup at the end of Update for this frame.
			if (consecutiveInputSkipCount > 0) {
				consecutiveInputSkipCount--;
				return;
			}
			
			if (Input.touchCount > 0) {
				Touch[] touches = new Touch[Input.touchCount];
				for (int i = 0; i < touches.Length; i++) {
					touches[i] = Input.GetTouch(i);
				}
				
				// Starts unlimited; an interceptor hit shortens it so the later raycasts only
				// reach objects in front of the interceptor.
				float distance = Mathf.Infinity;
				Ray ray = Camera.mainCamera.ScreenPointToRay(touches[0].position);
				RaycastHit hitInfo;
				if (Physics.Raycast(ray, out hitInfo, distance, TOUCH_INTERCEPTOR_LAYER)) {
					distance = hitInfo.distance;
				}
				
				// Scroll runs first so a drag that starts this frame sets isActive and keeps the
				// button manager from seeing the touch.
				scrollManager.Update(touches[0], distance);
				if (!scrollManager.isActive) {
					buttonManager.Update(touches[0], distance);
				}
				gestureManager.Update(touches, distance);
			}
		}
		
		// 終了ダイアログが終了中であれば解放する
		if (exitAppDialog != null && exitAppDialog.IsClosed()) {
			Utils.Destroy(exitAppDialog);
			exitAppDialog = null;
		}
	}
	
	/// <summary>
	/// Tracks the button being pressed (selectedButton) and the button under the finger
	/// (rollOverButton), using the first touch only.
	/// </summary>
	private class ButtonManager {
		
		private InputManager inputManager;
		private ButtonObject selectedButton;
		private ButtonObject rollOverButton; 
		
		public ButtonManager (InputManager inputManager) {
			this.inputManager = inputManager;
		}
		
		public void Update (Touch touch, float distance) {
			Ray ray = Camera.mainCamera.ScreenPointToRay(touch.position);
			RaycastHit hitInfo;
			ButtonObject button = null;
			if (Physics.Raycast(ray, out hitInfo, distance, BUTTON_OBJECT_LAYER)) {
				button = (ButtonObject)hitInfo.transform.GetComponent(typeof(ButtonObject));
			}
			
			switch (touch.phase) {
			case TouchPhase.Began:
				if (button != null) {
					// A new Began while a button is still held ends the held button as a tap and
					// skips the next frame; the newly touched button only gets roll-over.
					if (selectedButton == null) {
						selectedButton = button;
						selectedButton.OnTouchBegan();
					} else {
						inputManager.scrollManager.CancelTouch();
						selectedButton.OnTouchEnded();
						selectedButton = null;
						inputManager.consecutiveInputSkipCount = 1;
					}
					rollOverButton = button;
					rollOverButton.RollIn();
				}
				break;
			case TouchPhase.Moved:
				// Sliding off the pressed button cancels it, and sliding back on does not select
				// it again.
				if (selectedButton != null
					&& selectedButton != button) {
					selectedButton.OnTouchCanceled();
					selectedButton = null;
				}
				if (button != null && rollOverButton == null) {
					rollOverButton = button;
					rollOverButton.RollIn();
				} else if (rollOverButton != button) {
					rollOverButton.RollOut();
					if (button != null) {
						rollOverButton = button;
						rollOverButton.RollIn();
					} else {
						rollOverButton = null;	
					}
				}
				if (button != null) {
					button.OnTouchOver();
				}
				break;
			case TouchPhase.Ended:
				// Releasing fires OnTouchEnded on the button still held, cancels any scroll
				// tracked for this touch, and skips the next frame.
				if (selectedButton != null) {
					inputManager.scrollManager.CancelTouch();
					selectedButton.OnTouchEnded();
					selectedButton = null;
					inputManager.consecutiveInputSkipCount = 1;
				}
				rollOverButton = null;
				break;
			case TouchPhase.Canceled:
				if (selectedButton != null) {
					selectedButton.OnTouchCanceled();
					selectedButton = null;
					inputManager.consecutiveInputSkipCount = 1;
				}
				rollOverButton = null;
				break;
			}
				
		}
		
		/// <summary>
		/// Called by ScrollManager once a drag passes its threshold.
		/// </summary>
		public void CancelTouch () {
			if (selectedButton != null) {
				selectedButton.OnTouchCanceled();
				selectedButton = null;
			}
			rollOverButton = null;
		}
	}
	
	private class ScrollManager {
	
		private InputManager inputManager;
		private ScrollObject target;
		private Vector2 startPosition;
		private bool _isActive;
		
		public ScrollManager (InputManager inputManager) {
			this.inputManager = inputManager;
		}
		
		public bool isActive {
			get { return _isActive; }
		}
		
		/// <summary>
		/// Measured in game units, since positions are converted with ConvertScreenPosToGamePos.
		/// </summary>
		private float START_MOVE_THRESHOLD = 10;
		
		public void Update (Touch touch, float distance) {
			Ray ray = Camera.mainCamera.ScreenPointToRay(touch.position);
			RaycastHit hitInfo;
			ScrollObject scroll = null;
			if (Physics.Raycast(ray, out hitInfo, distance, SCROLL_OBJECT_LAYER)) {
				scroll = (ScrollObject)hitInfo.transform.GetComponent(typeof(ScrollObject));
			}
			
			switch (touch.phase) {
			case TouchPhase.Began:
				// A touch that begins off every scroll object leaves the current target as it is.
				if (scroll != null) {
					_isActive = false;
					target = scroll;
					target.OnTouchBegan();
					startPosition = inputManager.gameScreen.ConvertScreenPosToGamePos(touch.position);
				}
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				if (target != null) {
					Vector2 position = inputManager.gameScreen.ConvertScreenPosToGamePos(touch.position);
					// Example: a start at (100,200) and a current position of (106,208) are 10
					// apart, which meets the threshold and starts the drag.
					if (!_isActive && Vector2.Distance(position, startPosition) >= START_MOVE_THRESHOLD) { // ドラッグ開始
						_isActive = true;
						target.OnScrollBegam();
						inputManager.buttonManager.CancelTouch();
					}
					if (_isActive) {
						bool isMovedX;
						bool isMovedY;
						// The delta is measured from startPosition, and only the axes the target
						// reports as moved advance it. Example: start (0,0), position (15,4), with
						// only X applied, gives a new start of (15,0), so the next frame at (16,5)
						// sends (1,5).
						Vector2 move = position - startPosition;
						target.OnTouchMoved(move, out isMovedX, out isMovedY);
						if (isMovedX) {
							startPosition = new Vector2(startPosition.x + move.x, startPosition.y);
						}
						if (isMovedY) {
							startPosition = new Vector2(startPosition.x, startPosition.y + move.y);
						}
					}
				}
				break;
			case TouchPhase.Ended:
				if (target != null) {
					_isActive = false;
					target.OnTouchEnded();
					target = null;
				}
				break;
			case TouchPhase.Canceled:
				if (target != null) {
					_isActive = false;
					target.OnTouchCanceled();
					target = null;
				}
				break;
			}
		}
		
		/// <summary>
		/// Called by ButtonManager when a button press ends.
		/// </summary>
		public void CancelTouch () {
			if (target != null) {
				_isActive = false;
				target.OnTouchCanceled();
				target = null;
			}
		}
	}
	
	/// <summary>
	/// Detects simple drags, double taps, flicks and pinches on gesture-layer objects across all
	/// current touches.
	/// </summary>
	private class GestureManager {
		
		private InputManager inputManager;
		private GestureObject simpleGestureTarget;
		private GestureObject doubleTabTarget;
		private GestureObject flickTarget;
		private GestureObject pinchTarget;
		private float lastTouchMoveTime;
		private float lastTouchEndTime;
		/// <summary>
		/// A ring of the last 5 first-touch positions in game units; lingIndex is the next slot to
		/// write.
		/// </summary>
		private Vector2[] prevTouchPositionLing;
		private int lingIndex;
		private bool isPinching;
		private bool isPinchMode;
		private float pinchStartDistance;
		
		private float DOUBLE_TAP_THRESHOLD = 0.3f;
		private float FLICK_DISTANCE_THRESHOLD = 1000;
		private float FLICK_TIME_THRESHOLD = 0.3f;
		private int PREV_TOUCH_POSITION_LING_SIZE = 5;
		private float PINCH_THRESHOLD = 10;
		
		public GestureManager (InputManager inputManager) {
			this.inputManager = inputManager;
			prevTouchPositionLing = new Vector2[PREV_TOUCH_POSITION_LING_SIZE];
		}
		
		public void Update (Touch[] touches, float distance) {
			int gestureObjectCount = 0;
			
			for (int i = 0; i < touches.Length; i++) {
				Ray ray = Camera.mainCamera.ScreenPointToRay(touches[i].position);
				RaycastHit hitInfo;
				GestureObject gesture = null;
				if (Physics.Raycast(ray, out hitInfo, distance, GESTURE_OBJECT_LAYER)) {
					gesture = (GestureObject)hitInfo.transform.GetComponent(typeof(GestureObject));
				}
				if (gesture != null) {
					gestureObjectCount++;
				}
				
				switch (touches[i].phase) {
				case TouchPhase.Began:
					if (gesture != null) {
						// Only the first touch starts a simple gesture and flick tracking.
						if (i == 0) {
							simpleGestureTarget = gesture;
							simpleGestureTarget.OnSimpleBegan(inputManager.gameScreen.ConvertScreenPosToGamePos(touches[0].position));
							
							flickTarget = gesture;
							prevTouchPositionLing[lingIndex] = inputManager.gameScreen.ConvertScreenPosToGamePos(touches[0].position);
							lingIndex = (lingIndex + 1) % PREV_TOUCH_POSITION_LING_SIZE;
						}
						if (i == touches.Length - 1) { // 追加された指(最後に入った指)でピンチの判定
							// gestureObjectCount counts gesture hits among touches up to i, so a
							// pinch starts when the last touch begins and exactly two touches hit
							// gesture objects; any simple gesture or flick in progress is then
							// cancelled.
							if (gestureObjectCount == 2) { // ジェスチャーの開始
								pinchTarget = gesture;
								isPinching = true;
								pinchStartDistance = inputManager.gameScreen.ConvertScreenSizeToGameSize(Vector2.Distance(touches[0].position, touches[1].position));
								
								if (simpleGestureTarget != null) {
									simpleGestureTarget.OnSimpleCancel(inputManager.gameScreen.ConvertScreenPosToGamePos(touches[0].position));
									simpleGestureTarget = null;
								}
								
								flickTarget = null;
							} else if (isPinching) { // ジェスチャーの終了（押している指を離した場合はTouchPhase.Endedに行くので、ここに入ることはない）
								isPinching = false;
								isPinchMode = false;
								pinchTarget.OnPinchEnd();
							}
						}
					}
					break;
				case TouchPhase.Moved:
					if (simpleGestureTarget != null && i == 0) {
						simpleGestureTarget.OnSimpleMove(inputManager.gameScreen.ConvertScreenPosToGamePos(touches[0].position));
					}
					if (flickTarget != null && i == 0) {
						prevTouchPositionLing[lingIndex] = inputManager.gameScreen.ConvertScreenPosToGamePos(touches[0].position);
						lingIndex = (lingIndex + 1) % PREV_TOUCH_POSITION_LING_SIZE;
						lastTouchMoveTime = Time.time;
					}
					break;
				case TouchPhase.Ended:
					if (gesture != null && i == 0) {
						if (simpleGestureTarget != null) {
							simpleGestureTarget.OnSimpleEnd(inputManager.gameScreen.ConvertScreenPosToGamePos(touches[0].position));
							simpleGestureTarget = null;
						}
						// A double tap is a second release on the same object within 0.3 seconds
						// of the previous release.
						if (doubleTabTarget == gesture && Time.time - lastTouchEndTime <= DOUBLE_TAP_THRESHOLD) {
							gesture.OnDoubleTap();
						}
						doubleTabTarget = gesture;
						lastTouchEndTime = Time.time;
						
						if (flickTarget != null) {
							// A flick requires that the finger moved within 0.3 seconds before the
							// release.
							if (Time.time - lastTouchMoveTime > FLICK_TIME_THRESHOLD) {
								flickTarget = null;
							} else {
								Vector2 position = inputManager.gameScreen.ConvertScreenPosToGamePos(touches[0].position);
								// lingIndex-1 is the newest sample, so this reads the one before
								// it; adding the size keeps the index non-negative, e.g. (1-2+5)%5
								// = 4.
								Vector2 before = prevTouchPositionLing[(lingIndex - 2 + PREV_TOUCH_POSITION_LING_SIZE) % PREV_TOUCH_POSITION_LING_SIZE];
								// Game units per second based on a single frame's deltaTime,
								// compared against 1000.
								float speed = Vector2.Distance(before, position) / Time.deltaTime;
								if (speed >= FLICK_DISTANCE_THRESHOLD) {
									Vector2 direction = position - before;
									// The angle from up ranges from 0 to 180. Below 45 counts as
									// up, 135 and above as down, and anything between goes right
									// or left by the sign of x. For example, (3,-1) is about 108
									// degrees, which is a right flick.
									float angle = Vector2.Angle(Vector2.up, direction);
									if (angle >= 0 && angle < 45) {
										gesture.OnFlickUp();
									} else if (angle >= 45 && angle < 135) {
										if (direction.x > 0) {
											gesture.OnFlickRight();
										} else {
											gesture.OnFlickLeft();
										}
									} else if (angle >= 135 && angle <= 180) {
										gesture.OnFlickDown();
									}
								}
								flickTarget = null;
							}
						}
					} else if (i == 0) { // ジェスチャーオブジェクトの外で離した
						if (simpleGestureTarget != null) {
							simpleGestureTarget.OnSimpleCancel(inputManager.gameScreen.ConvertScreenPosToGamePos(touches[0].position));
							simpleGestureTarget = null;
						}
						flickTarget = null;
					}
					if (isPinching) { // ジェスチャーの終了
						isPinching = false;
						isPinchMode = false;
						pinchTarget.OnPinchEnd();
					}
					break;
				case TouchPhase.Canceled:
					if (i == 0) {
						if (simpleGestureTarget != null) {
							simpleGestureTarget.OnSimpleCancel(inputManager.gameScreen.ConvertScreenPosToGamePos(touches[0].position));
							simpleGestureTarget = null;
						}
						flickTarget = null;
					}
					if (isPinching) { // ジェスチャーの終了
						isPinching = false;
						isPinchMode = false;
						pinchTarget.OnPinchEnd();
					}
					break;
				}
			}

			// ジェスチャー中の1本以下でされた場合
			if (isPinching) {
				// Having fewer than two touches ends the pinch.
				if (touches.Length < 2) { // ジェスチャーの終了（2本指でタッチし、離さずアプリケーションを終了させた場合に入る）
					isPinching = false;
					isPinchMode = false;
					pinchTarget.OnPinchEnd();
				
				} else {
					Vector2 position1 = inputManager.gameScreen.ConvertScreenPosToGamePos(touches[0].position);
					Vector2 position2 = inputManager.gameScreen.ConvertScreenPosToGamePos(touches[1].position);
					// This is the signed change since the pinch started, where a positive value
					// means the fingers spread apart. The pinch begins once the absolute change
					// reaches 10, and OnPinchMove then receives the total change, not the change
					// since the last frame.
					float pinchMoveDistance = Vector2.Distance(position1, position2) - pinchStartDistance;
					Vector2 pinchMoveCenter = (position1 + position2) / 2;
					if (!isPinchMode) {
						if (Mathf.Abs(pinchMoveDistance) >= PINCH_THRESHOLD) {
							isPinchMode = true;
							pinchTarget.OnPinchBegan(pinchMoveCenter);
						}
					} else {
						pinchTarget.OnPinchMove(pinchMoveDistance, pinchMoveCenter);
					}
				}
			}
		}
	}
}
