/*
 * Builds an AnimationClip at Start from keyframe arrays set in the inspector and adds it to this
 * object's Animation under _name. The position, rotation and scale curves are each optional.
 * durations holds the time of each key, and each x, y and z value gets its own in and out
 * tangents. Play and IsPlaying work on that clip, so they need Start to have run.
 */
using UnityEngine;

public class SimpleAnimation : MonoBehaviour {
  [System.Serializable]
  public class Tangent {
    public float _in;
    public float _out;
  }

  public string _name;
  public Transform target;
  public bool activePositionAnime;
  public Vector3[] positions;
  public Tangent[] positionXTangents;
  public Tangent[] positionYTangents;
  public Tangent[] positionZTangents;
  public bool activeRotationAnime;
  public Vector3[] rotations;
  public Tangent[] rotationXTangents;
  public Tangent[] rotationYTangents;
  public Tangent[] rotationZTangents;
  public bool activeScaleAnime;
  public Vector3[] scales;
  public Tangent[] scaleXTangents;
  public Tangent[] scaleYTangents;
  public Tangent[] scaleZTangents;
  public float[] durations;
  
  void Start () {
    string path = Utils.GetPath(target);
    string localPath = Utils.GetPath(transform);
    
    string relativePath;
    
    // Curves are bound by the path from this object down to target, which is expected to sit under
    // it. If the paths are "Root/A" and "Root/A/B", dropping this object's path and one separator
    // leaves "B".
    if (path.Equals(localPath)) {
      relativePath = string.Empty;
    } else {
      relativePath = path.Substring(localPath.Length + 1);
    }

    AnimationClip clip = new AnimationClip();
    if (activePositionAnime) {
      SetCurve(clip, relativePath, "localPosition", durations, positions, positionXTangents, positionYTangents, positionZTangents);
    }
    if (activeRotationAnime) {
      // localRotationはクォータニオンなので、オイラー角から変換してwも設定する
      Vector3[] quaternions = new Vector3[rotations.Length];
      AnimationCurve curveW = new AnimationCurve();
      // The key count is limited by both arrays. The w curve uses zero slopes, since a new Tangent
      // leaves both at 0.
      for (int i = 0; i < rotations.Length && i < durations.Length; i++) {
        Quaternion rotation = Quaternion.Euler(rotations[i]);
        quaternions[i] = new Vector3(rotation.x, rotation.y, rotation.z);
        AddKey(curveW, durations[i], rotation.w, new Tangent());
      }
      SetCurve(clip, relativePath, "localRotation", durations, quaternions, rotationXTangents, rotationYTangents, rotationZTangents);
      clip.SetCurve(relativePath, typeof(Transform), "localRotation.w", curveW);
    }
    if (activeScaleAnime) {
      SetCurve(clip, relativePath, "localScale", durations, scales, scaleXTangents, scaleYTangents, scaleZTangents);
    }
    animation.AddClip(clip, _name);
  }

  private void SetCurve(AnimationClip clip, string path, string property, float[] durations, Vector3[] vals, Tangent[] xTangents, Tangent[] yTangents, Tangent[] zTangents) {
    AnimationCurve curveX = new AnimationCurve();
    AnimationCurve curveY = new AnimationCurve();
    AnimationCurve curveZ = new AnimationCurve();
    
    // Only times that have a matching value become keys, and the tangent arrays need an entry for
    // each of them.
    for (int i = 0; i < durations.Length; i++) {
      if (i < vals.Length) {
        AddKey(curveX, durations[i], vals[i].x, xTangents[i]);
        AddKey(curveY, durations[i], vals[i].y, yTangents[i]);
        AddKey(curveZ, durations[i], vals[i].z, zTangents[i]);
      }
    }

    clip.SetCurve(path, typeof(Transform), property + ".x", curveX);
    clip.SetCurve(path, typeof(Transform), property + ".y", curveY);
    clip.SetCurve(path, typeof(Transform), property + ".z", curveZ);
  }

  private void AddKey(AnimationCurve animationCurve, float duration, float val, Tangent tangent) {
    // duration is used as the key's time in the clip, not as a length.
    Keyframe key = new Keyframe(duration, val, tangent._in, tangent._out);
    animationCurve.AddKey(key);
  }

  public void Play() {
    animation.Play(_name);
  }

  public bool IsPlaying() {
    return animation.IsPlaying(_name);
  }
}
