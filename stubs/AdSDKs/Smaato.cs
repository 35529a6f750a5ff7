// Stand-in for the Smaato (SOMA) Unity plugin: a banner load asked for is received (onReceiveBannerEvent); views show and hide silently.
using System;
using UnityEngine;

public static class SomaUnityPlugin {
  public static readonly AndroidJavaObject activity = new AndroidJavaObject("android.app.Activity");

  public static void initBannerView(long publisherId, long adSpaceId, int size, int position) { }
  public static void setAdType(int type) { }
  public static void setSearchQuery(string query) { }
  public static void setKeywordList(string keywords) { }
  public static void setCOPPA(bool enabled) { }
  public static void setLocationUpdateEnabled(bool enabled) { }
  public static void setAutoReloadFrequency(int seconds) { }
  public static void setAutoReloadEnabled(bool enabled) { }
  public static void showView() { }
  public static void hideView() { }

  /// <summary>
  /// Raises onReceiveBannerEvent at once, inside the call, while the real plugin answers only after
  /// a banner has loaded.
  /// </summary>
  public static void asyncLoadNewBanner() {
    var e = SomaEventManager.onReceiveBannerEvent;
    if (e != null) e();
  }
}

public class SomaEventManager : MonoBehaviour {
  public static Action onReceiveBannerEvent, noAdAvailableEvent, onWillOpenLandingPageEvent, onWillCloseLandingPageEvent;
}
