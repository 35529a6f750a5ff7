// Stand-in for the Chartboost SDK: an ad asked for is cached; a shown one is visible until the next frame (or the back key, which it consumes), when a rewarded video is completed and the ad dismissed.
using System;

namespace ChartboostSDK {
  public static class Chartboost {
    public static event Action didDismissRewardedVideo;
    public static event Action<int> didCompleteRewardedVideo; // reward
    static bool interstitial, video;
    internal static bool showing;

    public static bool isImpressionVisible() => showing;

    public static void init(string appId, string appSignature) { }
    public static void cacheInterstitial() { interstitial = true; }
    public static bool hasInterstitial() => interstitial;
    public static void showInterstitial() { interstitial = false; show(() => { }); }
    public static void cacheRewardedVideo() { video = true; }
    public static bool hasRewardedVideo() => video;

    public static void showRewardedVideo() {
      video = false;
      show(() => { didCompleteRewardedVideo?.Invoke(1); didDismissRewardedVideo?.Invoke(); });
    }

    static void show(Action dismissed) {
      showing = true;
      AdStandIn.Later(() => { showing = false; dismissed(); });
    }
  }

  public static class CBExternal {
    // True (the press is the ad's) only while an ad is showing; it closes the ad.
    public static bool onBackPressed() {
      if (!Chartboost.showing) return false;
      Chartboost.showing = false;
      return true;
    }
  }
}
