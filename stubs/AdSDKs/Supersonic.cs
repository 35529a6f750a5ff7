// Stand-in for the Supersonic plugin: a rewarded video is available once started; a shown one opens, and a frame later rewards its placement and closes.
using System;

public static class SupersonicAgent {
  public static event Action onRewardedVideoAdOpenedEvent, onRewardedVideoAdClosedEvent;
  public static event Action<string> onRewardedVideoAdRewardedEvent; // placement name
  static bool started;

  public static void initRewardedVideo(string appKey, string userId) { started = true; }
  public static bool isRewardedVideoAvailable() => started;

  public static void showRewardedVideo(string placementName) {
    onRewardedVideoAdOpenedEvent?.Invoke();
    AdStandIn.Later(() => {
      onRewardedVideoAdRewardedEvent?.Invoke(placementName);
      onRewardedVideoAdClosedEvent?.Invoke();
    });
  }
}
