/*
 * Holds a polygon as a circular doubly linked ring of Vertex objects reached through First, with
 * the ring edits, geometry and transforms the boolean operations use. InsertBetween and
 * InsertAfter splice crossing vertices into an edge in order of their alpha. FindNextVertex skips
 * those spliced vertices, so edges between original corners can still be walked. Every scale runs
 * about the centroid, which is truncated to integers.
 */
using System;

namespace Geom.PolyBool
{
    class Polygon
    {
        public Vertex First { get; private set; }
        /// <summary>
        /// Returns a value in [100, 200): 1e6 and 2e6 times 0.0001 give 100 and 200, and
        /// Random.Next excludes the upper bound.
        /// </summary>
        private int RandomPerturbation
        {
            get
            {
                Random r = new Random();
                return r.Next((int)(1e6*PerturbationCoef), (int)(2e6*PerturbationCoef));
            }
        }

        private static readonly double PerturbationCoef = 0.0001;

        public Polygon() { }

        public Polygon(Polygon p)
        {
            // Copies by following Next until null or back at First, so both an unclosed chain
            // and a closed ring of vertices are copied.
            First = new Vertex(p.First);
            Vertex v = First;
            Vertex pV = p.First.Next;
            while (pV != null && pV != p.First)
            {
                v.Next = new Vertex(pV);
                v.Next.Prev = v;
                pV = pV.Next;
                v = v.Next;
            }
            if (pV == p.First)
            {
                v.Next = First;
                First.Prev = v;
            }
        }

        public Polygon(Poly p)
        {
            First = new Vertex(p.Pnts[0]);
            First.isVertex = true;
            Vertex prev = First;
            foreach (Pnt pP in p)
            {
                if (prev.Point != pP)
                {
                    prev.Next = new Vertex(pP, null, prev);
                    prev.Next.isVertex = true;
                    prev = prev.Next;
                }
            }
            prev.Next = First;
            First.Prev = prev;
            // Unlinks the last vertex kept. For a Poly whose final point repeats the first, this
            // removes the closing duplicate, and First.Prev then points at the real last corner.
            Delete(prev);
        }

        public Vertex Insert(Vertex v)
        {
            if (First == null)
            {
                First = new Vertex(v.Point);
                First.Next = First.Prev = First;
                return First;
            }
            // Appends a new vertex holding only v's point just before First, which is the end of
            // the ring; v's flags and links are not carried over.
            First.Prev = First.Prev.Next = new Vertex(v.Point, First, First.Prev);
            return First.Prev;
        }

        public Vertex InsertAfter(Vertex a, Pnt p, double alpha)
        {
            if (a.Next == null)
            {
                a.Next = new Vertex(p, null, a, alpha, true);
            }
            else
            {
                // An equal alpha means the crossing already sits at a, so a is flagged instead of
                // adding a duplicate.
                if (alpha == a.Alpha)
                {
                    a.Intersect = true;
                    return a;
                }

                Vertex next = a.Next;
                a.Next = new Vertex(p, next, a, alpha, true);
                next.Prev = a.Next;
            }
            return a.Next;
        }

        public Vertex InsertBetween(Vertex a, Vertex b, double alpha)
        {
            if (alpha == 0)
            {
                a.Intersect = true;
                a.Entry = true;
                return a;
            }
            if (alpha == 1)
            {
                b.Intersect = true;
                b.Entry = true;
                return b;
            }


            // Finds the first crossing already on this edge with a larger alpha, so the new vertex
            // goes before it and the vertices between a and b stay sorted by alpha.
            Vertex v = a.Next;
            while (v != b)
            {
                if (v.Alpha > alpha)
                    break;
                v = v.Next;
            }
            // Coordinates are truncated to int: a=(0,0), b=(10,5) and alpha 0.35 give (3,1).
            return InsertAfter(v.Prev, new Pnt(a.X + (int)(alpha * (b.X - a.X)), a.Y + (int)(alpha * (b.Y - a.Y))), alpha);
        }

        public Vertex FindFirstNotVisitedIntersection()
        {
            Vertex v = First;
            // Returns First itself when it qualifies, and null when a full lap finds no unvisited
            // crossing.
            while (!v.Intersect || v.Visited)
            {
                v = v.Next;
                if (v == First)
                    return null;
            }
            return v;
        }

        public Poly ToPoly()
        {
            Poly res = new Poly();
            Vertex v = First;
            do
            {
                
                res.Add(new PolyPnt(v.Point));
                v = v.Next;
            } while (v != First);
            res.Closed = true;

            return res;
        }

        public Vertex FindNextVertex(Vertex v)
        {
            v = v.Next;
            // Spliced crossings have isVertex false, so this lands on the next original corner;
            // the ring needs at least one such corner for the loop to end.
            while (!v.isVertex)
                v = v.Next;

            return v;
        }

        public void Reverse()
        {
            if (First == null)
                return;
            Vertex v = First;
            bool cycle = true;
            // cycle lets the loop start while v is First. After the swap, v.Prev holds the old
            // Next, so the walk advances in the original order until it returns to First.
            while (cycle || v != First)
            {
                cycle = false;
                Vertex tmp = v.Next;
                v.Next = v.Prev;
                v.Prev = tmp;
                v = v.Prev;
            }
        }

        public void Perturb()
        {
            Vertex v = First;
            if (v == null)
                return;
            do
            {
                v.Point = v.Point + new Pnt(RandomPerturbation, RandomPerturbation);
                v = v.Next;
            } while (v != First);
        }

        public void PerturbByScale()
        {
            // Scales by 1.0001 about the centroid: a vertex 1000 units from it moves about 0.1
            // units outward.
            ScaleInplace(1.0 + PerturbationCoef);
        }

        public bool InPoly(Polygon P)
        {
            Vertex a = First;
            do
            {
                // Reads only the Entry flags set earlier by PolygonClipping.SetPositions, so true
                // means every vertex was marked inside; P is not read.
                if (!a.Entry)
                    return false;
                a = a.Next;
            } while (a != First);
            return true;
        }

        public bool InPolyStd(Polygon P)
        {
            Vertex a = First;
            do
            {
                if (!a.InPoly(P))
                    return false;
                a = a.Next;
            } while (a != First);
            return true;
        }

        public double Area()
        {
            Vertex v = First;
            double area = 0;
            do
            {
                // Shoelace term. For the square (0,0),(2,0),(2,2),(0,2) the terms are 0, 4, 4, 0,
                // giving area 4, which is positive for this counter-clockwise order.
                area += (double)v.X * (double)v.Next.Y - (double)v.Next.X * (double)v.Y;
                v = v.Next;
            } while (v != First);
            return area / 2;
        }

        public Pnt Centroid()
        {
            if (First == null)
                return null;
            double cx = 0, cy = 0, areaTmp;
            Vertex v = First;
            double area = Area();
            do
            {
                areaTmp = (double)v.X * (double)v.Next.Y - (double)v.Next.X * (double)v.Y;
                cx += (v.X + v.Next.X) * areaTmp;
                cy += (v.Y + v.Next.Y) * areaTmp;
                v = v.Next;
            } while (v != First);

            // Dividing by six times the signed area cancels the sign, so either orientation works;
            // the result is truncated to int.
            cx /= (6 * area);
            cy /= (6 * area);
            return new Pnt((int)cx, (int)cy);
        }

        public void Translate(Pnt delta)
        {
            Vertex v = First;
            do
            {
                v.Point = v.Point + delta;
                v = v.Next;
            } while (v != First);
        }

        public void Scale(double factor)
        {
            Vertex v = First;
            do
            {
                v.Point = v.Point * factor;
                v = v.Next;
            } while (v != First);
        }

        public void Scale(double factorX, double factorY)
        {
            Vertex v = First;
            do
            {
                v.Point.Scale(factorX, factorY);
                v = v.Next;
            } while (v != First);
        }

        public void ScaleInplace(double factor)
        {
            Pnt OriginalCentroid = Centroid();
            Translate(-OriginalCentroid);
            Scale(factor);
            Translate(OriginalCentroid);
        }

        public void ScaleInplace(double factorX, double factorY)
        {
            Pnt OriginalCentroid = Centroid();
            Translate(-OriginalCentroid);
            Scale(factorX, factorY);
            Translate(OriginalCentroid);
        }

        public void ScaleByInplace(int delta)
        {
            Pnt OriginalCentroid = Centroid();
            // factor = 1 + delta / distance moves First about delta units away from the centroid:
            // distance 50 and delta 10 give factor 1.2.
            double distance = OriginalCentroid.Distance(First.Point);
            double factor = 1 + delta / distance;
            Translate(-OriginalCentroid);
            Scale(factor);
            Translate(OriginalCentroid);
        }


        public static void Delete(Vertex v)
        {
            if (v != null)
            {
                if (v.Prev != null && v.Prev.Next != null)
                    v.Prev.Next = v.Next;
                if (v.Next != null && v.Next.Prev != null)
                    v.Next.Prev = v.Prev;
            }
        }

        public static void LinkIntersectionPoints(Vertex a, Vertex b)
        {
            // Each crossing exists once in each ring, and the Neighbour links let traversal cross
            // between rings. GiveStatuses later replaces these Entry values.
            a.Neighbour = b;
            b.Neighbour = a;
            a.Entry = true;
            b.Entry = true;
        }

        public static bool IntersectSegs(Vertex P1, Vertex P2, Vertex Q1, Vertex Q2, out double alphaP, out double alphaQ)
        {
            bool result = false;
            // Zero for parallel or collinear segments, which are reported as not intersecting,
            // with both alphas set to 0.
            double denominator = ((double)(Q2.Y - Q1.Y) * (double)(P2.X - P1.X) - (double)(Q2.X - Q1.X) * (double)(P2.Y - P1.Y));

            if (denominator == 0)
            {
                alphaP = 0;
                alphaQ = 0;
                return false;
            }

            double tmpA = (double)(Q2.X - Q1.X) * (double)(P1.Y - Q1.Y) - (double)(Q2.Y - Q1.Y) * (double)(P1.X - Q1.X);
            double tmpB = (double)(P2.X - P1.X) * (double)(P1.Y - Q1.Y) - (double)(P2.Y - P1.Y) * (double)(P1.X - Q1.X);

            alphaP = (tmpA / denominator);
            alphaQ = (tmpB / denominator);
            // alphaP and alphaQ are positions along P1→P2 and Q1→Q2, and both ends count. P
            // (0,0)-(10,0) and Q (5,-5)-(5,5) give denominator 100 and both alphas 0.5.
            if (alphaP >= 0 && alphaP <= 1 && alphaQ >= 0 && alphaQ <= 1)
                result = true;
            return result;
        }
    }
}
