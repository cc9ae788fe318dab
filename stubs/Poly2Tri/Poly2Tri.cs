// Stand-in for the Poly2Tri triangulation library (its C# port with Point2D, Rect2D and PolygonUtil),
// which NuGet does not serve. Only the members 005_Geom/src/Algorithms/Triangulation.cs calls; the
// triangulation and the containment tests are handed to NetTopologySuite. Compiled into WpfGeom.
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate.Polygon;
using NtsPolygon = NetTopologySuite.Geometries.Polygon;

namespace Poly2Tri
{
	public class Point2D
	{
		public double X { get; set; }
		public double Y { get; set; }
		public Point2D(double x, double y) { X = x; Y = y; }
	}

	public class PolygonPoint : Point2D
	{
		public PolygonPoint(double x, double y) : base(x, y) { }
	}

	/// <summary>Bounding box grown point by point; empty until the first AddPoint.</summary>
	public class Rect2D
	{
		public double MinX = double.MaxValue, MinY = double.MaxValue, MaxX = double.MinValue, MaxY = double.MinValue;

		public void AddPoint(Point2D p)
		{
			if (p.X < MinX) MinX = p.X;
			if (p.X > MaxX) MaxX = p.X;
			if (p.Y < MinY) MinY = p.Y;
			if (p.Y > MaxY) MaxY = p.Y;
		}

		public bool Contains(Rect2D r) { return r.MinX >= MinX && r.MaxX <= MaxX && r.MinY >= MinY && r.MaxY <= MaxY; }
	}

	public class DelaunayTriangle
	{
		public Point2D[] Points { get; private set; }
		public DelaunayTriangle(Point2D a, Point2D b, Point2D c) { Points = new[] { a, b, c }; }
	}

	/// <summary>An outline (points without the closing repeat) with holes; P2T.Triangulate fills Triangles.</summary>
	public class Polygon
	{
		readonly List<Point2D> _points;
		readonly List<Polygon> _holes = new List<Polygon>();
		public List<DelaunayTriangle> Triangles { get; } = new List<DelaunayTriangle>();

		public Polygon(IList<PolygonPoint> points) { _points = new List<Point2D>(points); }

		internal Polygon(IList<Point2D> points) { _points = new List<Point2D>(points); }

		public void AddHole(Polygon hole) { _holes.Add(hole); }

		public bool Contains(Point2D p) { return ToNts().Contains(Factory.CreatePoint(new Coordinate(p.X, p.Y))); }

		internal static readonly GeometryFactory Factory = new GeometryFactory();

		static LinearRing Ring(List<Point2D> pts)
		{
			var c = new List<Coordinate>();
			foreach (Point2D p in pts)
				c.Add(new Coordinate(p.X, p.Y));
			if (c.Count > 0 && c[0].Equals2D(c[c.Count - 1]))
				c.RemoveAt(c.Count - 1);
			if (c.Count > 0)
				c.Add(c[0].Copy());
			return Factory.CreateLinearRing(c.ToArray());
		}

		internal NtsPolygon ToNts()
		{
			var holes = new List<LinearRing>();
			foreach (Polygon h in _holes)
				holes.Add(Ring(h._points));
			return Factory.CreatePolygon(Ring(_points), holes.ToArray());
		}

		internal void Triangulate()
		{
			Triangles.Clear();
			Geometry tris = ConstrainedDelaunayTriangulator.Triangulate(ToNts());
			for (int i = 0; i < tris.NumGeometries; i++)
			{
				Coordinate[] c = tris.GetGeometryN(i).Coordinates;
				Triangles.Add(new DelaunayTriangle(new Point2D(c[0].X, c[0].Y), new Point2D(c[1].X, c[1].Y), new Point2D(c[2].X, c[2].Y)));
			}
		}
	}

	public static class P2T
	{
		/// <summary>Constrained Delaunay triangulation of p with its holes, no points added.</summary>
		public static void Triangulate(Polygon p) { p.Triangulate(); }
	}

	public static class PolygonUtil
	{
		/// <summary>
		/// True when polygon 2 lies inside polygon 1. With boundsCheck the bounding boxes are
		/// compared first, and a box 2 outside box 1 gives false at once.
		/// </summary>
		public static bool PolygonContainsPolygon(IList<Point2D> poly1, Rect2D bounds1, IList<Point2D> poly2, Rect2D bounds2, bool boundsCheck)
		{
			if (boundsCheck && !bounds1.Contains(bounds2))
				return false;
			return new Polygon(poly1).ToNts().Contains(new Polygon(poly2).ToNts());
		}
	}
}
