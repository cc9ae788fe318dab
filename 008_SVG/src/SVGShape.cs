/*
 * Holds the fill color, stroke color and stroke width shared by every basic shape, and renders
 * them as an attribute fragment that each subclass splices into its element. The style comes from
 * defaults, from explicit strings, or from a schematic shape's properties.
 */
#define DEBUG
using System;
using CadCore;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;

namespace SVG
{
    public class SVGShape : SVGObject
    {
        protected string fillColor;
        protected string strokeColor;
        protected int strokeWidth;

        public SVGShape() : base()
        {
            fillColor = "none";
            strokeColor = "blue";
            // Unlike the explicit-width constructor, this default is not passed through ToMils.
            strokeWidth = 10;
        }

        public SVGShape(string FillColor, string StrokeColor, int StrokeWidth)
        {
            fillColor = FillColor;
            strokeColor = StrokeColor;
            strokeWidth = ToMils(StrokeWidth);
        }

        /// <summary>
        /// Starts from the defaults and overrides each style value only when its property value is
        /// non-null; colors become rgba() strings.
        /// </summary>
        public SVGShape(SchShape schShape)
            : this()
        {
            CadColor? fillColor = (CadColor?)schShape[SysPropId.SchFillColor];
            if (fillColor != null)
                this.fillColor = string.Format("rgba({0},{1},{2},{3})", fillColor.Value.R, fillColor.Value.G, fillColor.Value.B, fillColor.Value.A);

            CadColor? strokeColor = (CadColor?)schShape[SysPropId.SchLineColor];
            if (strokeColor != null)
                this.strokeColor = string.Format("rgba({0},{1},{2},{3})", strokeColor.Value.R, strokeColor.Value.G, strokeColor.Value.B, strokeColor.Value.A);

            int? strokeWidth = (int?)schShape[SysPropId.SchLineWidth];
            if (strokeWidth != null)
                this.strokeWidth = ToMils(strokeWidth.Value);
        }

        public override string Generate()
        {
            // Returns attributes only, not an element, so it goes inside the subclass's tag.
            var retval = String.Format("fill=\"{0}\" stroke=\"{1}\" stroke-width=\"{2}\" stroke-linecap=\"round\"", fillColor, strokeColor, strokeWidth);
            return retval;
        }
    }
}
