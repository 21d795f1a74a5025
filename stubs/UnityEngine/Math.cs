// Stand-in for the Unity engine (engine not available): Vector2, Vector3, Quaternion, Color, Rect, Mathf, Random.
using System;
using System.Globalization;

namespace UnityEngine {
public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero { get { return new Vector2(0, 0); } }
	public float sqrMagnitude { get { return x * x + y * y; } }
	public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
	public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
	public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
	public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
	public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
	public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
	public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
	public static Vector2 operator *(float d, Vector2 a) { return a * d; }
	public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
	public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).sqrMagnitude < 1e-10f; }
	public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
	public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
	public override bool Equals(object o) { return o is Vector2 v && x == v.x && y == v.y; }
	public override int GetHashCode() { return HashCode.Combine(x, y); }
	public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
	public static Vector3 one { get { return new Vector3(1, 1, 1); } }
	public static Vector3 up { get { return new Vector3(0, 1, 0); } }
	public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
	public static Vector3 right { get { return new Vector3(1, 0, 0); } }
	public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
	public static Vector3 back { get { return new Vector3(0, 0, -1); } }
	public float sqrMagnitude { get { return x * x + y * y + z * z; } }
	public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
	public Vector3 normalized { get { return Normalize(this); } }
	public static Vector3 Normalize(Vector3 v) { float m = v.magnitude; return m > 1e-5f ? v / m : zero; }
	public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
	public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
	public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
	public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
	public static float Angle(Vector3 a, Vector3 b) { return (float)Math.Acos(Mathf.Clamp(Dot(a.normalized, b.normalized), -1, 1)) * Mathf.Rad2Deg; }
	public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
	public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	public static Vector3 operator *(float d, Vector3 a) { return a * d; }
	public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
	public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
	public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
	public override bool Equals(object o) { return o is Vector3 v && x == v.x && y == v.y && z == v.z; }
	public override int GetHashCode() { return HashCode.Combine(x, y, z); }
	public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
}

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		var a = axis.normalized; double h = angle * Mathf.Deg2Rad / 2; float s = (float)Math.Sin(h);
		return new Quaternion(a.x * s, a.y * s, a.z * s, (float)Math.Cos(h));
	}
	// Unity's order: z, then x, then y
	public static Quaternion Euler(float x, float y, float z) { return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward); }
	public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
	public static Quaternion operator *(Quaternion a, Quaternion b) {
		return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}
	public static Vector3 operator *(Quaternion q, Vector3 v) {
		var u = new Vector3(q.x, q.y, q.z);
		var t = 2 * Vector3.Cross(u, v);
		return v + q.w * t + Vector3.Cross(u, t);
	}
	public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) : this(r, g, b, 1) {}
	public static Color white { get { return new Color(1, 1, 1); } }
	public static Color red { get { return new Color(1, 0, 0); } }
	public static Color green { get { return new Color(0, 1, 0); } }
	public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
	public static Color clear { get { return new Color(0, 0, 0, 0); } }
	public static Color Lerp(Color x, Color y, float t) { t = Mathf.Clamp01(t); return x + (y - x) * t; }
	public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
	public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
	public static Color operator *(Color x, float d) { return new Color(x.r * d, x.g * d, x.b * d, x.a * d); }
	public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
}

public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	public float xMin { get { return x; } }
	public float yMin { get { return y; } }
	public float xMax { get { return x + width; } }
	public float yMax { get { return y + height; } }
	public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
	public bool Contains(Vector3 p) { return Contains((Vector2)p); }
	public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
}

public static class Mathf {
	public const float PI = (float)Math.PI, Infinity = float.PositiveInfinity;
	public const float Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
	public static float Min(float a, float b) { return a < b ? a : b; }
	public static int Min(int a, int b) { return a < b ? a : b; }
	public static float Max(float a, float b) { return a > b ? a : b; }
	public static int Max(int a, int b) { return a > b ? a : b; }
	public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
	public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
	public static float Clamp01(float v) { return Clamp(v, 0, 1); }
	public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
	public static float Floor(float f) { return (float)Math.Floor(f); }
	public static float Ceil(float f) { return (float)Math.Ceiling(f); }
	public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
	public static int RoundToInt(float f) { return (int)Math.Round(f); }
	public static float Sin(float f) { return (float)Math.Sin(f); }
	public static float Tan(float f) { return (float)Math.Tan(f); }
	public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
	/// <summary>
	/// Unity clamps this result to 0..length. Here it is not clamped, so float rounding can leave
	/// it equal to length. For example, Repeat(7, 3) gives 7 - 2*3 = 1.
	/// </summary>
	public static float Repeat(float t, float length) { return t - Floor(t / length) * length; }
	public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime) {
		return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
	}
	public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime) {
		if (deltaTime <= 0) return current;
		smoothTime = Max(0.0001f, smoothTime);
		float omega = 2f / smoothTime, x = omega * deltaTime, exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
		float change = current - target, to = target, maxChange = maxSpeed * smoothTime;
		change = Clamp(change, -maxChange, maxChange);
		target = current - change;
		float temp = (currentVelocity + omega * change) * deltaTime;
		currentVelocity = (currentVelocity - omega * temp) * exp;
		float output = target + (change + temp) * exp;
		if (to - current > 0 == output > to) { output = to; currentVelocity = (output - to) / deltaTime; }
		return output;
	}
}

public static class Random {
	/// <summary>
	/// The generator starts from seed 0, and Driver.Reset sets seed 0 again, so every run draws the
	/// same sequence. Unity seeds its generator differently at each start.
	/// </summary>
	static System.Random r = new System.Random(0);
	static int s;
	public static int seed { get { return s; } set { s = value; r = new System.Random(value); } }
	/// <summary>
	/// This never returns 1, because NextDouble stays below 1. Unity's Random.value can return both
	/// 0 and 1.
	/// </summary>
	public static float value { get { return (float)r.NextDouble(); } }
	/// <summary>
	/// max is never reached here, whereas Unity's float Range includes max. For example, Range(2f,
	/// 4f) yields values from 2 up to just below 4.
	/// </summary>
	public static float Range(float min, float max) { return min + (float)r.NextDouble() * (max - min); }
	public static int Range(int min, int max) { return min < max ? r.Next(min, max) : min; }
	public static Vector2 insideUnitCircle {
		get { double a = r.NextDouble() * 2 * Math.PI, d = Math.Sqrt(r.NextDouble()); return new Vector2((float)(Math.Cos(a) * d), (float)(Math.Sin(a) * d)); }
	}
}
}
