// The start: builds the scene the game's Main expects (the host's part of a Unity scene) and runs
// its frames; the text device reads commands and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Example {
  public static class Host {
    /// <summary>Builds a fresh scene with Main in it and runs its first frames.</summary>
    public static global::Main Build(string dataPath = null) {
      StandIn.Reset();
      if (dataPath != null) StandIn.dataPath = dataPath;
      var camera = new GameObject("Main Camera").AddComponent<Camera>();
      camera.tag = "MainCamera";
      camera.orthographicSize = 6.655f; // the table (13.31 high) fills the screen
      camera.transform.position = new Vector3(0, 0, -10);

      var uiRoot = new GameObject("UI Root").AddComponent<dfGUIManager>();
      Panel(uiRoot.transform, "Root");
      var overlay = new GameObject("UI Overlay").AddComponent<dfGUIManager>();
      var overlayPanel = Panel(overlay.transform, "Overlay");
      overlayPanel.AddControl<dfLabel>().name = "Overlay Text";

      new GameObject("Table").AddComponent<MeshRenderer>();
      Physics2D.IgnoreLayerCollision(Layer.FLYING, Layer.OBSTACLES); // jumping mice pass over obstacles
      var main = new GameObject("Main").AddComponent<global::Main>();
      Wait(0.5f);
      return main;
    }

    static dfPanel Panel(Transform parent, string name) {
      var go = new GameObject(name);
      go.transform.SetParent(parent, false);
      var panel = go.AddComponent<dfPanel>();
      panel.Size = new Vector2(Screen.width, Screen.height);
      return panel;
    }

    public static void Wait(float seconds) {
      for (var i = 0; i < seconds * 60; i++) StandIn.Frame();
    }

    /// <summary>Shown controls under the screens' root and the overlay, topmost (dialogs) first.</summary>
    public static List<dfControl> Shown() {
      var all = new List<dfControl>();
      foreach (var root in new dfControl[] { global::Main.rootOverlay, global::Main.root })
        all.AddRange(root.GetComponentsInChildren<dfControl>(true).Where(c => c != root && c.IsShown));
      return all.OrderByDescending(Z).ToList();
    }

    static int Z(dfControl c) {
      var z = 0;
      for (var t = c.transform; t != null; t = t.parent) {
        var d = t.GetComponent<dfControl>();
        if (d != null) z = Math.Max(z, d.zindex);
      }
      return z;
    }

    /// <summary>The shown control named NAME, or A/B for a B inside an A.</summary>
    public static dfControl Find(string path) {
      var names = path.Split('/');
      return Shown().FirstOrDefault(c => {
        if (c.name != names[names.Length - 1]) return false;
        var t = c.transform.parent;
        for (var i = names.Length - 2; i >= 0; i--) {
          while (t != null && t.name != names[i]) t = t.parent;
          if (t == null) return false;
          t = t.parent;
        }
        return true;
      });
    }

    public static bool Tap(string path) {
      var control = Find(path);
      if (control == null || !dfGUIManager.Tap(control)) return false;
      Wait(1);
      return true;
    }

    /// <summary>Presses at the first point, moves to the second over half a second, releases.</summary>
    public static void Swipe(Vector2 from, Vector2 to) {
      StandIn.pointer = from;
      StandIn.pointerDown = true;
      StandIn.Frame();
      for (var i = 1; i <= 30; i++) {
        StandIn.pointer = Vector2.Lerp(from, to, i / 30f);
        StandIn.Frame();
      }
      StandIn.pointerDown = false;
      Wait(1);
    }

    public static void Back() {
      StandIn.PressKey(KeyCode.Escape);
      Wait(1);
    }

    public static bool Gui(string label) {
      if (!StandIn.guiButtons.Contains(label)) return false;
      StandIn.PressGuiButton(label);
      Wait(0.5f);
      return true;
    }

    /// <summary>Delivers a Batch offer of one resource, as the Batch service would.</summary>
    public static void Offer(string reference, int quantity, string text) {
      var parameters = new Dictionary<string, string>();
      if (text != "") parameters["Text"] = text;
      Batch.StandIn.Deliver(new Batch.Offer("host-offer", new List<Batch.Resource> { new Batch.Resource(reference, quantity) }, parameters));
      Wait(1);
    }

    static string P(Vector3 world) {
      var s = Camera.main.WorldToScreenPoint(world);
      return string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0})", s.x, s.y);
    }

    // The screen container or dialog a control sits in: the child of the root or of the overlay.
    static Transform Container(dfControl c) {
      var t = c.transform;
      while (t.parent != null && t.parent != global::Main.root.transform && t.parent != global::Main.rootOverlay.transform) t = t.parent;
      return t;
    }

    static string PathOf(dfControl c, Transform container) {
      var path = c.name;
      if (c.transform != container)
        for (var t = c.transform.parent; t != container; t = t.parent) path = t.name + "/" + path;
      return path;
    }

    // How much of a control is seen: its opacity times its parents', 0 when it is off the screen.
    static float Seen(dfControl c) {
      var at = Vector3.zero;
      var opacity = 1f;
      for (var t = c.transform; t != null; t = t.parent) {
        var d = t.GetComponent<dfControl>();
        if (d == null) continue;
        opacity *= d.Opacity;
        at += d.RelativePosition;
      }
      var off = at.x >= Screen.width || at.x + c.Width < 0 || at.y >= Screen.height || at.y + c.Height < 0;
      return off ? 0 : opacity;
    }

    /// <summary>What the screen shows: the screen, its dialogs, its controls, and in a level the slab and the mice.</summary>
    public static string Describe() {
      var sb = new StringBuilder();
      var screen = global::Main.sm.currentScreen;
      sb.AppendLine("screen: " + (screen == null ? "none" : screen.containerName));
      Transform last = null;
      foreach (var c in Shown()) {
        var seen = Seen(c);
        if (seen <= 0) continue;
        string what = null;
        if (c is dfLabel l) what = "\"" + l.Text + "\"";
        else if (c is dfButton b) what = "[" + b.Text + "]";
        else if (c is dfSprite s && !string.IsNullOrEmpty(s.SpriteName)) what = "<" + s.SpriteName + ">";
        else if (c is dfProgressBar p) what = p.Value.ToString("0.00", CultureInfo.InvariantCulture);
        if (what == null) continue;
        if (seen < 0.5f) what += " (dim)";
        if (c == global::Main.overlayText) { sb.AppendLine("  overlay " + what); continue; }
        var container = Container(c);
        if (container != last && (screen == null || container != screen.container.transform))
          sb.AppendLine("dialog: " + container.name.Replace("(Clone)", ""));
        last = container;
        sb.AppendLine("  " + PathOf(c, container) + " " + what);
      }
      foreach (var label in StandIn.guiButtons) sb.AppendLine("  gui [" + label + "]");
      foreach (var finger in UnityEngine.Object.FindObjectsOfType<FollowTarget>())
        if (finger.name.StartsWith("finger") && finger.target) sb.AppendLine("  finger points at " + finger.target.name.Replace("(Clone)", ""));
      if (Camera.main != null && Camera.main.enabled) {
        foreach (var edge in UnityEngine.Object.FindObjectsOfType<EdgeCollider2D>()) {
          var kind = edge.gameObject.layer == Layer.OBSTACLES ? "obstacle" : edge.GetComponent<MeshFilter>() != null ? "slab" : null;
          if (kind == null) continue;
          var pts = edge.points; // corners only: points on a straight run are left out
          var corners = pts.Where((p, i) => i == 0 || i == pts.Length - 1 || Mathf.Abs((p.x - pts[i - 1].x) * (pts[i + 1].y - p.y) - (p.y - pts[i - 1].y) * (pts[i + 1].x - p.x)) > 1e-4f);
          sb.AppendLine(kind + ": " + string.Join(" ", corners.Select(p => P(edge.transform.TransformPoint(p)))));
        }
        foreach (var mouse in UnityEngine.Object.FindObjectsOfType<Mouse>())
          sb.AppendLine(mouse.name.Replace("(Clone)", "") + " at " + P(mouse.transform.position));
      }
      return sb.ToString();
    }

    const string usage = "commands: tap NAME, swipe X1 Y1 X2 Y2, back, gui LABEL, offer REFERENCE QUANTITY [TEXT], wait SECONDS, quit";

    // The numbers of a command's argument, or null unless there are count of them.
    static float[] Numbers(string arg, int count) {
      var n = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)
        .Select(a => float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : float.NaN).ToArray();
      return n.Length == count && !n.Any(float.IsNaN) ? n : null;
    }

    /// <summary>Runs the text device: one command a line, the screen printed after each.</summary>
    public static void Run(TextReader input, TextWriter output) {
      output.Write(Describe());
      string line;
      while (!StandIn.quit && (line = input.ReadLine()) != null) {
        var words = line.Trim().Split(' ', 2);
        var arg = words.Length > 1 ? words[1] : "";
        string refused = null;
        switch (words[0]) {
          case "tap": if (!Tap(arg)) refused = "no shown control " + arg; break;
          case "swipe":
            var n = Numbers(arg, 4);
            if (n == null) refused = usage; else Swipe(new Vector2(n[0], n[1]), new Vector2(n[2], n[3]));
            break;
          case "back": Back(); break;
          case "gui": if (!Gui(arg)) refused = "no gui button " + arg; break;
          case "offer":
            var o = arg.Split(' ', 3);
            if (o.Length < 2 || !int.TryParse(o[1], out var quantity)) refused = usage; else Offer(o[0], quantity, o.Length > 2 ? o[2] : "");
            break;
          case "wait":
            var w = Numbers(arg, 1);
            if (w == null) refused = usage; else Wait(w[0]);
            break;
          case "quit": return;
          case "": continue;
          default: refused = usage; break;
        }
        output.Write(refused != null ? refused + "\n" : StandIn.quit ? "the game quit\n" : Describe());
      }
    }
  }
}
