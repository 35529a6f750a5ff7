/*
 * Holds a value or nothing; isDefined alone tells which.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>A value or none; the default Option is none.</summary>
  public struct Option<A> {
    readonly A value;
    public readonly bool isDefined;

    /// <summary>
    /// Sets isDefined even for null, so some(null) is defined; F.opt maps null to none instead.
    /// </summary>
    public Option(A value) { this.value = value; isDefined = true; }

    public bool isEmpty => !isDefined;
    public A get { get {
      // Throws IllegalStateException on none; callers check isDefined first or use getOrElse.
      if (!isDefined) throw new IllegalStateException("get on None");
      return value;
    } }

    public void each(Act<A> f) { if (isDefined) f(value); }
    public Option<A> tap(Act<A> f) { each(f); return this; }
    public Option<B> map<B>(Fn<A, B> f) => isDefined ? new Option<B>(f(value)) : new Option<B>();
    public Option<B> flatMap<B>(Fn<A, Option<B>> f) => isDefined ? f(value) : new Option<B>();
    public B fold<B>(Fn<B> ifEmpty, Fn<A, B> ifDefined) => isDefined ? ifDefined(value) : ifEmpty();
    public void voidFold(Action ifEmpty, Act<A> ifDefined) { if (isDefined) ifDefined(value); else ifEmpty(); }
    public A getOrElse(A orElse) => isDefined ? value : orElse;
    public A getOrElse(Fn<A> orElse) => isDefined ? value : orElse();
    /// <summary>
    /// On none gives default(A): null for references, zero for numbers, so an empty
    /// Option&lt;int&gt; and Some(0) both give 0 here.
    /// </summary>
    public A orNull() => isDefined ? value : default(A);

    public override string ToString() => isDefined ? "Some(" + value + ")" : "None";
  }
}
