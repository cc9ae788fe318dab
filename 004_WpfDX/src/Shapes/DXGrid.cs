/*
 * Builds one rectangle as a quad of four vertices and two triangles. Each vertex also carries a
 * line and a fill colour index, its offset from the first corner, and the grid spacing in both
 * axes. The int constructors convert coordinates with ToDXCoord and the layer with ToDXLayer
 * before the float constructor fills the vertices. Rotate turns the quad about its first corner,
 * while GetBounds keeps returning the rectangle recorded at construction.
 */
using System.Linq;

namespace WpfDX.Shapes
{
    public class DXGrid : DXShape
    {
        private GridVertex[] vertices;

        public DXGrid(int id, Geom.Rct rect, int gridSize, int colorIdx, int fillColorIdx, int layer = 0)
            : this(id, 0, rect, gridSize, colorIdx, fillColorIdx, layer)
        { }

        /// <summary>
        /// Uses rect.Left and rect.Bottom as the first corner.
        /// </summary>
        public DXGrid(int id, int idx, Geom.Rct rect, int gridSize, int colorIdx, int fillColorIdx, int layer = 0)
            : this(id, idx, rect.Left.ToDXCoord(), rect.Bottom.ToDXCoord(), rect.Width.ToDXCoord(), rect.Height.ToDXCoord(), gridSize.ToDXCoord(), colorIdx, fillColorIdx, layer.ToDXLayer())
        { }

        private readonly SharpDX.RectangleF bounds = SharpDX.RectangleF.Empty;

        public DXGrid(int id, int idx, float x, float y, float width, float height, float gridSize, int colorIdx, int fillColorIdx, float layer)
        {
            this.ID = id;
            this.IDX = idx;

            // Corners go (x, y), (x, y + height), (x + width, y + height), (x + width, y), and the
            // triangles 1-2-0 and 3-0-2 cover them.
            float[] coefs1 = { 0, 0, 1, 1 };
            float[] coefs2 = { 0, 1, 1, 0 };

            float[] sign1 = { 0, 0, 1, 1 };
            float[] sign2 = { 0, 1, 1, 0 };

            if (width < 0)
                throw new System.ArgumentException("Width is negative");

            if (height < 0)
                throw new System.ArgumentException("Height is negative");

            vertices = new GridVertex[4];

            for (int i = 0; i < 4; i++)
            {
                vertices[i].Position.X = x + width * coefs1[i];
                vertices[i].Position.Y = y + height * coefs2[i];
                vertices[i].Position.Z = layer;
                vertices[i].Position.W = 1;
                vertices[i].Colors.X = colorIdx;
                vertices[i].Colors.Y = fillColorIdx;
                // OuterExtent is the corner's offset from corner 0, so width 4 and height 3 give
                // (0,0), (0,3), (4,3) and (4,0).
                vertices[i].OuterExtent.X = sign1[i] * width;
                vertices[i].OuterExtent.Y = sign2[i] * height;
                vertices[i].GridSize.X = gridSize;
                vertices[i].GridSize.Y = gridSize;
            }

            indices = new uint[] { 1, 2, 0, 3, 0, 2 };
            bounds = new SharpDX.RectangleF(x, y, width, height);
        }

        public override void Rotate(float angle)
        {
            // Corner 0 is the pivot, so it stays put and repeated calls all turn about the same
            // point.
            Rotate(angle, vertices[0].Position.ToVector2());
        }

        private void Rotate(float angle, SharpDX.Vector2 center)
        {
            // Only X and Y change; Z, the colours, the extents and the stored bounds are left as
            // they were.
            var transform = SharpDX.Matrix3x2.Rotation(angle, center);

            for (int i = 0; i < vertices.Length; ++i)
            {
                SharpDX.Vector2 transformed = SharpDX.Matrix3x2.TransformPoint(transform, vertices[i].Position.ToVector2());
                vertices[i].Position.X = transformed.X;
                vertices[i].Position.Y = transformed.Y;
            }
        }

        public override byte[] GetVertices()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVertices();

            var all = new System.Collections.Generic.List<byte>();
            foreach (GridVertex vertex in this.vertices)
            {
                all.AddRange(this.VertexToBytes(vertex));
            }

            return all.ToArray();
        }

        public override int GetVerticesSize()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesSize();

            return this.vertices.Length * System.Runtime.InteropServices.Marshal.SizeOf(typeof(RectVertex));
        }

        public override int GetVerticesCount()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesCount();

            return this.vertices.Length;
        }

        public override SharpDX.RectangleF GetBounds()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetBounds();

            return this.bounds;
        }
    }
}
