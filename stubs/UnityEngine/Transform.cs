// Stand-in for the Unity engine: Transform (hierarchy, local and world TRS composed through parents).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class Transform : Component, IEnumerable {
    internal Transform parent_;
    internal readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Transform parent { get => parent_; set => SetParent(value, true); }
    public void SetParent(Transform p, bool worldPositionStays) {
      Vector3 wp = position, ws = lossyScale;
      Quaternion wr = rotation;
      Detach();
      parent_ = p;
      p?.children.Add(this);
      if (worldPositionStays) {
        position = wp; rotation = wr;
        localScale = p is null ? ws : Div(ws, p.lossyScale);
      }
      gameObject.Refresh();
    }
    internal void Detach() { parent_?.children.Remove(this); parent_ = null; }

    // world = parent.rotation * (parent.lossyScale ⊙ local) + parent.position
    public Vector3 position { get => parent_ is null ? localPosition : parent_.TransformPoint(localPosition); set => localPosition = parent_ is null ? value : parent_.InverseTransformPoint(value); }
    public Quaternion rotation { get => parent_ is null ? localRotation : parent_.rotation * localRotation; set => localRotation = parent_ is null ? value : Quaternion.Inverse(parent_.rotation) * value; }
    public Vector3 lossyScale => parent_ is null ? localScale : Vector3.Scale(parent_.lossyScale, localScale);

    public Vector3 TransformPoint(Vector3 p) => rotation * Vector3.Scale(lossyScale, p) + position;
    public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);
    static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

    public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

    public Transform root => parent_ is null ? this : parent_.root;
    public int childCount => children.Count;
    /// <summary>
    /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity throws
    /// its own "Transform child out of bounds" error.
    /// </summary>
    public Transform GetChild(int i) => children[i];
    // A path "a/b" goes down one child name per step; inactive children count.
    public Transform Find(string path) {
      var t = this;
      foreach (var n in path.Split('/')) { t = t.children.Find(c => c.name == n); if (t is null) return null; }
      return t;
    }
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
  }
}
