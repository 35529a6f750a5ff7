// Stand-in for Clipper 6 (ClipperLib): the calls the game makes, handed on to the Clipper2 package.
using System.Collections.Generic;
using System.Linq;
using C2 = Clipper2Lib;

namespace ClipperLib {
  public struct IntPoint {
    public long X, Y;
    public IntPoint(long x, long y) { X = x; Y = y; }
  }

  public enum PolyType { ptSubject, ptClip }
  // Numbered as Clipper2's ClipType after its NoClip, and as its FillRule, EndType.
  public enum ClipType { ctDifference = 2 }
  public enum PolyFillType { pftEvenOdd }
  public enum JoinType { jtSquare, jtRound }
  public enum EndType { etClosedPolygon }

  // Holds the closed result tree and, apart, the open paths.
  public class PolyTree {
    internal C2.PolyTree64 tree = new C2.PolyTree64();
    internal C2.Paths64 open = new C2.Paths64();
  }

  public class Clipper {
    readonly C2.Paths64 subjects = new C2.Paths64(), openSubjects = new C2.Paths64(), clips = new C2.Paths64();

    public Clipper(int InitOptions = 0) { }

    internal static C2.Path64 ToPath(List<IntPoint> path) { return new C2.Path64(path.Select(p => new C2.Point64(p.X, p.Y))); }
    internal static List<List<IntPoint>> ToLists(C2.Paths64 paths) { return paths.Select(p => p.Select(q => new IntPoint(q.X, q.Y)).ToList()).ToList(); }

    // Open paths may only be subjects, as in Clipper 6 (an open clip is refused).
    public bool AddPath(List<IntPoint> pg, PolyType polyType, bool Closed) {
      if (polyType == PolyType.ptClip && !Closed) return false;
      (polyType == PolyType.ptClip ? clips : Closed ? subjects : openSubjects).Add(ToPath(pg));
      return true;
    }

    // Clipper2 takes one fill rule: the subject's.
    public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType = PolyFillType.pftEvenOdd, PolyFillType clipFillType = PolyFillType.pftEvenOdd) {
      var c = new C2.Clipper64();
      c.AddSubject(subjects);
      c.AddOpenSubject(openSubjects);
      c.AddClip(clips);
      polytree.tree = new C2.PolyTree64();
      polytree.open = new C2.Paths64();
      return c.Execute((C2.ClipType)(clipType + 1), (C2.FillRule)subjFillType, polytree.tree, polytree.open);
    }

    public static List<List<IntPoint>> OpenPathsFromPolyTree(PolyTree polytree) { return ToLists(polytree.open); }
  }

  public class ClipperOffset {
    readonly C2.ClipperOffset offset;

    public ClipperOffset(double MiterLimit = 2.0, double ArcTolerance = 0.25) { offset = new C2.ClipperOffset(MiterLimit, ArcTolerance); }

    public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType) {
      var join = joinType == JoinType.jtSquare ? C2.JoinType.Square : C2.JoinType.Round;
      offset.AddPath(Clipper.ToPath(path), join, (C2.EndType)endType);
    }

    public void Execute(ref List<List<IntPoint>> solution, double delta) {
      var result = new C2.Paths64();
      offset.Execute(delta, result);
      solution = Clipper.ToLists(result);
    }
  }
}
