using System;
using System.IO;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  /// <summary>The game's build settings, read by LORVARELGame.setup.</summary>
  public static class LORVARELSettings {
    public static readonly bool portrait = true, LORVARELGameAutoSetup = true, androidUseStableLayout = true;
    public static readonly int screenTimeout = SleepTimeout.NeverSleep;

    /// <summary>The remote configuration is this build's own StreamingAssets/config.json, on this machine.</summary>
    public static string[] configurationUrls =>
      new[] { new Uri(Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, "config.json"))).AbsoluteUri };

    // No error-reporting DSN and no analytics tracking id in this build.
    public static Option<LORVARELGame.ErrorReportingData> errorReportingData => F.none<LORVARELGame.ErrorReportingData>();
    public static Option<LORVARELGame.AnalyticsData> analytics => F.none<LORVARELGame.AnalyticsData>();
  }
}
