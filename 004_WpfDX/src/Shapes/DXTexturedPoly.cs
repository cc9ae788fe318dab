/*
 * Builds a flat filled polygon like DXPoly, but each vertex also gets texture coordinates that
 * stretch the texture once over the polygon's bounding box. The constructors throw
 * DXObjectCreationException on an empty triangulation, lay vertices out in the key order of
 * TriangulationPoints, and index triangles through its values. Rotate turns positions about the
 * first vertex while the UVs stay fixed, so the texture turns with the shape. GetBounds keeps the
 * bounds taken at construction.
 */
namespace WpfDX.Shapes
{
    using System.Linq;
    
    public class DXTexturedPoly : DXTexturedShape
    {
        private TexturedPolyVertex[] vertices;

        public DXTexturedPoly(int id, Geom.Poly poly, int colorIdx, int layer = 0)
            : this(id, 0, poly, colorIdx, layer)
        { }

        private readonly SharpDX.RectangleF bounds = SharpDX.RectangleF.Empty;

        public DXTexturedPoly(int id, int idx, Geom.Poly poly, int colorIdx, int layer = 0)
        {
            this.ID = id;
            this.IDX = idx;

            var triangulation = poly.Triangulation;
            if (triangulation == null || triangulation.Count == 0)
                throw new Exceptions.DXObjectCreationException("Triangulation is empty.", this);

            var tpoints = poly.TriangulationPoints;
            var points = tpoints.Keys.ToList();

            // The bounding box is taken in the polygon's own integer coordinates, before
            // ToDXCoord, so the UVs do not depend on that conversion.
            int minX = points.Min(p => p.X);
            int maxX = points.Max(p => p.X);

            int minY = points.Min(p => p.Y);
            int maxY = points.Max(p => p.Y);

            // These are stored as float so the UV division below is floating point rather than
            // integer.
            float dX = maxX - minX;
            float dY = maxY - minY;

            vertices = new TexturedPolyVertex[points.Count];

            for (int i = 0; i < points.Count; i++)
            {
                vertices[i].Position.X = points[i].X.ToDXCoord();
                vertices[i].Position.Y = points[i].Y.ToDXCoord();
                vertices[i].Position.Z = layer.ToDXLayer();
                vertices[i].Position.W = colorIdx;
                // UVs run from 0 to 1 across the box: with X spanning 10 to 30, a point at X = 20
                // gets U = 0.5.
                vertices[i].UV.X = (points[i].X - minX) / dX;
                vertices[i].UV.Y = (points[i].Y - minY) / dY;
            }

            indices = new uint[triangulation.Count * 3];

            int index = 0;
            foreach (var triang in triangulation)
            {
                // Triangles go out as A, C, B, matching the winding used by DXPoly.
                indices[index++] = tpoints[triang.A];
                indices[index++] = tpoints[triang.C];
                indices[index++] = tpoints[triang.B];
            }

            bounds = poly.Bounds(0).ToDXCoord();
        }

        public override void Rotate(float angle)
        {
            // The first vertex is the pivot, so repeated calls share one centre.
            Rotate(angle, vertices[0].Position.ToVector2());
        }

        private void Rotate(float angle, SharpDX.Vector2 center)
        {
            // Only X and Y change; UV, Z, W and the cached bounds stay as built.
            var transform = SharpDX.Matrix3x2.Rotation(angle, center);

            for (int i = 0; i < vertices.Length; ++i)
            {
                var transformed = SharpDX.Matrix3x2.TransformPoint(transform, vertices[i].Position.ToVector2());
                vertices[i].Position.X = transformed.X;
                vertices[i].Position.Y = transformed.Y;
            }
        }

        public override byte[] GetVertices()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVertices();

            var all = new System.Collections.Generic.List<byte>();
            foreach (TexturedPolyVertex vertex in this.vertices)
            {
                all.AddRange(this.VertexToBytes(vertex));
            }

            return all.ToArray();
        }

        public override int GetVerticesSize()
        {
            if (object.ReferenceEquals(vertices, null))
                return base.GetVerticesSize();

            return this.vertices.Length * System.Runtime.InteropServices.Marshal.SizeOf(typeof(TexturedPolyVertex));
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
