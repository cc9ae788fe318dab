/*
 * Converts an arc, given as start point, end point and radius, into an SVG path element that uses
 * the elliptical arc command. Coordinates are converted to mils when the object is built. Origin
 * then mirrors them into SVG's downward Y space, and Generate formats the path and appends the
 * fill and stroke attributes from SVGShape.
 */
#define DEBUG
using System;
using CadCore;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;

namespace SVG.Basic_Shapes
{
    public class SVGArc : SVGShape
    {
        private int x;
        private int y;
        private int ex;
        private int ey;
        private int r;
        /// <summary>
        /// SVG arc flags, each 0 or 1; only the SchArc constructor sets largeArcFlag from the
        /// geometry.
        /// </summary>
        private int largeArcFlag;
        private int sweepFlag;

        public SVGArc() : base()
        {
            x = 0;
            y = 0;
            ex = 0;
            ey = 0;
            r = 0;
            largeArcFlag = 0;
            sweepFlag = 0;
        }

        public SVGArc(int X, int Y, int EX, int EY, int R)
            : this()
        {
            x = ToMils(X);
            y = ToMils(Y);
            ex = ToMils(EX);
            ey = ToMils(EY);
            r = ToMils(R);
        }

        public SVGArc(int X, int Y, int EX, int EY, int R, string FillColor, string StrokeColor, int StrokeWidth)
            : base(FillColor, StrokeColor, StrokeWidth)
        {
            x = ToMils(X);
            y = ToMils(Y);
            ex = ToMils(EX);
            ey = ToMils(EY);
            r = ToMils(R);
        }

        public SVGArc(Arc arc)
            : this(arc.Start.X, arc.Start.Y, arc.End.X, arc.End.Y, arc.Radius)
        {
        }

        public SVGArc(Arc arc, string fillColor, string strokeColor, int strokeWidth)
            : this(arc.Start.X, arc.Start.Y, arc.End.X, arc.End.Y, arc.Radius, fillColor, strokeColor, strokeWidth)
        {
        }

        public SVGArc(SchArc schArc) : base(schArc)
        {
            x = ToMils(schArc.Arc.Start.X);
            y = ToMils(schArc.Arc.Start.Y);
            ex = ToMils(schArc.Arc.End.X);
            ey = ToMils(schArc.Arc.End.Y);
            r = ToMils(schArc.Arc.Radius);
            // The large-arc flag tells SVG which of the two arcs sharing these endpoints and
            // radius to draw: a 270 degree sweep gives 1, 90 gives 0, and exactly 180 gives 1.
            largeArcFlag = (schArc.Arc.GetSweep() >= 180.0) ? 1 : 0;
            sweepFlag = 0;
        }


        public override void Origin(int OX, int OY)
        {
            x = x + OX;
            // Only the Y values are mirrored against OY, and the radius is unchanged; a second
            // Origin call would mirror them again, so each object is mapped once before Generate.
            y = OY - y;
            ex = ex + OX;
            ey = OY - ey;

            base.Origin(OX, OY);
        }

        public override string Generate()
        {
            // The radius is written as both the x and y radii with a 0 axis rotation, which makes
            // the arc circular.
            return String.Format("<path d=\"M{0},{1} A{2},{3} 0 {4},{5} {6},{7}\" {8} />", x, y, r, r, largeArcFlag, sweepFlag, ex, ey, base.Generate());
        }
    }
}
