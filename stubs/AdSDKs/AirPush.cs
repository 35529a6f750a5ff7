// Stand-in for the AirPush plugin: a banner shows; a smartwall asked for is cached, a shown one is shown, then closed a frame later.
using System;

public static class AirPush {
  public static event Action onSmartWallShown, onSmartWallClosed;
  static bool cached;

  public static void showBanner(bool top) { }
  public static void hideBanner() { }
  public static void cacheSmartWall() { cached = true; }
  public static bool isSmartWallCached() => cached;

  public static void showSmartWall() {
    cached = false;
    onSmartWallShown?.Invoke();
    AdStandIn.Later(() => onSmartWallClosed?.Invoke());
  }
}
