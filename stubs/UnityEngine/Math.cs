// Stand-in for the Unity engine: Vector2, Vector3, Quaternion, Mathf, Rect, Color, Color32, Plane, Ray, Random, Bounds.
using System;
using System.Globalization;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
    public float sqrMagnitude => x * x + y * y;
    public float magnitude => (float)Math.Sqrt(sqrMagnitude);
    public Vector2 normalized { get { var v = this; v.Normalize(); return v; } }
    public void Normalize() { float m = magnitude; this = m > 1e-5f ? this / m : zero; }
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    // Equality is approximate, as in Unity.
    public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public override bool Equals(object o) => o is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 left => new Vector3(-1, 0, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 back => new Vector3(0, 0, -1);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => (float)Math.Sqrt(sqrMagnitude);
    public Vector3 normalized { get { var v = this; v.Normalize(); return v; } }
    public void Normalize() { float m = magnitude; this = m > 1e-5f ? this / m : zero; }
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 Reflect(Vector3 d, Vector3 n) => d - 2 * Dot(d, n) * n;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    /// <summary>
    /// No == operator is defined, so Vector3 values compare only through this exact Equals. Unity's
    /// Vector3 also has an approximate ==, like the one Vector2 has in this stub.
    /// </summary>
    public override bool Equals(object o) => o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
  }

  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      axis.Normalize();
      float h = angle * Mathf.Deg2Rad / 2, s = Mathf.Sin(h);
      return new Quaternion(axis.x * s, axis.y * s, axis.z * s, Mathf.Cos(h));
    }
    public Vector3 eulerAngles {
      get {
        float m12 = 2 * (y * z - w * x), ex, ey, ez;
        if (Math.Abs(m12) > 0.99999f) {
          ex = m12 < 0 ? 90 : -90; ez = 0;
          ey = Mathf.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z)) * Mathf.Rad2Deg;
        } else {
          ex = (float)Math.Asin(-m12) * Mathf.Rad2Deg;
          ey = Mathf.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)) * Mathf.Rad2Deg;
          ez = Mathf.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)) * Mathf.Rad2Deg;
        }
        return new Vector3(Mathf.Repeat(ex, 360), Mathf.Repeat(ey, 360), Mathf.Repeat(ez, 360));
      }
    }
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));
    public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
      float d = Dot(a, b);
      if (d < 0) { d = -d; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
      float ka = 1 - t, kb = t;
      if (d < 0.9995f) {
        float th = (float)Math.Acos(d), s = (float)Math.Sin(th);
        ka = (float)Math.Sin(ka * th) / s; kb = (float)Math.Sin(kb * th) / s;
      }
      return Norm(new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb));
    }
    static Quaternion Norm(Quaternion q) { float m = (float)Math.Sqrt(Dot(q, q)); return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m); }
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      var t = 2 * Vector3.Cross(u, v);
      return v + q.w * t + Vector3.Cross(u, t);
    }
    /// <summary>
    /// No == operator is defined, so only this exact, component-wise Equals is available. Unity's
    /// Quaternion == counts two rotations as equal when their dot product is close to 1.
    /// </summary>
    public override bool Equals(object o) => o is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
  }

  public static class Mathf {
    public const float PI = (float)Math.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI, Epsilon = float.Epsilon;
    public static float Abs(float f) => Math.Abs(f);
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0, 1);
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Floor(float f) => (float)Math.Floor(f);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
    public static float Ceil(float f) => (float)Math.Ceiling(f);
    public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0, length);
    public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8);
  }

  public struct Rect {
    /// <summary>
    /// The arguments are dropped and the struct has no fields, unlike Unity's Rect, which keeps its
    /// position and size.
    /// </summary>
    public Rect(float x, float y, float width, float height) { }
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new Color(1, 1, 1);
    public static Color green => new Color(0, 1, 0);
    /// <summary>
    /// Compares each channel exactly. Unity's Color == converts both sides to Vector4 and compares
    /// approximately, so colours that differ only by float rounding are unequal here but equal in
    /// Unity.
    /// </summary>
    public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
    public static bool operator !=(Color x, Color y) => !(x == y);
    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    public override bool Equals(object o) => o is Color c && this == c;
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
  }

  public struct Color32 {
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
  }

  public struct Ray {
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    public Vector3 GetPoint(float d) => origin + direction * d;
  }

  public struct Plane {
    public Vector3 normal;
    public float distance;
    public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }
    public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(normal, p) + distance;
    // False when parallel or the plane is behind the ray; enter is then 0 (parallel) or the negative distance.
    public bool Raycast(Ray ray, out float enter) {
      float dn = Vector3.Dot(ray.direction, normal);
      if (Mathf.Approximately(dn, 0)) { enter = 0; return false; }
      enter = -GetDistanceToPoint(ray.origin) / dn;
      return enter > 0;
    }
  }

  public struct Bounds {
    public Vector3 center, extents;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
    public void Encapsulate(Vector3 p) {
      Vector3 lo = min, hi = max;
      lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
      hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
      center = (lo + hi) / 2; extents = (hi - lo) / 2;
    }
  }

  public static class Random {
    static System.Random rng = new System.Random();
    public static float value => (float)rng.NextDouble();
    // Max is exclusive for ints (unless min == max) and inclusive for floats.
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    public static float Range(float min, float max) => min + (max - min) * value;
  }
}
