/*
 * Builds the AdColony rewarded-video provider, or none unless the config enables it on Android.
 * The SDK's events set the showing flag and finish one shared RewardedVideo; show starts that
 * video's future before asking the SDK to play, so whichever event comes next completes it with
 * the right result.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class AdColonyAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      if (!config.adNetIncentivizedEnabled(_ => _.adcolonyEnabled) || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();

      var cfg = config.adColony;
      var showing = RxRef.a(false);
      // The reward result completes a rewarded video; one that finishes without it was not watched.
      var video = new RewardedVideo();
      AdColony.OnVideoStarted += () => showing.value = true;
      // When the reward result arrives before the finished event, that event's finish(false)
      // completes nothing, since this finish already cleared the video.
      AdColony.OnV4VCResult += (success, name, amount) => video.finish(success);
      AdColony.OnVideoFinished += _ => {
        showing.value = false;
        video.finish(false);
      };
      AdColony.Configure(cfg.appId, cfg.zoneId);

      return F.some<IAdNetworkProvider>(new AdColonyAdNet(showing, new IncentivizedFns(
        hasIncentivizedFn: () => AdColony.IsV4VCAvailable(cfg.zoneId),
        showFn: () => {
          var f = video.start("AdColonyIncentivized");
          // The future is returned at once and completes only when one of the SDK events above
          // calls finish.
          AdColony.ShowV4VC(false, cfg.zoneId);
          return f;
        }
      )));
    }

    /// <summary>
    /// The null fills the image slot, which the base turns into a false value; showing is passed as
    /// the video-interstitial state.
    /// </summary>
    AdColonyAdNet(IRxVal<bool> showing, IncentivizedFns incentivizedFns)
      : base(AdNetwork.AdColony, null, showing, incentivizedFns: incentivizedFns) {}
  }
}
