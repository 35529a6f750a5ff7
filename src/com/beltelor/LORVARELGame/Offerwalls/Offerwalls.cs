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

  /// <summary>StartApp's offerwall, on Android only: making it sets the StartApp SDK up.</summary>
  public class StartAppOfferwall : LORVARELOfferwall {
    StartAppOfferwall(StartAppCfg.Ids ids) { new StartAppWrapper(ids.appId, ids.developerId, false); }

    public static Option<LORVARELOfferwall> apply(StartAppCfg.Ids ids) =>
      Application.platform == RuntimePlatform.Android
      ? F.some<LORVARELOfferwall>(new StartAppOfferwall(ids))
      : F.none<LORVARELOfferwall>();
  }
}
