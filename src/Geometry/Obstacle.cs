using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An open path inside the slab that mice bounce off and cuts stop at: an EdgeCollider2D on the
/// obstacles layer, a child of the slab at its origin, so points are in the slab's coordinates.
/// </summary>
public class Obstacle {
	public List<Vector2> points;
	public GameObject go;

	public Obstacle(List<Vector2> points, GameObject parent) {
		this.points = points;
		go = new GameObject("Obstacle");
		go.layer = Layer.OBSTACLES;
		go.transform.SetParent(parent.transform, false);
		var edge = go.AddComponent<EdgeCollider2D>();
		edge.points = points.ToArray();
		edge.sharedMaterial = Game.physicsMaterial;
	}

	public void Destroy() {
		Object.Destroy(go);
	}

	/// <summary>
	/// Where the segment first meets the obstacle, going from start, or null.
	/// </summary>
	public Vector2? IntersectsSegmentResult(Vector2 start, Vector2 end) {
		Vector2? best = null;
		for (int i = 0; i < points.Count - 1; i++) {
			Vector2? p = Geometry.Intersection(start, end, points[i], points[i + 1]);
			if (p != null && (best == null || Vector2.Distance(start, p.Value) < Vector2.Distance(start, best.Value))) best = p;
		}
		return best;
	}
}
