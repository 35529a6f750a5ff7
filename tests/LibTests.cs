using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using Xunit;

namespace Tests {
  public class LibTests {
    /// <summary>
    /// The callback runs at once only for an already-completed future, so this reports whether the
    /// future had finished when it was called.
    /// </summary>
    static bool done<A>(Future<A> f) { var d = false; f.onComplete(_ => d = true); return d; }

    /// <summary>
    /// Returns the failure's exception, or null on success.
    /// </summary>
    static Exception error<A>(Try<A> t) { Exception e = null; t.voidFold(a => { }, ex => e = ex); return e; }

    static Try<IConfig> config(string json) {
      // StandIn is reset before each load. Each JSON file gets a unique name and is loaded through
      // its file URI.
      StandIn.Reset();
      var path = Path.Combine(Path.GetTempPath(), "libtests-" + Guid.NewGuid() + ".json");
      File.WriteAllText(path, json);
      return Frames.Run(Config.apply(new Uri(path).AbsoluteUri, "application/json"), 100);
    }

    /// <summary>
    /// A failed load rethrows its own error, so the test fails with the real cause.
    /// </summary>
    static IConfig get(Try<IConfig> t) { IConfig c = null; t.voidFold(a => c = a, e => throw e); return c; }

    [Fact]
    public void FutureComposesAndRunsCallbacksOnCompletion() {
      var p = new FutureImpl<int>("p");
      // Traced through: 2 becomes 3, then 30. Nothing is set until p completes.
      var r = p.map(i => i + 1).flatMap(i => Future.successful(i * 10));
      Assert.True(r.pureValue.isEmpty);
      p.completeSuccess(2);
      Assert.Equal(F.some(30), r.pureValue);
      var late = 0;
      // A callback added after completion still runs at once.
      r.onSuccess(v => late = v);
      Assert.Equal(30, late);
    }

    [Fact]
    public void FutureFailurePropagatesAndRecovers() {
      var boom = new Exception("boom");
      var mapped = 0;
      // The throwing map fails the future with that same exception, and the next map is skipped,
      // so mapped stays 0.
      var f = Future.successful(1).map<int>(_ => throw boom).map(i => mapped = i);
      Exception got = null;
      f.onFailure(e => got = e);
      Assert.Same(boom, got);
      Assert.Equal(0, mapped);
      Assert.True(f.pureValue.isEmpty);
      // Recover with some turns the failure into 5. Recover with none keeps the original failure.
      Assert.Equal(F.some(5), f.recover(e => F.some(5)).pureValue);
      Assert.Same(boom, error(Frames.Run(f.recover(e => F.none<int>()), 100)));
    }

    [Fact]
    public void TimeoutFailsOnlyAfterItsTime() {
      StandIn.Reset();
      var p = new FutureImpl<int>("p");
      var t = Future.timeout(p, 0.5f, () => new TimeoutException("late"));
      // 25 frames leave the timeout pending, and Frames.Run with limit 10 then sees it fail.
      for (var i = 0; i < 25; i++) StandIn.Frame();
      Assert.False(done(t));
      Assert.IsType<TimeoutException>(error(Frames.Run(t, 10)));

      var calls = 0;
      var q = new FutureImpl<int>("q");
      var t2 = Future.timeout(q, 0.5f, () => { calls++; return new TimeoutException(); });
      // q completes before the deadline, so even after 60 frames the exception factory is never
      // called.
      q.completeSuccess(3);
      for (var i = 0; i < 60; i++) StandIn.Frame();
      Assert.Equal(F.some(3), t2.pureValue);
      Assert.Equal(0, calls);
    }

    [Fact]
    public void FirstOfSuccessfulTakesFirstSuccessAndFailsWhenAllFail() {
      var fs = new[] { new FutureImpl<int>("a"), new FutureImpl<int>("b"), new FutureImpl<int>("c") };
      var r = fs.Cast<Future<int>>().firstOfSuccessful();
      // A's failure is skipped. C succeeds first and wins, and B's later success changes nothing.
      fs[0].completeFailure(new Exception("a"));
      Assert.False(done(r));
      fs[2].completeSuccess(3);
      fs[1].completeSuccess(2);
      Assert.Equal(F.some(3), r.pureValue);

      var last = new Exception("y");
      var gs = new[] { new FutureImpl<int>("x"), new FutureImpl<int>("y") };
      var r2 = gs.Cast<Future<int>>().firstOfSuccessful();
      gs[0].completeFailure(new Exception("x"));
      Assert.False(done(r2));
      gs[1].completeFailure(last);
      // When every future fails, the result is the last failure.
      Assert.Same(last, error(Frames.Run(r2, 100)));
    }

    [Fact]
    public void OptionOperations() {
      var none = F.none<int>();
      Assert.Equal(F.some(4), F.some(2).map(i => i * 2));
      Assert.Equal(none, F.some(2).flatMap(i => F.none<int>()));
      Assert.Equal(none, none.map(i => i * 2));
      Assert.Equal("some 2", F.some(2).fold(() => "none", i => "some " + i));
      Assert.Equal("none", none.fold(() => "none", i => "some " + i));
      Assert.Equal(7, none.getOrElse(() => 7));
      Assert.Equal(2, F.some(2).getOrElse(7));
      Assert.True(F.opt<string>(null).isEmpty);
      Assert.Null(F.none<string>().orNull());
      // Reading get on none throws the library's IllegalStateException.
      Assert.Throws<com.beltelor.LORVARELLib.IllegalStateException>(() => none.get);
    }

    [Fact]
    public void ConfigTypedGettersByDottedKey() {
      var c = get(config(@"{""a"": {""b"": {""s"": ""x"", ""i"": 5, ""f"": 1.5, ""t"": true, ""l"": [""p"", ""q""]}},
        ""objs"": [{""n"": 1}, {""n"": 2}], ""appv-1.2"": {""k"": 9}, ""nul"": null}"));
      Assert.Equal("x", c.getString("a.b.s"));
      Assert.Equal(5, c.getInt("a.b.i"));
      // getFloat also accepts an integer value.
      Assert.Equal(5f, c.getFloat("a.b.i"));
      Assert.Equal(1.5f, c.getFloat("a.b.f"));
      Assert.True(c.getBool("a.b.t"));
      Assert.Equal(new[] { "p", "q" }, c.getStringList("a.b.l"));
      Assert.Equal("x", c.getSubConfig("a").getSubConfig("b").getString("s"));
      Assert.Equal(new[] { 1, 2 }, c.getSubConfigList("objs").Select(o => o.getInt("n")));
      // A key that contains a dot itself, "appv-1.2", still resolves within a dotted path.
      Assert.Equal(9, c.getInt("appv-1.2.k"));
      Assert.True(c.optString("a.b.missing").isEmpty);
      // A missing key and a JSON null both give none.
      Assert.True(c.optInt("nul").isEmpty);
    }

    [Fact]
    public void ConfigErrorsNameTheKey() {
      var c = get(config(@"{""a"": {""s"": ""x"", ""f"": 1.5}}"));
      Assert.Contains("a.missing", Assert.Throws<Config.ConfigError>(() => c.getString("a.missing")).Message);
      // A value of the wrong type makes opt throw rather than return none. The message names the
      // full dotted key, even when read through a sub-config.
      Assert.Contains("a.s", Assert.Throws<Config.ConfigError>(() => c.optInt("a.s")).Message);
      Assert.Contains("a.f", Assert.Throws<Config.ConfigError>(() => c.getSubConfig("a").getInt("f")).Message);
      // Malformed JSON fails with ParsingError. A file that cannot be read fails with some other
      // error.
      Assert.IsType<Config.ParsingError>(error(config("{not json")));
      var missing = Frames.Run(Config.apply("file:///nonexistent/libtests.json", "application/json"), 100);
      Assert.NotNull(error(missing));
      Assert.IsNotType<Config.ParsingError>(error(missing));
    }

    [Fact]
    public void VariableConfigOverridesLaterFirst() {
      var c = get(config(@"{""a"": 1, ""b"": 1, ""c"": 1, ""ads"": {""x"": 1, ""y"": 1},
        ""country-us"": {""a"": 2, ""b"": 2, ""ads"": {""x"": 2}}, ""android"": {""country-us"": {""a"": 3}},
        ""unset"": {""c"": 4}}"));
      var vars = new Dictionary<string, string> { { "platform", "android" }, { "country", "country-us" } };
      var overrides = new List<IList<string>> { new[] { "country" }, new[] { "platform", "country" }, new[] { "unset" } };
      // Traced: a is 1 in the base, 2 under country-us and 3 under android.country-us. The later
      // override wins, giving 3. "unset" is not in vars, so its c = 4 is not applied.
      var v = new VariableConfig(c, vars, overrides);
      Assert.Equal(3, v.getInt("a"));
      Assert.Equal(2, v.getInt("b"));
      Assert.Equal(1, v.getInt("c"));
      // Sub-configs merge key by key: x comes from the override and y from the base.
      Assert.Equal(2, v.getSubConfig("ads").getInt("x"));
      Assert.Equal(1, v.getSubConfig("ads").getInt("y"));
    }

    [Fact]
    public void CarouselEmitsCountsInOrderFromStartAndWraps() {
      var e = new CarouselEmitter<string>(new[] { F.t("a", 2), F.t("b", 1) });
      Func<IEnumerator<string>, string> take7 = it => string.Concat(Enumerable.Range(0, 7).Select(_ => { it.MoveNext(); return it.Current; }));
      Assert.Equal(3, e.totalCount);
      // The cycle is a a b, 3 long. Start 2 begins at b; start 4 is 4 mod 3 = 1 and begins at the
      // second a.
      Assert.Equal("aabaaba", take7(e.GetEnumerator()));
      Assert.Equal("baabaab", take7(e.GetEnumerator(2)));
      Assert.Equal("abaabaa", take7(e.GetEnumerator(4)));
    }

    [Fact]
    public void LevelFromStringIgnoresCase() {
      // Matching ignores case, and an unknown name gives none.
      Assert.Equal(F.some(Log.Level.DEBUG), Log.levelFromString("debug"));
      Assert.Equal(F.some(Log.Level.INFO), Log.levelFromString("INFO"));
      Assert.True(Log.levelFromString("verbose").isEmpty);
    }
  }
}
