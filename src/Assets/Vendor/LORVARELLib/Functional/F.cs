/*
 * Builds the library's small value types (Option, Tpl, Unit) and collections from them; no method
 * keeps state.
 */
using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public static class F {
    public static readonly Unit unit = new Unit();

    public static Option<A> none<A>() => new Option<A>();
    public static Option<A> some<A>(A a) => new Option<A>(a);
    // null gives none.
    public static Option<A> opt<A>(A a) => a == null ? new Option<A>() : new Option<A>(a);

    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    public static Tpl<A, B, C> t<A, B, C>(A a, B b, C c) => new Tpl<A, B, C>(a, b, c);

    // Throws, typed as a value so it fits in expressions.
    public static A throws<A>(Exception e) { throw e; }

    /// <summary>
    /// Uses Dictionary.Add, so a key given twice throws ArgumentException instead of the later pair
    /// winning.
    /// </summary>
    public static Dictionary<K, V> dict<K, V>(params Tpl<K, V>[] pairs) {
      var d = new Dictionary<K, V>();
      foreach (var p in pairs) d.Add(p._1, p._2);
      return d;
    }

    /// <summary>
    /// f is called once per index, from 0 upward; count 0 gives an empty array.
    /// </summary>
    public static A[] arrayFill<A>(int count, Fn<int, A> f) {
      var arr = new A[count];
      for (var i = 0; i < count; i++) arr[i] = f(i);
      return arr;
    }
  }
}
