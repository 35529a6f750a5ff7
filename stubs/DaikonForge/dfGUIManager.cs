// Stand-in for the Daikon Forge GUI: dfGUIManager (managers, screen size, modal stack) and Tap, the stand-in's own touch.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class dfGUIManager : MonoBehaviour {
  static readonly List<dfControl> modals = new List<dfControl>();
  // A render setting: kept, no effect here.
  public bool MergeMaterials = true;

  public static IEnumerable<dfGUIManager> ActiveManagers { get { return FindObjectsOfType<dfGUIManager>().Where(m => m.enabled); } }

  public Vector2 GetScreenSize() { return new Vector2(Screen.width, Screen.height); }

  public static void PushModal(dfControl control) { modals.Add(control); }

  public static void PopModal() { if (GetModalControl() != null) modals.RemoveAt(modals.Count - 1); }

  // Destroyed modals (e.g. after a scene reset) no longer count.
  public static dfControl GetModalControl() {
    modals.RemoveAll(m => m == null);
    return modals.Count > 0 ? modals[modals.Count - 1] : null;
  }

  // A touch on c: delivered (Click raised on c only) if c is shown, enabled, interactive and inside the top modal, if any.
  public static bool Tap(dfControl c) {
    if (c == null || !c.gameObject.activeInHierarchy || !c.IsInteractive || !c.Chain(true)) return false;
    var modal = GetModalControl();
    if (modal != null) {
      var t = c.transform;
      while (t != null && t != modal.transform) t = t.parent;
      if (t == null) return false;
    }
    c.RaiseClick();
    return true;
  }
}
