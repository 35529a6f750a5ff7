// Stand-in for the InMobi Android plugin: a banner asked for arrives (onBannerRequestSucceededEvent); the game drives interstitials through the Java bridge.
using System;
using System.Collections.Generic;

public enum InMobiAdSize { BANNER_320x50, BANNER_728x90 }
public enum InMobiAdPosition { TOP, BOTTOM }
public enum IMErrorCode { }

public static class InMobiAndroid {
  public static void init(string appId, Dictionary<string, string> additionalParams) { }

  /// <summary>
  /// Fires the success event at once, inside this call; the real plugin reports the load later.
  /// </summary>
  public static void createBanner(InMobiAdPosition position, string appId, InMobiAdSize size, int refreshInterval) {
    var e = InMobiAndroidManager.onBannerRequestSucceededEvent;
    if (e != null) e();
  }

  public static void destroyBanner() { }
}

public static class InMobiAndroidManager {
  public static Action<Dictionary<string, object>> onBannerInteractionEvent, onInterstitialInteractionEvent;
  public static Action<IMErrorCode> onBannerRequestFailedEvent, onInterstitialFailedEvent;
  public static Action onBannerRequestSucceededEvent, onDismissBannerScreenEvent, onDismissInterstitialScreenEvent,
    onInterstitialLoadedEvent, onLeaveApplicationEvent, onShowBannerScreenEvent, onShowInterstitialScreenEvent;
}
