// Stand-in for the Chartboost SDK's ad calls (visibility and back key are in Chartboost.cs): an ad asked for is cached; a shown one is visible until the next frame, when a rewarded video is completed and the ad dismissed.
using System;

namespace ChartboostSDK {
  public static class ChartboostAds {
    public static event Action didDismissRewardedVideo;
    public static event Action<int> didCompleteRewardedVideo; // reward
    static bool interstitial, video;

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
      Chartboost.showing = true;
      AdStandIn.Later(() => { Chartboost.showing = false; dismissed(); });
    }
  }
}
