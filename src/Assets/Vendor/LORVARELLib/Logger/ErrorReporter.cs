using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger {
  public static class ErrorReporter {
    public struct AppInfo {
      public readonly string bundleIdentifier, bundleVersion, productName;
    }

    public delegate void OnError(LogType type, string message, string backtrace);

    /// <summary>Hands every uncaught exception logged by Unity to onError, and also logged errors when logErrors.</summary>
    public static void registerToUnity(OnError onError, bool logErrors) {
      Application.logMessageReceived += (message, backtrace, type) => {
        if (type == LogType.Exception || logErrors && (type == LogType.Error || type == LogType.Assert))
          onError(type, message, backtrace);
      };
    }
  }
}
