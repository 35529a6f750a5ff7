// Stand-in for the Unity engine: Resources (XML prefabs, text files, art placeholders) and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;

namespace UnityEngine {
  public class TextAsset : Object {
    public byte[] bytes { get; }
    public string text => Encoding.UTF8.GetString(bytes);
    internal TextAsset(byte[] data) { bytes = data; }
  }

  public static class Resources {
    // Assets are made once per path and type, as Unity hands out the same asset each time.
    internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

    public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    /// <summary>
    /// Unlike Unity, which gives null for a missing asset, this stub returns a named blank object
    /// for any asked type other than GameObject, a component, TextAsset or Object, even when no
    /// file exists at the path.
    /// </summary>
    public static Object Load(string path, Type type) {
      var full = Path.Combine(StandIn.resourcesPath, path);
      if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object) && File.Exists(full + ".prefab")) {
        var go = (GameObject)Cached(path, () => File.Exists(full + ".prefab") ? Prefab(full + ".prefab") : null);
        return go == null || type == typeof(GameObject) || type == typeof(Object) ? go : go.GetComponent(type);
      }
      if (type == typeof(TextAsset) || type == typeof(Object))
        return Cached("text:" + path, () => {
          var dir = Path.GetDirectoryName(full);
          var f = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault(x => !x.EndsWith(".prefab") && !x.EndsWith(".meta")) : null;
          return f == null ? null : new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
        });
      // Art is not shipped: a blank object of the asked type, named after the path.
      return Cached(type.Name + ":" + path, () => {
        var o = (Object)(type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is ConstructorInfo c ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type));
        o.name = Path.GetFileName(path);
        return o;
      });
    }

    static Object Cached(string key, Func<Object> make) {
      if (!cache.TryGetValue(key, out var o)) cache[key] = o = make();
      return o;
    }

    static GameObject Prefab(string file) {
      GameObject.building = true;
      try { return Build(XElement.Load(file), null); }
      finally { GameObject.building = false; }
    }

    static GameObject Build(XElement e, Transform parent) {
      var go = new GameObject((string)e.Attribute("name") ?? "GameObject");
      if (e.Attribute("layer") != null) go.layer = int.Parse((string)e.Attribute("layer"), CultureInfo.InvariantCulture);
      if (e.Attribute("tag") != null) go.tag = (string)e.Attribute("tag");
      if ((string)e.Attribute("active") == "false") go.activeSelf = false;
      if (parent != null) go.transform.SetParent(parent, false);
      foreach (var el in e.Elements()) {
        if (el.Name.LocalName == "GameObject") { Build(el, go.transform); continue; }
        var type = FindType(el.Name.LocalName);
        if (type == null) { Debug.LogWarning("Prefab " + go.name + ": unknown component type " + el.Name.LocalName); continue; }
        var c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
        foreach (var a in el.Attributes()) Set(c, a.Name.LocalName, a.Value);
      }
      return go;
    }

    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
    static Type FindType(string name) {
      if (types.TryGetValue(name, out var t)) return t;
      foreach (var asm in AppDomain.CurrentDomain.GetAssemblies()) {
        Type[] all;
        try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types.Where(x => x != null).ToArray(); }
        t = all.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x) && !x.IsAbstract);
        if (t != null) return types[name] = t;
      }
      return null; // not cached: the assembly may load later
    }

    // Sets the public field or property from the attribute text.
    static void Set(object target, string member, string text) {
      var t = target.GetType();
      var f = t.GetField(member, BindingFlags.Instance | BindingFlags.Public);
      var p = f == null ? t.GetProperty(member, BindingFlags.Instance | BindingFlags.Public) : null;
      if (f == null && p == null) { Debug.LogWarning("Prefab: no member " + t.Name + "." + member); return; }
      var v = Parse(f?.FieldType ?? p.PropertyType, text);
      if (f != null) f.SetValue(target, v); else p.SetValue(target, v);
    }

    static object Parse(Type t, string s) {
      var n = s.Split(',').Select(x => x.Trim()).ToArray();
      float F(int i) => i < n.Length ? float.Parse(n[i], CultureInfo.InvariantCulture) : 0;
      if (t == typeof(string)) return s;
      if (t == typeof(bool)) return bool.Parse(s);
      if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true); // flags joined with "|"
      if (t == typeof(Vector2)) return new Vector2(F(0), F(1));
      if (t == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
      if (t == typeof(Color)) return new Color(F(0), F(1), F(2), n.Length > 3 ? F(3) : 1);
      return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }
  }
}
