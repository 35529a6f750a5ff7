using com.beltelor.LORVARELLib.Android;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Android {
  public static class AndroidView {
    // android.view.View.SYSTEM_UI_FLAG_* values.
    const int HIDE_NAVIGATION = 0x2, FULLSCREEN = 0x4, LAYOUT_STABLE = 0x100,
      LAYOUT_HIDE_NAVIGATION = 0x200, LAYOUT_FULLSCREEN = 0x400, IMMERSIVE_STICKY = 0x1000;

    /// <summary>
    /// Puts the activity in sticky immersive mode (navigation and status bars hidden); with
    /// stableLayout the layout keeps the bars' room, so it does not jump when they show. Android only.
    /// </summary>
    public static void hideNavigationBar(bool stableLayout) {
      if (Application.platform != RuntimePlatform.Android) return;
      var flags = HIDE_NAVIGATION | FULLSCREEN | IMMERSIVE_STICKY;
      if (stableLayout) flags |= LAYOUT_STABLE | LAYOUT_HIDE_NAVIGATION | LAYOUT_FULLSCREEN;
      AndroidActivity.runOnUI(() =>
        AndroidActivity.current.Call<AndroidJavaObject>("getWindow")
          .Call<AndroidJavaObject>("getDecorView").Call("setSystemUiVisibility", flags)
      );
    }
  }
}

// Imported by LORVARELGame.cs; this build calls no SDK helper from it.
namespace com.beltelor.LORVARELGame.UnitySDKs { }
