using System.Collections.Generic;
using UnityEngine;

namespace ClipperLib {
	/// <summary>
	/// Clipper works on integer points: a unit of the slab is Scale integer steps.
	/// </summary>
	public static class ClipperConverter {
		public const double Scale = 100000;

		public static List<IntPoint> VectorListToPath(List<Vector2> list) {
			var path = new List<IntPoint>();
			foreach (var v in list) {
				path.Add(new IntPoint((long)System.Math.Round(v.x * Scale), (long)System.Math.Round(v.y * Scale)));
			}
			return path;
		}

		public static List<Vector2> PathToVectorList(List<IntPoint> path) {
			var list = new List<Vector2>();
			foreach (var p in path) {
				list.Add(new Vector2((float)(p.X / Scale), (float)(p.Y / Scale)));
			}
			return list;
		}
	}
}
