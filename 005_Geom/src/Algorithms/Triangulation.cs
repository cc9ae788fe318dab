/*
 * Turns an outline with optional holes into integer triangles through the Poly2Tri library, and
 * wraps a few Poly2Tri containment tests for Poly. Triangulate converts the outline and each
 * contained hole to Poly2Tri points, runs the triangulation and truncates each triangle corner to
 * whole coordinates. Any exception yields null instead of a list. TriangulationPoints numbers the
 * points of an already triangulated poly, with outline points first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Poly2Tri;

namespace Geom.Algorithms
{
    public static class Triangulation
    {
        public static List<GonTriangle> Triangulate(Poly poly)
        {
            return Triangulate(poly, null);
        }

        public static List<GonTriangle> Triangulate(Poly poly, List<Poly> holes)
        {
            try
            {
                Polygon p = new Polygon(ToPolygonPoints(poly));
                if (holes != null)
                {
                    foreach (Poly hole in holes)
                    {
                        // A hole that is not inside the outline is skipped silently and not added
                        // to the Poly2Tri polygon, so no call fails on a stray hole.
                        if (!PolygonContainsPolygon(poly, hole))
                        {
                            continue;
                        }
                        p.AddHole(new Polygon(ToPolygonPoints(hole)));
                    }
                }
                P2T.Triangulate(p);

                List<GonTriangle> res = new List<GonTriangle>();
                foreach (DelaunayTriangle dt in p.Triangles)
                {
                    GonTriangle t = new GonTriangle();
                    // The casts truncate toward zero, so a Poly2Tri point at (2.7, -1.5) becomes
                    // (2, -1).
                    t.A = new Pnt((int)dt.Points[0].X, (int)dt.Points[0].Y);
                    t.B = new Pnt((int)dt.Points[1].X, (int)dt.Points[1].Y);
                    t.C = new Pnt((int)dt.Points[2].X, (int)dt.Points[2].Y);
                    res.Add(t);
                }

                return res;
            }
            catch (Exception)
            {
                // Any failure inside Poly2Tri or in the conversion returns null, so callers must
                // test for null rather than catch.
                return null;
            }
        }

        #region Util

        private static List<PolygonPoint> ToPolygonPoints(Poly p)
        {
            // Sets Closed to false on the caller's poly before its points are read, and the poly
            // stays changed after the call.
            p.Closed = false;
            List<PolygonPoint> res = new List<PolygonPoint>();
            for (int i = 0; i < p.Count; i++)
            {
                res.Add(new PolygonPoint(p[i].X, p[i].Y));
            }
            return res;
        }

        private static List<Point2D> ToPoint2D(Poly p, out Rect2D bound)
        {
            p.Closed = false;
            List<Point2D> res = new List<Point2D>();
            // The bound grows with each added point and is handed to PolygonUtil alongside the
            // point list.
            bound = new Rect2D();
            for (int i = 0; i < p.Count; i++)
            {
                Point2D pnt = new Point2D(p[i].X, p[i].Y);
                res.Add(pnt);
                bound.AddPoint(pnt);
            }
            return res;
        }

        private static Point2D ToPoint2D(Pnt p)
        {
            return new Point2D(p.X, p.Y);
        }

        public static bool PolygonContainsPolygon(Poly poly1, Poly poly2)
        {
            Rect2D rect1, rect2;
            List<Point2D> p1 = ToPoint2D(poly1, out rect1);
            List<Point2D> p2 = ToPoint2D(poly2, out rect2);

            return PolygonUtil.PolygonContainsPolygon(p1, rect1, p2, rect2, true);
        }

        public static bool PolygonContainsPoint(Poly poly, Pnt pnt)
        {
            Polygon p = new Polygon(ToPolygonPoints(poly));
            return p.Contains(ToPoint2D(pnt));
        }

        // create mapping from triangule point to path point.
        internal static Dictionary<Pnt, uint> TriangulationPoints(Poly poly)
        {
            // Returns null until a triangulation exists.
            if(poly.Triangulation == null)
            {
                return null;
            }
            // Indices are handed out in first-seen order: every outline point first, then triangle
            // corners not yet present, and a repeated point keeps its first index. For example,
            // outline (0,0),(10,0),(0,10) gets 0,1,2, and a triangle with a corner at (5,5) adds
            // index 3.
            Dictionary<Pnt, uint> res = new Dictionary<Pnt, uint>();
            uint counter = 0;
            foreach (List<Pnt> outline in poly.Outlines)
            {
                for (int i = 0; i < outline.Count; i++)
                {
                    if (!res.ContainsKey(outline[i]))
                        res.Add(outline[i], counter++);
                }
            }
            foreach (GonTriangle triangle in poly.Triangulation)
            {
                if(!res.ContainsKey(triangle.A))
                    res.Add(triangle.A, counter++);
                if(!res.ContainsKey(triangle.B))
                    res.Add(triangle.B, counter++);
                if(!res.ContainsKey(triangle.C))
                    res.Add(triangle.C, counter++);
            }

            return res;
        }
        #endregion
    }
}
