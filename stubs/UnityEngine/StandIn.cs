// Stand-in for the Unity engine: StandIn, the host's control of the engine (frames, input, paths).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
  public static class StandIn {
    public const float frameTime = 1f / 60;
    public static Vector3 pointer;      // screen pixels, origin bottom-left
    public static bool pointerDown;     // button held
    public static RuntimePlatform platform = RuntimePlatform.Android;
    public static bool quit;
    public static List<string> openedUrls = new List<string>();
    public static List<string> guiButtons = new List<string>();
    public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    public static string resourcesPath { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");
    // The folder of the PlayerPrefs file (reloaded when this changes).
    public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

    static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
    static bool wasDown;
    static double fixedAcc;

    public static void PressKey(KeyCode key) => keys.Add(key);
    public static void PressGuiButton(string label) => GUI.press = label;

    // One frame of 1/60 s real time.
    public static void Frame() {
      Time.frameCount++;
      Time.unscaledDelta = frameTime; Time.unscaled += frameTime;
      Time.delta = frameTime * Time.timeScale; Time.now += Time.delta;
      Input.keysDown = new HashSet<KeyCode>(keys); keys.Clear();
      Input.down = pointerDown && !wasDown; wasDown = pointerDown;
      WWW.CompleteAll();
      // Fixed steps of 0.02 s while the scaled accumulator allows.
      for (fixedAcc += Time.delta; fixedAcc >= Time.fixedDeltaTime - 1e-7; fixedAcc -= Time.fixedDeltaTime) {
        Time.fixedNow += Time.fixedDeltaTime;
        Time.inFixed = true;
        try {
          MonoBehaviour.Broadcast("FixedUpdate");
          Coroutine.Run(true);
          Physics2D.StandInStep(Time.fixedDeltaTime);
        } finally { Time.inFixed = false; }
      }
      if (Input.down) Physics2D.StandInPointerDown(pointer);
      MonoBehaviour.Broadcast("Update");
      Coroutine.Run(false);
      MonoBehaviour.Broadcast("LateUpdate");
      guiButtons.Clear(); GUI.enabled = true;
      MonoBehaviour.Broadcast("OnGUI");
      Object.DestroyDue();
    }

    // A new scene, as a scene load: every object but those kept by DontDestroyOnLoad destroyed now, time, input
    // and GUI reset; pending requests and prefs go on.
    public static void Reset() {
      foreach (var g in GameObject.scene.ToArray()) if (g.transform.parent_ is null && !g.keep) Object.DestroyNow(g);
      foreach (var d in Object.doomed.ToArray()) Object.DestroyNow(d.o);
      Object.doomed.Clear(); Coroutine.all.RemoveAll(c => c.owner.destroyed);
      foreach (var c in Coroutine.all) c.Rebase(Time.now);
      Time.Reset(); fixedAcc = 0;
      keys.Clear(); Input.keysDown.Clear(); Input.down = wasDown = pointerDown = false; pointer = Vector3.zero;
      GUI.press = null; GUI.enabled = true; guiButtons.Clear();
      quit = false; openedUrls.Clear();
    }
  }
}
