/*
 * Holds a path as an ordered list of flagged points, where CrnFlags mark plain corners, Bezier
 * spans and arc spans, and offers editing, transforms, distance and closest-point queries, offset
 * contours, area and a lazily built triangulation. A closed path repeats its first point at the
 * end, and most loops run to Count - 1 so that each index starts the segment to the next point.
 * Curved spans become straight runs through CreateFlattenedCopy before distance and area use them.
 * Methods that change the points clear and drop the cached triangulation, and the Triangulation
 * and TriangulationPoints getters rebuild it through Triangulate on next access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Geom.PolyBool;
using System.Runtime.Serialization;
using Geom.Algorithms;

namespace Geom
{
	/// <summary>
	/// Only Pnts carries DataMember, so DataContract serialization writes neither Filled nor the
	/// cached triangulation.
	/// </summary>
	[DataContract]
	public class Poly : Shape, IEnumerable
	{
		public bool Filled {get; set;}
		/// <summary>
		/// The Pnts getter hands out this list itself, so changes made through it do not reset the
		/// cached triangulation; the setter, the indexer and the edit methods do.
		/// </summary>
		List<PolyPnt> _pnts;
		[DataMember]
		public List<PolyPnt> Pnts {
			get {return _pnts;}
			set {
				_pnts = value;
				if (_triangulation != null) {
					_triangulation.Clear ();
					_triangulation = null;
				}
			}
		}
		public PolyPnt this[int index] {
			get {return _pnts[index];}
			set {
				_pnts [index] = value;
				if (_triangulation != null) {
					_triangulation.Clear ();
					_triangulation = null;
				}
			}
		}

		/// <summary>
		/// Null means "not built yet"; both getters below test this field, so the triangle list and
		/// the point dictionary are always rebuilt together.
		/// </summary>
		protected List<GonTriangle> _triangulation;
		public List<GonTriangle> Triangulation {
			get {
				// With fewer than three points Triangulate returns false without assigning, so the
				// getter returns null and retries on the next access.
				if (_triangulation == null) {
					Triangulate ();
				}
				return _triangulation;
			}
		}
		protected Dictionary<Pnt,uint> _triangulationPoints;
		public Dictionary<Pnt, uint> TriangulationPoints {
			get {
				if (_triangulation == null) {
					Triangulate ();
				}
				return _triangulationPoints;
			}
		}

		/// <summary>
		/// Builds new outer and inner lists on every call, so adding to or removing from the result
		/// leaves this polygon's own list unchanged.
		/// </summary>
		public virtual List<List<Pnt>> Outlines {
			get {
				return new List<List<Pnt>> {new List<Pnt>(Pnts)};
			}
		}
		public int Count {
			get {return _pnts.Count;}
		}
		/// <summary>
		/// True when the first and last points compare equal; an empty polygon throws here on index
		/// 0. Example: the Rct constructor stores five points ending on its starting corner, so
		/// Closed is true, and setting it false removes that fifth point.
		/// </summary>
		public bool Closed {
			get {return this[0] == this[Count-1];}
			set {
				if (Closed) {
					if (value == false) {
						Remove (Count - 1);
					}
				} else if (value) {
					Insert (Count, new PolyPnt (this [0]));
				}
			}
		}
		/// <summary>
		/// True as soon as any point carries a flag value other than plain Corner, such as a Bezier
		/// or arc marker.
		/// </summary>
		public bool IsComplex {
			get {
				for (int i = 0; i < Count; ++i) {
					if (this [i].Flags != CrnFlags.Corner) {
						return true;
					}
				}
				return false;
			}
		}
		/// <summary>
		/// An arc is valid when its bounds have width or height; any other path needs at least one
		/// point that differs from the first, so empty and single-point polygons are invalid.
		/// </summary>
		public bool IsValid {
			get {
				if (IsArc) {
					Rct r = Bounds (0);
					return r.Width > 0 || r.Height > 0;
				} else {
					for (int i = 1; i < Count; ++i) {
						if (this [0] != this [i]) {
							return true;
						}
					}
					return false;
				}
			}
		}
		public bool IsArc {
			get {
				// Only the first point's flags are checked, so a path that starts with a plain
				// corner counts as not an arc even if later points are arc points.
				return _pnts.Count > 0 && (_pnts [0].Flags & (CrnFlags.Arcbeg | CrnFlags.Arcend | CrnFlags.Arcctr)) != CrnFlags.Corner;
			}
		}

		public Poly () {_pnts = new List<PolyPnt> ();}
		public Poly(int numCorners) {_pnts = new List<PolyPnt> (numCorners);}
		/// <summary>
		/// Copies each point with new PolyPnt and copies Filled; the triangulation is left null and
		/// rebuilt on demand for the copy.
		/// </summary>
		public Poly(Poly src) {
			_pnts = new List<PolyPnt>(src.Count);
			for (int i = 0; i < src.Count; ++i) {
				_pnts.Add (new PolyPnt (src [i]));
			}
			Filled = src.Filled;
		}
		public Poly(Pnt src) {_pnts = new List<PolyPnt> ( new PolyPnt[] {new PolyPnt (src)});Filled = false;}
		public Poly(Seg src) {_pnts = new List<PolyPnt> ( new PolyPnt[] {new PolyPnt (src.P1), new PolyPnt (src.P2)});Filled = false;}
		public Poly(Rct src, bool filled = true) {
			// Walks Left-Bottom, Right-Bottom, Right-Top, Left-Top and back to Left-Bottom, so the
			// result is closed with five points.
			_pnts = new List<PolyPnt> (new PolyPnt[] { new PolyPnt (src.Left, src.Bottom), new PolyPnt (src.Right, src.Bottom), new PolyPnt (src.Right, src.Top), new PolyPnt (src.Left, src.Top), new PolyPnt (src.Left, src.Bottom) });
			Filled = filled;
		}

		/// <summary>
		/// Yields the PolyPnt objects in stored order; Bounds relies on this when it iterates the
		/// polygon as Pnt.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return _pnts.GetEnumerator ();
		}

		// Equality
		public static bool operator==(Poly lhs, Poly rhs) {
			// Compares counts, then points pairwise in order; Filled is ignored, and both operands
			// are dereferenced for Count.
			if (lhs.Count != rhs.Count) {return false;}
			for (int i = 0; i < lhs.Count; ++i) {
				if (lhs[i] != rhs[i]) {return false;}
			}
			return true;
		}
		public static bool operator!=(Poly lhs, Poly rhs) {
			if (lhs.Count != rhs.Count) {return true;}
			for (int i = 0; i < lhs.Count; ++i) {
				if (lhs[i] != rhs[i]) {return true;}
			}
			return false;
		}
		public override bool Equals (object obj) {
			// Check for null values and compare run-time types.
			if (obj == null || GetType () != obj.GetType ()) {return false;}
			Poly poly = (Poly) obj;
			return this == poly;
		}
		public override int GetHashCode() {
			int hashCode = 0;
			for (int i = 0; i < Count; ++i) {
				// Folds each point's hash in order, matching == which also compares points in
				// order and ignores Filled.
				hashCode = Geom.PerfectlyHashThem (hashCode, Pnts [i].GetHashCode ());
			}
			return hashCode;
		}
		// Utility
		public void Remove (int index) {
			_pnts.RemoveAt (index);
			if (_triangulation != null) {
				_triangulation.Clear ();
				_triangulation = null;
			}
		}
		public Poly Insert (int index, PolyPnt item) {
			// Insert stores a copy of the item while Add stores the item itself; both clear
			// the cached triangulation.
			_pnts.Insert (index, new PolyPnt (item));
			if (_triangulation != null) {
				_triangulation.Clear ();
				_triangulation = null;
			}
			return this;
		}
		public Poly Add (int x, int y) {return Add (new PolyPnt (x,y));}
		public Poly Add (PolyPnt p) {
			_pnts.Insert (Count, p);
			if (_triangulation != null) {
				_triangulation.Clear ();
				_triangulation = null;
			}
			return this;
		}
		/// <summary>
		/// Appends tail's points through Insert, so each one is copied; a closed tail brings its
		/// repeated closing point too. Returns this for chaining.
		/// </summary>
		public Poly Add (Poly tail) {
			for (int i = 0; i < tail.Count; ++i) {
				Insert (Count, tail [i]);
			}
			return this;
		}
		public int Reverse () { return Reverse (0); }
		public int Reverse (int trackingIdx) {
			// Builds a reversed list and swaps the begin and end flags of Bezier and arc spans, so
			// each span still reads from its begin point to its end point in the new order; other
			// flags are kept.
			List<PolyPnt> newPnts = new List<PolyPnt>(Count);
			for (int i = Count - 1; i >= 0; --i) {
				PolyPnt p = _pnts [i];
				CrnFlags flags = CrnFlags.Corner;
				if ((p.Flags & CrnFlags.Bezbeg) != CrnFlags.Corner) {flags |= CrnFlags.Bezend;}
				if ((p.Flags & CrnFlags.Bezend) != CrnFlags.Corner) {flags |= CrnFlags.Bezbeg;}
				if ((p.Flags & CrnFlags.Arcbeg) != CrnFlags.Corner) {flags |= CrnFlags.Arcend;}
				if ((p.Flags & CrnFlags.Arcend) != CrnFlags.Corner) {flags |= CrnFlags.Arcbeg;}
				p.Flags &= ~(CrnFlags.Bezbeg | CrnFlags.Bezend | CrnFlags.Arcbeg | CrnFlags.Arcend);
				flags |= p.Flags;
				newPnts.Add (new PolyPnt(p.X, p.Y, flags));
			}
			_pnts = newPnts;
			if (_triangulation != null) {
				_triangulation.Clear ();
				_triangulation = null;
			}
			// Gives the new start index of the segment that began at trackingIdx. Example: five
			// points with trackingIdx 0; segment 0 to 1 now runs from new index 3 to 4, and 5 - (0
			// + 2) = 3.
			return _pnts.Count - (trackingIdx + 2);
		}
		public override void Translate (Pnt delta) {
			if (_triangulation != null) {
				_triangulation.Clear ();
				_triangulation = null;
			}
			for (int i = 0; i < Count; ++i) {
				// Writes the moved position back into each PolyPnt object in place rather than
				// replacing the list entries.
				_pnts[i].Pnt = _pnts [i].Pnt + delta;
			}
		}
		public override void Scale (double sx, double sy) {
			if (_triangulation != null) {
				_triangulation.Clear ();
				_triangulation = null;
			}
			for (int i = 0; i < Count; ++i) {
				_pnts [i].Scale (sx, sy);
			}
		}
		public override void Rotate (double angle) {
			if (_triangulation != null) {
				_triangulation.Clear ();
				_triangulation = null;
			}
			// A zero angle leaves the points untouched, though the cache has already been dropped
			// above.
			if (angle != 0.0) {
				for (int i = 0; i < Count; ++i) {
					PolyPnt p = _pnts [i];
					p.Rotate (angle);
					_pnts [i] = p;
				}
			}
		}
		// Shape
		public override int Distance (Shape obj2) {
			// Dispatches on the runtime type in this order, and a Poly argument is treated as
			// solid on both sides. An unmatched type yields int.MaxValue, while ClosestApproach
			// throws for the same case.
			if (obj2 is Pnt) {return Distance ((Pnt)obj2);}
			if (obj2 is Circle) {return Distance ((Circle)obj2);}
			if (obj2 is Seg) {return Distance ((Seg)obj2);}
			if (obj2 is ThickSeg) {return Distance ((ThickSeg)obj2);}
			if (obj2 is Poly) {return Distance ((Poly)obj2, false, false);}
			if (obj2 is Rct) {return Distance ((Rct)obj2);}
			if (obj2 is Arc) {return Distance ((Arc)obj2);}
			return int.MaxValue;
		}
		public override Seg ClosestApproach (Shape obj2) {
			if (obj2 is Pnt) {return ClosestApproach ((Pnt)obj2);}
			if (obj2 is Circle) {return ClosestApproach ((Circle)obj2);}
			if (obj2 is Seg) {return ClosestApproach ((Seg)obj2);}
			if (obj2 is ThickSeg) {return ClosestApproach ((ThickSeg)obj2);}
			if (obj2 is Poly) {return ClosestApproach ((Poly)obj2);}
			if (obj2 is Rct) {return ClosestApproach ((Rct)obj2);}
			if (obj2 is Arc) {return ClosestApproach ((Arc)obj2);}
			throw new Exception ("ClosestApproach: Unknown shape.");
		}
		// Distance
		public int Distance (Pnt p) {return p.Distance (this, false);}
		public int Distance (Circle c) {return c.Distance (this);}
		public int Distance (Seg s) {return s.Distance (this);}
		public int Distance (ThickSeg ts) {return ts.Distance (this);}
		public int Distance (Arc a) {
			// The arc is first turned into straight runs at a 2 mil step, then measured as a solid
			// polygon.
			Poly poly = a.FlattenArc (Geom.MilToUnit (2));
			return Distance (poly, false, false);
		}
		public int Distance (Rct r) {return r.Distance (this, false, false);}
		public int Distance (Poly poly, bool imHollow = false, bool polyIsHollow = false) {
			// Both sides are flattened so every span is a straight segment before the pairwise
			// search.
			Poly csPoly = CreateFlattenedCopy ();
			Poly csPoly2 = poly.CreateFlattenedCopy ();
			int shortest = int.MaxValue;
			// Checks every segment pair, so the cost grows with the product of the two segment
			// counts; an unclosed list has no closing edge to test.
			for (int i = 0; i < csPoly.Count - 1; ++i) {
				Seg sc1 = csPoly.GetSegment (i);
				for (int j = 0; j < csPoly2.Count - 1; ++j) {
					Seg sc2 = csPoly2.GetSegment (j);
					int dist = sc1.Distance (sc2);
					if (dist < shortest) {
						shortest = dist;
					}
				}
			}
			// With no edge contact, one shape may still lie wholly inside the other. If the other
			// shape's first point is inside a solid container, the distance becomes 0. Example: a
			// square inside a larger one, 10 units from its edges, gives 10 from the edge pass and
			// then 0. If both flattened lists are empty, shortest stays at int.MaxValue and
			// indexing point 0 throws.
			if (shortest > 0) {
				if (!imHollow && csPoly2._pnts [0].Pnt.InPoly (csPoly)) {shortest = 0;}
				if (shortest > 0 && !polyIsHollow && csPoly._pnts [0].Pnt.InPoly (csPoly2)) {shortest = 0;}
			}
			return shortest;
		}
		// ClosestApproach
		public Seg ClosestApproach (Pnt obj2) {return obj2.ClosestApproach (this);}
		public Seg ClosestApproach (Circle obj2) {return obj2.ClosestApproach (this);}
		public Seg ClosestApproach (Seg obj2) {return obj2.ClosestApproach (this);}
		public Seg ClosestApproach (ThickSeg obj2) {return obj2.ClosestApproach (this);}
		public Seg ClosestApproach (Arc obj2) {return obj2.ClosestApproach (this);}
		public Seg ClosestApproach (Rct obj2) {
			Poly p = new Poly (obj2, true);
			return ClosestApproach (p);
		}
		/// <summary>
		/// Measures only this polygon's vertices against obj2's edges. The result runs from the
		/// chosen vertex to its nearest point on obj2, and the first strictly shorter distance wins
		/// ties. With no vertex or edge pairs it returns a segment between two default points.
		/// </summary>
		public Seg ClosestApproach (Poly obj2) {
			int shortest = int.MaxValue;
			Pnt p1 = new Pnt(), p2 = new Pnt();
			for (int i = 0; i < Count; ++i) {
				for (int j = 0; j < obj2.Count - 1; ++j) {
					Pnt ap = _pnts [i].Pnt.ClosestPoint (obj2 [j].Pnt, obj2 [j + 1].Pnt);
					int dist = _pnts [i].Pnt.Distance (ap);
					if (dist < shortest) {
						shortest = dist;
						p1 = _pnts [i].Pnt;
						p2 = ap;
					}
				}
			}
			return new Seg (p1, p2);
		}

		// Shape
		public override Rct Bounds (int margin) {
			// Starts from an invalidated rectangle so the first Union sets it. Every stored point
			// counts, arc centres and Bezier control points included, so the box follows those
			// points rather than the drawn curve.
			Rct r = new Rct ();
			r.Invalidate ();
			foreach (Pnt p in this) {
				r.Union (p);
			}
			r.Expand (margin);
			return r;
		}
		public void Scale(double factor) {
			// Unlike the two-factor Scale override, this uniform version rejects zero and negative
			// factors before dropping the cache.
			if (factor <= 0.0) {
				throw new Exception ("Scale must be a number greater than zero.");
			}
			if (_triangulation != null) {
				_triangulation.Clear ();
				_triangulation = null;
			}
			for (int i = 0; i < Count; ++i) {
				PolyPnt p = _pnts [i];
				p.Scale(factor, factor);
				_pnts [i] = p;
			}
		}
		public override void Mirror() {
			if (_triangulation != null) {
				_triangulation.Clear ();
				_triangulation = null;
			}
			for (int i = 0; i < Count; ++i) {
				PolyPnt p = _pnts [i];
				// Negates X for each point, flipping the path about the vertical axis; MirrorVert
				// negates Y instead.
				p.X = -p.X;
				_pnts [i] = p;
			}
		}
		public override Poly GetPath () {return new Poly (this);}

		public void MirrorVert() {
			if (_triangulation != null) {
				_triangulation.Clear ();
				_triangulation = null;
			}
			for (int i = 0; i < Count; ++i) {
				PolyPnt p = _pnts [i];
				p.Y = -p.Y;
				_pnts [i] = p;
			}
		}
		// Path manipulation
		public Seg GetSegment(int startCrn) {
			// Valid start indices are 0 through Count - 2; for five points, 0 to 3. Arc begin and
			// arc centre points throw, but Bezier points pass and give the straight chord to the
			// next point.
			if (startCrn < 0 || startCrn > _pnts.Count -2) {
				throw new Exception ("Bad corner index");
			}
			if ((_pnts [startCrn].Flags & (CrnFlags.Arcbeg | CrnFlags.Arcctr)) != CrnFlags.Corner) {
				throw new Exception ("Corner does not begin a segment");
			}
			Seg seg = new Seg ();
			seg.P1 = _pnts [startCrn];
			seg.P2 = _pnts [startCrn + 1];
			return seg;
		}
		public Seg GetRay(int segIdx) {
			Seg s = GetSegment (segIdx);
			Pnt center = s.Center;
			double slope = s.Slope;
			// Replaces the segment with a long line through its midpoint in the segment's
			// direction, reaching this fixed offset on each side. The returned P1 lies ahead of
			// the centre along the slope and P2 behind it.
			Pnt ofs = new Pnt(536870911,0);
			ofs.Rotate (slope);
			s.P1 = ofs;
			s.P2 = new Pnt(-ofs.X, -ofs.Y);
			s.P1 += center;
			s.P2 += center;
			return s;
		}
		public PolyPnt GetPreviousStartPnt(int crn) {
			int prev = crn;
			// Qbezctrl and Corner bits are masked out so only the span-shape flags pick the step
			// size; any combination not listed throws.
			switch (_pnts [crn].Flags & ~(CrnFlags.Qbezctrl | CrnFlags.Corner)) {
			case CrnFlags.Corner:
			case CrnFlags.Bezbeg:
			case CrnFlags.Bezbeg | CrnFlags.Bezctl:
			case CrnFlags.Qbezctrl:
			case CrnFlags.Arcbeg:
			case CrnFlags.Arcctr:
				prev--;
				break;
			case CrnFlags.Bezend:
			case CrnFlags.Bezbeg | CrnFlags.Bezend:
				prev -= 3;
				break;
			case CrnFlags.Bezend | CrnFlags.Bezctl:
			case CrnFlags.Arcend:
				prev -= 2;
				break;
			default:
				throw new Exception ("Unhandled corner state.");
			}
			// A negative step wraps with Count - 1 because the last point repeats the first.
			// Example: five points, plain corner 0, prev becomes -1, then 5 - 1 - 1 = 3, skipping
			// the duplicate at 4.
			if (prev < 0) {
				prev = Count - 1 + prev;
			}
			return _pnts [prev];
		}
		public PolyPnt GetNextStartPnt(int crn) {
			int next = crn;
			switch (_pnts [crn].Flags & ~(CrnFlags.Qbezctrl | CrnFlags.Corner)) {
			case CrnFlags.Corner:
			case CrnFlags.Bezend:
			case CrnFlags.Bezend | CrnFlags.Bezctl:
			case CrnFlags.Qbezctrl:
			case CrnFlags.Arcend:
			case CrnFlags.Arcctr:
				next++;
				break;
			case CrnFlags.Bezbeg:
			case CrnFlags.Bezbeg | CrnFlags.Bezend:
				next += 3;
				break;
			case CrnFlags.Bezbeg | CrnFlags.Bezctl:
			case CrnFlags.Arcbeg:
				next += 2;
				break;
			default:
				throw new Exception ("Unhandled corner state.");
			}
			// An overshoot wraps by Count - 1 for the same closing-duplicate reason. Example: five
			// points with Bezbeg at 3 gives 6, then 6 - 4 = 2.
			if (next > Count - 1) {
				next -= (Count - 1);
			}
			return _pnts [next];
		}
		public int GetArcLength() {
			int arcLen = 0;
			for (int i = 0; i < Count - 1; ++i) {
				// A Bezier span is measured along its curve; i += 2 plus the loop step moves past
				// the span's three leading points. Every other span, arcs included, adds the
				// straight distance between consecutive stored points.
				if ((_pnts [i].Flags & CrnFlags.Bezbeg) != CrnFlags.Corner) {
					CBez bez = new CBez (this, i);
					arcLen += bez.GetArcLength ();
					i += 2;
				} else {
					arcLen += _pnts [i].Distance (_pnts [i + 1]);
				}
			}
			return arcLen;
		}

		public Poly CreateContour (int offset) {
			// Reverses this polygon in place when it is not counter-clockwise, so calling
			// CreateContour can change the source order.
			if (!IsCcw ()) {
				Reverse (0);
			}
			Poly p2 = new Poly ();
			for (int i = 0; i < Count - 1; ++i) {
				CrnFlags flags = _pnts [i].Flags;
				if ((flags & CrnFlags.Arcbeg) != 0) {
					// Radius is taken from the arc begin point to the next point and grown by
					// offset; the new point is pushed along the same radial direction from that
					// next point. The Arcend branch mirrors this from the previous point.
					int r = _pnts [i].Distance (_pnts [i + 1]);
					r += offset;
					double slope = _pnts [i + 1].SlopeTo (_pnts [i]);
					Pnt p = new Pnt (r, 0);
					p.Rotate (slope);
					p += _pnts [i + 1];
					p2.Add (new PolyPnt (p, flags));
				} else if ((flags & CrnFlags.Arcend) != 0) {
					int r = _pnts [i - 1].Distance (_pnts [i]);
					r += offset;
					double slope = _pnts [i - 1].SlopeTo (_pnts [i]);
					Pnt p = new Pnt (r, 0);
					p.Rotate (slope);
					p += _pnts [i - 1];
					p2.Add (new PolyPnt (p, flags));
				} else if ((flags & CrnFlags.Arcctr) != 0) {
					p2.Add (new PolyPnt (_pnts [i], flags));
				} else {
					// Corner 0 takes its incoming segment from Count - 2, which only makes sense
					// for a closed path whose last point repeats the first.
					Seg s1 = i == 0 ? GetSegment (Count - 2) : GetSegment (i - 1);
					s1.Swap ();
					Seg s2 = GetSegment (i);
					double inbound = s1.Slope;
					double a = inbound;
					// s1 was swapped, so its slope points backward; adding 270 equals the forward
					// heading plus 90, matching b for the outgoing edge. Example: both edges
					// heading 0 gives swapped slope 180, a = 450 - 360 = 90 and b = 90, so a == b
					// and the corner is simply shifted.
					a += 270.0;
					if (a >= 360.0) {
						a -= 360.0;
					}
					double outbound = s2.Slope;
					double b = outbound;
					b += 90.0;
					if (b >= 360.0) {
						b -= 360.0;
					}
					if (a == b) {
						Pnt oc = new Pnt (-offset, 0);
						// Move the line a radius's distance away from the original.
						oc.Rotate (a);
						oc += _pnts [i];
						// Relocate the line segment to the offset polygon.
						p2.Add (new PolyPnt (oc, flags));
					} else {
						Pnt oc = new Pnt (-offset, 0);
						// Move the line a radius's distance away from the original.
						oc.Rotate (a);
						Pnt cp1 = s1.Center;
						cp1 += oc;
						// Relocate the line segment to the offset polygon.
						Pnt ofs20 = new Pnt (Geom.InchToUnit (20), 0);
						ofs20.Rotate (inbound);
						Pnt e1p1 = new Pnt (-ofs20.X, -ofs20.Y);
						Seg e1 = new Seg (cp1 + e1p1, cp1 + ofs20);
						Pnt oc2 = new Pnt (-offset, 0);
						oc2.Rotate (b);
						Pnt cp2 = s2.Center;
						cp2 += oc2;
						// Relocate the line segment to the offset polygon.
						Pnt ofs20X2 = new Pnt (Geom.InchToUnit (20), 0);
						ofs20X2.Rotate (outbound);
						Pnt e2p1 = new Pnt (-ofs20X2.X, -ofs20X2.Y);
						Seg e2 = new Seg (cp2 + e2p1, cp2 + ofs20X2);
						bool addTail = true;
						double rad = TurningAngle (i);
						// At a plain corner that turns clockwise, tries two points where the
						// shifted edges meet lines through a point pushed offset along the
						// reversed bisector, giving two corners instead of one. If either
						// intersection fails, it falls back to the single intersection below.
						if (rad < 0 && flags == 0) {
							double ba = BisectingAngle (i) + 180;
							Pnt obca = new Pnt (offset, 0);
							// Move the point a radius's distance away from the original along the bisection angle.
							obca.Rotate (ba);
							obca += _pnts [i];
							// Relocate the point to the offset polygon.
							// Only do this if the lines will intersect.
							Pnt nOfs20 = new Pnt (Geom.InchToUnit (20), 0);
							nOfs20.Rotate (a);
							Seg ne1 = new Seg (obca + new Pnt (-nOfs20.X, -nOfs20.Y), obca + nOfs20);
							Pnt nOfs20X2 = new Pnt (Geom.InchToUnit (20), 0);
							nOfs20X2.Rotate (b);
							Seg ne2 = new Seg (obca + new Pnt (-nOfs20X2.X, -nOfs20X2.Y), obca + nOfs20X2);
							Pnt intersection;
							Pnt oIntersection;
							if (e1.Intersect (ne1, out intersection) && e2.Intersect (ne2, out oIntersection)) {
								p2.Add (new PolyPnt (intersection));
								p2.Add (new PolyPnt (oIntersection));
								addTail = false;
							}
						}
						if (addTail) {
							Pnt intersection;
							if (e1.Intersect (e2, out intersection)) {
								p2.Add (new PolyPnt (intersection, flags));
							}
							// We don't care if it fails, because something that is square to the path isn't taken into account here.
						}
					}
				}
			}
			// Closes the contour by repeating its first point as a plain corner when the last
			// point does not already match it.
			if (p2.Count > 0) {
				PolyPnt crn = p2 [p2.Count - 1];
				if (!(crn.X == p2 [0].X && crn.Y == p2 [0].Y)) {
					p2.Add (new PolyPnt (p2 [0], CrnFlags.Corner));
				}
			}
			return p2;
		}
		public double TurningAngle(int crnIdx) {
			// Returns 0 for fewer than three points, an index past the end, or an arc point. The
			// last index is treated as 0 because it repeats the first point.
			if (_pnts.Count < 3 || crnIdx >= _pnts.Count) {return 0;}
			if ((_pnts [crnIdx].Flags & (CrnFlags.Arcbeg | CrnFlags.Arcend | CrnFlags.Arcctr)) != 0) {return 0;}
			if (crnIdx == _pnts.Count - 1) {crnIdx = 0;} // last and first corners are the same, so go start at the first.
			PolyPnt last;
			if (crnIdx == 0) {
				last = _pnts [Count - 2];
			} else {
				last = _pnts [crnIdx - 1];
			} // last and first corners are the same, so use the second last to calculate
			PolyPnt next;
			if (crnIdx == Count - 1) {
				next = _pnts [1];
			} else {
				next = _pnts [crnIdx + 1];
			}
			PolyPnt mid = _pnts [crnIdx];
			double outAngle = last.SlopeTo (mid);
			double inAngle = mid.SlopeTo (next);
			// The heading change is normalised to the range -180 to 180, positive for left turns.
			// Example: heading 0 then 90 gives 90; heading 0 then 270 gives 270, which becomes
			// -90.
			double Angle = inAngle - outAngle;
			if (Angle < 0) {
				Angle += 360;
			}
			if (Angle > 180) {
				Angle -= 360;
			}
			return Angle;
		}
		public double BisectingAngle(int crnIdx) {
			if (_pnts.Count < 3 || crnIdx >= _pnts.Count) {return 0;}
			if ((_pnts [crnIdx].Flags & (CrnFlags.Bezctl | CrnFlags.Arcctr)) != 0) {return 0;}
			if(crnIdx == _pnts.Count - 1) {crnIdx = 0;} // last and first corners are the same, so go start at the first.
			PolyPnt last = GetPreviousStartPnt (crnIdx);
			PolyPnt next = GetNextStartPnt (crnIdx);
			PolyPnt mid = _pnts [crnIdx];
			double outAngle = mid.SlopeTo (last);
			double inAngle = mid.SlopeTo (next);
			// Raising outAngle by 360 when it is smaller keeps the average on one consistent side.
			// Example: out 90 and in 0 gives 45; out 0 and in 90 gives (360 + 90) / 2 = 225.
			if(outAngle < inAngle) {outAngle += 360;}
			double Angle = (outAngle + inAngle) / 2;
			return Angle;
		}
		public Arc GetCcwArc(int arcCrnIdx) {
			// An arc centre needs a neighbour on each side, so the first and last indices are
			// rejected.
			if (arcCrnIdx <= 0 || arcCrnIdx >= Count - 1) {
				throw new Exception ("Crn index can't possibly be an arc.");
			}
			if ((_pnts [arcCrnIdx].Flags & CrnFlags.Arcctr) == CrnFlags.Corner) {
				throw new Exception ("Crn index is not an arc center.");
			}
			Arc arc;
			// When Arccw is set, the two neighbouring points are passed to Arc in swapped order.
			if ((_pnts [arcCrnIdx].Flags & CrnFlags.Arccw) != CrnFlags.Corner) {
				arc = new Arc (_pnts [arcCrnIdx + 1], _pnts [arcCrnIdx - 1], _pnts [arcCrnIdx]);
			} else {
				arc = new Arc (_pnts [arcCrnIdx - 1], _pnts [arcCrnIdx + 1], _pnts [arcCrnIdx]);
			}
			return arc;
		}
		public bool IsCcw() {
			// Sums the signed turns over segment starts; a counter-clockwise square gives four
			// turns of 90, totalling 360. A zero total also counts as counter-clockwise, and fewer
			// than three points gives false.
			if (_pnts.Count < 3) {return false;}
			double angle = 0.0;
			for (int i = 0; i < _pnts.Count - 1; ++i) {
				angle += TurningAngle (i);
			}
			if (angle >= 0) {return true;}
			return false;
		}
		public bool IsConvex() {
			bool ccw = IsCcw ();
			for (int i = 0; i < _pnts.Count - 1; ++i) {
				double d = TurningAngle (i);
				// Straight corners with a turn of 0 are accepted; any turn against the overall
				// orientation makes the path non-convex.
				if (d < 0 && ccw) {return false;}
				if (d > 0 && !ccw) {return false;}
			}
			return true; // If no turns disagree, it is a legal polygon.
		}
		// Edit
		public int Reduce (int trackingCorner, bool skipTrackingCrn = false) {
			bool reduced = true;
			while (reduced) { // Do a reduction pass until nothing has changed.
				reduced = false;
				// Walks backward so a removal does not shift indices still to be visited, and
				// repeats whole passes until one removes nothing. Flags are not checked, so curve
				// points can be removed too.
				for (int i = Count - 2; i >= 0; --i) {
					if (skipTrackingCrn && i == trackingCorner) {continue;} // don't use the tracked corner.
					if (_pnts [i].Pnt.IsCloseTo (_pnts [i + 1].Pnt, Geom.InchToUnit (0.0005))) {
						// Keeps trackingCorner on the same point after removals at or before it.
						// Example: tracking 3 and removing index 1 gives 2; removing the tracked
						// index itself moves it to the previous point.
						if (i <= trackingCorner) {
							--trackingCorner;
						}
						Remove (i);
						reduced = true;
					} else {
						Pnt p = _pnts [i].Pnt;
						// If the three points are nearly collinear, the middle corner is redundant.
						if ((i > 0) && (_pnts [i].Pnt != _pnts [i + 1].Pnt) && (_pnts [i].Pnt != _pnts [i - 1].Pnt) && (_pnts [i + 1].Pnt != _pnts [i - 1].Pnt)) {
							double outAng = p.SlopeTo (_pnts [i - 1].Pnt);
							double inAng = p.SlopeTo (_pnts [i + 1].Pnt);
							double angle = Math.Abs (inAng - outAng);
							// Straight-through points give a difference near 180 and doubled-back
							// points near 0, so both are removed. Example: directions 10.2 and 190
							// give 179.8, which is above 179.5.
							double deviation = angle % 180;
							if (deviation < .5 || deviation > 179.5) {
								if (i <= trackingCorner) {
									--trackingCorner;
								}
								Remove (i);
								reduced = true;
							}
						}
					}
				}
			}
			return trackingCorner;
		}
		public List<int> RedundantPnts() {
			List<int> rlist = new List<int> ();
			for (int i = Count - 2; i >= 0; --i) {
				// Considers only plain corners whose neighbours do not belong to a curve span;
				// index 0 skips that test but can only be reported as a duplicate.
				if ((i <= 0) || ((_pnts [i - 1].Flags & (CrnFlags.Bezbeg | CrnFlags.Bezctl | CrnFlags.Arcbeg | CrnFlags.Arcctr)) == CrnFlags.Corner
					&& _pnts [i].Flags == 0
					&& (_pnts [i + 1].Flags & (CrnFlags.Bezend | CrnFlags.Bezctl | CrnFlags.Arcend | CrnFlags.Arcctr)) == CrnFlags.Corner)) {
					// Lists the later of two equal points, or an exactly collinear middle point,
					// with no tolerance unlike Reduce. Indices come out in descending order, so
					// they can be removed in sequence without shifting the ones still to remove.
					if (_pnts [i] == _pnts [i + 1]) {
						rlist.Add (i + 1);
					} else {
						PolyPnt p2 = _pnts [i];
						if ((i > 0) && (_pnts [i] != _pnts [i + 1]) && (_pnts [i] != _pnts [i - 1])) {
							double inbound = p2.SlopeTo (_pnts [i + 1]);
							double outbound = p2.SlopeTo (_pnts [i - 1]);
							double diff = Math.Abs (inbound - outbound);
							if (diff % 180 == 0) {
								rlist.Add (i);
							}
						}
					}
				}
			}
			return rlist;
		}
		public void ElevateQuadraticBezierCurves() {
			for (int i = 0; i < Count - 1; ++i) {
				// Replaces the quadratic control point with the cubic's first control point and
				// inserts the second after it; the loop bound is re-read, so it covers the extra
				// point.
				if (_pnts [i].Flags == CrnFlags.Qbezctrl) {
					QBez qBez = new QBez (this, i);
					CBez cBez = qBez.Elevate ();
					_pnts [i] = new PolyPnt (cBez.C1);
					Insert (i + 1, new PolyPnt (cBez.C2));
				}
			}
		}
		public Poly CreateFlattenedCopy() {
			Poly p2 = new Poly ();
			p2.Filled = Filled;
			for (int i = 0; i < _pnts.Count; ++i) {
				// Flattens an arc begin point with two following points at a step of radius / 24
				// and skips ahead. A zero radius returns this polygon itself rather than a copy.
				if ((_pnts [i].Flags & CrnFlags.Arcbeg) != 0 && i + 2 < _pnts.Count) {
					Arc arc = new Arc (this, i);
					if (arc.Radius == 0) {return this;} // Can't do anything to this, just return the original poly and pray.
					p2.Add (arc.FlattenArc (arc.Radius / 24));
					i += 2; // skip to next segment.
				}
				// Collects the arc's two end points by their flags in either order around the
				// centre; a missing begin or end flag throws.
				if ((_pnts [i].Flags & CrnFlags.Arcctr) != 0 && i + 2 < _pnts.Count) {
					Pnt c = new Pnt (_pnts [i].Pnt);
					Pnt p1 = new Pnt ();
					Pnt p2p2 = new Pnt ();
					if ((_pnts [i + 1].Flags & CrnFlags.Arcbeg) != 0) {
						p1 = new Pnt (_pnts [i + 1].Pnt);
					} else if ((_pnts [i + 1].Flags & CrnFlags.Arcend) != 0) {
						p2p2 = new Pnt (_pnts [i + 1].Pnt);
					} else {
						throw new Exception ("Expecting start of end flag.");
					}
					if ((_pnts [i + 2].Flags & CrnFlags.Arcbeg) != 0) {
						p1 = new Pnt (_pnts [i + 2].Pnt);
					} else if ((_pnts [i + 2].Flags & CrnFlags.Arcend) != 0) {
						p2p2 = new Pnt (_pnts [i + 2].Pnt);
					} else {
						throw new Exception ("Expecting start of end flag.");
					}
					Arc arc = new Arc (p1, p2p2, c);
					p2.Add (arc.FlattenArc (arc.Radius / 15));
					i += 2; // skip to next segment.
				} else if (_pnts [i].Flags == (CrnFlags.Bezbeg | CrnFlags.Bezctl) && i + 1 < _pnts.Count) {
					CBez bez = new CBez (this, i - 1);
					p2.Add (bez.FlattenBez ());
					i++; // skip to next segment.
				} else {
					p2.Add (new PolyPnt (_pnts [i].Pnt, CrnFlags.Corner));
				}
			}
			return p2;
		}
		public bool DoesSelfIntersect() {
			for (int firstSeg = 0; firstSeg < Count - 2; ++firstSeg) {
				Seg f = GetSegment (firstSeg);
				// Pairs start two apart so neighbouring segments, which share a point, are not
				// tested. The first and last segments share the closing point, so that pair is
				// also ignored. Example: five points test pairs (0,2) and (1,3).
				for (int secondSeg = firstSeg + 2; secondSeg < Count - 1; ++secondSeg) {
					Seg s = GetSegment (secondSeg);
					Pnt intersection;
					if (f.Intersect (s, out intersection)) {
						if (firstSeg != 0 || secondSeg != Count - 2) {return true;}
					}
				}
			}
			return false;
		}
		public Pnt ClosestPoint(Pnt p) {
			int shortest = int.MaxValue;
			int seg = -1;
			for (int i = 0; i < Count - 1; ++i) {
				Seg s = GetSegment (i);
				int d = p.Distance (s);
				// Strict comparison keeps the earliest segment on ties; with fewer than two points
				// there is no segment and p comes back unchanged.
				if (d < shortest) {
					shortest = d;
					seg = i;
				}
			}
			if (seg == -1) {return p;} // No segments.
			return p.ClosestPoint (_pnts[seg].Pnt, _pnts[seg+1].Pnt);
		}
		public int ClosestSegmentIdx (Pnt p) {
			int shortest = int.MaxValue;
			int seg = -1;
			for (int i = 0; i < Count - 1; ++i) {
				Seg s = GetSegment (i);
				int d = p.Distance (s);
				if (d < shortest) {
					shortest = d;
					seg = i;
				}
			}
			// Returns -1 when the polygon has no segments.
			return seg;
		}
		public override double Area() {
			double area = Poly.PolyArea (this, Units.In);
			// Takes the absolute square-inch area and scales it by the units-per-inch factor twice
			// to give square units.
			return (double)Geom.InchToUnit (Math.Abs (area)) * Geom.InchToUnit (1.0);
		}
		public override bool Contains(Shape shape) {
			try {
				// A NotImplementedException from the path or the algorithm is rethrown as a plain
				// Exception naming the method; Intersects below does the same.
				return global::Geom.Algorithms.Triangulation.PolygonContainsPolygon (this, shape.GetPath());
			} catch (System.NotImplementedException) {
				throw new Exception ("Contains: Unknown shape.");
			}
		}
		public override bool Intersects(Shape shape) {
			try {
				return PolygonClipping.FindIntersections (new Polygon (this), new Polygon (shape.GetPath()));
			} catch (System.NotImplementedException) {
				throw new Exception ("Intersects: Unknown shape.");
			}
		}
		public static double PolyArea(Poly poly, Units units) {
			Poly p = poly.CreateFlattenedCopy ();
			double area = 0.0;
			// Shoelace sum over consecutive flattened points, so the path must be closed to
			// include its last edge. Example: unit square (0,0),(1,0),(1,1),(0,1),(0,0) gives
			// terms 0, 1, 1, 0, a sum of 2 and an area of 1. The sign is positive for
			// counter-clockwise order.
			for (int i = 0; i < p.Count - 1; ++i) {
				double x1, y1, x2, y2;
				PolyPnt pp1 = p [i];
				PolyPnt pp2 = p [i + 1];
				switch (units) {
				case Units.Cm:
					{
						x1 = Geom.UnitToCm (pp1.X);
						y1 = Geom.UnitToCm (pp1.Y);
						x2 = Geom.UnitToCm (pp2.X);
						y2 = Geom.UnitToCm (pp2.Y);
						break;
					}
				case Units.In:
					{
						x1 = Geom.UnitToInch (pp1.X);
						y1 = Geom.UnitToInch (pp1.Y);
						x2 = Geom.UnitToInch (pp2.X);
						y2 = Geom.UnitToInch (pp2.Y);
						break;
					}
				case Units.Mil:
					{
						x1 = Geom.UnitToMil (pp1.X);
						y1 = Geom.UnitToMil (pp1.Y);
						x2 = Geom.UnitToMil (pp2.X);
						y2 = Geom.UnitToMil (pp2.Y);
						break;
					}
				case Units.Mm:
					{
						x1 = Geom.UnitToMm (pp1.X);
						y1 = Geom.UnitToMm (pp1.Y);
						x2 = Geom.UnitToMm (pp2.X);
						y2 = Geom.UnitToMm (pp2.Y);
						break;
					}
				default:
					{
						throw new Exception ("Bad units");
					}
				}
				area += x1 * y2 - x2 * y1;
			}
			return area / 2;
		}

		bool InsideTriangle (double Ax, double Ay,
			double Bx, double By,
			double Cx, double Cy,
			double Px, double Py) {
			double ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
			double cCROSSap, bCROSScp, aCROSSbp;
			ax = Cx - Bx; ay = Cy - By;
			bx = Ax - Cx; by = Ay - Cy;
			cx = Bx - Ax; cy = By - Ay;
			apx = Px - Ax; apy = Py - Ay;
			bpx = Px - Bx; bpy = Py - By;
			cpx = Px - Cx; cpy = Py - Cy;

			aCROSSbp = ax * bpy - ay * bpx;
			cCROSSap = cx * apy - cy * apx;
			bCROSScp = bx * cpy - by * cpx;

			// All three edge cross products must be non-negative, so the test expects A, B, C in
			// counter-clockwise order and counts points on an edge as inside.
			return ((aCROSSbp >= 0.0) && (bCROSScp >= 0.0) && (cCROSSap >= 0.0));
		}

		bool Snip (Poly contour, int u, int v, int w, int n, int[] V) {
			int p;
			double Ax, Ay, Bx, By, Cx, Cy, Px, Py;

			Ax = contour [V [u]].X;
			Ay = contour [V [u]].Y;

			Bx = contour [V [v]].X;
			By = contour [V [v]].Y;

			Cx = contour [V [w]].X;
			Cy = contour [V [w]].Y;

			// Rejects the ear when A, B, C turn clockwise or are nearly collinear, then rejects it
			// if any other vertex among the first n entries of V lies inside the triangle.
			if (1e-10 > (((Bx - Ax) * (Cy - Ay)) - ((By - Ay) * (Cx - Ax)))) {return false;}
			for (p = 0; p < n; p++) {
				if ((p == u) || (p == v) || (p == w)) {continue;}
				Px = contour [V [p]].X;
				Py = contour [V [p]].Y;
				if (InsideTriangle (Ax, Ay, Bx, By, Cx, Cy, Px, Py)) {return false;}
			}
			return true;
		}

		/// <summary>
		/// Divides the polygon into triangles and collects the triangulation points.
		/// </summary>
		/// <returns>
		/// True if the polygon has enough points, otherwise the polygon is invalid and false is returned.
		/// </returns>
		protected virtual bool Triangulate () {
			// An existing list is emptied but kept. With fewer than three points it stays empty,
			// and the points dictionary keeps its earlier contents.
			if (_triangulation != null) {
				_triangulation.Clear ();
			}
			if (Count < 3) {
				return false;
			}
			_triangulation = global::Geom.Algorithms.Triangulation.Triangulate (this);
			_triangulationPoints = global::Geom.Algorithms.Triangulation.TriangulationPoints (this);
			return true;
		}
	}
}
