    /*
     * Turns a triangulated polygon into a flat filled mesh: one vertex per triangulation point at
     * the layer's Z depth, three indices per triangle, and cached bounds. The constructor throws
     * DXObjectCreationException when there is no triangulation. Rotate turns the vertices in the
     * XY plane about the first vertex, and the Get* overrides serialise the result. GetBounds
     * keeps returning the bounds taken from the polygon at construction.
     */
    using System.Linq;

namespace WpfDX.Shapes
{
    public class DXPoly : DXShape
    {
        private readonly PolyVertex[] vertices;

        public DXPoly(int id, Geom.Poly poly, int colorIdx, int layer = 0)
            : this(id, 0, poly, colorIdx, layer)
        { }

        private readonly SharpDX.RectangleF bounds = SharpDX.RectangleF.Empty;

        public DXPoly(int id, int idx, Geom.Poly poly, int colorIdx, int layer = 0)
        {
            this.ID = id;
            this.IDX = idx;

            var triangulation = poly.Triangulation;
            if (triangulation == null || triangulation.Count == 0)
                throw new Exceptions.DXObjectCreationException("Triangulation is empty.", this);

            // TriangulationPoints maps each point to a vertex index. Vertices are filled in key
            // order while indices come from the mapped values, so each value must equal its key's
            // position in that order.
            var tpoints = poly.TriangulationPoints;
            var points = tpoints.Keys.ToList();

            vertices = new PolyVertex[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                vertices[i].Position.X = points[i].X.ToDXCoord();
                vertices[i].Position.Y = points[i].Y.ToDXCoord();
                vertices[i].Position.Z = layer.ToDXLayer();
                vertices[i].Position.W = colorIdx;
            }

            indices = new uint[triangulation.Count * 3];

            int index = 0;
            // Each triangle is emitted as A, C, B, the reverse of its A, B, C order, which fixes
            // its winding.
            foreach (var triang in triangulation)
            {
                indices[index++] = tpoints[triang.A];
                indices[index++] = tpoints[triang.C];
                indices[index++] = tpoints[triang.B];
            }

            bounds = poly.Bounds(0).ToDXCoord();
        }

        public override void Rotate(float angle)
        {
            // The first vertex is the pivot, so it stays fixed and successive calls share the same
            // centre.
            Rotate(angle, this.vertices[0].Position.ToVector2());
        }

        private void Rotate(float angle, SharpDX.Vector2 center)
        {
            // Only X and Y are rewritten; Z, W and the cached bounds stay unchanged.
            var transform = SharpDX.Matrix3x2.Rotation(angle, center);

            for (int i = 0; i < vertices.Length; ++i)
            {
                var transformed = SharpDX.Matrix3x2.TransformPoint(transform, vertices[i].Position.ToVector2());
                this.vertices[i].Position.X = transformed.X;
                this.vertices[i].Position.Y = transformed.Y;
            }
        }

        public override byte[] GetVertices()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVertices();

            var all = new System.Collections.Generic.List<byte>();
            foreach (PolyVertex vertex in this.vertices)
            {
                all.AddRange(this.VertexToBytes(vertex));
            }

            return all.ToArray();
        }

        public override int GetVerticesSize()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesSize();

            return this.vertices.Length * System.Runtime.InteropServices.Marshal.SizeOf(typeof(PolyVertex));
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
