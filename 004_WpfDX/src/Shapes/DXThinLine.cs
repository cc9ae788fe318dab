/*
 * Builds a one-pixel line as two vertices joined by a single line-list index pair. Every
 * constructor overload reduces its segment, point pair or coordinates to two Vector2 end points
 * and calls the Vector2 constructor. That constructor fills the vertices, putting the layer depth
 * in Z and the colour index in W, and records the axis-aligned bounds. The vertex getters expose
 * the array for upload and defer to DXShape when it is null. Unlike the quad shapes, this class
 * defines no rotation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SharpDX;

namespace WpfDX.Shapes
{
    public class DXThinLine : DXShape
    {
        ThinLineVertex[] vertices;
        public DXThinLine(int id, Geom.ThickSeg seg, int colorIdx, int layer = 0) :
            this(id, 0, seg, colorIdx, layer)
        {
        }
        /// <summary>
        /// Only the segment's two end points are used; the thickness of the ThickSeg does not reach
        /// the vertices.
        /// </summary>
        public DXThinLine(int id, int idx, Geom.ThickSeg seg, int colorIdx, int layer = 0) :
            this(id, idx, seg.Seg.P1.ToVector2(), seg.Seg.P2.ToVector2(), colorIdx, layer.ToDXLayer())
        {
        }
        public DXThinLine(int id, Geom.Seg seg, int colorIdx, int layer = 0) :
            this(id, 0, seg, colorIdx, layer)
        {
        }
        /// <summary>
        /// The end points go through ToVector2 without ToDXCoord, while the layer still passes
        /// through ToDXLayer.
        /// </summary>
        public DXThinLine(int id, int idx, Geom.Seg seg, int colorIdx, int layer = 0) :
            this(id, idx, seg.P1.ToVector2(), seg.P2.ToVector2(), colorIdx, layer.ToDXLayer())
        {
        }
        public DXThinLine(int id, Geom.Pnt start, Geom.Pnt end, int colorIdx, int layer = 0) :
            this(id, 0, start, end, colorIdx, layer)
        {
        }
        public DXThinLine(int id, int idx, Geom.Pnt start, Geom.Pnt end, int colorIdx, int layer = 0) :
            this(id, idx, start.ToVector2(), end.ToVector2(), colorIdx, layer.ToDXLayer())
        {
        }

        private RectangleF bounds = RectangleF.Empty;
        /// <summary>
        /// The end points are used exactly as given, with no check, so a zero-length line gives two
        /// equal vertices and bounds of zero size.
        /// </summary>
        public DXThinLine(int id, int idx, Vector2 start, Vector2 end, int colorIdx, float layer)
        {
            ID = id;
            IDX = idx;
            float[] u =
            {
                start.X, end.X
            };
            float[] v =
            {
                start.Y, end.Y
            };
            vertices = new ThinLineVertex[2];
            for (int i = 0; i < 2; i++)
            {
                vertices[i].Position.X =  u[i];
                vertices[i].Position.Y =  v[i];
                vertices[i].Position.Z =  layer;
                // The colour index is carried as a float in W, because ThinLineVertex has no
                // separate colour field.
                vertices[i].Position.W =  colorIdx;
            }
            // Indices 0 and 1 form one line segment.
            this.indices = new uint[] { 0, 1 };
            // Bounds come from the per-axis min and max, e.g. a start of (5,2) and an end of (1,8)
            // give left 1, bottom 2, width 4 and height 6.
            float left = Math.Min(start.X, end.X);
            float bottom = Math.Min(start.Y, end.Y);
            float right = Math.Max(start.X, end.X);
            float top = Math.Max(start.Y, end.Y);
            bounds = new RectangleF(left, bottom, right - left, top - bottom);
        }
        /// <summary>
        /// Convenience form that takes raw float coordinates.
        /// </summary>
        public DXThinLine(int id, int idx, float x1, float y1, float x2, float y2, int colorIdx, float layer) :
            this(id, idx, new Vector2(x1, y1), new Vector2(x2, y2), colorIdx, layer)
        {
        }
        public override byte[] GetVertices()
        {
            if (Object.ReferenceEquals(vertices, null))
            {
                return base.GetVertices();
            }
            List<byte> buf = new List<byte>();
            foreach (ThinLineVertex v in vertices)
            {
                buf.AddRange(VertexToBytes(v));
            }
            return buf.ToArray();
        }
        public override int GetVerticesSize()
        {
            if (Object.ReferenceEquals(vertices, null))
            {
                return base.GetVerticesSize();
            }
            // Two vertices of 16 bytes each give 32 bytes.
            return vertices.Length * Marshal.SizeOf(typeof(ThinLineVertex));
        }
        public override int GetVerticesCount()
        {
            if (Object.ReferenceEquals(vertices, null))
            {
                return base.GetVerticesCount();
            }
            return vertices.Length;
        }
        /// <summary>
        /// Returns the bounds from construction, whichever end point came first.
        /// </summary>
        public override RectangleF GetBounds()
        {
            if (Object.ReferenceEquals(vertices, null))
            {
                return base.GetBounds();
            }
            return bounds;
        }

    }
}
