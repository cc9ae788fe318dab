// Stands in for the Clipper 6 library's "ClipperLib" namespace (IntPoint, Clipper, ClipperOffset,
// PolyTree/PolyNode), which NuGet does not serve. Only the members 003_Framework's ClipperPour.cs
// calls are here; the clipping and offsetting are done by the Clipper2 package (Clipper2Lib).
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }

    public enum PolyType { ptSubject, ptClip }
    public enum ClipType { ctUnion, ctDifference }
    public enum PolyFillType { pftNonZero }
    public enum JoinType { jtRound }
    public enum EndType { etClosedPolygon }

    /// <summary>
    /// One contour of a result tree with the contours nested directly inside it.
    /// </summary>
    public class PolyNode
    {
        public List<IntPoint> Contour = new List<IntPoint>();
        public List<PolyNode> Childs = new List<PolyNode>();
        public bool IsHole { get; internal set; }

        public int ChildCount
        {
            get { return Childs.Count; }
        }

        internal void Fill(C2.PolyPath64 path)
        {
            for (int i = 0; i < path.Count; i++)
            {
                C2.PolyPath64 child = path.Child(i);
                PolyNode node = new PolyNode { IsHole = child.IsHole };
                node.Contour = Convert.ToIntPoints(child.Polygon);
                node.Fill(child);
                Childs.Add(node);
            }
        }
    }

    /// <summary>
    /// The root of a result tree; its Childs are the outermost contours.
    /// </summary>
    public class PolyTree : PolyNode
    {
        internal void Load(C2.PolyTree64 tree)
        {
            Childs.Clear();
            Fill(tree);
        }
    }

    public class Clipper
    {
        private readonly C2.Clipper64 _clipper = new C2.Clipper64();

        /// <summary>
        /// The closed argument is ignored: every path, subject or clip, is added as a closed
        /// polygon, whereas Clipper 6 keeps a subject added with closed false as an open path and
        /// returns a bool from AddPath.
        /// </summary>
        public void AddPath(List<IntPoint> path, PolyType polyType, bool closed)
        {
            if (polyType == PolyType.ptSubject)
                _clipper.AddSubject(Convert.ToPath64(path));
            else
                _clipper.AddClip(Convert.ToPath64(path));
        }

        public void AddPaths(List<List<IntPoint>> paths, PolyType polyType, bool closed)
        {
            foreach (List<IntPoint> path in paths)
                AddPath(path, polyType, closed);
        }

        /// <summary>
        /// solution is cleared and gets the result contours.
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            C2.Paths64 result = new C2.Paths64();
            // Both fill-type arguments are ignored and NonZero is always used, here and in the
            // PolyTree overload; Clipper 6 applies the fill types it is given.
            bool ok = _clipper.Execute(Convert.ToClipType(clipType), C2.FillRule.NonZero, result);
            solution.Clear();
            foreach (C2.Path64 path in result)
                solution.Add(Convert.ToIntPoints(path));
            return ok;
        }

        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            C2.PolyTree64 tree = new C2.PolyTree64();
            bool ok = _clipper.Execute(Convert.ToClipType(clipType), C2.FillRule.NonZero, tree);
            polytree.Load(tree);
            return ok;
        }

        public void Clear()
        {
            _clipper.Clear();
        }
    }

    public class ClipperOffset
    {
        private readonly C2.ClipperOffset _offset;

        public ClipperOffset(double miterLimit, double arcTolerance)
        {
            _offset = new C2.ClipperOffset(miterLimit, arcTolerance);
        }

        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            // joinType and endType are ignored: every path is offset with round joins as a closed
            // polygon.
            _offset.AddPath(Convert.ToPath64(path), C2.JoinType.Round, C2.EndType.Polygon);
        }

        public void Execute(ref PolyTree solution, double delta)
        {
            C2.PolyTree64 tree = new C2.PolyTree64();
            _offset.Execute(delta, tree);
            solution.Load(tree);
        }

        public void Clear()
        {
            _offset.Clear();
        }
    }

    internal static class Convert
    {
        internal static C2.Path64 ToPath64(List<IntPoint> path)
        {
            C2.Path64 result = new C2.Path64(path.Count);
            foreach (IntPoint pt in path)
                result.Add(new C2.Point64(pt.X, pt.Y));
            return result;
        }

        internal static List<IntPoint> ToIntPoints(C2.Path64 path)
        {
            List<IntPoint> result = new List<IntPoint>(path.Count);
            foreach (C2.Point64 pt in path)
                result.Add(new IntPoint(pt.X, pt.Y));
            return result;
        }

        internal static C2.ClipType ToClipType(ClipType clipType)
        {
            return clipType == ClipType.ctUnion ? C2.ClipType.Union : C2.ClipType.Difference;
        }
    }
}
