using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ear clipping of a simple polygon of either winding. Triangulate gives indices into the input,
/// three a triangle, each triangle clockwise (Unity's front face, seen from the camera at -z).
/// </summary>
public class Triangulator {
	readonly List<Vector2> points;

	public Triangulator(Vector2[] points) {
		this.points = new List<Vector2>(points);
	}

	public List<int> Triangulate() {
		var result = new List<int>();
		var v = new List<int>();
		for (int i = 0; i < points.Count; i++) v.Add(i);
		if (Geometry.Area(points) < 0) v.Reverse();
		while (v.Count >= 3) {
			// The first ear found is clipped; with none (a degenerate outline) the flattest corner goes.
			int ear = -1, flattest = 0;
			float flat = float.MaxValue;
			for (int i = 0; i < v.Count && ear < 0; i++) {
				float turn = Turn(v, i);
				if (Mathf.Abs(turn) < flat) { flat = Mathf.Abs(turn); flattest = i; }
				if (turn > 1e-9f && IsEar(v, i)) ear = i;
			}
			if (ear < 0) ear = flattest;
			int n = v.Count;
			result.Add(v[(ear + n - 1) % n]);
			result.Add(v[(ear + 1) % n]);
			result.Add(v[ear]);
			v.RemoveAt(ear);
		}
		return result;
	}

	float Turn(List<int> v, int i) {
		int n = v.Count;
		return Side(points[v[(i + n - 1) % n]], points[v[i]], points[v[(i + 1) % n]]);
	}

	bool IsEar(List<int> v, int i) {
		int n = v.Count;
		Vector2 a = points[v[(i + n - 1) % n]], b = points[v[i]], c = points[v[(i + 1) % n]];
		for (int j = 0; j < n; j++) {
			Vector2 p = points[v[j]];
			if (p == a || p == b || p == c) continue;
			if (Side(a, b, p) > 0 && Side(b, c, p) > 0 && Side(c, a, p) > 0) return false;
		}
		return true;
	}

	static float Side(Vector2 a, Vector2 b, Vector2 p) {
		return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
	}
}
