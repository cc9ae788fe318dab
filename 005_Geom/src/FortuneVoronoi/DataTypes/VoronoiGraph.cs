using System;
using System.Collections.Generic;

namespace Geom.FortuneVoronoi.DataTypes
{
    /// <summary>A point in native units held as doubles; equal when both coordinates are equal.</summary>
    public class Vector
    {
        /// <summary>Tolerance in native units (1 unit = 2.54 nm).</summary>
        public static double Eps = 1.0;

        public double X, Y;

        public Vector(double x, double y) { X = x; Y = y; }
        public Vector(Pnt p) : this(p.X, p.Y) { }

        public Pnt toPnt() { return new Pnt((int)Math.Round(X), (int)Math.Round(Y)); }

        public double Distance(Vector v) { return Math.Sqrt((X - v.X) * (X - v.X) + (Y - v.Y) * (Y - v.Y)); }

        public override bool Equals(object obj)
        {
            Vector v = obj as Vector;
            return v != null && v.X == X && v.Y == Y;
        }

        public override int GetHashCode() { return Geom.PerfectlyHashThem(X.GetHashCode(), Y.GetHashCode()); }
    }

    /// <summary>
    /// The edge between the cells of LeftData and RightData. VVertexA is the end reached moving
    /// along the left-hand normal of LeftData->RightData, VVertexB the other end; null means the
    /// end lies at infinity. Segment is set by VoronoiGraph.CleanUpGraph.
    /// </summary>
    public class VoronoiEdge
    {
        public Vector LeftData, RightData;
        public Vector VVertexA, VVertexB;
        public Seg Segment;

        public VoronoiEdge(Vector left, Vector right) { LeftData = left; RightData = right; }

        /// <summary>Unit direction from the B end toward the A end.</summary>
        internal Vector Direction()
        {
            double dx = -(RightData.Y - LeftData.Y), dy = RightData.X - LeftData.X;
            double len = Math.Sqrt(dx * dx + dy * dy);
            return new Vector(dx / len, dy / len);
        }
    }

    public class VoronoiGraph
    {
        public HashSet<Vector> Vertizes = new HashSet<Vector>();
        public List<VoronoiEdge> Edges = new List<VoronoiEdge>();

        /// <summary>
        /// Gives every edge its Segment. Ends at infinity are cut off beyond the box around the
        /// data points (by the box's diagonal). Segments are clipped to the int range of Pnt and
        /// vertices beyond it dropped; edges shorter than one unit are dropped.
        /// </summary>
        public void CleanUpGraph()
        {
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (VoronoiEdge e in Edges)
                foreach (Vector v in new[] { e.LeftData, e.RightData })
                {
                    minX = Math.Min(minX, v.X); maxX = Math.Max(maxX, v.X);
                    minY = Math.Min(minY, v.Y); maxY = Math.Max(maxY, v.Y);
                }
            Vector center = new Vector((minX + maxX) / 2, (minY + maxY) / 2);
            double reach = new Vector(minX, minY).Distance(new Vector(maxX, maxY)) + Vector.Eps;

            Vertizes.RemoveWhere(v => Math.Abs(v.X) > Lim || Math.Abs(v.Y) > Lim);
            List<VoronoiEdge> kept = new List<VoronoiEdge>();
            foreach (VoronoiEdge e in Edges)
            {
                Vector d = e.Direction();
                Vector a = e.VVertexA, b = e.VVertexB;
                if (a == null && b == null)
                {
                    // A whole line: through the middle of the two data points.
                    Vector mid = new Vector((e.LeftData.X + e.RightData.X) / 2, (e.LeftData.Y + e.RightData.Y) / 2);
                    a = Far(mid, d, 1, center, reach);
                    b = Far(mid, d, -1, center, reach);
                }
                else if (a == null)
                    a = Far(b, d, 1, center, reach);
                else if (b == null)
                    b = Far(a, d, -1, center, reach);
                if (!Clip(ref a, ref b))
                    continue;
                Pnt pa = a.toPnt(), pb = b.toPnt();
                if (pa.X == pb.X && pa.Y == pb.Y)
                    continue;
                e.Segment = new Seg(pa, pb);
                kept.Add(e);
            }
            Edges = kept;
        }

        // The largest even int: Pnt keeps coordinates even.
        const double Lim = int.MaxValue - 1;

        static Vector Far(Vector from, Vector d, int sign, Vector center, double reach)
        {
            double len = from.Distance(center) + reach;
            return new Vector(from.X + sign * d.X * len, from.Y + sign * d.Y * len);
        }

        /// <summary>Cuts a-b to the square +/-Lim; false when nothing of it is left.</summary>
        static bool Clip(ref Vector a, ref Vector b)
        {
            double t0 = 0, t1 = 1, dx = b.X - a.X, dy = b.Y - a.Y;
            double[] p = { -dx, dx, -dy, dy }, q = { a.X + Lim, Lim - a.X, a.Y + Lim, Lim - a.Y };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0) { if (q[i] < 0) return false; continue; }
                double t = q[i] / p[i];
                if (p[i] < 0) t0 = Math.Max(t0, t); else t1 = Math.Min(t1, t);
            }
            if (t0 > t1) return false;
            Vector a0 = a;
            a = new Vector(a0.X + t0 * dx, a0.Y + t0 * dy);
            b = new Vector(a0.X + t1 * dx, a0.Y + t1 * dy);
            return true;
        }
    }
}
