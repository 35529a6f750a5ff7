/*
 * Builds the Vungle rewarded-video provider, but only on Android with Vungle's incentivized ads
 * enabled in the config; otherwise it gives none. Vungle's start and finish events drive the
 * shared showing flag. The finish event passes the completed flag to the RewardedVideo that showFn
 * starts.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class VungleAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      if (!config.adNetIncentivizedEnabled(_ => _.vungleEnabled) || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();

      var showing = RxRef.a(false);
      var video = new RewardedVideo();
      Vungle.onAdStartedEvent += () => showing.value = true;
      Vungle.onAdFinishedEvent += completed => {
        showing.value = false;
        video.finish(completed);
      };
      Vungle.init(config.vungle.appId);

      return F.some<IAdNetworkProvider>(new VungleAdNet(showing, new IncentivizedFns(
        hasIncentivizedFn: Vungle.isAdvertAvailable,
        showFn: () => {
          // start runs before playAd, so the video has already begun by the time Vungle's finish
          // event calls video.finish.
          var f = video.start("VungleIncentivized");
          Vungle.playAd(incentivized: true);
          return f;
        }
      )));
    }

    VungleAdNet(IRxVal<bool> showing, IncentivizedFns incentivizedFns)
      : base(AdNetwork.Vungle, null, showing, incentivizedFns: incentivizedFns) {}
  }
}
