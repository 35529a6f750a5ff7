/*
 * Immutable pairs and triples of values, built by F.t and read through _1, _2 and _3.
 */
namespace com.beltelor.LORVARELLib.Functional {
  public struct Tpl<A, B> {
    public readonly A _1;
    public readonly B _2;
    public Tpl(A a, B b) { _1 = a; _2 = b; }
    // Unpacks the tuple into a function of its parts.
    public R ua<R>(Fn<A, B, R> f) => f(_1, _2);
    /// <summary>
    /// Joins the parts' own strings, so a pair of 1 and "a" prints (1, a).
    /// </summary>
    public override string ToString() => "(" + _1 + ", " + _2 + ")";
  }

  public struct Tpl<A, B, C> {
    public readonly A _1;
    public readonly B _2;
    public readonly C _3;
    public Tpl(A a, B b, C c) { _1 = a; _2 = b; _3 = c; }
    public override string ToString() => "(" + _1 + ", " + _2 + ", " + _3 + ")";
  }
}
