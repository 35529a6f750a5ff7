using System;

// In the namespace of its user, SyncOtherThreadOp.
namespace Assets.Vendor.LORVARELLib.Concurrent {
  /// <summary>Starts work on another thread and reports its result or error through one of the callbacks.</summary>
  public interface OtherThreadExecutor<A> {
    void execute(Act<A> onSuccess, Act<Exception> onError);
  }
}
