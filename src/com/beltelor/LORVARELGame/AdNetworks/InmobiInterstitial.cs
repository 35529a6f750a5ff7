/*
 * Wraps one native interstitial so it can be built on the Android UI thread and queried from Unity
 * code. The constructor picks the listeners and queues loadInterstitial on the UI thread. That
 * method builds the Java object, attaches the listeners and starts the load, and only then
 * publishes the object through the volatile fields. isReady and hasFailed check loaded first, so
 * they can be called before the object exists. IncentivisedListener turns the incentive completion
 * callback into a future, and InterstitialListener records failure and load callbacks as flags.
 */
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Threads;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// The Java IMInterstitial is built later on the UI thread. Until loaded is true, imInterstitial is
  /// null and getState must not be called.
  /// </summary>
  class InmobiInterstitial {
    volatile AndroidJavaObject imInterstitial;
    public volatile bool loaded;
    /// <summary>
    /// Set only for incentivized instances and null otherwise, so a completed future exists only
    /// for those.
    /// </summary>
    public IncentivisedListener incListener;
    public InterstitialListener interstitialListener;
    readonly string id;

    public InmobiInterstitial(
      string id, bool isIncentivized
    ) {
      this.id = id;
      if (isIncentivized) {
        incListener = new IncentivisedListener();
      }
      interstitialListener = new InterstitialListener(id);
      // The constructor returns before the Java object exists, and loaded stays false until the
      // queued call runs.
      AndroidActivity.runOnUI(loadInterstitial);
    }

    void loadInterstitial() {
      var interstitial = new AndroidJavaObject("com.inmobi.monetization.IMInterstitial", AndroidActivity.current, id);
      if (incListener != null) {
        interstitial.Call("setIMIncentivisedListener", incListener);
      }
      interstitial.Call("setIMInterstitialListener", interstitialListener);
      interstitial.Call("setRefTagParam", "tp", "unity");
      interstitial.Call("loadInterstitial");

      // The object is assigned before loaded is set, so a reader that sees loaded as true also
      // sees imInterstitial as non-null.
      imInterstitial = interstitial;
      loaded = true;
    }

    /// <summary>
    /// Queued on the UI thread without waiting; InMobiAdNet checks isReady first, since
    /// imInterstitial is null until loading finishes.
    /// </summary>
    public void show() {
      AndroidActivity.runOnUI(delegate {
        imInterstitial.Call("show");
      });
    }

    public string getState() {
      // The state enum's name is lowercased so it can be compared with "ready".
      return imInterstitial.Call<AndroidJavaObject>("getState").Call<string>("toString").ToLower();
    }

    public bool isReady() {
      // loaded is checked first because getState reads imInterstitial, which is null before loading.
      return loaded && getState() == "ready";
    }

    public bool hasFailed() {
      // Reports false until loaded is true, whatever the listener has recorded.
      return loaded && interstitialListener.failed;
    }
  }

  class IncentivisedListener : AndroidJavaProxy {
    readonly FutureImpl<bool> _completed = new FutureImpl<bool>("InMobiIncentivized");
    public Future<bool> completed { get { return _completed; } }

    public IncentivisedListener() : base("com.inmobi.monetization.IMIncentivisedListener") { }

    public void onIncentCompleted(AndroidJavaObject paramIMInterstitial, AndroidJavaObject paramMap) {
      // The callback runs off the Unity main thread, so completion is posted to the main thread;
      // this future can only complete with true.
      OnMainThread.run(delegate {
        Log.rdebug("Inmobi onIncentCompleted main thread");
        _completed.completeSuccess(true);
      });
      if (Log.isDebug) Log.rdebug("Inmobi onIncentCompleted: " + paramIMInterstitial.Call<string>("toString"));
    }
  }

  class InterstitialListener : AndroidJavaProxy {
    readonly string name;
    public bool loaded = false;
    public bool failed = false;

    public InterstitialListener(string name) : base("com.inmobi.monetization.IMInterstitialListener") {
      this.name = name;
    }

    /// <summary>
    /// Every listener callback arrives here by method name; only failure and load are recorded, and
    /// each call returns null.
    /// </summary>
    public override AndroidJavaObject Invoke(string methodName, object[] args) {
      if (Log.isDebug) Log.rdebug($"Inmobi interstitial event for {name} : {methodName}");
      if (methodName == "onInterstitialFailed") {
        // The second argument of the failure callback holds the error code that is logged.
        if (Log.isDebug) Log.rdebug("Inmobi failed code: " + ((AndroidJavaObject)args[1]).Call<string>("toString"));
        // This flag is never cleared, so a failed instance stays failed and InMobiAdNet replaces
        // it on the next refresh.
        failed = true;
      }

      if (methodName == "onInterstitialLoaded") {
        loaded = true;
      }

      return null;
    }
  }
}
