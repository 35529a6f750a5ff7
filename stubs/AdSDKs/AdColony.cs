// Stand-in for the AdColony plugin: a configured zone's video is available; a shown one starts, and a frame later is watched to the end and finishes.
using System;

public static class AdColony {
  public static Action OnVideoStarted;
  public static Action<bool> OnVideoFinished;    // ad shown
  public static Action<bool, string, int> OnV4VCResult; // success, currency name, amount
  static string zone;

  public static void Configure(string appId, params string[] zoneIds) { zone = zoneIds[0]; }
  public static bool IsV4VCAvailable(string zoneId) => zoneId == zone;

  public static void ShowV4VC(bool popup, string zoneId) {
    OnVideoStarted?.Invoke();
    AdStandIn.Later(() => {
      OnV4VCResult?.Invoke(true, "coins", 1);
      OnVideoFinished?.Invoke(true);
    });
  }
}
