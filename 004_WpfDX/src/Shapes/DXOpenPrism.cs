/*
 * Builds the side walls of a prism over a polygon, with no caps: a ring of vertices at Z = 0 and a
 * copy at Z = -height, joined edge by edge with two triangles each. The int constructor converts
 * the height with ToDXCoord. The float constructor rejects a negative height and converts each
 * polygon point itself. The Get* overrides then serialise the vertex array for callers.
 */
namespace WpfDX.Shapes
{
    public class DXOpenPrism : DXShape
    {
        private OpenPrismVertex[] vertices;

        public DXOpenPrism(int id, Geom.Poly poly, int height, int colorIdx)
            : this(id, 0, poly, height.ToDXCoord(), colorIdx)
        { }

        public DXOpenPrism(int id, int idx, Geom.Poly poly, float height, int colorIdx)
        {
            this.ID = id;
            this.IDX = idx;

            if (height < 0)
                throw new System.ArgumentException("Height is negative");

            // Only a null triangulation is checked. In that case the constructor returns with
            // vertices left null, so the Get* overrides fall back to the base versions.
            var triangulation = poly.Triangulation;
            if (triangulation == null)
                return;

            int vertexCount = poly.Count;
            vertices = new OpenPrismVertex[2 * vertexCount];

            for (int i = 0; i < vertexCount; i++)
            {
                vertices[i].Position.X = poly[i].X.ToDXCoord();
                vertices[i].Position.Y = poly[i].Y.ToDXCoord();
                vertices[i].Position.Z = 0;
                vertices[i].Position.W = colorIdx;
                // Top ring vertices face +Z and bottom ring vertices face -Z, and the wall
                // triangles reuse these same vertices and normals.
                vertices[i].Normal = new SharpDX.Vector3(0, 0, 1);
            }

            for (int i = vertexCount; i < 2 * vertexCount; ++i)
            {
                vertices[i].Position.X = poly[i - vertexCount].X.ToDXCoord();
                vertices[i].Position.Y = poly[i - vertexCount].Y.ToDXCoord();
                vertices[i].Position.Z = -height;
                vertices[i].Position.W = colorIdx;
                vertices[i].Normal = new SharpDX.Vector3(0, 0, -1);
            }

            indices = new uint[vertexCount * 6];

            int index = 0;
            // Edge i to i + 1 becomes triangles (i, i+1, i+1') and (i, i+1', i'), where ' adds
            // vertexCount. The modulo closes the ring, so with 4 points edge 3 gives 3, 0, 4 and
            // 3, 4, 7.
            for (int i = 0; i < vertexCount; ++i)
            {
                indices[index++] = (uint)i;
                indices[index++] = (uint)((i + 1) % vertexCount);
                indices[index++] = (uint)((i + 1) % vertexCount + vertexCount);
                indices[index++] = (uint)i;
                indices[index++] = (uint)((i + 1) % vertexCount + vertexCount);
                indices[index++] = (uint)(i + vertexCount);
            }
        }

        public override byte[] GetVertices()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVertices();

            System.Collections.Generic.List<byte> all = new System.Collections.Generic.List<byte>();
            foreach (OpenPrismVertex vertex in this.vertices)
            {
                all.AddRange(this.VertexToBytes(vertex));
            }

            return all.ToArray();
        }

        public override int GetVerticesSize()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesSize();

            return this.vertices.Length * System.Runtime.InteropServices.Marshal.SizeOf(typeof(OpenPrismVertex));
        }

        public override int GetVerticesCount()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesCount();

            return this.vertices.Length;
        }
    }
}
