/*
 * Builds an optional Smaato provider on Android. Banners go through the static SomaUnityPlugin
 * API, and their visibility is switched on the banner's Android parent view. Interstitials use a
 * Java Interstitial object wrapped by SmaatoInterstitial, with an AndroidJavaProxy listener. A
 * shared interstitialShowing ref is set by landing-page events and by interstitial show and close,
 * and reaches the base as the image-interstitial state. Banner state lives in closures: the first
 * show only initializes, loads and hides, returning false, and later shows display a banner only
 * once one has been received. Native calls are queued with AndroidActivity.runOnUI, so they run on
 * the UI thread after the calling method returns.
 */
using System;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
    class SmaatoAdNet : BaseAdNetworkProvider {
        public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
            var bannersEnabled = config.adNetBannersEnabled(a => a.smaatoEnabled);
            var interstitialsEnabled = config.adNetInterstitialsEnabled(a => a.smaatoEnabled);

            // && binds tighter than ||: none when both kinds are off, or on any platform other
            // than Android.
            if (!bannersEnabled && !interstitialsEnabled || Application.platform != RuntimePlatform.Android) 
                return F.none<IAdNetworkProvider>();

            var cfg = config.smaato;
            // Adds the SomaEventManager component before any handlers are attached to its static
            // events.
            new GameObject().AddComponent<SomaEventManager>();

            // Starts false; landing-page and interstitial events toggle it, and it is passed as
            // the image-interstitial showing value.
            var interstitialShowing = RxRef.a(false);

            SomaEventManager.onReceiveBannerEvent += logger0("Smaato", "onReceiveBannerEvent");
            SomaEventManager.noAdAvailableEvent += logger0("Smaato", "noAdAvailableEvent");
            // An opened landing page counts as an interstitial showing until the matching close
            // event.
            SomaEventManager.onWillOpenLandingPageEvent += 
                logger0("Smaato", "onWillOpenLandingPageEvent").andThenSys(() => interstitialShowing.value = true);
            SomaEventManager.onWillCloseLandingPageEvent +=
                logger0("Smaato", "onWillCloseLandingPageEvent").andThenSys(() => interstitialShowing.value = false);

            var banners = bannersEnabled.opt(() => {
                var bannerInited = false;
                // A frequency of 0 turns auto reload off; for example 30 enables it and passes 30
                // to setAutoReloadFrequency on each show.
                var autoReload = cfg.bannerReloadFrequency != 0;
                // True after a banner is received; set false when no ad is available or a landing
                // page opens.
                var hasBanner = false;
                // Set inside the first show's UI-thread block; hide and show below use it, so they
                // rely on that block having run first.
                AndroidJavaObject parentView = null;

                SomaEventManager.onReceiveBannerEvent += () => { hasBanner = true; };
                SomaEventManager.noAdAvailableEvent += () => { hasBanner = false; };
                SomaEventManager.onWillOpenLandingPageEvent += () => { hasBanner = false; };

                // Hiding turns off the plugin view before the parent; show reverses that order.
                Action hide = () => {
                    SomaUnityPlugin.hideView();
                    parentView.Call("setVisibility", 8); // gone
                };
                Action show = () => {
                    parentView.Call("setVisibility", 0); // visible
                    SomaUnityPlugin.showView();
                };

                return new BannerFns(
                    show: type => {
                        if (Log.isDebug) Log.rdebug($"Smaato: showing banner [position:{type}]");
                        // The first call only initializes and loads, then falls through to return
                        // false; showing happens on a later call.
                        if (!bannerInited) {
                            bannerInited = true;
                            AndroidActivity.runOnUI(() => {
                                SomaUnityPlugin.initBannerView(
                                    cfg.publisherId, cfg.bannerAdSpaceId,
                                    isTablet ? 2 : 0, type == Config.BannerCfg.Type.Top ? 0 : 1
                                    );

                                // Reads the banner view from the Java plugin's static mBannerView
                                // field, which is only read after initBannerView has run.
                                var bannerView = new AndroidJavaClass("com.smaato.soma.SomaUnityPlugin")
                                    .GetStatic<AndroidJavaObject>("mBannerView");
                                parentView = bannerView.Call<AndroidJavaObject>("getParent");

                                bannerView.Call("setScalingEnabled", false);

                                SomaUnityPlugin.setAdType(convert(cfg.bannerType));
                                // each applies the query and keywords only when the config option
                                // has a value.
                                cfg.bannerSearchQuery.each(SomaUnityPlugin.setSearchQuery);
                                cfg.bannerKeywordList.each(SomaUnityPlugin.setKeywordList);
                                SomaUnityPlugin.setCOPPA(cfg.bannerEnableCoppa);
                                SomaUnityPlugin.setLocationUpdateEnabled(cfg.locationUpdate);
                                SomaUnityPlugin.asyncLoadNewBanner();
                                
                                // Hidden right after the load starts, so nothing appears until a
                                // later show finds hasBanner true.
                                hide();
                            });
                        }
                        else {
                            // Returns false while no banner has been received, for example after
                            // noAdAvailableEvent.
                            if (hasBanner) {
                                AndroidActivity.runOnUI(() => {
                                    show();
                                    // Reload settings are reapplied on every show because hide
                                    // switches auto reload off.
                                    SomaUnityPlugin.setAutoReloadFrequency((int) cfg.bannerReloadFrequency);
                                    SomaUnityPlugin.setAutoReloadEnabled(autoReload);
                                });
                                return true;
                            }
                        }
                        return false;
                    },
                    hide: () => {
                        AndroidActivity.runOnUI(() => {
                            hide();
                            // Stops auto reload while hidden so no new banners load in the
                            // background.
                            SomaUnityPlugin.setAutoReloadEnabled(false);
                        });
                    }
                );
            });

            var interstitials = interstitialsEnabled.opt(() => {
                var listener = new SmaatoInterstitialAdListener();
                listener.failedToLoadAd += logger0("Smaato interstitial", "failedToLoadAd");
                listener.readyToShow += logger0("Smaato interstitial", "readyToShow");
                listener.willOpenLandingPage += logger0("Smaato interstitial", "willOpenLandingPage");
                listener.willClose += logger0("Smaato interstitial", "willClose")
                    .andThenSys(() => interstitialShowing.value = false);
                listener.willShow += logger0("Smaato interstitial", "willShow")
                    .andThenSys(() => interstitialShowing.value = true);

                // Construction only queues the Java object's creation on the UI thread; until that
                // runs, isInterstitialReady is false.
                var interstitial = new SmaatoInterstitial(cfg, listener);

                return new InterstitialFns(
                    refresh: () => {
                        // Loads only when no interstitial is ready, so an already loaded ad is
                        // kept.
                        if (!interstitial.isInterstitialReady) {
                            Log.rdebug("Smaato: requesting interstitial");
                            interstitial.load();
                        }
                    },
                    show: () => {
                        // Read once so the logged value and the branch agree.
                        var ready = interstitial.isInterstitialReady;
                        if (Log.isDebug) Log.rdebug($"Smaato isInterstitialReady={ready}");
                        if (ready) {
                            Log.rdebug("Smaato: trying to show a ready interstitial");
                            interstitial.show();
                            return true;
                        }
                        return false;
                    }
                );
            });

            return F.some((IAdNetworkProvider) new SmaatoAdNet(AdNetwork.Smaato, interstitialShowing,
                bannerFns: banners.orNull(), interstitialFns: interstitials.orNull()
            ));
        }

        /// <summary>
        /// Maps the config enum to the plugin's integer ad type: ALL 0, IMAGE 1, RICH_MEDIA 2, TEXT
        /// 3; any other value throws ArgumentException.
        /// </summary>
        static int convert(SmaatoCfg.BannerType type) {
            switch (type) {
                case SmaatoCfg.BannerType.ALL: return 0;
                case SmaatoCfg.BannerType.IMAGE: return 1;
                case SmaatoCfg.BannerType.RICH_MEDIA: return 2;
                case SmaatoCfg.BannerType.TEXT: return 3;
                default: throw new ArgumentException($"Unknown banner type: {type}");
            }
        }

        SmaatoAdNet(
            AdNetwork network,
            IRxVal<bool> imageInterstitialShowing = null, IRxVal<bool> videoInterstitialShowing = null,
            BannerFns bannerFns = null, InterstitialFns interstitialFns = null,
            IncentivizedFns incentivizedFns = null
        ) : base(network, imageInterstitialShowing, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns) {
        }
    }

    /// <summary>
    /// Holds a Java interstitial that stays null until the constructor's UI-thread block finishes,
    /// so show and load do nothing and isInterstitialReady is false before then.
    /// </summary>
    public class SmaatoInterstitial {
        AndroidJavaObject interstitial;

        public SmaatoInterstitial(SmaatoCfg cfg, SmaatoInterstitialAdListener listener) {
            AndroidActivity.runOnUI(() => {
                var i = new AndroidJavaObject(
                    "com.smaato.soma.interstitial.Interstitial",
                    SomaUnityPlugin.activity
                );
                var adSettings = i.Call<AndroidJavaObject>("getAdSettings");
                // The Java setters take longs, so the config ids are cast explicitly.
                adSettings.Call("setPublisherId", (long) cfg.publisherId);
                adSettings.Call("setAdspaceId", (long) cfg.interstitialAdSpaceId);
                i.Call("setLocationUpdateEnabled", cfg.locationUpdate);

                var userSettings = i.Call<AndroidJavaObject>("getUserSettings");
                userSettings.Call("setCOPPA", cfg.bannerEnableCoppa);
                cfg.bannerSearchQuery.each(s => userSettings.Call("setSearchQuery", s));
                cfg.bannerKeywordList.each(s => userSettings.Call("setKeywordList", s));

                // The listener is optional; without it no load or show events reach C#.
                if (listener != null)
                    i.Call("setInterstitialAdListener", listener);

                // Assigned last, so the field only becomes non-null once every setting and the
                // listener are in place.
                interstitial = i;
            });
        }

        public void show() {
            if (interstitial != null) AndroidActivity.runOnUI(() => interstitial.Call("show"));
        }

        /// <summary>
        /// &amp;&amp; short-circuits, so a null interstitial reports false without calling into
        /// Java.
        /// </summary>
        public bool isInterstitialReady => 
            interstitial != null && interstitial.Call<bool>("isInterstitialReady");

        public void load() {
            // A load request calls asyncLoadNewBanner on the Java interstitial, queued on the UI
            // thread.
            if (interstitial != null) AndroidActivity.runOnUI(() => interstitial.Call("asyncLoadNewBanner"));
        }
    }

    /// <summary>
    /// Implements the named Java listener interface; Java calls the on* methods, and each one
    /// raises the matching C# event.
    /// </summary>
    public class SmaatoInterstitialAdListener : AndroidJavaProxy {
        public event Action readyToShow, willShow, willOpenLandingPage, willClose, failedToLoadAd;

        public SmaatoInterstitialAdListener()
            : base("com.smaato.soma.interstitial.InterstitialAdListener") {}

        /// <summary>
        /// Does nothing when an event has no subscribers.
        /// </summary>
        static void invoke(Action a) { if (a != null) a(); }
        public void onReadyToShow() { invoke(readyToShow); }
        public void onWillShow() { invoke(willShow); }
        public void onWillOpenLandingPage() { invoke(willOpenLandingPage); }
        public void onWillClose() { invoke(willClose); }
        public void onFailedToLoadAd() { invoke(failedToLoadAd); }
    }
}
