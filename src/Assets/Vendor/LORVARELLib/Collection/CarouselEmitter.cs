using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;
using Random = UnityEngine.Random;

namespace com.beltelor.LORVARELLib.Collection {
  /// <summary>
  /// Emits each item its count of times in a row, then the next item, and after the last item
  /// starts over, forever. Positions count through that cycle of totalCount items; an emitter
  /// with no counts emits nothing.
  /// </summary>
  public class CarouselEmitter<A> {
    public readonly ReadOnlyCollection<Tpl<A, int>> itemsWithCounts;
    public readonly int totalCount;

    public CarouselEmitter(IEnumerable<Tpl<A, int>> itemsWithCounts) {
      this.itemsWithCounts = itemsWithCounts.ToList().AsReadOnly();
      totalCount = this.itemsWithCounts.Sum(t => t._2 > 0 ? t._2 : 0);
    }

    public IEnumerator<A> GetEnumerator() => GetEnumerator(0);

    // Starts at position startIndex of the cycle (wrapping around past totalCount).
    public IEnumerator<A> GetEnumerator(int startIndex) {
      if (totalCount == 0) yield break;
      var cycle = itemsWithCounts.SelectMany(t => Enumerable.Repeat(t._1, t._2 > 0 ? t._2 : 0)).ToList();
      for (var i = (startIndex % totalCount + totalCount) % totalCount; ; i = (i + 1) % totalCount) yield return cycle[i];
    }

    // Starts at a random position of the cycle.
    public IEnumerator<A> GetRandomSkipEnumerator() {
      return GetEnumerator(totalCount == 0 ? 0 : Random.Range(0, totalCount));
    }
  }
}
