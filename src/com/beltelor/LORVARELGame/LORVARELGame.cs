/*
 * Acts as the process-wide entry point that wires logging, error reporting, analytics, remote
 * configuration, ads and offerwalls together. setup creates the single instance, either explicitly
 * or lazily through instance when auto setup is enabled, and calling it a second time throws. The
 * constructor chains futures: configuration loads first, then ads and the offerwall are derived
 * from it. Once ads resolve, a coroutine checks every second for a rewarded ad and publishes a
 * show callback through incentivizedAdShower. Analytics sessions start and end on app resume,
 * pause and quit, tracked by one static flag shared by those handlers.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using ChartboostSDK;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Android;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELGame.Offerwalls;
using com.beltelor.LORVARELGame.UnitySDKs;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.IAP;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.GoogleAnalytics;
using UnityEngine;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using com.beltelor.LORVARELLib.Extensions;
using ErrorReporter = com.beltelor.LORVARELLib.Logger.ErrorReporter;
using Log = com.beltelor.LORVARELLib.Logger.Log;
using Logger = com.beltelor.LORVARELLib.Logger.Logger;
using LoggerImpl = com.beltelor.LORVARELLib.Logger.LoggerImpl;
using com.beltelor.LORVARELLib.Functional.Matching;

namespace com.beltelor.LORVARELGame {
  public class LORVARELGame {
    /// <summary>
    /// Assigned only by setup, so it stays null until the first successful setup call.
    /// </summary>
    private static LORVARELGame _instance;

    public const string C_FETCHES = "fetches";
    public const string C_ERRORS = "errors";
    public const string C_NO_ADS = "no-ads-iap";

    public class ScreenName : IDimension { }

    public readonly bool portrait;
    public readonly ScreenOrientation[] screenOrientations;
    public readonly Future<LORVARELConfig> configuration;
    public readonly Future<LORVARELAds> ads;
    public readonly Future<LORVARELOfferwall> offerwall;

    /// <summary>
    /// Lazily runs setup with empty batch callbacks when auto setup is enabled; otherwise reading
    /// this before setup throws.
    /// </summary>
    public static LORVARELGame instance {
      get {
        if (_instance == null) {
          if (LORVARELSettings.LORVARELGameAutoSetup) {
            setup(BatchCfg.SetupCallbacks.empty);
          }
          else {
            throw new Exception("Please call .setup() first!");
          }
        }
        return _instance;
      }
    }

    /// <summary>
    /// Left null on platforms other than the editor and Android, because the static constructor
    /// assigns it only in those two cases.
    /// </summary>
    public static readonly string appVersion;
    public readonly GoogleAnalytics.Client analytics;

    public static bool initialized { get { return _instance != null; } }

    static LORVARELGame() {
      if (Application.isEditor) {
        appVersion = "editor";
      }
      else if (Application.platform == RuntimePlatform.Android) {
        appVersion = AndroidActivity.versionName;
      }
      Log.info("App version: " + appVersion);
    }

    #region Sessions

    /// <summary>
    /// Static, so it is shared by the pause and quit handlers and keeps them from sending paired
    /// session events twice.
    /// </summary>
    static bool sessionStarted;

    #endregion

    #region Client ID

    const string PP_KEY_CLIENT_ID = "google-analytics-client-id";

    /** Gets/creates a unique analytics client id. */
    public static string analyticsClientId {
      get {
        var id = PlayerPrefs.GetString(PP_KEY_CLIENT_ID, "");
        if (id == "") {
          id = ClientImpl.randomClientId;
          PlayerPrefs.SetString(PP_KEY_CLIENT_ID, id);
        }
        return id;
      }
    }

    #endregion

    /// <summary>
    /// Overload that reads every setup argument from LORVARELSettings.
    /// </summary>
    public static void setup(BatchCfg.SetupCallbacks batchSetupCallbacks) {
      setup(LORVARELSettings.portrait, LORVARELSettings.screenTimeout, LORVARELSettings.configurationUrls, 
        LORVARELSettings.errorReportingData, LORVARELSettings.analytics, batchSetupCallbacks
      );
    }

    public static LORVARELGame setup(
      bool portrait, int sleepTimeout, string[] configurationUrls,
      Option<ErrorReportingData> errorReportingData, Option<AnalyticsData> analyticsData,
      BatchCfg.SetupCallbacks batchSetupCallbacks
    ) {
      // Guards the single instance; a repeated call fails instead of replacing the existing game.
      if (_instance != null) throw new Exception("Already initialized, please use .instance!");
      _instance = new LORVARELGame(
        portrait, sleepTimeout, configurationUrls, errorReportingData, analyticsData, batchSetupCallbacks
      );
      return _instance;
    }

    /// <summary>
    /// Returns true only on Android once ads have resolved, and only while an interstitial is
    /// showing or a Chartboost impression is visible. The Chartboost check runs only if that
    /// network is initialized, because &amp;&amp; binds tighter than ||. Reading this goes through
    /// instance, so it can trigger auto setup or throw.
    /// </summary>
    public static bool disableInteractions {
      get {
        if (Application.platform == RuntimePlatform.Android) {
          var a = instance.ads.pureValue;
          if (a.isDefined) {
            var ad = a.get;
            if (
              ad.networkInitialized(AdNetwork.Chartboost) && Chartboost.isImpressionVisible() ||
              ad.interstitialShowing
            ) return true;
          }
        }

        return false;
      }
    }

    public static void OnGUI() {
      // AND-ing with the current value keeps the GUI disabled if a caller had already disabled it.
      GUI.enabled = GUI.enabled && !disableInteractions;
    }

    public static bool ESCPressed {
      // The Escape press is ignored when Chartboost's back handler consumes it.
      get { return Input.GetKeyDown(KeyCode.Escape) && !CBExternal.onBackPressed(); }
    }

    /// <summary>
    /// Before configuration or ads resolve, the no-ads flag defaults to false and the suicided flag
    /// defaults to true. So this returns false until both have loaded.
    /// </summary>
    public bool adsShown {
      get {
        var noAdsPurchasedOnStart =
          configuration.pureValue
          .flatMap(cfg => cfg.iapData.noAdsPurchasedOnStart.pureValue)
          .getOrElse(false);
        var adsSuiciding =
          ads.pureValue
          .map(a => a.suicided)
          .getOrElse(true);

        return !noAdsPurchasedOnStart && !adsSuiciding;
      }
    }

    public delegate Future<bool> ShowIncentivizedAd();

    /// <summary>
    /// Holds the current rewarded-ad callback, or none when no ad is ready; only
    /// incentivizedRoutine and the callback itself change it.
    /// </summary>
    readonly IRxRef<Option<ShowIncentivizedAd>> _incentivizedAdShower = RxRef.a(F.none<ShowIncentivizedAd>());

    public IRxVal<Option<ShowIncentivizedAd>> incentivizedAdShower { get { return _incentivizedAdShower; } }

    private LORVARELGame(
      bool portrait, int sleepTimeout, string[] configurationUrls,
      Option<ErrorReportingData> errorReportingData, Option<AnalyticsData> analyticsData, 
      BatchCfg.SetupCallbacks batchSetupCallbacks
    ) {
      // Runs first so that logging later in setup already follows the configured level.
      ReadLogLevel.read().each(v => Log.level = v);

      // Registers a Sentry reporter only when both reporting data and a DSN are supplied; the
      // editor gets a separate editor-specific reporter.
      errorReportingData.each(eData => {
        var extraData = new SentryAPI.ExtraData(
          add => add("AnalyticsClientId", analyticsClientId)
        );
        var sentryOnError = eData.sentryDsn.map(dsn =>
          Application.isEditor
          ? SentryAPI.createEditorOnError(
            "tlpgame", dsn, eData.appInfo, extraData
          )
          : SentryAPI.createOnError(
            "tlpgame", dsn.reportingUrl, dsn.keys, eData.appInfo, extraData
          )
        );
        sentryOnError.each(f => {
          if (Log.isDebug) Log.rdebug("Registered sentry error reporter");
          ErrorReporter.registerToUnity(f, true);
        });
      });

      this.portrait = portrait;
      // Autorotation flags are set to match, so the screen rotates only within the chosen
      // orientation family.
      screenOrientations = portrait
        ? new[] { ScreenOrientation.Portrait, ScreenOrientation.PortraitUpsideDown }
        : new[] { ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight };
      Screen.autorotateToLandscapeLeft = !portrait;
      Screen.autorotateToLandscapeRight = !portrait;
      Screen.autorotateToPortrait = portrait;
      Screen.autorotateToPortraitUpsideDown = portrait;
      Screen.sleepTimeout = sleepTimeout;

      // Falls back to a no-op client when no analytics data is given, so later code can call
      // analytics without checking.
      analytics = analyticsData.map(ad => (GoogleAnalytics.Client) new ClientImpl(
        ad.trackingId,
        analyticsClientId,
        ad.applicationName,
        ad.applicationVersion
      )).getOrElse(() => new ClientNoOpImpl());

      configuration = LORVARELConfig.apply(analytics, configurationUrls, batchSetupCallbacks);
      // In the editor this always yields the logging ads implementation, whatever the config says.
      // Elsewhere the adsEnabledWhen variant chooses full ads, no-op ads or a license check, and
      // an unknown variant throws inside the future.
      ads = configuration.flatMap(c => {
        if (Application.isEditor) return Future.successful<LORVARELAds>(new LorvarelAdsLoggerImpl());

        return Match.match(c.adsEnabledWhen)
          .returning<Future<LORVARELAds>>()
          .when((AdsEnabledWhen.IfNotPurchased _) => 
            Future.successful<LORVARELAds>(new LorvarelAdsImpl(c))
          )
          .when((AdsEnabledWhen.Never _) => 
            Future.successful<LORVARELAds>(new LorvarelAdsNoOpImpl(c.batch))
          )
          .when((AdsEnabledWhen.Unlicensed data) => 
            checkLicense(c, data)
          )
          .getOrElse(() => F.throws<Future<LORVARELAds>>(
            new ArgumentException("Unknown type: " + c.adsEnabledWhen)
          ));
      });
      // The polling coroutine starts only after ads resolve successfully.
      ads.onSuccess(a => ASync.StartCoroutine(incentivizedRoutine(a)));

      // With disableForNoAds set, this waits for the no-ads purchase status and yields none if it
      // was bought. Otherwise it picks a random offerwall type, where only StartApp is handled and
      // any other type throws. With no offerwall config, it yields NoOpOfferwall.instance.
      offerwall = configuration.flatMap(c => c.offerwalls.mapVal(cfg => 
        cfg.disableForNoAds
        ? c.noAdsPurchased.map(purch => (!purch).opt(cfg))
        : Future.successful(F.some(cfg))
      )).map(optCfg => optCfg.flatMap(cfg => 
        cfg.randomType.flatMap<LORVARELOfferwall>(type => {
          switch (type) {
            case LORVARELOfferwallType.StartApp:
              return StartAppOfferwall.apply(cfg.startAppIds);
            default: throw new ArgumentException("Unknown offerwall type:" + type);
          }
        })
      ).getOrElse(NoOpOfferwall.instance));

      ASync.onAppPause.subscribe(OnApplicationPause);
      ASync.onAppQuit.subscribe(_ => OnApplicationQuit());
      // Starts the first analytics session and hides the navigation bar at once, rather than
      // waiting for a pause or resume event.
      OnApplicationPause(false);
    }

    void OnApplicationQuit() { if (sessionStarted) analytics.SessionEnd(); }

    /// <summary>
    /// The sessionStarted check makes repeated pause or resume events harmless; for example, two
    /// resumes in a row send only one SessionStart.
    /// </summary>
    void OnApplicationPause(bool paused) {
      if (paused) {
        // we end session if the app is paused.
        if (sessionStarted) {
          analytics.SessionEnd();
          sessionStarted = false;
        }
      }
      else {
        // we start new session if the app is resumed, if needed.
        AndroidView.hideNavigationBar(LORVARELSettings.androidUseStableLayout);
        if (!sessionStarted) {
          analytics.SessionStart();
          sessionStarted = true;
        }
      }
    }

    /** Method of checking license status of the user */
    static Future<LORVARELAds> checkLicense(LORVARELConfig config, AdsEnabledWhen.Unlicensed data) {
      // Android-only. A passing license check yields no-op ads, and a failed or timed-out check is
      // recovered with the full ads implementation. Any other platform throws.
      if (Application.platform == RuntimePlatform.Android)
        return LVLChecker.check(data.timeoutS, data.androidPublicKey).map(_ => {
          if (Log.isDebug) Log.rdebug("LVL reported that this is a legit copy.");
          return (LORVARELAds) new LorvarelAdsNoOpImpl(config.batch);
        }).recover(e => {
          if (Log.isDebug) Log.rdebug(e);
          return F.some<LORVARELAds>(new LorvarelAdsImpl(config));
        });
      else throw new IllegalStateException("License checking on " + Application.platform + " is not implemented!");
    }

    /// <summary>
    /// Gives false off mobile, and also false while billing support is still unknown.
    /// </summary>
    public bool canPurchaseNoAds {
      get {
        switch (Application.platform) {
          case RuntimePlatform.Android:
          case RuntimePlatform.IPhonePlayer:
            return TLPIAB.billingSupported.pureValue.getOrElse(false);
          default: return false;
        }
      }
    }

    /// <summary>
    /// The return value tells only whether a purchase flow was started, not whether the purchase
    /// succeeded. It is false when configuration has not loaded or the platform is unsupported. On
    /// success, the ads are told to suicide once their future resolves.
    /// </summary>
    public bool purchaseNoAds(
      [SuppressMessage("ReSharper", "UnusedParameter.Global", Justification = "Used by various plugins.")]
      string screenName
    ) {
      var cOpt = configuration.pureValue;
      if (cOpt.isEmpty) return false;
      var c = cOpt.get;

      switch (Application.platform) {
        case RuntimePlatform.Android:
        case RuntimePlatform.IPhonePlayer:
          analytics.Event(C_NO_ADS, "try-purchase", screen: screenName);
          TLPIAB.purchased(TLPIAB.purchaseProduct(c.iapData.noAdsSku)).onSuccess(purchased => {
            if (purchased.isDefined) {
              analytics.Event(C_NO_ADS, "success", screen: screenName);
              Log.info("No ads IAP bought, ads suiciding");
              ads.onSuccess(_ads => _ads.suicide());
            }
            else {
              Log.info("No ads purchase failed");
              analytics.Event(C_NO_ADS, "error", screen: screenName);
            }
          });
          return true;
        default:
          Log.error("Unsupported platform for no ads IAP: " + Application.platform);
          return false;
      }
    }

    /// <summary>
    /// Runs forever, checking once per second. When no callback is published and a rewarded network
    /// is available, it publishes one. The callback clears itself before showing, so the next tick
    /// can publish a fresh one. If showIncentivized gives no future, the callback returns a future
    /// of false.
    /// </summary>
    IEnumerator incentivizedRoutine(LORVARELAds ads) {
      while (true) {
        if (_incentivizedAdShower.value.isEmpty) {
          ads.isIncentivizedAvailable().each(adn =>
            _incentivizedAdShower.value = F.some<ShowIncentivizedAd>(() => {
              _incentivizedAdShower.value = F.none<ShowIncentivizedAd>();
              var future = ads.showIncentivized(adn);
              return future.getOrElse(Future.successful(false));
            })
          );
        }
        yield return new WaitForSeconds(1);
      }
      // ReSharper disable once FunctionNeverReturns
    }

    /// <summary>
    /// Passed to setup; error reporting is registered only when this and its sentryDsn are both
    /// present.
    /// </summary>
    public struct ErrorReportingData {
      public readonly ErrorReporter.AppInfo appInfo;
      public readonly Option<SentryAPI.DSN> sentryDsn;

      public ErrorReportingData(ErrorReporter.AppInfo appInfo, Option<SentryAPI.DSN> sentryDsn) {
        this.appInfo = appInfo;
        this.sentryDsn = sentryDsn;
      }
    }

    /// <summary>
    /// Fields go straight into the analytics client; trackingId identifies the analytics property.
    /// </summary>
    public struct AnalyticsData {
      public readonly string trackingId;
      /** Name of your bundle package */
      public readonly string applicationName;
      /** Application version */
      public readonly string applicationVersion;

      public AnalyticsData(
        string trackingId, string applicationName, string applicationVersion
      ) {
        this.trackingId = trackingId;
        this.applicationName = applicationName;
        this.applicationVersion = applicationVersion;
      }
    }
  }
}
