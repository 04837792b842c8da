/*
 * Places and tracks up to ten figures on floor slots and ten on tree slots, each under its own
 * empty parent GameObject set at the slot position that OyajiPositionInfo supplies, together with
 * its shadow, emotion icon and smoke, put and sick effects. SetInfo must run before any Set*Oyaji,
 * Disappear* or Sort* call, because those read slot positions from it. Figures whose slots share a
 * base z are kept in one list ordered by drawPriority, and sorting spreads them along z in that
 * order. Each frame, Update destroys figures that finished disappearing, handles finished
 * collections or idle figures depending on the mode, and destroys particle effects that stopped
 * playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class OyajiManager : MonoBehaviour {

  /// <summary>
  /// Z step between figures in one sort list: entry j gets local z = base z - 1 - j, so entry 0
  /// sits at base z - 1 and entry 2 at base z - 3.
  /// </summary>
  private const float OYAJI_OFFSET_Z = -1f;
  private const float EMOTION_ICON_OFFSET_Z = -6f;
  private const float SICK_OFFSET_Z = -6f;
  private const float SMOKE_OFFSET_Y = 20f;
  private const float SMOKE_OFFSET_Z = -6f;
  private const float PUT_EFFECT_OFFSET_Y = 38.5f;
  private const float PUT_EFFECT_OFFSET_Z = -6f;

  public GameObject shadowPrefab;
  public GameObject[] emotionIconPrefabs;
  public GameObject smokeEffectPrefab;
  public GameObject putEffectPrefab;
  public GameObject sickEffectPrefab;

  private OyajiPositionInfo oyajiPositionInfo;

  private GameObject[] floorParents;
  private GameObject[] treeParents;
  private OyajiObject[] floorOyajis;
  private OyajiObject[] treeOyajis;
  private GameObject[] floorShadows;
  private GameObject[] treeShadows;
  private EmotionIcon[] floorEmotionIcons;
  private EmotionIcon[] treeEmotionIcons;
  private ParticleSystem[] floorSmokeEffects;
  private ParticleSystem[] treeSmokeEffects;
  private ParticleSystem[] floorPutEffects;
  private ParticleSystem[] treePutEffects;
  private GameObject[] floorSickEffects;
  private GameObject[] treeSickEffects;
  /// <summary>
  /// Keyed by the exact float z of a slot position, so a floor slot and a tree slot with equal z
  /// share one list; each list is kept in ascending drawPriority order.
  /// </summary>
  private Dictionary<float, List<OyajiObject>> sortLists;
  /// <summary>
  /// Figures told to disappear whose parent objects are not yet destroyed; Update checks them each
  /// frame until they reach DISAPPEAR_STEP_FINISH.
  /// </summary>
  private List<OyajiObject> removeList;

  /// <summary>
  /// Selects Update's per-frame handling: MAIN restarts idle figures, COLLECT finishes collections,
  /// and PUT or DIARY get only the cleanup of removed figures and stopped effects.
  /// </summary>
  private Mode _mode;
  public Mode mode {
    set {
      _mode = value;
    }
  }

  public delegate void CollectEventHandler(int point, int exp);
  /// <summary>
  /// Multicast delegate that Update calls with a collected figure's point and exp.
  /// </summary>
  private CollectEventHandler eventHandler;

  void Awake() {
    // Every per-slot array has ten entries, so each method taking a position needs 0 to 9, or
    // array access throws IndexOutOfRangeException.
    floorParents = new GameObject[10];
    treeParents = new GameObject[10];
    floorOyajis = new OyajiObject[10];
    treeOyajis = new OyajiObject[10];
    floorShadows = new GameObject[10];
    treeShadows = new GameObject[10];
    floorEmotionIcons = new EmotionIcon[10];
    treeEmotionIcons = new EmotionIcon[10];
    floorSmokeEffects = new ParticleSystem[10];
    treeSmokeEffects = new ParticleSystem[10];
    floorPutEffects = new ParticleSystem[10];
    treePutEffects = new ParticleSystem[10];
    floorSickEffects = new GameObject[10];
    treeSickEffects = new GameObject[10];
    sortLists = new Dictionary<float, List<OyajiObject>>();
    removeList = new List<OyajiObject>();

    _mode = Mode.MAIN;
  }

  public void SetInfo(OyajiPositionInfo oyajiPositionInfo) {
    this.oyajiPositionInfo = oyajiPositionInfo;
  }

  public void RegisterCollectEventHandler(CollectEventHandler eventHandler) {
    this.eventHandler += eventHandler;
  }

  /// <summary>
  /// Builds a fresh parent named after the slot at the slot's x and y but the manager's own z, then
  /// nests the figure inside it at its main offset, so the figure's later z is all local.
  /// </summary>
  public void SetFloorOyaji(int position, OyajiObject oyajiObject, bool appearAnimation, bool shadowEnabled, bool sort) {
    Vector3 pos = oyajiPositionInfo.GetFloorPosition(position);
    OyajiInfo oyajiInfo = oyajiObject.oyajiInfo;

    floorParents[position] = new GameObject("FloorParent" + position);
    floorParents[position].transform.parent = this.transform;
    floorParents[position].transform.position = new Vector3(pos.x, pos.y, this.transform.position.z);
    oyajiObject.transform.parent = floorParents[position].transform;
    oyajiObject.transform.localPosition = new Vector3(oyajiInfo.mainOffsetX, oyajiInfo.mainOffsetY, 0f);

    // One list per distinct base z, created on first use.
    if (!sortLists.ContainsKey(pos.z)) {
      sortLists.Add(pos.z, new List<OyajiObject>());
    }

    List<OyajiObject> sortList = sortLists[pos.z];
    int i;
    // Stops at the first entry with a strictly higher drawPriority, so the new figure goes after
    // any equal ones; priorities [1,2,2,5] plus a new 2 give i = 3 and [1,2,2,2,5].
    for (i = 0; i < sortList.Count; i++) {
      if (oyajiObject.oyajiInfo.drawPriority < sortList[i].oyajiInfo.drawPriority) {
        break;
      }
    }
    sortList.Insert(i, oyajiObject);

    // With sort, every list member gets its local z rewritten from its index; without it, only the
    // new figure is shifted from local z 0 to pos.z, leaving the others until SortFloorOyaji or
    // SortOyajis runs.
    if (sort) {
      for (int j = 0; j < sortList.Count; j++) {
        sortList[j].transform.localPosition = new Vector3(
          sortList[j].transform.localPosition.x,
          sortList[j].transform.localPosition.y,
          pos.z + OYAJI_OFFSET_Z + OYAJI_OFFSET_Z * j);
      }
    }
    else {
      oyajiObject.transform.Translate(
        0f, 0f, pos.z);
    }

    // Only figures flagged isShadow get a shadow, so floorShadows[position] can stay null. It goes
    // under the figure's pogramAnimation child, at a world position of slot x and y plus main and
    // shadow offsets, at the manager's z.
    if (oyajiInfo.isShadow) {
      GameObject shadow = (GameObject)Instantiate(shadowPrefab);
      shadow.transform.parent = oyajiObject.pogramAnimation.transform;
      shadow.transform.position = new Vector3(
        floorParents[position].transform.position.x + oyajiInfo.mainOffsetX + oyajiInfo.shadowOffsetX,
        floorParents[position].transform.position.y + oyajiInfo.mainOffsetY + oyajiInfo.shadowOffsetY,
        this.transform.position.z);
      shadow.transform.localScale = new Vector3(oyajiInfo.shadowScaleX, oyajiInfo.shadowScaleY, 1f);
      // shadowEnabled only decides whether the shadow starts visible; it can be toggled later
      // through the Set*ShadowRenderer* methods.
      Utils.SetRenderersEnabled(shadow.transform, shadowEnabled);
      floorShadows[position] = shadow;
    }
    oyajiObject.transform.localScale = new Vector3(oyajiInfo.mainScale, oyajiInfo.mainScale, 1f);

    // The figure is stored in its slot only after motion starts, so IsExistFloorOyaji turns true
    // at the end of this call.
    oyajiObject.StartMotion();
    if (appearAnimation) {
      oyajiObject.PlayAppearAnimation();
    }
    floorOyajis[position] = oyajiObject;
  }

  /// <summary>
  /// Does the same as SetFloorOyaji for tree slots, using GetTreePosition and the tree arrays; it
  /// shares sortLists, so tree and floor figures with equal base z are ordered together.
  /// </summary>
  public void SetTreeOyaji(int position, OyajiObject oyajiObject, bool appearAnimation, bool shadowEnabled, bool sort) {
    Vector3 pos = oyajiPositionInfo.GetTreePosition(position);
    OyajiInfo oyajiInfo = oyajiObject.oyajiInfo;

    treeParents[position] = new GameObject("TreeParent" + position);
    treeParents[position].transform.parent = this.transform;
    treeParents[position].transform.position = new Vector3(pos.x, pos.y, this.transform.position.z);
    oyajiObject.transform.parent = treeParents[position].transform;
    oyajiObject.transform.localPosition = new Vector3(oyajiInfo.mainOffsetX, oyajiInfo.mainOffsetY, 0f);

    if (!sortLists.ContainsKey(pos.z)) {
      sortLists.Add(pos.z, new List<OyajiObject>());
    }

    List<OyajiObject> sortList = sortLists[pos.z];
    int i;
    for (i = 0; i < sortList.Count; i++) {
      if (oyajiObject.oyajiInfo.drawPriority < sortList[i].oyajiInfo.drawPriority) {
        break;
      }
    }
    sortList.Insert(i, oyajiObject);

    if (sort) {
      for (int j = 0; j < sortList.Count; j++) {
        sortList[j].transform.localPosition = new Vector3(
          sortList[j].transform.localPosition.x,
          sortList[j].transform.localPosition.y,
          pos.z + OYAJI_OFFSET_Z + OYAJI_OFFSET_Z * j);
      }
    }
    else {
      oyajiObject.transform.Translate(
        0f, 0f, pos.z);
    }

    if (oyajiInfo.isShadow) {
      GameObject shadow = (GameObject)Instantiate(shadowPrefab);
      shadow.transform.parent = oyajiObject.pogramAnimation.transform;
      shadow.transform.position = new Vector3(
        treeParents[position].transform.position.x + oyajiInfo.mainOffsetX + oyajiInfo.shadowOffsetX,
        treeParents[position].transform.position.y + oyajiInfo.mainOffsetY + oyajiInfo.shadowOffsetY,
        this.transform.position.z);
      shadow.transform.localScale = new Vector3(oyajiInfo.shadowScaleX, oyajiInfo.shadowScaleY, 1f);
      Utils.SetRenderersEnabled(shadow.transform, shadowEnabled);
      treeShadows[position] = shadow;
    }
    oyajiObject.transform.localScale = new Vector3(oyajiInfo.mainScale, oyajiInfo.mainScale, 1f);

    oyajiObject.StartMotion();
    if (appearAnimation) {
      oyajiObject.PlayAppearAnimation();
    }
    treeOyajis[position] = oyajiObject;
  }

  /// <summary>
  /// Needs a figure already in the slot; emotionIconId indexes emotionIconPrefabs. The icon hangs
  /// under the slot parent rather than the figure, so the figure's scale does not affect it, and
  /// sits in world space at the figure's position plus the icon offsets and 6 units lower z.
  /// </summary>
  public void SetFloorEmotionIcon(int position, int emotionIconId) {
    OyajiInfo oyajiInfo = floorOyajis[position].oyajiInfo;

    floorEmotionIcons[position] = ((GameObject)Instantiate(emotionIconPrefabs[emotionIconId])).GetComponent<EmotionIcon>();
    floorEmotionIcons[position].transform.parent = floorParents[position].transform;
    floorEmotionIcons[position].transform.position = new Vector3(
      floorOyajis[position].transform.position.x + oyajiInfo.emotionIconOffsetX,
      floorOyajis[position].transform.position.y + oyajiInfo.emotionIconOffsetY,
      floorOyajis[position].transform.position.z + EMOTION_ICON_OFFSET_Z);
    floorEmotionIcons[position].PlayAppearAnimation();
  }

  /// <summary>
  /// Tree counterpart of SetFloorEmotionIcon, reading the tree slot's figure and parent.
  /// </summary>
  public void SetTreeEmotionIcon(int position, int emotionIconId) {
    OyajiInfo oyajiInfo = treeOyajis[position].oyajiInfo;

    treeEmotionIcons[position] = ((GameObject)Instantiate(emotionIconPrefabs[emotionIconId])).GetComponent<EmotionIcon>();
    treeEmotionIcons[position].transform.parent = treeParents[position].transform;
    treeEmotionIcons[position].transform.position = new Vector3(
      treeOyajis[position].transform.position.x + oyajiInfo.emotionIconOffsetX,
      treeOyajis[position].transform.position.y + oyajiInfo.emotionIconOffsetY,
      treeOyajis[position].transform.position.z + EMOTION_ICON_OFFSET_Z);
    treeEmotionIcons[position].PlayAppearAnimation();
  }

  /// <summary>
  /// Needs an icon set earlier for this slot by SetFloorEmotionIcon.
  /// </summary>
  public void RemoveFloorEmotionIcon(int position) {
    Utils.Destroy(floorEmotionIcons[position].gameObject);
  }

  public void RemoveTreeEmotionIcon(int position) {
    Utils.Destroy(treeEmotionIcons[position].gameObject);
  }

  /// <summary>
  /// The effect hangs under the figure, so local x and y are divided by mainScale to undo its
  /// offset and scale: offset (10, 4) and mainScale 2 give local (-5, 8), which lands at slot x and
  /// y + 20. mainScale must be nonzero.
  /// </summary>
  public void SetFloorSmokeEffect(int position) {
    OyajiInfo oyajiInfo = floorOyajis[position].oyajiInfo;

    floorSmokeEffects[position] = ((GameObject)Instantiate(smokeEffectPrefab)).GetComponent<ParticleSystem>();
    floorSmokeEffects[position].transform.parent = floorOyajis[position].transform;
    floorSmokeEffects[position].transform.localPosition = new Vector3(
      -oyajiInfo.mainOffsetX / oyajiInfo.mainScale,
      (-oyajiInfo.mainOffsetY + SMOKE_OFFSET_Y) / oyajiInfo.mainScale,
      SMOKE_OFFSET_Z);
    // Inverse scale keeps the particles at unit size in spite of the figure's mainScale; z is
    // untouched because the figure's z scale is 1.
    floorSmokeEffects[position].transform.localScale = new Vector3(
      1f / oyajiInfo.mainScale, 1f / oyajiInfo.mainScale, 1f);
  }

  /// <summary>
  /// Tree counterpart of SetFloorSmokeEffect, with the same offset and scale cancelling.
  /// </summary>
  public void SetTreeSmokeEffect(int position) {
    OyajiInfo oyajiInfo = treeOyajis[position].oyajiInfo;

    treeSmokeEffects[position] = ((GameObject)Instantiate(smokeEffectPrefab)).GetComponent<ParticleSystem>();
    treeSmokeEffects[position].transform.parent = treeOyajis[position].transform;
    treeSmokeEffects[position].transform.localPosition = new Vector3(
      -oyajiInfo.mainOffsetX / oyajiInfo.mainScale,
      (-oyajiInfo.mainOffsetY + SMOKE_OFFSET_Y) / oyajiInfo.mainScale,
      SMOKE_OFFSET_Z);
    treeSmokeEffects[position].transform.localScale = new Vector3(
      1f / oyajiInfo.mainScale, 1f / oyajiInfo.mainScale, 1f);
  }

  /// <summary>
  /// True while any smoke slot holds an effect; Update clears slots once their particles stop, so
  /// this turns false at most one frame after the last effect ends.
  /// </summary>
  public bool IsPlayingSmokeEffect() {
    foreach (ParticleSystem smokeEffect in floorSmokeEffects) {
      if (smokeEffect != null) {
        return true;
      }
    }
    foreach (ParticleSystem smokeEffect in treeSmokeEffects) {
      if (smokeEffect != null) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Uses the same offset-cancelling placement as the smoke effect, but 38.5 units above the slot
  /// position.
  /// </summary>
  public void SetFloorPutEffect(int position) {
    OyajiInfo oyajiInfo = floorOyajis[position].oyajiInfo;

    floorPutEffects[position] = ((GameObject)Instantiate(putEffectPrefab)).GetComponent<ParticleSystem>();
    floorPutEffects[position].transform.parent = floorOyajis[position].transform;
    floorPutEffects[position].transform.localPosition = new Vector3(
      -oyajiInfo.mainOffsetX / oyajiInfo.mainScale,
      (-oyajiInfo.mainOffsetY + PUT_EFFECT_OFFSET_Y) / oyajiInfo.mainScale,
      PUT_EFFECT_OFFSET_Z);
    floorPutEffects[position].transform.localScale = new Vector3(
      1f / oyajiInfo.mainScale, 1f / oyajiInfo.mainScale, 1f);
  }

  public void SetTreePutEffect(int position) {
    OyajiInfo oyajiInfo = treeOyajis[position].oyajiInfo;

    treePutEffects[position] = ((GameObject)Instantiate(putEffectPrefab)).GetComponent<ParticleSystem>();
    treePutEffects[position].transform.parent = treeOyajis[position].transform;
    treePutEffects[position].transform.localPosition = new Vector3(
      -oyajiInfo.mainOffsetX / oyajiInfo.mainScale,
      (-oyajiInfo.mainOffsetY + PUT_EFFECT_OFFSET_Y) / oyajiInfo.mainScale,
      PUT_EFFECT_OFFSET_Z);
    treePutEffects[position].transform.localScale = new Vector3(
      1f / oyajiInfo.mainScale, 1f / oyajiInfo.mainScale, 1f);
  }

  /// <summary>
  /// Mirrors IsPlayingSmokeEffect for put effects, which Update clears the same way.
  /// </summary>
  public bool IsPlayingPutEffect() {
    foreach (ParticleSystem putEffect in floorPutEffects) {
      if (putEffect != null) {
        return true;
      }
    }
    foreach (ParticleSystem putEffect in treePutEffects) {
      if (putEffect != null) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Places the effect at the slot's own x and y, with offsets cancelled and no extra height, and
  /// marks the figure sick. Update never removes sick effects; CollectFloorOyaji does.
  /// </summary>
  public void SetFloorSickEffect(int position) {
    OyajiInfo oyajiInfo = floorOyajis[position].oyajiInfo;

    floorSickEffects[position] = (GameObject)Instantiate(sickEffectPrefab);
    floorSickEffects[position].transform.parent = floorOyajis[position].transform;
    floorSickEffects[position].transform.localPosition = new Vector3(
      -oyajiInfo.mainOffsetX / oyajiInfo.mainScale,
      -oyajiInfo.mainOffsetY / oyajiInfo.mainScale,
      SICK_OFFSET_Z);
    floorSickEffects[position].transform.localScale = new Vector3(
      1f / oyajiInfo.mainScale, 1f / oyajiInfo.mainScale, 1f);
    // A sick figure yields no point or exp when its collection finishes in COLLECT mode.
    floorOyajis[position].isSick = true;
  }

  /// <summary>
  /// Tree counterpart of SetFloorSickEffect, marking the tree figure sick.
  /// </summary>
  public void SetTreeSickEffect(int position) {
    OyajiInfo oyajiInfo = treeOyajis[position].oyajiInfo;

    treeSickEffects[position] = (GameObject)Instantiate(sickEffectPrefab);
    treeSickEffects[position].transform.parent = treeOyajis[position].transform;
    treeSickEffects[position].transform.localPosition = new Vector3(
      -oyajiInfo.mainOffsetX / oyajiInfo.mainScale, -oyajiInfo.mainOffsetY / oyajiInfo.mainScale, SICK_OFFSET_Z);
    treeSickEffects[position].transform.localScale = new Vector3(
      1f / oyajiInfo.mainScale, 1f / oyajiInfo.mainScale, 1f);
    treeOyajis[position].isSick = true;
  }

  /// <summary>
  /// False for a slot after DisappearFloorOyaji or after a finished collection clears it.
  /// </summary>
  public bool IsExistFloorOyaji(int position) {
    return floorOyajis[position] != null;
  }

  public bool IsExistTreeOyaji(int position) {
    return treeOyajis[position] != null;
  }

  /// <summary>
  /// Per-slot calls like this dereference the slot without a null check, so the slot must be
  /// occupied.
  /// </summary>
  public void GotoFloorBasePosition(int position) {
    floorOyajis[position].GotoBase();
  }

  public void GotoTreeBasePosition(int position) {
    treeOyajis[position].GotoBase();
  }

  /// <summary>
  /// Unlike the per-slot versions, the bulk methods skip empty slots.
  /// </summary>
  public void GotoBasePosition() {
    foreach (OyajiObject oyajiObject in floorOyajis) {
      if (oyajiObject != null) {
        oyajiObject.GotoBase();
      }
    }
    foreach (OyajiObject oyajiObject in treeOyajis) {
      if (oyajiObject != null) {
        oyajiObject.GotoBase();
      }
    }
  }

  public void GotoBasePositionImmediately() {
    foreach (OyajiObject oyajiObject in floorOyajis) {
      if (oyajiObject != null) {
        oyajiObject.GotoBaseImmediately();
      }
    }
    foreach (OyajiObject oyajiObject in treeOyajis) {
      if (oyajiObject != null) {
        oyajiObject.GotoBaseImmediately();
      }
    }
  }

  public void RestartMotion() {
    foreach (OyajiObject oyajiObject in floorOyajis) {
      if (oyajiObject != null) {
        oyajiObject.RestartMotion();
      }
    }
    foreach (OyajiObject oyajiObject in treeOyajis) {
      if (oyajiObject != null) {
        oyajiObject.RestartMotion();
      }
    }
  }

  public bool IsFloorBasePosition(int position) {
    return floorOyajis[position].IsBasePosition();
  }

  public bool IsTreeBasePosition(int position) {
    return treeOyajis[position].IsBasePosition();
  }

  public bool IsWaitingAtFloorBase(int position) {
    return floorOyajis[position].state == OyajiObject.State.WAIT_BASE;
  }

  public bool IsWaitingAtTreeBase(int position) {
    return treeOyajis[position].state == OyajiObject.State.WAIT_BASE;
  }

  /// <summary>
  /// True only if every occupied slot is in WAIT_BASE; with no figures at all it returns true.
  /// </summary>
  public bool IsWaitingAtBase() {
    foreach (OyajiObject oyajiObject in floorOyajis) {
      if (oyajiObject != null && oyajiObject.state != OyajiObject.State.WAIT_BASE) {
        return false;
      }
    }
    foreach (OyajiObject oyajiObject in treeOyajis) {
      if (oyajiObject != null && oyajiObject.state != OyajiObject.State.WAIT_BASE) {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Takes the figure out of its sort list and empties the slot at once, but its parent object
  /// survives until Update sees DISAPPEAR_STEP_FINISH, so the disappear animation can play. The
  /// list key must be the same z that was used when the figure was placed.
  /// </summary>
  public void DisappearFloorOyaji(int position) {
    removeList.Add(floorOyajis[position]);

    List<OyajiObject> sortList = sortLists[oyajiPositionInfo.GetFloorPosition(position).z];
    sortList.Remove(floorOyajis[position]);

    floorOyajis[position].Disappear();
    floorOyajis[position] = null;
  }

  public void DisappearTreeOyaji(int position) {
    removeList.Add(treeOyajis[position]);

    List<OyajiObject> sortList = sortLists[oyajiPositionInfo.GetTreePosition(position).z];
    sortList.Remove(treeOyajis[position]);

    treeOyajis[position].Disappear();
    treeOyajis[position] = null;
  }

  /// <summary>
  /// Relative z shift that is not recorded anywhere; the next sort of this figure's list overwrites
  /// it.
  /// </summary>
  public void MoveFloorOyajiZ(int position, float moveZ) {
    floorOyajis[position].transform.Translate(0f, 0f, moveZ);
  }

  public void MoveTreeOyajiZ(int position, float moveZ) {
    treeOyajis[position].transform.Translate(0f, 0f, moveZ);
  }

  /// <summary>
  /// Re-lays every figure in the list for this slot's z, including tree figures that share that z.
  /// </summary>
  public void SortFloorOyaji(int position) {
    Vector3 pos = oyajiPositionInfo.GetFloorPosition(position);
    List<OyajiObject> sortList = sortLists[pos.z];

    for (int i = 0; i < sortList.Count; i++) {
      sortList[i].transform.localPosition = new Vector3(
        sortList[i].transform.localPosition.x,
        sortList[i].transform.localPosition.y,
        pos.z + OYAJI_OFFSET_Z + OYAJI_OFFSET_Z * i);
    }
  }

  public void SortTreeOyaji(int position) {
    Vector3 pos = oyajiPositionInfo.GetTreePosition(position);
    List<OyajiObject> sortList = sortLists[pos.z];

    for (int i = 0; i < sortList.Count; i++) {
      sortList[i].transform.localPosition = new Vector3(
        sortList[i].transform.localPosition.x,
        sortList[i].transform.localPosition.y,
        pos.z + OYAJI_OFFSET_Z + OYAJI_OFFSET_Z * i);
    }
  }

  /// <summary>
  /// Re-lays every sort list with the same index-based z formula.
  /// </summary>
  public void SortOyajis() {
    foreach (float z in sortLists.Keys) {
      List<OyajiObject> sortList = sortLists[z];

      for (int i = 0; i < sortList.Count; i++) {
        sortList[i].transform.localPosition = new Vector3(
          sortList[i].transform.localPosition.x,
          sortList[i].transform.localPosition.y,
          z + OYAJI_OFFSET_Z + OYAJI_OFFSET_Z * i);
      }
    }
  }

  /// <summary>
  /// Slots without a shadow are skipped.
  /// </summary>
  public void SetFloorShadowRendererEnabled(int position, bool enabled) {
    if (floorShadows[position] != null) {
      Utils.SetRenderersEnabled(floorShadows[position].transform, enabled);
    }
  }

  public void SetTreeShadowRendererEnabled(int position, bool enabled) {
    if (treeShadows[position] != null) {
      Utils.SetRenderersEnabled(treeShadows[position].transform, enabled);
    }
  }

  public void SetFloorShadowRenderersEnabled(bool enabled) {
    for (int i = 0; i < floorShadows.Length; i++) {
      SetFloorShadowRendererEnabled(i, enabled);
    }
  }

  public void SetTreeShadowRenderersEnabled(bool enabled) {
    for (int i = 0; i < treeShadows.Length; i++) {
      SetTreeShadowRendererEnabled(i, enabled);
    }
  }

  /// <summary>
  /// Starts the collect animation and at once destroys the shadow and sick effect, then returns the
  /// figure's id. The figure stays in its slot and sort list until Update, in COLLECT mode, sees
  /// COLLECT_STEP_FINISH.
  /// </summary>
  public int CollectFloorOyaji(int position) {
    floorOyajis[position].Collect();
    if (floorShadows[position] != null) {
      Utils.Destroy(floorShadows[position]);
      floorShadows[position] = null;
    }
    if (floorSickEffects[position] != null) {
      Utils.Destroy(floorSickEffects[position]);
      floorSickEffects[position] = null;
    }

    return floorOyajis[position].oyajiInfo.id;
  }

  /// <summary>
  /// Tree counterpart of CollectFloorOyaji, destroying the tree slot's shadow and sick effect.
  /// </summary>
  public int CollectTreeOyaji(int position) {
    treeOyajis[position].Collect();
    if (treeShadows[position] != null) {
      Utils.Destroy(treeShadows[position]);
      treeShadows[position] = null;
    }
    if (treeSickEffects[position] != null) {
      Utils.Destroy(treeSickEffects[position]);
      treeSickEffects[position] = null;
    }

    return treeOyajis[position].oyajiInfo.id;
  }


  /// <summary>
  /// True if any occupied slot is still inside its collect sequence.
  /// </summary>
  public bool IsCollecting() {
    foreach (OyajiObject oyajiObject in floorOyajis) {
      if (oyajiObject != null && oyajiObject.IsCollecting()) {
        return true;
      }
    }
    foreach (OyajiObject oyajiObject in treeOyajis) {
      if (oyajiObject != null && oyajiObject.IsCollecting()) {
        return true;
      }
    }
    return false;
  }

  void Update() {
    if (removeList.Count > 0) {
      // Finished figures go into a separate list first, because removing from removeList inside
      // its own foreach would throw InvalidOperationException.
      List<OyajiObject> deleteList = new List<OyajiObject>();
      foreach (OyajiObject oyajiObject in removeList) {
        if (oyajiObject.state == OyajiObject.State.DISAPPEAR_STEP_FINISH) {
          deleteList.Add(oyajiObject);
        }
      }
      foreach (OyajiObject oyajiObject in deleteList) {
        removeList.Remove(oyajiObject);
        // Destroying the per-slot parent also removes the figure and every effect nested under it.
        Utils.Destroy(oyajiObject.transform.parent);
      }
    }

    // In MAIN mode, a figure idle at its base is restarted on the same frame it arrives there.
    if (_mode == Mode.MAIN) {
      for (int i = 0; i < floorOyajis.Length; i++) {
        if (floorOyajis[i] != null && floorOyajis[i].state == OyajiObject.State.WAIT_BASE) {
          floorOyajis[i].RestartMotion();
        }
      }
      for (int i = 0; i < treeOyajis.Length; i++) {
        if (treeOyajis[i] != null && treeOyajis[i].state == OyajiObject.State.WAIT_BASE) {
          treeOyajis[i].RestartMotion();
        }
      }
    }
    else if (_mode == Mode.COLLECT) {
      // The slot and sort list entry are cleared only here, so a collection started outside
      // COLLECT mode stays pending until the mode switches.
      for (int i = 0; i < floorOyajis.Length; i++) {
        if (floorOyajis[i] != null && floorOyajis[i].state == OyajiObject.State.COLLECT_STEP_FINISH) {
          if (!floorOyajis[i].isSick) {
            eventHandler(floorOyajis[i].oyajiInfo.point, floorOyajis[i].oyajiInfo.exp);
          }

          List<OyajiObject> sortList = sortLists[oyajiPositionInfo.GetFloorPosition(i).z];
          sortList.Remove(floorOyajis[i]);

          Utils.Destroy(floorOyajis[i].transform.parent);
          floorOyajis[i] = null;
        }
      }
      // Tree counterpart of the floor pass: reports non-sick figures, then clears their sort list
      // entry, parent and slot.
      for (int i = 0; i < treeOyajis.Length; i++) {
        if (treeOyajis[i] != null && treeOyajis[i].state == OyajiObject.State.COLLECT_STEP_FINISH) {
          if (!treeOyajis[i].isSick) {
            eventHandler(treeOyajis[i].oyajiInfo.point, treeOyajis[i].oyajiInfo.exp);
          }

          List<OyajiObject> sortList = sortLists[oyajiPositionInfo.GetTreePosition(i).z];
          sortList.Remove(treeOyajis[i]);

          Utils.Destroy(treeOyajis[i].transform.parent);
          treeOyajis[i] = null;
        }
      }
    }

    // An effect is destroyed once ParticleSystem.isPlaying turns false, and its slot is nulled so
    // the IsPlaying* checks turn false.
    for (int i = 0; i < floorSmokeEffects.Length; i++) {
      if (floorSmokeEffects[i] != null && !floorSmokeEffects[i].isPlaying) {
        Utils.Destroy(floorSmokeEffects[i].gameObject);
        floorSmokeEffects[i] = null;
      }
    }
    for (int i = 0; i < treeSmokeEffects.Length; i++) {
      if (treeSmokeEffects[i] != null && !treeSmokeEffects[i].isPlaying) {
        Utils.Destroy(treeSmokeEffects[i].gameObject);
        treeSmokeEffects[i] = null;
      }
    }

    for (int i = 0; i < floorPutEffects.Length; i++) {
      if (floorPutEffects[i] != null && !floorPutEffects[i].isPlaying) {
        Utils.Destroy(floorPutEffects[i].gameObject);
        floorPutEffects[i] = null;
      }
    }
    for (int i = 0; i < treePutEffects.Length; i++) {
      if (treePutEffects[i] != null && !treePutEffects[i].isPlaying) {
        Utils.Destroy(treePutEffects[i].gameObject);
        treePutEffects[i] = null;
      }
    }
  }

  public enum Mode {
    MAIN,
    COLLECT,
    PUT,
    DIARY
  }
}
