/*
 * At Start, builds an AnimationClip that moves target's local position, rotation and scale in a
 * straight line from the start values to the end values over duration seconds. The clip is added
 * under _name to this object's Animation component. Play and IsPlaying refer to that name, so they
 * rely on Start having run.
 */
using UnityEngine;

public class LinearAnimation : MonoBehaviour {
    public string _name;
    public Transform target;
    public Vector3 startPosition;
    public Vector3 endPosition;
    public Vector3 startRotation;
    public Vector3 endRotation;
    public Vector3 startScale;
    public Vector3 endScale;
    public float duration;

    private void Start() {
        string path1 = Utils.GetPath( target );
        string path2 = Utils.GetPath( this.transform );
        string relativePath;
        // Curves are addressed by target's path below this object: self path A/B and target
        // A/B/C/D give C/D, and the target itself gives an empty path. The Substring skips the
        // self path and the one separator after it, so target must be this object or a descendant.
        if ( path1.Equals( path2 ) ) {
            relativePath = string.Empty;
        }
        else {
            relativePath = path1.Substring( path2.Length + 1 );
        }

        AnimationCurve startPositionCurveX = AnimationCurve.Linear( 0, startPosition.x, duration, endPosition.x );
        AnimationCurve startPositionCurveY = AnimationCurve.Linear( 0, startPosition.y, duration, endPosition.y );
        AnimationCurve startPositionCurveZ = AnimationCurve.Linear( 0, startPosition.z, duration, endPosition.z );
        // Rotations are converted to quaternions, and x, y, z and w are each interpolated on their
        // own curve rather than as Euler angles.
        Quaternion startQuaternion = Quaternion.Euler( startRotation );
        Quaternion endQuaternion = Quaternion.Euler( endRotation );
        AnimationCurve startRotationCurveX = AnimationCurve.Linear( 0, startQuaternion.x, duration, endQuaternion.x );
        AnimationCurve startRotationCurveY = AnimationCurve.Linear( 0, startQuaternion.y, duration, endQuaternion.y );
        AnimationCurve startRotationCurveZ = AnimationCurve.Linear( 0, startQuaternion.z, duration, endQuaternion.z );
        AnimationCurve startRotationCurveW = AnimationCurve.Linear( 0, startQuaternion.w, duration, endQuaternion.w );
        AnimationCurve startScaleCurveX = AnimationCurve.Linear( 0, startScale.x, duration, endScale.x );
        AnimationCurve startScaleCurveY = AnimationCurve.Linear( 0, startScale.y, duration, endScale.y );
        AnimationCurve startScaleCurveZ = AnimationCurve.Linear( 0, startScale.z, duration, endScale.z );

        // Each curve drives one Transform property at relativePath, as named by the property
        // strings.
        AnimationClip clip = new AnimationClip();
        clip.SetCurve( relativePath, typeof( Transform ), "localPosition.x", startPositionCurveX );
        clip.SetCurve( relativePath, typeof( Transform ), "localPosition.y", startPositionCurveY );
        clip.SetCurve( relativePath, typeof( Transform ), "localPosition.z", startPositionCurveZ );
        clip.SetCurve( relativePath, typeof( Transform ), "localRotation.x", startRotationCurveX );
        clip.SetCurve( relativePath, typeof( Transform ), "localRotation.y", startRotationCurveY );
        clip.SetCurve( relativePath, typeof( Transform ), "localRotation.z", startRotationCurveZ );
        clip.SetCurve( relativePath, typeof( Transform ), "localRotation.w", startRotationCurveW );
        clip.SetCurve( relativePath, typeof( Transform ), "localScale.x", startScaleCurveX );
        clip.SetCurve( relativePath, typeof( Transform ), "localScale.y", startScaleCurveY );
        clip.SetCurve( relativePath, typeof( Transform ), "localScale.z", startScaleCurveZ );

        animation.AddClip( clip, _name );
    }
    public void Play() {
        animation.Play( _name );
    }
    public bool IsPlaying() {
        return animation.IsPlaying( _name );
    }
}
