/*
 * Draws a thick segment as a rounded rectangle. The base lays out a horizontal strip of the
 * segment's length centred on the start point's Y, and the constructor then rotates it about the
 * start point by the segment's angle.
 */
namespace WpfDX.Shapes
{
    public class DXLine : DXRoundedRect
    {
        public DXLine(int id, Geom.ThickSeg seg, int colorIdx, int layer = 0)
            : this(id, 0, seg, colorIdx, layer)
        { }

        /// <summary>
        /// The ThickSeg radius is doubled to get the full line width.
        /// </summary>
        public DXLine(int id, int idx, Geom.ThickSeg seg, int colorIdx, int layer = 0)
            : this(id, idx, seg.Seg, 2 * seg.Radius, colorIdx, layer)
        { }

        public DXLine(int id, Geom.Seg seg, int lineWidth, int colorIdx, int layer = 0)
            : this(id, 0, seg, lineWidth, colorIdx, layer)
        { }

        public DXLine(int id, int idx, Geom.Seg seg, int lineWidth, int colorIdx, int layer = 0)
            : this(id, idx, seg.P1.ToVector2(), seg.P2.ToVector2(), lineWidth.ToDXCoord(), colorIdx, layer.ToDXLayer())
        { }

        public DXLine(int id, Geom.Pnt start, Geom.Pnt end, int lineWidth, int colorIdx, int layer = 0)
            : this(id, 0, start, end, lineWidth, colorIdx, layer)
        { }

        public DXLine(int id, int idx, Geom.Pnt start, Geom.Pnt end, int lineWidth, int colorIdx, int layer = 0)
            : this(id, idx, start.ToVector2(), end.ToVector2(), lineWidth.ToDXCoord(), colorIdx, layer.ToDXLayer())
        { }

        public DXLine(int id, int idx, SharpDX.Vector2 start, SharpDX.Vector2 end, float lineWidth, int colorIdx, float layer)
            : base(id, idx, start.X, start.Y - lineWidth / 2, SharpDX.Vector2.Distance(start, end), lineWidth, colorIdx, layer)
        {
            // For start (0, 0) and end (3, 4), the strip is 5 long and turns by Atan2(4, 3), about
            // 0.93 radians, which carries the point 5 units along the strip to (3, 4).
            Rotate((float)System.Math.Atan2(end.Y - start.Y, end.X - start.X));
        }

        public DXLine(int id, int idx, float x1, float y1, float x2, float y2, float lineWidth, int colorIdx, float layer)
            : this(id, idx, new SharpDX.Vector2(x1, y1), new SharpDX.Vector2(x2, y2), lineWidth, colorIdx, layer)
        { }
    }
}
