/*
 * Turns a rectangle into a single quad of four vertices drawn as two triangles, so that the grid
 * can be drawn across it. Each vertex carries its layer depth, the colour and fill colour indices,
 * its offset from the (x,y) corner and the grid spacing. The Geom.Rct constructor converts
 * everything with ToDXCoord and ToDXLayer, then hands off to the float constructor, which builds
 * the vertices, the indices and the bounds once. Rotate moves the positions in place. The vertex
 * getters expose the array for upload and defer to DXShape when the array is null.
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
    public class DXPointGrid : DXShape
    {
        private PointGridVertex[] vertices;

        public DXPointGrid(int id, Geom.Rct rect, int gridSize, int colorIdx, int fillColorIdx, int layer = 0) :
            this(id, 0, rect, gridSize, colorIdx, fillColorIdx, layer)
        {
        }

        /// <summary>
        /// gridSize is converted with ToDXCoord, the same conversion as the coordinates, so the
        /// spacing and the positions share units.
        /// </summary>
        public DXPointGrid(int id, int idx, Geom.Rct rect, int gridSize, int colorIdx, int fillColorIdx, int layer = 0) :
            this(id, idx, rect.Left.ToDXCoord(), rect.Bottom.ToDXCoord(),
                 rect.Width.ToDXCoord(), rect.Height.ToDXCoord(), gridSize.ToDXCoord(),
                 colorIdx, fillColorIdx, layer.ToDXLayer())
        {
        }
        private RectangleF bounds = RectangleF.Empty;

        public DXPointGrid(int id, int idx, float x, float y, float width, float height,
            float gridSize, int colorIdx, int fillColorIdx, float layer)
        {
            ID = id;
            IDX = idx;
            // u and v choose the corner of each vertex: 0 is (x,y), 1 is the top-left, 2 the
            // top-right and 3 the bottom-right.
            float[] u = new float[] { 0.0f, 0.0f, 1.0f, 1.0f };
            float[] v = new float[] { 0.0f, 1.0f, 1.0f, 0.0f };
            // tx and ty repeat the corner pattern, so OuterExtent becomes the offset from (x,y):
            // vertex 2 gets (width, height) and vertex 0 gets (0,0).
            float[] tx = new float[] { 0.0f, 0.0f, 1.0f, 1.0f };
            float[] ty = new float[] { 0.0f, 1.0f, 1.0f, 0.0f };
            // Zero sizes are accepted; a negative size throws after ID and IDX have already been
            // set.
            if (width < 0) throw new ArgumentException("Width is negative");
            if (height < 0) throw new ArgumentException("Height is negative");

            vertices = new PointGridVertex[4];
            for (int i = 0; i < 4; i++)
            {
                vertices[i].Position.X = x + width * u[i];
                vertices[i].Position.Y = y + height * v[i];
                vertices[i].Position.Z = layer;
                // W is fixed at 1 here, unlike DXRect, which puts the border thickness in W.
                vertices[i].Position.W = 1;
                vertices[i].Colors.X = colorIdx;
                vertices[i].Colors.Y = fillColorIdx;
                vertices[i].OuterExtent.X = tx[i] * width;
                vertices[i].OuterExtent.Y = ty[i] * height;
                // The same spacing is used on both axes.
                vertices[i].GridSize.X = gridSize;
                vertices[i].GridSize.Y = gridSize;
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
            // Only X and Y are rewritten; the layer, W, the extents and the stored bounds keep
            // their values from construction.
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
            foreach (PointGridVertex v in vertices)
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
            // Uses the marshalled size of RectVertex, which has the same 40-byte four-field layout
            // as PointGridVertex, so 4 vertices give 160 bytes.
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
        /// <summary>
        /// Returns the axis-aligned rectangle recorded at construction.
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
