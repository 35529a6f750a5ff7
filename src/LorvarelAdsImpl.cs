/*
 * Sets up the ad networks that the config provides and routes banner, interstitial, incentivized
 * and midgame interstitial requests to them. The constructor passes each provider to setup, which
 * records that network's functions in per-kind dictionaries and chains its interstitial refresh.
 * It then builds enumerators over the configured network lists. Each show request goes through
 * tryDifferentNetworks, which advances the stored enumerator until one network succeeds or the try
 * limit is reached. Interstitials are gated by a manual cooldown and a global cooldown, both
 * measured in whole seconds of Time.time. Once suicide is called, the show and start methods are
 * refused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

public class LorvarelAdsImpl : LORVARELAds {
  /// <summary>
  /// Holds the maximum number of tries, the banner type passed to show, and an enumerator that is
  /// kept between calls, so each selection resumes after the network tried last.
  /// </summary>
  readonly Option<Tpl<int, BannerCfg.Type, IEnumerator<AdNetwork>>> banner;
  readonly Option<Tpl<int, IEnumerator<AdNetwork>>> interstitial;
  readonly Option<Tpl<int, IEnumerator<AdNetwork>>> incentivized;
  readonly Option<float> atStartInterstialDelay, atQuitInterstitialDelay;
  readonly Option<int> manualInterstitialCooldown;
  /// <summary>
  /// Zero when there is no interstitial config.
  /// </summary>
  readonly int globalCooldown;
  readonly Option<InterstitialsCfg.Midgame> midGameInterstitials;

  public bool suicided { get; private set; }
  /// <summary>
  /// Set to true by the coroutine when it starts and to false by stopMidgameInterstitials.
  /// startMidgameInterstitials reads it so that a loop already running is not started again.
  /// </summary>
  bool midGameInterstitialsRunning;
  // Each start makes a new loop; an older loop still waiting ends instead of going on beside it.
  int midGameInterstitialsLoop;
  public bool interstitialShowing { get; private set; }

  /// <summary>
  /// Both timestamps are whole seconds of Time.time. They are seeded in the constructor so that the
  /// first show can happen once the configured delay has passed.
  /// </summary>
  int lastManualInterstitial;
  int lastInterstitial;

  /// <summary>
  /// Starts as a no-op. setup appends each network's refresh with andThen, so one call refreshes
  /// every network that has interstitials.
  /// </summary>
  Act refreshInterstitialFn = delegate { };
  readonly HashSet<AdNetwork> initializedNetworks = new HashSet<AdNetwork>();
  readonly IDictionary<AdNetwork, BannerFns> bannerFns = new Dictionary<AdNetwork, BannerFns>();
  readonly IDictionary<AdNetwork, ShowInterstitialFn> showInterstitialFns = new Dictionary<AdNetwork, ShowInterstitialFn>();
  readonly IDictionary<AdNetwork, IncentivizedFns> incentivizedFns = new Dictionary<AdNetwork, IncentivizedFns>();

  Option<AdNetwork> lastBannerNetwork = F.none<AdNetwork>();

  public LorvarelAdsImpl(LORVARELConfig config) {
    // Dictionaries are keyed by network, so if two providers report the same network, the later
    // one replaces the earlier one's functions.
    AdMobAdNet.apply(config).each(setup);
    AdBuddizAdNet.apply(config).each(setup);
    ChartboostAdNet.apply(config).each(setup);
    RevMobAdNet.apply(config).each(setup);
    ApplifierAdNet.apply(config).each(setup);
    VungleAdNet.apply(config).each(setup);
    AdColonyAdNet.apply(config).each(setup);
    InMobiAdNet.apply(config).each(setup);
    AppLovinAdNet.apply(config).each(setup);
    SupersonicAdNet.apply(config).each(setup);
    BatchAdNet.apply(config).each(setup);
    AirPushAdNet.apply(config).each(setup);
    MoPubAdNet.apply(config).each(setup);
    StartAppAdNet.apply(config).each(setup);
    LeadboltAdNet.apply(config).each(setup);
    SmaatoAdNet.apply(config).each(setup);
    SuperAwesomeAdNet.apply(config).each(setup);

    // The banner enumerator begins at the configured startIndex rather than at the first network.
    banner = config.banner.map(cfg =>
      F.t(cfg.adNetworks.totalCount, cfg.type, cfg.adNetworks.startIndex.GetEnumerator(cfg.adNetworks))
    );

    interstitial = config.interstitials.map(cfg => {
      // The refresh coroutine is started only when interstitials are configured. It loops forever,
      // and suicide does not stop it.
      ASync.StartCoroutine(refreshInterstitials(cfg.refreshPeriod));
      return F.t(cfg.adNetworks.totalCount, cfg.adNetworks.GetEnumerator());
    });
    incentivized = config.incentivized.map(cfg =>
      F.t(cfg.adNetworks.totalCount, cfg.adNetworks.GetEnumerator())
    );

    atStartInterstialDelay = config.interstitials.flatMap(a => a.startDelay);
    atQuitInterstitialDelay = config.interstitials.flatMap(a => a.quitDelay);

    var manual = config.interstitials.flatMap(a => a.manual);
    // Seeds the manual timer so the first manual interstitial is allowed once Time.time passes the
    // configured delay. With cooldown 60 and delay 30 it stores -30, and lastManualInterstitial +
    // cooldown in showInterstitial then yields 30.
    // Without manual config the cooldown is none, so showInterstitial never reads this value.
    lastManualInterstitial = manual.map(a => 0 - a.cooldown + a.delay).getOrElse(() => int.MinValue);
    manualInterstitialCooldown = manual.map(a => a.cooldown);

    midGameInterstitials = config.interstitials.flatMap(a => a.midgame);
    // Works the same way as the manual seed. With globalCooldown 120 and globalDelay 10 it stores
    // -110, so the first interstitial is allowed from second 10. Without config it stays
    // int.MinValue and the cooldown is 0, so the sum cannot overflow.
    lastInterstitial = config.interstitials.map(a => 0 - a.globalCooldown + a.globalDelay).getOrElse(() => int.MinValue);
    globalCooldown = config.interstitials.map(a => a.globalCooldown).getOrElse(() => 0);
  }

  public bool networkInitialized(AdNetwork network) {
    return initializedNetworks.Contains(network);
  }

  /// <summary>
  /// Stops the midgame loop and hides the banner before setting the flag. hideBanner does not check
  /// suicided, so the order does not matter for it.
  /// </summary>
  public void suicide() {
    if (Log.isDebug) Log.rdebug("LORVARELAds suicided");
    stopMidgameInterstitials();
    hideBanner();
    suicided = true;
  }

  void setup(IAdNetworkProvider provider) {
    provider.bannerFns.each(t => {
      bannerFns[provider.network] = t;
      if (Log.isDebug) Log.rdebug("{0} banners initialized.".fmt(provider.network));
    });
    provider.interstitialFns.each(t => {
      refreshInterstitialFn = refreshInterstitialFn.andThen(() => t.refresh());
      showInterstitialFns[provider.network] = t.show;
      if (Log.isDebug) Log.rdebug("{0} interstitials initialized.".fmt(provider.network));
    });
    provider.incentivizedFns.each(t => {
      incentivizedFns[provider.network] = t;
      if (Log.isDebug) Log.rdebug("{0} incentivized initialized.".fmt(provider.network));
    });

    provider.imageInterstitialShowing.subscribe(showing => interstitialShowing = showing);
    // Video interstitials also pause all audio while they are showing. Image interstitials only
    // update interstitialShowing.
    provider.videoInterstitialShowing.subscribe(showing => AudioListener.pause = interstitialShowing = showing);

    com.beltelor.LORVARELGame.LORVARELGame.instance.analytics.Event(
      "ad-network", "init",
      AdNetworkNames.name(provider.network)
    );

    // A network counts as initialized even if its provider supplied no functions of any kind.
    initializedNetworks.Add(provider.network);
  }

  // Banners
  public bool showBanner() {
    if (suicided) return false;
    
    // Hiding first means at most one network's banner is tracked at a time.
    hideBanner();
    var ret = banner;
    // If no network accepts the banner, lastBannerNetwork is none. The method still returns true
    // whenever banners are configured.
    ret = ret.tap(t => lastBannerNetwork = tryDifferentNetworks(
      t._1, t._3, "banner",
      network => bannerFns.get(network).fold(
        () => false,
        bfns => bfns.show(t._2)
      )
    ));
    return ret.isDefined;
  }

  public void hideBanner() {
    lastBannerNetwork.each(network =>
      bannerFns.get(network).each(f => f.hide())
    );
    // Cleared so that a second hide does not call the old network again.
    lastBannerNetwork = F.none<AdNetwork>();
  }

  // Interstitials
  IEnumerator refreshInterstitials(int period) {
    // The same WaitForSeconds is reused. The first refresh happens immediately, and later ones
    // follow every period.
    var waitFor = new WaitForSeconds(period);
    while (true) {
      if (Log.isDebug) Log.rdebug("Requested new interstitials");
      refreshInterstitialFn();
      yield return waitFor;
    }
  }

  // Incentiviseds
  public Option<AdNetwork> isIncentivizedAvailable() {
    Option<AdNetwork> found = F.none<AdNetwork>();
    incentivized.each(t => {
      found = tryDifferentNetworks(
        t._1, t._2, "incentivized",
        network => incentivizedFns.get(network).fold(
          () => false,
          incFns => incFns.check()
        ),
        false
      );
    });
    return found;
  }

  public Option<Future<bool>> showIncentivized() {
    // The availability check advances the shared enumerator. The result is none if nothing is
    // available or if that network's show returns none.
    return isIncentivizedAvailable().flatMap(showIncentivized);
  }

  public Option<Future<bool>> showIncentivized(AdNetwork network) {
    return incentivizedFns.get(network).flatMap(a => a.show());
  }

  // Interstitials
  public bool showInterstitial() {
    if (suicided) return false;

    // Always returns false when there is no manual config.
    return manualInterstitialCooldown.fold(
      () => false,
      cooldown => {
        var now = (int) Time.time;
        var nextAvailableInterstitialShowTime = lastManualInterstitial + cooldown;
        // Strictly greater, so the exact boundary second is refused. The global check in
        // showInterstitialImpl admits equality.
        if (now > nextAvailableInterstitialShowTime) {
          // The manual timestamp is updated before the global check, so a request that the global
          // cooldown then refuses still starts a new manual cooldown.
          lastManualInterstitial = now;
          return showInterstitialImpl();
        }
        if (Log.isDebug) Log.rdebug(
          "Last manual interstitial shown at {0}, ".fmt(lastManualInterstitial) +
          "now is {0}, needed at least {1}".fmt(now, nextAvailableInterstitialShowTime)
        );
        return false;
      }
    );
  }

  /// <summary>
  /// Shared by the manual, start, quit and midgame paths. Example: with lastInterstitial 100 and
  /// globalCooldown 60, second 159 is refused and second 160 passes. The method returns true
  /// whenever interstitials are configured, even if no network had one to show.
  /// </summary>
  bool showInterstitialImpl() {
    if (suicided) return false;

    var nextAvailableInterstitialShowTime = lastInterstitial + globalCooldown;
    var now = (int) Time.time;
    if (now < nextAvailableInterstitialShowTime) {
      if (Log.isDebug) Log.rdebug(
        "Last interstitial shown at {0}, ".fmt(lastInterstitial) +
        "now is {0}, needed at least {1}".fmt(now, nextAvailableInterstitialShowTime)
      );
      return false;
    }
    var ret = interstitial;
    ret = ret.tap(t => tryDifferentNetworks(
      t._1, t._2, "interstitial",
      network => showInterstitialFns.get(network).fold(
        () => false,
        f => {
          var ret2 = f();
          // Only a successful show restarts the global cooldown.
          if (ret2) lastInterstitial = (int) Time.time;
          return ret2;
        }
      )
    ));
    return ret.isDefined;
  }

  /// <summary>
  /// Stops at the first success, after maxTries attempts, or when the enumerator runs out. Example:
  /// with maxTries 3 and networks A, B, C, D where only C succeeds, it tries A, B and C and returns
  /// C; the next call then starts at D.
  /// </summary>
  Option<AdNetwork> tryDifferentNetworks(
    int maxTries, IEnumerator<AdNetwork> networks, string purpose, Fn<AdNetwork, bool> tryFn, bool spamLog = true
  ) {
    var ret = F.none<AdNetwork>();
    var tries = 0;
    if (spamLog && Log.isDebug) Log.rdebug("Trying to select Ad Network for {0}.".fmt(purpose));
    while(ret.isEmpty && tries < maxTries && networks.MoveNext()) {
      tries++;
      var network = networks.Current;
      if (spamLog && Log.isDebug) Log.rdebug("Ad Network selection try {0} for {1}: {2}".fmt(tries, purpose, network));
      if (tryFn(network))
        ret = F.some(network);
      if (ret.isDefined) {
        com.beltelor.LORVARELGame.LORVARELGame.instance.analytics.Event(
          "ad-" + purpose, "show",
          AdNetworkNames.name(network)
        );

        if (Log.isDebug)
          Log.rdebug(
            "Selected {0} (try {1}) for {2}".fmt(networks.Current, tries, purpose)
          );
      }
    }
    if (ret.isEmpty) {
      // A no-fill event is recorded only for interstitials.
      if (purpose == "interstitial") {
        com.beltelor.LORVARELGame.LORVARELGame.instance.analytics.Event("ad-" + purpose, "no-fill", null);
      }

      if (spamLog && Log.isDebug) {
        Log.rdebug("Selection of {0} failed in {1} tries.".fmt(purpose, tries));
      }
    }
    return ret;
  }

  /// <summary>
  /// Only schedules the show, so the result tells whether a start delay is configured, not whether
  /// an ad appeared. The delayed call checks suicided again when it runs.
  /// </summary>
  public bool showStartInterstitial() {
    if (suicided) return false;

    if (Log.isDebug) Log.rdebug("Show start interstitial:{0}".fmt(atStartInterstialDelay));
    atStartInterstialDelay.each(delay => ASync.WithDelay(delay, () => showInterstitialImpl()));
    return atStartInterstialDelay.isDefined;
  }

  public bool showQuitInterstitial() {
    if (suicided) return false;

    if (Log.isDebug) Log.rdebug("Show quit interstitial:{0}".fmt(atQuitInterstitialDelay));
    atQuitInterstitialDelay.each(delay =>
      ASync.WithDelay(delay, () => showInterstitialImpl())
    );
    return atQuitInterstitialDelay.isDefined;
  }

  // Midgame interstitials
  public bool startMidgameInterstitials() {
    if (suicided) return false;
    // Returns true without starting a second loop.
    if (midGameInterstitialsRunning) return true;  
  
    midGameInterstitials.each(mg => ASync.StartCoroutine(midgameInterstitialsEnumerator(mg)));
    return midGameInterstitials.isDefined;
  }

  public void stopMidgameInterstitials() {
    // The running loop notices this only after its current wait ends.
    midGameInterstitialsRunning = false;
  }

  IEnumerator midgameInterstitialsEnumerator(InterstitialsCfg.Midgame mg) {
    var counter = 1f;
    var loop = ++midGameInterstitialsLoop;
    midGameInterstitialsRunning = true;
    while (midGameInterstitialsRunning && loop == midGameInterstitialsLoop) {
      // The wait grows with each show and is capped. With periodS 60, counterMultiplier 1.5 and
      // maxPeriodS 150, the waits are 90, then 150 (the capped value of 180), and stay at 150
      // after that.
      var wait = Math.Min(mg.periodS * counter * mg.counterMultiplier, mg.maxPeriodS);
      if (Log.isDebug) Log.rdebug("Waiting for midgame interstitial: wait={0} counter={1}".fmt(wait, counter));
      yield return new WaitForSeconds(wait);
      // Re-check after the wait, because stopMidgameInterstitials (and a new start) may have been
      // called while waiting. The counter then stays as it was.
      if (midGameInterstitialsRunning && loop == midGameInterstitialsLoop) {
        if (Log.isDebug) Log.rdebug("Showing midgame interstitial: counter={0}".fmt(counter));
        // The result is ignored, so the counter grows even when no interstitial was shown.
        showInterstitialImpl();
        counter++;
      }
    }
    if (Log.isDebug) Log.rdebug("Stopping midgame interstitial as requested: counter={0}".fmt(counter));
  }
}
