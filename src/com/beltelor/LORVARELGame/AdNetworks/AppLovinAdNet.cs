/*
 * Builds the AppLovin interstitial provider when the config enables it on Android. The SDK key is
 * set before the SDK is initialised. Interstitials are preloaded on refresh and shown only when
 * one is preloaded.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class AppLovinAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      if (!config.adNetInterstitialsEnabled(_ => _.appLovinEnabled) || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();

      var showing = RxRef.a(false);
      AppLovin.onAppLovinEventReceived += ev => {
        // Only these two event names change the showing flag; every other event is ignored.
        if (ev == "DISPLAYEDINTER") showing.value = true;
        else if (ev == "HIDDENINTER") showing.value = false;
      };
      AppLovin.SetSdkKey(config.appLovin.sdkKey);
      AppLovin.InitializeSdk();

      return F.some<IAdNetworkProvider>(new AppLovinAdNet(showing, new InterstitialFns(
        refresh: () => { if (!AppLovin.HasPreloadedInterstitial()) AppLovin.PreloadInterstitial(); },
        show: () => {
          if (!AppLovin.HasPreloadedInterstitial()) return false;
          AppLovin.ShowInterstitial();
          return true;
        }
      )));
    }

    AppLovinAdNet(IRxVal<bool> showing, InterstitialFns interstitialFns)
      : base(AdNetwork.AppLovin, showing, interstitialFns: interstitialFns) {}
  }
}
