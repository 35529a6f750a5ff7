using System;
using System.IO;
using System.Runtime.CompilerServices;
using Example;

namespace Tests {
  /// <summary>
  /// A player test starts the game as a player does: the scene built by the example host, with fresh
  /// saved progress in a folder of its own.
  /// </summary>
  public abstract class PlayerTest {
    // The test run is one app run: the game is started once through Main, as on a device, before
    // any test, so its framework is set up with Main's callbacks.
    [ModuleInitializer]
    internal static void StartTheGame() { Host.Build(NewFolder()); }

    static string NewFolder() { return Path.Combine(Path.GetTempPath(), "cheese-tests", Guid.NewGuid().ToString("N")); }

    protected PlayerTest() {
      var folder = NewFolder();
      UnityEngine.StandIn.dataPath = folder;
      stats.Clear();
      Host.Build(folder);
    }

    protected static Stats stats { get { return ModelLocator.GetModelInstance<Stats>(); } }
    protected static string screen { get { return global::Main.sm.currentScreen.containerName; } }
  }
}
