// Stand-in for the game engine's math types (vectors, rotations, colours, random numbers), written
// from what the scripts call.
using System;
using N = System.Numerics;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new (0, 0, 0);
		public static Vector3 forward => new (0, 0, 1);
		public static Vector3 up => new (0, 1, 0);
		public static Vector3 right => new (1, 0, 0);

		/// <summary>
		/// Any index but 0 or 1 reads and writes z here, where Unity throws for an index outside 0
		/// to 2.
		/// </summary>
		internal float this[int i] {
			get => i == 0 ? x : i == 1 ? y : z;
			set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
		}

		public float magnitude => MathF.Sqrt (x * x + y * y + z * z);
		public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
		public void Normalize () { this = normalized; }

		public static Vector3 Scale (Vector3 a, Vector3 b) => new (a.x * b.x, a.y * b.y, a.z * b.z);

		public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta) {
			Vector3 difference = target - current;
			float distance = difference.magnitude;
			return distance <= maxDistanceDelta || distance == 0 ? target : current + difference / distance * maxDistanceDelta;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) => new (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator - (Vector3 a) => new (-a.x, -a.y, -a.z);
		public static Vector3 operator * (Vector3 a, float d) => new (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator * (float d, Vector3 a) => a * d;
		public static Vector3 operator / (Vector3 a, float d) => new (a.x / d, a.y / d, a.z / d);
		public static bool operator == (Vector3 a, Vector3 b) { Vector3 d = a - b; return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f; }
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);

		public override string ToString () => FormattableString.Invariant ($"({x:F2}, {y:F2}, {z:F2})");
	}

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Quaternion {
		const float Deg = MathF.PI / 180;
		N.Quaternion q;

		Quaternion (N.Quaternion q) { this.q = q; }

		public static Quaternion identity => new (N.Quaternion.Identity);

		// Z, then X, then Y, the order in which the engine applies Euler angles.
		public static Quaternion Euler (float x, float y, float z) => new (N.Quaternion.CreateFromYawPitchRoll (y * Deg, x * Deg, z * Deg));

		public Vector3 eulerAngles {
			get {
				Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * Vector3.up;
				return new Vector3 (Wrap (-MathF.Asin (Math.Clamp (f.y, -1, 1))), Wrap (MathF.Atan2 (f.x, f.z)), Wrap (MathF.Atan2 (r.y, u.y)));
			}
		}

		static float Wrap (float radians) => (radians / Deg + 360) % 360;

		public static Quaternion LookRotation (Vector3 forward) {
			Vector3 f = forward.normalized;
			return Euler (-MathF.Asin (Math.Clamp (f.y, -1, 1)) / Deg, MathF.Atan2 (f.x, f.z) / Deg, 0);
		}

		public static float Angle (Quaternion a, Quaternion b) {
			float dot = Math.Min (Math.Abs (N.Quaternion.Dot (a.q, b.q)), 1);
			return dot > 1 - 1e-6f ? 0 : MathF.Acos (dot) * 2 / Deg;
		}

		public static Quaternion RotateTowards (Quaternion from, Quaternion to, float maxDegreesDelta) {
			float angle = Angle (from, to);
			return angle == 0 ? to : new Quaternion (N.Quaternion.Slerp (from.q, to.q, Math.Min (1, maxDegreesDelta / angle)));
		}

		public static Vector3 operator * (Quaternion rotation, Vector3 point) {
			N.Vector3 v = N.Vector3.Transform (new N.Vector3 (point.x, point.y, point.z), rotation.q);
			return new Vector3 (v.X, v.Y, v.Z);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white => new (1, 1, 1);
		public static Color gray => new (0.5f, 0.5f, 0.5f);
		public static Color red => new (1, 0, 0);
		public static Color green => new (0, 1, 0);
		public static Color blue => new (0, 0, 1);
		public static Color yellow => new (1, 0.92f, 0.016f);

		public static Color LerpUnclamped (Color a, Color b, float t) => new (a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		public static Color Lerp (Color a, Color b, float t) => LerpUnclamped (a, b, Math.Clamp (t, 0, 1));

		public static bool operator == (Color a, Color b) {
			float r = a.r - b.r, g = a.g - b.g, bl = a.b - b.b, al = a.a - b.a;
			return r * r + g * g + bl * bl + al * al < 9.99999944E-11f;
		}
		public static bool operator != (Color a, Color b) => !(a == b);
	}

	public static class Mathf {
		public static float Abs (float f) => Math.Abs (f);
		public static float Lerp (float a, float b, float t) => a + (b - a) * Math.Clamp (t, 0, 1);
		public static float MoveTowards (float current, float target, float maxDelta) =>
			Math.Abs (target - current) <= maxDelta ? target : current + Math.Sign (target - current) * maxDelta;
	}

	public static class Random {
		/// <summary>
		/// Seeded with a fixed 1, so every run draws the same sequence, unlike Unity, which seeds
		/// its generator differently at each start.
		/// </summary>
		static readonly System.Random random = new System.Random (1);

		public static int Range (int min, int max) => random.Next (min, max);
		/// <summary>
		/// The result stays below max and never equals it, whereas Unity's float Range can return
		/// max itself.
		/// </summary>
		public static float Range (float min, float max) => min + (float)random.NextDouble () * (max - min);
		public static int RandomRange (int min, int max) => Range (min, max);
		public static float RandomRange (float min, float max) => Range (min, max);

		public static Vector3 insideUnitSphere {
			get {
				Vector3 v;
				do v = new Vector3 (Range (-1f, 1f), Range (-1f, 1f), Range (-1f, 1f)); while (v.magnitude > 1);
				return v;
			}
		}
	}
}
