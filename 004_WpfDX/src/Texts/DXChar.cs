using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Geom;
using SharpDX;
using WpfDX.Shapes;

namespace WpfDX.Texts
{
    /// <summary>
    /// One glyph as a quad over its cell: as wide as the pen advance and as tall as the glyph, both
    /// in the stroked font. UV picks the glyph's cell in a font atlas of 16 columns by 8 rows, one
    /// cell per code 0..127, the codes the stroked font knows.
    /// </summary>
    public class DXChar : DXShape
    {
        private TexturedRectVertex[] vertices;
        private RectangleF bounds = RectangleF.Empty;

        /// <summary>
        /// x, y are the glyph's left-bottom corner and fontSize the text height, in CAD units.
        /// </summary>
        public DXChar(int id, int idx, char c, int x, int y, float fontSize, int colorIdx, int layer)
        {
            ID = id;
            IDX = idx;
            float[] u = { 0, 0, 1, 1 };
            float[] v = { 0, 1, 1, 0 };
            float left = x.ToDXCoord();
            float bottom = y.ToDXCoord();
            float width = GetWidth(c, fontSize).ToDXCoord();
            float height = GetHeight(c, fontSize).ToDXCoord();
            int code = c < 128 ? c : 0;

            vertices = new TexturedRectVertex[4];
            for (int i = 0; i < 4; i++)
            {
                vertices[i].Position.X = left + width * u[i];
                vertices[i].Position.Y = bottom + height * v[i];
                vertices[i].Position.Z = layer.ToDXLayer();
                vertices[i].Position.W = colorIdx;
                // Texture rows run downwards, so the quad's top edge takes the cell's top.
                vertices[i].UV.X = (code % 16 + u[i]) / 16f;
                vertices[i].UV.Y = (code / 16 + 1 - v[i]) / 8f;
            }
            indices = new uint[] { 1, 2, 0, 3, 0, 2 };
            bounds = new RectangleF(left, bottom, width, height);
        }

        /// <summary>
        /// Pen advance in CAD units: where a following glyph starts. The font gives whole-string
        /// cell widths only, and every cell starts at its pen position, so the advance is the
        /// width of c followed by '!' less the width of '!'.
        /// </summary>
        public static int GetWidth(char c, float fontSize)
        {
            return StrokedFont.GetStringWidth(c + "!", (int)fontSize) - StrokedFont.GetStringWidth("!", (int)fontSize);
        }

        /// <summary>
        /// Height of the glyph's cell in CAD units; 0 for a space.
        /// </summary>
        public static int GetHeight(char c, float fontSize)
        {
            return StrokedFont.GetExtent(c.ToString(), (int)fontSize, new Pnt(0, 0), 0.0, false).Height;
        }

        public void Rotate(float angle, Vector2 center)
        {
            Matrix3x2 m = Matrix3x2.Rotation(angle, center);
            float minX = float.PositiveInfinity, minY = float.PositiveInfinity;
            float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity;
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector2 p = Matrix3x2.TransformPoint(m, vertices[i].Position.ToVector2());
                vertices[i].Position.X = p.X;
                vertices[i].Position.Y = p.Y;
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }
            // Bounds follow the turned quad.
            bounds = new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }

        public override byte[] GetVertices()
        {
            List<byte> buf = new List<byte>();
            foreach (TexturedRectVertex v in vertices)
            {
                buf.AddRange(VertexToBytes(v));
            }
            return buf.ToArray();
        }

        public override int GetVerticesSize()
        {
            return vertices.Length * Marshal.SizeOf(typeof(TexturedRectVertex));
        }

        public override int GetVerticesCount()
        {
            return vertices.Length;
        }

        public override RectangleF GetBounds()
        {
            return bounds;
        }
    }
}
