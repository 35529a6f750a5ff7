/*
 * Builds an optional MoPub ad provider for Android when the config enables MoPub banners or
 * interstitials. The factory creates a persistent GameObject carrying MoPubAndroidManager and
 * hooks debug logging onto its static events. The interstitial loaded and shown events also drive
 * a captured flag. Banner and interstitial function pairs are built only for the enabled kinds; a
 * disabled kind reaches the base provider as null. Because interstitial refresh and show read that
 * flag, show returns false until a loaded event arrives and again after a shown event.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
    class MoPubAdNet : BaseAdNetworkProvider {
        public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
            var bannersEnabled = config.adNetBannersEnabled(_ => _.moPubEnabled);
            var interstitialsEnabled = config.adNetInterstitialsEnabled(_ => _.moPubEnabled);

            // && binds tighter than ||, so this returns none when both kinds are disabled, or on
            // any non-Android platform whatever the flags say.
            if (!bannersEnabled && !interstitialsEnabled || Application.platform != RuntimePlatform.Android) 
                return F.none<IAdNetworkProvider>();

            var go = new GameObject("MoPubAndroidManager");
            go.AddComponent<MoPubAndroidManager>();
            // Keeps the manager alive across scene loads so its events keep firing for the
            // closures below.
            Object.DontDestroyOnLoad(go);

            // Shared by the event handlers and the interstitial closures: a loaded event sets it
            // true and a shown event sets it false.
            var interstitialLoaded = false;
            // Makes one handler per event name; the message is only built when debug logging is
            // on.
            System.Func<string, System.Action> logger = prefix =>
                () => { if (Log.isDebug) Log.rdebug($"MoPub: {prefix}"); };
            MoPubAndroidManager.onAdClickedEvent += logger("onAdClickedEvent");
            MoPubAndroidManager.onAdCollapsedEvent += logger("onAdCollapsedEvent");
            MoPubAndroidManager.onAdExpandedEvent += logger("onAdExpandedEvent");
            MoPubAndroidManager.onAdFailedEvent += logger("onAdFailedEvent");
            MoPubAndroidManager.onAdLoadedEvent += logger("onAdLoadedEvent");
            MoPubAndroidManager.onInterstitialClickedEvent += logger("onInterstitialClickedEvent");
            MoPubAndroidManager.onInterstitialDismissedEvent += logger("onInterstitialDismissedEvent");
            MoPubAndroidManager.onInterstitialFailedEvent += logger("onInterstitialFailedEvent");
            // andThenSys runs the flag update after the log call, inside the same handler.
            MoPubAndroidManager.onInterstitialLoadedEvent += logger("onInterstitialLoadedEvent")
                .andThenSys(() => interstitialLoaded = true);
            MoPubAndroidManager.onInterstitialShownEvent += logger("")
                .andThenSys(() => interstitialLoaded = false);

            var banners = bannersEnabled.opt(() => {
                ShowBannerFn show = type => {
                    if (Log.isDebug)
                        Log.rdebug($"Showing mopub banner [type:{type}, tablet:{isTablet}]");
                    // Tablets and phones use separate banner ad unit ids from the MoPub config.
                    var adUnit = isTablet ? config.moPub.tabletBannerAdId : config.moPub.bannerAdId;
                    // Top maps to TopCenter and Bottom to BottomCenter; any other type throws
                    // ArgumentException, so show either returns true or throws.
                    var placement =
                        type == Config.BannerCfg.Type.Top ? MoPubAdPlacement.TopCenter :
                        type == Config.BannerCfg.Type.Bottom ? MoPubAdPlacement.BottomCenter :
                        F.throws<MoPubAdPlacement>(new System.ArgumentException($"Unknown mopub banner type: {type}"));
                    MoPubAndroid.createBanner(adUnit, placement);
                    return true;
                };
                HideBannerFn hide = MoPubAndroid.destroyBanner;
                return new BannerFns(show, hide);
            });

            var interstitials = interstitialsEnabled.opt(() => {
                // Skips the network request while an interstitial is already loaded, so repeated
                // refreshes do not queue extra loads.
                RefreshInterstitialFn refresh = () => {
                    if (Log.isDebug) Log.rdebug($"Requesting mopub interstitial: tablet={isTablet}");
                    if (interstitialLoaded) Log.rdebug("Mopub interstitial already loaded");
                    else MoPubAndroid.requestInterstitalAd(
                        isTablet ? config.moPub.tabletInterstitialAdId : config.moPub.interstitialAdId
                    );
                };
                // Does not clear the flag itself; that happens only when the shown event fires.
                ShowInterstitialFn show = () => {
                    if (interstitialLoaded) {
                        MoPubAndroid.showInterstitalAd();
                        return true;
                    }
                    else return false;
                };
                return new InterstitialFns(refresh, show);
            });

            // Once past the platform check the result is always some; orNull turns a disabled kind
            // into null for the base.
            return F.some(
                (IAdNetworkProvider) new MoPubAdNet(AdNetwork.MoPub, 
                    bannerFns: banners.orNull(), interstitialFns: interstitials.orNull()
                )
            );
        }

        MoPubAdNet(
            AdNetwork network, 
            IRxVal<bool> imageInterstitialShowing = null, IRxVal<bool> videoInterstitialShowing = null,
            BannerFns bannerFns = null, InterstitialFns interstitialFns = null,
            IncentivizedFns incentivizedFns = null
        ) : base(network, imageInterstitialShowing, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns) {
        }
    }
}
