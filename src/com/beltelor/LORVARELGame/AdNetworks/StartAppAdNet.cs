/*
 * Builds an optional StartApp provider on Android. A single StartAppWrapper, created from the app
 * and developer ids and the return-ads flag, is shared by the banner and interstitial closures.
 * Banners remember the last position shown so that hide can remove that banner. Interstitials use
 * a hasInterstitial flag, set by the load listener and cleared on show, so each loaded ad is shown
 * at most once.
 */
using System;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
    class StartAppAdNet : BaseAdNetworkProvider {
        public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
            var bannersEnabled = config.adNetBannersEnabled(a => a.startAppEnabled);
            var interstitialsEnabled = config.adNetInterstitialsEnabled(a => a.startAppEnabled);

            // && binds tighter than ||: none when both kinds are disabled, or on any non-Android
            // platform.
            if (!bannersEnabled && !interstitialsEnabled || Application.platform != RuntimePlatform.Android) 
                return F.none<IAdNetworkProvider>();

            var cfg = config.startApp;
            var ads = new StartApp.StartAppWrapper(cfg.ids.appId, cfg.ids.developerId, cfg.enableReturnAds);

            // None until the first show, so hide before any show does nothing; after show(Top),
            // hide removes the Top banner.
            var lastType = F.none<BannerCfg.Type>();

            // Using hax below because one cannot implement a whole interface in C# inline (insanity, really)
            
            var banners = bannersEnabled.opt(() => new BannerFns(
                show: type => {
                    lastType = F.some(type);
                    if (Log.isDebug) Log.rdebug($"StartApp: showing banner [type:{cfg.bannerType}, position:{type}]");
                    // The banner kind comes from config, and the position from the caller's type
                    // converted below.
                    ads.addBanner(cfg.bannerType, convert(type));
                    return true;
                },
                hide: () => lastType.each(t => ads.removeBanner(convert(t)))
            ));
            
            // Set only by the load listener's receive callback and cleared by show; a failed load
            // leaves it as it was.
            var hasInterstitial = false;
            // Created once and passed to every loadAd call, so every load reports to the same
            // flag.
            var interstitialLoadListener = new StartAppAdEventListener(
                receiveAd: delegate {
                    if (Log.isDebug) Log.rdebug($"StartApp: received interstitial: {cfg.interstitialMode}");
                    hasInterstitial = true;
                },
                failedToReceiveAd: delegate {
                    if (Log.isDebug) Log.rdebug($"StartApp: failed to receive interstitial: {cfg.interstitialMode}");
                }
            );
            var intersitialShowListener = new StartAppAdDisplayListener(
                onAdHidden: () => Log.rdebug("StartApp: interstitial hidden"),
                onAdDisplayed: () => Log.rdebug("StartApp: interstitial displayed"),
                onAdClicked: () => Log.rdebug("StartApp: interstitial clicked")
            );

            var interstitials = interstitialsEnabled.opt(() => new InterstitialFns(
                refresh: delegate {
                    if (Log.isDebug) Log.rdebug($"StartApp: requesting interstitial: {cfg.interstitialMode}");
                    // Requests a new ad on every call without checking hasInterstitial.
                    ads.loadAd(cfg.interstitialMode, interstitialLoadListener);
                },
                show: () => {
                    if (hasInterstitial) {
                        // Cleared before showAd, so a second show returns false until another ad
                        // is received.
                        hasInterstitial = false;
                        ads.showAd(intersitialShowListener);
                        return true;
                    }
                    return false;
                }
            ));

            return F.some((IAdNetworkProvider) new StartAppAdNet(AdNetwork.StartApp,
                bannerFns: banners.orNull(), interstitialFns: interstitials.orNull()
            ));
        }

        /// <summary>
        /// Only Top and Bottom map to StartApp positions; any other type throws ArgumentException.
        /// </summary>
        static StartApp.StartAppWrapper.BannerPosition convert(BannerCfg.Type type) {
            switch (type) {
                case BannerCfg.Type.Top: return StartApp.StartAppWrapper.BannerPosition.Top;
                case BannerCfg.Type.Bottom: return StartApp.StartAppWrapper.BannerPosition.Bottom;
                default: throw new ArgumentException($"Unknown banner type: {type}");
            }
        }

        /// <summary>
        /// The Reactive namespace is not imported in this file, so IRxVal is written fully
        /// qualified.
        /// </summary>
        StartAppAdNet(
            AdNetwork network,
            com.beltelor.LORVARELLib.Reactive.IRxVal<bool> imageInterstitialShowing = null,
            com.beltelor.LORVARELLib.Reactive.IRxVal<bool> videoInterstitialShowing = null,
            BannerFns bannerFns = null, InterstitialFns interstitialFns = null,
            IncentivizedFns incentivizedFns = null
        ) : base(network, imageInterstitialShowing, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns) {}
    }
}
