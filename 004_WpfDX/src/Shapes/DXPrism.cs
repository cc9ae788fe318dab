/*
 * Builds a closed prism from a triangulated polygon: a top cap at Z = 0, a bottom cap at Z =
 * -height, and side walls along each outline. Every triangulation point appears twice, first in
 * the top half of the vertex array and again, offset by triangCount, in the bottom half. The
 * constructors reject a negative height and an empty triangulation, and the Get* overrides
 * serialise the vertices.
 */
using System.Linq;

namespace WpfDX.Shapes
{
    public class DXPrism : DXShape
    {
        private PrismVertex[] vertices;

        public DXPrism(int id, Geom.Poly poly, int height, int colorIdx)
            : this(id, 0, poly, height.ToDXCoord(), colorIdx)
        { }

        public DXPrism(int id, int idx, Geom.Poly poly, float height, int colorIdx)
        {
            this.ID = id;
            this.IDX = idx;

            if (height < 0)
                throw new System.ArgumentException("Height is negative");

            var triangulation = poly.Triangulation;
            if (triangulation == null || triangulation.Count == 0)
                throw new Exceptions.DXObjectCreationException("Triangulation is empty.", this);

            // Vertex order follows the keys of TriangulationPoints while indices use its values,
            // so each value must equal its key's position. Outline points are looked up in the
            // same map and must be keys of it.
            var tpoints = poly.TriangulationPoints;
            var points = tpoints.Keys.ToList();
            var outlines = poly.Outlines;

            // triangCount holds the number of distinct points, which is the offset from a top
            // vertex to its bottom copy. For a square split into two triangles it is 4, giving 8
            // vertices.
            int triangCount = points.Count;

            vertices = new PrismVertex[2 * triangCount];

            for (int i = 0; i < triangCount; i++)
            {
                vertices[i].Position.X = points[i].X.ToDXCoord();
                vertices[i].Position.Y = points[i].Y.ToDXCoord();
                vertices[i].Position.Z = 0;
                vertices[i].Position.W = colorIdx;
                vertices[i].Normal = new SharpDX.Vector3(0, 0, 1);
            }

            for (int i = triangCount; i < 2 * triangCount; ++i)
            {
                vertices[i].Position.X = points[i - triangCount].X.ToDXCoord();
                vertices[i].Position.Y = points[i - triangCount].Y.ToDXCoord();
                vertices[i].Position.Z = -height;
                vertices[i].Position.W = colorIdx;
                vertices[i].Normal = new SharpDX.Vector3(0, 0, -1);
            }

            // Each cap takes 3 indices per triangle and each outline edge takes 6. The sizing
            // holds when TotalCount() equals the summed point count of all outlines, for example
            // (2 + 4) × 6 = 36 for that square.
            indices = new uint[(triangulation.Count + outlines.TotalCount()) * 6];

            int index = 0;
            foreach (var triang in triangulation)
            {
                indices[index++] = tpoints[triang.A];
                indices[index++] = tpoints[triang.C];
                indices[index++] = tpoints[triang.B];
            }

            // The bottom cap keeps the top cap's A, C, B order, only shifted onto the bottom
            // copies.
            foreach (var triang in triangulation)
            {
                indices[index++] = (uint)triangCount + tpoints[triang.A];
                indices[index++] = (uint)triangCount + tpoints[triang.C];
                indices[index++] = (uint)triangCount + tpoints[triang.B];
            }

            // For the edge from a to b the wall quad is (a, b, b') and (a, b', a'), with ' adding
            // triangCount. The modulo links the last outline point back to the first.
            foreach (var outline in outlines)
            {
                for (int i = 0; i < outline.Count; ++i)
                {
                    uint a = tpoints[outline[i]];
                    uint b = tpoints[outline[(i + 1) % outline.Count]];
                    indices[index++] = a;
                    indices[index++] = b;
                    indices[index++] = (uint)triangCount + b;
                    indices[index++] = a;
                    indices[index++] = (uint)triangCount + b;
                    indices[index++] = (uint)triangCount + a;
                }
            }
        }

        public override byte[] GetVertices()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVertices();

            System.Collections.Generic.List<byte> all = new System.Collections.Generic.List<byte>();
            foreach (PrismVertex vertex in this.vertices)
            {
                all.AddRange(this.VertexToBytes(vertex));
            }

            return all.ToArray();
        }

        public override int GetVerticesSize()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesSize();

            return this.vertices.Length * System.Runtime.InteropServices.Marshal.SizeOf(typeof(PrismVertex));
        }

        public override int GetVerticesCount()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesCount();

            return this.vertices.Length;
        }
    }
}
