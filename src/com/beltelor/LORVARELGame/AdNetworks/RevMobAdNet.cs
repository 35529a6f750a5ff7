/*
 * Wraps RevMob interstitials with a readiness flag fed by RevMobCallbacks, a MonoBehaviour whose
 * handler methods receive the ad type as a string. RevMobCallbacks turns Fullscreen receive and
 * display callbacks into pushes on two subjects. The RevMobAdNet constructor subscribes to both to
 * keep interstitialReady current, and wraps the supplied interstitial functions so that refresh
 * and show consult the flag first.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
    class RevMobAdNet : BaseAdNetworkProvider {
        public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
            var bannersEnabled = config.adNetBannersEnabled(a => a.revmobEnabled);
            var interstitialsEnabled = config.adNetInterstitialsEnabled(a => a.revmobEnabled);

            if (!bannersEnabled && !interstitialsEnabled || Application.isEditor) 
                return F.none<IAdNetworkProvider>();
            return F.none<IAdNetworkProvider>();
        }

        /// <summary>
        /// True between a Fullscreen receive and the next Fullscreen display; written only by the
        /// subscriptions in the constructor.
        /// </summary>
        bool interstitialReady;

        RevMobAdNet(RevMobCallbacks callbacks, AdNetwork network,
            BannerFns bannerFns = null, InterstitialFns interstitialFns = null
        ) : base(network, null, null, bannerFns, null, null) {
            callbacks.interstitialReceived.subscribe(_ => interstitialReady = true);
            callbacks.interstitialShown.subscribe(_ => interstitialReady = false);

            // A null interstitialFns gives an empty option, so there is nothing to wrap; &&
            // short-circuits, so fns.show only runs when an ad is ready.
            this.interstitialFns = F.opt(interstitialFns).map(fns => new InterstitialFns(
                refresh: () => { if (!interstitialReady) fns.refresh(); },
                show: () => interstitialReady && fns.show()
            ));
        }
    }

    /// <summary>
    /// Only Fullscreen ad types reach the subjects; Banner and any other type are only logged.
    /// </summary>
    class RevMobCallbacks : MonoBehaviour {
        public const string AD_TYPE_BANNER = "Banner";
        public const string AD_TYPE_FULLSCREEN = "Fullscreen";

        /// <summary>
        /// Exposed only as IObservable, so outside code can subscribe but cannot push.
        /// </summary>
        readonly Subject<Unit> _interstitialReceived = new Subject<Unit>();
        public IObservable<Unit> interstitialReceived => _interstitialReceived;

        readonly Subject<Unit> _interstitialShown = new Subject<Unit>();
        public IObservable<Unit> interstitialShown => _interstitialShown;

        static void log(string type, string msg) { if (Log.isDebug) Log.rdebug($"RevMob {type}: {msg}"); }

        protected void AdDidReceive(string revMobAdType) {
            log("AdDidReceive", revMobAdType);
            // Exact string comparison against "Fullscreen"; a different casing is treated as a
            // non-interstitial ad.
            if (revMobAdType == AD_TYPE_FULLSCREEN) 
                _interstitialReceived.push(F.unit);
        }
        protected void AdDidFail(string revMobAdType) { log("AdDidFail", revMobAdType); }
        protected void AdDisplayed(string revMobAdType) {
            log("AdDisplayed", revMobAdType);
            if (revMobAdType == AD_TYPE_FULLSCREEN) 
                _interstitialShown.push(F.unit);
        }
        protected void UserClickedInTheAd(string revMobAdType) { log("UserClickedInTheAd", revMobAdType); }
        protected void UserClosedTheAd(string revMobAdType) { log("UserClosedTheAd", revMobAdType); }
        protected void InstallDidReceive(string message) { log("InstallDidReceive", message); }
        protected void InstallDidFail(string message) { log("InstallDidFail", message); }
    }
}
