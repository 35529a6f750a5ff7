using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using OnePF;

/// <summary>
/// The game's billing wrapper: turns the OpenIAB calls and their events into futures. OpenIAB
/// answers requests in the order they were made and runs one purchase at a time, so queries wait
/// in a queue and a purchase started while another is pending fails at once.
/// </summary>
public static class TLPIAB {
  public class SKUWithPurchase {
    public readonly SkuDetails sku;
    public readonly Option<Purchase> purchase;

    public SKUWithPurchase(SkuDetails sku, Option<Purchase> purchase) {
      this.sku = sku;
      this.purchase = purchase;
    }

    public override string ToString() => $"SKUWithPurchase[{sku}, {purchase}]";
  }

  public class BillingException : Exception { public BillingException(string message) : base(message) { } }

  static readonly FutureImpl<bool> _billingSupported = new FutureImpl<bool>("TLPIAB.billingSupported");
  public static Future<bool> billingSupported => _billingSupported;

  static readonly Queue<Tpl<string[], FutureImpl<List<SKUWithPurchase>>>> queries =
    new Queue<Tpl<string[], FutureImpl<List<SKUWithPurchase>>>>();
  static FutureImpl<Purchase> pendingPurchase;

  static TLPIAB() {
    OpenIABEventManager.billingSupportedEvent += () => { if (_billingSupported.pureValue.isEmpty) _billingSupported.completeSuccess(true); };
    OpenIABEventManager.billingNotSupportedEvent += _ => { if (_billingSupported.pureValue.isEmpty) _billingSupported.completeSuccess(false); };
    OpenIABEventManager.queryInventorySucceededEvent += inv => {
      if (queries.Count == 0) return;
      var q = queries.Dequeue();
      q._2.completeSuccess(q._1.Select(inv.GetSkuDetails).Where(d => d != null)
        .Select(d => new SKUWithPurchase(d, F.opt(inv.GetPurchase(d.Sku)))).ToList());
    };
    OpenIABEventManager.queryInventoryFailedEvent += error => {
      if (queries.Count > 0) queries.Dequeue()._2.completeFailure(new BillingException("Inventory query failed: " + error));
    };
    OpenIABEventManager.purchaseSucceededEvent += p => endPurchase(f => f.completeSuccess(p));
    OpenIABEventManager.purchaseFailedEvent += (code, error) =>
      endPurchase(f => f.completeFailure(new BillingException($"Purchase failed ({code}): {error}")));
  }

  static void endPurchase(Action<FutureImpl<Purchase>> complete) {
    // A purchase reported with none pending (e.g. a restored one) completes nothing.
    var f = pendingPurchase;
    pendingPurchase = null;
    if (f != null) complete(f);
  }

  /// <summary>May be called more than once; billingSupported completes on the first answer.</summary>
  public static void init(string publicKey, object unused) {
    var options = new Options();
    options.storeKeys["com.google.play"] = publicKey;
    OpenIAB.init(options);
  }

  /// <summary>The products the store knows among skus, each with its purchase if owned.</summary>
  public static Future<List<SKUWithPurchase>> querySKUs(string[] skus) {
    var f = new FutureImpl<List<SKUWithPurchase>>("TLPIAB.querySKUs");
    queries.Enqueue(F.t(skus, f));
    OpenIAB.queryInventory(skus);
    return f;
  }

  /// <summary>Completes with the purchase, or fails when it is not paid.</summary>
  public static Future<Purchase> purchaseProduct(string sku) {
    var f = new FutureImpl<Purchase>("TLPIAB.purchaseProduct");
    if (pendingPurchase != null) {
      f.completeFailure(new BillingException("Another purchase is in progress"));
      return f;
    }
    pendingPurchase = f;
    OpenIAB.purchaseProduct(sku);
    return f;
  }

  /// <summary>The purchase, or none when the purchase failed.</summary>
  public static Future<Option<Purchase>> purchased(Future<Purchase> purchase) =>
    purchase.map(p => F.some(p)).recover(_ => F.some(F.none<Purchase>()));
}
