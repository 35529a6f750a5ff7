/*
 * Builds the SuperAwesome provider for banners, interstitials or both, as the config enables them,
 * on Android only. Interstitial shown and closed events drive one showing flag. Banner and
 * interstitial sizes are worked out from the current screen size each time they are shown.
 */
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class SuperAwesomeAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var bannersEnabled = config.adNetBannersEnabled(_ => _.superAwesomeEnabled);
      var interstitialsEnabled = config.adNetInterstitialsEnabled(_ => _.superAwesomeEnabled);
      if (!bannersEnabled && !interstitialsEnabled || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();

      var cfg = config.superAwesome;
      var showing = RxRef.a(false);
      SuperAwesome.onInterstitialShown += () => showing.value = true;
      SuperAwesome.onInterstitialClosed += () => showing.value = false;

      // Sizes are given in percent of the screen's height (banner) and smaller side (interstitial).
      var banners = bannersEnabled.opt(() => new BannerFns(
        show: type => {
          // For example, a 1920-pixel-high screen with bannerHeightPercent 10 gives 1920 * 10 /
          // 100 = 192 pixels; the cast truncates any fraction.
          SuperAwesome.showBanner(
            cfg.bannerId, type == BannerCfg.Type.Top, (int) (Screen.height * cfg.bannerHeightPercent / 100), cfg.bannerRefresh
          );
          return true;
        },
        hide: SuperAwesome.hideBanner
      ));
      var interstitials = interstitialsEnabled.opt(() => new InterstitialFns(
        refresh: () => { if (!SuperAwesome.hasInterstitial()) SuperAwesome.loadInterstitial(cfg.interstitialId); },
        show: () => {
          if (!SuperAwesome.hasInterstitial()) return false;
          // For example, a 1080 by 1920 screen with interstitialSizePercent 80 gives 1080 * 80 /
          // 100 = 864 pixels, measured on the smaller side.
          SuperAwesome.showInterstitial((int) (Mathf.Min(Screen.width, Screen.height) * cfg.interstitialSizePercent / 100));
          return true;
        }
      ));

      return F.some<IAdNetworkProvider>(new SuperAwesomeAdNet(showing, banners.orNull(), interstitials.orNull()));
    }

    SuperAwesomeAdNet(IRxVal<bool> showing, BannerFns bannerFns, InterstitialFns interstitialFns)
      : base(AdNetwork.SuperAwesome, showing, bannerFns: bannerFns, interstitialFns: interstitialFns) {}
  }
}
