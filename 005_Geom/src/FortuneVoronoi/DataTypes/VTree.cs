using System;
using System.Collections.Generic;

namespace Geom.FortuneVoronoi.DataTypes
{
    /// <summary>
    /// A sweep event. The line sweeps toward +Y; events come out of the queue by Y, circle events
    /// before data events at the same Y, then by X.
    /// </summary>
    public abstract class VEvent : IComparable<VEvent>
    {
        public abstract double Y { get; }
        protected abstract double X { get; }

        public int CompareTo(VEvent other)
        {
            int c = Y.CompareTo(other.Y);
            if (c != 0) return c;
            c = (this is VDataEvent).CompareTo(other is VDataEvent);
            return c != 0 ? c : X.CompareTo(other.X);
        }
    }

    public class VDataEvent : VEvent
    {
        public Vector DataPoint;
        public VDataEvent(Vector dp) { DataPoint = dp; }
        public override double Y { get { return DataPoint.Y; } }
        protected override double X { get { return DataPoint.X; } }
    }

    /// <summary>The arc NodeN shrinks to nothing when the sweep reaches the top of the circle.</summary>
    public class VCircleEvent : VEvent
    {
        public VDataNode NodeN;
        public Vector Center;
        public double Radius;
        public bool Valid = true;
        public override double Y { get { return Center.Y + Radius; } }
        protected override double X { get { return Center.X; } }
    }

    /// <summary>
    /// An arc of the beach line: the part of the parabola of DataPoint that is nearest the sweep.
    /// EdgeRight is the edge traced by the break point between this arc and Right.
    /// </summary>
    public class VDataNode
    {
        public Vector DataPoint;
        public VDataNode Left, Right;
        public VoronoiEdge EdgeRight;

        public VDataNode(Vector dp) { DataPoint = dp; }

        /// <summary>
        /// The event at which this arc vanishes between its neighbours, or null when their break
        /// points never meet (the three data points do not turn counterclockwise).
        /// </summary>
        public VCircleEvent CircleCheck(double ys)
        {
            if (Left == null || Right == null || Left.DataPoint.Equals(Right.DataPoint))
                return null;
            Vector a = Left.DataPoint, b = DataPoint, c = Right.DataPoint;
            double ax = a.X - b.X, ay = a.Y - b.Y, cx = c.X - b.X, cy = c.Y - b.Y;
            double d = 2 * (ax * cy - ay * cx);
            // d has the sign of cross(a-b, c-b): negative when a, b, c turn counterclockwise
            if (d >= 0)
                return null;
            double a2 = ax * ax + ay * ay, c2 = cx * cx + cy * cy;
            Vector center = new Vector(b.X + (cy * a2 - ay * c2) / d, b.Y + (ax * c2 - cx * a2) / d);
            return new VCircleEvent { NodeN = this, Center = center, Radius = center.Distance(b) };
        }
    }

    /// <summary>The beach line, kept as a list of arcs from left to right.</summary>
    public class VTree
    {
        VDataNode _first;

        /// <summary>X of the break point between arcs of data points p (left) and q (right), sweep at ys.</summary>
        static double BreakX(Vector p, Vector q, double ys)
        {
            if (p.Y == q.Y) return (p.X + q.X) / 2;
            if (p.Y >= ys) return p.X;
            if (q.Y >= ys) return q.X;
            // Parabola of s: y = ((x - s.X)^2 + s.Y^2 - ys^2) / (2 (s.Y - ys)); coordinates taken relative to p and ys.
            double dp = 2 * (p.Y - ys), dq = 2 * (q.Y - ys), qx = q.X - p.X;
            double py = p.Y - ys, qy = q.Y - ys;
            double A = dq - dp, B = 2 * dp * qx, C = dq * py * py - dp * (qx * qx + qy * qy);
            double s = Math.Sqrt(Math.Max(0, B * B - 4 * A * C));
            double r1 = (-B - s) / (2 * A), r2 = (-B + s) / (2 * A);
            return p.X + (p.Y > q.Y ? Math.Max(r1, r2) : Math.Min(r1, r2));
        }

        /// <summary>Point of the arc of data point p above x, sweep at ys.</summary>
        static Vector OnArc(Vector p, double x, double ys)
        {
            return new Vector(x, ((x - p.X) * (x - p.X) + p.Y * p.Y - ys * ys) / (2 * (p.Y - ys)));
        }

        /// <summary>
        /// Adds the arc of a new data point. changed gets the arcs whose circle events must be
        /// checked again.
        /// </summary>
        public void ProcessDataEvent(VDataEvent e, VoronoiGraph vg, double ys, out VDataNode[] changed)
        {
            VDataNode n = new VDataNode(e.DataPoint);
            Vector s = e.DataPoint;
            changed = new VDataNode[0];
            if (_first == null)
            {
                _first = n;
                return;
            }
            if (_first.DataPoint.Y >= ys)
            {
                // Still on the first row: the arcs are vertical rays; the edge comes up from infinity.
                VDataNode last = _first;
                while (last.Right != null) last = last.Right;
                Insert(last, n);
                last.EdgeRight = NewEdge(vg, last.DataPoint, s);
                return;
            }
            VDataNode arc = _first;
            while (arc.Right != null && BreakX(arc.DataPoint, arc.Right.DataPoint, ys) < s.X - Vector.Eps)
                arc = arc.Right;
            VDataNode right = arc.Right;
            if (right != null && BreakX(arc.DataPoint, right.DataPoint, ys) <= s.X + Vector.Eps)
            {
                // Right on a break point: that edge ends here and two edges start.
                Vector v = OnArc(arc.DataPoint, s.X, ys);
                vg.Vertizes.Add(v);
                End(arc.EdgeRight, arc.DataPoint, v);
                Insert(arc, n);
                arc.EdgeRight = NewEdge(vg, arc.DataPoint, s);
                arc.EdgeRight.VVertexB = v;
                n.EdgeRight = NewEdge(vg, s, right.DataPoint);
                n.EdgeRight.VVertexB = v;
                changed = new[] { arc, n, right };
                return;
            }
            // Split the arc: arc, n, copy of arc; both break points trace one new edge.
            VDataNode copy = new VDataNode(arc.DataPoint);
            copy.EdgeRight = arc.EdgeRight;
            Insert(arc, copy);
            Insert(arc, n);
            arc.EdgeRight = n.EdgeRight = NewEdge(vg, arc.DataPoint, s);
            changed = new[] { arc, copy };
        }

        /// <summary>Removes the vanishing arc: a vertex at the circle's centre, where a new edge starts.</summary>
        public void ProcessCircleEvent(VCircleEvent e, VoronoiGraph vg, double ys, out VDataNode[] changed)
        {
            VDataNode b = e.NodeN, a = b.Left, c = b.Right;
            Vector v = e.Center;
            vg.Vertizes.Add(v);
            End(a.EdgeRight, a.DataPoint, v);
            End(b.EdgeRight, b.DataPoint, v);
            a.Right = c;
            c.Left = a;
            a.EdgeRight = NewEdge(vg, a.DataPoint, c.DataPoint);
            a.EdgeRight.VVertexB = v;
            changed = new[] { a, c };
        }

        /// <summary>The break points left at the end trace edges that run to infinity; the arcs are dropped.</summary>
        public void CleanUp()
        {
            _first = null;
        }

        static VoronoiEdge NewEdge(VoronoiGraph vg, Vector left, Vector right)
        {
            VoronoiEdge edge = new VoronoiEdge(left, right);
            vg.Edges.Add(edge);
            return edge;
        }

        /// <summary>Puts arc r right after arc l.</summary>
        static void Insert(VDataNode l, VDataNode r)
        {
            r.Right = l.Right;
            if (r.Right != null) r.Right.Left = r;
            l.Right = r;
            r.Left = l;
        }

        /// <summary>The break point whose left arc belongs to leftData reaches v.</summary>
        static void End(VoronoiEdge edge, Vector leftData, Vector v)
        {
            if (edge.LeftData.Equals(leftData))
                edge.VVertexA = v;
            else
                edge.VVertexB = v;
        }
    }
}
