using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Various meshes
/// </summary>
static class MeshGenerator {
/// <summary>
/// Create cheese mesh
/// </summary>
/// <param name="input">points</param>
/// <param name="parent">parent gameobject</param>
/// <param name="mat">material</param>
/// <param name="matShadow">shadow material</param>
/// <param name="h">thickness</param>
/// <returns></returns>
public static GameObject CheeseGo(List<Vector2> input, GameObject parent, Material mat, Material matShadow, float h) {
	// Bounding-box centre, used as the container pivot. Input must hold at least one point.
	var center = GetCenter(input);
	// Parent gameobject
	var container = new GameObject();
	container.transform.parent = parent.transform;
	// Cheese
	var cheeseGo = new GameObject();
	cheeseGo.transform.parent = container.transform;
	cheeseGo.AddComponent<MeshRenderer>();
	var meshFilterCheese = cheeseGo.AddComponent<MeshFilter>();
	meshFilterCheese.mesh = Cheese(input, true, 1f, h);
	cheeseGo.GetComponent<Renderer>().material = mat;
	// Outline
	var outlineGo = new GameObject();
	outlineGo.transform.parent = cheeseGo.transform;
	// Any exception while building the outline is swallowed, so the cheese is still returned, just
	// without an outline.
	try {
		outlineGo.AddComponent<MeshRenderer>();
		var meshFilterOutline = outlineGo.AddComponent<MeshFilter>();
		meshFilterOutline.mesh = Outline(input, true, 1f, 0.05f, 0.05f);
		outlineGo.GetComponent<Renderer>().material = matShadow;
	} catch {
	}

	// The cheese is shifted back by the container's offset, so it keeps its input coordinates
	// while the container pivots around the centre.
	container.transform.localPosition = new Vector3(center.x, center.y, 0.5f);
	cheeseGo.transform.localPosition = new Vector3(-center.x, -center.y, -.5f);
	outlineGo.transform.localPosition = Vector3.zero;
	return container;
}

/// <summary>
/// Midpoint of the bounding box, not the area centroid: (0,0),(4,2),(1,3) gives (2,1.5).
/// </summary>
public static Vector2 GetCenter(List<Vector2> input) {
	var xmin = input.Aggregate(input[0].x, (m, v) => Mathf.Min(m, v.x));
	var xmax = input.Aggregate(input[0].x, (m, v) => Mathf.Max(m, v.x));
	var ymin = input.Aggregate(input[0].y, (m, v) => Mathf.Min(m, v.y));
	var ymax = input.Aggregate(input[0].y, (m, v) => Mathf.Max(m, v.y));
	return new Vector2(xmin + (xmax - xmin) / 2, ymin + (ymax - ymin) / 2);
}

/// <summary>
/// Actual cheese creation function
/// </summary>
/// <param name="_input"></param>
/// <param name="hasBottom"></param>
/// <param name="height"></param>
/// <param name="h">thickness</param>
/// <returns></returns>
public static Mesh Cheese(List<Vector2> _input, bool hasBottom, float height, float h) {
	// Triangle indices refer to input order 0..N-1, which is also the layout of the z=0 cap.
	var tri = new Triangulator(_input.ToArray());
	var indices = tri.Triangulate();

	var input = _input.ToList();
	var N = input.Count; // Vertices count
	// The first point is repeated so each side ring gets a seam vertex with its own UV.
	input.Add(input[0]);

	// Layout: [0,N) z=0 cap, [N,2N] z=0 side ring, [2N+1,3N+1] z=height side ring, [3N+2,4N+2)
	// z=height cap. N=4 gives 14 vertices, or 18 with the cap.
	var verticesLength = N * 3 + 2; // duplicate top and sides
	if (hasBottom) verticesLength += N; // add bottom if needed
	var vertices = new Vector3[verticesLength];

	for (var i = 0; i < N; i++) { // add y = 0 vertices
		vertices[i] = new Vector3(input[i].x, input[i].y, 0);
	}

	// Add triangles for the botton
	if (hasBottom) {
		for (var i = 0; i < N; i++) {
			vertices[i + N + N + N + 2] = new Vector3(input[i].x, input[i].y, height);
		}
		var C = indices.Count;
		for (var i = 0; i < C; i += 3) {
			// Reversed winding so this cap faces the opposite way from the z=0 cap.
			indices.Add(indices[i + 2] + N + N + N + 2);
			indices.Add(indices[i + 1] + N + N + N + 2);
			indices.Add(indices[i + 0] + N + N + N + 2);
		}
	}

	// Duplicate top and side vertices
	for (var i = 0; i < N + 1; i++) {
		vertices[i + N] = new Vector3(input[i].x, input[i].y, 0);
		vertices[i + N + N + 1] = new Vector3(input[i].x, input[i].y, height);
		// Index N only writes the seam vertices; no quad starts there.
		if (i == N) break;
		var v1 = i;
		var v2 = i + 1;
		indices.Add(v2 + N + N + 1);
		indices.Add(v2 + N);
		indices.Add(v1 + N);
		indices.Add(v1 + N);
		indices.Add(v1 + N + N + 1);
		indices.Add(v2 + N + N + 1);
	}
	var mesh = new Mesh();
	mesh.vertices = vertices;
	mesh.triangles = indices.ToArray();
	mesh.RecalculateNormals();
	mesh.RecalculateBounds();
	// Set inner normals
	var normals = mesh.normals;
	for (int i = 0; i < N; i++) {
		normals[i] = -Vector3.forward;
	}
	mesh.normals = normals;

	// UV time !!!
	var uvs = new Vector2[verticesLength];
	// Compute side length
	float tileSize = 0; // Sum of all sides
	for (var i = 0; i < N; i++) {
		// vertices[N] equals input[0], so the sum includes the closing edge and gives the full
		// perimeter. A zero perimeter makes factor NaN.
		tileSize += Vector2.Distance(vertices[i], vertices[i + 1]);
	}
	// Perimeter 5 gives 6/5 = 1.2, so the side strip ends at u = 5/4*1.2 = 1.5, a multiple of one
	// half.
	var factor = Mathf.Ceil(tileSize / 2) * 2 / tileSize; // Scale and round to 2, most textures are powers of two !
	float u = 0;
	for (var i = 0; i < N; i++) {
		uvs[i] = new Vector2(-vertices[i].y / 8, vertices[i].x / 8) + new Vector2(1f, 0.25f);
		if (hasBottom) {
			uvs[i + N + N + N + 2] = new Vector2(-vertices[i].y / h, vertices[i].x / h) + new Vector2(1f, 0.25f);
		}
		var d = Vector2.Distance(vertices[i], vertices[i + 1]);

		uvs[i + N] = new Vector2(u / 4 * factor, 0);
		// Side walls use v from 0 to 0.25 of the texture.
		uvs[i + N + N + 1] = new Vector2(u / 4 * factor, 0.25f);
		u += d;
	}

	// Seam vertices get the full u, not 0, so the last quad doesn't run backwards across the
	// texture.
	uvs[N + N] = new Vector2(u / 4 * factor, 0);
	uvs[N + N + N + 1] = new Vector2(u / 4 * factor, 0.25f);

	mesh.uv = uvs;
	return mesh;
}

/// <summary>
/// Actual outline mesh creation function
/// </summary>
/// <param name="input"></param>
/// <param name="hasTop"></param>
/// <param name="height"></param>
/// <param name="offset1">offset before</param>
/// <param name="offset2">offset after</param>
/// <returns></returns>
public static Mesh Outline(List<Vector2> input, bool hasTop = false, float height = 1f, float offset1 = 0.2f, float offset2 = 0.2f) {
	// ContourOffset
	var offsetter = new ClipperLib.ClipperOffset();
	var inputInt = ClipperLib.ClipperConverter.VectorListToPath(input);
	offsetter.AddPath(inputInt, ClipperLib.JoinType.jtSquare, ClipperLib.EndType.etClosedPolygon);
	var solutions = new List<List<ClipperLib.IntPoint>>();
	// The offset distance is scaled into Clipper's integer units.
	offsetter.Execute(ref solutions, offset1 * ClipperLib.ClipperConverter.Scale);

	// Only the first result polygon is used; an empty result throws here.
	var points = ClipperLib.ClipperConverter.PathToVectorList(solutions[0]);
	// Mesh
	var mesh = new Mesh();

	var tri = new Triangulator(points.ToArray());
	var indices = tri.Triangulate();
	var n = points.Count; // Vertices count
	var vertices = new Vector3[n * 2];

	// Vertices
	for (int i = 0; i < n; i++) { // add y = 0 vertices
		// The rings reach offset2 beyond 0 and height at both ends.
		vertices[i] = new Vector3(points[i].x, points[i].y, height + offset2);
		vertices[i + n] = new Vector3(points[i].x, points[i].y, -offset2);
	}

	// Add again triangles for the top
	if (hasTop) {
		// A reversed copy on the second ring caps the other end.
		var C = indices.Count;
		for (var i = 0; i < C; i += 3) {
			indices.Add(indices[i + 2] + n);
			indices.Add(indices[i + 1] + n);
			indices.Add(indices[i + 0] + n);
		}
	}

	// Add triangles for the outline
	for (var i = 0; i < n; i++) {
		var v1 = i;
		// Modulo closes the wall between the last and first points.
		var v2 = (i + 1) % n;
		indices.Add(v1);
		indices.Add(v2);
		indices.Add(v1 + n);
		indices.Add(v2);
		indices.Add(v2 + n);
		indices.Add(v1 + n);
	}
	mesh.vertices = vertices;
	mesh.triangles = indices.ToArray();
	mesh.RecalculateBounds();
	return mesh;
}
}
