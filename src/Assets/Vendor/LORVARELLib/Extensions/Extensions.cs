/*
 * Small helpers for strings, collections, functions and WWW requests. Index and key lookups return
 * Option instead of throwing, asString renders collections recursively, and wwwFuture turns a WWW
 * request into a Future by polling it on an ASync coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class StringExts {
    public static string fmt(this string format, params object[] args) => string.Format(format, args);
  }

  public static class CollectionExts {
    public static Option<A> get<A>(this IList<A> list, int index) {
      // Out-of-range indexes, negatives included, give none rather than throwing.
      return index >= 0 && index < list.Count ? F.some(list[index]) : F.none<A>();
    }

    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) {
      V v;
      return dict.TryGetValue(key, out v) ? F.some(v) : F.none<V>();
    }

    /// <summary>
    /// "[a, b]", or one item a line with newlines; fullClasses prefixes the collection's type name.
    /// Nested collections are shown the same way.
    /// </summary>
    public static string asString<A>(this IEnumerable<A> enumerable, bool newlines = true, bool fullClasses = false) {
      var items = enumerable.Select(a => str(a, newlines, fullClasses)).ToList();
      // With newlines, every line of an item is indented two more spaces, so nesting stacks: in
      // [a, [b]], b is printed four spaces in.
      var body = items.Count == 0 ? "[]"
        : newlines ? "[\n  " + string.Join(",\n  ", items.Select(s => s.Replace("\n", "\n  "))) + "\n]"
        : "[" + string.Join(", ", items) + "]";
      return (fullClasses ? enumerable.GetType().Name : "") + body;
    }

    static string str(object o, bool newlines, bool fullClasses) {
      if (o == null) return "null";
      // Strings are checked before IEnumerable because a string enumerates its chars and would
      // otherwise print as a list of characters.
      if (o is string) return (string) o;
      var e = o as IEnumerable;
      return e != null ? e.Cast<object>().asString(newlines, fullClasses) : o.ToString();
    }
  }

  public static class FunctionalExts {
    public static Option<A> opt<A>(this bool condition, A a) => condition ? F.some(a) : F.none<A>();
    // f is called only when the condition holds.
    public static Option<A> opt<A>(this bool condition, Fn<A> f) => condition ? F.some(f()) : F.none<A>();

    public static B mapVal<A, B>(this A a, Fn<A, B> f) => f(a);

    public static Act andThen(this Act first, Act second) => () => { first(); second(); };
    public static Action andThenSys(this Action first, Action second) => () => { first(); second(); };
  }

  public static class WWWExts {
    /// <summary>Completes once the request is done: with the WWW, or failed when it has an error.</summary>
    public static Future<WWW> wwwFuture(this WWW www) {
      var f = new FutureImpl<WWW>("WWW " + www.url);
      ASync.StartCoroutine(poll(www, f));
      return f;
    }

    static IEnumerator poll(WWW www, FutureImpl<WWW> f) {
      while (!www.isDone) yield return null;
      if (string.IsNullOrEmpty(www.error)) f.completeSuccess(www);
      else f.completeFailure(new Exception($"WWW {www.url} failed: {www.error}"));
    }
  }
}
