// Stand-in for the Chartboost SDK: an ad is visible from its show until the next frame (or the back key, which it consumes).
namespace ChartboostSDK {
  public static class Chartboost {
    internal static bool showing;

    public static bool isImpressionVisible() => showing;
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
