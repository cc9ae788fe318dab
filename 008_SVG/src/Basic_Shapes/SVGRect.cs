/*
 * Produces an SVG rect element from a rectangle's lower-left corner, height and width, all
 * converted to mils. SVG places a rect by its top-left corner in a downward Y space, so Origin
 * turns the stored bottom edge into the top edge before Generate writes the attributes.
 */
using System;
using CadCore;
using Framework.CadObject.Sch;
using Geom;

namespace SVG.Basic_Shapes
{
    public class SVGRect : SVGShape
    {
        private int x;
        private int y;
        private int height;
        private int width;

        public SVGRect() : base()
        {
            x = 0;
            y = 0;
            height = 0;
            width = 0;
        }

        /// <summary>
        /// The arguments come in height-then-width order, the reverse of the order Generate writes
        /// the attributes in.
        /// </summary>
        public SVGRect(int X, int Y, int Height, int Width) : this()
        {
            x = ToMils(X);
            y = ToMils(Y);
            height = ToMils(Height);
            width = ToMils(Width);
        }

        public SVGRect(int X, int Y, int Height, int Width, string FillColor, string StrokeColor, int StrokeWidth)
            : base(FillColor, StrokeColor, StrokeWidth)
        {
            x = ToMils(X);
            y = ToMils(Y);
            height = ToMils(Height);
            width = ToMils(Width);
        }

        /// <summary>
        /// Left and Bottom give the lower-left corner in CAD coordinates.
        /// </summary>
        public SVGRect(Rct rect) : this(rect.Left, rect.Bottom, rect.Height, rect.Width)
        {
        }

        public SVGRect(Rct rect, string fillColor, string strokeColor, int strokeWidth) 
            : this(rect.Left, rect.Bottom, rect.Height, rect.Width, fillColor, strokeColor, strokeWidth)
        {
        }

        public SVGRect(Rct rect, CadColor strokeColor) : this(rect.Left, rect.Bottom, rect.Height, rect.Width)
        {
            this.strokeColor = string.Format("rgba({0},{1},{2},{3})", strokeColor.R, strokeColor.G, strokeColor.B, strokeColor.A);
        }

        public SVGRect(SchRect schRect) : base(schRect)
        {
            x = ToMils(schRect.Rect.Left);
            y = ToMils(schRect.Rect.Bottom);
            height = ToMils(schRect.Rect.Height);
            width = ToMils(schRect.Rect.Width); 
        }

        public override void Origin(int OX, int OY)
        {
            x = x + OX;
            // The top edge is y + height in CAD space, which is then mirrored: with OY 17000, y
            // 1000 and height 500, the SVG y becomes 15500 and the rect reaches down to 16000.
            y = OY - (y + height);

            base.Origin(OX, OY);
        }

        public override string Generate()
        {
            return String.Format("<rect x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" {4} />", x, y, width, height, base.Generate());
        }
    }
}
