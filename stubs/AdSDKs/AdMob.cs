// Stand-in for the Google Mobile Ads (AdMob) plugin: a banner loads; an interstitial asked for loads, a shown one opens, then closes a frame later.
using System;

namespace GoogleMobileAds.Api {
  public enum AdPosition { Top, Bottom }

  public class AdRequest {
    public class Builder {
      public Builder TagForChildDirectedTreatment(bool childDirected) => this;
      public AdRequest Build() => new AdRequest();
    }
  }

  public class BannerView {
    public BannerView(string adUnitId, AdPosition position) { }
    public void LoadAd(AdRequest request) { }
    public void Destroy() { }
  }

  public class InterstitialAd {
    public event Action AdOpened, AdClosed;
    bool loaded;

    public InterstitialAd(string adUnitId) { }
    public void LoadAd(AdRequest request) { loaded = true; }
    public bool IsLoaded() => loaded;

    public void Show() {
      loaded = false;
      AdOpened?.Invoke();
      AdStandIn.Later(() => AdClosed?.Invoke());
    }
  }
}
