using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>Batch brings push and unlock offers, no ads: its provider has no ad functions.</summary>
  class BatchAdNet : BaseAdNetworkProvider {
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var enabled = config.batch.alwaysEnabled || config.adNetBannersEnabled(_ => _.batchEnabled) ||
        config.adNetInterstitialsEnabled(_ => _.batchEnabled) || config.adNetIncentivizedEnabled(_ => _.batchEnabled);
      return enabled ? setup(config.batch).map(_ => (IAdNetworkProvider) new BatchAdNet()) : F.none<IAdNetworkProvider>();
    }

    /// <summary>Starts Batch with the platform's key, between the game's setup callbacks; none on other platforms.</summary>
    public static Option<Batch.BatchPlugin> setup(BatchCfg cfg) {
      var key =
        Application.platform == RuntimePlatform.Android ? F.some(cfg.androidApiKey) :
        Application.platform == RuntimePlatform.IPhonePlayer ? F.some(cfg.iosApiKey) : F.none<string>();
      return key.map(k => {
        var plugin = new Batch.BatchPlugin();
        cfg.setupCallbacks.before(plugin);
        plugin.StartPlugin(k);
        cfg.setupCallbacks.after(plugin);
        return plugin;
      });
    }

    BatchAdNet() : base(AdNetwork.Batch) {}
  }
}
