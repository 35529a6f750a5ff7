using System;
using System.Security.Cryptography;
using System.Text;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using Licensing;

namespace com.beltelor.LORVARELGame {
  /// <summary>Checks with the licence server (Google Play LVL) that this copy is licensed.</summary>
  public static class LVLChecker {
    public class NotLicensedException : Exception { public NotLicensedException(string message) : base(message) { } }

    /// <summary>
    /// Succeeds only when the server answers LICENSED with data that carries our nonce and is
    /// signed by publicKey (base64 X.509 RSA key, SHA1 PKCS#1); any other answer, or none within
    /// timeoutS, fails it.
    /// </summary>
    public static Future<Unit> check(float timeoutS, string publicKey) {
      var f = new FutureImpl<Unit>("LVLChecker.check");
      var nonce = new Random().Next();
      LicenseServer.checkAccess(nonce, (code, signedData, signature) => {
        if (code == LicenseServer.LICENSED && signedData.StartsWith(code + "|" + nonce + "|") && signedBy(publicKey, signedData, signature))
          f.completeSuccess(F.unit);
        else f.completeFailure(new NotLicensedException("Licence refused, response code " + code));
      });
      return Future.timeout(f, timeoutS, () => new NotLicensedException($"No licence answer within {timeoutS}s"));
    }

    static bool signedBy(string publicKey, string data, string signature) {
      try {
        using (var rsa = RSA.Create()) {
          rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
          return rsa.VerifyData(
            Encoding.UTF8.GetBytes(data), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1
          );
        }
      }
      catch (Exception) { return false; }
    }
  }
}
