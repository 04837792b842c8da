// Stand-in of the Unity engine: the value types and maths that the scripts use.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 up { get { return new Vector2(0f, 1f); } }

		public static float Distance(Vector2 a, Vector2 b)
		{
			float dx = a.x - b.x;
			float dy = a.y - b.y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		/** The unsigned angle in degrees between two vectors. */
		public static float Angle(Vector2 from, Vector2 to)
		{
			double lengths = Math.Sqrt(from.x * from.x + from.y * from.y) * Math.Sqrt(to.x * to.x + to.y * to.y);
			if (lengths == 0) {
				return 0f;
			}
			double cos = Math.Max(-1.0, Math.Min(1.0, (from.x * to.x + from.y * to.y) / lengths));
			return (float)(Math.Acos(cos) * 180.0 / Math.PI);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		public static Vector2 operator /(Vector2 a, float d)
		{
			return new Vector2(a.x / d, a.y / d);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0f);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) : this(x, y, 0f)
		{
		}

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion identity { get { return new Quaternion { w = 1f }; } }

		/** The rotation of the given Euler angles in degrees (Unity's order: z, then x, then y). */
		public static Quaternion Euler(Vector3 euler)
		{
			double rx = euler.x * Math.PI / 360.0;
			double ry = euler.y * Math.PI / 360.0;
			double rz = euler.z * Math.PI / 360.0;
			double cx = Math.Cos(rx), sx = Math.Sin(rx);
			double cy = Math.Cos(ry), sy = Math.Sin(ry);
			double cz = Math.Cos(rz), sz = Math.Sin(rz);
			Quaternion q = new Quaternion();
			q.w = (float)(cy * cx * cz + sy * sx * sz);
			q.x = (float)(cy * sx * cz + sy * cx * sz);
			q.y = (float)(sy * cx * cz - cy * sx * sz);
			q.z = (float)(cy * cx * sz - sy * sx * cz);
			return q;
		}

		internal Vector3 eulerAngles {
			get {
				double sinX = 2.0 * (w * x - y * z);
				double ex = Math.Abs(sinX) >= 1 ? Math.PI / 2 * Math.Sign(sinX) : Math.Asin(sinX);
				double ey = Math.Atan2(2.0 * (w * y + x * z), 1 - 2.0 * (x * x + y * y));
				double ez = Math.Atan2(2.0 * (w * z + x * y), 1 - 2.0 * (x * x + z * z));
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}

		private static float Degrees(double radians)
		{
			double degrees = radians * 180.0 / Math.PI;
			return (float)(degrees < 0 ? degrees + 360.0 : degrees);
		}
	}

	public struct Matrix4x4
	{
		private float[] m;

		internal static Matrix4x4 identity {
			get { return TRS(Vector3.zero, Quaternion.identity, Vector3.one); }
		}

		private float this[int row, int column] {
			get { return m == null ? (row == column ? 1f : 0f) : m[row * 4 + column]; }
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			double x = q.x, y = q.y, z = q.z, w = q.w;
			Matrix4x4 r = new Matrix4x4 { m = new float[16] };
			r.m[0] = (float)((1 - 2 * (y * y + z * z)) * s.x);
			r.m[1] = (float)((2 * (x * y - z * w)) * s.y);
			r.m[2] = (float)((2 * (x * z + y * w)) * s.z);
			r.m[3] = pos.x;
			r.m[4] = (float)((2 * (x * y + z * w)) * s.x);
			r.m[5] = (float)((1 - 2 * (x * x + z * z)) * s.y);
			r.m[6] = (float)((2 * (y * z - x * w)) * s.z);
			r.m[7] = pos.y;
			r.m[8] = (float)((2 * (x * z - y * w)) * s.x);
			r.m[9] = (float)((2 * (y * z + x * w)) * s.y);
			r.m[10] = (float)((1 - 2 * (x * x + y * y)) * s.z);
			r.m[11] = pos.z;
			r.m[15] = 1f;
			return r;
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 r = new Matrix4x4 { m = new float[16] };
			for (int row = 0; row < 4; row++) {
				for (int column = 0; column < 4; column++) {
					float sum = 0f;
					for (int k = 0; k < 4; k++) {
						sum += lhs[row, k] * rhs[k, column];
					}
					r.m[row * 4 + column] = sum;
				}
			}
			return r;
		}
	}

	public struct Rect
	{
		public Rect(float left, float top, float width, float height)
		{
			x = left;
			y = top;
			this.width = width;
			this.height = height;
		}

		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		internal float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
	}

	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Infinity = float.PositiveInfinity;

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static int Abs(int value)
		{
			return Math.Abs(value);
		}

		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		public static float Cos(float f)
		{
			return (float)Math.Cos(f);
		}

		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * Clamp01(t);
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}
	}

	public static class Random
	{
		private static readonly System.Random random = new System.Random();

		/** A float in [min, max]. */
		public static float Range(float min, float max)
		{
			return min + (float)random.NextDouble() * (max - min);
		}

		/** An int in [min, max). */
		public static int Range(int min, int max)
		{
			return max <= min ? min : random.Next(min, max);
		}
	}
}
