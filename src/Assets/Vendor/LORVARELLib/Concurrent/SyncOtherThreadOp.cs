using System;
using System.Threading;

namespace Assets.Vendor.LORVARELLib.Concurrent {
  public class SyncOtherThreadOp<A> {
    private readonly EventWaitHandle evt = new AutoResetEvent(false);
    private readonly int timeoutMs;
    private readonly OtherThreadExecutor<A> executor;
    private Exception completedException = null;
    private A result;

    public SyncOtherThreadOp(OtherThreadExecutor<A> executor, int timeoutMs=1000) {
      this.executor = executor;
      this.timeoutMs = timeoutMs;
    }

    public A execute() {
      executor.execute(a => {
        result = a;
        evt.Set();
      }, err => {
        completedException = err;
        evt.Set();
      });
      evt.WaitOne(timeoutMs);
      if (completedException != null) throw completedException;
      return result;
    }
  }
}
