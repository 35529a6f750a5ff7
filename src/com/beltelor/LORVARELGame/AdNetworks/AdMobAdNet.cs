/*
 * Builds the AdMob provider for banners, interstitials or both, as the config enables them, on
 * Android only. Each ad request is built fresh and tagged for child-directed treatment only when
 * the config sets that flag. The banner and interstitial are kept in captured locals, so the
 * functions share them: banner show and hide create and destroy one view, and interstitial refresh
 * loads one ad that show then uses up.
 */
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using GoogleMobileAds.Api;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class AdMobAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var bannersEnabled = config.adNetBannersEnabled(_ => _.admobEnabled);
      var interstitialsEnabled = config.adNetInterstitialsEnabled(_ => _.admobEnabled);
      if (!bannersEnabled && !interstitialsEnabled || Application.platform != RuntimePlatform.Android)
        return F.none<IAdNetworkProvider>();

      var cfg = config.admob;
      // With childDirected unset the builder is used plain; with it set, its value is passed to
      // TagForChildDirectedTreatment.
      Fn<AdRequest> request = () => cfg.childDirected.fold(
        () => new AdRequest.Builder(), cd => new AdRequest.Builder().TagForChildDirectedTreatment(cd)
      ).Build();

      // A banner lives from its show to its hide.
      BannerView banner = null;
      var banners = bannersEnabled.opt(() => new BannerFns(
        show: type => {
          // The config's Top type maps to AdPosition.Top; every other type puts the banner at the
          // bottom.
          banner = new BannerView(cfg.bannerId, type == BannerCfg.Type.Top ? AdPosition.Top : AdPosition.Bottom);
          banner.LoadAd(request());
          return true;
        },
        hide: () => { if (banner != null) banner.Destroy(); banner = null; }
      ));

      // An interstitial is shown once; the next refresh asks for a new one.
      var showing = RxRef.a(false);
      InterstitialAd interstitial = null;
      var interstitials = interstitialsEnabled.opt(() => new InterstitialFns(
        refresh: () => {
          // An ad already loading or loaded is kept, so repeated refreshes start no new requests.
          if (interstitial != null) return;
          interstitial = new InterstitialAd(cfg.interstitialId);
          interstitial.AdOpened += () => showing.value = true;
          interstitial.AdClosed += () => showing.value = false;
          interstitial.LoadAd(request());
        },
        show: () => {
          if (interstitial == null || !interstitial.IsLoaded()) return false;
          // The field is cleared before Show, so the next refresh builds and loads a new ad.
          var shown = interstitial;
          interstitial = null;
          shown.Show();
          return true;
        }
      ));

      // orNull turns a disabled kind into null, which the base turns back into none.
      return F.some<IAdNetworkProvider>(new AdMobAdNet(showing, banners.orNull(), interstitials.orNull()));
    }

    AdMobAdNet(IRxVal<bool> showing, BannerFns bannerFns, InterstitialFns interstitialFns)
      : base(AdNetwork.AdMob, showing, bannerFns: bannerFns, interstitialFns: interstitialFns) {}
  }
}
