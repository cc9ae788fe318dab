/*
 * Models a segment widened by Radius on each side, stored as a centerline Seg plus the radius.
 * Distances reuse the centerline's Seg.Distance and subtract Radius (both radii for two thick
 * segments), so a result is negative once the centerline comes within Radius of the other shape.
 * Closest-approach queries run on the centerline, and the point overload offsets the result by
 * Radius. Transforms act on the centerline, with Scale also rescaling Radius; SnapPoints and
 * GetPath place points around the rounded outline, and Cut shortens the centerline through
 * Seg.Cut.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

#endregion // Using Directives

namespace Geom {
    public class ThickSeg : Shape {
        #region Constructors
        public ThickSeg() {
            Seg = new Seg();
        }

        public ThickSeg(Pnt p1, Pnt p2, Int32 rad) {
            Seg = new Seg(p1, p2);
            Radius = rad;
        }

        public ThickSeg(Seg s, Int32 rad) {
            Seg = new Seg(s);
            Radius = rad;
        }

        public ThickSeg(ThickSeg ts) {
            Seg = new Seg(ts.Seg);
            Radius = ts.Radius;
        }
        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Each constructor builds a new Seg from its input, so the centerline is not shared with
        /// the caller's Seg object.
        /// </summary>
        public Seg Seg { get; set; }

        /// <summary>
        /// Distance from the centerline to the outline; the default constructor leaves it 0, so
        /// distances then equal the bare centerline's.
        /// </summary>
        public Int32 Radius { get; set; }

        #endregion // Properties

        #region Methods
        public override void Translate(Pnt delta) {
            Seg.Translate(delta);
        }

        public override void Mirror() {
            Seg.Mirror();
        }

        /// <summary>
        /// Radius scales by |sx| only and sy does not affect it; the cast truncates, e.g. Radius 5
        /// with sx -2 gives 10 and with sx 0.5 gives 2.
        /// </summary>
        public override void Scale(Double sx, Double sy) {
            Seg.Scale(sx, sy);
            Radius = (Int32)(Math.Abs(sx) * Radius);
        }

        public override void Rotate(Double angle) {
            Seg.Rotate(angle);
        }

        /// <summary>
        /// An unrecognised shape yields Int32.MaxValue, as in Seg.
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
            else if (obj2 is Poly) {
                return Distance((Poly)obj2);
            }
            else if (obj2 is Rct) {
                return Distance((Rct)obj2);
            }
            else if (obj2 is Arc) {
                return Distance((Arc)obj2);
            }
            return Int32.MaxValue;
        }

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

        /// <summary>
        /// E.g. a centerline 12 from the point with Radius 5 gives 7, and one 3 away gives -2,
        /// meaning the point lies inside the width.
        /// </summary>
        public Int32 Distance(Pnt p) {
            Int32 lineDist = Seg.Distance(p);
            return lineDist - Radius;
        }

        public Int32 Distance(Circle c) {
            Int32 lineDist = Seg.Distance(c);
            return lineDist - Radius;
        }

        public Int32 Distance(Seg s) {
            Int32 lineDist = Seg.Distance(s);
            return lineDist - Radius;
        }

        /// <summary>
        /// Both widths are subtracted: centerlines 20 apart with radii 5 and 4 leave 11.
        /// </summary>
        public Int32 Distance(ThickSeg ts) {
            Int32 lineDist = Seg.Distance(ts.Seg);
            return lineDist - (ts.Radius + Radius);
        }

        /// <summary>
        /// Seg.Distance flattens the arc before measuring, so the result carries that
        /// approximation.
        /// </summary>
        public Int32 Distance(Arc a) {
            Int32 lineDist = Seg.Distance(a);
            return lineDist - Radius;
        }

        public Int32 Distance(Rct r) {
            Int32 lineDist = Seg.Distance(r);
            return lineDist - Radius;
        }

        public Int32 Distance(Poly p) {
            Int32 lineDist = Seg.Distance(p);
            return lineDist - Radius;
        }

        /// <summary>
        /// Steps Radius from the nearest centerline point toward obj2, so the result runs from the
        /// outline to the point.
        /// </summary>
        public Seg ClosestApproach(Pnt obj2) {
            Pnt closestOnSeg = obj2.ClosestPoint(Seg.P1, Seg.P2);
            Double slope = closestOnSeg.SlopeTo(obj2);
            Pnt solP2 = new Pnt(Radius, 0);
            solP2.Rotate(slope);
            solP2 += closestOnSeg;
            return new Seg(solP2, obj2);
        }

        /// <summary>
        /// Same construction as Seg.ClosestApproach(Circle): from the nearest centerline point to
        /// the rim point on the line toward the circle centre.
        /// </summary>
        public Seg ClosestApproach(Circle obj2) {
            Pnt closestOnSeg = obj2.Center.ClosestPoint(Seg.P1, Seg.P2);
            Double slope = obj2.Center.SlopeTo(closestOnSeg);
            Pnt p2 = new Pnt(obj2.Radius, 0);
            p2.Rotate(slope);
            p2 += obj2.Center;
            return new Seg(closestOnSeg, p2);
        }

        /// <summary>
        /// Same four-candidate search as Seg.ClosestApproach(Seg), run on the centerline; the first
        /// end lies on obj2 and the second on the centerline.
        /// </summary>
        public Seg ClosestApproach(Seg obj2) {
            //First test to see if they intersect
            Pnt intx;
            if (Seg.Intersect(obj2, out intx)) {
                return new Seg(intx, intx);
            }

            Int32 minDist = Int32.MaxValue;
            Pnt p1Memb = new Pnt();
            Pnt p2Memb = new Pnt();
            Pnt p1 = Seg.P1.ClosestPoint(obj2.P1, obj2.P2);
            Int32 d = Seg.P1.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = p1;
                p2Memb = Seg.P1;
            }

            p1 = Seg.P2.ClosestPoint(obj2.P1, obj2.P2);
            d = Seg.P2.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = p1;
                p2Memb = Seg.P2;
            }

            p1 = obj2.P1.ClosestPoint(Seg.P1, Seg.P2);
            d = obj2.P1.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = obj2.P1;
                p2Memb = p1;
            }
            
            p1 = obj2.P2.ClosestPoint(Seg.P1, Seg.P2);
            d = obj2.P2.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = obj2.P2;
                p2Memb = p1;
            }

            return new Seg(p1Memb, p2Memb);
        }

        public Seg ClosestApproach(ThickSeg obj2) {
            //The calculation here is approximate

            //First test to see if they intersect
            Pnt intx;
            if (Seg.Intersect(obj2.Seg, out intx)) {
                return new Seg(intx, intx);
            }

            Int32 minDist = Int32.MaxValue;
            Pnt p1Memb = new Pnt();
            Pnt p2Memb = new Pnt();
            // In the first two candidates the first end lies on obj2's centerline and the second
            // on this one; in the last two the roles are reversed.
            Pnt p1 = Seg.P1.ClosestPoint(obj2.Seg.P1, obj2.Seg.P2);
            Int32 d = Seg.P1.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = p1;
                p2Memb = Seg.P1;
            }

            p1 = Seg.P2.ClosestPoint(obj2.Seg.P1, obj2.Seg.P2);
            d = Seg.P2.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = p1;
                p2Memb = Seg.P2;
            }

            p1 = obj2.Seg.P1.ClosestPoint(Seg.P1, Seg.P2);
            d = obj2.Seg.P1.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = p1;
                p2Memb = obj2.Seg.P1;
            }

            p1 = obj2.Seg.P2.ClosestPoint(Seg.P1, Seg.P2);
            d = obj2.Seg.P2.Distance(p1);
            if (d < minDist) {
                minDist = d;
                p1Memb = p1;
                p2Memb = obj2.Seg.P2;
            }

            Double slope = p2Memb.SlopeTo(p1Memb);
            p1 = new Pnt(obj2.Radius, 0);
            p1.Rotate(slope);
            p1 += p2Memb;
            return new Seg(p1Memb, p2Memb);
        }

        public Seg ClosestApproach(Arc obj2) {
            Poly p = obj2.FlattenArc(Geom.MilToUnit(2));
            return ClosestApproach(p);
        }

        public Seg ClosestApproach(Rct obj2) {
            Poly p = new Poly(obj2, true);
            return ClosestApproach(p);
        }

        /// <summary>
        /// Vertices are ranked by their distance to this thick segment, which includes the Radius
        /// subtraction, while the second end is the projection onto the bare centerline.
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
                    memb1 = obj2[i].Pnt.ClosestPoint(Seg.P1, Seg.P2);
                }
            }
            return new Seg(memb0, memb1);
        }

        /// <summary>
        /// Adding Radius to the margin makes the box cover the rounded ends as well as the
        /// centerline's extent.
        /// </summary>
        public override Rct Bounds(Int32 margin) {
            Rct r = Seg.Bounds(Radius + margin);
            return r;
        }

        /// <summary>
        /// Adds the centre, ±Radius offsets at both ends and the centre, then cap points at
        /// 45-degree steps around each end; the caps face away from the segment. A vertical
        /// centerline yields 15 points (4 per cap); otherwise the offsets are along y whatever the
        /// slope and each cap gets 3 points (135 to 225 and -45 to 45), 13 in all. Cap coordinates
        /// are truncated by the (Int32) casts.
        /// </summary>
        public override List<Pnt> SnapPoints() {
            List<Pnt> snap = new List<Pnt>();
            snap.Add(new Pnt(Seg.Center));
            if (Seg.IsVert) {
                snap.Add(new Pnt(Seg.P1.X - Radius, Seg.P1.Y));
                snap.Add(new Pnt(Seg.P1.X + Radius, Seg.P1.Y));
                snap.Add(new Pnt(Seg.Center.X - Radius, Seg.Center.Y));
                snap.Add(new Pnt(Seg.Center.X + Radius, Seg.Center.Y));
                snap.Add(new Pnt(Seg.P2.X - Radius, Seg.P2.Y));
                snap.Add(new Pnt(Seg.P2.X + Radius, Seg.P2.Y));

                Double theta = 45.0;   //in degrees
                if (Seg.P1.Y > Seg.P2.Y) {
                    for (Double angle = 0; angle < 180; angle += theta) {
                        Shape newPt = new Pnt((Int32)(Seg.P1.X + Radius * Math.Cos(angle * Math.PI / 180.0)),
                            (Int32)(Seg.P1.Y + Radius * Math.Sin(angle * Math.PI / 180.0)));
                        snap.Add(newPt as Pnt);
                    }
                    for (Double angle = 180; angle < 360; angle += theta) {
                        Shape newPt = new Pnt((Int32)(Seg.P2.X + Radius * Math.Cos(angle * Math.PI / 180.0)),
                            (Int32)(Seg.P2.Y + Radius * Math.Sin(angle * Math.PI / 180.0)));
                        snap.Add(newPt as Pnt);
                    }
                }
                else {
                    for (Double angle = 0; angle < 180; angle += theta) {
                        Shape newPt = new Pnt((Int32)(Seg.P2.X + Radius * Math.Cos(angle * Math.PI / 180.0)),
                            (Int32)(Seg.P2.Y + Radius * Math.Sin(angle * Math.PI / 180.0)));
                        snap.Add(newPt as Pnt);
                    }
                    for (Double angle = 180; angle < 360; angle += theta) {
                        Shape newPt = new Pnt((Int32)(Seg.P1.X + Radius * Math.Cos(angle * Math.PI / 180.0)),
                            (Int32)(Seg.P1.Y + Radius * Math.Sin(angle * Math.PI / 180.0)));
                        snap.Add(newPt as Pnt);
                    }
                }
            }
            else {
                snap.Add(new Pnt(Seg.P1.X, Seg.P1.Y - Radius));
                snap.Add(new Pnt(Seg.P1.X, Seg.P1.Y + Radius));
                snap.Add(new Pnt(Seg.Center.X, Seg.Center.Y - Radius));
                snap.Add(new Pnt(Seg.Center.X, Seg.Center.Y + Radius));
                snap.Add(new Pnt(Seg.P2.X, Seg.P2.Y - Radius));
                snap.Add(new Pnt(Seg.P2.X, Seg.P2.Y + Radius));

                Double theta = 45.0;   //in degrees
                if (Seg.P1.X < Seg.P2.X) {
                    for (Double angle = 90 + theta; angle < 270; angle += theta) {
                        Shape newPt = new Pnt((Int32)(Seg.P1.X + Radius * Math.Cos(angle * Math.PI / 180.0)),
                            (Int32)(Seg.P1.Y + Radius * Math.Sin(angle * Math.PI / 180.0)));
                        snap.Add(newPt as Pnt);
                    }
                    for (Double angle = -90 + theta; angle < 90; angle += theta) {
                        Shape newPt = new Pnt((Int32)(Seg.P2.X + Radius * Math.Cos(angle * Math.PI / 180.0)),
                            (Int32)(Seg.P2.Y + Radius * Math.Sin(angle * Math.PI / 180.0)));
                        snap.Add(newPt as Pnt);
                    }
                }
                else {
                    for (Double angle = 90 + theta; angle < 270; angle += theta) {
                        Shape newPt = new Pnt((Int32)(Seg.P2.X + Radius * Math.Cos(angle * Math.PI / 180.0)),
                            (Int32)(Seg.P2.Y + Radius * Math.Sin(angle * Math.PI / 180.0)));
                        snap.Add(newPt as Pnt);
                    }
                    for (Double angle = -90 + theta; angle < 90; angle += theta) {
                        Shape newPt = new Pnt((Int32)(Seg.P1.X + Radius * Math.Cos(angle * Math.PI / 180.0)),
                            (Int32)(Seg.P1.Y + Radius * Math.Sin(angle * Math.PI / 180.0)));
                        snap.Add(newPt as Pnt);
                    }
                }

            }
            return snap;
        }

        /// <summary>
        /// Uses Radius as the size of the endpoint circles that Seg.Cut tests against c.
        /// </summary>
        public void Cut(Circle c) {
            Seg.Cut(c, Radius);
        }

        /// <summary>
        /// Builds the outline as one closed walk: a start point beside P1, a half-circle around P2
        /// from slope+270 to slope+450 in 15-step increments, then a half-circle around P1 from
        /// slope+90 back to slope+270, the angle the walk began at.
        /// </summary>
        public override Poly GetPath() {
            Poly p = new Poly();
            Double slope = Seg.Slope;
            Pnt op = new Pnt(Radius, 0);
            op.Rotate(slope + 270);
            op.Translate(Seg.P1);
            p.Add(new PolyPnt(op));
            for (Double angle = slope + 270; angle <= slope + 450; angle += 15.0) {
                op = new Pnt(Radius, 0);
                op.Rotate(angle);
                op.Translate(Seg.P2);
                p.Add(new PolyPnt(op));
            }
            for (Double angle = slope + 90; angle <= slope + 270; angle += 15.0) {
                op = new Pnt(Radius, 0);
                op.Rotate(angle);
                op.Translate(Seg.P1);
                p.Add(new PolyPnt(op));
            }
            return p;
        }
        #endregion // Methods
    } // end class
} // end namespace
