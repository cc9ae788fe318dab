/*
 * Renders the same point list as SVGPoly but as an open polyline element, optionally with a
 * CadColor stroke and a width converted to mils.
 */
using System;
using CadCore;
using Framework.CadObject.Sch;
using Geom;

namespace SVG.Basic_Shapes
{
    public class SVGPolyline : SVGPoly
    {
        public SVGPolyline() : base()
        {
        }

        public SVGPolyline(Poly poly) : base(poly)
        {
        }

        public SVGPolyline(Poly poly, CadColor wireColor) : base(poly)
        {
            strokeColor = string.Format("rgba({0},{1},{2},{3})", wireColor.R, wireColor.G, wireColor.B, wireColor.A);
        }

        public SVGPolyline(Poly poly, CadColor wireColor, int strokeWidth) : this(poly, wireColor)
        {
            this.strokeWidth = ToMils(strokeWidth);
        }

        public SVGPolyline(SchPoly poly) : base(poly)
        {
        }

        public override string Generate()
        {
            // Replace swaps every occurrence of the word in the generated markup, which turns the
            // element name into polyline and keeps the points and style.
            return base.Generate().Replace("polygon", "polyline");
        }
    }
}
