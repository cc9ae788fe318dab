using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Geom {

    /// <summary>
    /// A Pnt defines a point having an X and Y location.
    /// </summary>
    [DataContract]
    public class Pnt : Shape, IComparable  {

        int _x;
        int _y;

        /// <summary>
        /// X location of the Pnt.<br/>
        /// If X is odd, X is incremented.<br/>
        /// This ensures all X points are even int's.
        /// </summary>
        [DataMember]
        public int X {
            get { return _x; }
            set {
                // Odd values are rounded up toward positive infinity, so 3 becomes 4 and -3
                // becomes -2. Every value produced by scaling, rotating, halving or truncating a
                // coordinate passes through here, which keeps all stored coordinates even.
                _x = value;
                if ((_x & 1) != 0)
                    ++_x;
            }
        }

        /// <summary>
        /// Y location of the Pnt.<br/>
        /// If Y is odd, Y is incremented.<br/>
        /// This ensures all Y points are even int's.
        /// </summary>
        [DataMember]
        public int Y {
            get { return _y; }
            set {
                // Same rule as X: an odd value goes up by one, so -5 becomes -4 and 7 becomes 8.
                _y = value;
                if ((_y & 1) != 0)
                    ++_y;
            }
        }

        /// <summary>
        /// Construct a Pnt at point (0,0)
        /// </summary>
        public Pnt() {
            // default is { 0, 0 }
        }

        /// <summary>
        /// Construct a Pnt at point (x,y).
        /// </summary>
        public Pnt(int x, int y) {
            X = x;      // that the input is even (lsb is 0) check is
            Y = y;      // done by the setter for X and Y.
        }

        /// <summary>
        /// Construct a copy of the specified Pnt src.
        /// </summary>
        /// <insert>PntCopyCons </insert>
        public Pnt(Pnt src) {
            X = src.X; Y = src.Y;
        }

        static public Pnt operator +(Pnt lhs, Pnt rhs) {
            return new Pnt(lhs.X + rhs.X, lhs.Y + rhs.Y);
        }

        static public Pnt operator -(Pnt lhs, Pnt rhs) {
            return new Pnt(lhs.X - rhs.X, lhs.Y - rhs.Y);
        }

        static public Pnt operator *(Pnt lhs, double scale) {
            // The product is truncated toward zero and then rounded up if odd. For 6 * 0.5 the
            // result 3 is stored as 4, and for -6 * 0.5 the result -3 is stored as -2.
            return new Pnt((int)(lhs.X * scale), (int)(lhs.Y * scale));
        }

        static public Pnt operator -(Pnt lhs) {
            return new Pnt(-lhs.X, -lhs.Y);
        }

        /// <summary>
        /// ReferenceEquals and the object casts keep the null checks from calling this operator
        /// again.
        /// </summary>
        static public bool operator ==(Pnt lhs, Pnt rhs) {
            // same instance (or both null) means equal.
            if (ReferenceEquals(lhs, rhs))
                return true;

            // only one of them is null, so they cannot be equal.
            if (((object)lhs == null) || ((object)rhs == null))
                return false;

            // both lhs and rhs are non-null Pnts, so just compare their
            // contents for equality.
            return (lhs.X == rhs.X && lhs.Y == rhs.Y);
        }

        static public bool operator !=(Pnt lhs, Pnt rhs) {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Translates the Pnt by the specified Pnt delta.
        /// </summary>
        /// <param name="delta">Pnt delta</param>
        public override void Translate(Pnt delta) {
            // Even plus even stays even, so the setter does not shift the sum.
            X += delta.X;
            Y += delta.Y;
        }

        /// <summary>
        /// Mirrors the Pnt along the X axis.
        /// </summary>
        public override void Mirror() {
            // Negating an even value keeps it even, so this is an exact mirror.
            X = -X;
        }

        /// <summary>
        /// Scales the Pnt by the specified X and Y factors.
        /// </summary>
        /// <param name="sx">X scale</param>
        /// <param name="sy">Y scale</param>
        public override void Scale(double sx, double sy) {
            // A negative factor also mirrors that axis. Results follow the same
            // truncate-then-round-up rule as operator *.
            X = (int)(sx * X);
            Y = (int)(sy * Y);
        }

        /// <summary>
        /// Returns true if the other Pnt lies within tol of this Pnt
        /// in both X and Y.
        /// </summary>
        /// <param name="other">Pnt to compare to.</param>
        /// <param name="tol">allowed difference in X and in Y.</param>
        public bool IsCloseTo(Pnt other, int tol) {
            // The tolerance is inclusive and checked per axis, so the accepted area is a square,
            // not a circle.
            if (Math.Abs(other.X - X) <= tol && Math.Abs(other.Y - Y) <= tol)
                return true;
            return false;
        }

        /// <summary>
        /// Exchanges the locations of this Pnt and the other Pnt.
        /// </summary>
        /// <param name="other">Pnt to swap with.</param>
        public void Swap(Pnt other) {
            int tmp = X;
            // Both values are already even, so swapping through the setters does not change them.
            X = other.X;
            other.X = tmp;
            tmp = Y;
            Y = other.Y;
            other.Y = tmp;
        }

        /// <summary>
        /// Rotates the Pnt by the specified degrees.
        /// </summary>
        /// <param name="a">degrees of rotation.</param>
        /// <code>
        /// // just show AddRotate
        /// </code>
        /// <insert>AddRotate</insert>
        public override void Rotate(double a) {
            // Negative angles are brought into range, so -90 becomes 270. The loops leave 360 as
            // 360 rather than 0.
            if (a == 0) return;
            while (a < 360) a += 360;                 // "safe", but not most efficient       
            while (a > 360) a -= 360;
            // The old coordinates are captured because X is reassigned before Y is computed in the
            // quarter-turn cases.
            int x = X;
            int y = Y;

            // Exact quarter turns swap and negate the integers, avoiding sine and cosine rounding,
            // so a quarter turn of an even point stays exact.
            if (a == 90) {
                X = -y;
                Y = x;
                return;
            }
            if (a == 180) {
                X = -x;
                Y = -y;
                return;
            }
            if (a == 270) {
                X = y;
                Y = -x;
                return;
            }
            double sin = Math.Sin(Geom.DegreesToRadians(a));
            double cos = Math.Cos(Geom.DegreesToRadians(a));
            double rx = cos * X - sin * Y;
            double ry = sin * X + cos * Y;
            // Truncation toward zero, then the setter rounds any odd result up.
            X = (int)rx;
            Y = (int)ry;
        }


        /// <summary>
        /// Returns the distance from a Pnt to a Pnt, Seg, Circle,
        /// ThickSeg, Poly, Rct, or an Arc. If obj2 is not one of these shapes
        /// a distance of int.MaxValue is returned.
        /// </summary>
        /// <param name="obj2">shape to compute distance to.</param>
        public override int Distance(Shape obj2) {
            // Distance is int.MaxValue for an unrecognized shape, so callers taking a minimum
            // simply skip it.
            if (obj2 is Pnt)
                return Distance((Pnt)obj2);
            if (obj2 is Circle)
                return Distance((Circle)obj2);
            if (obj2 is Seg)
                return Distance((Seg)obj2);
            if (obj2 is ThickSeg)
                return Distance((ThickSeg)obj2);
            if (obj2 is Poly)
                return Distance((Poly)obj2, false);
            if (obj2 is Rct)
                return Distance((Rct)obj2, false);
            if (obj2 is Arc)
                return Distance((Arc)obj2);
            // All shapes have been checked. If we get this far
            // Then the shape is not recognized.
            return int.MaxValue;
        }

        /// <summary>
        /// Returns a Seg that describes the closest approach a Pnt can make
        /// to the obj2 Shape. If obj2 is not one of these shapes
        /// an exception is thrown.
        /// </summary>
        /// <param name="obj2">shape to get close to.</param>
        public override Seg ClosestApproach(Shape obj2) {
            if (obj2 is Pnt)
                return ClosestApproach((Pnt)obj2);
            if (obj2 is Circle)
                return ClosestApproach((Circle)obj2);
            if (obj2 is Seg)
                return ClosestApproach((Seg)obj2);
            if (obj2 is ThickSeg)
                return ClosestApproach((ThickSeg)obj2);
            if (obj2 is Poly)
                return ClosestApproach((Poly)obj2);
            if (obj2 is Rct)
                return ClosestApproach((Rct)obj2);
            if (obj2 is Arc)
                return ClosestApproach((Arc)obj2);
            // Unlike Distance, an unrecognized shape throws here instead of returning a sentinel.
            throw new Exception("ClosestApproach: Unknown shape.");
        }


        /// <summary>
        /// Returns the distance from the Pnt to another Pnt.
        /// </summary>
        /// <param name="p">Pnt to another Pnt.</param>
        public int Distance(Pnt p) {
            int dx = p.X - X;
            int dy = p.Y - Y;
            // The squares are done in double to avoid int overflow, and the root is truncated. For
            // dx 2 and dy 2 the result is 2, not 2.83.
            return (int)Math.Sqrt((double)dx * dx + (double)dy * dy);
        }

        /// <summary>
        /// Returns the distance from the Pnt to the specified Circle.
        /// </summary>
        /// <param name="c">Circle to calculate distance to.</param>
        public int Distance(Circle c) {
            return c.Distance(this);
        }

        /// <summary>
        /// Returns the distance from the Pnt to the specified line.<br/>
        /// The line is defined by two Pnts (p1 to p2).
        /// </summary>
        /// <param name="p1">First Pnt in the line.</param>
        /// <param name="p2">Second Pnt in the line.</param>
        public int Distance(Pnt p1, Pnt p2) {
            // Despite the name line, the closest point is clamped to the p1-p2 segment.
            Pnt cp = ClosestPoint(p1, p2);
            return Distance(cp);
        }

        /// <summary>
        /// Returns the distance from the Pnt to the specified Seg.<br/>
        /// </summary>
        /// <param name="s">Seg to calculate distance from.</param>
        /// <insert>buttonSep</insert>
        public int Distance(Seg s) {
            // The closest point is clamped to the segment, so past either end the distance is to
            // that end.
            Pnt cp = ClosestPoint(s.P1, s.P2);
            return Distance(cp);
        }

        /// <summary>
        /// Returns the distance from the Pnt to the specified ThickSeg.<br/>
        /// If the Pnt p is inside/on the ThickSeg, then zero (0) is returned.
        /// </summary>
        /// <param name="ts">ThickSeg to calculate distance from.</param>
        public int Distance(ThickSeg ts) {
            return ts.Distance(this);
        }

        public int Distance(Arc a) {
            int radius = a.Radius;
            double start = a.StartAngle;
            double end = a.EndAngle;
            double sweep = a.GetSweep();
            double m = a.Center.SlopeTo(this);
            // When the arc crosses 0 degrees (start > end), angles below start are moved up by 360
            // so they compare against start + sweep. With start 300 and end 30, a point at 10
            // degrees becomes 370.
            if (start > end && m < start)
                m += 360;
            int res;
            // Outside the swept range the distance is taken to the nearer of the two endpoints.
            if (m < start)
                res = Math.Min(Distance(a.Start), Distance(a.End));
            else if (m > start + sweep)
                res = Math.Min(Distance(a.Start), Distance(a.End));
            else {
                // dist is from center of arc so subtract out radius...
                res = Distance(a.Center);
                res -= radius;
                if (res < 0)
                    res = -res;
            }
            return res;
        }

        /// <summary>
        /// Returns the distance from the Pnt to the specified Rct.<br/>
        /// If the Pnt is inside the Rct, then 0 is returned. If hollow is
        /// true, then the Rct is instead treated as a rectangular path and
        /// the distance calculated is to that path instead.
        /// </summary>
        /// <param name="r">Rct to calculate distance to.</param>
        /// <param name="rectIsHollow">is Rct hollow?</param>
        public int Distance(Rct r, bool rectIsHollow = false) {
            // if the shape (this i.e. a Pnt) is inside the rect
            // then dist is zero. If hollow is true, then ignore
            // fill check
            if (!rectIsHollow && r.PntInside(this))
                return 0;

            // p, a test point, is how to get dist from this
            // pnt to a point on the path of the rect
            Pnt p = new Pnt(this);

            // outcode of this pnt relative to the rect
            int outStuff = (int)BoxOut(r);
            // An outcode of zero means the point is inside or on the border. This is reached only
            // for a hollow Rct or when PntInside is false, and the answer is the distance to the
            // nearest of the four sides.
            if (outStuff == 0) {
                int leftDist = X - r.Left;
                int rightDist = r.Right - X;
                int botDist = Y - r.Bottom;
                int topDist = r.Top - Y;

                int xDist = leftDist < rightDist ? leftDist : rightDist;
                int yDist = botDist < topDist ? botDist : topDist;
                return xDist < yDist ? xDist : yDist;
            }

            // p gets the x coord of closest path pnt on rect
            if ((outStuff & (int)OutCode.DirE) != 0)
                p.X = r.Right;
            // West and east exclude each other, as do south and north. A point in a corner region
            // gets both X and Y clamped, giving the distance to the corner.
            if ((outStuff & (int)OutCode.DirW) != 0)
                p.X = r.Left;

            // p gets the y coord of closest path pnt on rect
            if ((outStuff & (int)OutCode.DirS) != 0)
                p.Y = r.Bottom;
            if ((outStuff & (int)OutCode.DirN) != 0)
                p.Y = r.Top;

            // dist is from Pnt (this) to the spot on rect path
            return Distance(p);
        }

        /// <summary>
        /// Returns the distance from the Pnt to the specified Poly.<br/>
        /// If the Pnt is inside the Poly, then 0 is returned. Unless
        /// the polyIsHollow flag is true. To that case, the Poly is considered
        /// a path and the result is distance is to that path.
        /// </summary>
        /// <param name="poly">Poly to calculate distance to.</param>
        /// <param name="polyIsHollow">is Poly hollow?</param>
        public int Distance(Poly poly, bool polyIsHollow = false) {
            // if this is filled and we are in poly then
            // return 0 indicating that the closest approach is 0.
            if (poly.Closed && !polyIsHollow && InPoly(poly))
                return 0;

            // if the polygon is not simple ("raw"), create a "cooked" copy
            // of the polygon and find distance to that polygon.
            if (poly.IsComplex)   // not simple?
                poly = poly.CreateFlattenedCopy();

            int minDist = int.MaxValue;

            // visit each pair of points in the polygon; find closest
            // poly point o the line defined by the pair. Then find the
            // overall closest poly point o all the pairs.
            for (int i = 0; i < (poly.Count - 1); i++) {
                Pnt p1 = poly[i];
                Pnt p2 = poly[i + 1];
                // Distance(p1, p2) is clamped to the segment, so each term is the distance to that
                // edge, not to its infinite line.
                int d = Distance(p1, p2);
                if (d < minDist)
                    minDist = d;
            }
            return minDist;
        }

        /// <summary>
        /// Calculate the closest approach between this Pnt and
        /// the specified Pnt.
        /// </summary>
        /// <param name="obj2">Pnt to measure closest approach to.</param>
        public Seg ClosestApproach(Pnt obj2) {
            return new Seg(this, obj2);
        }

        /// <summary>
        /// Calculate the closest approach between this Pnt and the specified
        /// Circle.
        /// </summary>
        /// <param name="obj2">Circle to measure closest approach to.</param>
        public Seg ClosestApproach(Circle obj2) {
            double slope = obj2.Center.SlopeTo(this);       // rotate to x axis
            // If the radius is odd the setter rounds it up to even. When this Pnt is at the
            // circle's centre, Slope returns 0 and the edge point is taken at 0 degrees.
            Pnt p = new Pnt(obj2.Radius, 0);                // move from center
            p.Rotate(slope);                                // of circle to edge
            p += obj2.Center;                               // to define seg

            return new Seg(this, p);
        }

        /// <summary>
        /// Calculate the closest approach between this Pnt and the specified
        /// Seg.
        /// </summary>
        /// <param name="obj2">Seg to measure closest approach to.</param>
        /// <insert>p1p2Closest</insert>
        public Seg ClosestApproach(Seg obj2) {
            Pnt cp = ClosestPoint(obj2.P1, obj2.P2);
            return new Seg(this, cp);
        }

        /// <summary>
        /// Calculate the closest approach between this Pnt and the specified ThickSeg.
        /// </summary>
        /// <param name="obj2">ThickSeg to measure closest approach to.</param>
        public Seg ClosestApproach(ThickSeg obj2) {
            Pnt cp = ClosestPoint(obj2.Seg.P1, obj2.Seg.P2);
            double slope = cp.SlopeTo(this);       // rotate to x axis
            // The offset goes from the nearest centre-line point toward this Pnt by the ThickSeg
            // radius, subject to the same even rounding.
            Pnt p = new Pnt(obj2.Radius, 0);                // move from center
            p.Rotate(slope);                                // of circle to edge
            p += cp;                               // to define seg

            return new Seg(this, p);
        }

        /// <summary>
        /// Calculate the closest approach between this Pnt and the specified Arc.
        /// </summary>
        /// <param name="obj2">Arc to measure closest approach to.</param>
        public Seg ClosestApproach(Arc obj2) {
            // The closest point is searched on the Poly returned by FlattenArc, not on the arc
            // itself.
            Poly poly = obj2.FlattenArc(Geom.MilToUnit(2));
            Pnt p = poly.ClosestPoint(this);
            return new Seg(this, p);
        }


        /// <summary>
        /// Calculate the closest approach between this Pnt and the specified Rct.
        /// </summary>
        /// <param name="obj2">Rct to measure closest approach to.</param>
        public Seg ClosestApproach(Rct obj2) {
            // The Rct is handled as a Poly path, so a Pnt inside it still gets a Seg to the
            // nearest edge.
            Poly poly = new Poly(obj2, true);
            Pnt p = poly.ClosestPoint(this);
            return new Seg(this, p);
        }

        /// <summary>
        /// Calculate the closest approach between this Pnt and the specified Poly.
        /// </summary>
        /// <param name="obj2">Poly to measure closest approach to.</param>
        public Seg ClosestApproach(Poly obj2) {
            Pnt cp = obj2.ClosestPoint(this);
            return new Seg(this, cp);
        }


        /// <summary>
        /// Returns the set of OutCode dirs for a Rct. These dirs indicate whether
        /// this Pnt is outside of a given Rct's dir.
        /// </summary>
        /// <param name="box">Box to examine</param>
        public OutCode BoxOut(Rct box) {
            OutCode res = OutCode.DirNone;

            // The comparisons are strict, so points on an edge get no direction bit.
            if (X < box.Left)
                res |= OutCode.DirW;
            else if (X > box.Right)
                res |= OutCode.DirE;

            if (Y < box.Bottom)
                res |= OutCode.DirS;
            else if (Y > box.Top)
                res |= OutCode.DirN;

            return res;
        }


        /// <summary>
        /// Adds the specified Pnt p to this Pnt.
        /// </summary>
        /// <param name="p">the Pnt to Add to (X,Y).</param>
        public void Add(Pnt p) {
            X += p.X;
            Y += p.Y;
        }

        /// <summary>
        /// Subtracts the specified Pnt p from this Pnt.
        /// </summary>
        /// <param name="p">>the Pnt to subtract from (X,Y).</param>
        public void Subtract(Pnt p) {
            X -= p.X;
            Y -= p.Y;
        }

        /// <summary>
        /// Negate this Pnt in place.
        /// </summary>
        public void Negate() {
            X = -X;
            Y = -Y;
        }

        /// <summary>
        /// Calculates the slope of the line between Pnt and Origin.
        /// </summary>
        public double Slope() {
            // Axis cases return exact angles. The origin itself returns 0.
            if (Y == 0) {
                if (X < 0)
                    return 180;
                else
                    return 0.0;
            }

            if (X == 0) {
                if (Y <= 0)
                    return 270;
                else
                    return 90;
            }

            // Atan2 gives (-180, 180], which is shifted to [0, 360). For (-2,-2), -135 becomes
            // 225.
            double slope = Geom.RadiansToDegrees(Math.Atan2(Y, X));
            if (slope < 0)
                slope = 360 + slope;

            return slope;
        }

        /// <summary>
        /// Tha slope of the line between this Pnt and otherPnt
        /// </summary>
        /// <param name="otherPnt">endpoint for slope calculation</param>
        public double SlopeTo(Pnt otherPnt) {
            // The slope is the direction from this Pnt toward otherPnt.
            Pnt temp = otherPnt - this;
            return temp.Slope();
        }

        /// <summary>
        /// Returns the interpolated Pnt occurs t% (% * 100) along the line
        /// between this Pnt and Pnt p2.
        /// </summary>
        /// <param name="p2">second Pnt of the line.</param>
        /// <param name="t">used to interpolate p1, p2 and turn into a pnt.
        /// between 0 and 1.0.
        /// </param>
        public Pnt Lerp(Pnt p2, double t) {
            // t outside 0..1 extrapolates beyond the two points. From (0,0) toward (10,0) with t
            // 0.3, 3 is stored as 4.
            Pnt res = new Pnt(p2.X - X, p2.Y - Y);
            res.Scale(t, t);
            res += this;
            return res;
        }

        /// <summary>
        /// Returns the Pnt that is midway between this Pnt and Pnt p2.
        /// </summary>
        /// <param name="p2">second Pnt of the line.</param>
        public Pnt Midpoint(Pnt p2) {
            // The arithmetic shift floors, then the setter rounds odd results up. For 2 and 4 the
            // sum 6 gives 3, stored as 4; for -2 and 0 the result -1 is stored as 0.
            Pnt res = new Pnt((X + p2.X) >> 1, (Y + p2.Y) >> 1);
            return res;
        }

        /// <summary>
        /// Returns the closest point (shortest distance from this Pnt to a
        /// possible Pnt on the line defined by Pnt p1 to Pnt p2.
        /// </summary>
        /// <param name="p1">first Pnt of the line.</param>
        /// <param name="p2">second Pnt of the line.</param>
        /// <insert>p1p2Closest</insert>
        public Pnt ClosestPoint(Pnt p1, Pnt p2) {
            // project this Pnt onto the p1p2 line, measured from p1,
            // and clamp the result to the segment.
            Pnt test = new Pnt(p2.X - p1.X, p2.Y - p1.Y);
            // A zero-length segment would make v zero in the division below, so p1 is returned
            // directly.
            if (test.X == 0 && test.Y == 0)
                return p1;

            double v = (double)test.X * (double)test.X
                     + (double)test.Y * (double)test.Y;
            // u is the projection of this Pnt onto p1-p2 as a fraction of the segment's length.
            // For p1 (0,0), p2 (10,0) and this (4,6), u is 0.4 and the result is (4,0).
            double u = ((double)(X - p1.X) * (double)test.X
                      + (double)(Y - p1.Y) * (double)test.Y) / v;

            // The clamped ends return p1 or p2 themselves, not copies, so a caller that moves the
            // returned Pnt also moves the segment end it came from.
            if (u <= 0) {
                return p1;
            }
            if (u >= 1) {
                return p2;
            }
            double x = p1.X + u * test.X;
            double y = p1.Y + u * test.Y;
            Pnt res = new Pnt((int)x, (int)y);
            return res;
        }

        /// <summary>
        /// Returns the squared dist to another Pnt. Useful for comparing distances
        /// without the need for the more expensive sqrt call.
        /// </summary>
        /// <param name="p">A Pnt</param>
        public double SquaredDistance(Pnt p) {
            // The result is a double, so it cannot overflow for any int coordinates.
            double dx = p.X - X;
            double dy = p.Y - Y;

            return dx * dx + dy * dy;
        }

        /// <summary>
        /// Returns the "Manhatten" distance to another Pnt.
        /// </summary>
        /// <param name="p">A Pnt.</param>
        public int ManhattenDistance(Pnt p) {
            return (Math.Abs(p.X - X) + Math.Abs(p.Y - Y));
        }

        /// <summary>
        /// Return the distance of the Pnt from the Origin (0, 0).
        /// </summary>
        public int Distance() {
            return (int)Math.Sqrt((double)X * (double)X + (double)Y * (double)Y);
        }

        /// <summary>
        /// Return the orthodist (sum of X and Y distances) to another Pnt.
        /// </summary>
        /// <param name="p">other Pnt</param>
        public int OrthoDist(Pnt p) {
            return Math.Abs(X - p.X) + Math.Abs(Y - p.Y);
        }

        /// <summary>
        /// Tests if a point is Left|Right|On the infinite line through Pnts p0 and p1.
        /// </summary>
        /// <param name="p0">a point on the infinite line.</param>
        /// <param name="p1">a point on the infinite line.</param>
        /// <returns>
        /// The value returned is:
        ///   greater than zero (&gt; 0) if this point is left of the line,
        ///   equals zero (0) if the point is on the line,
        ///   less than zero (&lt; 0) if the point is right of the line.
        /// It's assumed that the points p0 through p1 is significantly long
        /// for the test results to be meaningful.
        /// </returns>
        public int IsLeft(Pnt p0, Pnt p1) {
            // The products are done in long so they cannot overflow 32 bits. Only the sign of the
            // cross product is returned.
            long res = ((long)p1.X - (long)p0.X) * ((long)Y - (long)p0.Y)
                     - ((long)X - (long)p0.X) * ((long)p1.Y - (long)p0.Y);
            if (res > 0) return 1;
            if (res < 0) return -1;
            return 0;
        }

        /// <summary>
        /// Test if this Pnt is inside the Poly, returns true if inside and
        /// false if outside.
        /// </summary>
        /// <param name="poly">Poly to examine.</param>
        public bool InPoly(Poly poly) {
            int pathWinding = 0;                 // Winding number counter
            int n = poly.Count;
            // This is a winding-number test over consecutive pairs only, with no closing edge from
            // the last point to the first. Upward crossings with the point on the left add one and
            // downward crossings with it on the right subtract one.
            for (int i = 0; i < n - 1; i++) {
                Pnt p1 = poly[i];
                Pnt p2 = poly[i + 1];
                if (p1.Y <= Y) {                // start y <= P.y
                    if (p2.Y > Y) {              // an upward crossing
                        if (IsLeft(p1, p2) > 0)  // P left of  edge
                            ++pathWinding;       // have  a valid up intersect
                    }
                } else {                        // start y > P.y (no test needed)
                    if (p2.Y <= Y) {            // a downward crossing
                        if (IsLeft(p1, p2) < 0)  // P right of  edge
                            --pathWinding;       // have  a valid down intersect
                    }
                }
            }

            // return true if winding number is not zero; (works for NONZERO rule only).

            if (pathWinding != 0)
                return true;

            return false;

        }

        /// <summary>
        /// Snap this Pnt to a grid of size grid. Snapping to size 0
        /// does nothing.
        /// </summary>
        /// <param name="grid">size of grid to snap to.</param>
        /// <insert>SnapTo</insert>
        public void SnapToGrid(int grid) {
            // A zero grid would divide in the snap, so it leaves the Pnt as is.
            if (0==grid)
                return;
            X = Geom.Snap(X, grid);
            Y = Geom.Snap(Y, grid);
        }
        public void SnapToGrid(Pnt grid) {
            // A zero component leaves that axis unsnapped. AngleSnap2 relies on this to snap one
            // axis only.
            if (grid.X != 0)
                X = Geom.Snap(X, grid.X);
            if (grid.Y != 0)
                Y = Geom.Snap(Y, grid.Y);
        }

        /// <summary>
        /// Determine and return a Pnt on a line defined as org-Pnt rotated
        /// to the slope that is closest to the rotation angleStep. 
        /// </summary>
        /// <param name="org">orgin of line that is rotated.</param>
        /// <param name="p">Pnt to snap to aforementioned line.</param>
        /// <param name="angleStep">angular step.</param>
        /// <param name="grid">Grid to snap resulting point to.</param>
        /// <insert>AngleSnap</insert>
        public static Pnt AngleSnap(Pnt org, Pnt p, double angleStep, int grid) {
            // The length from org is kept, truncated to an int, while only the direction is
            // snapped.
            int hyp = org.Distance(p);
            double rot = org.SlopeTo(p);
            // Adding half a step before the floor rounds the angle to the nearest multiple of
            // angleStep. With a step of 45, a slope of 30 gives floor(52.5 / 45) = 1, so 45
            // degrees.
            rot += angleStep / 2;
            rot /= angleStep;
            rot = Math.Floor(rot);
            rot *= angleStep;
            Pnt newP = new Pnt(hyp, 0);
            newP.Rotate(rot);
            newP += org;
            newP.SnapToGrid(grid);
            return newP;
        }
        private static Pnt Intersect(Pnt p1, Pnt p2, Pnt q1, Pnt q2, out bool par) {

            // The epsilon 1000 could be a another parameter (mixed units)
            // but this solves the problem of very small X or Y on r.
            double d = (double)(q1.Y - q2.Y) * (double)(p1.X - p2.X) - (double)(q1.X - q2.X) * (double)(p1.Y - p2.Y);
            // d is the cross product of the two direction vectors, in squared coordinate units.
            // Below 1000 the lines count as parallel, par is set, and the midpoint of p2 and q2 is
            // returned instead of dividing by a near-zero d.
            if (Math.Abs(d) < 1000) {
                par = true;
                return new Seg(p2, q2).Center;
            }
            par = false;
            // The lines are treated as infinite, so the intersection may lie beyond either pair of
            // points.
            double vpu = (double)p1.X * (double)p2.Y - (double)p1.Y * (double)p2.X;
            double vqu = (double)q1.X * (double)q2.Y - (double)q1.Y * (double)q2.X;
            double px = vpu * (q1.X - q2.X) - (p1.X - p2.X) * vqu;
            double py = vpu * (q1.Y - q2.Y) - (p1.Y - p2.Y) * vqu;
            double x = px / d;
            double y = py / d;
            return new Pnt((int)x, (int)y);
        }

        /// <summary>
        /// Return a Pnt that occurs at the angleStep() rotation of Pnt org.
        /// If the resulting axis is not perpendicular to the previous axis
        /// line, determine the intersection of the two rotations.
        /// </summary>
        /// <param name="org">prev Pnt.</param>
        /// <param name="next">next Pnt (hover Pnt).</param>
        /// <param name="curr">current Pnt (click Pnt).</param>
        /// <param name="angleStep">angular step</param>
        /// <param name="angleStepNext">last rotation angle</param>
        /// <param name="grid">grid size to snap angled Pnt to.</param>
        /// <insert>AngleSnap2</insert>
        public static Pnt AngleSnap2(Pnt org, Pnt next, Pnt curr,
              double angleStep, double angleStepNext, int grid) {
            int hypPrev = org.Distance(curr);
            double rotPrev = org.SlopeTo(curr);
            rotPrev += angleStep / 2;
            rotPrev /= angleStep;
            rotPrev = Math.Floor(rotPrev);
            rotPrev *= angleStep;
            Pnt pPrev = new Pnt(hypPrev, 0);
            pPrev.Rotate(rotPrev);
            pPrev += org;

            int hypNext = next.Distance(curr);
            double rotNext = next.SlopeTo(curr);
            rotNext += angleStepNext / 2;
            rotNext /= angleStepNext;
            rotNext = Math.Floor(rotNext);
            rotNext *= angleStepNext;
            Pnt pNext = new Pnt(hypNext, 0);
            pNext.Rotate(rotNext);
            pNext += next;
            bool par;

            // The intersection is used only when the two lines are not near parallel and it lies
            // within one grid step of the angle-snapped point. Otherwise the point is snapped on
            // its own below.
            Pnt inter = Intersect(org, pPrev, next, pNext, out par);
            if (!par && pPrev.Distance(inter) < grid) {
                pPrev = inter;
                return pPrev;
            }
            // On a horizontal line only X is snapped, and on a vertical line only Y, so the point
            // stays on the snapped line. Other angles snap both axes and may leave the line.
            if ((rotPrev % 180) == 0) {
                pPrev.SnapToGrid(new Pnt(grid, 0));
            }
            else if ((rotPrev % 180) == 90) {
                pPrev.SnapToGrid(new Pnt(0, grid));
            }
            else {
                pPrev.SnapToGrid(grid);
            }
            return pPrev;
        }

        public static Pnt AngleSnap(Pnt org, Pnt next, Pnt curr,
              double angleStep, double angleStepNext, int grid) {

            int hypPrev = org.Distance(curr);
            double rotPrev = org.SlopeTo(curr);
            rotPrev += angleStep / 2;
            rotPrev /= angleStep;
            rotPrev = Math.Floor(rotPrev);
            rotPrev *= angleStep;
            Pnt pPrev = new Pnt(hypPrev, 0);
            pPrev.Rotate(rotPrev);
            pPrev += org;

            int hypNext = next.Distance(curr);
            double rotNext = next.SlopeTo(curr);
            rotNext += angleStepNext / 2;
            rotNext /= angleStepNext;
            rotNext = Math.Floor(rotNext);
            rotNext *= angleStepNext;
            Pnt pNext = new Pnt(hypNext, 0);
            pNext.Rotate(rotNext);
            pNext += next;

            bool prevH=false, prevV=false;
            bool nextH=false, nextV=false;
            Pnt result=null;
            // These exact comparisons match only when the floor-and-multiply above produced
            // exactly 0, 90, 180 or 270. An axis-aligned line gets its point snapped on the one
            // axis that moves along it.
            if(rotNext==0 || rotNext==180){
                pNext.SnapToGrid(new Pnt(grid, 0));
                nextH = true;
            }else if(rotNext==90 || rotNext==270){
                pNext.SnapToGrid(new Pnt(0,grid));
                nextV = true;
            }
            if(rotPrev==0 || rotPrev==180){
                pPrev.SnapToGrid(new Pnt(grid,0));
                prevH = true;
            }else if(rotPrev==90 || rotPrev==270){
                pPrev.SnapToGrid(new Pnt(0,grid));
                prevV = true;
            }
            bool nextOrtho = nextH||nextV;
            bool prevOrtho = prevH||prevV;
            if (prevOrtho && nextOrtho){
                if (prevH && nextH){
                    result = pPrev;
                }else if(prevH && nextV){
                    // A horizontal line from org fixes Y and a vertical line through next fixes X,
                    // so their crossing is the corner (pNext.X, pPrev.Y).
                    result = new Pnt (pNext.X, pPrev.Y);
                }else if(prevV && nextH){
                    result = new Pnt (pPrev.X, pNext.Y);
                }else if(prevV){
                    if (nextV){
                        result = pPrev;
                    }
                }
                return result;
            }else if(nextOrtho){
                return pNext;
            }else if(prevOrtho){
                return pPrev;
            }
            pPrev.SnapToGrid(grid);
            return pPrev;
        }

        /// <summary>
        /// Compare this Pnt to Pnt p, and return -1, 0, +1 is this Pnt
        /// is less than, equal to, or greater than p.
        /// </summary>
        /// <param name="obj">Pnt object.</param>
        public int CompareTo(Object obj) {
            Pnt p = obj as Pnt;
            if (Object.ReferenceEquals(p, null))
                throw new Exception("Object not a Pnt");

            // Pnts are ordered by X first, then by Y, which is consistent with Equals. A null or
            // non-Pnt argument throws.
            if (X < p.X) return -1;
            if (X > p.X) return 1;
            if (Y < p.Y) return -1;
            if (Y > p.Y) return 1;
            return 0;
        }

        /// <summary>
        /// Determine if two Pnts are equal. X and Y properties are checked
        /// for equality
        /// </summary>
        /// <param name="obj">object to compare this pnt to.</param>
        public override bool Equals(object obj) {
            Pnt p = obj as Pnt;
            if (Object.ReferenceEquals(p, null))
                return false;

            // If X and Y are equal they are equal.
            return (p.X == X) && (p.Y == Y);  // uses property accessor get.
        }

        /// <summary>
        /// Get a hash code for this Pnt.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                // Equal Pnts always give equal hashes. Swapped pairs such as (2,4) and (4,2)
                // collide, and any (a,a) hashes to 0.
                return X ^ Y;
            }
        }

        /// <summary>
        /// Convert the specified string str into a Pnt using the specified
        /// default units defUnits.
        /// <code>
        /// string s = "10.1,1.1";
        /// Units def = Units.In;
        /// Pnt p = Pnt.Parse(s, def);
        /// // p will be { 10100, 1100 }
        /// </code>
        /// </summary>
        /// <param name="str">string to convert into a Pnt</param>
        /// <param name="defUnits">units to use if None found embedded
        /// within string</param>
        public static Pnt Parse(string str, Units defUnits) {
            str = str.Trim();
            string[] pnts = str.Split(new char[] { ',' });
            // Four parts come from a comma used as the decimal mark, so "10,1,1,1" is joined into
            // "10.1" and "1.1". Any count other than 2 or 4 is rejected.
            if (pnts.GetLength(0) == 4) {
                // special case for an integral and a fractional part
                // of a dimension
                string d1 = pnts[0] + "." + pnts[1];
                string d2 = pnts[2] + "." + pnts[3];
                return new Pnt(UnitFuncs.Parse(d1, defUnits),
                               UnitFuncs.Parse(d2, defUnits));
            }
            if (pnts.GetLength(0) == 2) {
                return new Pnt(UnitFuncs.Parse(pnts[0], defUnits),
                               UnitFuncs.Parse(pnts[1], defUnits));
            }
            // all unsuccessful
            throw new FormatException("Bad Pnt format. S/B num,num");
        }

        /// <summary>
        /// Convert the specified string str into a Pnt using the specified
        /// default units defUnits.
        /// </summary>
        /// <param name="str">string to convert into a Pnt</param>
        /// <param name="defUnits">units to use if None found embedded
        /// within string</param>
        /// <param name="p">Pnt variable to set .</param>
        public static bool TryParse(string str, Units defUnits, out Pnt p) {
            str = str.Trim();
            string[] pnts = str.Split(new char[] { ',' });
            if (pnts.GetLength(0) == 4) {
                // special case for an integral and a fractional part
                // of a dimension
                string d1 = pnts[0] + "." + pnts[1];
                string d2 = pnts[2] + "." + pnts[3];
                p = new Pnt(UnitFuncs.Parse(d1, defUnits),
                               UnitFuncs.Parse(d2, defUnits));
                return true;
            }
            if (pnts.GetLength(0) == 2) {
                // False is returned only for a wrong number of comma parts. Errors in the numbers
                // themselves are left to UnitFuncs.Parse.
                p = new Pnt(UnitFuncs.Parse(pnts[0], defUnits),
                                UnitFuncs.Parse(pnts[1], defUnits));
                return true;
            }
            // all unsuccessful
            p = new Pnt();
            // On failure p is set to (0,0), not null.
            return false;
        }



        /// <summary>
        /// Returns the Snappable points of a Pnt. The only point in the
        /// returned List is a Pnt at the same location as this Pnt.
        /// </summary>
        public override List<Pnt> SnapPoints() {
            return new List<Pnt>() { new Pnt(this) };
        }

        /// <summary>
        /// Returns a Poly that consists only of this Pnt. This is
        /// useful in testing collisions with other paths or shapes.
        /// </summary>
        public override Poly GetPath() {
            return new Poly(this);
        }

        /// <summary>
        /// Returns a boolean value if the specified shape, shape, is contained
        /// within this Pnt. False is always returned because a Pnt is degenerate.
        /// </summary>
        /// <param name="shape">a Shape (e.g. Rct, Arc, Circle) to examine</param>
        public override bool Contains(Shape shape) { return false; }

        /// <summary>
        /// Returns the area of a Pnt. Always returns zero (0) because
        /// a Pnt is degenerate.
        /// </summary>
        public override double Area() { return 0; }

        /// <summary>
        /// Returns true if this Pnt intersects the specified shape. Grabs
        /// the dirty work from the shape class itself.
        /// </summary>
        /// <param name="shape">a shape (e.g. Rct, Arc, Circle)</param>
        public override bool Intersects(Shape shape) {
            return shape.Intersects(this);
        }

        /// <summary>
        /// Returns a bounding box Rct that encloses the Pnt.
        /// </summary>
        public override Rct Bounds(int margin) {
            Rct res = new Rct();
            res.Invalidate();
            res.Union(this);
            res.Expand(margin);
            return res;
        }

        /// <summary>
        /// Returns a string that represents this Pnt. In this case the
        /// String, or output, is returned in inches.
        /// </summary>
        public override String ToString() {
            // Infinity is built through the same setters, so the value comparison with == matches
            // it.
            if (this == Pnt.Infinity)
                return "Infinity";
            return ToString(Units.In);
        }

        /// <summary>
        /// Returns a string that represents this Pnt. The String output is
        /// returned in the specified Units.
        /// </summary>
        /// <param name="units">units string is returned in.</param>
        public String ToString(Units units) {
            String res = String.Format("{0},{1}",
                          UnitFuncs.ToString(X, units),
                          UnitFuncs.ToString(Y, units));
            return res;
        }

        public static Pnt Infinity { get { return new Pnt(int.MaxValue - 1, int.MaxValue - 1); } }
    }
}
