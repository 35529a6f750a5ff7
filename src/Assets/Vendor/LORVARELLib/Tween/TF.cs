using System;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Tween {
  /// <summary>A float property named value over a getter and a setter, for tweening by property name.</summary>
  public class TF {
    readonly Fn<float> getter;
    readonly Act<float> setter;

    TF(Fn<float> getter, Act<float> setter) { this.getter = getter; this.setter = setter; }

    public static TF a(Fn<float> getter, Act<float> setter) => new TF(getter, setter);

    public float value { get { return getter(); } set { setter(value); } }
  }
}
