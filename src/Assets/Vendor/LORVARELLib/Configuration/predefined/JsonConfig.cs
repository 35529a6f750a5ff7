/*
 * Answers IConfig reads from one parsed JSON element. Each read splits the key on dots, walks it
 * down from the root with find, treats JSON null as absent, and hands the element to a converter
 * whose refusal becomes a ConfigError. get* wraps opt* through Config.need. Sub-configs carry a
 * scope prefix that appears in error messages, in nested scopes and in ToString.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Configuration.predefined {
  /// <summary>
  /// IConfig over a parsed JSON object. A key's dotted parts walk nested objects; where a part is
  /// not found, it is joined with the next ones, so names with dots ("appv-1.2") are found too.
  /// JSON null counts as missing.
  /// </summary>
  public class JsonConfig : IConfig {
    readonly JsonElement root;
    readonly string scope;

    public JsonConfig(JsonElement root, string scope) { this.root = root; this.scope = scope; }

    /// <summary>
    /// Depth-first search that tries the shortest dotted join first and backtracks. For
    /// "appv-1.2.x" it tries "appv-1" and then "2" under it; if that path fails, it tries
    /// "appv-1.2" and then "x". Once every part is used, the current element is the answer.
    /// </summary>
    static Option<JsonElement> find(JsonElement e, string[] parts, int from) {
      if (from == parts.Length) return F.some(e);
      // Parts remain, but a string, number or array holds no properties, so this branch fails and
      // the caller tries a longer join.
      if (e.ValueKind != JsonValueKind.Object) return F.none<JsonElement>();
      for (var to = from + 1; to <= parts.Length; to++) {
        JsonElement child;
        if (e.TryGetProperty(string.Join(".", parts, from, to - from), out child)) {
          var found = find(child, parts, to);
          if (found.isDefined) return found;
        }
      }
      return F.none<JsonElement>();
    }

    string path(string key) => scope == "" ? key : scope + "." + key;

    Option<A> opt<A>(string key, string typeName, Fn<JsonElement, Option<A>> convert) {
      return find(root, key.Split('.'), 0).flatMap(e => {
        if (e.ValueKind == JsonValueKind.Null) return F.none<A>();
        var a = convert(e);
        // A present value of the wrong kind throws rather than giving none, so a mistyped value
        // stops a VariableConfig read instead of falling through to a lower layer.
        if (a.isEmpty) throw new Config.ConfigError($"Key '{path(key)}' is not {typeName}: {e.GetRawText()}");
        return a;
      });
    }


    static Option<string> str(JsonElement e) {
      return e.ValueKind == JsonValueKind.String ? F.some(e.GetString()) : F.none<string>();
    }
    static Option<IList<A>> list<A>(JsonElement e, Fn<JsonElement, Option<A>> convert) {
      if (e.ValueKind != JsonValueKind.Array) return F.none<IList<A>>();
      // One unconvertible item makes the whole list none, which opt then reports as the list's
      // type error. Each sub-config item gets the list key as its scope.
      var items = e.EnumerateArray().Select(i => convert(i)).ToList();
      return items.All(o => o.isDefined) ? F.some<IList<A>>(items.Select(o => o.get).ToList()) : F.none<IList<A>>();
    }
    Option<IConfig> sub(JsonElement e, string key) {
      return e.ValueKind == JsonValueKind.Object ? F.some<IConfig>(new JsonConfig(e, path(key))) : F.none<IConfig>();
    }

    public Option<string> optString(string key) => opt(key, "a string", str);
    public Option<int> optInt(string key) {
      // TryGetInt32 refuses fractions and values beyond Int32, so 1.5 or 3000000000 throw rather
      // than truncate.
      return opt(key, "an int", e => { int i; return e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out i) ? F.some(i) : F.none<int>(); });
    }
    public Option<float> optFloat(string key) {
      // Any JSON number is accepted, and its double is narrowed to float, losing precision past
      // about seven digits.
      return opt(key, "a float", e => e.ValueKind == JsonValueKind.Number ? F.some((float) e.GetDouble()) : F.none<float>());
    }
    public Option<bool> optBool(string key) {
      return opt(key, "a bool", e =>
        e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False ? F.some(e.GetBoolean()) : F.none<bool>()
      );
    }
    public Option<IConfig> optSubConfig(string key) => opt(key, "an object", e => sub(e, key));
    public Option<IList<IConfig>> optSubConfigList(string key) {
      return opt(key, "a list of objects", e => list(e, i => sub(i, key)));
    }
    public Option<IList<string>> optStringList(string key) => opt(key, "a list of strings", e => list(e, str));

    public string getString(string key) => Config.need(path(key), optString(key));
    public int getInt(string key) => Config.need(path(key), optInt(key));
    public float getFloat(string key) => Config.need(path(key), optFloat(key));
    public bool getBool(string key) => Config.need(path(key), optBool(key));
    public IList<string> getStringList(string key) => Config.need(path(key), optStringList(key));
    public IConfig getSubConfig(string key) => Config.need(path(key), optSubConfig(key));
    public IList<IConfig> getSubConfigList(string key) => Config.need(path(key), optSubConfigList(key));

    public override string ToString() => "JsonConfig(" + (scope == "" ? "" : scope + ": ") + root.GetRawText() + ")";
  }
}
