// Stand-in of the Unity engine: colliders, rays, touch input and the software keyboard.
// A tap by the host (Engine.Tap) is one touch at the tapped object's screen point, Began on one step
// and Ended on the next; a pinch (Engine.Pinch) is two such touches that spread apart over several steps.
// Physics.Raycast hits the touched object's collider, whatever the layer mask, while that collider is
// enabled and the object is alive.

namespace UnityEngine
{
	public class Collider : Component
	{
		private bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set { isEnabled = value; }
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
	}

	public struct Ray
	{
	}

	public struct RaycastHit
	{
		public float distance { get; internal set; }
		public Transform transform { get; internal set; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			GameObject target = Engine.TapTarget();
			if (target == null) {
				return false;
			}
			Collider collider = (Collider)target.GetComponent(typeof(Collider));
			if (collider == null || !collider.enabled) {
				return false;
			}
			hitInfo.transform = target.transform;
			hitInfo.distance = 0f;
			return true;
		}
	}

	public struct Touch
	{
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		Escape = 27,
		Home = 278
	}

	public static class Input
	{
		public static int touchCount {
			get { return Engine.CurrentTouches().Length; }
		}

		public static Touch GetTouch(int index)
		{
			return Engine.CurrentTouches()[index];
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return key == KeyCode.Escape && Engine.IsBackReleased();
		}
	}

	public enum TouchScreenKeyboardType
	{
		NumberPad = 4
	}

	/** The software keyboard: the host types into the open keyboard with Engine.TypeText. */
	public sealed class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard current;

		public string text { get; set; }
		public bool done { get; internal set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
		{
			current = new TouchScreenKeyboard();
			current.text = text;
			Engine.Log("[keyboard] open \"" + text + "\"");
			return current;
		}
	}
}
