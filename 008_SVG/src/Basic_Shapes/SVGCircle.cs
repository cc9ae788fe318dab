/*
 * Builds an SVG circle element from a center and a radius, both converted to mils when the object
 * is built. Origin shifts X and mirrors Y against the page height, and Generate appends the shared
 * fill and stroke attributes.
 */
#define DEBUG
using System;
using CadCore;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using SVG;

namespace SVG.Basic_Shapes
{
    public class SVGCircle : SVGShape
    {
        private int cx;
        private int cy;
        private int r;

        public SVGCircle() : base()
        {
            cx = 0;
            cy = 0;
            r = 0;
        }

        public SVGCircle(int CX, int CY, int R) : this()
        {
            cx = ToMils(CX);
            cy = ToMils(CY);
            r = ToMils(R);
        }

        public SVGCircle(int CX, int CY, int R, string FillColor, string StrokeColor, int StrokeWidth)
            : base(FillColor, StrokeColor, StrokeWidth)
        {
            cx = ToMils(CX);
            cy = ToMils(CY);
            r = ToMils(R);
        }

        public SVGCircle(Circle circle) : this(circle.Center.X, circle.Center.Y, circle.Radius)
        {
        }

        /// <summary>
        /// Keeps the default stroke color and width from SVGShape and replaces only the fill
        /// string, which is used as given.
        /// </summary>
        public SVGCircle(Circle circle, string fillColor) : this(circle)
        {
            this.fillColor = fillColor;
        }

        /// <summary>
        /// The stroke width goes through ToMils here, as in the explicit-width base constructor,
        /// while the SVGShape default of 10 does not.
        /// </summary>
        public SVGCircle(Circle circle, CadColor strokeColor, int strokeWidth) : this(circle)
        {
            this.strokeColor = String.Format("rgba({0},{1},{2},{3})", strokeColor.R, strokeColor.G, strokeColor.B, strokeColor.A);
            this.strokeWidth = ToMils(strokeWidth);
        }

        public SVGCircle(SchCircle schCircle) : base(schCircle)
        {
            cx = ToMils(schCircle.Circle.Center.X);
            cy = ToMils(schCircle.Circle.Center.Y);
            r = ToMils(schCircle.Circle.Radius);
        }

        public override void Origin(int OX, int OY)
        {
            cx = cx + OX;
            // Mirrors the center into SVG's downward Y: with OY 17000 and cy 2000, cy becomes
            // 15000. A radius reads the same either way up, so it stays unchanged.
            cy = OY - cy;

            base.Origin(OX, OY);
        }

        public override string Generate()
        {
            return String.Format("<circle cx=\"{0}\" cy=\"{1}\" r=\"{2}\" {3} />", cx, cy, r, base.Generate());
        }
    }
}
