/*
 * Settings for interstitials, incentivized videos and banners. Each one carries the
 * AdNetworkEmitter of networks that serve it. The file also holds the marker classes that choose
 * when ads are on. Optional triggers and delays are Options that a config may leave empty.
 */
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Config {
  public class InterstitialsCfg {
    public class Manual {
      public readonly int delay, cooldown;
      public Manual(int delay, int cooldown) { this.delay = delay; this.cooldown = cooldown; }
    }

    public class Midgame {
      public readonly int periodS, maxPeriodS;
      public readonly float counterMultiplier;
      public Midgame(int periodS, int maximumPeriodS, float counterMultiplier) {
        this.periodS = periodS; maxPeriodS = maximumPeriodS; this.counterMultiplier = counterMultiplier;
      }
    }

    public readonly Option<float> startDelay, quitDelay;
    public readonly Option<Manual> manual;
    public readonly Option<Midgame> midgame;
    public readonly int refreshPeriod, globalDelay, globalCooldown;
    public readonly AdNetworkEmitter adNetworks;
    /// <summary>
    /// Argument names differ from the fields: atStart fills startDelay, atQuit fills quitDelay,
    /// midGame fills midgame and refreshPeriodS fills refreshPeriod.
    /// </summary>
    public InterstitialsCfg(
      Option<float> atStart, Option<float> atQuit, Option<Manual> manual, Option<Midgame> midGame,
      int refreshPeriodS, int globalDelay, int globalCooldown, AdNetworkEmitter adNetworks
    ) {
      startDelay = atStart; quitDelay = atQuit; this.manual = manual; midgame = midGame;
      refreshPeriod = refreshPeriodS; this.globalDelay = globalDelay; this.globalCooldown = globalCooldown;
      this.adNetworks = adNetworks;
    }
  }

  public class IncentivizedCfg {
    public readonly AdNetworkEmitter adNetworks;
    public IncentivizedCfg(AdNetworkEmitter adNetworks) { this.adNetworks = adNetworks; }
  }

  public class BannerCfg {
    public enum Type { Top, Bottom }

    public readonly Type type;
    public readonly AdNetworkEmitter adNetworks;
    public BannerCfg(Type type, AdNetworkEmitter adNetworks) { this.type = type; this.adNetworks = adNetworks; }
  }

  /// <summary>
  /// A marker with no members, so the policy is told apart by its class. Never and IfNotPurchased
  /// carry no data, and Unlicensed carries data.
  /// </summary>
  public interface IAdsEnabledWhen { }

  public static class AdsEnabledWhen {
    public class Never : IAdsEnabledWhen { }
    public class IfNotPurchased : IAdsEnabledWhen { }
    public class Unlicensed : IAdsEnabledWhen {
      public readonly string androidPublicKey;
      public readonly float timeoutS;
      /// <summary>
      /// Its two values match the arguments of LVLChecker.check(timeoutS, publicKey), which fails
      /// when no licence answer arrives within the timeout.
      /// </summary>
      public Unlicensed(string androidPublicKey, float licenseCheckTimeoutS) {
        this.androidPublicKey = androidPublicKey; timeoutS = licenseCheckTimeoutS;
      }
    }
  }
}
