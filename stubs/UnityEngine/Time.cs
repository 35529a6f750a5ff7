// Stand-in for the Unity engine: Time, Input, KeyCode, Screen, GUI, Debug.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public static class Time {
    internal static double now, fixedNow, unscaled; // scaled time, fixed-step time, unscaled time
    internal static float delta, unscaledDelta;
    internal static bool inFixed; // during FixedUpdate, time and deltaTime are the fixed ones
    public static float time => (float)(inFixed ? fixedNow : now);
    public static float deltaTime => inFixed ? fixedDeltaTime : delta;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float timeScale { get; set; } = 1;
    public static float unscaledDeltaTime => unscaledDelta;
    public static float realtimeSinceStartup => (float)unscaled;
    public static int frameCount { get; internal set; }
    internal static void Reset() { now = fixedNow = unscaled = 0; delta = unscaledDelta = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; inFixed = false; }
  }

  public enum KeyCode { Escape = 27 }

  public static class Input {
    internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
    internal static bool down;
    public static Vector3 mousePosition => StandIn.pointer;
    /// <summary>
    /// Only button 0 is ever reported as held here, where Unity also reports the right and middle
    /// buttons.
    /// </summary>
    public static bool GetMouseButton(int button) => button == 0 && StandIn.pointerDown;
    public static bool GetMouseButtonDown(int button) => button == 0 && down;
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    public static bool simulateMouseWithTouches { get; set; } = true;
  }

  public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
  public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

  public static class Screen {
    /// <summary>
    /// The screen size is fixed at 640 by 1136 in this stub, where Unity reports the real screen or
    /// window size.
    /// </summary>
    public static int width { get; } = 640;
    public static int height { get; } = 1136;
    public static bool autorotateToPortrait { get; set; }
    public static bool autorotateToPortraitUpsideDown { get; set; }
    public static bool autorotateToLandscapeLeft { get; set; }
    public static bool autorotateToLandscapeRight { get; set; }
    public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
  }

  public static class GUI {
    public static bool enabled { get; set; } = true;
    internal static string press; // label of the pending StandIn.PressGuiButton
    // Records the label; true once for the pressed label while GUI is enabled.
    public static bool Button(Rect position, string text) {
      StandIn.guiButtons.Add(text);
      if (!enabled || text != press) return false;
      press = null;
      return true;
    }
    public static void Label(Rect position, string text) { }
  }

  public enum LogType { Error, Assert, Warning, Log, Exception }

  public static class Debug {
    /// <summary>
    /// Always false here, where Unity gives true in the editor and in development builds.
    /// </summary>
    public static bool isDebugBuild => false;
    public static void Log(object message) => Write(LogType.Log, message);
    public static void LogWarning(object message) => Write(LogType.Warning, message);
    public static void LogError(object message) => Write(LogType.Error, message);
    public static void LogException(Exception e) => Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace);
    /// <summary>
    /// DrawLine and DrawRay draw nothing in this stub, where Unity draws lines in the Scene view.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end) { }
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0, bool depthTest = true) { }
    public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0, bool depthTest = true) { }

    // One line on stderr (stdout stays the host's), then the registered log callbacks.
    static void Write(LogType type, object message, string stack = "") {
      var text = message?.ToString() ?? "Null";
      Console.Error.WriteLine(type + ": " + (type == LogType.Exception && stack != null ? text + " " + stack : text).Replace("\r", "").Replace("\n", " | "));
      Application.Log(text, stack ?? "", type);
    }
  }
}
