/*
 * Drives one on-screen character as a per-frame state machine. External calls, touch callbacks and
 * animation callbacks only write nextState, and Update applies it through ChangeState on the
 * following frame before advancing the current state's walking, turning or collect flight. Idle,
 * move and walking-react states last a random number of animation loops: each loop-end callback
 * sets updateStateCounterFlg, and Update then decrements stateCounter and switches to a weighted
 * successor from CalcNextState once it reaches zero. SetInfo must run before StartMotion, because
 * ChangeState and PlayMotion read the OyajiInfo and bone animation it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OyajiObject : MonoBehaviour {

    /// <summary>
    /// Tag of colliders that reverse the walking direction when the move collider enters them.
    /// </summary>
    private const string WALL_COLLIDER_TAG = "CageCollider";

    private const string APPEAR_ANIMATION = "OyajiAppear";
    private const string REACT_ANIMATION = "OyajiReact";
    private const string COLLECT_ANIMATION = "OyajiCollect";

    private const string MOTION_STOP = "Stop";
    private const string MOTION_IDLE_1 = "Idle1";
    private const string MOTION_IDLE_2 = "Idle2";
    private const string MOTION_MOVE = "Move";
    private const string MOTION_ROTATE = "Rotate";
    private const string MOTION_COLLECT = "Collect";

    /// <summary>
    /// User-trigger tags from the bone animation: "End" marks a finished loop that counts down the
    /// state counter, and Move/Stop switch moveFlg only when useMoveTrigger is set.
    /// </summary>
    private const string LOOP_TAG = "End";
    private const string MOVE_START_TAG = "Move";
    private const string MOVE_STOP_TAG = "Stop";

    private const float REACT_MOVE_SPEED = 200f;
    private const float GOTO_BASE_SPEED = 200f;

    /// <summary>
    /// STEP_1 lifts at 60 units/s for 0.75 s. STEP_4 rises at 800 units/s until world y reaches
    /// COLLECT_LIFT_UP_MAX, which also bounds the random ± spread of the curve's end x.
    /// COLLECT_DISAPPEAR_TIME is a curve ratio, not seconds.
    /// </summary>
    private const float COLLECT_LIFT_UP_TIME = 0.75f;
    private const float COLLECT_LIFT_UP_SPEED = 60f;
    private const float COLLECT_LIFT_UP_SPEED_2 = 800f;
    private const float COLLECT_LIFT_UP_MAX = 50f;
    private const float COLLECT_DISAPPEAR_TIME = 0.3f;
    private const float COLLECT_OFFSET_Z = -100f;

    /// <summary>
    /// Seconds the collect curve takes to go from ratio 0 to ratio 1.
    /// </summary>
    private const float HERMITE_TIME = 0.75f;

    /// <summary>
    /// DISAPPEAR_STEP_FINISH and COLLECT_STEP_FINISH have no ChangeState or Update handling, so the
    /// object stays in them until an outside call queues another state.
    /// </summary>
    public enum State {
        NONE,
        IDLE1,
        IDLE2,
        MOVE,
        ROTATE,
        REACT,
        DISAPPEAR_STEP_1,
        DISAPPEAR_STEP_FINISH,
        GOTO_BASE,
        WAIT_BASE,
        COLLECT_STEP_1,
        COLLECT_STEP_2,
        COLLECT_STEP_3,
        COLLECT_STEP_4,
        COLLECT_STEP_FINISH,
    }

    private enum Direction {
        LEFT,
        RIGHT,
    }

    public ButtonObject buttonObject;
    public OyajiMoveCollider moveCollider;
    public Transform pogramAnimation;
    public Transform rotateTransform;
    public Transform boneAnimationParent;

    private GameScreen gameScreen;

    private OyajiInfo _oyajiInfo;
    private SmoothMoves.BoneAnimation _boneAnimation;

    /// <summary>
    /// When true, collection rises straight up in COLLECT_STEP_4 instead of flying the curve.
    /// </summary>
    private bool isDead;
    private bool _isSick;

    private State _state;
    /// <summary>
    /// State to apply at the start of the next Update; NONE means nothing is queued, and touches
    /// are ignored while something is.
    /// </summary>
    private State nextState;

    /// <summary>
    /// Never assigned in this class, so it keeps the enum default LEFT and SetDirection mirrors the
    /// sprite whenever the direction is RIGHT.
    /// </summary>
    private Direction defaultDirection;
    private Direction direction;
    /// <summary>
    /// Remaining loop-end events before the current state hands over to CalcNextState.
    /// </summary>
    private int stateCounter;
    /// <summary>
    /// Whether MOVE, walking REACT and GOTO_BASE translate this frame; set on state entry, or
    /// toggled by Move/Stop triggers when useMoveTrigger is set.
    /// </summary>
    private bool moveFlg;

    private float moveSpeed;
    private float rotateSpeed;
    /// <summary>
    /// Target z angle in degrees, normalized to [0, 360).
    /// </summary>
    private float targetRotate;

    /// <summary>
    /// True when IDLE2, MOVE and ROTATE all have zero weight; loop events are then ignored and
    /// IDLE1 sets no counter.
    /// </summary>
    private bool isOnlyIdle1;

    /// <summary>
    /// Set by loop-end callbacks and cleared by the next Update, so at most one decrement happens
    /// per frame.
    /// </summary>
    private bool updateStateCounterFlg;

    /// <summary>
    /// Time.time at the start of the lift, reset to the start of the curve on entering
    /// COLLECT_STEP_2.
    /// </summary>
    private float tempTime;

    /// <summary>
    /// World-space endpoints and tangents of the collect flight curve evaluated by GetHermiteLine.
    /// </summary>
    private Vector2 hermiteStartPoint;
    private Vector2 hermiteEndPoint;
    private Vector2 hermiteStartVector;
    private Vector2 hermiteEndVector;
    private float hermiteTime;

    public OyajiInfo oyajiInfo {
        get {
            return _oyajiInfo;
        }
    }

    public SmoothMoves.BoneAnimation boneAnimation {
        get {
            return _boneAnimation;
        }
    }

    public bool isSick {
        get {
            return _isSick;
        }
        set {
            _isSick = value;
        }
    }

    public State state {
        get {
            return _state;
        }
    }

    /// <summary>
    /// Clearing both state fields keeps Update from doing anything until a caller queues a state.
    /// </summary>
    private void Awake() {
        buttonObject.RegisterEventHandler(ButtonEventHandler);
        pogramAnimation.GetComponent<OyajiProgramAnimationEventHandler>().RegisterEventDelegate(OnProgramAnimationEvent);

        _state = State.NONE;
        nextState = State.NONE;
    }

    /// <summary>
    /// Collider sizes and offsets from OyajiInfo are divided by mainScale, so a width of 120 with
    /// mainScale 2 gives a local box width of 60.
    /// </summary>
    public void SetInfo(GameScreen gameScreen, OyajiInfo oyajiInfo, SmoothMoves.BoneAnimation boneAnimation, bool isDead) {
        this.gameScreen = gameScreen;
        _oyajiInfo = oyajiInfo;
        _boneAnimation = boneAnimation;
        _boneAnimation.RegisterUserTriggerDelegate(OnSmoothMoveTrigger);
        _boneAnimation.transform.parent = boneAnimationParent;
        this.isDead = isDead;

        BoxCollider boxCollider = (BoxCollider) buttonObject.collider;
        boxCollider.size = new Vector3(_oyajiInfo.buttonColliderWidth / _oyajiInfo.mainScale, _oyajiInfo.buttonColliderHeight / _oyajiInfo.mainScale, 1f);
        boxCollider.center = new Vector3(_oyajiInfo.buttonColliderOffsetX / _oyajiInfo.mainScale, _oyajiInfo.buttonColliderOffsetY / _oyajiInfo.mainScale, 0f);

        // The move collider is switched on only when moveColliderWidth is positive; without it,
        // walls never turn the character around.
        if (_oyajiInfo.moveColliderWidth > 0) {
            moveCollider.RegisterEventHandler(OnMoveColliderTriggerEnter);
            moveCollider.collider.enabled = true;
            ((BoxCollider)moveCollider.collider).size = new Vector3(_oyajiInfo.moveColliderWidth / _oyajiInfo.mainScale, 1f, 1f);
        }

        // Program motions get their scale clips built once here, so PlayMotion can later play them
        // by name.
        OyajiInfo.Motion[] motions = _oyajiInfo.GetMotions();
        foreach (OyajiInfo.Motion motion in motions) {
            if (motion.type == OyajiInfo.Motion.Type.PROGRAM) {
                CreatePorgramMotion((OyajiInfo.ProgramMotion) motion);
            }
        }

        // Weight slots 1–3 are the chances of IDLE2, MOVE and ROTATE in CalcNextState; slot 0 is
        // IDLE1.
        int[] weightTable = _oyajiInfo.GetMotionWeightTable();
        isOnlyIdle1 = weightTable[1] == 0 && weightTable[2] == 0 && weightTable[3] == 0;
    }

    /// <summary>
    /// Builds a looping scale clip that goes from 1 to (scaleX, scaleY) at duration and back to 1
    /// at twice duration, with z held at 1. For example, duration 0.5 and scaleX 1.2 give x = 1 →
    /// 1.2 at 0.5 s → 1 at 1.0 s. The event at the clip's end counts one loop through
    /// OyajiProgramAnimationEventHandler.
    /// </summary>
    private void CreatePorgramMotion(OyajiInfo.ProgramMotion motion) {
        AnimationClip animationClip = new AnimationClip();

        AnimationCurve animationCurveX = new AnimationCurve();
        AnimationCurve animationCurveY = new AnimationCurve();
        AnimationCurve animationCurveZ = new AnimationCurve();

        float duration = motion.duration;
        float scaleX = motion.scaleX;
        float scaleY = motion.scaleY;

        AddKey(animationCurveX, 0f, 1f);
        AddKey(animationCurveY, 0f, 1f);
        AddKey(animationCurveZ, 0f, 1f);
        AddKey(animationCurveX, duration, scaleX);
        AddKey(animationCurveY, duration, scaleY);
        AddKey(animationCurveX, duration * 2, 1f);
        AddKey(animationCurveY, duration * 2, 1f);

        // An empty path targets the Transform of the object that owns pogramAnimation's Animation.
        animationClip.SetCurve(string.Empty, typeof(Transform), "localScale.x", animationCurveX);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localScale.y", animationCurveY);
        animationClip.SetCurve(string.Empty, typeof(Transform), "localScale.z", animationCurveZ);

        animationClip.wrapMode = WrapMode.Loop;

        AnimationEvent animationEvent = new AnimationEvent();
        animationEvent.functionName = "OnProgramAnimationEvent";
        animationEvent.time = duration * 2;
        animationClip.AddEvent(animationEvent);

        pogramAnimation.animation.AddClip(animationClip, motion.name);
    }

    private void AddKey(AnimationCurve animationCurve, float duration, float val) {
        Keyframe keyFrame = new Keyframe(duration, val);
        animationCurve.AddKey(keyFrame);
    }

    /// <summary>
    /// A queued state takes priority, and the counter is not decremented in that frame. Otherwise a
    /// pending loop event decrements stateCounter, and reaching zero switches to a weighted
    /// successor. Transitions queued further down in this frame take effect on the next one.
    /// </summary>
    private void Update() {
        if (nextState != State.NONE) {
            ChangeState(nextState);
            nextState = State.NONE;
        } else if (updateStateCounterFlg) {
            stateCounter--;
            if (stateCounter <= 0) {
                nextState = CalcNextState();
                ChangeState(nextState);
                nextState = State.NONE;
            }
        }

        // Cleared even when a queued state was applied, so a loop event that arrived in that frame
        // is dropped.
        updateStateCounterFlg = false;

        switch (_state) {
            case State.MOVE:
                if (moveFlg) {
                    if (direction == Direction.LEFT) {
                        transform.localPosition -= new Vector3(moveSpeed * Time.deltaTime, 0f);
                    } else {
                        transform.localPosition += new Vector3(moveSpeed * Time.deltaTime, 0f);
                    }
                }
                break;
            case State.ROTATE:
                // Turns along the shorter arc and snaps once a step crosses the target. Example
                // with target 30 and 5° per frame: from 28 the step reaches 33, where (30 − 33 +
                // 360) % 360 = 357 > 180 flips reverseFlag2 to 1. The flags now sum to 1, so the
                // angle becomes 30 and the next state is queued.
                float speed = rotateSpeed * Time.deltaTime;
                int reverseFlag = 0;
                if ((targetRotate - rotateTransform.eulerAngles.z + 360f) % 360f > 180f) {
                    reverseFlag = 1;
                    speed = -speed;
                }
                float angle = rotateTransform.eulerAngles.z + speed;
                int reverseFlag2 = 0;
                if ((targetRotate - angle + 360f) % 360f > 180f) {
                    reverseFlag2 = 1;
                }
                if (reverseFlag + reverseFlag2 == 1) {
                    angle = targetRotate;
                    nextState = CalcNextState();
                }
                rotateTransform.eulerAngles = new Vector3(rotateTransform.eulerAngles.x, rotateTransform.eulerAngles.y, angle);
                break;
            case State.REACT:
                // A standing reaction (reactType 0, or sick) ends when REACT_ANIMATION stops, and
                // sick characters always return to IDLE1. Any other reaction walks and ends
                // through the state counter.
                if (_oyajiInfo.reactType == 0 || _isSick) {
                    if (!base.animation.IsPlaying(REACT_ANIMATION)) {
                        if (_isSick) {
                            nextState = State.IDLE1;
                        } else {
                            nextState = CalcNextState();
                        }
                    }
                } else {
                    if (moveFlg) {
                        if (direction == Direction.LEFT) {
                            transform.localPosition -= new Vector3(moveSpeed * Time.deltaTime, 0f);
                        } else {
                            transform.localPosition += new Vector3(moveSpeed * Time.deltaTime, 0f);
                        }
                    }
                }
                break;
            case State.DISAPPEAR_STEP_1:
                // Waits until the reversed appear animation has finished playing.
                if (!animation.isPlaying) {
                    nextState = State.DISAPPEAR_STEP_FINISH;
                }
                break;
            case State.GOTO_BASE:
                // Base is local x = 0. The product of x before and after the step is ≤ 0 exactly
                // when the step reaches or crosses zero (3 then −1 gives −3), so x snaps to 0 and
                // WAIT_BASE is queued.
                if (moveFlg) {
                    float beforeX = transform.localPosition.x;
                    if (direction == Direction.LEFT) {
                        transform.localPosition -= new Vector3(moveSpeed * Time.deltaTime, 0f);
                    } else {
                        transform.localPosition += new Vector3(moveSpeed * Time.deltaTime, 0f);
                    }
                    float afterX = transform.localPosition.x;
                    if (beforeX * afterX <= 0f) {
                        transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);
                        nextState = State.WAIT_BASE;
                    }
                }
                break;
            case State.COLLECT_STEP_1:
                transform.localPosition += new Vector3(0f, COLLECT_LIFT_UP_SPEED * Time.deltaTime, 0f);
                // After 0.75 s of slow lift (about 45 units), dead or sick characters rise fast in
                // STEP_4, and others with a non-negative id fly the curve.
                if (Time.time - tempTime >= COLLECT_LIFT_UP_TIME) {
                    if (isDead || _isSick) {
                        nextState = State.COLLECT_STEP_4;
                    } else if (_oyajiInfo.id >= 0 && !_isSick) {
                        hermiteStartPoint = new Vector2(transform.position.x, transform.position.y);
                        // The curve runs from the current world position to a random point at x =
                        // 75 ± 50, y = −550, leaving straight up and arriving heading down.
                        hermiteEndPoint = new Vector2(75f + UnityEngine.Random.Range(-COLLECT_LIFT_UP_MAX, COLLECT_LIFT_UP_MAX), -550f);
                        hermiteStartVector = new Vector2(0f, 500f);
                        hermiteEndVector = new Vector2(0f, -500f);
                        hermiteTime = HERMITE_TIME;
                        tempTime = Time.time;
                        nextState = State.COLLECT_STEP_2;
                    }
                }
                break;
            case State.COLLECT_STEP_2:
                // ratio is the clamped fraction of HERMITE_TIME elapsed; at 0.3 (0.225 s) the
                // collect animation starts, and STEP_3 continues the same curve to ratio 1.
                float ratio = Mathf.Clamp01((Time.time - tempTime) / hermiteTime);
                transform.position = GetHermiteLine(ratio);
                if (ratio >= COLLECT_DISAPPEAR_TIME) {
                    PlayCollectAnimation();
                    nextState = State.COLLECT_STEP_3;
                }
                break;
            case State.COLLECT_STEP_3:
                ratio = Mathf.Clamp01((Time.time - tempTime) / hermiteTime);
                transform.position = GetHermiteLine(ratio);
                if (ratio >= 1f) {
                    nextState = State.COLLECT_STEP_FINISH;
                }
                break;
            case State.COLLECT_STEP_4:
                transform.localPosition += new Vector3(0f, COLLECT_LIFT_UP_SPEED_2 * Time.deltaTime, 0f);
                // Compares world y, while the lift itself is applied in local space.
                if (transform.position.y >= COLLECT_LIFT_UP_MAX) {
                    nextState = State.COLLECT_STEP_FINISH;
                }
                break;
        }
    }

    /// <summary>
    /// Also chooses an initial facing; RestartMotion keeps the current one.
    /// </summary>
    public void StartMotion() {
        nextState = State.IDLE1;
        buttonObject.collider.enabled = true;
        SetRandomDirection();
    }

    public void RestartMotion() {
        nextState = State.IDLE1;
        buttonObject.collider.enabled = true;
    }

    /// <summary>
    /// Resetting the speed to 1 is needed because PlayDisappearAnimation leaves every clip state at
    /// speed −1.
    /// </summary>
    public void PlayAppearAnimation() {
        SetAnimationSpeed(animation, 1f);
        animation.Play(APPEAR_ANIMATION);
    }

    private void PlayReactAnimation(float speed) {
        SetAnimationSpeed(animation, speed);
        animation.Play(REACT_ANIMATION);
    }

    public void Disappear() {
        nextState = State.DISAPPEAR_STEP_1;
        buttonObject.collider.enabled = false;
        PlayDisappearAnimation();
    }

    /// <summary>
    /// Plays the appear clip backwards from its end by setting every state's speed to −1 and its
    /// normalizedTime to 1.
    /// </summary>
    private void PlayDisappearAnimation() {
        foreach (AnimationState animationState in animation) {
            animationState.speed = -1f;
            animationState.normalizedTime = 1;
        }
        animation.Play(APPEAR_ANIMATION);
    }

    private void PlayCollectAnimation() {
        SetAnimationSpeed(animation, 1f);
        animation.Play(COLLECT_ANIMATION);
    }

    /// <summary>
    /// Goes straight to WAIT_BASE if already at x = 0, snaps to x = 0 if the move-motion index is
    /// negative, and otherwise walks there with the move motion. Touch is disabled in every case.
    /// </summary>
    public void GotoBase() {
        if (IsBasePosition()) {
            nextState = State.WAIT_BASE;
        } else if (_oyajiInfo.GetMotionIndexTable()[2] < 0) {
            transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);
            nextState = State.WAIT_BASE;
        } else {
            nextState = State.GOTO_BASE;
        }
        buttonObject.collider.enabled = false;
    }

    public void GotoBaseImmediately() {
        transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);
        nextState = State.WAIT_BASE;
        buttonObject.collider.enabled = false;
    }

    public void Collect() {
        nextState = State.COLLECT_STEP_1;
    }

    public bool IsCollecting() {
        return (_state == State.COLLECT_STEP_1 ||
                _state == State.COLLECT_STEP_2 ||
                _state == State.COLLECT_STEP_3 ||
                _state == State.COLLECT_STEP_4 ||
                _state == State.COLLECT_STEP_FINISH);
    }

    /// <summary>
    /// Exact float comparison; it holds after the snaps to 0 done by GOTO_BASE, GotoBase and
    /// GotoBaseImmediately.
    /// </summary>
    public bool IsBasePosition() {
        return transform.localPosition.x == 0;
    }

    /// <summary>
    /// A finished touch starts REACT only from idle, move or rotate with nothing queued and the
    /// appear animation not playing, so taps during react, disappear, base or collect are ignored.
    /// </summary>
    private void ButtonEventHandler(ButtonObject buttonObject, ButtonObject.TouchEvent touchEvent) {
        switch (touchEvent) {
            case ButtonObject.TouchEvent.ENDED:
                if (nextState == State.NONE && !animation.IsPlaying(APPEAR_ANIMATION)) {
                    if (_state == State.IDLE1 ||
                        _state == State.IDLE2 ||
                        _state == State.MOVE ||
                        _state == State.ROTATE) {
                        nextState = State.REACT;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Reached through OyajiProgramAnimationEventHandler at the end of each loop of a program scale
    /// clip.
    /// </summary>
    public void OnProgramAnimationEvent() {
        if (!isOnlyIdle1) {
            CalcStateCounter();
        }
    }

    private void OnSmoothMoveTrigger(SmoothMoves.UserTriggerEvent triggerEvent) {
        if (triggerEvent.tag.Equals(LOOP_TAG)) {
            if (!isOnlyIdle1) {
                CalcStateCounter();
            }
        } else if (_oyajiInfo.useMoveTrigger) {
            if (triggerEvent.tag.Equals(MOVE_START_TAG)) {
                moveFlg = true;
            } else if (triggerEvent.tag.Equals(MOVE_STOP_TAG)) {
                moveFlg = false;
            }
        }
    }

    /// <summary>
    /// Counts loops only for states whose ChangeState set a counter; REACT counts only for the
    /// walking reaction of a non-sick character with reactType 1.
    /// </summary>
    private void CalcStateCounter() {
        switch (_state) {
            case State.IDLE1:
            case State.IDLE2:
            case State.MOVE:
                updateStateCounterFlg = true;
                break;
            case State.REACT:
                if (_oyajiInfo.reactType == 1 && !_isSick) {
                    updateStateCounterFlg = true;
                }
                break;
        }
    }

    /// <summary>
    /// Touching a wall-tagged collider reverses direction and mirrors the sprite.
    /// </summary>
    public void OnMoveColliderTriggerEnter(Collider other) {
        if (other.tag.Equals(WALL_COLLIDER_TAG)) {
            if (direction == Direction.LEFT) {
                SetDirection(Direction.RIGHT);
            } else {
                SetDirection(Direction.LEFT);
            }
        }
    }

    /// <summary>
    /// Motion table slots, as used here: 0 idle1, 1 idle2, 2 move, 3 rotate, 4 react, 5 sick react,
    /// 6 collect. States without a case only update _state.
    /// </summary>
    private void ChangeState(State next) {
        switch (next) {
            case State.IDLE1:
                PlayMotion(_oyajiInfo.GetMotionIndexTable()[0], _oyajiInfo.GetMotionSpeedTable()[0] * GetRandomSpeedCoefficient());
                // With only IDLE1 weighted, no counter is set, so IDLE1 repeats until a touch or
                // outside call.
                if (!isOnlyIdle1) {
                    SetStateCounter(_oyajiInfo.GetIdle1StateCounters());
                }
                break;
            case State.IDLE2:
                PlayMotion(_oyajiInfo.GetMotionIndexTable()[1], _oyajiInfo.GetMotionSpeedTable()[1] * GetRandomSpeedCoefficient());
                SetStateCounter(_oyajiInfo.GetIdle2StateCounters());
                break;
            case State.MOVE:
                float speedCoefficient = GetRandomSpeedCoefficient();
                PlayMotion(_oyajiInfo.GetMotionIndexTable()[2], _oyajiInfo.GetMotionSpeedTable()[2] * speedCoefficient);
                if (_oyajiInfo.useMoveTrigger) {
                    moveFlg = false;
                } else {
                    moveFlg = true;
                }
                // A moveSpeed of zero keeps the current facing, because no random direction is
                // chosen.
                moveSpeed = _oyajiInfo.moveSpeed * speedCoefficient;
                if (moveSpeed > 0) {
                    SetRandomDirection();
                }
                SetStateCounter(_oyajiInfo.GetMoveStateCounters());
                break;
            // ROTATE sets no counter; it ends in Update when the target angle is reached.
            case State.ROTATE:
                speedCoefficient = GetRandomSpeedCoefficient();
                PlayMotion(_oyajiInfo.GetMotionIndexTable()[3], _oyajiInfo.GetMotionSpeedTable()[3] * speedCoefficient);
                float[] rotateInfos = _oyajiInfo.GetRotateInfos();
                // rotateInfos[0] and [1] bound the random target in degrees and [2] is degrees per
                // second; the normalization maps, for example, −30 to 330.
                rotateSpeed = rotateInfos[2] * speedCoefficient;
                targetRotate = (UnityEngine.Random.Range(rotateInfos[0], rotateInfos[1]) + 360f) % 360f;
                break;
            case State.REACT:
                if (_oyajiInfo.reactType == 0 || _isSick) {
                    if (_isSick) {
                        PlayMotion(_oyajiInfo.GetMotionIndexTable()[5], _oyajiInfo.GetMotionSpeedTable()[5]);
                        PlayReactAnimation(_oyajiInfo.GetMotionSpeedTable()[5]);
                    } else {
                        PlayMotion(_oyajiInfo.GetMotionIndexTable()[4], _oyajiInfo.GetMotionSpeedTable()[4]);
                        PlayReactAnimation(_oyajiInfo.GetMotionSpeedTable()[4]);
                    }
                } else {
                    // Motion speed is scaled by 200 / moveSpeed so steps keep pace with the fixed
                    // react speed; moveSpeed 100 doubles the motion speed.
                    float reactMoveCoefficient = REACT_MOVE_SPEED / _oyajiInfo.moveSpeed;
                    PlayMotion(_oyajiInfo.GetMotionIndexTable()[4], _oyajiInfo.GetMotionSpeedTable()[4] * reactMoveCoefficient);
                    if (_oyajiInfo.useMoveTrigger) {
                        moveFlg = false;
                    } else {
                        moveFlg = true;
                    }
                    moveSpeed = REACT_MOVE_SPEED;
                    SetStateCounter(_oyajiInfo.GetReactStateCounters());
                }
                break;
            case State.DISAPPEAR_STEP_1:
                PlayMotion(_oyajiInfo.GetMotionIndexTable()[0], _oyajiInfo.GetMotionSpeedTable()[0]);
                break;
            case State.GOTO_BASE:
                // Same pacing as the walking reaction, against the fixed GOTO_BASE_SPEED.
                float gotoBaseCoefficient = GOTO_BASE_SPEED / _oyajiInfo.moveSpeed;
                PlayMotion(_oyajiInfo.GetMotionIndexTable()[2], _oyajiInfo.GetMotionSpeedTable()[2] * gotoBaseCoefficient);
                if (_oyajiInfo.useMoveTrigger) {
                    moveFlg = false;
                } else {
                    moveFlg = true;
                }
                moveSpeed = GOTO_BASE_SPEED;
                SetGotoBaseDirection();
                break;
            case State.WAIT_BASE:
                PlayMotion(_oyajiInfo.GetMotionIndexTable()[0], _oyajiInfo.GetMotionSpeedTable()[0]);
                break;
            case State.COLLECT_STEP_1:
                PlayMotion(_oyajiInfo.GetMotionIndexTable()[6], _oyajiInfo.GetMotionSpeedTable()[6]);
                transform.localPosition += new Vector3(0f, 0f, COLLECT_OFFSET_Z);
                tempTime = Time.time;
                break;
        }

        _state = next;
    }

    /// <summary>
    /// Returns a factor in [0.8, 1.2): the integer Range excludes 200, so −200 gives (100 − 20) /
    /// 100 = 0.8 and 199 gives 1.199.
    /// </summary>
    private float GetRandomSpeedCoefficient() {
        return (100 + UnityEngine.Random.Range(-200, 200) / 10f) / 100f;
    }

    /// <summary>
    /// Scales under the bone animation are reset to 1 first, clearing any left by a program clip.
    /// Bone-only motions also stop the scale clip, while program motions play their paired bone
    /// animation together with the scale clip at the same speed.
    /// </summary>
    private void PlayMotion(int index, float speed) {
        OyajiInfo.Motion motion = _oyajiInfo.GetMotions()[index];

        if (motion.type == OyajiInfo.Motion.Type.SMOOTH_MOVE) {
            pogramAnimation.animation.Stop();
            OyajiInfo.SmoothMoveMotion animation = (OyajiInfo.SmoothMoveMotion) motion;
            ResetTransformScale(_boneAnimation.transform);
            SetAnimationSpeed(_boneAnimation[animation.name], speed);
            _boneAnimation.Play(animation.name);
        } else {
            OyajiInfo.ProgramMotion animation = (OyajiInfo.ProgramMotion) motion;
            ResetTransformScale(_boneAnimation.transform);
            SetAnimationSpeed(_boneAnimation[animation.smoothMoveName], speed);
            _boneAnimation.Play(animation.smoothMoveName);
            SetAnimationSpeed(pogramAnimation.animation, speed);
            pogramAnimation.animation.Play(animation.name);
        }
    }

    /// <summary>
    /// The integer Range excludes the upper bound, so counters {2, 5} give 2 to 4 loops.
    /// </summary>
    private void SetStateCounter(int[] stateCounters) {
        stateCounter = UnityEngine.Random.Range(stateCounters[0], stateCounters[1]);
    }

    private void SetAnimationSpeed(SmoothMoves.AnimationStateSM animation, float speed) {
        animation.speed = speed;
    }

    private void SetAnimationSpeed(Animation animation, float speed) {
        foreach (AnimationState animationState in animation) {
            animationState.speed = speed;
        }
    }

    /// <summary>
    /// Within half the move-collider width of the left edge (world x) the character faces right;
    /// within half of it from gameScreen.requireWidth it faces left; otherwise the direction is
    /// random.
    /// </summary>
    private void SetRandomDirection() {
        if (transform.position.x <= oyajiInfo.moveColliderWidth / 2f) {
            SetDirection(Direction.RIGHT);
        } else if (transform.position.x >= gameScreen.requireWidth - oyajiInfo.moveColliderWidth / 2f) {
            SetDirection(Direction.LEFT);
        } else {
            SetDirection((Utils.random.Next(2) == 0 ? Direction.LEFT : Direction.RIGHT));
        }
    }

    /// <summary>
    /// At exactly x = 0 the direction is left unchanged.
    /// </summary>
    private void SetGotoBaseDirection() {
        if (transform.localPosition.x > 0f) {
            SetDirection(Direction.LEFT);
        } else if (transform.localPosition.x < 0f) {
            SetDirection(Direction.RIGHT);
        }
    }

    /// <summary>
    /// Facing is the sign of localScale.x, positive for defaultDirection and negative otherwise;
    /// Abs keeps the magnitude.
    /// </summary>
    private void SetDirection(Direction dir) {
        float xScale = Mathf.Abs(transform.localScale.x);
        if (dir != defaultDirection) {
            xScale *= -1;
        }
        transform.localScale = new Vector3(xScale, transform.localScale.y, transform.localScale.z);
        direction = dir;
    }

    /// <summary>
    /// Sick characters keep their state. Otherwise the candidates with positive weight are: from
    /// IDLE1, IDLE2/MOVE/ROTATE; from IDLE2, IDLE1/MOVE; from MOVE, ROTATE or REACT, IDLE1/IDLE2.
    /// Utils chooses among them using the weights. With no candidates the current state is
    /// returned, and ChangeState re-enters it.
    /// </summary>
    private State CalcNextState() {
        State next = _state;
        if (!_isSick) {
            List<int> nextWeight = new List<int>();
            List<State> nextStates = new List<State>();
            int[] weightTable = _oyajiInfo.GetMotionWeightTable();
            switch (_state) {
                case State.IDLE1:
                    if (weightTable[1] > 0) {
                        nextWeight.Add(weightTable[1]);
                        nextStates.Add(State.IDLE2);
                    }
                    if (weightTable[2] > 0) {
                        nextWeight.Add(weightTable[2]);
                        nextStates.Add(State.MOVE);
                    }
                    if (weightTable[3] > 0) {
                        nextWeight.Add(weightTable[3]);
                        nextStates.Add(State.ROTATE);
                    }
                    break;
                case State.IDLE2:
                    if (weightTable[0] > 0) {
                        nextWeight.Add(weightTable[0]);
                        nextStates.Add(State.IDLE1);
                    }
                    if (weightTable[2] > 0) {
                        nextWeight.Add(weightTable[2]);
                        nextStates.Add(State.MOVE);
                    }
                    break;
                case State.MOVE:
                case State.ROTATE:
                case State.REACT:
                    if (weightTable[0] > 0) {
                        nextWeight.Add(weightTable[0]);
                        nextStates.Add(State.IDLE1);
                    }
                    if (weightTable[1] > 0) {
                        nextWeight.Add(weightTable[1]);
                        nextStates.Add(State.IDLE2);
                    }
                    break;
            }
            if (nextStates.Count > 0) {
                int index = Utils.GetRandomIndexFromWeigthTable(nextWeight.ToArray());
                next = nextStates[index];
            }
        }
        return next;
    }

    /// <summary>
    /// Cubic Hermite curve in power form: (2P0 + T0 − 2P1 + T1)t³ + (−3P0 − 2T0 + 3P1 − T1)t² +
    /// T0·t + P0. t = 0 yields the start point and t = 1 the end point; tangents are per unit t,
    /// and z is kept.
    /// </summary>
    private Vector3 GetHermiteLine(float time) {
        float[] t = new float[] { time * time * time, time * time, time };
        float x = (2 * hermiteStartPoint.x + hermiteStartVector.x - 2 * hermiteEndPoint.x + hermiteEndVector.x) * t[0] +
                (-3 * hermiteStartPoint.x - 2 * hermiteStartVector.x + 3 * hermiteEndPoint.x - hermiteEndVector.x) * t[1] +
                hermiteStartVector.x * t[2] + hermiteStartPoint.x;
        float y = (2 * hermiteStartPoint.y + hermiteStartVector.y - 2 * hermiteEndPoint.y + hermiteEndVector.y) * t[0] +
                (-3 * hermiteStartPoint.y - 2 * hermiteStartVector.y + 3 * hermiteEndPoint.y - hermiteEndVector.y) * t[1] +
                hermiteStartVector.y * t[2] + hermiteStartPoint.y;

        return new Vector3(x, y, transform.position.z);
    }

    /// <summary>
    /// Recurses into the children before resetting this transform's own scale.
    /// </summary>
    private void ResetTransformScale(Transform transform) {
        foreach (Transform childTransform in transform) {
            ResetTransformScale(childTransform);
        }
        transform.localScale = Vector3.one;
    }

}
