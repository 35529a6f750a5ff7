/*
 * A dataless value for results that carry nothing; all instances are equal.
 */
namespace com.beltelor.LORVARELLib.Functional {
  public struct Unit {
    public override string ToString() => "Unit";
  }
}
