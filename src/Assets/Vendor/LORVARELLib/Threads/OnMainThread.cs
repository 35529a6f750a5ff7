using System.Collections.Generic;
using System.Threading;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Threads {
  /// <summary>
  /// Runs an action on the main thread: at once when called there, otherwise queued and run on
  /// the next frame by ASync's behaviour.
  /// </summary>
  public static class OnMainThread {
    static readonly Queue<Act> queue = new Queue<Act>();

    public static void run(Act action) {
      if (Thread.CurrentThread.ManagedThreadId == ASync.mainThreadId) action();
      else lock (queue) queue.Enqueue(action);
    }

    internal static void runQueued() {
      while (true) {
        Act a;
        lock (queue) {
          if (queue.Count == 0) return;
          a = queue.Dequeue();
        }
        a();
      }
    }
  }
}
