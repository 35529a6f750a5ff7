/*
 * Builds the game's ad and purchase settings from a remote JSON config. apply fetches the config
 * from a list of URLs and tags the result with the URL that answered. It then geocodes the
 * device's country through a set of lookup URLs and uses the country and build details as
 * variables for a VariableConfig. The private constructor reads one sub-config per ad network plus
 * interstitial, incentivized, banner, in-app purchase, offerwall and link sections into immutable
 * fields. Later callers query those fields directly, or use the adNet*Enabled helpers to test the
 * optional ad sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Offerwalls;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using StartApp;
using com.beltelor.LORVARELGame.Config;
using Application = UnityEngine.Application;
using Config = com.beltelor.LORVARELGame.Config;
using Logger = com.beltelor.LORVARELLib.Logger.Log;
using static com.beltelor.LORVARELLib.Functional.F;

public class LORVARELConfig {
  /// <summary>
  /// Reported to the config variables as "cfgv-" plus this value, so the remote config can select
  /// by config version.
  /// </summary>
  const string version = "13";
  public readonly AdmobCfg admob;
  public readonly AdBuddizCfg adBuddiz;
  public readonly ApplifierCfg applifier;
  public readonly AppLovinCfg appLovin;
  public readonly ChartboostCfg chartboost;
  public readonly RevMobCfg revmob;
  public readonly VungleCfg vungle;
  public readonly AdColonyCfg adColony;
  public readonly InMobiCfg inMobi;
  public readonly MoPubCfg moPub;
  public readonly StartAppCfg startApp;
  public readonly SupersonicCfg supersonic;
  public readonly SmaatoCfg smaato;
  public readonly LeadboltCfg leadbolt;
  public readonly BatchCfg batch;
  public readonly IAPData iapData;
  public readonly SuperAwesomeCfg superAwesome;
  public readonly Option<InterstitialsCfg> interstitials;
  public readonly Option<IncentivizedCfg> incentivized;
  public readonly Option<BannerCfg> banner;
  public readonly OfferwallsCfg offerwalls;
  public readonly LinksCfg links;
  public readonly IConfig underlying;
  public readonly IAdsEnabledWhen adsEnabledWhen;
  public readonly Future<bool> noAdsPurchased;

  /// <summary>
  /// Country code used when geocoding fails, so config creation goes on with the variable
  /// "country---" instead of failing.
  /// </summary>
  const string errorCountryCode = "--";

  /// <summary>
  /// Three lookup URLs, numbered from 1 to 3 by arrayFill with idx + 1.
  /// </summary>
  static readonly string[] geocodingUrls = arrayFill(3, idx => $"http://{idx + 1}.geoip.example/csv");

  /// <summary>
  /// Error returned by the timeout in geocode; its message holds the URL and the timeout in
  /// seconds.
  /// </summary>
  class GeocodingExpiredException : Exception {
    public GeocodingExpiredException(string url, float timeoutS) 
    : base($"{url} after {timeoutS}s") { }
  }

  /// <summary>
  /// Runs one geocoding request and fails with GeocodingExpiredException if no response arrives
  /// within geocodingTimeout seconds.
  /// </summary>
  public static Future<string> geocode(string geocodingUrl, float geocodingTimeout) =>
    Future.timeout(
      new WWW(geocodingUrl).wwwFuture().map(
        www => {
          // The response is treated as comma-separated text, and the country code is the second
          // field.
          var splits = www.text.Split(',');
          // Strips quotes and lowercases, so a second field of "US" becomes us. A reply with fewer
          // than two fields yields "??" rather than a failure.
          return splits.get(1).map(s => s.Replace("\"", "").ToLower()).getOrElse("??");
        }
      ), geocodingTimeout, 
      () => {
        // Runs when the timeout fires, before the exception is built.
        if (Logger.isInfo) Logger.info(
          $"Geocoding expired after {geocodingTimeout}s to {geocodingUrl}"
        );
        return new GeocodingExpiredException(geocodingUrl, geocodingTimeout);
      }
    );

  /// <summary>
  /// Resolves to the finished config or fails. Config download, geocoding and construction run in
  /// that order, because the geocoding timeout and the overrides are read from the fetched config.
  /// </summary>
  public static Future<LORVARELConfig> apply(
    Client analytics, string[] urls, Config.BatchCfg.SetupCallbacks batchSetupCallbacks
  ) {
    // Each candidate URL gets a ticks query parameter, so every request URL differs and a cache
    // cannot return an old copy. Each result is paired with its URL, and the futures are combined
    // with firstOfSuccessful.
    return
      urls
      .Select(url => 
        com.beltelor.LORVARELLib.Configuration.Config.apply(
          $"{url}?t={DateTime.Now.Ticks}", "application/json"
        ).map(cfg => t(cfg, url))
      )
      .firstOfSuccessful()
      .tap(f => f.onSuccess(t => {
        // Logs and reports to analytics which config URL supplied the config.
        Logger.info("Config fetched from " + t._2);
        analytics.Event(
          "fetches", "config", t._2
        );
      }))
      .flatMap(configT => configT.ua((cfg, configUrl) => {
        // The geocoding timeout comes from the fetched config, so geocoding cannot start before
        // the config arrives.
        var geocodingTimeout = cfg.getFloat("geocoding.timeout-s");
        // Each override string is split on dots into a path, so "a.b.c" becomes the list a, b, c,
        // as VariableConfig expects.
        var overrides = cfg.getStringList("config.overrides")
          .Select(o => (IList<string>) o.Split('.').ToList()).ToList();

        // Geocoding results are paired with their URL so the completion handler can report which
        // URL answered. That pairing is dropped by the map to t._1 once reporting is done.
        return 
          geocodingUrls
          .Select(url => geocode(url, geocodingTimeout).map(countryCode => t(countryCode, url)))
          .firstOfSuccessful()
          .tap(f => f.onComplete(_try => _try.voidFold(t => {
            if (Logger.isInfo) Logger.info($"Geocoding completed from {t._2}, value={t._1}");
            analytics.Event(
              "geocoding", "geocoded", t._1
            );
            analytics.Event(
              "fetches", "geocoding", t._2
            );
          }, ex => {
            analytics.Event(
              "errors", "geocoding", "expired"
            );
          })))
          .map(t => t._1)
          .recover(ex => some(errorCountryCode)).map(countryCode => {
            // Variable values carry prefixes such as "country-" and "appv-", and the build is
            // "build-debug" or "build-prod" by Debug.isDebugBuild. For example, a country of us
            // gives "country-us".
            var vars = dict(
              t("platform", Platform.name), t("country", "country-" + countryCode),
              t("app-ver", "appv-" + LORVARELGame.appVersion),
              t("cfg-ver", "cfgv-" + version), t("build", Debug.isDebugBuild ? "build-debug" : "build-prod")
            );
            // The platform-subname variable is added only when Platform.subname is non-empty.
            if (Platform.subname != "") vars.Add("platform-subname", Platform.subname);

            if (Logger.isInfo) Logger.info($"Config variables: {vars.asString()}");
            if (Logger.isDebug) Logger.rdebug($"Creating variable config with overrides={overrides.asString()}");
            // The only place the private constructor is called. Any exception thrown there while
            // reading keys fails the future returned by apply.
            var lorvarelCfg = new LORVARELConfig(new VariableConfig(cfg, vars, overrides), batchSetupCallbacks);
            if (Logger.isDebug) Logger.rdebug($"Config created: {lorvarelCfg}");
            Logger.info("Config created.");
            return t(lorvarelCfg, configUrl);
          });
      }))
      .map(t => t._1, "[LORVARELConfig.apply]")
      .tap(f => f.onFailure(ex => {
        // ParsingError is logged at error level, while other failures such as network errors go to
        // info. Both send the same analytics error event.
        if (ex is com.beltelor.LORVARELLib.Configuration.Config.ParsingError) Logger.error(ex);
        else if (Logger.isInfo) Logger.info("Config fetch failed with error: " + ex);
        analytics.Event(
          "errors", "config", null
        );
      }));
  }

  /// <summary>
  /// Reads every section from config. Ad networks, iap.android, ads.enabled-when, links and
  /// offerwalls use getSubConfig, while interstitials, incentivized and banner use optSubConfig and
  /// become empty Options when absent.
  /// </summary>
  LORVARELConfig(IConfig config, Config.BatchCfg.SetupCallbacks batchSetupCallbacks) {
    this.underlying = config;
    // Maps a network to its section "ads." plus its name from AdNetworkNames.map. A network
    // missing from that map cannot be read here.
    Fn<AdNetwork, IConfig> getAdNetConfig = network => config.getSubConfig("ads." + AdNetworkNames.map[network]);

    // Each ad network section is turned into its Cfg object through mapVal on the sub-config.
    admob = getAdNetConfig(AdNetwork.AdMob).mapVal(cfg => new AdmobCfg(
      publisherId: cfg.getString("publisher-id"), interstitialId: cfg.getString("interstitial-id"),
      bannerId: cfg.getString("banner-id"), childDirected: cfg.optBool("child-directed")
    ));
    adBuddiz = getAdNetConfig(AdNetwork.AdBuddiz).mapVal(cfg => new AdBuddizCfg(
      publisherKey: cfg.getString("publisher-key")
    ));
    applifier = getAdNetConfig(AdNetwork.Applifier).mapVal(cfg => new ApplifierCfg(
      gameId: cfg.getString("game-id"), zoneId: cfg.getString("zone-id"),
      incZoneId: cfg.getString("inc-zone-id"), incRewardKey: cfg.getString("inc-reward-key")
    ));
    appLovin = getAdNetConfig(AdNetwork.AppLovin).mapVal(cfg => new AppLovinCfg(
      sdkKey: cfg.getString("sdk-key")
    ));
    chartboost = getAdNetConfig(AdNetwork.Chartboost).mapVal(cfg => new ChartboostCfg(
      appId: cfg.getString("app-id"), appSignature: cfg.getString("app-signature")
    ));
    // Top and bottom banner rectangles are built by rect from sub-configs of banner-rects, in
    // screen units.
    revmob = getAdNetConfig(AdNetwork.RevMob).mapVal(cfg => {
      var bannerRects = cfg.getSubConfig("banner-rects");
      return new RevMobCfg(
        appId: cfg.getString("app-id"), topRect: rect(bannerRects.getSubConfig("top")), 
        bottomRect: rect(bannerRects.getSubConfig("bottom"))
      );
    });
    vungle = getAdNetConfig(AdNetwork.Vungle).mapVal(cfg => new VungleCfg(
      appId: cfg.getString("app-id")
    ));
    adColony = getAdNetConfig(AdNetwork.AdColony).mapVal(cfg => new AdColonyCfg(
      appId: cfg.getString("app-id"), zoneId: cfg.getString("zone-id")
    ));
    inMobi  = getAdNetConfig(AdNetwork.InMobi).mapVal(cfg => new InMobiCfg(
        appId: cfg.getString("app-id"), bannerAppId: cfg.optString("banner-app-id"),
        bannerRefreshInterval: cfg.getInt("banner-refresh-interval"),
        incentivizedId: cfg.getString("incentivized-id")
    ));
    moPub = getAdNetConfig(AdNetwork.MoPub).mapVal(cfg => new MoPubCfg(
      bannerIosPhoneId: cfg.getString("banner-id"), bannerIosTabletId: cfg.getString("tablet-banner-id"),
      interstitialIosPhoneId: cfg.getString("interstitial-id"), interstitialIosTabletId: cfg.getString("tablet-interstitial-id")
    ));
    // String settings are matched to StartAppWrapper enums, and any unlisted value throws
    // ArgumentException, which fails config creation.
    startApp = getAdNetConfig(AdNetwork.StartApp).mapVal(cfg => new StartAppCfg(
      ids: startAppIds(cfg), enableReturnAds: cfg.getBool("enable-return-ads"), 
      bannerType: cfg.getString("banner-type").mapVal(s => {
        switch(s) {
          case "auto": return StartAppWrapper.BannerType.AUTOMATIC;
          case "standard": return StartAppWrapper.BannerType.STANDARD;
          case "3d": return StartAppWrapper.BannerType.THREED;
          default: throw new ArgumentException($"Unknown startapp banner type: {s}");
        }
      }),
      interstitialType: cfg.getString("interstitial-mode").mapVal(s => {
        switch(s) {
          case "auto": return StartAppWrapper.InterstitialMode.AUTOMATIC;
          case "fullpage": return StartAppWrapper.InterstitialMode.FULLPAGE;
          case "overlay": return StartAppWrapper.InterstitialMode.OVERLAY;
          case "offerwall": return StartAppWrapper.InterstitialMode.OFFERWALL;
          default: throw new ArgumentException($"Unknown startapp interstitial mode: {s}");
        }
      })
    ));
    supersonic = getAdNetConfig(AdNetwork.Supersonic).mapVal(cfg => new SupersonicCfg(
      appKey: cfg.getString("app-key"),
      incentivizedName: cfg.getString("incentivized-name"),
      videoName: cfg.getString("video-name")
    ));
    // The reload frequency is clamped before the uint cast, so -5 becomes 0 and 30 stays 30.
    // Banner type strings outside the four cases throw.
    smaato = getAdNetConfig(AdNetwork.Smaato).mapVal(cfg => new SmaatoCfg(
      publisherId: cfg.getInt("publisher-id"), bannerId: cfg.getInt("banner-id"), 
      interstitialId: cfg.getInt("interstitial-id"),
      bannerType: cfg.getString("banner-type").mapVal(s => {
        switch(s) {
          case "all": return SmaatoCfg.BannerType.ALL;
          case "image": return SmaatoCfg.BannerType.IMAGE;
          case "rich-media": return SmaatoCfg.BannerType.RICH_MEDIA;
          case "text": return SmaatoCfg.BannerType.TEXT;
          default: throw new ArgumentException($"Unknown banner type: {s}");
        }
      }),
      bannerKeywordList: cfg.optString("banner-keyword-list"), bannerSearchQuery: cfg.optString("banner-search-query"),
      bannerEnableCoppa: cfg.getBool("banner-enable-coppa"), bannerReloadFrequency: cfg.getInt("banner-reload-frequency").mapVal(i => (uint)(i > 0 ? i : 0)),
      bannerLocationUpdateEnabled: cfg.getBool("location-update")
    ));
    leadbolt = getAdNetConfig(AdNetwork.Leadbolt).mapVal(cfg => new LeadboltCfg(
      appFireworksKey: cfg.getString("app-fireworks-key")
    ));
    batch = getAdNetConfig(AdNetwork.Batch).mapVal(cfg => new BatchCfg(
      androidApiKey: cfg.getString("android-api-key"), iosApiKey: cfg.getString("ios-api-key"),
      alwaysEnabled: cfg.getBool("always-enabled"),
      setupCallbacks: batchSetupCallbacks
    ));
    superAwesome = getAdNetConfig(AdNetwork.SuperAwesome).mapVal(cfg => new SuperAwesomeCfg(
      bannerId: cfg.getString("banner-id"), interstitialId: cfg.getString("interstitial-id"),
      bannerRefresh: cfg.getInt("banner-refresh"), bannerHeightPercent: cfg.getFloat("banner-height-percent"),
      interstitialSizePercent: cfg.getFloat("interstitial-size-percent")
    ));
    // Manual and mid-game settings are themselves optional sub-sections, while refresh, delay,
    // cooldown and services are required once ads.interstitials exists.
    interstitials = config.optSubConfig("ads.interstitials").map(cfg => new InterstitialsCfg(
      atStart: cfg.optFloat("at-start"), atQuit: cfg.optFloat("at-quit"),
      manual: cfg.optSubConfig("manual").map(mCfg => new InterstitialsCfg.Manual(
        delay: mCfg.getInt("delay"),
        cooldown: mCfg.getInt("cooldown")
      )),
      midGame:cfg.optSubConfig("mid-game").map(mgCfg => new InterstitialsCfg.Midgame(
        periodS: mgCfg.getInt("period-s"), maximumPeriodS: mgCfg.getInt("max-period-s"),
        counterMultiplier: mgCfg.getFloat("counter-multiplier")
      )),
      refreshPeriodS: cfg.getInt("refresh-period"),
      globalDelay: cfg.getInt("global-delay"), globalCooldown: cfg.getInt("global-cooldown"),
      adNetworks: AdNetworkEmitter.apply(cfg.getSubConfig("services"))
    ));
    // Holds only the emitter built from the services sub-config.
    incentivized = config.optSubConfig("ads.incentivized").map(cfg => new IncentivizedCfg(
      adNetworks: AdNetworkEmitter.apply(cfg.getSubConfig("services"))
    ));
    // The banner type must be top or bottom; anything else throws.
    banner = config.optSubConfig("ads.banner").map(cfg => new BannerCfg(
      type: cfg.getString("type").mapVal(v => {
        switch (v) {
          case "top": return BannerCfg.Type.Top;
          case "bottom": return BannerCfg.Type.Bottom;
          default: throw new Exception($"Unknown banner type: '{v}'");
        }
      }),
      adNetworks: AdNetworkEmitter.apply(cfg.getSubConfig("services"))
    ));
    // Purchase data is always read from the android section, whatever the runtime platform.
    iapData = config.getSubConfig("iap.android").mapVal(cfg => new IAPData(
      publicKey: cfg.getString("public-key"), noAdsSKU: cfg.getString("no-ads-sku")
    ));
    // The value string picks the IAdsEnabledWhen variant. The unlicensed variant also reads its
    // own public key and license check timeout.
    adsEnabledWhen = config.getSubConfig("ads.enabled-when").mapVal<IConfig, IAdsEnabledWhen>(cfg => {
      switch(cfg.getString("value")) {
        case "never": return new Config.AdsEnabledWhen.Never();
        // "always" falls through to the same IfNotPurchased variant as "if-not-purchased".
        case "always":
        case "if-not-purchased": return new Config.AdsEnabledWhen.IfNotPurchased();

        case "unlicensed":
          return new Config.AdsEnabledWhen.Unlicensed(
            androidPublicKey: cfg.getString("unlicensed.android-public-key"),
            licenseCheckTimeoutS: cfg.getFloat("unlicensed.license-check-timeout-s")
          );

        default: throw new Exception($"Unknown 'ads enabled when': '{cfg}'");
      }
    });
    // LinksCfg receives the whole links sub-config.
    links = new LinksCfg(config.getSubConfig("links"));
    // Only on Android does this wait on iapData.noAdsPurchasedOnStart. Every other platform gets
    // an already completed future holding false.
    noAdsPurchased = 
        Application.platform == RuntimePlatform.Android 
      ? iapData.noAdsPurchasedOnStart
      : Future.successful(false, "[Future.successful]");
    // Each enabled offerwall entry needs a name, which must be startapp, and a count. The list is
    // made read-only.
    offerwalls = config.getSubConfig("offerwalls").mapVal(cfg => new OfferwallsCfg(
      startAppIds: startAppIds(cfg.getSubConfig("startapp")),
      enabled: cfg.getSubConfigList("enabled").Select(scfg => new OfferwallsCfg.OfferwallEntry(
        name: scfg.getString("name").mapVal(name => {
          switch (name) {
            case "startapp": return LORVARELOfferwallType.StartApp;
            default: throw new ArgumentException($"Unknown offerwall name: {name}");
          }
        }), count: scfg.getFloat("count")
      )).ToList().AsReadOnly(),
      disableForNoAds: cfg.getBool("disable-for-no-ads")
    ));
  }

  /// <summary>
  /// Shared by the startapp ad network section and the startapp offerwall section.
  /// </summary>
  static StartAppCfg.Ids startAppIds(IConfig cfg) => 
    new StartAppCfg.Ids(appId: cfg.getString("app-id"), developerId: cfg.getString("developer-id"));

  /// <summary>
  /// Reads name as a percentage and converts it with percentToAbsolute, or else reads name plus
  /// "-a" as an absolute value. For example, a left of 10 goes through pWidthToAbs, and if left is
  /// missing, left-a is used as given.
  /// </summary>
  static float rectParam(IConfig cfg, string name, Fn<float, float> percentToAbsolute) => 
      cfg.optFloat(name).map(percentToAbsolute)
    .getOrElse(() => cfg.getFloat(name + "-a"));
  /// <summary>
  /// Horizontal values use the width conversion and vertical values use the height conversion.
  /// </summary>
  static Rect rect(IConfig cfg) => new Rect(
    rectParam(cfg, "left", ScreenUtils.pWidthToAbs), rectParam(cfg, "top", ScreenUtils.pHeightToAbs),
    rectParam(cfg, "width", ScreenUtils.pWidthToAbs), rectParam(cfg, "height", ScreenUtils.pHeightToAbs)
  );

  /// <summary>
  /// False when the banner section is absent; otherwise the result of predicate on its emitter. The
  /// next two helpers do the same for interstitials and incentivized.
  /// </summary>
  public bool adNetBannersEnabled(Fn<AdNetworkEmitter, bool> predicate) =>
    banner.map(cfg => predicate(cfg.adNetworks)).getOrElse(() => false);

  public bool adNetInterstitialsEnabled(Fn<AdNetworkEmitter, bool> predicate) =>
    interstitials.map(cfg => predicate(cfg.adNetworks)).getOrElse(() => false);
  
  public bool adNetIncentivizedEnabled(Fn<AdNetworkEmitter, bool> predicate) =>
    incentivized.map(cfg => predicate(cfg.adNetworks)).getOrElse(() => false);

  /// <summary>
  /// Logged at debug level after creation; it includes the underlying config's text.
  /// </summary>
  public override string ToString() =>
    $"LORVARELConfig[admob: {admob}, adBuddiz: {adBuddiz}, applifier: {applifier}, chartboost: {chartboost}, " +
    $"revmob: {revmob}, vungle: {vungle}, adColony: {adColony}, inMobi: {inMobi}, moPub: {moPub}, " +
    $"startapp: {startApp}, smaato: {smaato}, supersonic: {supersonic}, leadbolt: {leadbolt}, " +
    $"interstitials: {interstitials}, incentivized: {incentivized}, banner: {banner}, " +
    $"adsEnabledWhen: {adsEnabledWhen}, " +
    $"links: {links}, underlying: {underlying}]";
}
