/*
 * Renders a string as an SVG text element, with font, color, rotation and justification taken from
 * constructor arguments or from a schematic text object. Constructors chain to the single-string
 * one for defaults, convert positions to mils and map TextJust onto an anchor and a vertical
 * alignment. Origin mirrors the anchor and the rotation center into page space and shifts Y by a
 * fraction of the font size to produce the vertical alignment. Generate writes the text as tspans
 * that switch overline on and off at each tilde.
 */
#define DEBUG
using System;
using System.Security;
using CadCore;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;

namespace SVG.Text
{
    public class SVGText : SVGObject
    {
        private string text;
        private int x;
        private int y;
        private string fontFamily;
        private int fontSize;
        private string fontColor;
        /// <summary>
        /// Rotation in whole degrees about rotationX, rotationY; the constructors truncate
        /// fractional angles.
        /// </summary>
        private int rotation;
        private int rotationX;
        private int rotationY;
        private string horizontalAlign; 
        /// <summary>
        /// Never written to the output; Origin turns it into a Y offset through VerticalDiff.
        /// </summary>
        private string verticalAlign;

        /// <summary>
        /// Maps each of the nine TextJust values to a horizontal and vertical pair; any other value
        /// keeps the existing alignment, which by default is start and text-after-edge.
        /// </summary>
        private void CalcJustify(TextJust Justify)
        {
            switch (Justify)
            {
                case TextJust.CenterCenter:
                    horizontalAlign = "middle";
                    verticalAlign = "central";
                    break;
                case TextJust.CenterLeft:
                    horizontalAlign = "start";
                    verticalAlign = "central";
                    break;
                case TextJust.CenterRight:
                    horizontalAlign = "end";
                    verticalAlign = "central";
                    break;
                case TextJust.UpperCenter:
                    horizontalAlign = "middle";
                    verticalAlign = "text-before-edge";
                    break;
                case TextJust.UpperLeft:
                    horizontalAlign = "start";
                    verticalAlign = "text-before-edge";
                    break;
                case TextJust.UpperRight:
                    horizontalAlign = "end";
                    verticalAlign = "text-before-edge";
                    break;
                case TextJust.LowerCenter:
                    horizontalAlign = "middle";
                    verticalAlign = "text-after-edge";
                    break;
                case TextJust.LowerLeft:
                    horizontalAlign = "start";
                    verticalAlign = "text-after-edge";
                    break;
                case TextJust.LowerRight:
                    horizontalAlign = "end";
                    verticalAlign = "text-after-edge";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns how many font heights Origin moves the anchor down the page: 1 for top
        /// alignment, 0.5 for centered, and 0 for bottom or unknown values.
        /// </summary>
        private double VerticalDiff()
        {
            switch (verticalAlign)
            {
                case "text-before-edge":
                    return 1.0;
                case "central":
                    return 0.5;
                case "text-after-edge":
                    return 0.0;
                default:
                    return 0.0;
            }
        }

        public SVGText(string Text)
        {
            text = Text;
            x = 0;
            y = 0;
            fontFamily = "Consolas";
            fontSize = 100;
            fontColor = "Black";
            rotation = 0;
            horizontalAlign = "start";
            verticalAlign = "text-after-edge";
        }

        /// <summary>
        /// The rotation center starts at the anchor point, so any later rotation turns the text
        /// about its own position.
        /// </summary>
        public SVGText(string Text, int X, int Y) : this(Text)
        {
            rotationX = x = ToMils(X);
            rotationY = y = ToMils(Y);
        }

        public SVGText(string Text, int X, int Y, double Rotation)
            : this(Text)
        {
            x = ToMils(X);
            y = ToMils(Y);
            // The double angle is truncated toward zero, so 89.9 becomes 89.
            rotation = (int)Rotation;
        }

        public SVGText(string Text, int X, int Y, double Rotation, int RotationX, int RotationY)
            : this(Text)
        {
            x = ToMils(X);
            y = ToMils(Y);
            rotation = (int)Rotation;
            rotationX = ToMils(RotationX);
            rotationY = ToMils(RotationY);
        }

        /// <summary>
        /// fontSize is used as given, without unit conversion.
        /// </summary>
        public SVGText(string Text, int X, int Y, double Rotation, int fontSize)
            : this(Text, X, Y, Rotation)
        {
            this.fontSize = fontSize;
        }

        public SVGText(string Text, int X, int Y, double Rotation, int RotationX, int RotationY, int fontSize)
            : this(Text, X, Y, Rotation, RotationX, RotationY)
        {
            this.fontSize = fontSize;
        }

        public SVGText(string Text, int X, int Y, double Rotation, int fontSize, CadColor Color)
            : this(Text, X, Y, Rotation, fontSize)
        {
            fontColor = string.Format("rgba({0},{1},{2},{3})", Color.R, Color.G, Color.B, Color.A);
        }

        public SVGText(string Text, int X, int Y, double Rotation, int fontSize, int RotationX, int RotationY, CadColor Color)
            : this(Text, X, Y, Rotation, RotationX, RotationY, fontSize)
        {
            fontColor = string.Format("rgba({0},{1},{2},{3})", Color.R, Color.G, Color.B, Color.A);
        }

        /// <summary>
        /// Justification is applied last, after the chained constructors have set position and
        /// size.
        /// </summary>
        public SVGText(string Text, int X, int Y, double Rotation, int fontSize, TextJust Justify)
            : this(Text, X, Y, Rotation, fontSize)
        {
            CalcJustify(Justify);
        }

        public SVGText(string Text, int X, int Y, double Rotation, int RotationX, int RotationY, int fontSize, TextJust Justify)
            : this(Text, X, Y, Rotation, RotationX, RotationY, fontSize)
        {
            CalcJustify(Justify);
        }

        public SVGText(string Text, int X, int Y, double Rotation, int FontSize, CadColor Color, TextJust Justify)
            : this(Text, X, Y, Rotation, FontSize, Justify)
        {
            fontColor = string.Format("rgba({0},{1},{2},{3})", Color.R, Color.G, Color.B, Color.A);
        }

        public SVGText(string Text, int X, int Y, double Rotation, int RotationX, int RotationY, int FontSize, CadColor Color, TextJust Justify)
            : this(Text, X, Y, Rotation, RotationX, RotationY, FontSize, Justify)
        {
            fontColor = string.Format("rgba({0},{1},{2},{3})", Color.R, Color.G, Color.B, Color.A);
        }

        public SVGText(string Text, int X, int Y, string FontFamily, int FontSize)
            : this(Text, X, Y)
        {
            fontFamily = FontFamily;
            fontSize = FontSize;
        }

        public SVGText(SchText schText) : this(schText.CookedString)
        {
            // The point height is scaled by a fixed factor and truncated to an integer font size.
            fontSize = (int)(schText.PointHeight * 13.6);

            CadColor? color = (CadColor?)schText.Props.GetProp(SysPropId.SchTextColor);

            if (color != null)
                fontColor = string.Format("rgba({0},{1},{2},{3})", color.Value.R, color.Value.G, color.Value.B, color.Value.A);

            Pnt worldPnt;
            double angle;
            // The returned anchor is used both as the text position and as the rotation center.
            schText.GetWorldTransform(out worldPnt, out angle);

            rotationX = x = ToMils(worldPnt.X);
            rotationY = y = ToMils(worldPnt.Y);
            rotation = (int)angle;
            // Angles are negated because the Y mirror reverses the rotation direction.
            // This covers both positive and negative values.
            if (rotation != 0)
                rotation = -rotation;
            CalcJustify(schText.Justify);
        }


        /// <summary>
        /// Replaces only the displayed string; position, style and justification still come from
        /// schText.
        /// </summary>
        public SVGText(SchText schText, string text) : this(schText)
        {
            this.text = text;
        }

        public override void Origin(int OX, int OY)
        {
            x = OX + x;
            // For y 1000, fontSize 100 and central alignment this gives 1000 - 50 = 950, and with
            // OY 17000 the SVG y is 16050, which puts the baseline half a font height below the
            // anchor.
            y = OY - (y - (int)(VerticalDiff() * fontSize));
            // The rotation center is mirrored like the anchor but without the alignment offset, so
            // the text still turns about the original point.
            rotationX = OX + rotationX;
            rotationY = OY - rotationY;

            base.Origin(OX, OY);
        }

        /// <summary>
        /// Splits on '~' and alternates plain and overlined spans, starting with plain: "A~B~C"
        /// gives A plain, B overlined and C plain, and a leading '~' overlines the text after it.
        /// Each segment is XML-escaped, and an empty string still yields one empty tspan.
        /// </summary>
        private string GenerateText(string text)
        {
            string retVal = "";

            string[] segments = text.Split('~');
            bool overline = false;
            foreach (var t in segments)
            {
                retVal += String.Format("<tspan {0}>{1}</tspan>", overline ? "text-decoration = \"overline\"" : "", SecurityElement.Escape(t));
                overline = !overline;
            }

            return retVal;
        }

        public override string Generate()
        {
            // A rotate transform is always written, as rotate(0 x,y) when there is no rotation;
            // vertical alignment shows only through the Y value that Origin has already shifted.
            return String.Format("<text x=\"{0}\" y=\"{1}\" font-family=\"{2}\" font-size=\"{3}\" fill=\"{4}\" text-anchor=\"{5}\" transform=\"rotate({6} {7},{8})\">{9}</text>", x, y, fontFamily, fontSize, fontColor, horizontalAlign, rotation, rotationX, rotationY, GenerateText(text));
        }
    }
}
