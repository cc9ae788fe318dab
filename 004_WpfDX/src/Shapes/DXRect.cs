/*
 * Turns a rectangle into one quad of four vertices drawn as two triangles. Each vertex carries its
 * layer depth, the colour and fill colour indices, a ±1 corner sign and the full outer size, and W
 * holds the border thickness. The Geom.Rct constructor converts the values with ToDXCoord and
 * feeds the float constructor, which builds the vertices, the indices and the bounds once. Rotate
 * moves the positions in place. GetVertices, GetVerticesSize and GetVerticesCount expose the array
 * for upload and fall back to DXShape when it is null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using SharpDX;
using System.Runtime.InteropServices;
using System.Collections.Generic;


namespace WpfDX.Shapes
{
    public class DXRect : DXShape
    {
        private RectVertex[] vertices;

        public DXRect(int id, Geom.Rct rect, int lineWidth, int colorIdx, int fillColorIdx, int layer = 0) :
            this(id, 0, rect, lineWidth, colorIdx, fillColorIdx, layer)
        {
        }

        /// <summary>
        /// The inner size takes the line width off both sides, e.g. a width of 100 with a lineWidth
        /// of 5 gives 90, before conversion.
        /// </summary>
        public DXRect(int id, int idx, Geom.Rct rect, int lineWidth, int colorIdx, int fillColorIdx, int layer = 0) :
            this(id, idx, rect.Left.ToDXCoord(), rect.Bottom.ToDXCoord(),
                 rect.Width.ToDXCoord(), rect.Height.ToDXCoord(),
                 (rect.Width - 2 * lineWidth).ToDXCoord(), (rect.Height - 2 * lineWidth).ToDXCoord(),
                 colorIdx, fillColorIdx, layer.ToDXLayer())
        {
        }
        private RectangleF bounds = RectangleF.Empty;

        public DXRect(int id, int idx, float x, float y, float width, float height,
            float innerWidth, float innerHeight, int colorIdx, int fillColorIdx, float layer)
        {
            ID = id;
            IDX = idx;
            // u and v choose the corner of each vertex: 0 is (x,y), 1 is the top-left, 2 the
            // top-right and 3 the bottom-right.
            float[] u = new float[] { 0.0f, 0.0f, 1.0f, 1.0f };
            float[] v = new float[] { 0.0f, 1.0f, 1.0f, 0.0f };
            // tx and ty give each corner's sign about the centre, -1 or 1 on each axis.
            float[] tx = new float[] { -1.0f, -1.0f, 1.0f, 1.0f };
            float[] ty = new float[] { -1.0f, 1.0f, 1.0f, -1.0f };
            // Zero sizes are accepted; a negative size throws after ID and IDX have already been
            // set.
            if (width < 0) throw new ArgumentException("Width is negative");
            if (height < 0) throw new ArgumentException("Height is negative");

            vertices = new RectVertex[4];
            for (int i = 0; i < 4; i++)
            {
                vertices[i].Position.X = x + width * u[i];
                vertices[i].Position.Y = y + height * v[i];
                vertices[i].Position.Z = layer;
                // W holds outer width minus inner width, the border of both sides together; the
                // difference in height is not stored.
                vertices[i].Position.W = (width - innerWidth);
                vertices[i].Colors.X = colorIdx;
                vertices[i].Colors.Y = fillColorIdx;
                vertices[i].OuterExtent.X = tx[i];
                vertices[i].OuterExtent.Y = ty[i];
                // InnerExtent holds the full outer size, not the inner size that was passed in.
                vertices[i].InnerExtent.X = width;
                vertices[i].InnerExtent.Y = height;
            }
            // Triangles (1,2,0) and (3,0,2) share the diagonal from vertex 0 to vertex 2 and cover
            // the quad once.
            indices = new uint[] { 1, 2, 0, 3, 0, 2 };
            bounds = new RectangleF(x, y, width, height);
        }
        public override void Rotate(float angle)
        {
            // The pivot is vertex 0, which a rotation about itself leaves in place, so repeated
            // calls all turn about the original (x,y) corner.
            Rotate(angle, vertices[0].Position.ToVector2());
        }
        private void Rotate(float angle, Vector2 center)
        {
            // Only X and Y are rewritten; the layer, W, the extents, the colours and the stored
            // bounds keep their values from construction.
            Matrix3x2 m = Matrix3x2.Rotation(angle, center);
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector2 v = Matrix3x2.TransformPoint(m, vertices[i].Position.ToVector2());
                vertices[i].Position.X = v.X;
                vertices[i].Position.Y = v.Y;
            }
        }

        public override byte[] GetVertices()
        {
            if (Object.ReferenceEquals(vertices, null))
            {
                return base.GetVertices();
            }
            // Vertices are written in array order so that the index values address the right
            // bytes.
            List<byte> buf = new List<byte>();
            foreach (RectVertex v in vertices)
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
            // Four RectVertex entries of 40 bytes each give 160 bytes.
            return vertices.Length * Marshal.SizeOf(typeof(RectVertex));
        }
        public override int GetVerticesCount()
        {
            if (Object.ReferenceEquals(vertices, null))
            {
                return base.GetVerticesCount();
            }
            return vertices.Length;
        }
        public override RectangleF GetBounds()
        {
            if (Object.ReferenceEquals(vertices, null))
            {
                return base.GetBounds();
            }
            // Returns the axis-aligned rectangle recorded at construction.
            return bounds;
        }

    }

}
