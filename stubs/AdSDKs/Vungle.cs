// Stand-in for the Vungle plugin: an ad is available once started; a played one starts, and a frame later is viewed to the end and ends.
using System;

public static class Vungle {
  public static event Action onAdStartedEvent;
  public static event Action<bool> onAdFinishedEvent; // completed view
  static bool started;

  public static void init(string appId) { started = true; }
  public static bool isAdvertAvailable() => started;

  public static void playAd(bool incentivized) {
    onAdStartedEvent?.Invoke();
    AdStandIn.Later(() => onAdFinishedEvent?.Invoke(true));
  }
}
