/*
 * LORVARELAds with every ad off: it reports itself as suicided and shows nothing. It answers false
 * or none to every query. Its constructor still runs BatchAdNet.setup with the given BatchCfg.
 */
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame {
  /// <summary>Every ad off (as if suicided); Batch is still set up, as LorvarelAdsImpl does.</summary>
  public class LorvarelAdsNoOpImpl : LORVARELAds {
    public LorvarelAdsNoOpImpl(BatchCfg batch) { BatchAdNet.setup(batch); }

    public bool suicided => true;
    public bool interstitialShowing => false;
    public bool networkInitialized(AdNetwork network) => false;
    /// <summary>
    /// Does nothing, since suicided is already always true.
    /// </summary>
    public void suicide() { }
    public bool showBanner() => false;
    public void hideBanner() { }
    public Option<AdNetwork> isIncentivizedAvailable() => F.none<AdNetwork>();
    public Option<Future<bool>> showIncentivized(AdNetwork network) => F.none<Future<bool>>();
    public bool showInterstitial() => false;
  }
}
