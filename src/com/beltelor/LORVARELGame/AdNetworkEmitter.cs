/*
 * Builds a rotating sequence of ad networks from configuration. Each configured entry pairs a
 * network with a count, and the start-index setting chooses a strategy for where iteration begins:
 * a fixed position or a random one. The counts go to the CarouselEmitter base, and the strategy is
 * stored beside them. Per-network properties report whether a network appears in the list at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
    public class AdNetworkEmitter : CarouselEmitter<AdNetwork> {
        public readonly StartIndex startIndex;

        // { "start-index": -1, "networks": [{"name": "admob", "count": 5}, {"name": "adbuddiz", "count": 20}] }
        public static AdNetworkEmitter apply(IConfig config) {
            // A negative value such as -1 selects RandomStartIndex below; 0 or more is used as a
            // fixed position, so 3 becomes StaticStartIndex(3).
            var startIndex = config.getInt("start-index");

            // The LINQ query is lazy: each name is mapped through AdNetworkNames.map and paired
            // with its count only when counts is enumerated, not at this line.
            var counts = 
                from c in config.getSubConfigList("networks") 
                select F.t(AdNetworkNames.map[c.getString("name")], c.getInt("count"));

            StartIndex si;
            if (startIndex >= 0)
                si = new StaticStartIndex(startIndex);
            else
                si = new RandomStartIndex();

            return new AdNetworkEmitter(si, counts);
        }

        /// <summary>
        /// This class only stores and prints startIndex; turning it into an enumerator takes a call
        /// to its GetEnumerator with a CarouselEmitter.
        /// </summary>
        public AdNetworkEmitter(
            StartIndex startIndex, IEnumerable<Tpl<AdNetwork, int>> counts
        ) : base(counts) {
            this.startIndex = startIndex;
        }

        /// <summary>
        /// RandomStartIndex does not override ToString, so it prints as its type name.
        /// </summary>
        public override string ToString() {
            return String.Format(
                "AdNetworkEmmiter[{0}, counts: {1}]", 
                startIndex, itemsWithCounts.asString(true, false)
            );
        }

        // Networks
        public bool admobEnabled { get { return networkEnabled(AdNetwork.AdMob); } }
        public bool adbuddizEnabled { get { return networkEnabled(AdNetwork.AdBuddiz); } }
        public bool chartboostEnabled { get { return networkEnabled(AdNetwork.Chartboost); } }
        public bool revmobEnabled { get { return networkEnabled(AdNetwork.RevMob); } }
        public bool applifierEnabled { get { return networkEnabled(AdNetwork.Applifier); } }
        public bool vungleEnabled { get { return networkEnabled(AdNetwork.Vungle); } }
        public bool adcolonyEnabled { get { return networkEnabled(AdNetwork.AdColony); } }
        public bool iAdEnabled { get { return networkEnabled(AdNetwork.iAd); } }
        public bool inMobiEnabled { get { return networkEnabled(AdNetwork.InMobi); } }
        public bool appLovinEnabled { get { return networkEnabled(AdNetwork.AppLovin); } }
        public bool airPushEnabled { get { return networkEnabled(AdNetwork.AirPush); } }
        public bool moPubEnabled { get { return networkEnabled(AdNetwork.MoPub); } }
        public bool startAppEnabled { get { return networkEnabled(AdNetwork.StartApp); } }
        public bool supersonicEnabled { get { return networkEnabled(AdNetwork.Supersonic); } }
        public bool leadboltEnabled { get { return networkEnabled(AdNetwork.Leadbolt); } }
        public bool leadboltDirectEnabled { get { return networkEnabled(AdNetwork.LeadboltDirect); } }
        public bool smaatoEnabled { get { return networkEnabled(AdNetwork.Smaato); } }
        public bool batchEnabled { get { return networkEnabled(AdNetwork.Batch); } }
        public bool superAwesomeEnabled { get { return networkEnabled(AdNetwork.SuperAwesome); } }
        public bool supersonicVideoEnabled { get { return networkEnabled(AdNetwork.SupersonicVideo); } }

        /// <summary>
        /// A network counts as enabled when any entry in itemsWithCounts names it, whatever its
        /// count, so an entry with count 0 still yields true; each property above runs this linear
        /// scan.
        /// </summary>
        bool networkEnabled(AdNetwork network) {
            return itemsWithCounts.Any(a => a._1 == network);
        }

        // Determines where do we start iterating AdNetworkEmitter.
        public class StaticStartIndex : StartIndex {
            public readonly int index;
            public StaticStartIndex(int index) { this.index = index; }
            /// <summary>
            /// Passes the fixed index unchanged to the carousel's indexed enumerator.
            /// </summary>
            public IEnumerator<AdNetwork> GetEnumerator(CarouselEmitter<AdNetwork> ce) {
                return ce.GetEnumerator(index);
            }
            public override string ToString() { return "StaticStartIndex(" + index + ")"; }
        }
        /// <summary>
        /// Chosen for any negative start-index; leaves the starting point to
        /// GetRandomSkipEnumerator.
        /// </summary>
        public class RandomStartIndex : StartIndex {
            public IEnumerator<AdNetwork> GetEnumerator(CarouselEmitter<AdNetwork> ce) {
                return ce.GetRandomSkipEnumerator();
            }
        }
        /// <summary>
        /// Strategy that turns a carousel into an enumerator, so the start position chosen from
        /// config is applied by one call.
        /// </summary>
        public interface StartIndex {
            IEnumerator<AdNetwork> GetEnumerator(CarouselEmitter<AdNetwork> ce);
        }
    }
}
