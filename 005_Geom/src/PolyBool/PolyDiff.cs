/*
 * Subtracts the second polygon from the first by tracing linked vertex rings. Difference orients
 * both inputs counter-clockwise, enlarges the second slightly, then uses PolygonClipping to mark
 * inside and outside vertices and to splice the crossing points into both rings. With no crossing,
 * containment alone settles the answer. Otherwise statuses are alternated, BuildDifference traces
 * the rings, and each traced boundary becomes a Poly. contourList gets the second polygon only
 * when it lies wholly inside the first, where it stands for a hole.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Geom.PolyBool
{
    class PolyDiff
    {
        /// <summary>
        /// Each piece starts at an unvisited crossing on p1. An exit crossing continues forward
        /// along p1. An entry crossing jumps to its twin on p2, walks p2 backwards to the next
        /// crossing, then returns to p1. The piece closes when the walk reaches its starting point.
        /// </summary>
        private static List<Polygon> BuildDifference(Polygon p1, Polygon p2)
        {
            List<Polygon> intersection = new List<Polygon>();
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
                        v = v.Neighbour;
                        do
                        {
                            v = v.Prev;
                            clone.Insert(v);
                        } while (!v.Intersect);

                        v = v.Neighbour;
                    }
                    else
                    {
                        do
                        {
                            v = v.Next;
                            clone.Insert(v);

                        } while (!v.Intersect);
                    }
                    v.Visited = true;
                    v.Neighbour.Visited = true;
                } while (clone.First.Point != v.Point);
                intersection.Add(clone);
                v = p1.FindFirstNotVisitedIntersection();
            }
            return intersection;
        }

        public static List<Poly> Difference(Poly p1, Poly p2, out List<Poly> contourList) {
            List<Poly> result = new List<Poly>();
            contourList = new List<Poly>();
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
                    return result;
                
                if (P2.InPoly(P1))
                {
                    result.Add(P1.ToPoly());
                    contourList.Add(P2.ToPoly());
                    return result;
                }
                else
                {
                    result.Add(P1.ToPoly());
                    return result;
                }
            }
            PolygonClipping.GiveStatuses(P1, P2);
            List<Polygon> interPolys = BuildDifference(P1, P2);
            foreach (var poly in interPolys)
                result.Add(poly.ToPoly());
            return result;
        }
    }
}
