using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// https://en.wikibooks.org/wiki/Algorithm_Implementation/Geometry/Convex_hull/Monotone_chain
/// </summary>
namespace Geom.PolyBool
{
    class ConvexHull
    {
        /// <summary>
        /// 2D cross product of OA and OB vectors, i.e. z-component of their 3D cross product.
        /// Returns a positive value, if OAB makes a counter-clockwise turn,
        /// negative for clockwise turn, and zero if the points are collinear.
        /// </summary>
        /// <param name="O"></param>
        /// <param name="A"></param>
        /// <param name="B"></param>
        /// <returns></returns>
        private static double cross(Pnt O, Pnt A, Pnt B)
        {
            // Each difference is widened to double before multiplying so large integer coordinates
            // cannot overflow the product.
            return (double)(A.X - O.X) * (double)(B.Y - O.Y) - (double)(A.Y - O.Y) * (double)(B.X - O.X);
        }

        /// <summary>
        /// Returns a list of points on the convex hull in counter-clockwise order.
        /// Note: the last point in the returned list is the same as the first one.
        /// </summary>
        /// <param name="P"></param>
        /// <returns></returns>
        private static List<Pnt> convex_hull(List<Pnt> P)
        {
            // Andrew's monotone chain: the lower hull is built left to right, then the upper hull
            // right to left, in the same buffer.
            int n = P.Count, k = 0;
            List<Pnt> H = new List<Pnt>(2 * n);
            // Pre-filled with 2n placeholders so the hull can be written by index; n points never
            // need more than 2n slots.
            H.AddRange(Enumerable.Repeat<Pnt>(new Pnt(), 2 * n));
            // Sort points lexicographically
            P.Sort();
            // Build lower hull
            for (int i = 0; i < n; ++i)
            {
                while (k >= 2 && cross(H[k - 2], H[k - 1], P[i]) <= 0) k--;
                // A non-positive cross product pops the last point, so collinear points are
                // dropped and only strict left turns stay.
                H[k++] = P[i];
            }
            // Build upper hull
            for (int i = n - 2, t = k + 1; i >= 0; i--)
            {
                while (k >= t && cross(H[k - 2], H[k - 1], P[i]) <= 0) k--;
                // t keeps the lower hull from being popped while the upper hull is built.
                H[k++] = P[i];
            }
            // Cuts the unused placeholder tail; the last kept point repeats the first, which
            // closes the hull.
            H.RemoveRange(k, H.Count - k);
            return H;
        }

        /// <summary>
        /// Returns a vertex of p1 that lies on the combined convex hull of both polygons, or one of
        /// p2 if p1 has none, so it is surely outside the other polygon.
        /// </summary>
        public static Vertex getOutPoint(Polygon p1, Polygon p2)
        {
            List<Pnt> points = new List<Pnt>();
            Vertex v = p1.First;
            do
            {
                points.Add(v.Point);
                v = v.Next;
            } while (v != p1.First);

            v = p2.First;
            do
            {
                points.Add(v.Point);
                v = v.Next;
            } while (v != p2.First);

            List<Pnt> hull_points = convex_hull(points);
            v = p1.First;
            do
            {

                if (hull_points.Contains(v.Point))
                    return v;
                v = v.Next;

                // After a full pass over p1 with no hull vertex, the search switches to p2; the
                // loop ends because some input point is always on the hull.
                if (v == p1.First)
                {
                    Polygon tmp = p1;
                    p1 = p2;
                    p2 = tmp;

                    v = p1.First;
                }
            }
            while (true);
            
        }


        public static Poly convexHull(Poly p)
        {
            List<Pnt> points = p.Pnts.Select(x => x.Pnt).ToList();
            // The last point of a closed Poly repeats the first and is dropped so the hull does
            // not get it twice.
            points.RemoveAt(points.Count - 1);
          
            Poly hull = new Poly();
            List<Pnt> hull_points = convex_hull(points);
            foreach (Pnt point in hull_points)
            {
                hull.Add(point.X, point.Y);
            }
            return hull;
        }
    }
}
