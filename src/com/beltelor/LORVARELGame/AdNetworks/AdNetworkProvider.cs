/*
 * Defines the shape every ad network provider shares: optional bundles of banner, interstitial and
 * rewarded-video functions, plus reactive flags telling whether an image or video ad is on screen.
 * Each network's apply builds these from SDK calls and passes them to BaseAdNetworkProvider, which
 * fills in defaults. RewardedVideo links one pending future to the SDK events that end a rewarded
 * video.
 */
using System;
using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// Returns whether the banner show was started.
  /// </summary>
  public delegate bool ShowBannerFn(BannerCfg.Type type);
  public delegate void HideBannerFn();
  public delegate void RefreshInterstitialFn();
  /// <summary>
  /// Returns false when no ad is ready to show.
  /// </summary>
  public delegate bool ShowInterstitialFn();

  public class BannerFns {
    public readonly ShowBannerFn show;
    public readonly HideBannerFn hide;
    public BannerFns(ShowBannerFn show, HideBannerFn hide) { this.show = show; this.hide = hide; }
  }

  public class InterstitialFns {
    public readonly RefreshInterstitialFn refresh;
    public readonly ShowInterstitialFn show;
    public InterstitialFns(RefreshInterstitialFn refresh, ShowInterstitialFn show) { this.refresh = refresh; this.show = show; }
  }

  public class IncentivizedFns {
    readonly Fn<bool> hasIncentivizedFn;
    readonly Fn<Future<bool>> showFn;
    public IncentivizedFns(Fn<bool> hasIncentivizedFn, Fn<Future<bool>> showFn) {
      this.hasIncentivizedFn = hasIncentivizedFn; this.showFn = showFn;
    }

    public bool check() => hasIncentivizedFn();
    /// <summary>Shows only when check() says one is ready; the future tells whether it was watched to the end.</summary>
    public Option<Future<bool>> show() => check() ? F.some(showFn()) : F.none<Future<bool>>();
  }

  /// <summary>The rewarded video playing now: its future tells whether it was watched to the end.</summary>
  class RewardedVideo {
    /// <summary>
    /// Holds the pending future between start and finish, and none otherwise.
    /// </summary>
    Option<FutureImpl<bool>> watched;
    /// <summary>
    /// Replaces any pending future; an earlier one is then never completed by this object.
    /// </summary>
    public Future<bool> start(string name) { var f = new FutureImpl<bool>(name); watched = F.some(f); return f; }
    /// <summary>
    /// Clears the future after completing it, so a second finish completes nothing.
    /// </summary>
    public void finish(bool completed) { watched.each(f => f.completeSuccess(completed)); watched = F.none<FutureImpl<bool>>(); }
  }

  public interface IAdNetworkProvider {
    AdNetwork network { get; }
    IRxVal<bool> imageInterstitialShowing { get; }
    IRxVal<bool> videoInterstitialShowing { get; }
    Option<BannerFns> bannerFns { get; }
    Option<InterstitialFns> interstitialFns { get; }
    Option<IncentivizedFns> incentivizedFns { get; }
  }

  public class BaseAdNetworkProvider : IAdNetworkProvider {
    public AdNetwork network { get; }
    /// <summary>
    /// Each network passes its own showing flag here or to the video slot, depending on whether its
    /// ads are images or videos.
    /// </summary>
    public IRxVal<bool> imageInterstitialShowing { get; }
    public IRxVal<bool> videoInterstitialShowing { get; }
    public Option<BannerFns> bannerFns { get; protected set; }
    public Option<InterstitialFns> interstitialFns { get; protected set; }
    public Option<IncentivizedFns> incentivizedFns { get; protected set; }

    /// <summary>A missing showing value stays false; a null function is none.</summary>
    public BaseAdNetworkProvider(
      AdNetwork network, IRxVal<bool> imageInterstitialShowing = null, IRxVal<bool> videoInterstitialShowing = null,
      BannerFns bannerFns = null, InterstitialFns interstitialFns = null, IncentivizedFns incentivizedFns = null
    ) {
      this.network = network;
      // A provider that passes no flag gets its own false value, which nothing sets.
      this.imageInterstitialShowing = imageInterstitialShowing ?? RxRef.a(false);
      this.videoInterstitialShowing = videoInterstitialShowing ?? RxRef.a(false);
      this.bannerFns = F.opt(bannerFns);
      this.interstitialFns = F.opt(interstitialFns);
      this.incentivizedFns = F.opt(incentivizedFns);
    }

    /// <summary>A screen whose long side is at most 1.6 times its short side counts as a tablet.</summary>
    public static bool isTablet =>
      Mathf.Max(Screen.width, Screen.height) <= 1.6f * Mathf.Min(Screen.width, Screen.height);

    // Handlers that log an SDK event in debug mode.
    public static Action logger0(string netName, string eventName) =>
      () => { if (Log.isDebug) Log.rdebug($"{netName}: {eventName}"); };
    /// <summary>
    /// Log.isDebug is checked each time the handler runs, not when it is made; the argument is
    /// written through string interpolation.
    /// </summary>
    public static Action<A> logger<A>(string netName, string eventName) =>
      a => { if (Log.isDebug) Log.rdebug($"{netName}: {eventName}({a})"); };
    public static Action<string> loggerS(string netName, string eventName) => logger<string>(netName, eventName);
  }
}
