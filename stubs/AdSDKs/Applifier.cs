// Stand-in for the Applifier Impact video plugin: campaigns are ready once started; a shown video plays, and a frame later is watched to the end and hidden.
using System;

public static class ApplifierImpact {
  public static event Action onShow, onHide;
  public static event Action<string, bool> onVideoCompleted; // reward item key, skipped
  static bool started;
  static string rewardItemKey;

  public static void init(string gameId) { started = true; }
  public static bool canShowCampaigns() => started;
  public static void setZone(string zoneId) { }
  public static void setRewardItemKey(string key) { rewardItemKey = key; }

  public static void showImpact() {
    onShow?.Invoke();
    AdStandIn.Later(() => {
      onVideoCompleted?.Invoke(rewardItemKey, false);
      onHide?.Invoke();
    });
  }
}
