// Stand-in for the Daikon Forge GUI: dfControl (base of every control), anchors, pivots, event delegates and args. No rendering.
using System.Runtime.CompilerServices;
using UnityEngine;

[System.Flags]
public enum dfAnchorStyle { None = 0, Top = 1, Bottom = 2, Left = 4, Right = 8, All = 15, CenterHorizontal = 64, CenterVertical = 128, Proportional = 256 }

public enum dfPivotPoint { MiddleCenter }

public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);
public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

public class dfMouseEventArgs { }

public class dfControl : MonoBehaviour {
  // Handlers live outside the instance's fields, so a copy made by Instantiate starts with none.
  class Handlers { public MouseEventHandler click; public PropertyChangedEventHandler<Vector2> sizeChanged; }
  static readonly ConditionalWeakTable<dfControl, Handlers> handlers = new ConditionalWeakTable<dfControl, Handlers>();
  Handlers H => handlers.GetOrCreateValue(this);
  public event MouseEventHandler Click { add { H.click += value; } remove { H.click -= value; } }
  public event PropertyChangedEventHandler<Vector2> SizeChanged { add { H.sizeChanged += value; } remove { H.sizeChanged -= value; } }
  internal void RaiseClick() { H.click?.Invoke(this, new dfMouseEventArgs()); }

  public bool IsVisible = true, IsEnabled = true, IsInteractive = true, CanFocus, AutoFocus, ClipChildren;
  public int zindex, ZOrder;
  public float Opacity = 1;
  public dfAnchorStyle Anchor = dfAnchorStyle.Top | dfAnchorStyle.Left;
  public dfPivotPoint Pivot;
  // Pixels from the parent's top-left corner, y down.
  public Vector3 RelativePosition;
  // The same with y up, as Daikon Forge's Position.
  public Vector3 Position {
    get { return new Vector3(RelativePosition.x, -RelativePosition.y, RelativePosition.z); }
    set { RelativePosition = new Vector3(value.x, -value.y, value.z); }
  }

  Vector2 size;
  public Vector2 Size {
    get { return size; }
    set {
      if (value == size) return;
      var old = size;
      size = value;
      Layout(old);
      H.sizeChanged?.Invoke(this, value);
    }
  }
  public float Width { get { return size.x; } set { Size = new Vector2(value, size.y); } }
  public float Height { get { return size.y; } set { Size = new Vector2(size.x, value); } }

  public void OnSizeChanged() { H.sizeChanged?.Invoke(this, size); }

  // Anchored children follow a resize: both edges stretch, one far edge or a centre moves, proportional scales.
  // An axis whose old size was zero (not laid out yet) moves nothing.
  void Layout(Vector2 old) {
    for (int i = 0; i < transform.childCount; i++) {
      var c = transform.GetChild(i).GetComponent<dfControl>();
      if (c == null) continue;
      var p = c.RelativePosition;
      var s = c.size;
      Axis(c.Anchor, dfAnchorStyle.Left, dfAnchorStyle.Right, dfAnchorStyle.CenterHorizontal, old.x, size.x, ref p.x, ref s.x);
      Axis(c.Anchor, dfAnchorStyle.Top, dfAnchorStyle.Bottom, dfAnchorStyle.CenterVertical, old.y, size.y, ref p.y, ref s.y);
      c.RelativePosition = p;
      c.Size = s;
    }
  }

  static void Axis(dfAnchorStyle a, dfAnchorStyle lo, dfAnchorStyle hi, dfAnchorStyle mid, float old, float now, ref float p, ref float s) {
    if (old <= 0) return;
    if ((a & dfAnchorStyle.Proportional) != 0) { p *= now / old; s *= now / old; }
    else if ((a & lo) != 0 && (a & hi) != 0) s += now - old;
    else if ((a & hi) != 0) p += now - old;
    else if ((a & mid) != 0) p += (now - old) / 2;
  }

  public dfControl Parent { get { return transform.parent != null ? transform.parent.GetComponent<dfControl>() : null; } }

  public dfGUIManager GetManager() {
    for (var t = transform; t != null; t = t.parent) {
      var m = t.GetComponent<dfGUIManager>();
      if (m != null) return m;
    }
    return null;
  }

  public dfControl Find(string name) { return Find<dfControl>(name); }

  // Depth first through the descendants (not this control); the first named one of type T.
  public T Find<T>(string name) where T : dfControl { return Search<T>(transform, name); }

  static T Search<T>(Transform t, string name) where T : dfControl {
    for (int i = 0; i < t.childCount; i++) {
      var c = t.GetChild(i);
      var r = c.gameObject.name == name ? c.GetComponent<T>() : null;
      if (r != null) return r;
      r = Search<T>(c, name);
      if (r != null) return r;
    }
    return null;
  }

  public void AddControl(dfControl child) { child.transform.parent = transform; }

  public T AddControl<T>() where T : dfControl {
    var go = new GameObject(typeof(T).Name);
    go.transform.parent = transform;
    return go.AddComponent<T>();
  }

  // For the host: object active, and this and every dfControl above enabled and visible (and any manager above enabled).
  public bool IsShown { get { return gameObject.activeInHierarchy && Chain(false); } }

  internal bool Chain(bool tap) {
    for (var t = transform; t != null; t = t.parent) {
      var c = t.GetComponent<dfControl>();
      if (c != null && !(c.enabled && c.IsVisible && (!tap || c.IsEnabled))) return false;
      var m = t.GetComponent<dfGUIManager>();
      if (m != null && !m.enabled) return false;
    }
    return true;
  }
}
