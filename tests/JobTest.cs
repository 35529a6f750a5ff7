using System;
using System.IO;
using Example;

namespace Tests {
  /// <summary>
  /// A job test starts the game as a player does: the scene built by the example host, with fresh
  /// saved progress in a folder of its own.
  /// </summary>
  public abstract class JobTest {
    protected JobTest() {
      // A fresh start: the models are made anew and read the new folder's progress.
      ModelLocator.GetModelInstance<Stats>();
      ModelLocator.Cleanup();
      Host.Build(Path.Combine(Path.GetTempPath(), "cheese-tests", Guid.NewGuid().ToString("N")));
    }

    protected static Stats stats { get { return ModelLocator.GetModelInstance<Stats>(); } }
    protected static string screen { get { return global::Main.sm.currentScreen.containerName; } }
  }
}
