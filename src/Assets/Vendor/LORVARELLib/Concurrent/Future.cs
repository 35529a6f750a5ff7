using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// A value that comes later, single-threaded: callbacks run synchronously when the future
  /// completes, or at once if it already has. A failed future carries its exception.
  /// </summary>
  public class Future<A> {
    readonly string name;
    Option<Try<A>> result;
    List<Act<Try<A>>> listeners = new List<Act<Try<A>>>();

    protected Future(string name) { this.name = name; }

    /// <summary>The value once completed successfully; none while pending or after a failure.</summary>
    public Option<A> pureValue { get {
      return result.isDefined && result.get.isSuccess ? F.some(result.get.value) : F.none<A>();
    } }

    internal bool isCompleted => result.isDefined;

    internal bool tryComplete(Try<A> t) {
      if (result.isDefined) return false;
      result = F.some(t);
      var ls = listeners;
      listeners = null;
      foreach (var l in ls) l(t);
      return true;
    }

    public void onComplete(Act<Try<A>> f) {
      if (result.isDefined) f(result.get); else listeners.Add(f);
    }
    public void onSuccess(Act<A> f) { onComplete(t => t.voidFold(f, e => { })); }
    public void onFailure(Act<Exception> f) { onComplete(t => t.voidFold(a => { }, f)); }

    // Passes the future itself to f and returns it, for side effects inside a chain.
    public Future<A> tap(Act<Future<A>> f) { f(this); return this; }

    public Future<B> map<B>(Fn<A, B> f) => map(f, null);
    public Future<B> map<B>(Fn<A, B> f, string name) {
      return flatMap(a => Future.successful(f(a)), name);
    }

    public Future<B> flatMap<B>(Fn<A, Future<B>> f) => flatMap(f, null);
    Future<B> flatMap<B>(Fn<A, Future<B>> f, string name) {
      var p = new FutureImpl<B>(name ?? this.name);
      onComplete(t => t.voidFold(a => {
        Future<B> fb;
        // An exception thrown by f fails the resulting future.
        try { fb = f(a); } catch (Exception e) { p.completeFailure(e); return; }
        fb.onComplete(tb => p.tryComplete(tb));
      }, p.completeFailure));
      return p;
    }

    /// <summary>On failure, f may give a value (some) to succeed with; none keeps the failure.</summary>
    public Future<A> recover(Fn<Exception, Option<A>> f) {
      var p = new FutureImpl<A>(name);
      onComplete(t => t.voidFold(p.completeSuccess, e => {
        Option<A> o;
        try { o = f(e); } catch (Exception e2) { p.completeFailure(e2); return; }
        if (o.isDefined) p.completeSuccess(o.get); else p.completeFailure(e);
      }));
      return p;
    }

    public override string ToString() {
      return "Future[" + name + "](" + (result.isDefined ? result.get.ToString() : "pending") + ")";
    }
  }

  public class FutureImpl<A> : Future<A> {
    public FutureImpl(string name) : base(name) { }

    // Completing a completed future throws.
    public void completeSuccess(A a) { complete(new Try<A>(a)); }
    public void completeFailure(Exception e) { complete(new Try<A>(e)); }

    void complete(Try<A> t) {
      if (!tryComplete(t)) throw new IllegalStateException("Future already completed: " + this);
    }
  }

  public static class Future {
    public static Future<A> successful<A>(A a) => successful(a, null);
    public static Future<A> successful<A>(A a, string name) {
      var f = new FutureImpl<A>(name);
      f.completeSuccess(a);
      return f;
    }

    /// <summary>
    /// Completes as the future does, unless timeoutSeconds (unscaled) pass first: then it fails
    /// with onTimeout().
    /// </summary>
    public static Future<A> timeout<A>(Future<A> future, float timeoutSeconds, Fn<Exception> onTimeout) {
      var p = new FutureImpl<A>("timeout");
      future.onComplete(t => p.tryComplete(t));
      ASync.WithUnscaledDelay(timeoutSeconds, () => {
        if (!p.isCompleted) p.tryComplete(new Try<A>(onTimeout()));
      });
      return p;
    }

    /// <summary>
    /// The first future to succeed gives the result; fails only when all fail (with the last
    /// failure).
    /// </summary>
    public static Future<A> firstOfSuccessful<A>(this IEnumerable<Future<A>> futures) {
      var list = futures.ToList();
      var p = new FutureImpl<A>("firstOfSuccessful");
      var failed = 0;
      if (list.Count == 0) p.completeFailure(new ArgumentException("firstOfSuccessful of no futures"));
      foreach (var f in list) f.onComplete(t => t.voidFold(
        a => p.tryComplete(t),
        e => { if (++failed == list.Count) p.tryComplete(t); }
      ));
      return p;
    }
  }
}
