using System;
using System.Collections.Generic;
using System.Linq;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdNetwork {
    AdMob, AdBuddiz, Chartboost, RevMob, Applifier, Vungle, AdColony, iAd, InMobi, AppLovin, AirPush, MoPub,
    StartApp, Supersonic, SupersonicVideo, Leadbolt, LeadboltDirect, Smaato, Batch, SuperAwesome
  }

  public static class AdNetworkNames {
    /// <summary>
    /// Each network and its name in the config, looked up either way (an unknown one throws). The name
    /// is the lower-case enum name, with "-direct"/"-video" split off the two variants.
    /// </summary>
    public class Map {
      readonly Dictionary<AdNetwork, string> names = Enum.GetValues(typeof(AdNetwork)).Cast<AdNetwork>().ToDictionary(
        n => n, n => n.ToString().ToLower().Replace("direct", "-direct").Replace("video", "-video")
      );
      public string this[AdNetwork network] => names[network];
      public AdNetwork this[string name] { get {
        foreach (var kv in names) if (kv.Value == name) return kv.Key;
        throw new KeyNotFoundException($"Unknown ad network name: '{name}'");
      } }
    }

    public static readonly Map map = new Map();
    public static string name(AdNetwork network) => map[network];
  }
}
