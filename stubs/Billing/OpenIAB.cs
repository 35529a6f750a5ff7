// Stand-in for the OpenIAB (OnePF) billing plugin: billing supported, queried products known, nothing owned; every purchase fails as unpaid unless a test sets OpenIAB.standInPays. Events are raised at once, inside the call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OnePF {
  public class Options {
    public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
  }

  public class SkuDetails {
    public readonly string Sku, Price;
    public SkuDetails(string sku, string price) { Sku = sku; Price = price; }
    public override string ToString() => $"SkuDetails({Sku}, {Price})";
  }

  public class Purchase {
    public readonly string Sku, OrderId;
    public Purchase(string sku, string orderId) { Sku = sku; OrderId = orderId; }
    public override string ToString() => $"Purchase({Sku}, {OrderId})";
  }

  public class Inventory {
    readonly Dictionary<string, SkuDetails> details;
    readonly Dictionary<string, Purchase> purchases;

    public Inventory(Dictionary<string, SkuDetails> details, Dictionary<string, Purchase> purchases) {
      this.details = details;
      this.purchases = purchases;
    }

    public SkuDetails GetSkuDetails(string sku) => details.TryGetValue(sku, out var d) ? d : null;
    public Purchase GetPurchase(string sku) => purchases.TryGetValue(sku, out var p) ? p : null;
  }

  public static class OpenIABEventManager {
    public static Action billingSupportedEvent;
    public static Action<string> billingNotSupportedEvent, queryInventoryFailedEvent;
    public static Action<Inventory> queryInventorySucceededEvent;
    public static Action<Purchase> purchaseSucceededEvent;
    public static Action<int, string> purchaseFailedEvent;
  }

  public static class OpenIAB {
    // Only a test's own call may set this; then purchases succeed and stay owned until consumed.
    public static bool standInPays;
    static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();
    static int orders;

    public static void init(Options options) { OpenIABEventManager.billingSupportedEvent?.Invoke(); }

    public static void queryInventory(string[] skus) {
      OpenIABEventManager.queryInventorySucceededEvent?.Invoke(new Inventory(
        skus.Distinct().ToDictionary(s => s, s => new SkuDetails(s, "$0.99")),
        owned.Where(kv => skus.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value)
      ));
    }

    public static void purchaseProduct(string sku, string developerPayload = "") {
      if (!standInPays) {
        OpenIABEventManager.purchaseFailedEvent?.Invoke(6, "Purchase not paid (billing stand-in)");
        return;
      }
      var p = owned[sku] = new Purchase(sku, "stand-in." + ++orders);
      OpenIABEventManager.purchaseSucceededEvent?.Invoke(p);
    }

    public static void consumeProduct(Purchase purchase) { owned.Remove(purchase.Sku); }

    // Google Play keeps owned products in the inventory (queryInventory): nothing to restore.
    public static void restoreTransactions() { }
  }
}
