using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public static class Platform {
    /// <summary>"android", "ios", "editor", or the platform's name in lower case.</summary>
    public static string name { get {
      if (Application.isEditor) return "editor";
      switch (Application.platform) {
        case RuntimePlatform.Android: return "android";
        case RuntimePlatform.IPhonePlayer: return "ios";
        default: return Application.platform.ToString().ToLower();
      }
    } }

    /// <summary>A store or device variant of the platform; this build ships one variant per platform, so "".</summary>
    public static string subname => "";
  }

  public static class ScreenUtils {
    // Percentages (0-100) of the screen's size, in pixels.
    public static float pWidthToAbs(float percent) => percent * Screen.width / 100f;
    public static float pHeightToAbs(float percent) => percent * Screen.height / 100f;
  }
}
