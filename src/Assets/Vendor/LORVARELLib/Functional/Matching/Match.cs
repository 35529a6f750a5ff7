/*
 * A type switch: match wraps a value, returning fixes the result type, each when tries one type in
 * order, and getOrElse ends it.
 */
namespace com.beltelor.LORVARELLib.Functional.Matching {
  public static class Match {
    public static Matcher<T> match<T>(T value) => new Matcher<T>(value);
  }

  public struct Matcher<T> {
    readonly T value;
    public Matcher(T value) { this.value = value; }
    public ReturningMatcher<T, R> returning<R>() => new ReturningMatcher<T, R>(value, F.none<R>());
  }

  /// <summary>The first `when` whose type the value has gives the result.</summary>
  public struct ReturningMatcher<T, R> {
    readonly T value;
    readonly Option<R> result;
    public ReturningMatcher(T value, Option<R> result) { this.value = value; this.result = result; }

    public ReturningMatcher<T, R> when<S>(Fn<S, R> f) {
      // After a result is set, later whens are skipped: on 5, when<int> runs and a later
      // when<object> does not. Casting through object lets T become S.
      if (result.isEmpty && value is S) return new ReturningMatcher<T, R>(value, F.some(f((S) (object) value)));
      return this;
    }

    public R getOrElse(Fn<R> orElse) => result.getOrElse(orElse);
  }
}
