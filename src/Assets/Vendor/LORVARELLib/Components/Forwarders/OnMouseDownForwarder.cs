/*
 * Exposes Unity's OnMouseDown message as an observable: each mouse press on this object's collider
 * pushes a Unit to the subscribers of onMouseDown.
 */
using System.Diagnostics.CodeAnalysis;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Vendor.LORVARELLib.Components.Forwarders {
  public class OnMouseDownForwarder : MonoBehaviour {
    private readonly Subject<Unit> _onMouseDown = new Subject<Unit>();
    public IObservable<Unit> onMouseDown { get { return _onMouseDown; } }

    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    void OnMouseDown() {
      _onMouseDown.push(F.unit);
    }
  }
}
