/*
 * Implements LORVARELAds for the editor by logging each call with a "LORVARELAds: " prefix. Every
 * query answers false or none, so the game never sees an ad as available or shown.
 */
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame {
  /// <summary>The editor's ads: each call is logged, nothing is shown.</summary>
  public class LorvarelAdsLoggerImpl : LORVARELAds {
    public bool suicided { get; private set; }
    public bool interstitialShowing => false;

    /// <summary>
    /// log returns false so that each bool member can log and report failure in one expression.
    /// logNone does the same for Option results.
    /// </summary>
    static bool log(string call) { Log.info("LORVARELAds: " + call); return false; }
    static Option<A> logNone<A>(string call) { log(call); return F.none<A>(); }

    public bool networkInitialized(AdNetwork network) => log($"networkInitialized({network})");
    /// <summary>
    /// Only sets the flag; every call after it still logs as before.
    /// </summary>
    public void suicide() { log("suicide"); suicided = true; }
    public bool showBanner() => log("showBanner");
    public void hideBanner() => log("hideBanner");
    public Option<AdNetwork> isIncentivizedAvailable() => logNone<AdNetwork>("isIncentivizedAvailable");
    public Option<Future<bool>> showIncentivized(AdNetwork network) => logNone<Future<bool>>($"showIncentivized({network})");
    public bool showInterstitial() => log("showInterstitial");
  }
}
