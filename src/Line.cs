/*
 * Draws a polyline as a mesh with one quad per segment, each widened by width on both sides. Start
 * creates the mesh and renderer, so it must run before Clear or SetPath.
 */
using System.Collections.Generic;
using UnityEngine;

public class Line : MonoBehaviour {
  private Mesh mesh;
  public float width = 0.1f;

  void Start() {
    mesh = new Mesh();
    gameObject.AddComponent(typeof(MeshRenderer));
    MeshFilter filter = gameObject.AddComponent<MeshFilter>();
    filter.mesh = mesh;
    GetComponent<Renderer>().material = Resources.Load<Material>("line");
  }

  void Clear() {
    mesh.Clear();
  }

  void SetPath(List<Vector2> path) {
    int segments = path.Count - 1;
    // A path with fewer than two points leaves an empty mesh.
    if (segments < 1) {
      Clear();
      return;
    }
    // Each segment gets its own four vertices, so joints between segments are not joined up.
    Vector3[] verteces = new Vector3[segments * 4];
    for (int i = 0; i < segments; ++i) {
      Vector2 a = path[i + 1] - path[i];
      // This is the segment direction rotated by 90 degrees and scaled to width, so the drawn line
      // is 2 * width thick.
      Vector2 w = new Vector2(-a.y, a.x).normalized * width;
      verteces[i*4] = path[i] + w;
      verteces[i*4 + 1] = path[i] - w;
      verteces[i*4 + 2] = path[i+1] - w;
      verteces[i*4 + 3] = path[i+1] + w;
    }
    int[] tris = new int[segments*2*3];
    for (int i = 0; i < segments; ++i) {
      // Two clockwise triangles a quad, Unity's front face.
      tris[i*6+0] = i*4;
      tris[i*6+1] = i*4 + 2;
      tris[i*6+2] = i*4 + 1;
      tris[i*6+3] = i*4;
      tris[i*6+4] = i*4 + 3;
      tris[i*6+5] = i*4 + 2;
    }
    mesh.Clear();
    mesh.vertices = verteces;
    mesh.triangles = tris;
    mesh.RecalculateNormals();
    mesh.RecalculateBounds();
  }

  void Update() {
  }
}
