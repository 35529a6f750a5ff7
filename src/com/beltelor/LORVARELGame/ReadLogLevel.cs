/*
 * Reads an optional log-level override from a text file on Android and returns none on other
 * platforms or when the file is absent; unparseable contents are logged as an error and also yield
 * none.
 */
using System;
using System.IO;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  public static class ReadLogLevel {
    [NotNull, Pure]
    public static Option<Log.Level> read() {
      // Only Android has a file path; other platforms fall through to none.
      switch (Application.platform) {
        case RuntimePlatform.Android:
          return readFromDisk("/sdcard/tlpgame-loglevel.txt");
      }
      return F.none<Log.Level>();
    }

    [NotNull, Pure]
    public static Option<Log.Level> readFromDisk([NotNull] string path) {
      if (File.Exists(path)) {
        // Trim removes surrounding whitespace, such as a trailing newline, before parsing.
        var fileLogLevel = File.ReadAllText(path).Trim();
        var o = Log.levelFromString(fileLogLevel);
        if (o.isEmpty) Log.error($"Cannot determine log level from '{path}': '{fileLogLevel}'");
        return o;
      }
      else {
        return F.none<Log.Level>();
      }
    }
  }
}
