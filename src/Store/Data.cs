/*
 * Static catalogue of in-app products: coin packs, world unlock packs, and both joined together.
 * Each ProductDef pairs a store id with a value and a cost, and ShopScreen adds a coin pack's
 * value to the player's coins when the purchase succeeds.
 */
using System.Linq;

namespace Store {
  public static class Data {

    public static readonly ProductDef[] COIN_PACKS = {
      new ProductDef(
          "com.beltelor.slicethecheese.inapp.coins_pack_1000",
          3000, 99
      ),
      new ProductDef(
          "com.beltelor.slicethecheese.inapp.coins_pack_3000",
          11000, 299
      ),
      new ProductDef(
          "com.beltelor.slicethecheese.inapp.coins_pack_10000",
          30000, 699
      ),
      new ProductDef(
          "com.beltelor.slicethecheese.inapp.coins_pack_50000",
          100000, 1499
      )
    };

    /// <summary>
    /// Each value is the world number named in its id.
    /// </summary>
    public static readonly ProductDef[] WORLD_PACKS = {
      new ProductDef(
        "com.beltelor.slicethecheese.inapp.world_2", 
        2, 99
      ),
      new ProductDef( 
        "com.beltelor.slicethecheese.inapp.world_3", 
        3, 99 
      ),
      new ProductDef(
        "com.beltelor.slicethecheese.inapp.world_4",
        4, 99
      ),
      new ProductDef(
        "com.beltelor.slicethecheese.inapp.world_5",
        5, 99
      ),
      new ProductDef( 
        "com.beltelor.slicethecheese.inapp.world_6",
        6, 99
      )
    };

    /// <summary>
    /// Coin packs come first, so indices 0 to 3 match COIN_PACKS.
    /// </summary>
    public static readonly ProductDef[] ALL_PACKS = COIN_PACKS.Concat(WORLD_PACKS).ToArray();

    public class ProductDef {
      public readonly string iOsId;
      public readonly string androidId;
      public readonly int value;
      public readonly int cost;

      public ProductDef(string iOsId, string androidId, int value, int cost) {
        this.iOsId = iOsId;
        this.androidId = androidId;
        this.value = value;
        this.cost = cost;
      }

      /// <summary>
      /// Uses one id for both stores.
      /// </summary>
      public ProductDef(string id, int value, int cost) : this(id, id, value, cost) {}

      /// <summary>
      /// Returns the Android id, which equals the iOS id for products built with the three-argument
      /// constructor.
      /// </summary>
      public string id { get { return androidId; } }
    }
  }
}
