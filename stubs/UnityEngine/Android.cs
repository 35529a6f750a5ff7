// Stand-in for the Unity engine: the Android Java bridge, blank (nothing Java runs, no proxy is called).
using System;

namespace UnityEngine {
  public class AndroidJavaObject : IDisposable {
    public AndroidJavaObject(string className, params object[] args) { }
    public void Call(string methodName, params object[] args) { }
    public T Call<T>(string methodName, params object[] args) => Blank<T>();
    public T Get<T>(string fieldName) => Blank<T>();
    public T GetStatic<T>(string fieldName) => Blank<T>();
    public void Dispose() { }

    // "" for strings, a blank object for bridge types, the default otherwise.
    static T Blank<T>() {
      if (typeof(T) == typeof(string)) return (T)(object)"";
      if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass("");
      if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("");
      return default;
    }
  }

  public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) : base(className) { }
  }

  public class AndroidJavaProxy {
    public AndroidJavaProxy(string javaInterface) { }
    public virtual AndroidJavaObject Invoke(string methodName, object[] args) => null;
  }
}
