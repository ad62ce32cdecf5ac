// Replacement for the Poly2Tri library (points, point sets, polygons, triangles): a small working stand-in written from the game's calls.
using System.Collections.Generic;

namespace Poly2Tri
{
	public enum TriangulationAlgorithm
	{
		DTSweep
	}

	/// <summary>
	/// A point in the plane given to a triangulation.
	/// </summary>
	public class TriangulationPoint
	{
		public double X;
		public double Y;

		public TriangulationPoint(double x, double y)
		{
			X = x;
			Y = y;
		}
	}

	/// <summary>
	/// A corner of a polygon.
	/// </summary>
	public class PolygonPoint : TriangulationPoint
	{
		public PolygonPoint(double x, double y) : base(x, y)
		{
		}
	}

	/// <summary>
	/// One triangle of a result, its three points counter-clockwise.
	/// </summary>
	public class DelaunayTriangle
	{
		public readonly TriangulationPoint[] Points;

		public DelaunayTriangle(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
		{
			Points = new TriangulationPoint[] { a, b, c };
		}
	}

	/// <summary>
	/// Something that can be triangulated: its points, and the triangles the triangulation leaves in it.
	/// </summary>
	public interface ITriangulatable
	{
		IList<TriangulationPoint> Points { get; }
		IList<DelaunayTriangle> Triangles { get; }
	}

	/// <summary>
	/// Loose points: triangulated into the Delaunay triangulation of their convex hull.
	/// </summary>
	public class PointSet : ITriangulatable
	{
		public IList<TriangulationPoint> Points { get; private set; }
		public IList<DelaunayTriangle> Triangles { get; private set; }

		public PointSet(IEnumerable<TriangulationPoint> points)
		{
			Points = new List<TriangulationPoint>(points);
			Triangles = new List<DelaunayTriangle>();
		}
	}

	/// <summary>
	/// Points with edges that the triangulation must contain. Index holds the edges as pairs of
	/// indices into the points.
	/// </summary>
	public class ConstrainedPointSet : PointSet
	{
		public readonly int[] Index;

		public ConstrainedPointSet(IEnumerable<TriangulationPoint> points, int[] index) : base(points)
		{
			Index = index;
		}
	}

	/// <summary>
	/// A simple polygon (its outline in order, either winding): triangulated into triangles
	/// covering its inside.
	/// </summary>
	public class Polygon : ITriangulatable
	{
		public IList<TriangulationPoint> Points { get; private set; }
		public IList<DelaunayTriangle> Triangles { get; private set; }

		public Polygon(IEnumerable<PolygonPoint> points)
		{
			Points = new List<TriangulationPoint>(points);
			Triangles = new List<DelaunayTriangle>();
		}

		/// <summary>
		/// Even-odd test over the outline.
		/// </summary>
		public bool Contains(double x, double y)
		{
			bool inside = false;
			for (int i = 0, j = Points.Count - 1; i < Points.Count; j = i++)
			{
				TriangulationPoint a = Points[i], b = Points[j];
				if ((a.Y > y) != (b.Y > y) && x < a.X + (y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
				{
					inside = !inside;
				}
			}
			return inside;
		}
	}

	/// <summary>
	/// Polygons triangulated one by one.
	/// </summary>
	public class PolygonSet
	{
		public readonly List<Polygon> Polygons = new List<Polygon>();
	}

	/// <summary>
	/// What a triangulation works on; PrepareTriangulation names the shape.
	/// </summary>
	public abstract class TriangulationContext
	{
		public ITriangulatable Triangulatable { get; private set; }
		public abstract TriangulationAlgorithm Algorithm { get; }

		public virtual void PrepareTriangulation(ITriangulatable t)
		{
			Triangulatable = t;
			t.Triangles.Clear();
		}
	}

	public class DTSweepContext : TriangulationContext
	{
		public override TriangulationAlgorithm Algorithm
		{
			get { return TriangulationAlgorithm.DTSweep; }
		}
	}
}
