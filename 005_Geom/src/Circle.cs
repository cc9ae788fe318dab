/*
 * Models a circle as a center point and an integer radius, and answers geometric queries against
 * the other shape types. Distance, ClosestApproach, Contains and Intersects each take a Shape,
 * test its runtime type in a fixed order, and forward to a typed overload. An unknown type yields
 * int.MaxValue from Distance and an exception from the others. Most typed overloads measure from
 * Center and then work in Radius, so distances are to the rim. Arcs, rectangles and thick segments
 * are reduced to polygons through FlattenArc, Poly or GetPath before testing.
 */
using System;
using System.Collections.Generic;

namespace Geom
{
	public class Circle : Shape
	{
		#region Private Members
		private Pnt _center;
		private int _radius;
		#endregion

		#region Accessor Methods
		public Pnt Center { get { return _center; } set { _center = value; } }
		public int Radius { get { return _radius; } set { _radius = value; } }
		#endregion

		#region Constructors
		public Circle()
		{
			_center = new Pnt();
		}

		public Circle(int x, int y, int rad)
		{
			_center = new Pnt(x, y);
			_radius = rad;
		}

		public Circle(Pnt p, int rad)
		{
			_center = new Pnt(p);
			_radius = rad;
		}

		public Circle(Circle src)
		{
			_center = new Pnt(src.Center);
			_radius = src.Radius;
		}
		#endregion

		#region Conversions
		public Poly ToPoly()
		{
			// The two half arcs, 0 to 180 and 180 to 0 degrees, cover the full turn. Each
			// contributes its start, center and end as Arcbeg, Arcctr and Arcend corners, so the
			// poly marks the circle with arc flags rather than flattened points.
			Arc cwArc = new Arc(Center, Radius, 0, 180);
			Arc ccwArc = new Arc(Center, Radius, 180, 0);
			return new Poly() { cwArc.ArcToPoly(), ccwArc.ArcToPoly() };
		}
		#endregion

		#region Standard boilerplate.
		public override void Translate(Pnt delta)
		{
			Center = Center + delta;
		}

		public override void Mirror()
		{
			Center.Mirror();
		}

		public override void Scale(double sx, double sy)
		{
			Center.Scale(sx, sy);
			// Only the magnitude of sx sets the new radius and sy is ignored, so the result stays
			// a circle. The cast truncates: radius 10 with sx -2 gives 20, and with sx 0.55 gives
			// 5.
			Radius = (int)(Math.Abs(sx)*Radius);
		}

		public override void Rotate(double angle)
		{
			// Only the center moves around the origin, since the radius is unaffected by rotation.
			Center.Rotate(angle);
		}

		public override int Distance(Shape obj2)
		{
			if (obj2 is Pnt) return Distance((Pnt)obj2);
			if (obj2 is Circle) return Distance((Circle)obj2);
			if (obj2 is Seg) return Distance((Seg)obj2);
			if (obj2 is ThickSeg) return Distance((ThickSeg)obj2);
			if (obj2 is Poly) return Distance((Poly)obj2);
			if (obj2 is Rct) return Distance((Rct)obj2);
			if (obj2 is Arc) return Distance((Arc)obj2);
			// An unrecognized shape reports int.MaxValue instead of throwing as ClosestApproach
			// does.
			return int.MaxValue;
		}

		public override Seg ClosestApproach(Shape obj2)
		{
			if (obj2 is Pnt) return ClosestApproach((Pnt)obj2);
			if (obj2 is Circle) return ClosestApproach((Circle)obj2);
			if (obj2 is Seg) return ClosestApproach((Seg)obj2);
			if (obj2 is ThickSeg) return ClosestApproach((ThickSeg)obj2);
			if (obj2 is Poly) return ClosestApproach((Poly)obj2);
			if (obj2 is Rct) return ClosestApproach((Rct)obj2);
			if (obj2 is Arc) return ClosestApproach((Arc)obj2);
			throw new Exception("ClosestApproach: Unknown shape.");
		}

		public int Distance(Pnt p)
		{
			int d = Center.Distance(p);
			// The result is negative when p lies inside: a center distance of 3 with radius 10
			// gives -7.
			return d - (Radius);
		}

		public int Distance(Circle c)
		{
			int d = Center.Distance(c.Center);
			// The gap between rims: centers 25 apart with radii 10 and 5 give 10, and overlapping
			// circles give a negative value.
			return d - (Radius + c.Radius);
		}

		public int Distance(Seg s)
		{
			int d = Center.Distance(s);
			return d - Radius;
		}

		public int Distance(ThickSeg ts)
		{
			// Forwarded so the thick segment accounts for its own width.
			return ts.Distance(this);
		}

		public int Distance(Arc a)
		{
			int d = Center.Distance(a);
			return d - Radius;
		}

		public int Distance(Rct r)
		{
			int d = Center.Distance(r, false);
			return d - Radius;
		}

		public int Distance(Poly p)
		{
			int d = Center.Distance(p, false);
			return d - Radius;
		}
		#endregion

		#region Closest Approach functions.
		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(Pnt obj2)
		{
			// The vector (Radius, 0) turned by the slope toward the point lands on the rim point
			// facing it. With center (0,0), radius 10 and point (30,0), the segment runs from
			// (10,0) to (30,0).
			double ang = Center.SlopeTo(obj2);
			Pnt a = new Pnt(Radius, 0);
			a.Rotate(ang);
			a += Center;
			return new Seg(a, obj2);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(Circle obj2)
		{
			// Each circle contributes the rim point facing the other center. For centers (0,0)
			// with radius 10 and (50,0) with radius 15, the segment runs from (10,0) to (35,0).
			double ang = Center.SlopeTo(obj2.Center);
			Pnt a = new Pnt(Radius, 0);
			a.Rotate(ang);
			a += Center;
			ang = obj2.Center.SlopeTo(Center);
			Pnt b = new Pnt(obj2.Radius, 0);
			b.Rotate(ang);
			b += obj2.Center;
			return new Seg(a, b);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(Seg obj2)
		{
			// Finds the point of the segment nearest the center, then the rim point facing it.
			Pnt b = Center.ClosestPoint(obj2.P1, obj2.P2);
			double ang = Center.SlopeTo(b);
			Pnt a = new Pnt(Radius, 0);
			a.Rotate(ang);
			a += Center;
			return new Seg(a, b);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(ThickSeg obj2)
		{
			Pnt b = Center.ClosestPoint(obj2.Seg.P1, obj2.Seg.P2);
			double a1 = Center.SlopeTo(b);
			Pnt a = new Pnt(Radius, 0);
			a.Rotate(a1);
			a += Center;
			// Stepping back from b toward the center by the thick segment's radius puts the far
			// end on its outer edge rather than its spine.
			a1 = b.SlopeTo(Center);
			Pnt c = new Pnt(obj2.Radius, 0);
			c.Rotate(a1);
			c += b;
			return new Seg(a, c);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(Arc obj2)
		{
			/* Need a polygon approximation to this arc. */
			Poly f2 = obj2.FlattenArc(Geom.MilToUnit(2));
			// The nearest point on the flattened arc stands in for the nearest point on the true
			// arc, within the flattening tolerance.
			Pnt f1 = f2.ClosestPoint(Center);
			double f3 = Center.SlopeTo(f1);
			Pnt r = new Pnt(Radius, 0);
			r.Rotate(f3);
			r = r + Center;
			return new Seg(r, f1);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(Rct obj2)
		{
			// The rectangle becomes a polygon so the same nearest-point search as the Poly
			// overload applies.
			Poly f2 = new Poly(obj2, true);
			Pnt f1 = f2.ClosestPoint(Center);
			double f3 = Center.SlopeTo(f1);
			Pnt r = new Pnt(Radius, 0);
			r.Rotate(f3);
			r = r + Center;
			return new Seg(r, f1);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(Poly obj2)
		{
			Pnt f1 = obj2.ClosestPoint(Center);
			double f3 = Center.SlopeTo(f1);
			Pnt r = new Pnt(Radius, 0);
			r.Rotate(f3);
			r = r + Center;
			return new Seg(r, f1);
		}
		#endregion

		#region Utilities
		public override Rct Bounds(int margin)
		{
			Rct r = new Rct(Center, Radius * 2, Radius * 2);
			r.Expand(margin);
			return r;
		}
		#endregion

		#region Draw Helpers	

		public override List<Pnt> SnapPoints()
		{
			List<Pnt> snaps = new List<Pnt>();
			snaps.Add(new Pnt(Center));
			// Steps of 45 are exact in double, so both 0 and 360 are emitted, giving 9 rim points
			// that include a duplicate, plus the center.
			for (double r = 0; r <= 360.0; r += 45.0)
			{
				snaps.Add(new Pnt((int)(Center.X + Radius * Math.Cos(r * Math.PI / 180.0)), (int)(Center.Y + Radius * Math.Sin(r * Math.PI / 180.0))));
			}
			return snaps;
		}

		public override Poly GetPath()
		{
			Poly ret = new Poly(20);
			double r = 0;
			// Builds 20 vertices at 18 degree steps, from 0 to 342, without repeating the first
			// one. Coordinates are truncated to integers.
			for (int i = 0; i < 20; i++)
			{
				Pnt pt = new Pnt((int)(Center.X + Radius * Math.Cos(r * Math.PI / 180.0)), (int)(Center.Y + Radius * Math.Sin(r * Math.PI / 180.0)));
				ret.Add(new PolyPnt(pt));
				r += 18;
			}
			return ret;
		}

		/// <summary>
		/// Uses the exact formula instead of the base class's polygon area.
		/// </summary>
		public override double Area() { return Math.PI * Radius * Radius; }

		public override Boolean Contains(Shape shape)
		{
			if (shape is Pnt) return Contains((Pnt)shape);
			if (shape is Circle) return Contains((Circle)shape);
			if (shape is Seg) return Contains((Seg)shape);
			if (shape is ThickSeg) return Contains((ThickSeg)shape);
			if (shape is Poly) return Contains((Poly)shape);
			if (shape is Rct) return Contains((Rct)shape);
			if (shape is Arc) return Contains((Arc)shape);
			throw new Exception("Contains: Unknown shape.");
		}

		/// <summary>
		/// The test is strict, so a point exactly on the rim is not contained.
		/// </summary>
		public Boolean Contains(Pnt p) { return Center.Distance(p) < Radius; }

		/// <summary>
		/// c is inside when its farthest reach, center distance plus its radius, stays short of
		/// this radius.
		/// </summary>
		public Boolean Contains(Circle c) { return (Center.Distance(c.Center) + c.Radius) < Radius; }

		public Boolean Contains(Rct r) { return Contains(r.GetPath()); }

		/// <summary>
		/// Checking vertices alone suffices because a circle is convex. An empty poly returns true.
		/// </summary>
		public Boolean Contains(Poly p) { foreach (PolyPnt pt in p.Pnts) if (!Contains(pt)) return false; return true; }

		public Boolean Contains(Seg s) { return Contains(s.P1) && Contains(s.P2); }

		public Boolean Contains(ThickSeg s) { return Contains(s.GetPath()); }

		public Boolean Contains(Arc a) { return Contains(a.GetPath()); }

		public override Boolean Intersects(Shape shape)
		{
			if (shape is Pnt) return Intersects((Pnt)shape);
			if (shape is Circle) return Intersects((Circle)shape);
			if (shape is Seg) return Intersects((Seg)shape);
			if (shape is ThickSeg) return Intersects((ThickSeg)shape);
			if (shape is Poly) return Intersects((Poly)shape);
			if (shape is Rct) return Intersects((Rct)shape);
			if (shape is Arc) return Intersects((Arc)shape);
			throw new Exception("Intersects: Unknown shape.");
		}

		/// <summary>
		/// The integer distance must equal the radius exactly.
		/// </summary>
		public Boolean Intersects(Pnt p) { return Center.Distance(p) == Radius; }

		/// <summary>
		/// Circles intersect when this one does not enclose c and their centers are closer than the
		/// sum of the radii.
		/// </summary>
		public Boolean Intersects(Circle c) { return !Contains(c) && Center.Distance(c.Center) < c.Radius + Radius; }

		public Boolean Intersects(Rct r) { return Intersects(r.GetPath()); }

		public Boolean Intersects(Poly p)
		{
			// Tests each consecutive vertex pair through GetSegment. A poly with fewer than two
			// points returns false.
			for (int i = 0; i < p.Count - 1; i++)
				if (Intersects(p.GetSegment(i))) return true;
			return false;
		}

		/// <summary>
		/// A segment counts when exactly one end is inside, or when both ends are outside and
		/// the segment passes through the circle.
		/// </summary>
		public Boolean Intersects(Seg s) { return (Contains(s.P1) && !Contains(s.P2)) || (!Contains(s.P1) && Contains(s.P2)) || (!Contains(s.P1) && !Contains(s.P2) && Center.Distance(s) < Radius); }

		public Boolean Intersects(ThickSeg s) { return Intersects(s.GetPath()); }

		public Boolean Intersects(Arc a) { return Intersects(a.GetPath()); }
		#endregion
		#region Boilerplate
		public override Boolean Equals(Object obj)
		{
			// Two circles are equal only when both radius and center match.
			if (!(obj is Circle)) return false;
			Circle c = (Circle)obj;
			return c.Radius == Radius && c.Center == Center;
		}

		public override Int32 GetHashCode() { return Radius ^ Center.GetHashCode(); }

		public override String ToString() { return String.Format("(({0}), {1})", Center, Radius); }
		#endregion
	}
}
