using System;
using System.Text.Json;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration.predefined;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Configuration {
  public static class Config {
    /// <summary>The fetched text is not a JSON object.</summary>
    public class ParsingError : Exception {
      public ParsingError(string message, Exception cause) : base(message, cause) { }
    }

    /// <summary>A key is missing or holds another type.</summary>
    public class ConfigError : Exception {
      public ConfigError(string message) : base(message) { }
    }

    internal static A need<A>(string path, Option<A> o) {
      return o.getOrElse(() => F.throws<A>(new ConfigError($"Key '{path}' not found")));
    }

    /// <summary>
    /// Fetches url through WWW and parses it as a JSON object. A response that declares a content
    /// type other than contentType fails as a ParsingError, as does bad JSON.
    /// </summary>
    public static Future<IConfig> apply(string url, string contentType) {
      return new WWW(url).wwwFuture().map(www => {
        string declared;
        if (
          www.responseHeaders != null && www.responseHeaders.TryGetValue("CONTENT-TYPE", out declared) &&
          !declared.StartsWith(contentType, StringComparison.OrdinalIgnoreCase)
        ) throw new ParsingError($"{url}: expected content type {contentType}, got {declared}", null);
        return parseJson(url, www.text);
      }, "[Config.apply]");
    }

    static IConfig parseJson(string url, string text) {
      JsonElement root;
      try {
        using (var doc = JsonDocument.Parse(text)) root = doc.RootElement.Clone();
      }
      catch (JsonException e) { throw new ParsingError($"{url}: bad JSON: {e.Message}", e); }
      if (root.ValueKind != JsonValueKind.Object) throw new ParsingError($"{url}: not a JSON object", null);
      return new JsonConfig(root, "");
    }
  }
}
