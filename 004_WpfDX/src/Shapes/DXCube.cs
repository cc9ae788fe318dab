/*
 * Builds an axis-aligned box as eight corner vertices and 36 indices, two triangles per face, and
 * serves them as a byte buffer with its size and vertex count. The int constructors convert every
 * value with ToDXCoord before the float constructor lays out the corners. Negative sizes throw
 * ArgumentException.
 */
namespace WpfDX.Shapes
{
    public class DXCube : DXShape
    {
        private CubeVertex[] vertices;

        /// <summary>
        /// Centres the box on the origin in X and Y, with integer halving, so a width of 5 starts
        /// at -2. It spans Z from -tickness to 0.
        /// </summary>
        public DXCube(int id, Geom.Rct bounds, int tickness, int colorIdx)
            : this(id, -bounds.Width / 2, -bounds.Height / 2, -tickness, bounds.Width, bounds.Height, tickness, colorIdx)
        { }

        public DXCube(int id, int x, int y, int z, int width, int length, int height, int colorIdx)
            : this(id, 0, x.ToDXCoord(), y.ToDXCoord(), z.ToDXCoord(), width.ToDXCoord(), length.ToDXCoord(), height.ToDXCoord(), colorIdx)
        { }

        public DXCube(int id, int idx, float x, float y, float z, float width, float length, float height, int colorIdx)
        {
            this.ID = id;
            this.IDX = idx;

            // Corner i takes bit 0 of i for X, bit 1 for Y and bit 2 for Z. For example, corner 5
            // (binary 101) sits at (x + width, y, z + height).
            float[] coefs1 = { 0, 1, 0, 1, 0, 1, 0, 1 };
            float[] coefs2 = { 0, 0, 1, 1, 0, 0, 1, 1 };
            float[] coefs3 = { 0, 0, 0, 0, 1, 1, 1, 1 };

            if (width < 0 || length < 0 || height < 0)
                throw new System.ArgumentException("One of the sizes is negative");

            vertices = new CubeVertex[8];

            for (int i = 0; i < 8; i++)
            {
                vertices[i].Position.X = x + width * coefs1[i];
                vertices[i].Position.Y = y + length * coefs2[i];
                vertices[i].Position.Z = z + height * coefs3[i];
                vertices[i].Position.W = colorIdx;
            }

            // Each pair of triangles covers one face: 0-2-4-6 is the low-X face, 1-3-5-7 the
            // high-X face, 4-5-6-7 the high-Z face and 0-1-2-3 the low-Z face, and the last two
            // pairs are the low-Y and high-Y faces.
            indices = new uint[] { 0, 6, 4, 0, 2, 6, 1, 7, 5, 1, 3, 7, 4, 7, 5, 4, 6, 7, 0, 3, 1, 0, 2, 3, 0, 5, 4, 0, 1, 5, 2, 7, 6, 2, 3, 7 };
        }

        public override byte[] GetVertices()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVertices();

            System.Collections.Generic.List<byte> all = new System.Collections.Generic.List<byte>();
            foreach (CubeVertex vertex in this.vertices)
            {
                all.AddRange(this.VertexToBytes(vertex));
            }

            return all.ToArray();
        }

        public override int GetVerticesSize()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesSize();

            return this.vertices.Length * System.Runtime.InteropServices.Marshal.SizeOf(typeof(CubeVertex));
        }

        public override int GetVerticesCount()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesCount();

            return this.vertices.Length;
        }
    }
}
