/*
 * Lays out a string as a row of DXChar glyphs and adds DXLine underlines for the spans marked off
 * by '~'. The public constructors work out the starting point from the justification with
 * GetLocationX and GetLocationY, and the core constructor then places the glyphs left to right by
 * their widths. After the glyphs are placed, the justified constructors rotate every glyph and
 * underline about one centre and rebuild the bounds from the rotated glyphs. Callers draw the text
 * through GetChars and GetLines.
 */
using Framework.CadObject.Sch;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using WpfDX.Shapes;

namespace WpfDX.Texts
{
    public class DXText : DXObject
    {
        List<DXChar> chars = null;
        List<DXLine> lines = null;

        public DXText(int id, string text, Geom.Pnt loc, double rotAngle, 
            float fontSize, int colorIdx, TextJust just, int layer = 0) :
            this(id, 0, text, loc, rotAngle, fontSize, colorIdx, just, layer)
        {

        }
        /// <summary>
        /// The rotation centre defaults to the anchor location itself.
        /// </summary>
        public DXText(int id, int idx, string text, Geom.Pnt loc, double rotAngle, 
            float fontSize, int colorIdx, TextJust just, int layer = 0) :
            this(id, idx, text, loc, rotAngle, loc, fontSize, colorIdx, just, layer)
        {
        }
        public DXText(int id, string text, Geom.Pnt loc, double rotAngle, Geom.Pnt rotCenter, 
            float fontSize, int colorIdx, TextJust just, int layer = 0) :
            this(id, 0, text, loc, rotAngle, rotCenter, fontSize, colorIdx, just, layer)
        {
        }
        /// <summary>
        /// Justification moves the start point before any glyph exists, and the rotation comes
        /// afterwards, so the text is aligned first and then turned. Rotate is called even for an
        /// angle of 0, which means UpdateBounds always replaces the layout bounds here.
        /// </summary>
        public DXText(int id, int idx, string text, Geom.Pnt loc, double rotAngle, Geom.Pnt rotCenter, 
            float fontSize, int colorIdx, TextJust just, int layer = 0) :
            this(id, idx, text,
                GetLocationX(text, fontSize, loc, just),
                GetLocationY(text, fontSize, loc, just), fontSize, colorIdx, layer)
        {
            Rotate(rotAngle.ToRadian(), rotCenter);
        }

        private RectangleF bounds = RectangleF.Empty;
        /// <summary>
        /// Used directly, this constructor applies no justification and no rotation, and it keeps
        /// the bounds computed from the whole text.
        /// </summary>
        public DXText(int id, int idx, string text, int x, int y, float fontSize, int colorIdx, int layer = 0)
        {
            ID = id;
            IDX = idx;
            chars =
                new List<DXChar>(text.Length);
            lines =
                new List<DXLine>();
            int xLoc = x;
            // Splitting on '~' makes every second piece underlined, e.g. "a~bc~d" underlines only
            // "bc". The '~' characters themselves are never placed as glyphs.
            var ts = text.Split('~');
            bool line = false;
            // All glyphs and underlines share this object's hash code as their ID, and their IDX
            // values come from one running counter.
            int hashCode = GetHashCode();
            int charcnt = 0;
            foreach (var t in ts)
            {
                // lineStart records where the current piece begins, so its underline covers
                // exactly the piece's advance.
                int lineStart = xLoc;
                foreach (char c in t)
                {
                    chars.Add(new DXChar(hashCode, charcnt++, c, xLoc, y,
                        fontSize, colorIdx, layer));
                    xLoc += DXChar.GetWidth(c, fontSize);
                }
                if (line)
                {
                    // The underline runs along the glyph baseline y, is 0.01 inch wide, and takes
                    // the character count reached so far as its IDX.
                    lines.Add(new DXLine(hashCode, charcnt,
                        new Geom.Seg(lineStart, y, xLoc, y), Geom.Geom.InchToUnit(0.01), colorIdx, layer));
                }
                line = !line;
            }
            // The bounds span the summed widths and the largest height of the full string passed
            // in, counted in CAD units and then converted.
            bounds = (new Geom.Rct(x, y, x + GetWidth(text, fontSize), y + GetHeight(text, fontSize))).ToDXCoord();
        }
        public List<DXChar> GetChars() { return chars; }
        public List<DXLine> GetLines() { return lines; }
        /// <summary>
        /// Falls back to DXObject when chars is null.
        /// </summary>
        public override RectangleF GetBounds()
        {
            if (Object.ReferenceEquals(chars, null))
            {
                return base.GetBounds();
            }
            return bounds;
        }

        /// <summary>
        /// Glyphs and underline segments turn together about the same centre.
        /// </summary>
        private void Rotate(float angle, Geom.Pnt rotCenter)
        {
            foreach (var ch in chars)
            {
                ch.Rotate(angle, rotCenter.ToVector2());
            }
            foreach (var line in lines)
            {
                line.Rotate(angle, rotCenter.ToVector2());
            }
            UpdateBounds();
        }
        /// <summary>
        /// Only the glyph bounds are joined, so the underlines do not widen the result. Each
        /// glyph's bounds are converted to CAD units to be joined and then converted back.
        /// </summary>
        private void UpdateBounds()
        {
            Geom.Rct rct = new Geom.Rct();
            rct.Invalidate();
            foreach (var ch in chars)
            {
                rct.Union(ch.GetBounds().ToCADCoord());
            }
            bounds = rct.ToDXCoord();
        }

        /// <summary>
        /// Sums the advance of every character; an empty string gives 0.
        /// </summary>
        private static int GetWidth(string text, float fontSize)
        {
            int width = 0;
            foreach (char c in text)
            {
                width += DXChar.GetWidth(c, fontSize);
            }
            return width;
        }
        /// <summary>
        /// Takes the tallest character rather than a sum; an empty string gives 0.
        /// </summary>
        private static int GetHeight(string text, float fontSize)
        {
            int height = 0;
            foreach (char c in text)
            {
                height = Math.Max(height, DXChar.GetHeight(c, fontSize));
            }
            return height;
        }
        private static int GetLocationX(string text, float fontSize, Geom.Pnt loc, TextJust just)
        {
            int width = GetWidth(text, fontSize);
            switch (just)
            {
                case TextJust.LowerLeft:
                case TextJust.CenterLeft:
                case TextJust.UpperLeft:
                    // The left cases start at the location, the centre cases half the width
                    // before it.
                    return loc.X;
                case TextJust.LowerCenter:
                case TextJust.CenterCenter:
                case TextJust.UpperCenter:
                    // Integer division, e.g. a width of 30 at x 100 gives 85 for centred text and
                    // 70 for right-aligned text.
                    return loc.X - width / 2;
                case TextJust.LowerRight:
                case TextJust.CenterRight:
                case TextJust.UpperRight:
                    return loc.X - width;
            }
            // Any other value leaves x unchanged.
            return loc.X;
        }
        private static int GetLocationY(string text, float fontSize, Geom.Pnt loc, TextJust just)
        {
            int height = GetHeight(text, fontSize);
            switch (just)
            {
                // Glyphs stand on their y, so upper text hangs its full height below the location,
                // centred text half of it (integer division, e.g. height 7 gives 3), and lower
                // text stands on the location, as SchText's bounds place it.
                case TextJust.UpperLeft:
                case TextJust.UpperRight:
                case TextJust.UpperCenter:
                    return loc.Y - height;
                case TextJust.LowerLeft:
                case TextJust.LowerRight:
                case TextJust.LowerCenter:
                    return loc.Y;
                case TextJust.CenterLeft:
                case TextJust.CenterRight:
                case TextJust.CenterCenter:
                    return loc.Y - height / 2;
            }
            // Any other value leaves y unchanged.
            return loc.Y;
        }

    }
}
