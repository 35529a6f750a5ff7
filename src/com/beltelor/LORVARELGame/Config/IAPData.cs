using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;

namespace com.beltelor.LORVARELGame.Config {
  public class IAPData {
    public readonly string noAdsSku;
    Future<bool> _noAdsPurchasedOnStart;

    public IAPData(string publicKey, string noAdsSKU) { noAdsSku = noAdsSKU; }

    /// <summary>Whether billing says the no-ads product is owned; asked once, on first use.</summary>
    public Future<bool> noAdsPurchasedOnStart => _noAdsPurchasedOnStart ?? (_noAdsPurchasedOnStart =
      TLPIAB.querySKUs(new[] { noAdsSku }).map(l => l.Any(s => s.purchase.isDefined))
    );
  }
}
