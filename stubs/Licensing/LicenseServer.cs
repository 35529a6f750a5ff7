// Stand-in for the Google Play licence server (LVL): every check is refused as NOT_LICENSED, with no signed data.
using System;

namespace Licensing {
  public static class LicenseServer {
    public const int LICENSED = 0x0, NOT_LICENSED = 0x231;

    // Answers (responseCode, signedData, signature) at once.
    public static void checkAccess(int nonce, Action<int, string, string> onResponse) {
      onResponse(NOT_LICENSED, "", "");
    }
  }
}
