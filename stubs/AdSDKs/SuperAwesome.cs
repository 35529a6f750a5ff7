// Stand-in for the SuperAwesome plugin: a banner shows; an interstitial asked for loads, a shown one is shown, then closed a frame later.
using System;

public static class SuperAwesome {
  public static event Action onInterstitialShown, onInterstitialClosed;
  static bool loaded;

  public static void showBanner(string placementId, bool top, int heightPx, int refreshS) { }
  public static void hideBanner() { }
  public static void loadInterstitial(string placementId) { loaded = true; }
  public static bool hasInterstitial() => loaded;

  public static void showInterstitial(int sizePx) {
    loaded = false;
    onInterstitialShown?.Invoke();
    AdStandIn.Later(() => onInterstitialClosed?.Invoke());
  }
}
