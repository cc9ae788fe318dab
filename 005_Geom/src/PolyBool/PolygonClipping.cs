/*
 * Prepares two linked rings for boolean tracing. SetPositions flags each vertex as inside or
 * outside the other polygon. FindIntersections splices every edge crossing into both rings and
 * pairs the copies. GiveStatuses turns the crossings into alternating entry and exit marks.
 * PolyDiff and PolyIntersect call these three in that order, because the containment fallback
 * reads the SetPositions flags and GiveStatuses reads First.Entry. GiveStatusesExt and
 * IntersectCases give a finer classification from neighbouring vertices that can also drop a
 * crossing.
 */
namespace Geom.PolyBool
{
    class PolygonClipping
    {
        //определение позиций
        public static void SetPositions(Polygon P1, Polygon P2)
        {
            Vertex v = P1.First;
            Vertex u = P2.First;
            do
            {
                // At this stage Entry means only "inside the other polygon", as Vertex.InPoly
                // decides.
                if (v.InPoly(P2))
                {
                    v.Entry = true;
                }
                else
                {
                    v.Entry = false;
                }
                v = v.Next;
            } while (v != P1.First);

            do
            {
                if (u.InPoly(P1))
                {
                    u.Entry = true;
                }
                else
                {
                    u.Entry = false;
                }
                u = u.Next;
            } while (u != P2.First);
        }

        public static bool FindIntersections(Polygon P1, Polygon P2)
        {
            bool hasIntersections = false;
            Vertex P1Prev = P1.First, P1Next;
            Vertex P2Prev = P2.First, P2Next;
            // The outer loop walks P1's original edges and the inner loop walks P2's.
            // FindNextVertex skips spliced crossings, so each pair of original edges is tested
            // once even as the rings grow.
            while (P1Prev != null)
            {
                P1Next = P1.FindNextVertex(P1Prev);
                P2Prev = P2.First;
                while (P2Prev != null)
                {
                    P2Next = P2.FindNextVertex(P2Prev);
                    double alphaP1, alphaP2;

                    bool intersect = Polygon.IntersectSegs(P1Prev, P1Next, P2Prev, P2Next, out alphaP1, out alphaP2);

                    if (intersect)
                    {
                        // InsertBetween places the crossing by alpha among crossings already on
                        // that edge, or flags an existing corner when alpha is 0 or 1; the two
                        // returned vertices are then paired.
                        Vertex vert1 = P1.InsertBetween(P1Prev, P1Next, alphaP1);
                        Vertex vert2 = P2.InsertBetween(P2Prev, P2Next, alphaP2);
                        Polygon.LinkIntersectionPoints(vert1, vert2);
                        hasIntersections = true;
                    }

                    P2Prev = P2Next;
                    if (P2Prev == P2.First)
                        break;
                }
                P1Prev = P1Next;
                if (P1Prev == P1.First)
                    break;
            }
            return hasIntersections;
        }


        //расстановка статусов
        public static void GiveStatuses(Polygon p1, Polygon p2)
        {
            //P1
            bool stat = true;
            // Counting starts with an entry unless First is an original corner already inside the
            // other polygon, in which case the first crossing met is an exit.
            if (p1.First.Entry && !p1.First.Intersect)
                stat = false;
            Vertex v = p1.First;
            do
            {
                if (v.Intersect)
                {
                    // Crossings alternate, so a ring starting outside reads entry, exit, entry,
                    // exit around its lap. Non-crossing vertices keep their SetPositions flags.
                    v.Entry = stat;
                    stat = !stat;
                }
                v = v.Next;
            } while (v != p1.First);

            //P2
            stat = true;
            if (p2.First.Entry && !p2.First.Intersect)
                stat = false;
            Vertex u = p2.First;
            do
            {
                if (u.Intersect)
                {
                    u.Entry = stat;
                    stat = !stat;
                }
                u = u.Next;
            } while (u != p2.First);
        }

        public static void GiveStatusesExt(Polygon p1, Polygon p2)
        {
            Vertex v = p1.First;
            do
            {
                if (v.Intersect)
                {
                    IntersectCases(v);
                    // IntersectCases may call RemoveIntersect on v, so the flag is read again
                    // before the twin is classified.
                    if (v.Intersect)
                    {
                        IntersectCases(v.Neighbour);
                        // A pair whose two copies end up with the same Entry value is passed to
                        // RemoveIntersect.
                        if (v.Neighbour != null && v.Entry == v.Neighbour.Entry)
                            v.RemoveIntersect();
                    }
                }
                v = v.Next;
            } while (v != p1.First);
        }

        /// <summary>
        /// Sets v1.Entry from whether its ring neighbours are crossings or inside the other
        /// polygon, and uses twin v2's neighbours when v1's own neighbours do not decide. Some
        /// combinations call RemoveIntersect and also set v2.Entry.
        /// </summary>
        private static void IntersectCases(Vertex v1)
        {
            Vertex v2 = v1.Neighbour;
            // Both of v1's neighbours are crossings, so only v2's neighbours can decide.
            if (v1.Prev.Intersect && v1.Next.Intersect)
            {
                if (v2.Prev.Intersect && v2.Next.Intersect)
                {
                    v1.RemoveIntersect();
                    v1.Entry = true;
                    v2.Entry = true;
                }
                else if (v2.Prev.Intersect && !v2.Next.Entry)
                {
                    v1.Entry = true;
                }
                else if (v2.Prev.Intersect && v2.Next.Entry)
                {
                    v1.Entry = false;
                }
                else if (!v2.Prev.Entry && v2.Next.Intersect)
                {
                    v1.Entry = false;
                }
                else if (!v2.Prev.Entry && !v2.Next.Entry)
                {
                    // v2's neighbours both lie outside v1's polygon, so the other ring only
                    // touches v1's polygon here.
                    v1.RemoveIntersect();
                    v1.Entry = true;
                    v2.Entry = false;
                }
                else if (!v2.Prev.Entry && v2.Next.Entry)
                {
                    v1.Entry = false;
                }
                else if (v2.Prev.Entry && v2.Next.Intersect)
                {
                    v1.Entry = true;
                }
                else if (v2.Prev.Entry && !v2.Next.Entry)
                {
                    v1.Entry = true;
                }
                else if (v2.Prev.Entry && v2.Next.Entry)
                {
                    v1.RemoveIntersect();
                    v1.Entry = false;
                    v2.Entry = true;
                }
            }
            else
            {
                // Here v1's own neighbours decide where they differ: Prev outside and Next inside
                // make v1 an entry, and Prev inside and Next outside make it an exit.
                if (v1.Prev.Intersect && !v1.Next.Entry)
                {
                    v1.Entry = false;
                }
                else if (v1.Prev.Intersect && v1.Next.Entry)
                {
                    v1.Entry = true;
                }
                else if (!v1.Prev.Entry && v1.Next.Intersect)
                {
                    v1.Entry = true;
                }
                else if (!v1.Prev.Entry && !v1.Next.Entry)
                {
                    // Both neighbours are outside, so the twin's neighbours decide.
                    if (v2.Prev.Intersect && v2.Next.Intersect)
                    {
                        v1.RemoveIntersect();
                        v2.Entry = true;
                    }
                    else if (!v2.Prev.Intersect && !v2.Next.Intersect && v2.Prev.Entry == v2.Next.Entry)
                    {
                        v1.RemoveIntersect();
                    }
                    else if (v2.Prev.Entry && !v2.Next.Entry)
                    {
                        v1.Entry = true;
                    }
                    else
                    {
                        v1.Entry = false;
                    }
                }
                else if (!v1.Prev.Entry && v1.Next.Entry)
                {
                    v1.Entry = true;
                }
                else if (v1.Prev.Entry && v1.Next.Intersect)
                {
                    v1.Entry = false;
                }
                else if (v1.Prev.Entry && !v1.Next.Entry)
                {
                    v1.Entry = false;
                }
                else if (v1.Prev.Entry && v1.Next.Entry)
                {
                    // Both neighbours are inside, so again the twin's neighbours decide.
                    if (v2.Prev.Intersect && v2.Next.Intersect)
                    {
                        v1.RemoveIntersect();
                        v2.Entry = false;
                    }
                    else if (!v2.Prev.Intersect && !v2.Next.Intersect && v2.Prev.Entry == v2.Next.Entry)
                    {
                        v1.RemoveIntersect();
                    }
                    else if (v2.Prev.Entry && !v2.Next.Entry)
                    {
                        v1.Entry = true;
                    }
                    else
                    {
                        v1.Entry = false;
                    }
                }
            }
        }
    }
}
