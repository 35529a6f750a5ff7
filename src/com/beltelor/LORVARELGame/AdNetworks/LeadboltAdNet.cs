/*
 * Builds a provider for interstitials and incentivized videos, and returns none when both are
 * disabled or the platform is neither Android nor iPhone. apply keeps its state in captured
 * locals: availability flags set when a placement is cached, an interstitial showing value, and
 * the pending future of the video being watched. SDK events update that state, and the
 * interstitial and incentivized closures read and consume it. New caches are requested as ads are
 * used. The placement names "inapp" and "video" tie each event to its format.
 */
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  static class LeadboltAdNet {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var interstitialsEnabled = config.adNetInterstitialsEnabled(_ => _.leadboltDirectEnabled);
      var incentivizedEnabled = config.adNetIncentivizedEnabled(_ => _.leadboltDirectEnabled);

      if (
        !(interstitialsEnabled || incentivizedEnabled) ||
        (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
      ) return F.none<IAdNetworkProvider>();

      var config_ = config.leadbolt;
      // Adds the AppTrackerAndroid component to a new scene object before its events are
      // subscribed and the session is started.
      new GameObject().AddComponent<AppTrackerAndroid>();
      var hasInterstitial = false;
      var hasIncentivized = false;
      // Holds the future of the video being shown; it is none when no incentivized show is waiting
      // for a result.
      Option<FutureImpl<bool>> incentivizedVideoWatched = F.none<FutureImpl<bool>>();
      var interstitialShowing = RxRef.a(false);

      const string NET_NAME = "LeadboltDirect";
      var moduleCached = BaseAdNetworkProvider.loggerS(NET_NAME, "onModuleCachedEvent");
      var moduleFailed = BaseAdNetworkProvider.loggerS(NET_NAME, "onModuleFailedEvent");
      var mediaFinished = BaseAdNetworkProvider.loggerS(NET_NAME, "onMediaFinishedEvent");

      // Caching sets the availability flag for its placement, and the matching show clears it
      // again.
      AppTrackerAndroid.onModuleCachedEvent += placement => {
        if (placement == "inapp") hasInterstitial = true;
        if (placement == "video") hasIncentivized = true;
        moduleCached(placement);
      };
      AppTrackerAndroid.onModuleClosedEvent += BaseAdNetworkProvider.loggerS(NET_NAME, "onModuleClosedEvent");
      // Together with the loaded handler below, this keeps interstitialShowing true from the load
      // of an inapp ad until it closes.
      AppTrackerAndroid.onModuleClosedEvent += placement => {
        if (placement == "inapp") interstitialShowing.value = false;
      };
      AppTrackerAndroid.onModuleFailedEvent += (
        placement, error, cached
      ) => moduleFailed($"placement={placement} cached={cached} error={error}");
      AppTrackerAndroid.onModuleLoadedEvent += BaseAdNetworkProvider.loggerS(NET_NAME, "onModuleLoadedEvent");
      AppTrackerAndroid.onModuleLoadedEvent += placement => {
        if (placement == "inapp") interstitialShowing.value = true;
      };
      // A future is completed only when a show is pending; it gets the view-completed flag, the
      // pending slot is cleared and the next video is cached at once.
      AppTrackerAndroid.onMediaFinishedEvent += viewCompleted => {
        mediaFinished(viewCompleted.ToString());
        incentivizedVideoWatched.each((f) => {
          f.completeSuccess(viewCompleted);
          incentivizedVideoWatched = F.none<FutureImpl<bool>>();
          AppTrackerAndroid.loadModuleToCache("video");
        });
      };
      // The session starts after all handlers are attached, and then the first video is cached if
      // incentivized ads are enabled.
      AppTrackerAndroid.startSession(config_.appFireworksKey);
      if (incentivizedEnabled) AppTrackerAndroid.loadModuleToCache("video");

      var interstitialFns = interstitialsEnabled.opt(() =>
        new InterstitialFns(
          refresh: () => {
            if (Log.isDebug) Log.rdebug("LeadboltDirect: requesting interstitial");
            // Refresh requests a cache every time, without checking whether an ad is already
            // cached.
            AppTrackerAndroid.loadModuleToCache("inapp");
          },
          show: () => {
            // The flag is cleared before showing, so a second show returns false until another
            // inapp cache event arrives.
            if (hasInterstitial) {
              hasInterstitial = false;
              AppTrackerAndroid.loadModule("inapp");
              return true;
            }
            else return false;
          }
        )
      );

      var incentivizedFns = incentivizedEnabled.opt(() =>
        new IncentivizedFns(
          hasIncentivizedFn: () => hasIncentivized,
          showFn: () => {
            // The future is stored before loadModule so that the media finished handler can find
            // and complete it.
            var f = new FutureImpl<bool>("LeadboltIncentivized");
            incentivizedVideoWatched = F.some(f);
            hasIncentivized = false;
            AppTrackerAndroid.loadModule("video");
            return f;
          }
        )
      );

      // The base class is used directly, with the interstitial showing value and no banner
      // functions.
      return F.some<IAdNetworkProvider>(
        new BaseAdNetworkProvider(
          AdNetwork.LeadboltDirect,
          imageInterstitialShowing: interstitialShowing,
          interstitialFns: interstitialFns.orNull(),
          incentivizedFns: incentivizedFns.orNull()
        )
      );
    }
  }
}
