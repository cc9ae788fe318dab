/*
 * Builds a strip as one quad of two triangles whose vertices carry unit corner coordinates in
 * OuterExtent and the widened size in InnerExtent, and keeps a pivot and an axis-aligned bounds
 * box. The constructor records the pivot at the middle of the left edge and widens the strip by
 * half its height on each side. It then spreads the vertices vertically by coef / 2 times the
 * height around the centre line. Rotate turns the vertices about that pivot and recomputes the
 * bounds from them.
 */
using System.Linq;

namespace WpfDX.Shapes
{
    public class DXRoundedRect : DXShape
    {
        private const float coef = 58;

        private RoundedRectVertex[] vertices;

        /// <summary>
        /// Pivot for Rotate(angle). It is not rotated itself, so every call turns about the same
        /// point.
        /// </summary>
        private SharpDX.Vector2 rotPoint = SharpDX.Vector2.Zero;
        private SharpDX.RectangleF bounds = SharpDX.RectangleF.Empty;

        public DXRoundedRect(int id, int idx, float x, float y, float width, float height, int colorIdx, float layer)
        {
            this.ID = id;
            this.IDX = idx;

            float[] coefs1 = { 0, 0, 1, 1 };
            float[] coefs2 = { -1, 1, 1, -1 };

            float[] sign1 = { 0, 0, 1, 1 };
            float[] sign2 = { 0, 1, 1, 0 };

            if (width < 0)
                throw new System.ArgumentException("Width is negative");

            if (height < 0)
                throw new System.ArgumentException("Height is negative");

            this.rotPoint = new SharpDX.Vector2(x, y + height / 2);

            // Worked example: x = 0, y = 0, width = 10 and height = 2 give pivot (0, 1), then x =
            // -1 and width = 12. Vertex X then runs from -1 to 11 and Y is 1 ± 58.
            x -= height / 2;
            width += height;

            vertices = new RoundedRectVertex[4];

            for (int i = 0; i < 4; i++)
            {
                vertices[i].Position.X = x + width * coefs1[i];
                vertices[i].Position.Y = y + height / 2 + coef / 2 * height * coefs2[i];
                vertices[i].Position.Z = layer;
                vertices[i].Position.W = colorIdx;
                // OuterExtent holds the corner coordinates (0,0), (0,1), (1,1), (1,0), matching
                // the triangles 1-2-0 and 3-0-2 below.
                vertices[i].OuterExtent.X = sign1[i];
                vertices[i].OuterExtent.Y = sign2[i];
                vertices[i].InnerExtent.X = width;
                vertices[i].InnerExtent.Y = height;
            }

            indices = new uint[] { 1, 2, 0, 3, 0, 2 };
            // Until the first Rotate, bounds are this widened rectangle, (-1, 0, 12, 2) in the
            // example. UpdateBounds later replaces them with the box around the vertices.
            bounds = new SharpDX.RectangleF(x, y, width, height);
        }

        public override void Rotate(float angle)
        {
            Rotate(angle, this.rotPoint);
        }

        /// <summary>
        /// Callers may pass any centre; the angle is in radians, as Matrix3x2.Rotation expects.
        /// </summary>
        public void Rotate(float angle, SharpDX.Vector2 center)
        {
            var transform = SharpDX.Matrix3x2.Rotation(angle, center);

            // use this when updating both vertex buffer and bounds parameter of the shape
            for (int i = 0; i < vertices.Length; ++i)
            {
                SharpDX.Vector2 transformed = SharpDX.Matrix3x2.TransformPoint(transform, vertices[i].Position.ToVector2());
                vertices[i].Position.X = transformed.X;
                vertices[i].Position.Y = transformed.Y;
            }

            UpdateBounds();
        }

        private void UpdateBounds()
        {
            if (object.ReferenceEquals(vertices, null))
                return;

            // Infinite starting values let the first vertex set all four limits.
            float max_x = float.NegativeInfinity;
            float min_x = float.PositiveInfinity;
            float max_y = float.NegativeInfinity;
            float min_y = float.PositiveInfinity;

            foreach (var vertex in vertices)
            {
                var pos = vertex.Position;

                max_x = System.Math.Max(max_x, pos.X);
                min_x = System.Math.Min(min_x, pos.X);
                max_y = System.Math.Max(max_y, pos.Y);
                min_y = System.Math.Min(min_y, pos.Y);
            }

            this.bounds = new SharpDX.RectangleF(min_x, min_y, max_x - min_x, max_y - min_y);
        }

        public override byte[] GetVertices()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVertices();

            var all = new System.Collections.Generic.List<byte>();
            foreach (RoundedRectVertex vertex in this.vertices)
            {
                all.AddRange(this.VertexToBytes(vertex));
            }

            return all.ToArray();
        }

        public override int GetVerticesSize()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesSize();

            return this.vertices.Length * System.Runtime.InteropServices.Marshal.SizeOf(typeof(RoundedRectVertex));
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
