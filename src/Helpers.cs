/*
 * Configures GUI controls from the game's configuration once it loads, and adds small Transform
 * and comparison extension helpers. ConfigPosition and GUIConfig each wait for the configuration
 * through onSuccess, find sections under "game.", and pass each one to RectConfig. RectConfig
 * applies flags, z-order, anchor and size first, and only then the position, because right and
 * bottom offsets use the control's new width and height together with the size from getParentSize.
 * The Transform helpers replace one coordinate of the world or local position and keep the other
 * two.
 */
using com.beltelor.LORVARELLib.Configuration.predefined;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

public static class Helpers {
  /// <summary>
  /// The section read is "game." plus name, so "score" reads "game.score"; a missing section leaves
  /// the control unchanged.
  /// </summary>
  public static void ConfigPosition(string name, dfControl control) {
    com.beltelor.LORVARELGame.LORVARELGame.instance.configuration.onSuccess(cfg => {
        var subcfgOpt = cfg.underlying.optSubConfig("game." + name);
        subcfgOpt.each(subcfg => {
            RectConfig(control, subcfg);
          });
      });
  }

  /// <summary>
  /// Every key is optional, and a missing key keeps the current value. Size is set before position
  /// on purpose: with a parent 800 wide, width 100 and right 20, left becomes 800 - 100 - 20 = 680.
  /// If both left and right are given, right wins because it is applied later; bottom wins over top
  /// in the same way.
  /// </summary>
  private static void RectConfig(dfControl control, com.beltelor.LORVARELLib.Configuration.IConfig subcfg) {
    subcfg.optBool("interactive").each(a => control.IsInteractive = a);
    subcfg.optBool("enabled").each(a => control.IsEnabled = a);
    subcfg.optBool("visible").each(a => control.IsVisible = a);
    subcfg.optBool("can-focus").each(a => control.CanFocus = a);
    subcfg.optBool("auto-focus").each(a => control.AutoFocus = a);
    subcfg.optBool("clip-children").each(a => control.ClipChildren = a);
    
    subcfg.optInt("zindex").each(a => control.zindex = a);
    
    subcfg.optString("anchor").each(s => AnchorConfig(control, s));
    
    subcfg.optInt("width").each(a => control.Width = a);
    subcfg.optInt("height").each(a => control.Height = a);
    
    var parentSize = getParentSize(control);
   
    // Starting from the current position means an axis with no offset keeps its value.
    var left = control.RelativePosition.x;
    var top = control.RelativePosition.y;
    
    subcfg.optInt("left").each(a => { left = a; });
    subcfg.optInt("top").each(a => { top = a; });
    subcfg.optInt("right").each(a => { left = parentSize.x - control.Width - a; });
    subcfg.optInt("bottom").each(a => { top = parentSize.y - control.Height - a; });
    
    control.RelativePosition = new Vector3(left, top);
  }

  /// <summary>
  /// Tokens are split on '|', matched without regard to case and OR'd together, so "Top|left" gives
  /// Top and Left. Unknown tokens are ignored, and "none" adds nothing. The result replaces the
  /// control's anchor rather than adding to it.
  /// </summary>
  private static void AnchorConfig(dfControl control, string anchor) {
    var a = anchor.Split('|');
    var anchorStyle = dfAnchorStyle.None;

    for (var i = 0; i < a.Length; i++) {
      var s = a[i];
      switch (s.ToLower())
      {
        case "top":
          anchorStyle |= dfAnchorStyle.Top;
          break;
        case "bottom":
          anchorStyle |= dfAnchorStyle.Bottom;
          break;
        case "left":
          anchorStyle |= dfAnchorStyle.Left;
          break;
        case "right":
          anchorStyle |= dfAnchorStyle.Right;
          break;
        case "all":
          anchorStyle |= dfAnchorStyle.All;
          break;
        case "centerhorizontal":
          anchorStyle |= dfAnchorStyle.CenterHorizontal;
          break;
        case "centervertical":
          anchorStyle |= dfAnchorStyle.CenterVertical;
          break;
        case "proportional":
          anchorStyle |= dfAnchorStyle.Proportional;
          break;
        case "none":
          anchorStyle |= dfAnchorStyle.None;
          break;
      }
    }
    control.Anchor = anchorStyle;
  }

  /// <summary>
  /// A control with no parent is measured against the screen size reported by its manager.
  /// </summary>
  public static Vector2 getParentSize(dfControl owner) {
    var parent = owner.Parent;
    if (parent != null) return parent.Size;
    return owner.GetManager().GetScreenSize();
  }

  public static void SetX(this Transform transform, float x) {
    transform.position = new Vector3(x, transform.position.y, transform.position.z);
  }

  public static void SetY(this Transform transform, float y) {
    transform.position = new Vector3(transform.position.x, y, transform.position.z);
  }

  public static void SetZ(this Transform transform, float z) {
    transform.position = new Vector3(transform.position.x, transform.position.y, z);
  }

  public static void SetLocalX(this Transform transform, float x) {
    transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
  }

  public static void SetLocalY(this Transform transform, float y) {
    transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
  }

  public static void SetLocalZ(this Transform transform, float z) {
    transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
  }

  /// <summary>
  /// The error is only logged, and null is still returned, so callers must check the result.
  /// </summary>
  public static Transform FindSafe(this Transform t, string name) {
    Transform result = t.Find(name);
    if (result == null) {
      Debug.LogError("Expected to find child object '" + name + "' in '" + t.name + "' but found none");
    }
    return result;
  }

  /// <summary>
  /// For example, 5.Clamp(0, 3) gives 3 and -1.Clamp(0, 3) gives 0. The min check comes first, so
  /// it wins when min is greater than max.
  /// </summary>
  public static T Clamp<T>(this T val, T min, T max) where T : System.IComparable<T> {
    if (val.CompareTo(min) < 0) return min;
    else if (val.CompareTo(max) > 0) return max;
    else return val;
  }
  
  /// <summary>
  /// Each "game.GUI" entry needs a "path" and a "rect" section. An entry whose path finds no
  /// control is skipped.
  /// </summary>
  public static void GUIConfig(dfControl root) {
    // Entries are applied in list order, so a later entry for the same control overrides an
    // earlier one.
    com.beltelor.LORVARELGame.LORVARELGame.instance.configuration.onSuccess(cfg => {
      var subcfgOpt = cfg.underlying.optSubConfigList("game.GUI");
      subcfgOpt.each(c => {
        for (var i = 0; i < c.Count; i++) {
          var subconfig = c[i];
          var path = subconfig.getString("path");
          var control = GetControlByPath(root, path);
          if (control == null) continue;
          var rect = subconfig.getSubConfig("rect");
          RectConfig(control, rect);
        }
      });
    });
  }

  /// <summary>
  /// The dot-separated names are resolved one level at a time: "Panel.Button" finds Panel under
  /// root, then Button under Panel. It returns null as soon as one step fails.
  /// </summary>
  private static dfControl GetControlByPath(dfControl root, string path) {
    var split = path.Split('.');
    for (var i = 0; i < split.Length; i++) {
      root = root.Find(split[i]);
      if (root == null) return null;
    }
    return root;
  }
}
