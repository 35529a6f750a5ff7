/*
 * Reads the optional "more-games" and "rate" link strings from an IConfig once, at construction.
 */
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Config {
  public class LinksCfg {
    public readonly Option<string> moreGames, rate;

    public LinksCfg(IConfig cfg) {
      moreGames = cfg.optString("more-games");
      rate = cfg.optString("rate");
    }
  }
}
