// Stand-in for the Unity engine: GameObject, Component, Behaviour (the scene and its components).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public sealed class GameObject : Object {
    // Every live object, in creation order; prefab assets are not in it.
    internal static readonly List<GameObject> scene = new List<GameObject>();
    internal static bool building; // set while Resources builds a prefab asset
    internal readonly bool asset;
    internal bool keep; // kept across StandIn.Reset (DontDestroyOnLoad)
    internal bool live; // active in the scene as last seen by Refresh
    internal readonly List<Component> components = new List<Component>();
    public Transform transform { get; }
    public int layer { get; set; }
    public string tag { get; set; } = "Untagged";
    public bool activeSelf { get; internal set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent_ is null || transform.parent_.gameObject.activeInHierarchy);

    public GameObject() : this("New Game Object") { }
    public GameObject(string name, params Type[] components) {
      this.name = name;
      asset = building;
      transform = new Transform { gameObject = this };
      this.components.Add(transform);
      if (!asset) { scene.Add(this); live = true; }
      foreach (var t in components) AddComponent(t);
    }
    public GameObject gameObject => this;

    public static GameObject Find(string name) => scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type) {
      var c = (Component)Activator.CreateInstance(type, true);
      c.gameObject = this;
      components.Add(c);
      (c as MonoBehaviour)?.Sync();
      return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).OfType<T>().ToArray();

    // Components of this object and its descendants, depth first, skipping inactive objects unless asked.
    IEnumerable<object> Tree(bool inactive) {
      if (!inactive && !activeInHierarchy) yield break;
      foreach (var c in components) yield return c;
      foreach (var t in transform.children.ToArray())
        foreach (var c in t.gameObject.Tree(inactive)) yield return c;
    }

    public void SetActive(bool value) {
      if (activeSelf == value) return;
      activeSelf = value;
      Refresh();
    }

    // Brings the subtree's scripts in line with its activity (Awake, OnEnable, OnDisable).
    internal void Refresh() {
      if (asset || destroyed) return;
      live = activeInHierarchy;
      foreach (var c in components.ToArray()) if (c is MonoBehaviour b) { b.Sync(); if (!live) b.StopAllCoroutines(); }
      foreach (var t in transform.children.ToArray()) t.gameObject.Refresh();
    }

    // Calls the message on each enabled script of this object (arg passed if the method takes one).
    internal void StandInSend(string message, object arg = null) {
      foreach (var c in components.ToArray()) if (c is MonoBehaviour b && b.running) b.Send(message, arg);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public string tag { set => gameObject.tag = value; }
    public bool CompareTag(string t) => gameObject.tag == t;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
  }

  public class Behaviour : Component {
    bool _enabled = true;
    public bool enabled {
      get => _enabled;
      set { if (_enabled == value) return; _enabled = value; (this as MonoBehaviour)?.Sync(); }
    }
  }
}
