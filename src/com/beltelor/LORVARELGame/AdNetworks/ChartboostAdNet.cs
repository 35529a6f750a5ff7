/*
 * Builds the Chartboost provider for interstitials, rewarded videos or both, as the config enables
 * them, on Android only. The SDK is initialised with the app id and signature before anything is
 * cached. Rewarded-video completion and dismissal finish the shared RewardedVideo, and after each
 * rewarded show the next video is cached at once. Interstitials are cached on refresh and shown
 * only when one is cached.
 */
using ChartboostSDK;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>Chartboost's showing state is read straight from the SDK (LORVARELGame.disableInteractions).</summary>
  class ChartboostAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var interstitialsEnabled = config.adNetInterstitialsEnabled(_ => _.chartboostEnabled);
      var incentivizedEnabled = config.adNetIncentivizedEnabled(_ => _.chartboostEnabled);
      if (!interstitialsEnabled && !incentivizedEnabled || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();

      // A rewarded video is watched once completed, not if dismissed first.
      var video = new RewardedVideo();
      // Completion comes before the dismissal, which then finds the video already finished and
      // completes nothing.
      Chartboost.didCompleteRewardedVideo += _ => video.finish(true);
      Chartboost.didDismissRewardedVideo += () => video.finish(false);
      Chartboost.init(config.chartboost.appId, config.chartboost.appSignature);
      // A first video is cached only when rewarded videos are enabled; after that, each show
      // caches the next one.
      if (incentivizedEnabled) Chartboost.cacheRewardedVideo();

      var interstitials = interstitialsEnabled.opt(() => new InterstitialFns(
        refresh: () => { if (!Chartboost.hasInterstitial()) Chartboost.cacheInterstitial(); },
        show: () => {
          // Returns false without showing when nothing is cached, so the caller can try another
          // network.
          if (!Chartboost.hasInterstitial()) return false;
          Chartboost.showInterstitial();
          return true;
        }
      ));
      var incentivized = incentivizedEnabled.opt(() => new IncentivizedFns(
        hasIncentivizedFn: Chartboost.hasRewardedVideo,
        showFn: () => {
          var f = video.start("ChartboostIncentivized");
          Chartboost.showRewardedVideo();
          // The next video is cached at once, to be ready for the next check.
          Chartboost.cacheRewardedVideo();
          return f;
        }
      ));

      // No showing flags are passed, so both of this provider's flags are the base's own false
      // values.
      return F.some<IAdNetworkProvider>(new ChartboostAdNet(interstitials.orNull(), incentivized.orNull()));
    }

    ChartboostAdNet(InterstitialFns interstitialFns, IncentivizedFns incentivizedFns)
      : base(AdNetwork.Chartboost, interstitialFns: interstitialFns, incentivizedFns: incentivizedFns) {}
  }
}
