// Replacement for the Poly2Tri library (its triangulation): a small working stand-in written from the game's calls.
using System.Collections.Generic;
using System.Linq;

namespace Poly2Tri
{
	/// <summary>
	/// Delaunay triangulation by point insertion (Bowyer-Watson) inside a large enclosing triangle,
	/// then each constraint edge recovered by flipping the edges that cross it (Sloan). A polygon's
	/// outline gives its constraint edges, and only the triangles inside it are kept.
	/// </summary>
	public static class DTSweep
	{
		public static void Triangulate(DTSweepContext tcx)
		{
			ITriangulatable t = tcx.Triangulatable;
			Polygon polygon = t as Polygon;
			List<TriangulationPoint> points = new List<TriangulationPoint>(t.Points);
			List<int> edges = new List<int>();
			if (polygon != null)
			{
				for (int i = 0; i < polygon.Points.Count; i++)
				{
					edges.Add(i);
					edges.Add((i + 1) % polygon.Points.Count);
				}
			}
			else if (t is ConstrainedPointSet)
			{
				edges.AddRange(((ConstrainedPointSet)t).Index);
			}
			int n = points.Count;
			if (n < 3)
			{
				return;
			}
			List<double> xs = new List<double>(), ys = new List<double>();
			foreach (TriangulationPoint p in points)
			{
				xs.Add(p.X);
				ys.Add(p.Y);
			}
			double minX = xs.Min(), minY = ys.Min(), size = System.Math.Max(xs.Max() - minX, ys.Max() - minY) + 1e-9;
			double cx = (minX + xs.Max()) / 2, cy = (minY + ys.Max()) / 2, far = size * 1000;
			xs.AddRange(new double[] { cx - far, cx + far, cx });
			ys.AddRange(new double[] { cy - far, cy - far, cy + far });
			List<int[]> tris = new List<int[]> { new int[] { n, n + 1, n + 2 } };
			for (int i = 0; i < n; i++)
			{
				Insert(xs, ys, tris, i);
			}
			for (int i = 0; i + 1 < edges.Count; i += 2)
			{
				Recover(xs, ys, tris, edges[i], edges[i + 1]);
			}
			foreach (int[] tri in tris)
			{
				if (tri[0] >= n || tri[1] >= n || tri[2] >= n)
				{
					continue;
				}
				if (polygon == null || polygon.Contains((xs[tri[0]] + xs[tri[1]] + xs[tri[2]]) / 3, (ys[tri[0]] + ys[tri[1]] + ys[tri[2]]) / 3))
				{
					t.Triangles.Add(new DelaunayTriangle(points[tri[0]], points[tri[1]], points[tri[2]]));
				}
			}
		}

		/// <summary>
		/// Removes the triangles whose circumcircle holds point p and fans the hole's outline to p.
		/// </summary>
		static void Insert(List<double> xs, List<double> ys, List<int[]> tris, int p)
		{
			List<int[]> bad = tris.FindAll(tri => InCircle(xs, ys, tri, p));
			tris.RemoveAll(tri => bad.Contains(tri));
			foreach (int[] tri in bad)
			{
				for (int k = 0; k < 3; k++)
				{
					int a = tri[k], b = tri[(k + 1) % 3];
					if (!bad.Exists(o => o != tri && Has(o, b, a)))
					{
						tris.Add(new int[] { a, b, p });
					}
				}
			}
		}

		/// <summary>
		/// Flips the edges crossing a-b until a-b is an edge. An edge whose quadrilateral is not
		/// convex, or whose flipped edge still crosses, goes back in the queue.
		/// </summary>
		static void Recover(List<double> xs, List<double> ys, List<int[]> tris, int a, int b)
		{
			Queue<int[]> crossing = new Queue<int[]>();
			foreach (int[] tri in tris)
			{
				for (int k = 0; k < 3; k++)
				{
					if (tri[k] < tri[(k + 1) % 3] && Crosses(xs, ys, tri[k], tri[(k + 1) % 3], a, b))
					{
						crossing.Enqueue(new int[] { tri[k], tri[(k + 1) % 3] });
					}
				}
			}
			while (crossing.Count > 0)
			{
				int[] e = crossing.Dequeue();
				int[] t1 = tris.Find(tri => Has(tri, e[0], e[1])), t2 = tris.Find(tri => Has(tri, e[1], e[0]));
				int p = Third(t1, e[0], e[1]), q = Third(t2, e[0], e[1]);
				if (!Crosses(xs, ys, p, q, e[0], e[1]))
				{
					crossing.Enqueue(e);
					continue;
				}
				tris.Remove(t1);
				tris.Remove(t2);
				tris.Add(new int[] { e[0], q, p });
				tris.Add(new int[] { q, e[1], p });
				if (Crosses(xs, ys, p, q, a, b))
				{
					crossing.Enqueue(new int[] { p, q });
				}
			}
		}

		/// <summary>
		/// True when the counter-clockwise triangle holds directed edge a-b.
		/// </summary>
		static bool Has(int[] tri, int a, int b)
		{
			for (int k = 0; k < 3; k++)
			{
				if (tri[k] == a && tri[(k + 1) % 3] == b)
				{
					return true;
				}
			}
			return false;
		}

		static int Third(int[] tri, int a, int b)
		{
			foreach (int v in tri)
			{
				if (v != a && v != b)
				{
					return v;
				}
			}
			return -1;
		}

		static double Orient(List<double> xs, List<double> ys, int a, int b, int c)
		{
			return (xs[b] - xs[a]) * (ys[c] - ys[a]) - (ys[b] - ys[a]) * (xs[c] - xs[a]);
		}

		/// <summary>
		/// True when segments a-b and c-d cross at a point inside both.
		/// </summary>
		static bool Crosses(List<double> xs, List<double> ys, int a, int b, int c, int d)
		{
			return Orient(xs, ys, a, b, c) * Orient(xs, ys, a, b, d) < 0 && Orient(xs, ys, c, d, a) * Orient(xs, ys, c, d, b) < 0;
		}

		/// <summary>
		/// True when p lies strictly inside the circumcircle of the counter-clockwise triangle.
		/// </summary>
		static bool InCircle(List<double> xs, List<double> ys, int[] tri, int p)
		{
			double ax = xs[tri[0]] - xs[p], ay = ys[tri[0]] - ys[p];
			double bx = xs[tri[1]] - xs[p], by = ys[tri[1]] - ys[p];
			double cx = xs[tri[2]] - xs[p], cy = ys[tri[2]] - ys[p];
			return (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay) > 0;
		}
	}
}
