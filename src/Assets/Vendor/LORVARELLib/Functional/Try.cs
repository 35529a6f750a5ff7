using System;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>The outcome of a computation: a value or the exception that ended it.</summary>
  public struct Try<A> {
    internal readonly A value;
    public readonly Exception exception;

    public Try(A value) { this.value = value; exception = null; }
    public Try(Exception exception) { value = default(A); this.exception = exception; }

    public bool isSuccess => exception == null;
    public void voidFold(Act<A> onSuccess, Act<Exception> onFailure) {
      if (isSuccess) onSuccess(value); else onFailure(exception);
    }

    public override string ToString() => isSuccess ? "Success(" + value + ")" : "Error(" + exception + ")";
  }
}
