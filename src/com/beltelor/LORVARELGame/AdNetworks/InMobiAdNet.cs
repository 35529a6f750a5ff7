/*
 * Builds an ad provider for banners, interstitials and incentivized ads when the config enables at
 * least one of them, and returns none otherwise. apply subscribes a logger to each SDK event and
 * initialises the SDK with the app id. It then wraps each enabled format in closures that the base
 * provider calls: banner show and hide, interstitial refresh and show, and incentivized
 * availability and show. The interstitial and incentivized closures share local InmobiInterstitial
 * variables, which they replace with new instances to start fresh loads. Disabled formats reach
 * the base class as null.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class InMobiAdNet : BaseAdNetworkProvider {
    const string NET_NAME = "InMobi";

    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var isBannerEnabled = config.adNetBannersEnabled(_ => _.inMobiEnabled);
      var isInterstitialEnabled = config.adNetInterstitialsEnabled(_ => _.inMobiEnabled);
      var isIncentivizedEnabled = config.adNetIncentivizedEnabled(_ => _.inMobiEnabled);
      // When all three formats are disabled this returns before any handler is added or init is
      // called.
      if (!isBannerEnabled && !isInterstitialEnabled && !isIncentivizedEnabled)
        return F.none<IAdNetworkProvider>();

      // Each handler only logs; none of these events change the state that the closures below
      // read.
      InMobiAndroidManager.onBannerInteractionEvent +=
        logger<Dictionary<string, object>>(NET_NAME, "onBannerInteractionEvent");
      InMobiAndroidManager.onBannerRequestFailedEvent += logger<IMErrorCode>(NET_NAME, "onBannerRequestFailedEvent");
      InMobiAndroidManager.onBannerRequestSucceededEvent += logger0(NET_NAME, "onBannerRequestSucceededEvent");
      InMobiAndroidManager.onDismissBannerScreenEvent += logger0(NET_NAME, "onDismissBannerScreenEvent");
      InMobiAndroidManager.onDismissInterstitialScreenEvent += logger0(NET_NAME, "onDismissInterstitialScreenEvent");
      InMobiAndroidManager.onInterstitialFailedEvent += logger<IMErrorCode>(NET_NAME, "onInterstitialFailedEvent");
      InMobiAndroidManager.onInterstitialInteractionEvent +=
        logger<Dictionary<string, object>>(NET_NAME, "onInterstitialInteractionEvent");
      InMobiAndroidManager.onInterstitialLoadedEvent += logger0(NET_NAME, "onInterstitialLoadedEvent");
      InMobiAndroidManager.onLeaveApplicationEvent += logger0(NET_NAME, "onLeaveApplicationEvent");
      InMobiAndroidManager.onShowBannerScreenEvent += logger0(NET_NAME, "onShowBannerScreenEvent");
      InMobiAndroidManager.onShowInterstitialScreenEvent += logger0(NET_NAME, "onShowInterstitialScreenEvent");
      // Init runs here, before any closure below can create a banner or interstitial.
      InMobiAndroid.init(config.inMobi.appId, null);

      var bannerFns = isBannerEnabled.opt(() =>
        new BannerFns(
          show: type => {
            // Size follows the screen orientation and position follows the banner type; an
            // unsupported type throws from getBannerPosition before createBanner is reached.
            var bannerSize = getBannerSize();
            var position = getBannerPosition(type);
            if (Log.isDebug)
              Log.rdebug(
                $"Showing inmobi banner " +
                $"[size:{bannerSize}] [position:{position}] " +
                $"[app id:{config.inMobi.appId}] " +
                $"[refresh interval:{config.inMobi.bannerRefreshInterval}]"
              );
            // The banner app id falls back to the main app id when none is configured; show
            // reports true without waiting for the request, whose outcome only reaches the logged
            // events.
            InMobiAndroid.createBanner(position, config.inMobi.bannerAppId.getOrElse(config.inMobi.appId), bannerSize, config.inMobi.bannerRefreshInterval);
            return true;
          },
          hide: InMobiAndroid.destroyBanner
        )
      );

      // Shared by refresh and show; null means nothing has been requested yet or the last ad has
      // already been shown.
      InmobiInterstitial interstitial = null;
      var interstitialFns = isInterstitialEnabled.opt(() =>
        new InterstitialFns(
          refresh: () => {
            // A request that is still loading or already loaded is kept, because hasFailed is
            // false until loaded; a new instance is created only when there is none or the current
            // one reported failure.
            if (interstitial != null && !interstitial.hasFailed()) {
              Log.rdebug("Inmobi interstitial already loaded");
            }
            else {
              if (Log.isDebug) Log.rdebug($"Requesting InMobi interstitial: {config.inMobi.appId}");
              interstitial = new InmobiInterstitial(config.inMobi.appId, false);
            }
          },
          show: () => {
            if (interstitial == null) return false;
            if (interstitial.isReady()) {
              interstitial.show();
              // Clearing after show makes the next refresh request a new ad instead of keeping the
              // shown one.
              interstitial = null;
              return true;
            }
            return false;
          }
        )
      );

      InmobiInterstitial incentivized = null;
      Act loadIncentivized = 
        delegate { incentivized = new InmobiInterstitial(config.inMobi.incentivizedAppId, true); };
      // When the format is enabled, the first load uses the separate incentivized app id and
      // starts at apply time, ahead of the first availability check.
      if (isIncentivizedEnabled) {
        loadIncentivized();
      }
      var incentivizedFns = isIncentivizedEnabled.opt(() =>  
        new IncentivizedFns(
          hasIncentivizedFn: () => {
            // If no instance exists, a load is started and false is returned, so readiness can
            // only be true on a later call.
            if (incentivized == null) {
              loadIncentivized();
              return false;
            }
            return incentivized.isReady();
          },
          showFn: () => {
            // Returns a false result at once when no instance exists or its Java object is not yet
            // built.
            if (incentivized == null || !incentivized.loaded) return Future.successful(false);
            incentivized.show();
            //We would like to load incentivized ads as fast as possible because there are high 
            //expectations on incentivized ads, so loading is forced right after showFn call.
            IncentivisedListener listener = incentivized.incListener;
            // The listener was captured just above because this call replaces incentivized with a
            // new instance, so the returned future stays tied to the ad just shown.
            loadIncentivized();
            return listener.completed;
          }
        )
      );

      return F.some(
        (IAdNetworkProvider) new InMobiAdNet(
          network: AdNetwork.InMobi,
          bannerFns: bannerFns.orNull(),
          interstitialFns: interstitialFns.orNull(), incentivizedFns: incentivizedFns.orNull()
        )
      );
    }

    private InMobiAdNet(
      AdNetwork network, IRxVal<bool> imageInterstitialShowing = null, IRxVal<bool> videoInterstitialShowing = null,
      BannerFns bannerFns = null, InterstitialFns interstitialFns = null, IncentivizedFns incentivizedFns = null
    ) : base(network, imageInterstitialShowing, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns) { }

    /// <summary>
    /// Portrait uses 320x50; any other orientation uses 728x90.
    /// </summary>
    static InMobiAdSize getBannerSize() {
      return LORVARELSettings.portrait ? InMobiAdSize.BANNER_320x50 : InMobiAdSize.BANNER_728x90;
    }

    /// <summary>
    /// Only Top and Bottom map to a position; any other value throws IllegalStateException.
    /// </summary>
    static InMobiAdPosition getBannerPosition(BannerCfg.Type type) {
      if (type == BannerCfg.Type.Top) return InMobiAdPosition.TOP;
      if (type == BannerCfg.Type.Bottom) return InMobiAdPosition.BOTTOM;
      throw new IllegalStateException("Unknown banner type: " + type);
    }
  }
}
