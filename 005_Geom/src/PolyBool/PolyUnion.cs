/*
 * Computes the union of two simple polygons by walking a doubly linked vertex graph in which each
 * intersection appears once on each polygon, linked through Neighbour. Union orients both inputs
 * counter-clockwise, perturbs the clipper, and finds intersections and entry flags through
 * PolygonClipping before handing the graph to BuildUnion. BuildUnion first traces the outer
 * boundary, then traces inner contours from the intersections that the first walk left unvisited.
 * Visited flags on the shared vertices are the only state linking the two phases.
 */
using System.Collections.Generic;
using System.Linq;

namespace Geom.PolyBool
{
    internal class PolyUnion
    {
        private static List<Polygon> BuildUnion(Polygon P1, Polygon P2, out List<Polygon> contList)
        {
            List<Polygon> result = new List<Polygon>();
            contList = new List<Polygon>();

            Polygon s = P1;
            Polygon c = P2;

            // Find a point outside both polygons.
            Vertex out_point = ConvexHull.getOutPoint(s, c);
            while(!out_point.Intersect)
                out_point = out_point.Next;


            #region External

            #region Build polygon

            Polygon res = new Polygon();
            res.Insert(out_point);
            // Both copies of each intersection are marked so the inner phase never starts from one
            // the outer walk used.
            out_point.Visited = true;
            out_point.Neighbour.Visited = true;
            out_point = out_point.Neighbour;

            do
            {
                // Follows Next on the current polygon and switches polygons at every intersection;
                // the loop ends only when the walk comes back to the first point from either side.
                out_point = out_point.Next;
                // Create result polygon.
                res.Insert(out_point);

                if (out_point.Intersect)
                {
                    // Tick polygon's point as visited from both polygons.
                    out_point.Visited = true;
                    out_point.Neighbour.Visited = true;
                    // Go to neighbour.
                    out_point = out_point.Neighbour;

                    // Checking if our external path is closed.
                    if (out_point.Point == res.First.Point 
                        || out_point.Neighbour.Point == res.First.Point)
                    {
                        // External path is closed.
                        break;
                    }
                }
            } while (true);

            // Only one outer boundary is ever added, so the returned list holds exactly one
            // polygon.
            result.Add(res);
            #endregion

            #endregion

            #region  Internal

            // Finding not visited from both polygon's intersections.
            Vertex start = s.FindFirstNotVisitedIntersection();
            // Each pass traces one inner contour and marks its intersections visited, so the next
            // search starts from a different one; the loop ends when none are left.
            while(start != null)
            {
                #region Build contour

                res = new Polygon();
                res.Insert(start);
                start.Visited = true;
                start.Neighbour.Visited = true;
                bool is_contour = true;

                do
                {
                    // Inner contours are walked backwards along Prev: an entry intersection
                    // continues on the subject, otherwise the walk crosses to the clipper, runs to
                    // its next intersection and crosses back.
                    if(start.Entry)
                    {
                        // Go to next while intersection.

                        do
                        {
                            start = start.Prev; // if intersect - go on subject-polygon
                            res.Insert(start);
                        } while (!start.Intersect);
                    }
                    else
                    {
                        // Go to Neighbour.
                        // Go to next while intersection.

                        start = start.Neighbour;    // go on clipper-polygon
                        do
                        {
                            start = start.Prev;
                            res.Insert(start);
                        } while (!start.Intersect);

                        start = start.Neighbour;    // if intersection - go to subject-polygon
                    }

                    if (res.First.Point == start.Point
                       || res.First.Point == start.Neighbour.Point)
                    {
                        break;
                    }
                    
                    // Strange situation, we can't find a contour...
                    // Continue building polygon but not contour variable.
                    if (start.Visited || start.Neighbour.Visited)
                    {
                        // Reaching an intersection already used elsewhere means the trace joined
                        // another path; the walk still finishes, but the result is not reported as
                        // a contour.
                        is_contour = false;
                    }
                    start.Visited = true;
                    start.Neighbour.Visited = true;
                    start = start.Neighbour;
                } while (true);

                if(is_contour)
                    contList.Add(res);

                start = s.FindFirstNotVisitedIntersection();
                #endregion
                
            }
            #endregion

            return result;
        }

        public static List<Poly> Union(Poly p1, Poly p2, out List<Poly> contourList)
        {
            var result = new List<Poly>();
            contourList = new List<Poly>();

            #region Converting

            Polygon p = new Polygon(p1);
            Polygon clip = new Polygon(p2);

            if (!(p.ToPoly()).IsCcw())
                p.Reverse();
            if (!(clip.ToPoly()).IsCcw())
                clip.Reverse();
           
            // Only the clipper is perturbed, and this happens before positions and intersections
            // are computed from it.
            clip.PerturbByScale();

            PolygonClipping.SetPositions(p, clip);
            bool intersected = PolygonClipping.FindIntersections(p, clip);
            #endregion

            #region Finding
            // Without crossings the union is a containment case: the outer polygon alone if one
            // lies inside the other, otherwise both polygons unchanged.
            if (!intersected)
            {
                if (p.InPoly(clip)) //  'subj' is inside 'clip'
                {
                    result.Add(clip.ToPoly());
                    return result;
                }
                if (clip.InPoly(p)) //  'clip' is inside 'subj'
                {
                    result.Add(p.ToPoly());
                    return result;
                }

                result.Add(p.ToPoly());
                result.Add(clip.ToPoly());
                return result;
            }
            #endregion

            // Entry flags must be set before BuildUnion, whose inner walk branches on them.
            PolygonClipping.GiveStatuses(p, clip);
            
            List<Polygon> contList;

            // Building a union.
            var union_list = BuildUnion(p, clip, out contList);
            foreach (Polygon u in union_list)
            {
                result.Add(u.ToPoly());
            }
            foreach (Polygon c in contList)
            {
                contourList.Add(c.ToPoly());
            }

            return result;
        }
    }
}
