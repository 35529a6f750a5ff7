/*
 * Builds the Applifier provider for interstitials, rewarded videos or both, as the config enables
 * them, on Android only. Both kinds play through one show function that picks a zone, so they
 * share the showing flag and the SDK's campaign check. The video-completed and hide events finish
 * the shared RewardedVideo, so a started rewarded future is completed when the video ends or is
 * closed.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class ApplifierAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var interstitialsEnabled = config.adNetInterstitialsEnabled(_ => _.applifierEnabled);
      var incentivizedEnabled = config.adNetIncentivizedEnabled(_ => _.applifierEnabled);
      if (!interstitialsEnabled && !incentivizedEnabled || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();

      var cfg = config.applifier;
      var showing = RxRef.a(false);
      var video = new RewardedVideo();
      ApplifierImpact.onShow += () => showing.value = true;
      // A skipped video counts as not watched.
      ApplifierImpact.onVideoCompleted += (key, skipped) => video.finish(!skipped);
      ApplifierImpact.onHide += () => {
        showing.value = false;
        // Completes nothing if the completed event already finished the video, and likewise after
        // a plain interstitial, where no video was started.
        video.finish(false);
      };
      ApplifierImpact.init(cfg.gameId);

      // Returns false without selecting a zone when the SDK has no campaigns to show.
      Fn<string, bool> show = zone => {
        if (!ApplifierImpact.canShowCampaigns()) return false;
        ApplifierImpact.setZone(zone);
        ApplifierImpact.showImpact();
        return true;
      };
      var interstitials = interstitialsEnabled.opt(() => new InterstitialFns(
        refresh: () => { }, show: () => show(cfg.zoneId)
      ));
      var incentivized = incentivizedEnabled.opt(() => new IncentivizedFns(
        hasIncentivizedFn: ApplifierImpact.canShowCampaigns,
        showFn: () => {
          var f = video.start("ApplifierIncentivized");
          // The reward key is set before the show so it applies to this video.
          ApplifierImpact.setRewardItemKey(cfg.incRewardKey);
          show(cfg.incZoneId);
          return f;
        }
      ));

      return F.some<IAdNetworkProvider>(new ApplifierAdNet(showing, interstitials.orNull(), incentivized.orNull()));
    }

    ApplifierAdNet(IRxVal<bool> showing, InterstitialFns interstitialFns, IncentivizedFns incentivizedFns)
      : base(AdNetwork.Applifier, null, showing, interstitialFns: interstitialFns, incentivizedFns: incentivizedFns) {}
  }
}
