// Stand-in for the Unity engine: Object (lifetime, Destroy, Instantiate, FindObjectsOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    internal bool destroyed;
    string _name;
    public virtual string name { get => _name; set => _name = value; }
    public override string ToString() => name + " (" + GetType().FullName + ")";

    // A destroyed object compares equal to null and is false, as in Unity.
    static bool Dead(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null ? Dead(b) : b is null && Dead(a));
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);

    internal static readonly List<(Object o, double at)> doomed = new List<(Object, double)>();
    public static void Destroy(Object obj) => Destroy(obj, 0);
    public static void Destroy(Object obj, float t) { if (!Dead(obj)) doomed.Add((obj, Time.now + t)); }
    // The object's root survives a new scene (StandIn.Reset).
    public static void DontDestroyOnLoad(Object obj) {
      var g = obj as GameObject ?? (obj as Component)?.gameObject;
      if (g != null) g.transform.root.gameObject.keep = true;
    }

    // End of frame: destroy what is due (also what OnDestroy destroys meanwhile).
    internal static void DestroyDue() {
      for (int i = 0; i < doomed.Count; i++)
        if (doomed[i].at <= Time.now + 1e-6) { var o = doomed[i].o; doomed.RemoveAt(i--); DestroyNow(o); }
    }

    internal static void DestroyNow(Object o) {
      if (Dead(o)) return;
      if (o is GameObject g) {
        if (g.asset) { Debug.LogError("Destroying assets is not permitted: " + g.name); return; }
        foreach (Transform c in g.transform.children.ToArray()) DestroyNow(c.gameObject);
        foreach (var c in g.components.ToArray()) { (c as MonoBehaviour)?.Teardown(); c.destroyed = true; }
        g.transform.Detach();
        g.destroyed = true;
        GameObject.scene.Remove(g);
      } else if (o is Transform) Debug.LogError("Can't destroy a Transform; destroy its GameObject");
      else if (o is Component c) { (c as MonoBehaviour)?.Teardown(); c.gameObject.components.Remove(c); c.destroyed = true; }
      else o.destroyed = true;
    }

    public static T Instantiate<T>(T original) where T : Object => (T)Clone(original);

    // Copies the whole object: components are MemberwiseClone'd, then their references into the
    // copied hierarchy (fields, arrays and lists, which get their own copy) point at the copies.
    static Object Clone(Object original) {
      if (!(original is GameObject) && !(original is Component)) { var o = (Object)original.MemberwiseClone(); o.name = original.name + "(Clone)"; return o; }
      var src = original as GameObject ?? ((Component)original).gameObject;
      var map = new Dictionary<Object, Object>();
      var made = new List<Component>();
      var root = Copy(src.transform, null, map, made);
      root.gameObject.name = src.name + "(Clone)";
      var st = src.transform;
      root.localPosition = st.position; root.localRotation = st.rotation; root.localScale = st.localScale;
      foreach (var c in made) Remap(c, map);
      root.gameObject.Refresh();
      return map[original];
    }

    static Transform Copy(Transform t, Transform parent, Dictionary<Object, Object> map, List<Component> made) {
      var s = t.gameObject;
      var g = new GameObject(s.name) { layer = s.layer, tag = s.tag, activeSelf = s.activeSelf };
      map[s] = g; map[t] = g.transform;
      var nt = g.transform;
      nt.localPosition = t.localPosition; nt.localRotation = t.localRotation; nt.localScale = t.localScale;
      if (parent != null) { nt.parent_ = parent; parent.children.Add(nt); }
      foreach (var c in s.components) {
        if (c is Transform) continue;
        // MemberwiseClone copies every field, including private fields that are not serialized.
        // Unity's Instantiate copies only serialized fields and leaves the rest at their initial
        // values. Collection fields other than arrays and List<T> stay shared with the original.
        var n = (Component)c.MemberwiseClone();
        n.gameObject = g;
        (n as MonoBehaviour)?.ResetState();
        g.components.Add(n); map[c] = n; made.Add(n);
      }
      foreach (var ch in t.children) Copy(ch, nt, map, made);
      return nt;
    }

    static void Remap(Component c, Dictionary<Object, Object> map) {
      for (var k = c.GetType(); k != typeof(Component) && k != typeof(Behaviour) && k != typeof(MonoBehaviour); k = k.BaseType)
        foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
          var v = f.GetValue(c);
          if (v is Object o) { if (map.TryGetValue(o, out var n)) f.SetValue(c, n); }
          else if (v is Array a) { var b = (Array)a.Clone(); RemapList(b, map); f.SetValue(c, b); }
          else if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
            var b = (IList)Activator.CreateInstance(v.GetType(), l); RemapList(b, map); f.SetValue(c, b);
          }
        }
    }

    static void RemapList(IList l, Dictionary<Object, Object> map) {
      for (int i = 0; i < l.Count; i++) if (l[i] is Object o && map.TryGetValue(o, out var n)) l[i] = n;
    }

    public static T[] FindObjectsOfType<T>() where T : Object {
      var r = new List<T>();
      foreach (var g in GameObject.scene)
        if (g.activeInHierarchy) {
          if (g is T t) r.Add(t);
          foreach (var c in g.components) if (c is T tc) r.Add(tc);
        }
      return r.ToArray();
    }
  }
}
