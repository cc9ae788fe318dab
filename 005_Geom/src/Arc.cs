using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Geom
{
	[DataContractAttribute]
	public class Arc : Shape
	{
		#region Properties.

		/// <summary>
		///		starting coordinates of an arc
		///		center.ClosestPoint(Start) is StartAngle above the X axis.
		/// </summary>
		public Pnt Start { get; set; }

		/// <summary>
		///		ending coordinates of the arc.
		///		center.ClosestPoint(End) is EndAngle above the X axis.
		/// </summary>
		public Pnt End { get; set; }

		/// <summary>
		///		the center of the arc.
		/// </summary>
		public Pnt Center { get; set; }

		/// <summary>
		///		starting angle of the arc.
		///		center.ClosestPoint(Start) is StartAngle above the X axis.
		/// </summary>
		public double StartAngle { get { return Center.SlopeTo(Start); } }

		/// <summary>
		///		ending angle of the arc.
		///		center.ClosestPoint(End) is EndAngle above the X axis.
		/// </summary>
		public double EndAngle { get { return Center.SlopeTo(End); } }

		/// <summary>
		///		radius of the arc.
		///		all points of the arc and it's chord are equidistant from the center.
		/// </summary>
		public int Radius
		{
			get { return Center.Distance(Start); }
			// Keeps both angles and moves Start and End to the new distance from Center.
			// StartAngle is read before Start changes; EndAngle still reads the old End because
			// End is written last.
			set
			{
				Pnt vect = new Pnt(value, 0);
				vect.Rotate(StartAngle);
				vect += Center;
				Start = vect;
				vect = new Pnt(value, 0);
				vect.Rotate(EndAngle);
				vect += Center;
				End = vect;
			}
		}
		#endregion

		#region Constructors.
		/// <summary>
		/// Default constructor.
		/// </summary>
		public Arc()
		{
			Start = new Pnt();
			End = new Pnt();
			Center = new Pnt();
		}

		/// <summary>
		///		This constructor performs a deep copy.
		/// </summary>
		/// <param name="src">Arc to copy.</param>
		public Arc(Arc src)
		{
			Start = new Pnt(src.Start);
			End = new Pnt(src.End);
			Center = new Pnt(src.Center);
		}

		/// <summary>
		///		This constructor assumes the angle between start and end is less
		///		than 180 degrees and that if you were to construct a circle that
		///		has a radius equal to Distance(center,start) or Distance(center,end),
		///		the arc will have the same slope as that circle.
		/// </summary>
		/// <param name="start">starting point of the arc.</param>
		/// <param name="end">ending point of the arc.</param>
		/// <param name="center">center of the arc.</param>
		public Arc(Pnt start, Pnt end, Pnt center)
		{
			Start = start;
			End = end;
			Center = center;
		}

		/// <summary>
		///		constructor that allows you to specify all four characteristics
		///		of the arc.
		/// </summary>
		/// <param name="center">center of the arc.</param>
		/// <param name="rad">radius of the arc.</param>
		/// <param name="startAng">starting degree of the arc in relation to a positive X axis and the center.</param>
		/// <param name="endAng">ending degree of the arc in relation to a positive X axis and the center.</param>
		public Arc(Pnt center, int rad, double startAng, double endAng)
		{
			Center = center;
			Pnt vect = new Pnt(rad, 0);
			vect.Rotate(startAng);
			vect += center;
			Start = vect;
			vect = new Pnt(rad, 0);
			vect.Rotate(endAng);
			vect += center;
			End = vect;
		}

		/// <summary>
		/// 	given an array of points and the index at which an arc starts,
		///		create an arc object.
		/// </summary>
		/// <param name="g">points in the arc.</param>
		/// <param name="idx">index of the starting point.</param>
		public Arc(Poly g, int idx)
		{
			// A clockwise arc is stored end-first in the Poly, so Start and End are swapped to
			// keep Start-to-End counter-clockwise. Index idx-1 or idx+2 must exist or the indexer
			// fails.
			if ((g[idx].Flags & CrnFlags.Arcbeg) != 0)
				if ((g[idx].Flags & CrnFlags.Arccw) != 0)
				{
					Start = g[idx + 2];
					Center = g[idx + 1];
					End = g[idx];
				}
				else
				{
					Start = g[idx];
					Center = g[idx + 1];
					End = g[idx + 2];
				}
			else if ((g[idx].Flags & CrnFlags.Arcctr) != 0)
				if ((g[idx].Flags & CrnFlags.Arccw) != 0)
				{
					Start = g[idx + 1];
					Center = g[idx];
					End = g[idx - 1];
				}
				else
				{
					Start = g[idx - 1];
					Center = g[idx];
					End = g[idx + 1];
				}
			else
				throw new Exception("Invalid arc starting point.");
		}

		#endregion

		#region Standard boilerplate.
		public override void Translate(Pnt delta)
		{
			Start = Start + delta;
			End = End + delta;
			Center = Center + delta;
		}

		public override void Mirror()
		{
			Start.Mirror();
			End.Mirror();
			Center.Mirror();
		}

		public override void Scale(double sx, double sy)
		{
			Start.Scale(sx, sy);
			End.Scale(sx, sy);
			Center.Scale(sx, sy);
		}

		/// <summary>
		/// Rotates all three points about the origin, not about Center, so the arc moves as well as
		/// turning.
		/// </summary>
		public override void Rotate(double angle)
		{
			Start.Rotate(angle);
			End.Rotate(angle);
			Center.Rotate(angle);
		}

		public override int Distance(Shape obj2)
		{
			if (obj2 is Pnt) return Distance((Pnt)obj2);
			if (obj2 is Circle) return Distance((Circle)obj2);
			if (obj2 is Seg) return Distance((Seg)obj2);
			if (obj2 is ThickSeg) return Distance((ThickSeg)obj2);
			if (obj2 is Rct) return Distance((Rct)obj2);
			if (obj2 is Arc) return Distance((Arc)obj2);
			if (obj2 is Poly) return Distance((Poly)obj2);
			// An unrecognised shape gives int.MaxValue, so it never becomes the nearest item.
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
			return p.Distance(this);
		}

		public int Distance(Circle c)
		{
			return c.Distance(this);
		}

		public int Distance(Seg s)
		{
			return s.Distance(this);
		}

		public int Distance(ThickSeg ts)
		{
			return ts.Distance(this);
		}

		/// <summary>
		/// The other arc is flattened to a polyline with 2 mil spacing, so the result is only
		/// accurate to roughly that tolerance.
		/// </summary>
		public int Distance(Arc a)
		{
			/* first get a polygon */
			Poly f1 = a.FlattenArc(Geom.MilToUnit(2));
			return f1.Distance(this);
		}

		public int Distance(Rct r)
		{
			return r.Distance(this);
		}

		public int Distance(Poly p)
		{
			return p.Distance(this);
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
			return obj2.ClosestApproach(this);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(Circle obj2)
		{
			return obj2.ClosestApproach(this);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(Seg obj2)
		{
			return obj2.ClosestApproach(this);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(ThickSeg obj2)
		{
			return obj2.ClosestApproach(this);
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
			Poly f1 = this.FlattenArc(Geom.MilToUnit(2));

			/* Need a polygon approximation to the other arc. */
			Poly f2 = obj2.FlattenArc(Geom.MilToUnit(2));

			return f1.ClosestApproach(f2);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(Rct obj2)
		{
			Poly f1 = new Poly(obj2, true);
			return ClosestApproach(f1);
		}

		/// <summary>
		/// Returns the shortest segment connecting
		/// this instance and the obj2 argument.
		/// </summary>
		/// <param name="obj2"></param>
		/// <returns></returns>
		public Seg ClosestApproach(Poly obj2)
		{
			/* Need a polygon approximation to this arc. */
			Poly f1 = this.FlattenArc(Geom.MilToUnit(2));

			return f1.ClosestApproach(obj2);
		}
		#endregion

		#region Utilities
		public override Rct Bounds(int margin)
		{
			Rct r = GetBoundingBox();
			r.Expand(margin);
			return r;
		}

		/// <summary>
		/// 	Returns the angular difference between start and end in
		/// 	degrees.
		/// </summary>
		/// <returns>the angular difference in degrees(360) between
		/// 	start and end.</returns>
		public double GetSweep()
		{
			double sa = StartAngle;
			double ea = EndAngle;

			if (sa > ea)
				return (360 - sa) + ea;
			else
				return ea - sa;
		}

		/// <summary>
		/// 	Returns the distance between start and end.
		/// </summary>
		/// <returns>the cord length of the arc.</returns>
		public int GetChord()
		{
			return Start.Distance(End);
		}

		public int GetArcLength()
		{
			// The arc length is the circumference scaled by the fraction of a full turn. For
			// example a radius of 100 with a 90 degree sweep gives about 157, truncated to an int.
			double sca = (1 / 360.0) * GetSweep();

			return (int)((2 * Math.PI) * Radius * sca);
		}

		public Pnt GetArcApex()
		{
			// The apex is the point halfway along the sweep, so the angle may pass 360, which
			// Rotate is expected to handle.
			double ang = GetSweep() / 2 + StartAngle;
			Pnt r = new Pnt(Radius, 0);
			r.Rotate(ang);
			r = r + Center;
			return r;
		}

		public int GetSagitta()
		{
			// The sagitta is r minus sqrt(r² − (c/2)²). The half-chord uses integer division, so
			// an odd chord is rounded down. For example r=100 and chord 120 gives 100−80 = 20.
			double r = Radius;
			double a = GetChord() / 2;
			return (int)(r - (Math.Sqrt(r * r - a * a)));
		}

		/// <summary>
		/// 	Determines if the angle argument is contained
		/// 	between the StartAngle and EndAngle.
		/// </summary>
		/// <param name="angle">The angle </param>
		/// <returns>True if the angle is contained between the arc
		/// start and end.</returns>
		public bool SpansAngle(double angle)
		{
			/* Make sure that the start is less than the end by
            * adding 360 to the end if necessary.
            * If we don't do this then SpansAngle(0) would
            * return false when start = 350 and end = 90.
            */
			double s = StartAngle;
			double e = EndAngle;
			angle %= 360; // make sure we have only the angle of the unit circle.

			// Lifts the angle into the range [s, s+sweep] when the arc wraps through 0, so that 10
			// counts as inside for start 350 and end 90.
			if (s > e && angle < s)
				angle = angle + 360;

			if (angle >= s && angle <= s + GetSweep())
				return true;
			else
				return false;
		}

		public Rct GetBoundingBox()
		{
			// The box is built around the origin first and shifted by Center afterwards, so the
			// axis extremes are relative to Center.
			int r = Radius;

			Rct f1 = new Rct();
			// An invalidated Rct starts empty, so the first Union sets its extent instead of being
			// merged with the point (0,0).
			f1.Invalidate();

			/* find if any of the 4 axial
             * extreme points are contained in the sweep,
             * and include those in the bounding rectangle.
             */
			if (SpansAngle(0))
				f1.Union(new Pnt(r, 0));
			if (SpansAngle(90))
				f1.Union(new Pnt(0, r));
			if (SpansAngle(180))
				f1.Union(new Pnt(-r, 0));
			if (SpansAngle(270))
				f1.Union(new Pnt(0, -r));

			/* offset the bounding rectangle by
             * the center of the arc.
             */
			f1 = f1 + Center;

			/* also include the start & end points
             * which may not really be on the arc circle.
             */
			f1.Union(Start);
			f1.Union(End);

			return f1;
		}
		#endregion

		#region Conversions.
		/// <summary>
		///		This function makes a poly out of the 3 points of an arc
		///		(start, center and end) so that the smoothing algorithm can
		///		make a circle out of this arc.
		/// </summary>
		/// <returns>a poly holding the start, center and end of the arc.</returns>
		public Poly ArcToPoly()
		{
			return new Poly()
			{
				new PolyPnt(Start, CrnFlags.Arcbeg),
				new PolyPnt(Center, CrnFlags.Arcctr),
				new PolyPnt(End, CrnFlags.Arcend)
			};
		}

		/// <summary>
		/// Convert a circular arc to a polygon (straight line approximation).
		/// </summary>
		/// <param name="flatness">numerical coarseness of the linear approximation.
		/// Resulting polygon vertices stay within this distance of the true arc.</param>
		/// <returns>a polygon approximation of this arc.</returns>
		public Poly FlattenArc(int flatness)
		{
			double len = GetArcLength();

			// The count pc below is the length divided by flatness. A sweep that is too short
			// gives pc = 0, and then seg = sw/0 is infinity or NaN. Only the end point is added
			// after the loop in that case.
			if (len < 0) /* this is a single point or a straight line segment. */
				return new Poly() { new PolyPnt(Start), new PolyPnt(End) };

			/* figure out how many segments to split this arc.
			 * The higher the flatness resolution the finer the approximation.
			 */
			int pc = (int)((double)len / flatness);

			/* allocate storage for arc line endpoints */
			Poly f1 = new Poly(pc + 1);

			/* figure out the angular difference between
			 * each segment.
			 */
			double sw = GetSweep();

			// Each step is an equal share of the sweep. For example a length of 1000 with flatness
			// 100 gives pc = 10, so a 90 degree sweep moves 9 degrees per step.
			double seg = sw / pc;

			/* the starting angle of the arc is the
			 * arctangent of the start point coordinates.
			 */
			double vx = StartAngle;

			int r = Radius;

			for (int i = 0; i < pc; i++)
			{
				Pnt apnt = new Pnt(r, 0);
				apnt.Rotate(vx);
				apnt += Center;

				/* save the location in the array. */
				f1.Add(new PolyPnt(apnt));

				vx += seg;
			}

			// The exact end point is added separately so the polyline ends on EndAngle despite
			// rounding in seg. The result holds pc+1 points.
			Pnt end = new Pnt(r, 0);
			end.Rotate(EndAngle);
			end += Center;

			f1.Add(new PolyPnt(end));

			/* return the approximated polygon. */
			return f1;
		}
		#endregion

		#region Draw Helpers

		public override List<Pnt> SnapPoints()
		{
			List<Pnt> snaps = new List<Pnt>();
			snaps.Add(new Pnt(Center));
			// Steps from StartAngle to EndAngle in 30 degree increments. It does not wrap, so an
			// arc that crosses 0 degrees (start above end) adds only the center point.
			for (double r = StartAngle; r <= EndAngle; r += 30.0)
			{
				snaps.Add(new Pnt((int)(Center.X + Radius * Math.Cos(r * Math.PI / 180.0)), (int)(Center.Y + Radius * Math.Sin(r * Math.PI / 180.0))));
			}
			return snaps;
		}

		public override Poly GetPath() { return FlattenArc(Geom.MilToUnit(2)); }

		public override Boolean Contains(Shape shape)
		{
			// Restricted to the known shape types so an unknown type fails here with a clear
			// message rather than deeper inside the path code.
			if (shape is Pnt || shape is Circle || shape is Seg || shape is ThickSeg
				|| shape is Poly || shape is Rct || shape is Arc)
				return base.Contains(shape);
			throw new Exception("Contains: Unknown shape.");
		}
		#endregion
	}
}
