namespace com.beltelor.LORVARELLib.Functional {
  public delegate void Act();
  public delegate R Fn<out R>();
  public delegate R Fn<in A, out R>(A a);
  public delegate R Fn<in A, in B, out R>(A a, B b);
}

// The generic actions live in System, where the game names them (System.Act<A, B>).
namespace System {
  public delegate void Act<in A>(A a);
  public delegate void Act<in A, in B>(A a, B b);
}
