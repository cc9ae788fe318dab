/*
 * Intersects two polygons with the same crossing-point traversal as the difference, walking in the
 * other direction. Intersect orients both rings counter-clockwise, enlarges the second slightly
 * about its centroid, marks positions and splices in crossings. With no crossing, the answer is
 * whichever polygon is contained, or nothing for disjoint inputs. Otherwise BuildIntersection
 * traces each closed piece and converts it to a Poly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Geom.PolyBool
{
    class PolyIntersect
    {
        /// <summary>
        /// At an entry crossing the walk follows Next, and at an exit crossing it follows Prev.
        /// After each crossing it hops to the twin on the other ring, so the walk keeps to edges
        /// marked as inside the other polygon.
        /// </summary>
        private static List<Polygon> BuildIntersection(Polygon p1, Polygon p2)
        {
            List<Polygon> result = new List<Polygon>();
            Polygon clone = null;
            Vertex v = p1.FindFirstNotVisitedIntersection();
            while (v != null)
            {
                clone = new Polygon();
                clone.Insert(v);
                v.Visited = true;
                v.Neighbour.Visited = true;
                do
                {
                    if (v.Entry)
                    {
                        do
                        {
                            v = v.Next;
                            clone.Insert(v);
                        } while (!v.Intersect);
                    }
                    else
                    {
                        do
                        {
                            v = v.Prev;
                            clone.Insert(v);

                        } while (!v.Intersect);
                    }
                    v.Visited = true;
                    v.Neighbour.Visited = true;
                    v = v.Neighbour;
                } while (clone.First.Point != v.Point);
                result.Add(clone);

                v = p1.FindFirstNotVisitedIntersection();
            }
            return result;
        }

        public static List<Poly> Intersect(Poly p1, Poly p2)
        {
            List<Poly> result = new List<Poly>();
            Polygon P1 = new Polygon(p1);
            Polygon P2 = new Polygon(p2);
            if (!P1.ToPoly().IsCcw())
                P1.Reverse();
            if (!P2.ToPoly().IsCcw())
                P2.Reverse();
            P2.PerturbByScale();
            PolygonClipping.SetPositions(P1, P2);
            bool intersect = PolygonClipping.FindIntersections(P1, P2);

            if (!intersect)
            {
                if (P1.InPoly(P2))
                {
                    result.Add(P1.ToPoly());
                    return result;
                }
                if (P2.InPoly(P1))
                {
                    // P2 was already enlarged by PerturbByScale, so the returned polygon is
                    // slightly bigger than the input b.
                    result.Add(P2.ToPoly());
                    return result;
                }
                else
                {
                    return result;
                }
            }
            PolygonClipping.GiveStatuses(P1, P2);
            List<Polygon> interPolys = BuildIntersection(P1, P2);
            foreach (var poly in interPolys)
                result.Add(poly.ToPoly());
            return result;
        }
    }
}
