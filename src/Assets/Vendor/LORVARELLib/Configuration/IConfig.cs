using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Configuration {
  /// <summary>
  /// Typed values by dotted key path ("a.b.c" walks nested sections). get* throws
  /// Config.ConfigError for a missing key; opt* gives none then. A present key of another type
  /// throws Config.ConfigError from both; the message names the key.
  /// </summary>
  public interface IConfig {
    string getString(string key);
    Option<string> optString(string key);
    int getInt(string key);
    Option<int> optInt(string key);
    float getFloat(string key);
    Option<float> optFloat(string key);
    bool getBool(string key);
    Option<bool> optBool(string key);
    IList<string> getStringList(string key);
    Option<IList<string>> optStringList(string key);
    IConfig getSubConfig(string key);
    Option<IConfig> optSubConfig(string key);
    IList<IConfig> getSubConfigList(string key);
    Option<IList<IConfig>> optSubConfigList(string key);
  }
}
