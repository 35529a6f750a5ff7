using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface IObservable<A> {
    void subscribe(System.Act<A> onNext);
  }

  /// <summary>Pushes each value to every subscriber, in subscription order.</summary>
  public class Subject<A> : IObservable<A> {
    readonly List<System.Act<A>> subscribers = new List<System.Act<A>>();
    public void subscribe(System.Act<A> onNext) { subscribers.Add(onNext); }
    public void push(A a) { foreach (var s in subscribers.ToArray()) s(a); }
  }

  /// <summary>A value that can be watched: subscribe gives the current value at once, then each change.</summary>
  public interface IRxVal<A> : IObservable<A> { }

  public interface IRxRef<A> : IRxVal<A> {
    A value { get; set; }
  }

  public static class RxRef {
    public static IRxRef<A> a<A>(A value) => new RxRefImpl<A>(value);

    // Setting a value equal to the current one notifies nobody.
    class RxRefImpl<A> : IRxRef<A> {
      readonly Subject<A> changes = new Subject<A>();
      A current;
      public RxRefImpl(A value) { current = value; }

      public A value {
        get { return current; }
        set {
          if (EqualityComparer<A>.Default.Equals(current, value)) return;
          current = value;
          changes.push(value);
        }
      }

      public void subscribe(System.Act<A> onNext) {
        onNext(current);
        changes.subscribe(onNext);
      }
    }
  }
}
