// Stand-in for the StartApp ad SDK (StartAppWrapper): every ad asked for is received; a shown one is displayed, then hidden a frame later.
namespace StartApp {
  public class StartAppWrapper {
    public enum BannerType { AUTOMATIC, STANDARD, THREED }
    public enum BannerPosition { Top, Bottom }
    public enum InterstitialMode { AUTOMATIC, FULLPAGE, OVERLAY, OFFERWALL }

    public interface AdEventListener { void onReceiveAd(); }
    public interface AdDisplayListener { void adHidden(); void adDisplayed(); }

    public StartAppWrapper(string appId, string developerId, bool enableReturnAds) { }

    public void addBanner(BannerType type, BannerPosition position) { }
    public void removeBanner(BannerPosition position) { }
    public void loadAd(InterstitialMode mode, AdEventListener listener) { listener.onReceiveAd(); }

    public void showAd(AdDisplayListener listener) {
      listener.adDisplayed();
      AdStandIn.Later(listener.adHidden);
    }
  }
}
