/*
 * Turns a pour outline and a set of clearance shapes into nested fill and erase polygons with the
 * Clipper library. The clearance paths are merged by a union and subtracted from the outline, and
 * the resulting tree is converted back into PcbPoly objects. OffsetPoly separately grows or
 * shrinks a single polygon with rounded corners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Geom;

namespace Framework.CadObject
{
    public class ClipperPour
    {
        /// <summary>
        /// Recursive and depth first. Holes become PourErase children of the enclosing polygon.
        /// Outlines become PourFill and are added as children of their parent, or go into fillList
        /// at the top level, so fillList gets only the outermost fills with everything else hanging
        /// beneath them.
        /// </summary>
        private static void AddChildNodes(PcbPoly parentPoly, List<PolyNode> nodeList, List<PcbPoly> fillList)
        {
            foreach (PolyNode node in nodeList)
            {
                PcbPoly childPoly = ClipperPathToPoly(node.Contour);

                if (node.IsHole)
                {
                    childPoly.Type = PcbPolyType.PourErase;
                    if (parentPoly != null)
                        parentPoly.AddChild(childPoly);
                }
                else
                {
                    childPoly.Type = PcbPolyType.PourFill;
                    if (parentPoly != null)
                        parentPoly.AddChild(childPoly);
                    else
                        fillList.Add(childPoly);
                }
                if (node.ChildCount > 0)
                    AddChildNodes(childPoly, node.Childs, fillList);
            }
        }
        public static bool GeneratePour(Poly clipPoly, List<Shape> holeList, List<PcbPoly> outFillList)
        {
            Clipper clipper = new Clipper();

            foreach (Shape shape in holeList)
            {
                Poly poly = shape.GetPath();
                // Flips the point order of each clearance path before it is added to the union.
                poly.Reverse();
                List<IntPoint> lp = PolyToClipperPath(poly);
                clipper.AddPath(lp, PolyType.ptSubject, true);
            }

            // generate pour erase apertures first
            List<List<IntPoint>> apertureLists = new List<List<IntPoint>>();
            // A non-zero union merges overlapping clearances into single aperture paths before
            // they are cut from the outline.
            clipper.Execute(ClipType.ctUnion, apertureLists, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            // Clearing drops the clearance subjects so the difference below sees only the outline
            // and the merged apertures.
            clipper.Clear();

            List<IntPoint> lp2 = PolyToClipperPath(clipPoly);
            clipper.AddPath(lp2, PolyType.ptSubject, true);
            clipper.AddPaths(apertureLists, PolyType.ptClip, true);

            PolyTree polyTree = new PolyTree();
            // Returns true only when the difference succeeds and leaves at least one polygon.
            // outFillList is appended to and never cleared.
            if (clipper.Execute(ClipType.ctDifference, polyTree, PolyFillType.pftNonZero, PolyFillType.pftNonZero))
            {
                if (polyTree.Childs.Count > 0)
                {
                    AddChildNodes(null, polyTree.Childs, outFillList);
                    return true;
                }
            }
            return false;
        }

        private static List<IntPoint> PolyToClipperPath(Poly poly)
        {
            List<IntPoint> path = new List<IntPoint>(poly.Count);

            for (int i = 0; i < poly.Count; i++)
            {
                PolyPnt polyPnt = poly[i];
                path.Add(new IntPoint(polyPnt.X, polyPnt.Y));
            }
            return path;
        }
        private static PcbPoly ClipperPathToPoly(List<IntPoint> path)
        {
            Poly poly = new Poly(path.Count);

            for (int i = 0; i < path.Count; i++)
            {
                IntPoint intPoint = path[i];
                poly.Add(new PolyPnt((int)intPoint.X, (int)intPoint.Y));
            }
            poly.Closed = true;

            return new PcbPoly { LocalCorners = poly };
        }
        public static Poly OffsetPoly(Poly p, int offset)
        {
            PolyTree polyTree = new PolyTree();

            // Sets miter limit 2 and arc tolerance 0.25. With round joins, the arc tolerance sets
            // how closely offset corners follow a true arc.
            ClipperOffset co = new ClipperOffset(2, 0.25);
            co.AddPath(PolyToClipperPath(p), JoinType.jtRound, EndType.etClosedPolygon);
            co.Execute(ref polyTree, offset);
            co.Clear();
            // Exactly one outer polygon is required, and only its outer contour is returned, so
            // any hole under it is dropped. An offset that splits the shape in two or makes it
            // vanish gives null.
            if (polyTree.ChildCount == 1)
            {
                Poly polyPath = ClipperPathToPoly(polyTree.Childs[0].Contour).Corners;
                return polyPath;
            }
            else
                return null;
        }

    }
}
