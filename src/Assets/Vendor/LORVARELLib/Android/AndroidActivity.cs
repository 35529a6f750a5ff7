/*
 * Reaches the running Android activity through Unity's Java bridge: the activity is fetched once
 * and then cached, the version name is asked of the package manager on every read, and actions
 * reach the UI thread wrapped in a Java Runnable proxy.
 */
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Android {
  public static class AndroidActivity {
    static AndroidJavaObject _current;

    /// <summary>The running Unity activity.</summary>
    public static AndroidJavaObject current { get {
      // Only the first read does the Java lookup; later reads reuse the cached object.
      return _current ?? (_current =
        new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"));
    } }

    /// <summary>The app's version name from its package info.</summary>
    public static string versionName { get {
      var packageName = current.Call<string>("getPackageName");
      return current.Call<AndroidJavaObject>("getPackageManager")
        .Call<AndroidJavaObject>("getPackageInfo", packageName, 0).Get<string>("versionName");
    } }

    /// <summary>Runs the action on the Android UI thread.</summary>
    public static void runOnUI(Act action) { current.Call("runOnUiThread", new Runnable(action)); }

    class Runnable : AndroidJavaProxy {
      readonly Act action;
      public Runnable(Act action) : base("java.lang.Runnable") { this.action = action; }
      public void run() { action(); }
    }
  }
}
