using com.beltelor.LORVARELGame.Config;
using com.beltelor.LORVARELLib.Functional;
using StartApp;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Offerwalls {
  public enum LORVARELOfferwallType { StartApp }

  /// <summary>The offerwall the configuration picked; this game shows none of its own, so no calls yet.</summary>
  public interface LORVARELOfferwall { }

  public class NoOpOfferwall : LORVARELOfferwall {
    public static readonly NoOpOfferwall instance = new NoOpOfferwall();
  }

  /// <summary>StartApp's offerwall, on Android only.</summary>
  public class StartAppOfferwall : LORVARELOfferwall {
    StartAppOfferwall(StartAppWrapper ads) { }

    public static Option<LORVARELOfferwall> apply(StartAppCfg.Ids ids) =>
      Application.platform == RuntimePlatform.Android
      ? F.some<LORVARELOfferwall>(new StartAppOfferwall(new StartAppWrapper(ids.appId, ids.developerId, false)))
      : F.none<LORVARELOfferwall>();
  }
}
