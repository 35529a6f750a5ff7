/*
 * Builds the Supersonic rewarded-video provider when the config enables it on Android. The opened,
 * rewarded and closed events set the showing flag and finish the shared RewardedVideo. The future
 * from a show completes true when the configured placement is rewarded, and false when the video
 * closes before that.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class SupersonicAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      if (!config.adNetIncentivizedEnabled(_ => _.supersonicEnabled) || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();

      var cfg = config.supersonic;
      var showing = RxRef.a(false);
      // A rewarded video is watched once its placement is rewarded, not if it closes first.
      var video = new RewardedVideo();
      SupersonicAgent.onRewardedVideoAdOpenedEvent += () => showing.value = true;
      // Rewards for any other placement name are ignored, so they never complete the future.
      SupersonicAgent.onRewardedVideoAdRewardedEvent += placement => { if (placement == cfg.incentivizedName) video.finish(true); };
      SupersonicAgent.onRewardedVideoAdClosedEvent += () => {
        showing.value = false;
        video.finish(false);
      };
      // The game's analytics client id is passed as the user id for rewarded videos.
      SupersonicAgent.initRewardedVideo(cfg.appKey, LORVARELGame.analyticsClientId);

      return F.some<IAdNetworkProvider>(new SupersonicAdNet(showing, new IncentivizedFns(
        hasIncentivizedFn: SupersonicAgent.isRewardedVideoAvailable,
        showFn: () => {
          var f = video.start("SupersonicIncentivized");
          // Plays the configured placement, the same name the rewarded handler above checks for.
          SupersonicAgent.showRewardedVideo(cfg.incentivizedName);
          return f;
        }
      )));
    }

    SupersonicAdNet(IRxVal<bool> showing, IncentivizedFns incentivizedFns)
      : base(AdNetwork.Supersonic, null, showing, incentivizedFns: incentivizedFns) {}
  }
}
