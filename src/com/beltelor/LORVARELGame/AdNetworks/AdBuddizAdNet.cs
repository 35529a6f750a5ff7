/*
 * Builds the AdBuddiz interstitial provider, or none when the config disables it or the platform
 * is not Android. SDK show and hide events drive one showing flag, refresh asks the SDK to cache
 * ads, and show plays an ad only when the SDK says one is ready, returning whether it did.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class AdBuddizAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      if (!config.adNetInterstitialsEnabled(_ => _.adbuddizEnabled) || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();

      // Starts false, is flipped by the two SDK events below, and is handed to the base as the
      // image-interstitial showing value.
      var showing = RxRef.a(false);
      AdBuddizBinding.didShowAd += () => showing.value = true;
      AdBuddizBinding.didHideAd += () => showing.value = false;
      AdBuddizBinding.SetAndroidPublisherKey(config.adBuddiz.publisherKey);

      // The SDK keeps its cache filled after the first request.
      return F.some<IAdNetworkProvider>(new AdBuddizAdNet(showing, new InterstitialFns(
        refresh: AdBuddizBinding.CacheAds,
        show: () => {
          if (!AdBuddizBinding.IsReadyToShowAd()) return false;
          AdBuddizBinding.ShowAd();
          return true;
        }
      )));
    }

    AdBuddizAdNet(IRxVal<bool> showing, InterstitialFns interstitialFns)
      : base(AdNetwork.AdBuddiz, showing, interstitialFns: interstitialFns) {}
  }
}
