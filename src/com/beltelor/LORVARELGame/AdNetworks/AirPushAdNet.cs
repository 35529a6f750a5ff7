/*
 * Builds the AirPush provider for banners, smart-wall interstitials or both, as the config enables
 * them, on Android only. Smart-wall shown and closed events drive one showing flag. Refresh caches
 * a wall only when none is cached, and show plays a wall only when one is cached, returning
 * whether it did.
 */
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class AirPushAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var bannersEnabled = config.adNetBannersEnabled(_ => _.airPushEnabled);
      var interstitialsEnabled = config.adNetInterstitialsEnabled(_ => _.airPushEnabled);
      if (!bannersEnabled && !interstitialsEnabled || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();

      // AirPush reads its keys from the app's manifest, so nothing is configured here.
      var showing = RxRef.a(false);
      AirPush.onSmartWallShown += () => showing.value = true;
      AirPush.onSmartWallClosed += () => showing.value = false;

      var banners = bannersEnabled.opt(() => new BannerFns(
        show: type => { AirPush.showBanner(type == BannerCfg.Type.Top); return true; },
        hide: AirPush.hideBanner
      ));
      var interstitials = interstitialsEnabled.opt(() => new InterstitialFns(
        refresh: () => { if (!AirPush.isSmartWallCached()) AirPush.cacheSmartWall(); },
        show: () => {
          if (!AirPush.isSmartWallCached()) return false;
          AirPush.showSmartWall();
          return true;
        }
      ));

      // A disabled kind becomes null here and none in the base.
      return F.some<IAdNetworkProvider>(new AirPushAdNet(showing, banners.orNull(), interstitials.orNull()));
    }

    AirPushAdNet(IRxVal<bool> showing, BannerFns bannerFns, InterstitialFns interstitialFns)
      : base(AdNetwork.AirPush, showing, bannerFns: bannerFns, interstitialFns: interstitialFns) {}
  }
}
