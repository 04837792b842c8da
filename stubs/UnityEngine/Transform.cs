// Stand-in of the Unity engine: Transform, a real parent/child hierarchy with positions and scales.
// World positions compose parent position and scale (rotation is stored, not applied to children).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Derives world position and scale up the parent chain, and updates the engine's root list
	/// when a non-asset object gains or loses a parent.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentTransform;
		private Vector3 local;
		private Vector3 scale = Vector3.one;
		private Vector3 euler;

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 world = position;
				SetParentKeepingLocal(value);
				// Only world position is kept here, while Unity's parent setter also keeps world
				// rotation and scale.
				position = world;
			}
		}

		internal void SetParentKeepingLocal(Transform value)
		{
			if (parentTransform != null) {
				parentTransform.children.Remove(this);
			} else if (!gameObject.isAsset) {
				Engine.RemoveRoot(gameObject);
			}
			parentTransform = value;
			if (value != null) {
				value.children.Add(this);
			} else if (!gameObject.isAsset) {
				Engine.AddRoot(gameObject);
			}
		}

		public Vector3 localPosition {
			get { return local; }
			set { local = value; }
		}

		public Vector3 position {
			get {
				if (parentTransform == null) {
					return local;
				}
				Vector3 p = parentTransform.position;
				Vector3 s = parentTransform.lossyScale;
				return new Vector3(p.x + local.x * s.x, p.y + local.y * s.y, p.z + local.z * s.z);
			}
			set {
				if (parentTransform == null) {
					local = value;
					return;
				}
				Vector3 p = parentTransform.position;
				Vector3 s = parentTransform.lossyScale;
				local = new Vector3(Divide(value.x - p.x, s.x), Divide(value.y - p.y, s.y), Divide(value.z - p.z, s.z));
			}
		}

		public Vector3 localScale {
			get { return scale; }
			set { scale = value; }
		}

		internal Vector3 lossyScale {
			get {
				if (parentTransform == null) {
					return scale;
				}
				Vector3 s = parentTransform.lossyScale;
				return new Vector3(s.x * scale.x, s.y * scale.y, s.z * scale.z);
			}
		}

		public Vector3 eulerAngles {
			get { return euler; }
			set { euler = value; }
		}

		public Quaternion rotation {
			get { return Quaternion.Euler(euler); }
			set { euler = value.eulerAngles; }
		}

		public void Translate(Vector3 translation)
		{
			position = position + translation;
		}

		public void Translate(float x, float y, float z)
		{
			Translate(new Vector3(x, y, z));
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		private static float Divide(float a, float b)
		{
			return b == 0f ? a : a / b;
		}
	}
}
