// Stand-in for the AdBuddiz plugin: ads are cached once asked for; a shown one is shown, then hidden a frame later.
using System;

public static class AdBuddizBinding {
  public static event Action didShowAd, didHideAd;
  static bool cached;

  public static void SetAndroidPublisherKey(string publisherKey) { }
  public static void CacheAds() { cached = true; }
  public static bool IsReadyToShowAd() => cached;

  public static void ShowAd() {
    didShowAd?.Invoke();
    AdStandIn.Later(() => didHideAd?.Invoke());
  }
}
