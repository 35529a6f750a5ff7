/*
 * Immutable per-network ad settings, one class per network. Each constructor does no more than
 * copy its arguments into readonly fields, sometimes under other names, so a built config never
 * changes. StartAppCfg.Ids also serves OfferwallsCfg, where StartAppOfferwall hands the ids to the
 * StartApp wrapper.
 */
using System;
using com.beltelor.LORVARELLib.Functional;
using StartApp;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Config {
  public class AdmobCfg {
    public readonly string interstitialId, bannerId;
    /// <summary>
    /// An Option, so a config may leave child-directed treatment unset instead of choosing true or
    /// false.
    /// </summary>
    public readonly Option<bool> childDirected;
    public AdmobCfg(string publisherId, string interstitialId, string bannerId, Option<bool> childDirected) {
      this.interstitialId = interstitialId;
      this.bannerId = bannerId; this.childDirected = childDirected;
    }
  }

  public class AdBuddizCfg {
    public readonly string publisherKey;
    public AdBuddizCfg(string publisherKey) { this.publisherKey = publisherKey; }
  }

  public class ApplifierCfg {
    public readonly string gameId, zoneId, incZoneId, incRewardKey;
    public ApplifierCfg(string gameId, string zoneId, string incZoneId, string incRewardKey) {
      this.gameId = gameId; this.zoneId = zoneId; this.incZoneId = incZoneId; this.incRewardKey = incRewardKey;
    }
  }

  public class AppLovinCfg {
    public readonly string sdkKey;
    public AppLovinCfg(string sdkKey) { this.sdkKey = sdkKey; }
  }

  public class ChartboostCfg {
    public readonly string appId, appSignature;
    public ChartboostCfg(string appId, string appSignature) { this.appId = appId; this.appSignature = appSignature; }
  }

  public class RevMobCfg {
    public RevMobCfg(string appId, Rect topRect, Rect bottomRect) { }
  }

  public class VungleCfg {
    /// <summary>
    /// VungleAdNet passes this to Vungle.init, reaching it through config.vungle.
    /// </summary>
    public readonly string appId;
    public VungleCfg(string appId) { this.appId = appId; }
  }

  public class AdColonyCfg {
    public readonly string appId, zoneId;
    public AdColonyCfg(string appId, string zoneId) { this.appId = appId; this.zoneId = zoneId; }
  }

  public class InMobiCfg {
    public readonly string appId, incentivizedAppId;
    public readonly Option<string> bannerAppId;
    public readonly int bannerRefreshInterval;
    /// <summary>
    /// The argument order (appId, bannerAppId, interval, incentivizedId) differs from the field
    /// order, and incentivizedId is stored as incentivizedAppId, so callers must pass by position
    /// as written here.
    /// </summary>
    public InMobiCfg(string appId, Option<string> bannerAppId, int bannerRefreshInterval, string incentivizedId) {
      this.appId = appId; this.bannerAppId = bannerAppId;
      this.bannerRefreshInterval = bannerRefreshInterval; incentivizedAppId = incentivizedId;
    }
  }

  public class MoPubCfg {
    public readonly string bannerAdId, tabletBannerAdId, interstitialAdId, tabletInterstitialAdId;
    /// <summary>
    /// Fields are named by device class only: the iOS phone ids become bannerAdId and
    /// interstitialAdId, and the iOS tablet ids become the two tablet fields.
    /// </summary>
    public MoPubCfg(
      string bannerIosPhoneId, string bannerIosTabletId, string interstitialIosPhoneId, string interstitialIosTabletId
    ) {
      bannerAdId = bannerIosPhoneId; tabletBannerAdId = bannerIosTabletId;
      interstitialAdId = interstitialIosPhoneId; tabletInterstitialAdId = interstitialIosTabletId;
    }
  }

  public class StartAppCfg {
    /// <summary>
    /// Reused by OfferwallsCfg.startAppIds, from which StartAppOfferwall builds its StartAppWrapper
    /// with appId and developerId.
    /// </summary>
    public class Ids {
      public readonly string appId, developerId;
      public Ids(string appId, string developerId) { this.appId = appId; this.developerId = developerId; }
    }

    public readonly Ids ids;
    public readonly bool enableReturnAds;
    public readonly StartAppWrapper.BannerType bannerType;
    public readonly StartAppWrapper.InterstitialMode interstitialMode;
    /// <summary>
    /// Both enum types come from StartAppWrapper; the interstitialType argument is stored as
    /// interstitialMode.
    /// </summary>
    public StartAppCfg(
      Ids ids, bool enableReturnAds, StartAppWrapper.BannerType bannerType,
      StartAppWrapper.InterstitialMode interstitialType
    ) {
      this.ids = ids; this.enableReturnAds = enableReturnAds;
      this.bannerType = bannerType; interstitialMode = interstitialType;
    }
  }

  public class SupersonicCfg {
    public readonly string appKey, incentivizedName;
    public SupersonicCfg(string appKey, string incentivizedName, string videoName) {
      this.appKey = appKey; this.incentivizedName = incentivizedName;
    }
  }

  public class SmaatoCfg {
    public enum BannerType { ALL, IMAGE, RICH_MEDIA, TEXT }

    /// <summary>
    /// Smaato ids are ints, not strings. The constructor stores bannerId as bannerAdSpaceId and
    /// interstitialId as interstitialAdSpaceId.
    /// </summary>
    public readonly int publisherId, bannerAdSpaceId, interstitialAdSpaceId;
    public readonly BannerType bannerType;
    public readonly Option<string> bannerKeywordList, bannerSearchQuery;
    public readonly bool bannerEnableCoppa, locationUpdate;
    /// <summary>
    /// A uint, so a negative reload frequency cannot be built.
    /// </summary>
    public readonly uint bannerReloadFrequency;
    /// <summary>
    /// bannerLocationUpdateEnabled is stored as locationUpdate. The keyword list and search query
    /// are Options that may be left empty.
    /// </summary>
    public SmaatoCfg(
      int publisherId, int bannerId, int interstitialId, BannerType bannerType,
      Option<string> bannerKeywordList, Option<string> bannerSearchQuery, bool bannerEnableCoppa,
      uint bannerReloadFrequency, bool bannerLocationUpdateEnabled
    ) {
      this.publisherId = publisherId; bannerAdSpaceId = bannerId; interstitialAdSpaceId = interstitialId;
      this.bannerType = bannerType; this.bannerKeywordList = bannerKeywordList;
      this.bannerSearchQuery = bannerSearchQuery; this.bannerEnableCoppa = bannerEnableCoppa;
      this.bannerReloadFrequency = bannerReloadFrequency; locationUpdate = bannerLocationUpdateEnabled;
    }
  }

  public class LeadboltCfg {
    public readonly string appFireworksKey;
    public LeadboltCfg(string appFireworksKey) { this.appFireworksKey = appFireworksKey; }
  }

  public class SuperAwesomeCfg {
    public readonly string bannerId, interstitialId;
    public readonly int bannerRefresh;
    public readonly float bannerHeightPercent, interstitialSizePercent;
    /// <summary>
    /// The two float sizes are named as percentages, but they are kept exactly as given, with no
    /// range check.
    /// </summary>
    public SuperAwesomeCfg(
      string bannerId, string interstitialId, int bannerRefresh, float bannerHeightPercent,
      float interstitialSizePercent
    ) {
      this.bannerId = bannerId; this.interstitialId = interstitialId; this.bannerRefresh = bannerRefresh;
      this.bannerHeightPercent = bannerHeightPercent; this.interstitialSizePercent = interstitialSizePercent;
    }
  }

  public class BatchCfg {
    /// <summary>The game's own Batch setup: before runs ahead of StartPlugin, after once it started.</summary>
    public class SetupCallbacks {
      /// <summary>
      /// One shared instance whose two callbacks ignore the plugin, for a game with no Batch setup
      /// of its own.
      /// </summary>
      public static readonly SetupCallbacks empty = new SetupCallbacks(_ => { }, _ => { });

      public readonly Act<Batch.BatchPlugin> before, after;
      public SetupCallbacks(Act<Batch.BatchPlugin> before, Act<Batch.BatchPlugin> after) {
        this.before = before; this.after = after;
      }
    }

    public readonly string androidApiKey, iosApiKey;
    public readonly bool alwaysEnabled;
    public readonly SetupCallbacks setupCallbacks;
    /// <summary>
    /// Holds keys for both platforms. LorvarelAdsNoOpImpl passes the whole config to
    /// BatchAdNet.setup.
    /// </summary>
    public BatchCfg(string androidApiKey, string iosApiKey, bool alwaysEnabled, SetupCallbacks setupCallbacks) {
      this.androidApiKey = androidApiKey; this.iosApiKey = iosApiKey;
      this.alwaysEnabled = alwaysEnabled; this.setupCallbacks = setupCallbacks;
    }
  }
}
