using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Xunit;

namespace Tests {
  static class Frames {
    /// <summary>Runs frames until the future completes, at most maxFrames of them; its result.</summary>
    public static Try<A> Run<A>(Future<A> f, int maxFrames) {
      var r = F.none<Try<A>>();
      f.onComplete(t => r = F.some(t));
      for (var i = 0; i < maxFrames && r.isEmpty; i++) StandIn.Frame();
      Assert.True(r.isDefined, "future did not complete");
      return r.get;
    }
  }
}
