/*
 * Runs an operation through an OtherThreadExecutor and blocks the calling thread until its success
 * or error callback fires, or until the timeout elapses. Each execute call numbers itself so that
 * late callbacks are dropped.
 */
using System;
using System.Threading;

namespace Assets.Vendor.LORVARELLib.Concurrent {
  public class SyncOtherThreadOp<A> {
    private readonly EventWaitHandle evt = new AutoResetEvent(false);
    private readonly int timeoutMs;
    private readonly OtherThreadExecutor<A> executor;
    private Exception completedException = null;
    private A result;
    private int calls;

    public SyncOtherThreadOp(OtherThreadExecutor<A> executor, int timeoutMs=1000) {
      this.executor = executor;
      this.timeoutMs = timeoutMs;
    }

    public A execute() {
      // A callback of an earlier, timed out call is ignored.
      var call = ++calls;
      // Cleared before starting so that an error from a previous call is not rethrown.
      completedException = null;
      evt.Reset();
      executor.execute(a => {
        if (call != calls) return;
        result = a;
        evt.Set();
      }, err => {
        if (call != calls) return;
        completedException = err;
        evt.Set();
      });
      if (!evt.WaitOne(timeoutMs)) throw new TimeoutException($"Other thread operation took longer than {timeoutMs}ms");
      // An error reported by the other thread is rethrown here, on the waiting thread.
      if (completedException != null) throw completedException;
      return result;
    }
  }
}
