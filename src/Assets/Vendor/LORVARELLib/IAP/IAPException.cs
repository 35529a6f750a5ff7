using System;

namespace com.beltelor.LORVARELLib.IAP {
  /// <summary>A billing operation (query, purchase) that failed, with the store's message.</summary>
  public class IAPException : Exception {
    public IAPException(string message) : base(message) { }
  }
}
