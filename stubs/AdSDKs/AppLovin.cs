// Stand-in for the AppLovin plugin: an interstitial asked for is preloaded; a shown one is displayed, then hidden a frame later.
using System;

public static class AppLovin {
  public static event Action<string> onAppLovinEventReceived; // "DISPLAYEDINTER", "HIDDENINTER"
  static bool preloaded;

  public static void SetSdkKey(string sdkKey) { }
  public static void InitializeSdk() { }
  public static void PreloadInterstitial() { preloaded = true; }
  public static bool HasPreloadedInterstitial() => preloaded;

  public static void ShowInterstitial() {
    preloaded = false;
    onAppLovinEventReceived?.Invoke("DISPLAYEDINTER");
    AdStandIn.Later(() => onAppLovinEventReceived?.Invoke("HIDDENINTER"));
  }
}
