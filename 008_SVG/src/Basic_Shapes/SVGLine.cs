/*
 * Emits an SVG line element between two points held in mils. The constructors take raw integers, a
 * Seg, or a schematic line whose properties set the style. Origin mirrors both endpoints into SVG
 * page space, and Generate then writes them out with the SVGShape style attributes.
 */
using System;
using CadCore;
using Framework.CadObject.Sch;
using Geom;

namespace SVG.Basic_Shapes
{
    public class SVGLine : SVGShape
    {
        private int x1;
        private int y1;
        private int x2;
        private int y2;

        public SVGLine() : base()
        {
            x1 = 0;
            y1 = 0;
            x2 = 0;
            y2 = 0;
        }

        public SVGLine(int X1, int Y1, int X2, int Y2) : this()
        {
            x1 = ToMils(X1);
            y1 = ToMils(Y1);
            x2 = ToMils(X2);
            y2 = ToMils(Y2);
        }

        public SVGLine(int X1, int Y1, int X2, int Y2, string FillColor, string StrokeColor, int StrokeWidth)
            : base(FillColor, StrokeColor, StrokeWidth)
        {
            x1 = ToMils(X1);
            y1 = ToMils(Y1);
            x2 = ToMils(X2);
            y2 = ToMils(Y2);
        }

        public SVGLine(Seg seg) : this(seg.P1.X, seg.P1.Y, seg.P2.X, seg.P2.Y)
        {
        }

        /// <summary>
        /// The string goes into the stroke attribute unchanged, so it must already be a valid SVG
        /// color.
        /// </summary>
        public SVGLine(Seg seg, string lineColor) : this(seg.P1.X, seg.P1.Y, seg.P2.X, seg.P2.Y)
        {
            strokeColor = lineColor;
        }

        /// <summary>
        /// The CadColor channels are written as an rgba() string in R, G, B, A order.
        /// </summary>
        public SVGLine(Seg seg, CadColor lineColor) : this(seg.P1.X, seg.P1.Y, seg.P2.X, seg.P2.Y)
        {
            strokeColor = string.Format("rgba({0},{1},{2},{3})", lineColor.R, lineColor.G, lineColor.B, lineColor.A);
        }

        public SVGLine(SchLine schLine) : base(schLine)
        {
            x1 = ToMils(schLine.Seg.P1.X);
            y1 = ToMils(schLine.Seg.P1.Y);
            x2 = ToMils(schLine.Seg.P2.X);
            y2 = ToMils(schLine.Seg.P2.Y);
        }



        public override void Origin(int OX, int OY)
        {
            x1 = x1 + OX;
            x2 = x2 + OX;
            // Both Y values are mirrored against OY, while the X values are only shifted. A second
            // Origin call would flip the line back, so Origin runs once per generation pass.
            y1 = OY - y1;
            y2 = OY - y2;

            base.Origin(OX, OY);
        }

        public override string Generate()
        {
            return String.Format("<line x1=\"{0}\" y1=\"{1}\" x2=\"{2}\" y2=\"{3}\" {4} />", x1, y1, x2, y2, base.Generate());
        }
    }
}
