// Stand-in for the MoPub Android plugin: a banner loads, an interstitial asked for loads, a shown one is shown, then dismissed a frame later.
using System;
using UnityEngine;

public enum MoPubAdPlacement { TopCenter, BottomCenter }

public static class MoPubAndroid {
  public static void createBanner(string adUnitId, MoPubAdPlacement position) { MoPubAndroidManager.raise(MoPubAndroidManager.onAdLoadedEvent); }
  public static void destroyBanner() { }
  public static void requestInterstitalAd(string adUnitId) { MoPubAndroidManager.raise(MoPubAndroidManager.onInterstitialLoadedEvent); }

  public static void showInterstitalAd() {
    MoPubAndroidManager.raise(MoPubAndroidManager.onInterstitialShownEvent);
    AdStandIn.Later(() => MoPubAndroidManager.raise(MoPubAndroidManager.onInterstitialDismissedEvent));
  }
}

public class MoPubAndroidManager : MonoBehaviour {
  public static Action onAdClickedEvent, onAdCollapsedEvent, onAdExpandedEvent, onAdFailedEvent, onAdLoadedEvent,
    onInterstitialClickedEvent, onInterstitialDismissedEvent, onInterstitialFailedEvent, onInterstitialLoadedEvent,
    onInterstitialShownEvent;

  internal static void raise(Action e) { if (e != null) e(); }
}
