using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELGame.Offerwalls;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using Xunit;

namespace Tests {
  public class FrameworkTests {
    static readonly string shipped = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "config.json");
    /// <summary>
    /// The first test checks that each of these is named in at least one rotation of the shipped
    /// config, and that all but RevMob initialize.
    /// </summary>
    static readonly AdNetwork[] providerNetworks = {
      AdNetwork.AdMob, AdNetwork.AdBuddiz, AdNetwork.Chartboost, AdNetwork.RevMob, AdNetwork.Applifier,
      AdNetwork.Vungle, AdNetwork.AdColony, AdNetwork.InMobi, AdNetwork.AppLovin, AdNetwork.Supersonic,
      AdNetwork.Batch, AdNetwork.AirPush, AdNetwork.MoPub, AdNetwork.StartApp, AdNetwork.LeadboltDirect,
      AdNetwork.Smaato, AdNetwork.SuperAwesome
    };

    static A Value<A>(Future<A> f) {
      var t = Frames.Run(f, 600);
      Assert.True(t.isSuccess, t.ToString());
      return f.pureValue.get;
    }

    /// <summary>
    /// Turns a local path into an absolute file URI, the form LORVARELConfig.apply and Config.apply
    /// are given here.
    /// </summary>
    static string Url(string path) => new Uri(path).AbsoluteUri;

    static string TempFile(string text) {
      var path = Path.GetTempFileName();
      File.WriteAllText(path, text);
      return Url(path);
    }

    // The shipped config, changed by edit.
    static Future<LORVARELConfig> Apply(Action<JsonNode> edit = null) {
      var json = JsonNode.Parse(File.ReadAllText(shipped));
      edit?.Invoke(json);
      var url = edit == null ? Url(shipped) : TempFile(json.ToJsonString());
      // The unedited config goes by its own URL. An edited one is serialized and written to a temp
      // file, whose URL is used instead.
      return LORVARELConfig.apply(new ClientNoOpImpl(), new[] { url }, BatchCfg.SetupCallbacks.empty);
    }

    // "vungle:1,adcolony:2" as a rotation starting at index 0.
    static JsonNode Services(string nameCounts) => new JsonObject {
      ["start-index"] = 0,
      ["networks"] = new JsonArray(nameCounts.Split(',').Select(nc => new JsonObject {
        ["name"] = nc.Split(':')[0], ["count"] = int.Parse(nc.Split(':')[1])
      }).ToArray())
    };

    // Ads from the shipped config with one interstitial network (AppLovin) and the given cooldowns, in a fresh scene.
    static LorvarelAdsImpl Ads(int manualCooldown, int globalCooldown, Action<JsonNode> edit = null) {
      // Reset sets the clock back to zero, so every Until in a test counts from the start of that
      // test. Reset does not touch the platform, so it is set again here.
      StandIn.Reset();
      StandIn.platform = RuntimePlatform.Android;
      var cfg = Value(Apply(j => {
        var i = j["ads"]["interstitials"];
        i["services"] = Services("applovin:1");
        i["manual"] = new JsonObject { ["delay"] = 0, ["cooldown"] = manualCooldown };
        i["global-cooldown"] = globalCooldown;
        i["global-delay"] = 0;
        i["refresh-period"] = 1;
        edit?.Invoke(j);
      }));
      return new LorvarelAdsImpl(cfg);
    }

    /// <summary>
    /// At 60 frames per second, Until(1) stops on the first frame where Time.time is at least 1.
    /// </summary>
    static void Until(float time) { while (Time.time < time) StandIn.Frame(); }

    [Fact]
    public void ShippedConfig_IsRead_WithCountryDashesWhenGeocodingFails() {
      // A failed geocode future means the config below is read without a real country.
      Assert.False(Frames.Run(LORVARELConfig.geocode("http://1.geoip.example/csv", 0.5f), 600).isSuccess);

      var cfg = Value(Apply());
      Assert.IsType<AdsEnabledWhen.IfNotPurchased>(cfg.adsEnabledWhen);
      Assert.Equal("https://example.com/more-games", cfg.links.moreGames.get);
      Assert.Equal(BannerCfg.Type.Bottom, cfg.banner.get.type);
      Assert.Equal(60, cfg.interstitials.get.manual.get.cooldown);
      Assert.Equal(LORVARELOfferwallType.StartApp, cfg.offerwalls.randomType.get);
      Assert.Equal("inmobi-incentivized", cfg.inMobi.incentivizedAppId);
      Assert.False(Value(cfg.noAdsPurchased));
      // Gathers every network named in the banner, interstitial and incentivized rotations. Except
      // then leaves only the providers named in none of them, and that set must be empty.
      var named = new[] { cfg.banner.get.adNetworks, cfg.interstitials.get.adNetworks, cfg.incentivized.get.adNetworks }
        .SelectMany(e => e.itemsWithCounts.Select(t => t._1));
      Assert.Empty(providerNetworks.Except(named));
      // Every provider sets up from it (RevMob's gives none).
      var ads = new LorvarelAdsImpl(cfg);
      // Where keeps the order of providerNetworks, so the check also compares order.
      Assert.Equal(providerNetworks.Where(n => n != AdNetwork.RevMob), providerNetworks.Where(ads.networkInitialized));
      // Country "--" selects the override section "country---", which changes the reward (25 in "game").
      Assert.Equal(20, cfg.underlying.getInt("game.video-reward"));
    }

    [Fact]
    public void Config_FailsOnMissingKeyOrUnknownEnumString() {
      // The error message must name the missing key by its full dotted path.
      var missing = Frames.Run(Apply(j => j["ads"]["vungle"].AsObject().Remove("app-id")), 600);
      Assert.Contains("ads.vungle.app-id", missing.exception?.Message);
      var unknown = Frames.Run(Apply(j => j["ads"]["banner"]["type"] = "middle"), 600);
      Assert.Contains("middle", unknown.exception?.Message);
    }

    [Fact]
    public void AdNetworkEmitter_StartsAtItsIndex_NegativeIsRandom() {
      Fn<int, AdNetworkEmitter> emitter = start => AdNetworkEmitter.apply(Value(Config.apply(TempFile(
        "{\"start-index\": " + start + ", \"networks\": [{\"name\": \"admob\", \"count\": 2}, {\"name\": \"vungle\", \"count\": 1}]}"
      ), "application/json")));
      // Counts 2 and 1 expand to AdMob, AdMob, Vungle. Start index 2 begins at Vungle and then
      // wraps, giving Vungle, AdMob, AdMob, Vungle.
      var e = emitter(2);
      var it = e.startIndex.GetEnumerator(e);
      var seq = Enumerable.Range(0, 4).Select(_ => { it.MoveNext(); return it.Current; });
      Assert.Equal(new[] { AdNetwork.Vungle, AdNetwork.AdMob, AdNetwork.AdMob, AdNetwork.Vungle }, seq);
      Assert.IsType<AdNetworkEmitter.RandomStartIndex>(emitter(-1).startIndex);
    }

    [Fact]
    public void Ads_RotateAcrossNetworks_AndRewardedVideoIsWatched() {
      var ads = Ads(0, 0, j => j["ads"]["incentivized"]["services"] = Services("vungle:1,adcolony:2"));
      // Each call moves the rotation one step. With counts vungle 1 and adcolony 2, four calls
      // give Vungle, AdColony, AdColony, Vungle.
      var seq = Enumerable.Range(0, 4).Select(_ => ads.isIncentivizedAvailable().get).ToArray();
      Assert.Equal(new[] { AdNetwork.Vungle, AdNetwork.AdColony, AdNetwork.AdColony, AdNetwork.Vungle }, seq);
      Assert.True(Value(ads.showIncentivized(AdNetwork.AdColony).get));
    }

    [Fact]
    public void Ads_ManualInterstitialCooldown() {
      var ads = Ads(3, 0);
      Assert.False(ads.showInterstitial());  // delay 0: the first is allowed after second 0
      // With a cooldown of 3, the show at second 1 blocks the one at second 4 and allows the one
      // at second 5.
      Until(1);
      Assert.True(ads.showInterstitial());
      Assert.True(ads.interstitialShowing);
      Until(4);
      Assert.False(ads.showInterstitial());
      Until(5);
      Assert.True(ads.showInterstitial());
    }

    [Fact]
    public void Ads_GlobalInterstitialDelayAndCooldown() {
      // Global delay 2 refuses the show at second 1 and allows it at second 2. Global cooldown 3
      // then refuses second 4 and allows second 5.
      var ads = Ads(0, 3, j => j["ads"]["interstitials"]["global-delay"] = 2);
      Until(1);
      Assert.False(ads.showInterstitial());
      Until(2);
      Assert.True(ads.showInterstitial());
      Until(4);
      Assert.False(ads.showInterstitial());
      Until(5);
      Assert.True(ads.showInterstitial());
    }

    [Fact]
    public void Ads_MidgameInterstitials_StopThenStartRunsOneLoop() {
      var ads = Ads(0, 0, j => j["ads"]["interstitials"]["mid-game"] = new JsonObject {
        ["period-s"] = 2, ["max-period-s"] = 2, ["counter-multiplier"] = 1
      });
      var shown = new System.Collections.Generic.List<int>();
      // Records each displayed interstitial, rounded to a whole second.
      Action<string> count = e => { if (e == "DISPLAYEDINTER") shown.Add((int) Math.Round(Time.time)); };
      // The handler is static, so it is removed in finally; otherwise later tests would keep
      // counting.
      AppLovin.onAppLovinEventReceived += count;
      try {
        Assert.True(ads.startMidgameInterstitials());
        Until(0.5f);
        // Stopping at 0.5 s comes before the first period ends, so the first loop never shows.
        ads.stopMidgameInterstitials();
        Until(1);
        Assert.True(ads.startMidgameInterstitials());
        Until(5.5f);
        Assert.Equal(new[] { 3, 5 }, shown); // every 2 s from the second start only
      } finally { AppLovin.onAppLovinEventReceived -= count; }
    }

    [Fact]
    public void Ads_Suicide_StopsEveryShow() {
      // The banner rotation is set to AdMob alone.
      var ads = Ads(0, 0, j => j["ads"]["banner"]["services"] = Services("admob:1"));
      Until(1);
      Assert.True(ads.showBanner());
      Assert.True(ads.showInterstitial());
      ads.suicide();
      // The assertions after suicide run one second of frames later.
      Until(2);
      Assert.True(ads.suicided);
      Assert.False(ads.showBanner());
      Assert.False(ads.showInterstitial());
      Assert.False(ads.startMidgameInterstitials());
    }

    [Fact]
    public void ReadLogLevel_ReadsTrimmedLevel_NoneForBadOrMissingFile() {
      var path = Path.GetTempFileName();
      File.WriteAllText(path, " Debug\n");
      // The leading space and trailing newline are trimmed, and "Debug" gives DEBUG.
      Assert.Equal(Log.Level.DEBUG, ReadLogLevel.readFromDisk(path).get);
      File.WriteAllText(path, "loud");
      // A word that is no level gives none, and so does a file that no longer exists.
      Assert.True(ReadLogLevel.readFromDisk(path).isEmpty);
      File.Delete(path);
      Assert.True(ReadLogLevel.readFromDisk(path).isEmpty);
    }
  }
}
