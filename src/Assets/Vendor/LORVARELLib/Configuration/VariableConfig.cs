using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Configuration {
  /// <summary>
  /// A config whose keys can be overridden by sections chosen by variables. Each override is a
  /// path of variable names; each name is replaced by its variable's value and the resulting
  /// path names a section of the config (override ["platform", "country"] with platform=android,
  /// country=country-us names section "android" > "country-us"). A key is read from the section
  /// of the last override that holds it, then from earlier overrides, then from the config
  /// itself. An override naming an unset variable, or a section that is absent, is skipped.
  /// Sub-configs keep the overrides; lists of sub-configs come whole from one layer.
  /// </summary>
  public class VariableConfig : IConfig {
    readonly IList<IConfig> layers; // the highest priority first, the base config last
    readonly string scope;
    readonly string description;

    public VariableConfig(IConfig config, IDictionary<string, string> variables, IEnumerable<IList<string>> overrides) {
      var ls = new List<IConfig>();
      foreach (var names in overrides.Reverse()) {
        var section = F.some(config);
        foreach (var name in names) section = section.flatMap(s => variables.get(name).flatMap(s.optSubConfig));
        section.each(ls.Add);
      }
      ls.Add(config);
      layers = ls;
      scope = "";
      description = $"VariableConfig(variables: {variables.asString(false)}, overrides: {overrides.asString(false)}, {config})";
    }

    VariableConfig(IList<IConfig> layers, string scope, string description) {
      this.layers = layers; this.scope = scope; this.description = description;
    }

    string path(string key) => scope == "" ? key : scope + "." + key;

    Option<A> first<A>(string key, Fn<IConfig, string, Option<A>> opt) {
      var full = path(key);
      foreach (var layer in layers) {
        var o = opt(layer, full);
        if (o.isDefined) return o;
      }
      return F.none<A>();
    }


    public Option<string> optString(string key) => first(key, (c, k) => c.optString(k));
    public Option<int> optInt(string key) => first(key, (c, k) => c.optInt(k));
    public Option<float> optFloat(string key) => first(key, (c, k) => c.optFloat(k));
    public Option<bool> optBool(string key) => first(key, (c, k) => c.optBool(k));
    public Option<IList<string>> optStringList(string key) => first(key, (c, k) => c.optStringList(k));
    public Option<IConfig> optSubConfig(string key) {
      return first(key, (c, k) => c.optSubConfig(k))
        .map(_ => (IConfig) new VariableConfig(layers, path(key), description + " at " + path(key)));
    }
    public Option<IList<IConfig>> optSubConfigList(string key) => first(key, (c, k) => c.optSubConfigList(k));

    public string getString(string key) => Config.need(path(key), optString(key));
    public int getInt(string key) => Config.need(path(key), optInt(key));
    public float getFloat(string key) => Config.need(path(key), optFloat(key));
    public bool getBool(string key) => Config.need(path(key), optBool(key));
    public IList<string> getStringList(string key) => Config.need(path(key), optStringList(key));
    public IConfig getSubConfig(string key) => Config.need(path(key), optSubConfig(key));
    public IList<IConfig> getSubConfigList(string key) => Config.need(path(key), optSubConfigList(key));

    public override string ToString() => description;
  }
}
