/*
 * Represents a line segment between two integer points and implements the Shape operations for it:
 * transforms applied to both endpoints, distance and closest-approach queries against each shape
 * kind, bounds, snap points, containment and intersection. The Shape-typed Distance,
 * ClosestApproach and Contains overloads test the runtime type in a fixed order and forward to
 * typed overloads. Some of those hand the work back to the other shape (Circle, ThickSeg), and
 * others reduce arcs, rectangles and polygons to segments or vertices before measuring.
 * Constructors build new Pnt objects for the ends, while Swap, Cut and the transform methods
 * change P1 and P2 in place.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

#endregion // Using Directives

namespace Geom {
    /// <summary>
    /// Only the two endpoint fields carry DataMember, so Slope, Length and the other derived
    /// properties are recomputed after deserialization rather than stored.
    /// </summary>
    [DataContract]
    public class Seg : Shape {
        #region Constructors

        /// <summary>
        /// Fresh default points make P1 and P2 non-null from construction on, so the property
        /// getters and transforms can dereference them.
        /// </summary>
        public Seg() {
            P1 = new Pnt();
            P2 = new Pnt();
        }

        public Seg(Pnt p1, Pnt p2) {
            P1 = new Pnt(p1);
            P2 = new Pnt(p2);
        }

        public Seg(Int32 x1, Int32 y1, Int32 x2, Int32 y2) {
            P1 = new Pnt(x1, y1);
            P2 = new Pnt(x2, y2);
        }

        /// <summary>
        /// Builds new Pnt objects from src's endpoints instead of sharing src's field references,
        /// so Swap on one segment does not affect the other.
        /// </summary>
        public Seg(Seg src) {
            P1 = new Pnt(src.P1);
            P2 = new Pnt(src.P2);
        }

        #endregion // Constructors

        #region Operators

        /// <summary>
        /// Builds a new Seg from the shifted endpoints, whereas Translate moves P1 and P2 of the
        /// existing segment in place.
        /// </summary>
        public static Seg operator +(Seg lhs, Pnt rhs) {
            return new Seg(lhs.P1 + rhs, lhs.P2 + rhs);
        }

        public static Seg operator -(Seg lhs, Pnt rhs) {
            return new Seg(lhs.P1 - rhs, lhs.P2 - rhs);
        }
        #endregion // Operators

        #region Properties

        /// <summary>
        /// Public fields rather than properties, so callers and the transform methods mutate the
        /// endpoints directly.
        /// </summary>
        [DataMember]
        public Pnt P1;

        [DataMember]
        public Pnt P2;

        /// <summary>
        /// The value is passed straight to Pnt.Rotate by CutStart and CutEnd, so it must stay in
        /// the unit Rotate takes.
        /// </summary>
        public Double Slope {
            get {
                Pnt s = P2 - P1;
                return s.Slope();
            }
        }

        /// <summary>
        /// Exact integer comparison; a zero-length segment is both vertical and horizontal, and
        /// ThickSeg.SnapPoints branches on this.
        /// </summary>
        public Boolean IsVert {
            get {
                return P1.X == P2.X;
            }
        }

        public Boolean IsHorz {
            get {
                return P1.Y == P2.Y;
            }
        }

        /// <summary>
        /// Integer midpoint; C# division truncates toward zero, e.g. ends (0,0) and (3,-3) give
        /// (1,-1). MidPnt computes the same value.
        /// </summary>
        public Pnt Center {
            get {
                return new Pnt((P1.X + P2.X) / 2, (P1.Y + P2.Y) / 2);
            }
        }

        public Int32 Length {
            get {
                return P1.Distance(P2);
            }
        }
        #endregion // Properties

        #region Methods

        /// <summary>
        /// Exchanging the references reverses direction, so Slope, IsLeft results and which end
        /// CutStart and CutEnd trim all flip.
        /// </summary>
        public void Swap() {
            Pnt tmp = P1;
            P1 = P2;
            P2 = tmp;
        }

        public override void Mirror() {
            P1.Mirror();
            P2.Mirror();
        }

        public override void Translate(Pnt delta) {
            P1.Translate(delta);
            P2.Translate(delta);
        }

        public override void Scale(Double sx, Double sy) {
            P1.Scale(sx, sy);
            P2.Scale(sx, sy);
        }

        public override void Rotate(Double angle) {
            P1.Rotate(angle);
            P2.Rotate(angle);
        }


        /// <summary>
        /// An unrecognised shape yields Int32.MaxValue, which min-distance loops treat as farther
        /// than any real distance.
        /// </summary>
        public override Int32 Distance(Shape obj2) {
            if (obj2 is Pnt) {
                return Distance((Pnt)obj2);
            }
            else if (obj2 is Circle) {
                return Distance((Circle)obj2);
            }
            else if (obj2 is Seg) {
                return Distance((Seg)obj2);
            }
            else if (obj2 is ThickSeg) {
                return Distance((ThickSeg)obj2);
            }
            else if (obj2 is Rct) {
                return Distance((Rct)obj2);
            }
            else if (obj2 is Arc) {
                return Distance((Arc)obj2);
            }
            else if (obj2 is Poly) {
                return Distance((Poly)obj2);
            }
            return Int32.MaxValue;
        }

        /// <summary>
        /// Same dispatch as Distance, but an unrecognised shape throws instead of returning a
        /// sentinel.
        /// </summary>
        public override Seg ClosestApproach(Shape obj2) {
            if (obj2 is Pnt) {
                return ClosestApproach((Pnt)obj2);
            }
            else if (obj2 is Circle) {
                return ClosestApproach((Circle)obj2);
            }
            else if (obj2 is Seg) {
                return ClosestApproach((Seg)obj2);
            }
            else if (obj2 is ThickSeg) {
                return ClosestApproach((ThickSeg)obj2);
            }
            else if (obj2 is Poly) {
                return ClosestApproach((Poly)obj2);
            }
            else if (obj2 is Rct) {
                return ClosestApproach((Rct)obj2);
            }
            else if (obj2 is Arc) {
                return ClosestApproach((Arc)obj2);
            }
            throw new Exception("ClosestApproach: Unknown shape.");
        }

        public Int32 Distance(Pnt p) {
            return p.Distance(P1, P2);
        }

        public Int32 Distance(Circle c) {
            return c.Distance(this);
        }

        /// <summary>
        /// Checks whether this segment's ends straddle s2's line and then whether s2's ends
        /// straddle this one; straddling both ways means a crossing and returns 0. Otherwise the
        /// result is the smaller of two endpoint-projection distances. E.g. (0,0)-(4,4) against
        /// (0,4)-(4,0) straddles both ways and gives 0.
        /// </summary>
        public Int32 Distance(Seg s2) {
            // IsLeft is false both to the right and exactly on the line, so an endpoint lying on
            // s2's line is grouped with the right side.
            Int32 s1P1IsLeft = s2.IsLeft(P1) ? 1 : 0;
            Int32 s1P2IsLeft = s2.IsLeft(P2) ? 1 : 0;

            //If the segment endpoints are on opposite sides...
            //Being on opposite sides (XOR of isLeft()) means the line segments may cross.
            //Otherwise we have to test various distances between endpoints.

            if ((s1P1IsLeft ^ s1P2IsLeft) != 0) {
                //Segments cross if the opposite endpoints are on opposite sides.
                Int32 s2P1IsLeft = IsLeft(s2.P1) ? 1 : 0;
                Int32 s2P2IsLeft = IsLeft(s2.P2) ? 1 : 0;
                if ((s2P1IsLeft ^ s2P2IsLeft) != 0) {
                    return 0;
                }

                //Otherwise min distance is closest endpoint
                Pnt s1P1Closest = s2.P1.ClosestPoint(P1, P2);
                Pnt s1P2Closest = s2.P2.ClosestPoint(P1, P2);
                // This branch projects s2's ends onto this segment and measures those projected
                // points back to s2.
                Int32 s1P1Dist = s1P1Closest.Distance(s2.P1, s2.P2);
                Int32 s1P2Dist = s1P2Closest.Distance(s2.P1, s2.P2);

                return s1P1Dist < s1P2Dist ? s1P1Dist : s1P2Dist;
            }
            else {
                //Otherwise min distance is closest endpoint
                Pnt p1Closest = P1.ClosestPoint(s2.P1, s2.P2);
                Pnt p2Closest = P2.ClosestPoint(s2.P1, s2.P2);
                Int32 p1Dist = p1Closest.Distance(P1, P2);
                Int32 p2Dist = p2Closest.Distance(P1, P2);

                return p1Dist < p2Dist ? p1Dist : p2Dist;
            }
        }

        /// <summary>
        /// Delegates so that ThickSeg subtracts its own radius from the centerline distance.
        /// </summary>
        public Int32 Distance(ThickSeg ts) {
            return ts.Distance(this);
        }

        /// <summary>
        /// The arc is replaced by the polyline FlattenArc returns and measured through the Poly
        /// overload, so the result carries that approximation.
        /// </summary>
        public Int32 Distance(Arc a) {
            Poly p = a.FlattenArc(Geom.MilToUnit(2));
            return Distance(p);
        }

        /// <summary>
        /// BoxOut gives a region code per endpoint; a zero code means that end is inside the
        /// rectangle, which makes the distance 0.
        /// </summary>
        public Int32 Distance(Rct r) {
            OutCode p1Out = P1.BoxOut(r);
            OutCode p2Out = P2.BoxOut(r);

            //If either endpoint is inside the box
            if (p1Out == 0 || p2Out == 0) {
                return 0;
            }

            //If both endpoints are outside the same side of the box
            Seg side;
            // A shared bit puts both ends beyond the same side, and p1Out itself is passed to
            // GetSeg to choose the side to measure.
            if ((p1Out & p2Out) != 0) {
                side = r.GetSeg(p1Out);
                return Distance(side);
            }

            // Otherwise the segment may pass through the rectangle, so all four sides are
            // measured; a crossed side gives 0 through Distance(Seg).
            Int32 minDist = Int32.MaxValue;
            //If the line does not go through the box OR through a single corner, 
            //then it crosses at least 2 sides

            //Distance to South side
            side = r.GetSeg(OutCode.DirS);
            Int32 d = Distance(side);
            if (d < minDist) {
                minDist = d;
            }

            //Distance to East side
            side = r.GetSeg(OutCode.DirE);
            d = Distance(side);
            if (d < minDist) {
                minDist = d;
            }

            //Distance to North side
            side = r.GetSeg(OutCode.DirN);
            d = Distance(side);
            if (d < minDist) {
                minDist = d;
            }

            //Distance to West side
            side = r.GetSeg(OutCode.DirW);
            d = Distance(side);
            if (d < minDist) {
                minDist = d;
            }

            return minDist;
        }

        /// <summary>
        /// Flattening first lets the loop treat every piece as a straight Seg. GetSegment is called
        /// for indices 0 through Count - 2; with fewer than two points the loop does not run and
        /// the result stays Int32.MaxValue.
        /// </summary>
        public Int32 Distance(Poly p) {
            Poly flat = p.CreateFlattenedCopy();
            Int32 minDist = Int32.MaxValue;
            for (Int32 i = 0; i < flat.Count - 1; i++) {
                Seg edge = flat.GetSegment(i);
                Int32 d = Distance(edge);
                if (d < minDist) {
                    minDist = d;
                }
            }
            // An endpoint inside a filled polygon means overlap, so 0 replaces the edge minimum,
            // which would otherwise report the gap to the nearest edge.
            if (flat.Filled) {//Boolean intersection for filled polygon
                if (P1.InPoly(flat) || P2.InPoly(flat)) {
                    return 0;
                }
            }

            return minDist;
        }

        /// <summary>
        /// The first end is the nearest point on this segment and the second is obj2 itself, so the
        /// result has zero length when the point lies on the segment.
        /// </summary>
        public Seg ClosestApproach(Pnt obj2) {
            return new Seg(obj2.ClosestPoint(P1, P2), obj2);
        }

        /// <summary>
        /// Projects the circle centre onto this segment, then steps Radius from the centre toward
        /// that point, giving a segment from this segment to the rim.
        /// </summary>
        public Seg ClosestApproach(Circle obj2) {
            Pnt closestOnSeg = obj2.Center.ClosestPoint(P1, P2);
            Double slope = obj2.Center.SlopeTo(closestOnSeg);
            Pnt p2 = new Pnt(obj2.Radius, 0);
            p2.Rotate(slope);
            p2 += obj2.Center;
            return new Seg(closestOnSeg, p2);
        }

        /// <summary>
        /// An intersection returns a zero-length segment at the crossing point. Candidates are
        /// compared with a strict less-than, so a tie keeps the earlier candidate.
        /// </summary>
        public Seg ClosestApproach(Seg obj2) {
            //First test to see if they intersect
            Pnt intx;
            if (Intersect(obj2, out intx)) {
                return new Seg(intx, intx);
            }

            // The closest of the four end-to-segment pairs gives both ends: the first lies on obj2,
            // the second on this segment.
            Int32 minDist = Int32.MaxValue;
            // These defaults are returned only if every candidate distance equals Int32.MaxValue.
            Pnt p1Memb = new Pnt();
            Pnt p2Memb = new Pnt();
            Pnt p1 = P1.ClosestPoint(obj2.P1, obj2.P2);
            Int32 d = P1.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = p1;
                p2Memb = P1;
            }

            p1 = P2.ClosestPoint(obj2.P1, obj2.P2);
            d = P2.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = p1;
                p2Memb = P2;
            }

            p1 = obj2.P1.ClosestPoint(P1, P2);
            d = obj2.P1.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = obj2.P1;
                p2Memb = p1;
            }

            p1 = obj2.P2.ClosestPoint(P1, P2);
            d = obj2.P2.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = obj2.P2;
                p2Memb = p1;
            }
            return new Seg(p1Memb, p2Memb);
        }

        /// <summary>
        /// Intersection is tested against obj2's centerline only, so a zero-length result at the
        /// crossing point is returned whenever the centerlines meet.
        /// </summary>
        public Seg ClosestApproach(ThickSeg obj2) {
            //First test to see if they intersect
            Pnt intx;
            if (Intersect(obj2.Seg, out intx)) {
                return new Seg(intx, intx);
            }

            Int32 minDist = Int32.MaxValue;
            Pnt p1Memb = new Pnt();
            Pnt p2Memb = new Pnt();
            Pnt p1 = P1.ClosestPoint(obj2.Seg.P1, obj2.Seg.P2);
            Int32 d = P1.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = p1;
                p2Memb = P1;
            }

            p1 = P2.ClosestPoint(obj2.Seg.P1, obj2.Seg.P2);
            d = P2.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = p1;
                p2Memb = P2;
            }
            p1 = obj2.Seg.P1.ClosestPoint(P1, P2);
            d = obj2.Seg.P1.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = obj2.Seg.P1;
                p2Memb = p1;
            }

            p1 = obj2.Seg.P2.ClosestPoint(P1, P2);
            d = obj2.Seg.P2.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = obj2.Seg.P2;
                p2Memb = p1;
            }

            // The radius offset is added from the point on obj2's centerline toward this segment,
            // so the first end lies at the widened edge of obj2.
            Double slope = p1Memb.SlopeTo(p2Memb);
            p1 = new Pnt(obj2.Radius, 0);
            p1.Rotate(slope);
            p1 += p1Memb;
            return new Seg(p1, p2Memb);
        }

        public Seg ClosestApproach(Arc obj2) {
            Poly p = obj2.FlattenArc(Geom.MilToUnit(2));
            return ClosestApproach(p);
        }

        /// <summary>
        /// The rectangle is converted to a Poly and handled by the Poly overload, so only its
        /// corner points are tested.
        /// </summary>
        public Seg ClosestApproach(Rct obj2) {
            Poly p = new Poly(obj2, true);
            return ClosestApproach(p);
        }

        /// <summary>
        /// Only the polygon's vertices are tested, each by its distance to this segment. The
        /// nearest vertex and its projection onto this segment form the result, first end on the
        /// polygon; ties keep the earliest vertex, and an empty polygon returns two default points.
        /// </summary>
        public Seg ClosestApproach(Poly obj2) {
            Int32 minDist = Int32.MaxValue;
            Pnt memb0 = new Pnt();
            Pnt memb1 = new Pnt();

            for (Int32 i = 0; i < obj2.Count; i++) {
                Int32 d = obj2[i].Pnt.Distance(this);
                if (d < minDist) {
                    memb0 = obj2[i].Pnt;
                    minDist = d;
                    memb1 = obj2[i].Pnt.ClosestPoint(P1, P2);
                }
            }
            return new Seg(memb0, memb1);
        }

        /// <summary>
        /// The rectangle is invalidated before the two Union calls, so its extent comes from P1 and
        /// P2, and then Expand applies margin.
        /// </summary>
        public override Rct Bounds(Int32 margin) {
            Rct bounds = new Rct();
            bounds.Invalidate();
            bounds.Union(P1);
            bounds.Union(P2);
            bounds.Expand(margin);
            return bounds;
        }

        //isLeft(): tests if a point is Left|On|Right of an infinite line.
        //    Input:  three points P0, P1, and P2
        //    Return: >0 for P2 left of the line through P0 and P1
        //            =0 for P2  on the line
        //            <0 for P2  right of the line
        //For algorithm, see http://geomalgorithms.com/a01-_area.html#2D-Orientation-2D
        public Boolean IsLeft(Pnt p) {
            // Only a strictly positive orientation counts as left; a point on the line (0) returns
            // false, like a point to the right.
            return (p.IsLeft(P1, P2) <= 0) ? false : true;
        }

        public Pnt MidPnt() {
            return new Pnt((P1.X + P2.X) / 2, (P1.Y + P2.Y) / 2);
        }

        //Intersect(): determines the intersection of two line segments
        //Input:  two lines
        //Output: Returns false if segments are parallel or do not meet.
        //If they intersect, sets result to be the intersection point of the two segments
        //For algorithm, see http://geomalgorithms.com/a05-_intersect-1.html, 
        //in the LineLineIntersect function.

        public Boolean Intersect(Seg s2, out Pnt result) {
            // r is the parameter along this segment and s the parameter along s2. E.g. this
            // (0,0)-(4,0) and s2 (1,-1)-(1,3): denom 16, numerator1 4, numerator2 4, so r = s =
            // 0.25 and the result is (0 + (int)1, 0) = (1,0). Result is preset so the out value is
            // a copy of P1 whenever false is returned.
            result = new Pnt(P1);
            Double denom = (Double)(s2.P2.Y - s2.P1.Y) * (Double)(P2.X - P1.X) -
                (Double)(s2.P2.X - s2.P1.X) * (Double)(P2.Y - P1.Y);
            // Zero for parallel or collinear lines and for a zero-length segment; returning here
            // also keeps the later divisions from dividing by zero.
            if (denom == 0) {
                return false;
            }


            Double numerator1 = (Double)(s2.P2.X - s2.P1.X) * (Double)(P1.Y - s2.P1.Y) -
                (Double)(s2.P2.Y - s2.P1.Y) * (Double)(P1.X - s2.P1.X);

            Double numerator2 = (Double)(P2.X - P1.X) * (Double)(P1.Y - s2.P1.Y) -
                (Double)(P2.Y - P1.Y) * (Double)(P1.X - s2.P1.X);

            Double r = numerator1 / denom;
            Double s = numerator2 / denom;

            // The bounds are inclusive, so touching at an endpoint counts. The (Int32) casts
            // truncate the intersection toward zero.
            if ((r >= 0.0) && (r <= 1.0) && (s >= 0.0) && (s <= 1.0)) {
                result.X = P1.X + (Int32)(r * (P2.X - P1.X));
                result.Y = P1.Y + (Int32)(r * (P2.Y - P1.Y));
                return true;
            }
            return false;
        }

        /// <summary>
        /// New Pnt objects are returned, so callers can move snap points without moving the
        /// segment.
        /// </summary>
        public override List<Pnt> SnapPoints() {
            return new List<Pnt>() { new Pnt(Center), 
                new Pnt(P1), 
                new Pnt(P2) 
            };
        }

        /// <summary>
        /// Shifts P1 by a vector of length delta rotated by Slope, while CutEnd subtracts the same
        /// kind of vector from P2, so the two ends move in opposite senses along that direction.
        /// </summary>
        private void CutStart(Int32 delta) {
            Pnt newP1 = new Pnt(delta, 0);
            newP1.Rotate(Slope);
            P1 += newP1;
        }

        private void CutEnd(Int32 delta) {
            Pnt newP2 = new Pnt(delta, 0);
            newP2.Rotate(Slope);
            P2 -= newP2;
        }

        /// <summary>
        /// Each end is treated as a circle of the given radius, and an end is pulled in by twice
        /// the larger of the two radii when c contains or intersects that circle. E.g. c.Radius 10
        /// and radius 4 move a qualifying end by 20. The two tests are independent.
        /// </summary>
        public void Cut(Circle c, Int32 radius) {
            Circle c1 = new Circle(P1, radius);
            Circle c2 = new Circle(P2, radius);
            //Only one end of the segment can intersect
            if (c.Contains(c1) || c.Intersects(c1)) {
                CutStart(2 * Math.Max(c.Radius, radius));
            }
            if (c.Contains(c2) || c.Intersects(c2)) {
                CutEnd(2 * Math.Max(c.Radius, radius));
            }
        }

        //PutInBounds() - Translate the segment to fit in the given Region
        //May not be able to fit if the bounding region is too deep
        public Seg PutInBounds(Rct bound) {
            // Both ends inside returns a copy. Otherwise the crossings with the four sides are
            // collected: none gives null, one inside end is paired with the first crossing
            // enumerated, and two outside ends need two crossings. HashSet enumeration order is
            // not a documented contract, so which crossing comes first is not fixed by this code.
            Boolean p1In = bound.PntInside(P1);
            Boolean p2In = bound.PntInside(P2);
            if (p1In && p2In) {
                return new Seg(this);
            }
            Pnt inter = null;
            HashSet<Pnt> ptSet = new HashSet<Pnt>();
            if (Intersect(bound.GetSeg(OutCode.DirE), out inter)) {
                ptSet.Add(inter);
            }
            if (Intersect(bound.GetSeg(OutCode.DirN), out inter)) {
                ptSet.Add(inter);
            }
            if (Intersect(bound.GetSeg(OutCode.DirS), out inter)) {
                ptSet.Add(inter);
            }
            if (Intersect(bound.GetSeg(OutCode.DirW), out inter)) {
                ptSet.Add(inter);
            }
            if (ptSet.Count == 0) {
                return null;
            }
            HashSet<Pnt>.Enumerator iter = ptSet.GetEnumerator();
            if (!iter.MoveNext()) {
                return null;
            }
            Pnt firstPt = iter.Current;
            if (p1In) {
                return new Seg(P1, firstPt);
            }
            if (p2In) {
                return new Seg(P2, firstPt);
            }
            if (ptSet.Count < 2) {
                return null;
            }
            if (!iter.MoveNext()) {
                return null;
            }
            Pnt secondPt = iter.Current;
            iter.Dispose();
            return new Seg(firstPt, secondPt);
        }

        /// <summary>
        /// Cross product of P2-P1 and p-P1, computed in Double so the Int32 products cannot
        /// overflow; e.g. P1 (0,0), P2 (2,2), p (5,5) gives 2*5 - 5*2 = 0. For integer inputs the
        /// product is integral, so the 1e-10 tolerance amounts to requiring zero.
        /// </summary>
        public Boolean IsCollinear(Pnt p) {
            Int32 ax = P2.X - P1.X;
            Int32 ay = p.Y - P1.Y;
            Int32 bx = p.X - P1.X;
            Int32 by = P2.Y - P1.Y;
            if (Math.Abs((Double)ax * (Double)ay - (Double)bx * (Double)by) < 1e-10) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests against the infinite line through P1 and P2; if this segment has zero length the
        /// cross product is always 0 and every point passes.
        /// </summary>
        public Boolean IsCollinear(Seg s2) {
            return IsCollinear(s2.P1) && IsCollinear(s2.P2);
        }

        //From http://stackoverflow.com/questions/328107/how-can-you-determine-a-point-is-between-two-other-points-on-a-line-segment
        public Boolean IsOnPnt(Pnt p) {
            // An inclusive bounding-box test first limits p to the span between the ends, then
            // collinearity places it on the segment itself.
            if (((P1.X <= p.X && p.X <= P2.X) || (P2.X <= p.X && p.X <= P1.X)) &&
                ((P1.Y <= p.Y && p.Y <= P2.Y) || (P2.Y <= p.Y && p.Y <= P1.Y))) {
                return IsCollinear(p);
            }
            return false;
        }

        public Boolean ContainsSeg(Seg s2) {
            return IsOnPnt(s2.P1) && IsOnPnt(s2.P2);
        }

        public override Poly GetPath() {
            return new Poly(this);
        }

        /// <summary>
        /// Circles, rectangles and arcs return false because a segment encloses no region; a
        /// ThickSeg is judged by its centerline alone.
        /// </summary>
        public override Boolean Contains(Shape shape) {
            if (shape is Pnt) {
                return IsOnPnt((Pnt)shape);
            }
            else if (shape is Circle) {
                return false; //No region
            }
            else if (shape is Seg) {
                return ContainsSeg((Seg)shape);
            }
            else if (shape is ThickSeg) {
                return ContainsSeg(((ThickSeg)shape).Seg);
            }
            else if (shape is Poly) {
                return Contains((Poly)shape);
            }
            else if (shape is Rct) {
                return false; //No region
            }
            else if (shape is Arc) {
                return false; //No region
            }
            throw new Exception("ClosestApproach: Unknown shape.");
        }

        /// <summary>
        /// Every vertex must lie on the segment; a polygon with no points returns true.
        /// </summary>
        public Boolean Contains(Poly p) {
            foreach (PolyPnt pnt in p.Pnts) {
                if (!IsOnPnt(pnt)) {
                    return false;
                }
            }
            return true;
        }

        public override Double Area() {
            return 0;
        }

        /// <summary>
        /// Points and segments are answered here and every other shape is asked to test against
        /// this one, so those types must answer a Seg argument without calling back here or the two
        /// calls would recurse.
        /// </summary>
        public override Boolean Intersects(Shape shape) {
            if (shape is Pnt) {
                return IsOnPnt((Pnt)shape);
            }
            if (shape is Seg) {
                Pnt intx;
                return Intersect((Seg)shape, out intx);
            }
            return shape.Intersects(this);
        }
        #endregion // Methods
    } // end class
} // end namespace
