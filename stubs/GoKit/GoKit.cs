// Stand-in for GoKit tweens: Go, GoTween, GoTweenConfig, GoSpline, GoEaseType, GoLookAtType and the scaleFrom extension.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, CubicIn }

public enum GoLookAtType { None }

public static class Go {
  public static GoEaseType defaultEaseType = GoEaseType.Linear;
  static readonly List<GoTween> tweens = new List<GoTween>();
  static GoKitDriver driver;

  public static GoTween to(object target, float duration, GoTweenConfig config) {
    if (!driver) {
      // A lost driver means the scene was reset: its tweens go with it.
      tweens.Clear();
      var go = new GameObject("GoKit");
      UnityEngine.Object.DontDestroyOnLoad(go);
      driver = go.AddComponent<GoKitDriver>();
    }
    var tween = new GoTween(target, duration, config);
    tweens.Add(tween);
    return tween;
  }

  public static void killAllTweensWithTarget(object target) { tweens.RemoveAll(t => t.target == target); }

  internal static void Step(float dt) {
    foreach (var t in tweens.ToArray()) {
      if (!tweens.Contains(t)) continue;
      if (t.target is UnityEngine.Object o && !o) tweens.Remove(t);
      else if (t.Step(dt)) { tweens.Remove(t); t.Complete(); }
    }
  }
}

sealed class GoKitDriver : MonoBehaviour {
  void Update() { Go.Step(Time.deltaTime); }
}

public class GoSpline {
  readonly Vector3[] nodes;
  public GoSpline(Vector3[] nodes) { this.nodes = nodes; }

  // Straight lines through the nodes; t is the fraction of the whole length.
  internal Vector3 getPointOnPath(float t) {
    // Here the path is only straight segments between nodes, whereas real GoKit fits a curve
    // through more than two nodes unless straight lines are asked for, so in-between positions
    // differ from it.
    float d = 0;
    for (int i = 0; i + 1 < nodes.Length; i++) d += Vector3.Distance(nodes[i], nodes[i + 1]);
    d *= t;
    for (int i = 0; i + 1 < nodes.Length; i++) {
      float l = Vector3.Distance(nodes[i], nodes[i + 1]);
      if (d <= l || i + 2 == nodes.Length) return l > 0 ? Vector3.LerpUnclamped(nodes[i], nodes[i + 1], d / l) : nodes[i + 1];
      d -= l;
    }
    return nodes[0];
  }
}

public class GoTweenConfig {
  internal class Prop { public string name; public object end, start, to; public bool relative, from; public GoSpline path; public MemberInfo member; }
  internal readonly List<Prop> props = new List<Prop>();
  internal float delay;
  internal GoEaseType easeType = Go.defaultEaseType;
  internal Action<AbstractGoTween> complete;

  internal GoTweenConfig Add(string name, object end, bool relative, bool from = false, GoSpline path = null) {
    props.Add(new Prop { name = name, end = end, relative = relative, from = from, path = path });
    return this;
  }

  public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
  public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
  public GoTweenConfig position(Vector3 endValue, bool isRelative = false) { return Add("position", endValue, isRelative); }
  public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false) { return Add("localRotation", endValue, isRelative); }
  public GoTweenConfig scale(float endValue, bool isRelative = false) { return scale(new Vector3(endValue, endValue, endValue), isRelative); }
  public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) { return Add("localScale", endValue, isRelative); }
  public GoTweenConfig positionPath(GoSpline path, bool isRelative = false, GoLookAtType lookAtType = GoLookAtType.None, Transform lookTarget = null) {
    return Add("position", null, isRelative, false, path);
  }
  public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
  public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
  public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { complete += onComplete; return this; }
}

public abstract class AbstractGoTween {
  internal Action<AbstractGoTween> completeHandler;
  public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) { completeHandler += onComplete; }
}

public class GoTween : AbstractGoTween {
  const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
  internal readonly object target;
  readonly float duration;
  readonly GoTweenConfig config;
  float elapsed;
  bool started;

  internal GoTween(object target, float duration, GoTweenConfig config) { this.target = target; this.duration = duration; this.config = config; }

  object Get(GoTweenConfig.Prop p) { return p.member is PropertyInfo pi ? pi.GetValue(target) : ((FieldInfo)p.member).GetValue(target); }

  void Set(GoTweenConfig.Prop p, object v) {
    if (p.member is PropertyInfo pi) pi.SetValue(target, v);
    else ((FieldInfo)p.member).SetValue(target, v);
  }

  static object Sum(object a, object b) {
    if (a is float f) return f + (float)b;
    if (a is Vector3 v) return v + (Vector3)b;
    return (Quaternion)a * (Quaternion)b;
  }

  static object Lerp(object a, object b, float t) {
    if (a is float f) return f + ((float)b - f) * t;
    if (a is Vector3 v) return Vector3.LerpUnclamped(v, (Vector3)b, t);
    return Quaternion.SlerpUnclamped((Quaternion)a, (Quaternion)b, t);
  }

  // Advances by dt of scaled time; true once finished. Start values are read when the delay is over.
  internal bool Step(float dt) {
    elapsed += dt;
    if (elapsed < config.delay) return false;
    if (!started) {
      started = true;
      foreach (var p in config.props) {
        var type = target.GetType();
        p.member = (MemberInfo)type.GetProperty(p.name, Flags) ?? type.GetField(p.name, Flags);
        var now = Get(p);
        if (p.path != null) p.start = p.relative ? now : Vector3.zero;
        else if (p.from) { p.start = p.relative ? Sum(now, p.end) : p.end; p.to = now; }
        else { p.start = now; p.to = p.relative ? Sum(now, p.end) : p.end; }
      }
    }
    float t = duration > 0 ? Mathf.Clamp01((elapsed - config.delay) / duration) : 1;
    float e = config.easeType == GoEaseType.CubicIn ? t * t * t : t;
    foreach (var p in config.props) Set(p, p.path != null ? (object)((Vector3)p.start + p.path.getPointOnPath(e)) : Lerp(p.start, p.to, e));
    return t >= 1;
  }

  internal void Complete() {
    config.complete?.Invoke(this);
    completeHandler?.Invoke(this);
  }
}

public static class GoKitTweenExtensions {
  // Tweens the scale from endValue (or current + endValue if relative) back to the current scale.
  public static GoTween scaleFrom(this Transform self, float duration, Vector3 endValue, bool isRelative = false) {
    return Go.to(self, duration, new GoTweenConfig().Add("localScale", endValue, isRelative, true));
  }
}
