/*
 * Public entry points for polygon boolean operations, the convex hull and scaling about the
 * centroid. PolyBoolean dispatches on BooleanOp and assigns both out lists, with null for both on
 * an unknown value.
 */
using System.Collections.Generic;

namespace Geom.PolyBool
{
    public class PolygonBooleanOperations
    {
        public enum BooleanOp
        {
            Union,
            Intersect,
            Difference
        }

        public static void PolyBoolean(Poly a, Poly b, BooleanOp operation, out List<Poly> result, out List<Poly> contourList)
        {
            if (operation == BooleanOp.Union)
            {
                result = PolyUnion.Union(a, b, out contourList);
            }
            else if (operation == BooleanOp.Intersect)
            {
                result = PolyIntersect.Intersect(a, b);
                contourList = new List<Poly>();//в факте для пересечения эта операция не нужна
            }
            else if (operation == BooleanOp.Difference)
            {
                result = PolyDiff.Difference(a, b, out contourList);
            }
            else
            {
                result = null;
                contourList = null;
            }
        }

        public static Poly ConvexHull(Poly p)
        {
            // global:: is required because inside this class the name ConvexHull resolves to this
            // method, not to the ConvexHull class.
            return global::Geom.PolyBool.ConvexHull.convexHull(p);
        }

        public static Poly ScaleInplace(Poly p, double factor)
        {
            // Each scaling wrapper converts to a linked ring, scales it about its centroid and
            // returns a new closed Poly.
            Polygon tmp = new Polygon(p);
            tmp.ScaleInplace(factor);
            return tmp.ToPoly();
        }

        public static Poly ScaleInplace(Poly p, double factorX, double factorY)
        {
            Polygon tmp = new Polygon(p);
            tmp.ScaleInplace(factorX, factorY);
            return tmp.ToPoly();
        }

        public static Poly ScaleByInplace(Poly p, int delta)
        {
            Polygon tmp = new Polygon(p);
            tmp.ScaleByInplace(delta);
            return tmp.ToPoly();
        }
    }
}
