using System;

namespace Geom
{
    /// <summary>
    /// A cubic Bezier from P1 to P2 with control points C1 and C2. The copy constructor and Reverse
    /// share point references, so Scale and Rotate act on the shared PolyPnt objects.
    /// </summary>
    public class CBez
    {

        #region Cubic Bezier constants
        /**********************************************
         *          CUBIC BEZIER CURVE ALGORITHMS      *
         ***********************************************
         */

        /* Rough approximation for constructing a circle out of bezier curves. */
        public const double Kappa = 0.5522847498;

        /// <summary>
        /// These tolerances drive FlattenBezier. EpsilonSquared is compared with squared distances
        /// in coordinate units, and the other two are angles in radians.
        /// </summary>
        const double EpsilonSquared = 2.5e+7;
        const double AngleTolerance = 5.0e-5;
        const double CuspLimit = 5.0e-7;

        #endregion

        /// <summary>
        /// 	p1 is the starting point of the bezier.
        /// </summary>
        PolyPnt _p1;

        /// <summary>
        /// 	p1.SlopeTo(c1) determines the slope of the bezier at
        /// 	its start. The larger the distance from p1 to c1 the
        ///		more direct the slope is at the start.
        /// </summary>
        PolyPnt _c1;

        /// <summary>
        /// 	p2.SlopeTo(c2) determines the slope of the bezier at
        /// 	its end; just like c1 & p1. The longer the length
        /// 	between p2 and c2 the more direct the endpoint slope is.
        /// </summary>
        PolyPnt _c2;

        /// <summary>
        /// 	p2 is the ending point of the bezier.
        /// </summary>
        PolyPnt _p2;

        public PolyPnt P1 { get { return _p1; } set { _p1 = value; } }
        public PolyPnt C1 { get { return _c1; } set { _c1 = value; } }
        public PolyPnt C2 { get { return _c2; } set { _c2 = value; } }
        public PolyPnt P2 { get { return _p2; } set { _p2 = value; } }

        /// <summary>
        /// 	Default constructor.
        /// </summary>
        /// <param name="p1">starting point of the bezier.</param>
        /// <param name="c1">controls bezier start slope related to p1 length.</param>
        /// <param name="c2">controls end point bezier slope relative to p2 length.</param>
        /// <param name="p2">ending point of the bezier.</param>
        public CBez(PolyPnt p1, PolyPnt c1, PolyPnt c2, PolyPnt p2)
        {
            this._p1 = p1;
            this._c1 = c1;
            this._c2 = c2;
            this._p2 = p2;
        }

        /// <summary>
        /// 	Copy Constructor.
        /// </summary>
        /// <param name="src">Bezier object to copy.</param>
        public CBez(CBez src)
        {
            this._p1 = src._p1;
            this._c1 = src._c1;
            this._c2 = src._c2;
            this._p2 = src._p2;
        }

        /// <summary>
        /// 	This constructor takes as arguments
        /// 	a Poly object and a starting index of a
        ///		cubic Bezier curve in that Poly.
        /// 
        /// 	The Polygon must have the first point
        ///		marked with Bezbeg and the three following
        ///		points are the two control points and the
        ///		end point of the bezier curve.
        /// </summary>
        /// <param name="g">the polygon which contains bezier curve points.</param>
        /// <param name="idx">the index of the first bezier point in that polygon.</param>
        public CBez(Poly g, int idx)
        {
            // Needs g[idx] flagged Bezbeg and three more points after it at idx+1..idx+3.
            if ((g[idx].Flags & CrnFlags.Bezbeg) != 0)
            {
                P1 = g[idx];
                C1 = g[idx + 1];
                C2 = g[idx + 2];
                P2 = g[idx + 3];
            }
            else
            {
                throw new Exception("Bad corner index for extracting cubic Bezier.");
            }
        }

        /// <summary>
        /// This is the hull of all four points, control points included, so it can be larger than
        /// the curve itself.
        /// </summary>
        public Rct Bounds
        {
            get
            {
                Rct r = new Rct();
                r.Invalidate();
                r.Union(P1.Pnt);
                r.Union(C1.Pnt);
                r.Union(C2.Pnt);
                r.Union(P2.Pnt);
                return r;
            }
        }

        /// <summary>
        /// Reverse the path of the cubic bezier curve.
        /// </summary>
        public void Reverse()
        {
            // The old P1 is copied before it is overwritten. Both the end points and the control
            // points swap so that the curve runs the other way.
            var d = new PolyPnt(P1);
            P1 = P2;
            P2 = d;
            d = new PolyPnt(C1);
            C1 = C2;
            C2 = d;
        }

        /// <summary>
        /// Add this amount to all x and all y coordinates.
        /// </summary>
        /// <param name="delta">A point in the same coord system as this bezier.</param>
        public void Offset(Pnt delta)
        {
            P1 = P1 + delta;
            C1 = C1 + delta;
            C2 = C2 + delta;
            P2 = P2 + delta;
        }

        /// <summary>
        /// Multiplies all x and y coordinates of the 4 points of the Bezier by the factor.
        /// </summary>
        /// <param name="factor">scaling factor must be greater than zero.</param>
        public void Scale(double factor)
        {
            if (factor <= 0)
                throw new Exception("Scale must be a number greater than zero.");
            P1.Scale(factor, factor);
            C1.Scale(factor, factor);
            C2.Scale(factor, factor);
            P2.Scale(factor, factor);
        }

        /// <summary>
        /// Rotates all points of the Bezier around the Origin by angle degrees.
        /// For example if an angle of 180 degrees is passed, ALL Coordinates are
        /// negated in value.
        /// </summary>
        /// <param name="angle">The angle in degrees to rotate.</param>
        public void Rotate(double angle)
        {
            // Rotation is about the origin. An angle of zero skips the work entirely.
            if (angle != 0)
            {
                P1.Rotate(angle);
                C1.Rotate(angle);
                C2.Rotate(angle);
                P2.Rotate(angle);
            }
        }

        #region FlattenBez

        /// <summary>
        /// This caps the recursion so that cusps or degenerate input always end. Past this depth a
        /// piece of the curve adds no points at all.
        /// </summary>
        private const int MaximumDepth = 256;


        /// <summary>
        /// Linear approximation to the cubic bezier
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <param name="p4"></param>
        /// <param name="depth"></param>
        /// <param name="outPath"></param>
        static void FlattenBezier(Pnt p1, Pnt p2, Pnt p3, Pnt p4, int depth, ref Poly outPath)
        {
            /* Check maximum depth */
            if (depth > MaximumDepth)
                return;

            /* Calculate all the mid-points of the line segments */
            var point12 = p1.Midpoint(p2);
            // This is de Casteljau subdivision at t = 0.5. point1234 lies on the curve, and the
            // two halves (p1, 12, 123, 1234) and (1234, 234, 34, p4) are cubics again.
            var point23 = p2.Midpoint(p3);
            var point34 = p3.Midpoint(p4);
            var point123 = point12.Midpoint(point23);
            var point234 = point23.Midpoint(point34);
            var point1234 = point123.Midpoint(point234);

            /* Try to approximate the full cubic curve by a single straight line */
            var dx = (double)p4.X - p1.X;
            var dy = (double)p4.Y - p1.Y;

            // These are cross products giving the distance of p2 and p3 from the chord p1–p4,
            // scaled by the chord length. The switch packs "p2 off the chord" into bit 2 and "p3
            // off the chord" into bit 1.
            var d2 = Math.Abs(((double)p2.X - p4.X) * dy - ((double)p2.Y - p4.Y) * dx);
            var d3 = Math.Abs(((double)p3.X - p4.X) * dy - ((double)p3.Y - p4.Y) * dx);

            var da1 = 0d;
            var da2 = 0d;
            double k;

            switch (((d2 > 1e-24 ? 2 : 0) + (d3 > 1e-24 ? 1 : 0)))
            {
                case 0:	/* all collinear or p1 == p4 */
                    k = dx * dx + dy * dy;
                    // When p1 equals p4 there is no chord to project onto, so the plain distances
                    // to the end points are used.
                    if (k == 0)
                    {
                        d2 = p1.SquaredDistance(p2);
                        d3 = p4.SquaredDistance(p3);
                        if (d2 > d3 ? d2 < EpsilonSquared : d3 < EpsilonSquared)
                        {
                            outPath.Add(new PolyPnt(d2 > d3 ? p2 : p3));
                            return;
                        }
                    }
                    else
                    {
                        k = 1 / k;
                        var da = p2 - p1;
                        // This is the parameter of the projection of p2 onto the chord, where 0 is
                        // at p1 and 1 is at p4. Values outside 0..1 mean the control point lies
                        // beyond an end.
                        d2 = k * (da.X * dx + da.Y * dy);
                        da = p3 - p1;
                        d3 = k * (da.X * dx + da.Y * dy);
                        if (d2 > 0 && d2 < 1 && d3 > 0 && d3 < 1)
                        {
                            /* Simple collinear case, 1---2---3---4
                             * We can leave just two endpoints
                             */
                            return;
                        }
                        if (d2 <= 0)
                            d2 = p2.SquaredDistance(p1);
                        else if (d2 >= 1)
                            d2 = p2.SquaredDistance(p4);
                        else
                            d2 = p2.SquaredDistance(new Pnt(p1.X + (int)(d2 * dx), p1.Y + (int)(d2 * dy)));


                        if (d3 <= 0)
                            d3 = p3.SquaredDistance(p1);
                        else if (d3 >= 1)
                            d3 = p3.SquaredDistance(p4);
                        else
                            d3 = p3.SquaredDistance(new Pnt(p1.X + (int)(d3 * dx), p1.Y + (int)(d3 * dy)));

                        if (d2 > d3)
                        {
                            if (d2 < EpsilonSquared)
                            {
                                outPath.Add(new PolyPnt(p2));
                                return;
                            }
                        }
                        else
                        {
                            if (d3 < EpsilonSquared)
                            {
                                outPath.Add(new PolyPnt(p3));
                                return;
                            }
                        }
                    }
                    break;

                case 1:
                    /* p1,p2,p4 are collinear, p3 is significant */
                    if (d3 * d3 <= EpsilonSquared * (dx * dx + dy * dy))
                    {
                        da1 = Math.Abs(Math.Atan2((double)p4.Y - p3.Y, (double)p4.X - p3.X) - Math.Atan2((double)p3.Y - p2.Y, (double)p3.X - p2.X));
                        // The turn angle is folded into [0, π] so that direction changes across ±π
                        // are not counted as large.
                        if (da1 >= Math.PI) da1 = 2 * Math.PI - da1;
                        if (da1 < AngleTolerance)
                        {
                            outPath.Add(new PolyPnt(p2));
                            outPath.Add(new PolyPnt(p3));
                            return;
                        }
                        // A sharp turn here is treated as a cusp. The control point is emitted and
                        // the recursion stops rather than subdividing without end.
                        if (da1 > CuspLimit)
                        {
                            outPath.Add(new PolyPnt(p3));
                            return;
                        }
                    }
                    break;

                case 2:
                    // p1,p3,p4 are collinear, p2 is significant
                    if (d2 * d2 <= EpsilonSquared * (dx * dx + dy * dy))
                    {
                        da1 = Math.Abs(Math.Atan2((double)p3.Y - p2.Y, (double)p3.X - p2.X) - Math.Atan2((double)p2.Y - p1.Y, (double)p2.X - p1.X));
                        if (da1 >= Math.PI) da1 = 2 * Math.PI - da1;
                        if (da1 < AngleTolerance)
                        {
                            outPath.Add(new PolyPnt(p2));
                            outPath.Add(new PolyPnt(p3));
                            return;
                        }
                        if (da1 > CuspLimit)
                        {
                            outPath.Add(new PolyPnt(p2));
                            return;
                        }
                    }
                    break;

                case 3:
                    /* Regular and trivial case with curve segments.
                     * Try to approximate the cubic by a single straight line
                     */
                    if ((d2 + d3) * (d2 + d3) <= EpsilonSquared * (dx * dx + dy * dy))
                    {
                        k = Math.Atan2((double)p3.Y - p2.Y, (double)p3.X - p2.X);
                        da1 = Math.Abs(k - Math.Atan2((double)p2.Y - p1.Y, (double)p2.X - p1.X));
                        da2 = Math.Abs(Math.Atan2((double)p4.Y - p3.Y, (double)p4.X - p3.X) - k);
                        if (da1 >= Math.PI) da1 = 2 * Math.PI - da1;
                        if (da2 >= Math.PI) da2 = 2 * Math.PI - da2;

                        // The curve is nearly straight and barely turns, so one midpoint stands in
                        // for this whole piece.
                        if (da1 + da2 < AngleTolerance)
                        {
                            /* finally we can stop the recursion */
                            outPath.Add(new PolyPnt(point23));
                            return;
                        }
                        if (da1 > CuspLimit)
                        {
                            outPath.Add(new PolyPnt(p2));
                            return;
                        }
                        if (da2 > CuspLimit)
                        {
                            outPath.Add(new PolyPnt(p3));
                            return;
                        }
                    }
                    break;
            }

            /* Continue subdivision */
            FlattenBezier(p1, point12, point123, point1234, depth + 1, ref outPath);
            FlattenBezier(point1234, point234, point34, p4, depth + 1, ref outPath);
        }


        /// <summary>
        ///		This function returns a polygon that is the
        ///		linear approximation of this cubic bezier.
        ///		The returned points can then be Thickened, or Offset as
        ///		is desired by the user.
        /// </summary>
        /// <returns></returns>
        public Poly FlattenBez()
        {
            var outPath = new Poly();
            // Only interior points are added. The start and end points of the curve are never
            // placed in outPath.
            FlattenBezier(P1.Pnt, C1.Pnt, C2.Pnt, P2.Pnt, 1, ref outPath);
            return outPath;
        }

        /// <summary>
        /// Evaluates the curve at parameter t by repeated interpolation. t = 0 gives P1 and t = 1
        /// gives P2.
        /// </summary>
        public Pnt GetParametricPoint(double t)
        {
            var d12 = P1.Pnt.Lerp(C1, t);
            var d23 = C1.Pnt.Lerp(C2, t);
            var d34 = C2.Pnt.Lerp(P2, t);
            var d123 = d12.Lerp(d23, t);
            var d234 = d23.Lerp(d34, t);
            return d123.Lerp(d234, t);
        }

        public int GetArcLength()
        {
            Poly pg = new Poly();
            /* allocate a new polygon for the linear fit. */
            FlattenBezier(P1.Pnt, C1.Pnt, C2.Pnt, P2.Pnt, 1, ref pg);
            // The length of the polyline from FlattenBezier. P1 and P2 are not part of it, so the
            // end spans are left out.
            return pg.GetArcLength();
        }
        #endregion
    }
}
