// Stand-in for the Unity engine: 2D physics, plain: Rigidbody2D, Collider2D, CircleCollider2D, EdgeCollider2D, PhysicsMaterial2D, Collision2D, ContactPoint2D, Physics2D.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  // Moves by velocity only: no gravity, mass, drag or rotation.
  public class Rigidbody2D : Component {
    public Vector2 velocity;
    public bool isKinematic;
  }

  public class PhysicsMaterial2D : Object { }

  public class Collider2D : Behaviour {
    public bool isTrigger;
    public Vector2 offset;
    public PhysicsMaterial2D sharedMaterial;
    internal virtual bool UnderPointer(Vector2 p) => false;
  }

  public class CircleCollider2D : Collider2D {
    public float radius = 0.5f;
    internal Vector2 Center => transform.TransformPoint(offset);
    // Scaled by the larger of the object's world x and y scale, as in Unity.
    internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
    internal override bool UnderPointer(Vector2 p) => Vector2.Distance(p, Center) <= WorldRadius;
  }

  public class EdgeCollider2D : Collider2D {
    public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
    internal Vector2 World(int i) => transform.TransformPoint(points[i] + offset);
    internal override bool UnderPointer(Vector2 p) {
      for (int i = 0; i + 1 < points.Length; i++) if (Vector2.Distance(Physics2D.Closest(World(i), World(i + 1), p), p) <= 0.1f) return true;
      return false;
    }
  }

  public struct ContactPoint2D {
    public Vector2 normal;
  }

  public class Collision2D {
    public ContactPoint2D[] contacts;
  }

  public static class Physics2D {
    static readonly bool[,] ignored = new bool[32, 32];
    static HashSet<(CircleCollider2D, EdgeCollider2D, int)> touching = new HashSet<(CircleCollider2D, EdgeCollider2D, int)>();

    public static void IgnoreLayerCollision(int a, int b, bool ignore = true) => ignored[a, b] = ignored[b, a] = ignore;

    internal static Vector2 Closest(Vector2 a, Vector2 b, Vector2 p) {
      var d = b - a;
      return a + d * (d.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, d) / d.sqrMagnitude) : 0);
    }

    // Moves every body by velocity*dt, then pushes each circle on a non-kinematic body out of the
    // edge segments it overlaps. A contact begins per segment; the segments a circle newly touches
    // in a step give one OnCollisionEnter2D to both objects, with the sum of their normals (so a
    // corner hit bounces off both walls).
    internal static void StandInStep(float dt) {
      foreach (var b in Object.FindObjectsOfType<Rigidbody2D>()) b.transform.position += (Vector3)(b.velocity * dt);
      var now = new HashSet<(CircleCollider2D, EdgeCollider2D, int)>();
      var sends = new List<(GameObject, Collision2D)>();
      var edges = Object.FindObjectsOfType<EdgeCollider2D>();
      foreach (var c in Object.FindObjectsOfType<CircleCollider2D>()) {
        var body = c.GetComponent<Rigidbody2D>();
        if (!c.enabled || c.isTrigger || body == null || body.isKinematic) continue;
        foreach (var e in edges) {
          if (!e.enabled || e.isTrigger || e.gameObject == c.gameObject || ignored[c.gameObject.layer, e.gameObject.layer]) continue;
          Vector2 start = c.Center, center = start, sum = Vector2.zero, normal = Vector2.zero;
          float r = c.WorldRadius, deepest = -1;
          for (int i = 0; i + 1 < e.points.Length; i++) {
            var q = Closest(e.World(i), e.World(i + 1), center);
            float d = Vector2.Distance(center, q);
            bool was = touching.Contains((c, e, i));
            // A resting contact (within 1e-3 of the radius) goes on touching without a new Enter.
            if (d >= r && !(was && d <= r + 1e-3f)) continue;
            now.Add((c, e, i));
            if (d >= r) continue;
            normal = d > 1e-6f ? (center - q) / d : -body.velocity.normalized;
            center += normal * (r - d);
            if (!was) { sum += normal; if (r - d > deepest) deepest = r - d; }
          }
          c.transform.position += (Vector3)(center - start);
          if (deepest < 0) continue;
          if (sum.sqrMagnitude > 1e-12f) normal = sum.normalized;
          var cp = new ContactPoint2D { normal = normal };
          sends.Add((c.gameObject, new Collision2D { contacts = new[] { cp } }));
          sends.Add((e.gameObject, new Collision2D { contacts = new[] { cp } }));
        }
      }
      touching = now;
      foreach (var (g, col) in sends) if (g) g.StandInSend("OnCollisionEnter2D", col);
    }

    // Each enabled collider under the pointer (through Camera.main) gets OnMouseDown, once per object.
    internal static void StandInPointerDown(Vector3 screenPos) {
      var cam = Camera.main;
      if (cam == null) return;
      Vector2 p = cam.ScreenToWorldPoint(screenPos);
      var hit = new List<GameObject>();
      foreach (var c in Object.FindObjectsOfType<Collider2D>())
        if (c.enabled && c.UnderPointer(p) && !hit.Contains(c.gameObject)) hit.Add(c.gameObject);
      foreach (var g in hit) if (g) g.StandInSend("OnMouseDown");
    }
  }
}
