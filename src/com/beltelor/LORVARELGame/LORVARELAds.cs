/*
 * The game's ads facade: show or hide a banner, show interstitials and incentivized videos, and
 * suicide. LorvarelAdsLoggerImpl and LorvarelAdsNoOpImpl implement it.
 */
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame {
  public interface LORVARELAds {
    bool suicided { get; }
    bool interstitialShowing { get; }
    bool networkInitialized(AdNetwork network);
    /// <summary>Turns ads off for good (e.g. once no-ads is bought).</summary>
    void suicide();
    bool showBanner();
    void hideBanner();
    Option<AdNetwork> isIncentivizedAvailable();
    Option<Future<bool>> showIncentivized(AdNetwork network);
    bool showInterstitial();
  }
}
