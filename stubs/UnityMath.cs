// Stand-in for the Unity engine's value types and maths (not rebuilt): the members the game's
// scripts call, with Unity's conventions (Euler order Z, X, Y; normalised Lerp; damped SmoothDamp).
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public static float Distance(Vector2 a, Vector2 b) { return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }

		public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
		{
			return new Vector3(Damp(current.x, target.x, ref currentVelocity.x, smoothTime),
				Damp(current.y, target.y, ref currentVelocity.y, smoothTime),
				Damp(current.z, target.z, ref currentVelocity.z, smoothTime));
		}

		// A critically damped spring: it eases toward target and never overshoots it.
		static float Damp(float current, float target, ref float velocity, float smoothTime)
		{
			float dt = Time.deltaTime;
			float omega = 2f / Math.Max(0.0001f, smoothTime);
			float x = omega * dt;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float temp = (velocity + omega * change) * dt;
			velocity = (velocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if ((target - current > 0f) == (output > target))
			{
				output = target;
				velocity = dt > 0f ? (output - target) / dt : 0f;
			}
			return output;
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		// Rotates about Z, then X, then Y, as Unity does.
		public static Quaternion Euler(float x, float y, float z)
		{
			double h = Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)Math.Sin(x * h), 0, 0, (float)Math.Cos(x * h));
			Quaternion qy = new Quaternion(0, (float)Math.Sin(y * h), 0, (float)Math.Cos(y * h));
			Quaternion qz = new Quaternion(0, 0, (float)Math.Sin(z * h), (float)Math.Cos(z * h));
			return qy * qx * qz;
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp(t, 0f, 1f);
			float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -1f : 1f;
			Quaternion q = new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t, a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t);
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public Vector3 eulerAngles
		{
			get
			{
				double d = 180.0 / Math.PI;
				double ex = Math.Asin(Math.Max(-1.0, Math.Min(1.0, 2.0 * (w * x - y * z)))) * d;
				double ey = Math.Atan2(2.0 * (w * y + x * z), 1.0 - 2.0 * (x * x + y * y)) * d;
				double ez = Math.Atan2(2.0 * (w * z + x * y), 1.0 - 2.0 * (x * x + z * z)) * d;
				return new Vector3((float)((ex + 360) % 360), (float)((ey + 360) % 360), (float)((ez + 360) % 360));
			}
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public override string ToString() { return string.Format("RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float yMin { get { return y; } }
		public float yMax { get { return y + height; } }
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		// Adding 0 turns -0 into 0, which Unity's runtime prints as "0".
		public static float Ceil(float f) { return (float)Math.Ceiling(f) + 0f; }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 1, so every run draws the same sequence, whereas Unity seeds its generator
		/// differently at each start unless InitState is called.
		/// </summary>
		internal static System.Random generator = new System.Random(1);
		/// <summary>The upper bound is excluded.</summary>
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
	}

	public struct Hash128
	{
		readonly string hex;
		Hash128(string hex) { this.hex = hex; }
		/// <summary>
		/// This stub keeps the lowercased text unchecked where Unity converts it to a 128-bit
		/// value, so equality and hashing here compare strings.
		/// </summary>
		public static Hash128 Parse(string hashString) { return new Hash128(hashString.ToLowerInvariant()); }
		public override string ToString() { return hex ?? "00000000000000000000000000000000"; }
		public override bool Equals(object obj) { return obj is Hash128 h && h.ToString() == ToString(); }
		public override int GetHashCode() { return ToString().GetHashCode(); }
	}
}
