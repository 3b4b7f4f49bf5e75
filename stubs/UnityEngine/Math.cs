// Stand-in for the Unity engine (UnityEngine): vectors, rotations and the small maths the scripts call.
using System;
using System.Globalization;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }
		/// <summary>
		/// Unity returns a zero vector when the magnitude is too small to normalize, but this stub
		/// divides by it and gives NaN or infinity for a zero vector.
		/// </summary>
		public Vector3 normalized { get { return this * (1 / magnitude); } }
		internal float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		internal static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

		// Exact, so List.Contains matches only the very same coordinates.
		public override bool Equals (object o) { return o is Vector3 v && v.x == x && v.y == y && v.z == z; }
		public override int GetHashCode () { return HashCode.Combine(x, y, z); }
		public override string ToString () { return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", Round(x), Round(y), Round(z)); }
		static double Round (float f) { return Math.Round(f, 2) + 0.0; }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		/// <summary>Degrees about z, then x, then y, as Unity orders them.</summary>
		public static Quaternion Euler (float x, float y, float z) { return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z); }
		static Quaternion Axis (float ax, float ay, float az, float degrees) {
			float half = degrees * MathF.PI / 360, s = MathF.Sin(half);
			return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
		}
		public static Quaternion Inverse (Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		/// <summary>Each angle in 0..360, read back in the order Euler builds them.</summary>
		public Vector3 eulerAngles {
			get {
				float m12 = 2 * (y * z - w * x), ax, ay, az = 0;
				if (MathF.Abs(m12) > 0.99999f) {
					ax = -MathF.Sign(m12) * MathF.PI / 2;
					ay = MathF.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
				}
				else {
					ax = MathF.Asin(-m12);
					ay = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
					az = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				}
				return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
			}
		}
		static float Degrees (float radians) { return ((radians * 180 / MathF.PI) % 360 + 360) % 360; }

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 axis = new Vector3(q.x, q.y, q.z), t = Vector3.Cross(axis, v) * 2;
			return v + t * q.w + Vector3.Cross(axis, t);
		}
	}

	public static class Mathf {
		public static float Abs (float f) { return Math.Abs(f); }
		public static float Sign (float f) { return f >= 0 ? 1 : -1; }
		public static float Clamp (float value, float min, float max) { return Math.Clamp(value, min, max); }

		/// <summary>
		/// Moves current toward target as a critically damped spring that takes about smoothTime to
		/// arrive and never passes the target, over one frame of Time.deltaTime.
		/// </summary>
		public static float SmoothDamp (float current, float target, ref float currentVelocity, float smoothTime) {
			// Unity's SmoothDamp also takes optional maxSpeed and deltaTime arguments; this stub
			// has neither, so it always steps one frame of Time.deltaTime with no speed cap.
			float omega = 2 / Math.Max(0.0001f, smoothTime), dt = Time.deltaTime, decay = MathF.Exp(-omega * dt);
			float offset = current - target, c = currentVelocity + omega * offset;
			float next = target + (offset + c * dt) * decay;
			currentVelocity = (currentVelocity - omega * c * dt) * decay;
			if ((next - target) * offset < 0) {
				next = target;
				currentVelocity = 0;
			}
			return next;
		}
	}

	public static class Random {
		static System.Random random = new System.Random();
		/// <summary>From min to max, max excluded.</summary>
		public static int Range (int min, int max) { return random.Next(min, max); }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		internal bool Contains (float px, float py) { return px >= x && px < x + width && py >= y && py < y + height; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}
}
