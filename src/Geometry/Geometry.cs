using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plane geometry of the slab, in its local coordinates. Angles are in radians.
/// </summary>
public static class Geometry {
	const float eps = 1e-4f;

	public static Quaternion AngleToQuaternion(float angle) {
		return Quaternion.AngleAxis(angle * Mathf.Rad2Deg, Vector3.forward);
	}

	public static Vector2 AngleToVector(float angle) {
		return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
	}

	public static float VectorToAngle(Vector2 v) {
		return Mathf.Atan2(v.y, v.x);
	}

	static float Cross(Vector2 a, Vector2 b) {
		return a.x * b.y - a.y * b.x;
	}

	/// <summary>
	/// Signed area: positive when the points run counter-clockwise.
	/// </summary>
	public static float Area(List<Vector2> poly) {
		float a = 0;
		for (int i = 0; i < poly.Count; i++) {
			a += Cross(poly[i], poly[(i + 1) % poly.Count]);
		}
		return a / 2;
	}

	/// <summary>
	/// Even-odd rule; a point exactly on the outline may count either way.
	/// </summary>
	public static bool ContainsPoint(List<Vector2> poly, Vector2 p) {
		bool inside = false;
		for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++) {
			Vector2 a = poly[i], b = poly[j];
			if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
				inside = !inside;
		}
		return inside;
	}

	/// <summary>
	/// n points on the circle, counter-clockwise from angle 0.
	/// </summary>
	public static List<Vector2> GenerateCircle(Vector2 center, float radius, int n) {
		var list = new List<Vector2>();
		for (int i = 0; i < n; i++) {
			list.Add(center + AngleToVector(2 * Mathf.PI * i / n) * radius);
		}
		return list;
	}

	/// <summary>
	/// The crossing of segments a1-a2 and b1-b2, ends included, or null; parallel segments give
	/// null.
	/// </summary>
	public static Vector2? Intersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2) {
		Vector2 r = a2 - a1, s = b2 - b1, q = b1 - a1;
		float d = Cross(r, s);
		if (Mathf.Abs(d) < 1e-12f) return null;
		float t = Cross(q, s) / d, u = Cross(q, r) / d;
		if (t < -1e-6f || t > 1 + 1e-6f || u < -1e-6f || u > 1 + 1e-6f) return null;
		return a1 + r * t;
	}

	public static bool PointIsOnSegment(Vector2 a, Vector2 b, Vector2 p) {
		return PointSegmentDistance(a, b, p) < eps;
	}

	public static float PointSegmentDistance(Vector2 a, Vector2 b, Vector2 p) {
		Vector2 ab = b - a;
		float len = ab.sqrMagnitude;
		float t = len == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
		return Vector2.Distance(p, a + ab * t);
	}

	/// <summary>
	/// Drops each point that repeats the one before it, and a last point that repeats the first.
	/// </summary>
	public static List<Vector2> RemoveDuplicatesInPoly(List<Vector2> poly) {
		var list = new List<Vector2>();
		foreach (var p in poly) {
			if (list.Count == 0 || Vector2.Distance(list[list.Count - 1], p) > eps) list.Add(p);
		}
		while (list.Count > 1 && Vector2.Distance(list[0], list[list.Count - 1]) <= eps) {
			list.RemoveAt(list.Count - 1);
		}
		return list;
	}
}
