/*
 * Offerwall settings: the StartApp ids, the enabled offerwall types with their weights, and
 * disableForNoAds. randomType picks one enabled type at random in proportion to its count.
 */
using System.Collections.ObjectModel;
using System.Linq;
using com.beltelor.LORVARELGame.Offerwalls;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Config {
  public class OfferwallsCfg {
    public class OfferwallEntry {
      public readonly LORVARELOfferwallType name;
      public readonly float count;
      public OfferwallEntry(LORVARELOfferwallType name, float count) { this.name = name; this.count = count; }
    }

    public readonly StartAppCfg.Ids startAppIds;
    public readonly ReadOnlyCollection<OfferwallEntry> enabled;
    public readonly bool disableForNoAds;

    public OfferwallsCfg(StartAppCfg.Ids startAppIds, ReadOnlyCollection<OfferwallEntry> enabled, bool disableForNoAds) {
      this.startAppIds = startAppIds; this.enabled = enabled; this.disableForNoAds = disableForNoAds;
    }

    /// <summary>A type picked at random, each entry weighted by its count; none when no count is above 0.</summary>
    public Option<LORVARELOfferwallType> randomType { get {
      // Entries whose count is 0 or below are dropped, so they can never be picked.
      var entries = enabled.Where(e => e.count > 0).ToList();
      var roll = UnityEngine.Random.Range(0f, entries.Sum(e => e.count));
      foreach (var e in entries) {
        // Example: with counts 1 and 3 the sum is 4. A roll of 2.5 fails the first entry (2.5 < 1)
        // and becomes 1.5, which is below 3, so the second entry is picked.
        if (roll < e.count) return F.some(e.name);
        roll -= e.count;
      }
      // Reached when the roll equals the sum, since Unity's float Range includes its max; the last
      // entry is then picked. With no entries the result is none.
      return entries.Count == 0 ? F.none<LORVARELOfferwallType>() : F.some(entries.Last().name);
    } }
  }
}
