/*
 * Renders a schematic page's object tree into a PdfSharp PDF page. GeneratePage creates and sizes
 * the page, scales drawing so one unit is one mil, and walks the tree through SpoolSchemaObject.
 * SpoolSchemaObject dispatches each object by class id to a Spool method, and container kinds
 * (page, part, section, port, symbol, symbol set) recurse into their children. Geometry is drawn
 * at once on the shared gfx, while text is queued in pdfTexts and drawn by SpoolTextLater after
 * the whole tree, so it paints over shapes. The fonts found in the constructor decide which
 * families text falls back to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CadCore;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using CadColor = CadCore.CadColor;

namespace SLLocalSpooler
{
    /// <summary>
    /// Holds per-page drawing state in gfx and pdfTexts, so one instance renders one page at a
    /// time. GeneratePage must run before any Spool method, because each of them draws through gfx.
    /// </summary>
    class SchemaToPDF
    {
        /// <summary>
        /// Graphics context of the page being generated; replaced on every GeneratePage call.
        /// </summary>
        private XGraphics gfx;
        /// <summary>
        /// Text queued during the tree walk; recreated per page and drained by GeneratePage once
        /// all geometry is drawn.
        /// </summary>
        private List<PdfText> pdfTexts;

        /// <summary>
        /// Set once by the constructor from the installed font families; SpoolTextLater tries
        /// Consolas first only when this is true.
        /// </summary>
        private readonly bool _isConsolasFontInstalled;
        private readonly bool _isTahomaFontInstalled;
        private readonly bool _isSegoeUISymbolFontInstalled;
        /// <summary>
        /// Name of the first family the enumeration yields, used as the last fallback for text
        /// fonts; stays null if no family is enumerated.
        /// </summary>
        private readonly string _anyInstalledFontName;

        /// <summary>
        /// Registers the Windows font resolver before any XFont is built, then scans the installed
        /// families once, so SpoolTextLater can skip families that are absent instead of retrying
        /// them.
        /// </summary>
        public SchemaToPDF()
        {
            WindowsFontResolver.Register();
            var installedFonts = new System.Drawing.Text.InstalledFontCollection();
            foreach (var f in installedFonts.Families)
            {
                // Only the first family is kept, because the field is filled only while it is
                // still empty.
                if (String.IsNullOrEmpty(_anyInstalledFontName))
                {
                    _anyInstalledFontName = f.Name;
                }

                switch (f.Name)
                {
                    case "Consolas":
                        _isConsolasFontInstalled = true; break;
                    case "Tahoma":
                        _isTahomaFontInstalled = true; break;
                    case "Segoe UI Symbol":
                        _isSegoeUISymbolFontInstalled = true; break;
                }
            }
        }

        /// <summary>
        /// Rounds the unit-to-mil conversion to the nearest whole mil, so a value that converts to
        /// 12.6 mils becomes 13; drawing coordinates are mils because of the scale GeneratePage
        /// sets.
        /// </summary>
        public int ToMils(int val)
        {
            return (int)Math.Round(Geom.Geom.UnitToMil(val));
        }

        /// <summary>
        /// Builds the outline pen from the object's line properties, defaulting to blue and a width
        /// of SchToUnit(0.1) in mils. A SchLineWidth value is in units and goes through ToMils the
        /// same way.
        /// </summary>
        private XPen GetPen(DbBase dbBase)
        {
            XColor color = XColors.Blue;
            double penWidth = (DbBase.SchToUnit(0.1)).ToMils();

            CadCore.CadColor? dbColor = (CadCore.CadColor?)dbBase[SysPropId.SchLineColor];
            if (dbColor.HasValue)
            {
                color = XColor.FromArgb(dbColor.Value.A, dbColor.Value.R, dbColor.Value.G, dbColor.Value.B);
            }

            int? dbPenWidth = (int?)dbBase[SysPropId.SchLineWidth];
            if (dbPenWidth.HasValue)
            {
                penWidth = ToMils(dbPenWidth.Value);
            }

            return new XPen(color, penWidth);
        }

        /// <summary>
        /// Returns a solid brush of the SchFillColor, or XBrushes.Transparent when no fill colour
        /// is set; SpoolArc tests for that transparent brush to decide whether to fill.
        /// </summary>
        private XBrush GetBrush(DbBase dbBase)
        {
            CadCore.CadColor? dbColor = (CadCore.CadColor?)dbBase[SysPropId.SchFillColor];
            if (dbColor.HasValue)
            {
                XColor color = XColor.FromArgb(dbColor.Value.A, dbColor.Value.R, dbColor.Value.G, dbColor.Value.B);
                return new XSolidBrush(color);
            }
            return XBrushes.Transparent;
        }

        /// <summary>
        /// Shifts x right by origin.X.
        /// </summary>
        private double ToOriginX(double x, Pnt origin)
        {
            return x + origin.X;
        }

        /// <summary>
        /// Subtracts origin.Y from y; with the origin GeneratePage passes, (0, page height in
        /// mils), a page height of 8500 turns y = 100 into -8400.
        /// </summary>
        private double ToOriginY(double y, Pnt origin)
        {
            return y - origin.Y;
        }

        /// <summary>
        /// The point size is PointHeight × 13.6 and the cast truncates it, so a PointHeight of 5
        /// gives about 68 and a product such as 67.99 would give 67. If building Consolas throws,
        /// Tahoma is used; a failure there is not caught.
        /// </summary>
        private XFont GetTextFont(SchText schText)
        {
            var fontSize = (int)(schText.PointHeight * 13.6);
            try
            {
                return new XFont("Consolas", fontSize);
            }
            catch
            {
                return new XFont("Tahoma", fontSize);
            }
        }

        /// <summary>
        /// Returns the SchTextColor property, or opaque black when it is unset; this colour travels
        /// in PdfText and becomes the text brush in SpoolTextLater.
        /// </summary>
        private CadCore.CadColor GetTextColor(SchText schText)
        {
            CadCore.CadColor? textColor = (CadCore.CadColor?)schText[SysPropId.SchTextColor];
            if (textColor.HasValue)
            {
                return textColor.Value;
            }
            else
            {
                return new CadCore.CadColor(System.Windows.Media.Colors.Black);
            }
        }

        /// <summary>
        /// Same colour rule as GetTextColor, but converted straight to a solid PdfSharp brush,
        /// black when unset.
        /// </summary>
        private XBrush GetTextBrush(SchText schText)
        {
            XColor color = XColors.Black;
            CadCore.CadColor? textColor = (CadCore.CadColor?)schText[SysPropId.SchTextColor];
            if (textColor.HasValue)
            {
                color = XColor.FromArgb(textColor.Value.A, textColor.Value.R, textColor.Value.G, textColor.Value.B);
            }
            return new XSolidBrush(color);
        }

        // justify
        private XStringFormat DeltaJustify(TextJust justify)
        {
            // Maps the vertical part of TextJust (Upper, Center, Lower) to LineAlignment Near,
            // Center, Far, and the horizontal part (Left, Center, Right) to Alignment Near,
            // Center, Far. For example, LowerRight gives Far/Far, anchoring the text's
            // bottom-right corner at the draw point. Any value outside the nine cases keeps
            // XStringFormat's defaults.
            var format = new XStringFormat();
            switch (justify)
            {
                case TextJust.CenterCenter:
                    format.LineAlignment = XLineAlignment.Center;
                    format.Alignment = XStringAlignment.Center; break;
                case TextJust.CenterLeft:
                    format.LineAlignment = XLineAlignment.Center;
                    format.Alignment = XStringAlignment.Near; break;
                case TextJust.CenterRight:
                    format.LineAlignment = XLineAlignment.Center;
                    format.Alignment = XStringAlignment.Far; break;

                case TextJust.LowerCenter:
                    format.LineAlignment = XLineAlignment.Far;
                    format.Alignment = XStringAlignment.Center; break;
                case TextJust.LowerLeft:
                    format.LineAlignment = XLineAlignment.Far;
                    format.Alignment = XStringAlignment.Near; break;
                case TextJust.LowerRight:
                    format.LineAlignment = XLineAlignment.Far;
                    format.Alignment = XStringAlignment.Far; break;

                case TextJust.UpperCenter:
                    format.LineAlignment = XLineAlignment.Near;
                    format.Alignment = XStringAlignment.Center; break;
                case TextJust.UpperLeft:
                    format.LineAlignment = XLineAlignment.Near;
                    format.Alignment = XStringAlignment.Near;  break;
                case TextJust.UpperRight:
                    format.LineAlignment = XLineAlignment.Near;
                    format.Alignment = XStringAlignment.Far; break;
            }
            return format;
        }

        /// <summary>
        /// Fills and outlines an arc: the fill is a polygon through the flattened arc, and the
        /// outline is a true PdfSharp arc.
        /// </summary>
        private void SpoolArc(SchArc arc, Pnt origin)
        {
            var brush = GetBrush(arc);

            // Filling, and with it the flattening, is skipped when GetBrush returned the
            // transparent brush.
            if (brush != XBrushes.Transparent)
            {
                // Flattens to a polyline within a tolerance of SchToUnit(0.02) and closes it, so
                // the filled area is the region between the arc and the chord joining its ends.
                var flattenArc = arc.Arc.FlattenArc(DbBase.SchToUnit(0.02));
                flattenArc.Closed = true;
                var xpoints = new List<XPoint>(flattenArc.Count);
                foreach (var pnt in flattenArc.Pnts)
                {
                    xpoints.Add(new XPoint(ToMils(pnt.X).ToOriginX(origin), ToMils(pnt.Y).ToOriginY(origin)));
                }

                gfx.DrawPolygon(brush, xpoints.ToArray(), XFillMode.Alternate);
            }

            // DrawArc takes the bounding square's corner (centre minus radius on both axes) and a
            // side of twice the radius. The angles are mirrored: a StartAngle of 30 becomes 330,
            // and a sweep of 90 is drawn as -90.
            gfx.DrawArc(GetPen(arc),
                        ToMils(arc.Arc.Center.X).ToOriginX(origin) - arc.Arc.Radius.ToMils(),
                        ToMils(arc.Arc.Center.Y).ToOriginY(origin) - arc.Arc.Radius.ToMils(),
                        ToMils(arc.Arc.Radius * 2),
                        ToMils(arc.Arc.Radius * 2),
                        360 - arc.Arc.StartAngle,
                        -arc.Arc.GetSweep()
                );
        }

        /// <summary>
        /// Draws the ellipse inscribed in the circle's WorldBounds, using Left and Top as the
        /// corner, with pen and fill brush taken from the object's properties.
        /// </summary>
        private void SpoolCircle(SchCircle circle, Pnt origin)
        {
            gfx.DrawEllipse(GetPen(circle), GetBrush(circle),
                ToMils(circle.WorldBounds.Left).ToOriginX(origin),
                ToMils(circle.WorldBounds.Top).ToOriginY(origin),
                ToMils(circle.WorldBounds.Width),
                ToMils(circle.WorldBounds.Height));
        }

        /// <summary>
        /// Draws the segment P1–P2 with the object's pen; no fill applies.
        /// </summary>
        private void SpoolLine(SchLine line, Pnt origin)
        {
            gfx.DrawLine(GetPen(line),
                      ToMils(line.Seg.P1.X).ToOriginX(origin),
                      ToMils(line.Seg.P1.Y).ToOriginY(origin),
                      ToMils(line.Seg.P2.X).ToOriginX(origin),
                      ToMils(line.Seg.P2.Y).ToOriginY(origin)
                     );
        }

        /// <summary>
        /// Draws Rect with its Left and Top converted to page mils as the corner and its Width and
        /// Height as the size, using the object's pen and fill.
        /// </summary>
        private void SpoolRect(SchRect rect, Pnt origin)
        {
            gfx.DrawRectangle(GetPen(rect), GetBrush(rect),
                             new XRect(new XPoint(
                                           ToMils(rect.Rect.Left).ToOriginX(origin),
                                           ToMils(rect.Rect.Top).ToOriginY(origin)),
                                         new XSize(
                                           ToMils(rect.Rect.Width),
                                           ToMils(rect.Rect.Height))
                    )
            );
        }

        /// <summary>
        /// Queues an SchText instead of drawing it, using the world position and angle from
        /// GetWorldTransform; the stored point is both the text anchor and the rotation centre.
        /// </summary>
        private void SpoolText(SchText text, Pnt origin)
        {
            Pnt resultxy;
            double actualDegress;
            text.GetWorldTransform(out resultxy, out actualDegress);
            // Positive angles are negated, so the stored rotation is zero or negative: 90 becomes
            // -90, the same value SpoolPin uses for vertical labels. Negative angles are kept as
            // they are.
            if (actualDegress > 0)
            {
                actualDegress = -actualDegress;
            }

            // The angle is truncated to whole degrees. GetTextFont is called twice: once for the
            // size stored in FontSize, and once for the Font that SpoolTextLater uses when
            // Consolas is installed.
            pdfTexts.Add(new PdfText(text.CookedString, resultxy.X, resultxy.Y, (int) actualDegress, resultxy.X, resultxy.Y, (int)GetTextFont(text).Size, GetTextColor(text), text.Justify, origin, GetTextFont(text)));
        }

        /// <summary>
        /// Snapshot of one deferred text. Coordinates are in database units and become page mils
        /// only when SpoolTextLater draws it; Font is null for pin labels, which then get a font
        /// built from FontSize.
        /// </summary>
        private class PdfText
        {
            public String Text { get; private set; }
            public int LocationX { get; private set; }
            public int LocationY { get; private set; }
            public int Rotation { get; private set; }
            public int RotationX { get; private set; }
            public int RotationY { get; private set; }
            public int FontSize { get; private set; }
            public CadColor CadColor { get; private set; }
            public TextJust Justify { get; private set; }
            public Pnt Origin { get; private set; }
            public XFont Font { get; private set; }

            public PdfText(string text, int locationX, int locationY, int rotation, int rotationX, int rotationY, int fontSize, CadColor cadColor, TextJust justify, Pnt origin, XFont font)
            {
                Text = text;
                LocationX = locationX;
                LocationY = locationY;
                Rotation = rotation;
                RotationX = rotationX;
                RotationY = rotationY;
                FontSize = fontSize;
                CadColor = cadColor;
                Justify = justify;
                Origin = origin;
                Font = font;
            }
        }

        /// <summary>
        /// Draws one queued text, with '~' toggling strikethrough. The text is split on '~' and the
        /// parts alternate normal, struck, normal, so "A~B~C" strikes only B, and "~RST~" splits
        /// into an empty part, RST and an empty part, striking RST. Parts are placed one after
        /// another with a fixed per-character advance.
        /// </summary>
        private void SpoolTextLater(PdfText pdfText)
        {
            // The rotation is applied about the stored rotation point, converted like the anchor,
            // and undone by the Restore at the end so it does not carry into later texts.
            XGraphicsState prevXGraphicsState = gfx.Save();
            gfx.RotateAtTransform(pdfText.Rotation, new XPoint(ToMils(pdfText.RotationX).ToOriginX(pdfText.Origin), ToMils(pdfText.RotationY).ToOriginY(pdfText.Origin)));

            IEnumerable<string> arrayOfSubStrings = pdfText.Text.Split('~');
            bool isStrikethrough = false;

            int x = 0;

            CadColor cadColor = pdfText.CadColor;
            var brush = new XSolidBrush(XColor.FromArgb(cadColor.A, pdfText.CadColor.R, pdfText.CadColor.G, pdfText.CadColor.B));
            var format = DeltaJustify(pdfText.Justify);

            // The advance per character is 60% of the font size in integer arithmetic: FontSize 68
            // gives 68 × 6 / 10 = 40 mils. It is positive only for Near (left) alignment; centred
            // and right-aligned text advances leftwards from the anchor.
            int deltaX = ((format.Alignment == XStringAlignment.Near) ? 1 : -1) * pdfText.FontSize * 6 / 10;

            // Right and centred text is laid out from its end, so the parts are taken in reverse.
            // With an even number of parts the last one is struck, so the walk then starts struck.
            if (deltaX < 0)
            {
                arrayOfSubStrings = arrayOfSubStrings.Reverse();
                isStrikethrough = arrayOfSubStrings.Count() % 2 == 0;
            }

            // Font choice: Consolas (or the queued Font, if any) when Consolas is installed, else
            // Tahoma, else the first installed family, and each constructor failure drops to the
            // next fallback. The queued Font is ignored when Consolas is not installed.
            XFont font = null;
            var options = new XPdfFontOptions(PdfFontEncoding.Unicode, PdfFontEmbedding.Default);

            if (_isConsolasFontInstalled)
            {
                try
                {
                    if (pdfText.Font == null)
                    {
                        font = new XFont("Consolas", pdfText.FontSize);
                    }
                    else
                    {
                        font = pdfText.Font;
                    }
                }
                catch
                {
                    try
                    {
                        font = new XFont("Tahoma", pdfText.FontSize);
                    }
                    catch
                    {
                        font = new XFont(_anyInstalledFontName, pdfText.FontSize);
                    }
                }
            }
            else if (_isTahomaFontInstalled)
            {
                try
                {
                    font = new XFont("Tahoma", pdfText.FontSize);
                }
                catch
                {
                    font = new XFont(_anyInstalledFontName, pdfText.FontSize);
                }
            }
            else
            {
                font = new XFont(_anyInstalledFontName, pdfText.FontSize);
            }

            // The symbol font defaults to the main font and is replaced by Segoe UI Symbol only
            // when that family is installed and builds without throwing.
            var fontSymbol = font;

            if (_isSegoeUISymbolFontInstalled)
            {
                try
                {
                    fontSymbol = new XFont("Segoe UI Symbol", pdfText.FontSize);
                }
                catch
                {
                }
            }

            // Four variants are built with Unicode encoding: regular and strikeout for both the
            // main and the symbol font. A variant that cannot be built falls back to its base
            // font, in which case its parts are drawn in that base font's style, so a struck part
            // may show no line through it.
            XFont normalFont;
            XFont strikethroughFont;
            XFont normalFontSymbol;
            XFont strikethroughFontSymbol;

            try
            {
                normalFont = new XFont(font.FontFamily.Name, font.Size, XFontStyleEx.Regular, options);
            }
            catch
            {
                normalFont = font;
            }

            try
            {
                strikethroughFont = new XFont(font.FontFamily.Name, font.Size, XFontStyleEx.Strikeout, options);
            }
            catch
            {
                strikethroughFont = font;
            }

            try
            {
                normalFontSymbol = new XFont(fontSymbol.FontFamily.Name, fontSymbol.Size, XFontStyleEx.Regular, options);
            }
            catch
            {
                normalFontSymbol = fontSymbol;
            }

            try
            {
                strikethroughFontSymbol = new XFont(fontSymbol.FontFamily.Name, fontSymbol.Size, XFontStyleEx.Strikeout, options);
            }
            catch
            {
                strikethroughFontSymbol = fontSymbol;
            }

            // Each part is drawn at the anchor plus deltaX times the number of characters already
            // placed; with deltaX 40 and parts "AB" and "C", C lands 80 mils right of the anchor.
            foreach (var str in arrayOfSubStrings)
            {
                XFont selectedFont = isStrikethrough ? strikethroughFont : normalFont;
                // chars (for example "Ω") not symbols ("∂")
                if (str.Any(ch => Char.IsSymbol(ch)))
                {
                    // A part with any character Char.IsSymbol accepts (math, currency, modifier or
                    // other symbols) is drawn whole in the symbol font variant.
                    selectedFont = isStrikethrough ? strikethroughFontSymbol : normalFontSymbol;
                }

                gfx.DrawString(str, selectedFont, brush,
                               new XPoint(
                                          (pdfText.LocationX.ToMils() + deltaX * x).ToOriginX(pdfText.Origin),
                                          pdfText.LocationY.ToMils().ToOriginY(pdfText.Origin)
                                         ),
                               format);
                // The advance counts characters, not measured width. Empty parts add nothing to x
                // but still toggle the strikethrough state.
                x += str.Length;
                isStrikethrough = !isStrikethrough;
            }

            gfx.Restore(prevXGraphicsState);
        }

        /// <summary>
        /// Queues text given directly in database units, used for pin names and numbers; the null
        /// Font makes SpoolTextLater build one from fontSize.
        /// </summary>
        private void SpoolText(String text, int locationX, int locationY, int rotation, int rotationX, int rotationY, int fontSize, CadColor cadColor, TextJust justify, Pnt origin)
        {
            pdfTexts.Add(new PdfText(text, locationX, locationY, rotation, rotationX, rotationY, fontSize, cadColor, justify, origin, null));
        }

        /// <summary>
        /// Converts every vertex to page mils. A closed Poly is drawn as a polygon filled with the
        /// winding rule; an open one is drawn as a path of joined lines with the same pen and
        /// brush.
        /// </summary>
        private void SpoolPoly(SchPoly poly, Pnt origin)
        {
            var xpoints = new List<XPoint>(poly.Poly.Count);
            foreach (var pnt in poly.Poly.Pnts)
            {
                xpoints.Add(new XPoint(ToMils(pnt.X).ToOriginX(origin), ToMils(pnt.Y).ToOriginY(origin)));
            }

            if (poly.Poly.Closed)
            {
                gfx.DrawPolygon(GetPen(poly), GetBrush(poly),
                            xpoints.ToArray(),
                            XFillMode.Winding);
            }
            else
            {
                var xpath = new XGraphicsPath();
                xpath.AddLines(xpoints.ToArray());
                gfx.DrawPath(GetPen(poly), GetBrush(poly), xpath);
            }
        }

        /// <summary>
        /// A port draws nothing itself; each child is dispatched through SpoolSchemaObject with the
        /// same origin.
        /// </summary>
        private void SpoolPort(SchPort port, Pnt origin)
        {
            foreach (var dbBase in port.ChildList)
            {
                SpoolSchemaObject(dbBase, origin);
            }
        }

        /// <summary>
        /// A section draws nothing itself; its children are dispatched with the same origin.
        /// </summary>
        private void SpoolSection(SchSection section, Pnt origin)
        {
            foreach (var dbBase in section.ChildList)
            {
                SpoolSchemaObject(dbBase, origin);
            }
        }

        /// <summary>
        /// A part draws nothing itself; its children are dispatched in ChildList order with the
        /// same origin.
        /// </summary>
        private void SpoolPart(SchPart part, Pnt origin)
        {
            foreach (var dbBase in part.ChildList)
            {
                SpoolSchemaObject(dbBase, origin);
            }
        }

        /// <summary>
        /// Draws a wire as one polyline through its Corners, with a fixed width of SchToUnit(0.1)
        /// in mils and colour from HighlightColor, blue when unset.
        /// </summary>
        private void SpoolWire(SchWire wire, Pnt origin)
        {
            // A wire whose Count is under 2 draws nothing.
            if (wire.Count <2)
            {
                return;
            }

            var dbColor = (CadColor?)wire[SysPropId.HighlightColor];
            XColor wireColor = XColors.Blue;
            double wireWidth = (DbBase.SchToUnit(0.1)).ToMils();

            if (dbColor.HasValue)
            {
                wireColor = XColor.FromArgb(dbColor.Value.A, dbColor.Value.R, dbColor.Value.G, dbColor.Value.B);
            }

            var wirePen = new XPen(wireColor, wireWidth);

            var wireLines = new List<XPoint>(wire.Corners.Count);
            foreach (var pnt in wire.Corners.Pnts)
            {
                wireLines.Add(new XPoint(ToMils(pnt.X).ToOriginX(origin), ToMils(pnt.Y).ToOriginY(origin)));
            }
            gfx.DrawLines(wirePen, wireLines.ToArray());
        }

        /// <summary>
        /// Draws a pin: its line, queued name and number labels, a marker for unconnected or
        /// multiply wired pins, then any inversion bubble and clock chevron. Sizes are in database
        /// units and pass through ToMils and the origin conversions.
        /// </summary>
        private void SpoolPin(SchPin pin, Pnt origin)
        {
            // 68 is both the font size of the two labels and the base of the label gaps.
            const int defaultFontHeight68 = 68;

            // shorten the pin line to leave room for the logic circle
            int shapeSize = DbBase.SchToUnit(0.25);
            // For inverted shapes, the line is shortened at P2 by twice shapeSize, which equals
            // the diameter of the bubble drawn later.
            Seg pinLine = pin.PinSeg;
            if (pin.PinShape == PinShape.Inverted || pin.PinShape == PinShape.InvertedClock)
            {
                switch (pin.CookedPinOri)
                {
                    case PinOri.Top:
                        pinLine.P2.Y -= shapeSize * 2; break;
                    case PinOri.Bottom:
                        pinLine.P2.Y += shapeSize * 2; break;
                    case PinOri.Left:
                        pinLine.P2.X -= shapeSize * 2; break;
                    case PinOri.Right:
                        pinLine.P2.X += shapeSize * 2; break;
                }
            }

            // Pin lines always use black and a 10-mil pen, regardless of the pin's line
            // properties.
            gfx.DrawLine(new XPen(XColors.Black, 10),
                         pinLine.P1.X.ToMils().ToOriginX(origin),
                         pinLine.P1.Y.ToMils().ToOriginY(origin),
                         pinLine.P2.X.ToMils().ToOriginX(origin),
                         pinLine.P2.Y.ToMils().ToOriginY(origin)
                        );

            // The gaps come from a fifth of the font height: 68 / 5.0 = 13.6 mils converted to
            // units, times 3 for the name and times 2 for the number.
            int nameGap = 3 * Geom.Geom.MilToUnit(defaultFontHeight68 / 5.0); // begin of text relative to end of pinline
            int numGap = 2 * Geom.Geom.MilToUnit(defaultFontHeight68 / 5.0); // begin of text relative to end of pinline
            int numYOffset = 0;
            int nameYOffset = 0;
            Pnt originPinNum = new Pnt();
            Pnt originPinName = new Pnt();
            int rotationPinNum = 0;
            int rotationPinName = 0;

            int rotationX = 0;
            int rotationY = 0;

            TextJust justPinName = TextJust.UpperLeft;
            TextJust justPinNum = TextJust.UpperLeft;

            // Per orientation, the number sits numGap from P2 along X at P1's Y, and the name sits
            // nameGap from P2 on the opposite side at P2's Y. Top and Bottom reuse the X offsets
            // of Left and Right and rotate both labels by -90.
            switch (pin.CookedPinOri)
            {
                case PinOri.Left:
                    originPinNum = new Pnt(pin.OriginalPinSeg.P2.X - numGap, pin.OriginalPinSeg.P1.Y + numYOffset);
                    originPinName = new Pnt(pin.OriginalPinSeg.P2.X + nameGap, pin.OriginalPinSeg.P2.Y + nameYOffset);
                    rotationPinNum = 0;
                    rotationPinName = 0;
                    justPinName = TextJust.CenterLeft;
                    justPinNum = TextJust.UpperRight;
                    break;
                case PinOri.Right:
                    originPinNum = new Pnt(pin.OriginalPinSeg.P2.X + numGap, pin.OriginalPinSeg.P1.Y + numYOffset);
                    originPinName = new Pnt(pin.OriginalPinSeg.P2.X - nameGap, pin.OriginalPinSeg.P2.Y + nameYOffset);
                    rotationPinNum = 0;
                    rotationPinName = 0;
                    justPinName = TextJust.CenterRight;
                    justPinNum = TextJust.UpperLeft;
                    break;
                case PinOri.Top:
                    originPinNum = new Pnt(pin.OriginalPinSeg.P2.X - numGap, pin.OriginalPinSeg.P1.Y + numYOffset);
                    originPinName = new Pnt(pin.OriginalPinSeg.P2.X + nameGap, pin.OriginalPinSeg.P2.Y + nameYOffset);
                    rotationPinNum = -90;
                    rotationPinName = -90;
                    justPinName = TextJust.CenterLeft;
                    justPinNum = TextJust.UpperRight;
                    break;
                case PinOri.Bottom:
                    originPinNum = new Pnt(pin.OriginalPinSeg.P2.X + numGap, pin.OriginalPinSeg.P1.Y + numYOffset);
                    originPinName = new Pnt(pin.OriginalPinSeg.P2.X - nameGap, pin.OriginalPinSeg.P2.Y + nameYOffset);
                    rotationPinNum = -90;
                    rotationPinName = -90;
                    justPinName = TextJust.CenterRight;
                    justPinNum = TextJust.UpperLeft;
                    break;
            }

            // Offsets stored on the pin are added after the orientation-based placement.
            originPinNum = originPinNum + pin.NumOffset;
            originPinName = originPinName + pin.NameOffset;

            // Both labels rotate about the pin's world location, not about their own anchors.
            rotationX = pin.WorldLocation.X;
            rotationY = pin.WorldLocation.Y;

            // Default label colour, opaque dark grey (32, 32, 32), used for whichever of name or
            // number has no colour property.
            var color = new CadCore.CadColor(255, 32, 32, 32);

            var numColor = (CadColor?)pin[SysPropId.SchPinNumColor];
            var nameColor = (CadColor?)pin[SysPropId.SchPinNameColor];
            if (nameColor.HasValue)
            {
                SpoolText(pin.PinName, originPinName.X, originPinName.Y, rotationPinName, rotationX, rotationY, defaultFontHeight68, nameColor.Value, justPinName, origin);
            }
            else
            {
                SpoolText(pin.PinName, originPinName.X, originPinName.Y, rotationPinName, rotationX, rotationY, defaultFontHeight68, color, justPinName, origin);
            }

            if (numColor.HasValue)
            {
                SpoolText(pin.PinNum, originPinNum.X, originPinNum.Y, rotationPinNum, rotationX, rotationY, defaultFontHeight68, numColor.Value, justPinNum, origin);
            }
            else
            {
                SpoolText(pin.PinNum, originPinNum.X, originPinNum.Y, rotationPinNum, rotationX, rotationY, defaultFontHeight68, color, justPinNum, origin);
            }

            // A pin with no SubNet gets a square of side 2 × SchToUnit(0.4) around its location,
            // outlined in translucent red (alpha 200). The corner uses X minus and Y plus the half
            // side, taking the larger world Y as the top, as the tie and bubble code does.
            if (pin.SubNet == null)
            {
                int largeTiePadRadius = (DbBase.SchToUnit(0.4));
                Pnt location = pin.WorldLocation;
                var largeBounds = new XRect((location.X - largeTiePadRadius).ToMils().ToOriginX(origin), (location.Y + largeTiePadRadius).ToMils().ToOriginY(origin), (2 * largeTiePadRadius).ToMils(), (2 * largeTiePadRadius).ToMils());

                var color2 = new CadCore.CadColor(200, 200, 50, 50);
                double penThickness = (DbBase.SchToUnit(0.1).ToMils());

                gfx.DrawRectangle(new XPen(XColor.FromArgb(color2.A, color2.R, color2.G, color2.B), penThickness), largeBounds);

                // draw a cross on the tie
                if (pin.PinType == PinType.NC)
                {
                    // For NC pins, the cross spans both diagonals of the square, from its centre
                    // plus and minus half its width. The values pass through an int Seg, so
                    // fractions of a mil are dropped.
                    XPoint centerXtie = largeBounds.Center;

                    // These coordinates are already in page space, so they are drawn as they are.
                    var crossLine1 = new Seg((int)(centerXtie.X - largeBounds.Width / 2), (int)(largeBounds.Center.Y - largeBounds.Width / 2), (int)(largeBounds.Center.X + largeBounds.Width / 2), (int)(largeBounds.Center.Y + largeBounds.Width / 2));
                    gfx.DrawLine(new XPen(XColor.FromArgb(color2.A, color2.R, color2.G, color2.B), 10),
                                  crossLine1.P1.X,
                                  crossLine1.P1.Y,
                                  crossLine1.P2.X,
                                  crossLine1.P2.Y
                                 );

                    var crossLine2 = new Seg((int)(centerXtie.X - largeBounds.Width / 2), (int)(largeBounds.Center.Y + largeBounds.Width / 2), (int)(largeBounds.Center.X + largeBounds.Width / 2), (int)(largeBounds.Center.Y - largeBounds.Width / 2));
                    gfx.DrawLine(new XPen(XColor.FromArgb(color2.A, color2.R, color2.G, color2.B), 10),
                                  crossLine2.P1.X,
                                  crossLine2.P1.Y,
                                  crossLine2.P2.X,
                                  crossLine2.P2.Y
                                 );

                }
            }
            else
            {
                // A connected pin with more than one wire gets a filled blue dot of radius
                // SchToUnit(0.25) at its location.
                if (pin.WireCount > 1)
                {
                    int smallTiePadRadius = (DbBase.SchToUnit(0.25));
                    var tieBounds = new Circle(pin.WorldLocation, smallTiePadRadius);
                    gfx.DrawEllipse(XBrushes.Blue,
                                  (tieBounds.Center.X - tieBounds.Radius).ToMils().ToOriginX(origin), (tieBounds.Center.Y + tieBounds.Radius).ToMils().ToOriginY(origin),
                                  2 * tieBounds.Radius.ToMils(), 2 * tieBounds.Radius.ToMils());
                }
            }
            //pin logic draw
            int pinShapesize = DbBase.SchToUnit(0.25);

            // The bubble is centred one radius from PinSeg.P2 toward P1, with the side chosen by
            // comparing P1 and P2; a PinSeg with equal endpoints matches no branch and keeps the
            // default Circle.
            if (pin.PinShape == PinShape.Inverted || pin.PinShape == PinShape.InvertedClock)
            {
                var bubble = new Circle();
                if (pin.PinSeg.P1.X > pin.PinSeg.P2.X)  // Right
                {
                    bubble = new Circle(pin.PinSeg.P2.X + pinShapesize, pin.PinSeg.P2.Y, pinShapesize);
                }
                else if (pin.PinSeg.P1.X < pin.PinSeg.P2.X) // Left
                {
                    bubble = new Circle(pin.PinSeg.P2.X - pinShapesize, pin.PinSeg.P2.Y, pinShapesize);
                }
                else if (pin.PinSeg.P1.Y < pin.PinSeg.P2.Y) // up
                {
                    bubble = new Circle(pin.PinSeg.P2.X, pin.PinSeg.P2.Y - pinShapesize, pinShapesize);
                }
                else if (pin.PinSeg.P1.Y > pin.PinSeg.P2.Y) // down
                {
                    bubble = new Circle(pin.PinSeg.P2.X, pin.PinSeg.P2.Y + pinShapesize, pinShapesize);
                }

                double penThickness1 = (DbBase.SchToUnit(0.1).ToMils());
                var color1 = new CadCore.CadColor(255, 0, 0, 255);

                // Bubble and clock outlines use opaque blue (0, 0, 255) and a width of
                // SchToUnit(0.1) in mils.
                gfx.DrawEllipse(new XPen(XColor.FromArgb(color1.A, color1.R, color1.G, color1.B), penThickness1), 
                    (bubble.Center.X - bubble.Radius).ToMils().ToOriginX(origin), (bubble.Center.Y + bubble.Radius).ToMils().ToOriginY(origin),
                    2 * bubble.Radius.ToMils(), 2 * bubble.Radius.ToMils());
            }

            Poly poly = null;
            // The clock mark is an open chevron beyond P2, away from P1. For P1.X > P2.X, its ends
            // are 0.1 back from P2 and 0.4 above and below, and its tip is 0.5 back, all in
            // schematic units converted by SchToUnit.
            if (pin.PinShape == PinShape.Clock || pin.PinShape == PinShape.InvertedClock)
            {
                Pnt point1 = new Pnt();
                Pnt point2 = new Pnt();   
                Pnt point3 = new Pnt(); 
                if (pin.PinSeg.P1.X > pin.PinSeg.P2.X)  // Right
                {
                    point1 = new Pnt(pin.PinSeg.P2.X - DbBase.SchToUnit(0.1), pin.PinSeg.P2.Y - DbBase.SchToUnit(0.4));
                    point2 = new Pnt(pin.PinSeg.P2.X - DbBase.SchToUnit(0.5), pin.PinSeg.P2.Y);
                    point3 = new Pnt(pin.PinSeg.P2.X - DbBase.SchToUnit(0.1), pin.PinSeg.P2.Y + DbBase.SchToUnit(0.4));
                }
                else if (pin.PinSeg.P1.X < pin.PinSeg.P2.X) // Left
                {
                    point1 = new Pnt(pin.PinSeg.P2.X + DbBase.SchToUnit(0.1), pin.PinSeg.P2.Y - DbBase.SchToUnit(0.4));
                    point2 = new Pnt(pin.PinSeg.P2.X + DbBase.SchToUnit(0.5), pin.PinSeg.P2.Y);
                    point3 = new Pnt(pin.PinSeg.P2.X + DbBase.SchToUnit(0.1), pin.PinSeg.P2.Y + DbBase.SchToUnit(0.4));
                }
                else if (pin.PinSeg.P1.Y < pin.PinSeg.P2.Y) // up
                {
                    point1 = new Pnt(pin.PinSeg.P2.X - DbBase.SchToUnit(0.4), pin.PinSeg.P2.Y + DbBase.SchToUnit(0.1));
                    point2 = new Pnt(pin.PinSeg.P2.X, pin.PinSeg.P2.Y + DbBase.SchToUnit(0.5));
                    point3 = new Pnt(pin.PinSeg.P2.X + DbBase.SchToUnit(0.4), pin.PinSeg.P2.Y + DbBase.SchToUnit(0.1));
                }
                else if (pin.PinSeg.P1.Y > pin.PinSeg.P2.Y) // down
                {
                    point1 = new Pnt(pin.PinSeg.P2.X - DbBase.SchToUnit(0.4), pin.PinSeg.P2.Y - DbBase.SchToUnit(0.1));
                    point2 = new Pnt(pin.PinSeg.P2.X, pin.PinSeg.P2.Y - DbBase.SchToUnit(0.5));
                    point3 = new Pnt(pin.PinSeg.P2.X + DbBase.SchToUnit(0.4), pin.PinSeg.P2.Y - DbBase.SchToUnit(0.1));
                }
                poly = new Poly();
                poly.Add(new PolyPnt(point1));
                poly.Add(new PolyPnt(point2));
                poly.Add(new PolyPnt(point3));

                double penThickness2 = (DbBase.SchToUnit(0.1).ToMils());
                var color2 = new CadCore.CadColor(255, 0, 0, 255);

                var polyPoints = new List<XPoint>();
                foreach (var pnt in poly.Pnts)
                {
                    polyPoints.Add(new XPoint(pnt.X.ToMils().ToOriginX(origin), pnt.Y.ToMils().ToOriginY(origin)));
                }
                // DrawLines leaves the chevron open between its two ends.
                gfx.DrawLines(new XPen(XColor.FromArgb(color2.A, color2.R, color2.G, color2.B), penThickness2), polyPoints.ToArray());
            }
        }

        /// <summary>
        /// Draws a tie as a filled blue ellipse in its WorldBounds, with no outline.
        /// </summary>
        private void SpoolTie(SchTie tie, Pnt origin)
        {
             gfx.DrawEllipse(new XSolidBrush(XColors.Blue),
                              ToMils(tie.WorldBounds.Left).ToOriginX(origin),
                              ToMils(tie.WorldBounds.Top).ToOriginY(origin),
                              ToMils(tie.WorldBounds.Width),
                              ToMils(tie.WorldBounds.Height)
                             );
        }

        private void SpoolShape(SchShape shape, Pnt origin)
        {
        }

        private void SpoolSchsubNet(SchSubNet schSubNet, Pnt origin)
        {
            
        }

        private void SpoolSchSymbolSet(SchSymbolSet schSymbolSet, Pnt origin)
        {
            // Only SectionList is walked for a symbol set; each section is spooled in order.
            foreach (var schSection in schSymbolSet.SectionList)
            {
                SpoolSection(schSection, origin);
            }
        }

        private void SpoolSchSymbol(SchSymbol schSymbol, Pnt origin)
        {
            // Each child of the symbol goes back through SpoolSchemaObject with the same origin.
            foreach (var dbBase in schSymbol.ChildList)
            {
                SpoolSchemaObject(dbBase, origin);
            }
        }

        private void SpoolSchemaObject(DbBase obj, Pnt origin)
        {
            // Routes an object by ClassId to its Spool method, and class ids without a case are
            // ignored. The casts use as, so an object whose type does not match its ClassId
            // reaches the method as null.
            switch (obj.ClassId)
            {
                case DbClassId.SchArc:     SpoolArc(obj as SchArc, origin); break;
                case DbClassId.SchCircle:  SpoolCircle(obj as SchCircle, origin); break;
                case DbClassId.SchLine:    SpoolLine(obj as SchLine, origin); break;
                case DbClassId.SchPage:    SpoolPage(obj as SchPage, origin); break;
                case DbClassId.SchPart:    SpoolPart(obj as SchPart, origin); break;
                case DbClassId.SchPin:     SpoolPin(obj as SchPin, origin); break;
                case DbClassId.SchPoly:    SpoolPoly(obj as SchPoly, origin); break;
                case DbClassId.SchPort:    SpoolPort(obj as SchPort, origin); break;
                case DbClassId.SchRect:    SpoolRect(obj as SchRect, origin); break;
                case DbClassId.SchSection: SpoolSection(obj as SchSection, origin); break;
                case DbClassId.SchShape:   SpoolShape(obj as SchShape, origin); break;
                case DbClassId.SchSubNet:    SpoolSchsubNet(obj as SchSubNet, origin); break;
                case DbClassId.SchSymbol:  SpoolSchSymbol(obj as SchSymbol, origin); break;
                case DbClassId.SchSymbolSet: SpoolSchSymbolSet(obj as SchSymbolSet, origin); break;
                case DbClassId.SchText:    SpoolText(obj as SchText, origin); break;
                case DbClassId.SchTie:     SpoolTie(obj as SchTie, origin); break;
                case DbClassId.SchWire:    SpoolWire(obj as SchWire, origin); break;
            }
        }

        private void SpoolPage(SchPage page, Pnt origin)
        {
            // Each top-level child is spooled in its own try block, so an exception only writes
            // its message to standard error and the rest of the page still draws. An error deeper
            // in a child's subtree stops the rest of that child.
            foreach (var dbBase in page.ChildList)
            {
                try
                {
                    SpoolSchemaObject(dbBase, origin);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Renders one schematic page as a new page of document. Order matters: the text queue is
        /// reset and gfx is created before the tree is spooled, and queued text is drawn last.
        /// </summary>
        public void GeneratePage(PdfDocument document, SchPage page)
        {
            PdfPage p = document.AddPage();

            // The page size is the page's world bounds converted to inches.
            p.Width = XUnit.FromInch(page.WorldBounds.Width.ToInch());
            p.Height = XUnit.FromInch(page.WorldBounds.Height.ToInch());

            pdfTexts = new List<PdfText>();

            gfx = XGraphics.FromPdfPage(p);

            // About 0.072 points per unit makes one drawing unit a mil (72 points per inch, 1000
            // mils per inch), so every coordinate below is passed in mils.
            gfx.ScaleTransform(0.07200046080294914, 0.07200046080294914);

            // The origin is (0, page height in mils), which every ToOriginX and ToOriginY
            // conversion below receives.
            SpoolPage(page, new Pnt(0, ToMils(page.WorldBounds.Height)));

            // Drawing text after all geometry puts it on top of any shape it overlaps.
            foreach (var pdfText in pdfTexts)
            {
                SpoolTextLater(pdfText);
            }
        }
    }
}
