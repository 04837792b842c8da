/*
 * Switches a room background between day and night. SetInfo picks the starting state from a forced
 * value or the local clock, and it must run before Start. Start spawns the day, night and
 * night-effect objects and sets their fade state without animation. Proc, called by its owner,
 * checks for a state change and starts the fades through ChangeBg. Once the effect has finished
 * fading, Proc swaps the z offsets so that the background for the current state sits at
 * -BG_OFFSET.
 */
using UnityEngine;
using System;

public class RoomBgManager : MonoBehaviour {
  public enum ForceState {
    NONE,
    DAY,
    NIGHT
  }

  public enum State {
    DAY,
    NIGHT
  }
  
  //昼になる時間。
  private const int DAY_START_TIME = 6 * 60;
  //夜になる時間。
  private const int NIGHT_START_TIME = 18 * 60;
  //昼夜が変化する時間
  private const float CHANGE_DURATION = 1.0f;
  //昼夜の背景がZファイティングしないようにZをオフセットする
  private const float BG_OFFSET = 1.0f;

  public GameObject dayBgPrefab;
  public GameObject nightBgPrefab;
  public GameObject[] nightEffectPrefabs;

  private int nightEffectId;
  private string bgTargetLayer;
  private string effectTargetLayer;
  private FadeObject dayBg;
  private FadeObject nightBg;
  private FadeObject effect;
  private State _state;
  public State state { get { return _state; } }
  private bool isChangeing;
  private bool isReady;
  
  public void SetInfo(int nightEffectId, string bgTargetLayer, string effectTargetLayer, ForceState defaultState) {
    this.nightEffectId = nightEffectId;
    this.bgTargetLayer = bgTargetLayer;
    this.effectTargetLayer = effectTargetLayer;
    if (defaultState == ForceState.DAY) {
      _state = State.DAY;
    } else if (defaultState == ForceState.NIGHT) {
      _state = State.NIGHT;
    } else {
      _state = CheckState();
    }
  }

  void Start() {
    dayBg = Utils.InstantiatePrefabComponent<FadeObject>(dayBgPrefab, bgTargetLayer);
    dayBg.duration = CHANGE_DURATION;
    nightBg = Utils.InstantiatePrefabComponent<FadeObject>(nightBgPrefab, bgTargetLayer);
    nightBg.duration = CHANGE_DURATION;
    // nightEffectId indexes nightEffectPrefabs, so it has to be within that array.
    effect = Utils.InstantiatePrefabComponent<FadeObject>(nightEffectPrefabs[nightEffectId], effectTargetLayer);
    effect.duration = CHANGE_DURATION;

    // The background for the starting state is moved -BG_OFFSET on z while the other stays at its
    // spawn depth; Proc keeps this arrangement after each change.
    if (_state == State.DAY) {
      dayBg.CloseImmediately();
      dayBg.transform.Translate(0, 0, -BG_OFFSET);
      nightBg.OpenImmediately();
      effect.OpenImmediately();
    } else {
      dayBg.OpenImmediately();
      nightBg.CloseImmediately();
      nightBg.transform.Translate(0, 0, -BG_OFFSET);
      effect.CloseImmediately();
    }

    isReady = true;
  }

  void OnDestroy() {
    Utils.Destroy(effect);
    Utils.Destroy(nightBg);
    Utils.Destroy(dayBg);
  }

  public void Proc(ForceState forceState) {
    // The fade objects exist only after Start, so calls made before it do nothing.
    if (!isReady) {
      return;
    }
    
    //時間を見て昼夜を決定する
    if (!isChangeing) {
      State next;
      if (forceState == ForceState.DAY) {
        next = State.DAY;
      } else if (forceState == ForceState.NIGHT) {
        next = State.NIGHT;
      } else {
        next = CheckState();
      }
      
      bool receiveStateChangeEvent = false;
      // A new state is taken only while no change is running, so a switch requested during a fade
      // waits until that fade ends.
      if (_state != next) {
        receiveStateChangeEvent = true;
        _state = next;
      }

      if (receiveStateChangeEvent) {
        receiveStateChangeEvent = false;
        ChangeBg(_state);
        isChangeing = true;
      }
    }

    if (isChangeing) {
      // The effect fades in both directions, so its reaching either end marks the change as done.
      if (effect.IsOpened() || effect.IsClosed()) {
        isChangeing = false;

        // Undoes the old offset and applies the new one: going to DAY moves dayBg back by
        // BG_OFFSET and returns nightBg to its spawn depth.
        if (_state == State.DAY) {
          dayBg.transform.Translate(0, 0, -BG_OFFSET);
          nightBg.transform.Translate(0, 0, BG_OFFSET);
        } else {
          dayBg.transform.Translate(0, 0, BG_OFFSET);
          nightBg.transform.Translate(0, 0, -BG_OFFSET);
        }
      }
    }
  }

  private State CheckState() {
    // Local time in minutes: 17:59 gives 1079 and counts as DAY, while 18:00 gives 1080 and 5:59
    // gives 359, both NIGHT.
    int time = DateTime.Now.Hour * 60 + DateTime.Now.Minute;
    if (time >= DAY_START_TIME && time < NIGHT_START_TIME) {
      return State.DAY;
    }
    return State.NIGHT;
  }

  private void ChangeBg(State next) {
    if (next == State.DAY) {
      dayBg.CloseImmediately();
      nightBg.Open(true);
      effect.Open(true);
    } else {
      dayBg.Open(true);
      nightBg.CloseImmediately();
      effect.Close();
    }
  }
}
