using System;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Logger {
  /// <summary>Writes a message only when its level is enabled: level is this level or a more verbose one.</summary>
  public static class Log {
    public enum Level { NONE, ERROR, WARN, INFO, DEBUG }

    public static Level level = Level.INFO;
    static readonly Logger impl = new LoggerImpl();

    public static bool isInfo => level >= Level.INFO;
    public static bool isDebug => level >= Level.DEBUG;

    // The level's name in any case, e.g. "debug".
    public static Option<Level> levelFromString(string s) {
      foreach (Level l in Enum.GetValues(typeof(Level)))
        if (string.Equals(l.ToString(), s, StringComparison.OrdinalIgnoreCase)) return F.some(l);
      return F.none<Level>();
    }

    public static void rdebug(object o) { if (isDebug) impl.log(Level.DEBUG, o); }
    public static void info(object o) { if (isInfo) impl.log(Level.INFO, o); }
    public static void error(object o) { if (level >= Level.ERROR) impl.log(Level.ERROR, o); }
  }

  public interface Logger {
    void log(Log.Level level, object message);
  }

  /// <summary>Writes through UnityEngine.Debug: errors with LogError, the rest with Log.</summary>
  public class LoggerImpl : Logger {
    public void log(Log.Level level, object message) {
      var line = "[" + level + "] " + message;
      if (level == Log.Level.ERROR) UnityEngine.Debug.LogError(line);
      else UnityEngine.Debug.Log(line);
    }
  }
}
