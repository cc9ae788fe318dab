/*
 * Turns one schematic page into SVG markup. GeneratePage clears two shared lists, then walks the
 * page's object tree through SpoolSchemaObject, which picks a handler by ClassId. Leaf handlers
 * add one SVG shape each, and container handlers send every child back through the dispatcher. Pin
 * graphics collect in a second list that is appended after all other shapes before the SVG
 * generator writes into the caller's StringBuilder. Both lists are instance fields, so calls on
 * one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Framework.CadObject.Sch;
using Geom;
using CadCore;
using Framework.CadObject;
using SVG.Text;

namespace SLLocalSpooler
{
    /// <summary>
    /// Holds per-page spooling state; one instance can serve many pages only because GeneratePage
    /// empties both lists before each run.
    /// </summary>
    class SchemaToSVG
    {
        #region fields
        /// <summary>
        /// A collection of SVGObjects that will be used to generate SVG file output;
        /// </summary>
        List<SVG.SVGObject> SVGobjects = new List<SVG.SVGObject>();

        /// <summary>
        /// Pin lines, labels and pin markers, kept apart from SVGobjects so GeneratePage can place
        /// them after every other shape in the output.
        /// </summary>
        List<SVG.SVGObject> SVGpins = new List<SVG.SVGObject>();

        #endregion

        /// <summary>
        /// Each leaf handler passes the schematic object itself to the matching SVG shape
        /// constructor and appends the result in tree-walk order.
        /// </summary>
        void SpoolArc(SchArc arc)
        {
            SVGobjects.Add(new SVG.Basic_Shapes.SVGArc(arc));
        }

        void SpoolCircle(SchCircle circle)
        {
            SVGobjects.Add(new SVG.Basic_Shapes.SVGCircle(circle));
        }

        void SpoolLine(SchLine line)
        {
            SVGobjects.Add(new SVG.Basic_Shapes.SVGLine(line));
        }

        void SpoolRect(SchRect rect)
        {
            SVGobjects.Add(new SVG.Basic_Shapes.SVGRect(rect));
        }

        void SpoolText(SchText text)
        {
            SVGobjects.Add(new SVG.Text.SVGText(text));
        }

        void SpoolPoly(SchPoly poly)
        {
            // Closed polygons become an SVG polygon and open ones a polyline, both built from the
            // same SchPoly.
            if(poly.Poly.Closed) SVGobjects.Add(new SVG.Basic_Shapes.SVGPoly(poly));
            else SVGobjects.Add(new SVG.Basic_Shapes.SVGPolyline(poly));
        }

        void SpoolPort(SchPort port)
        {
            // Containers draw nothing themselves; each child goes back through SpoolSchemaObject,
            // so nesting of any depth is followed.
            foreach (DbBase obj in port.ChildList)
                SpoolSchemaObject(obj);
        }

        void SpoolSection(SchSection section)
        {
            foreach (DbBase obj in section.ChildList)
                SpoolSchemaObject(obj);
        }

        void SpoolPart(SchPart part)
        {
            foreach (DbBase obj in part.ChildList)
                SpoolSchemaObject(obj);
        }

        void SpoolWire(SchWire wire)
        {
            CadColor? wireColor;
            // The property value is cast to a nullable colour; when it is null the polyline is
            // built without a colour argument.
            wireColor = (CadColor?)wire[SysPropId.SchWireColor];

            if (wireColor != null) SVGobjects.Add(new SVG.Basic_Shapes.SVGPolyline(wire.Corners, wireColor.Value));
            else SVGobjects.Add(new SVG.Basic_Shapes.SVGPolyline(wire.Corners));
        }

        #region Pin generation methods
        /// <summary>
        /// Draws a pin from several parts: its line, its name and number labels, a badge for
        /// unconnected pins or a circle for multi-wire joints, an inversion circle, and a clock
        /// wedge. Everything goes to SVGpins except the unconnected-pin rectangle.
        /// </summary>
        void SpoolPin(SchPin pin)
        {
            // A quarter schematic unit in database units, used twice (0.5 units) to move the line
            // end of inverted pins.
            int offset = DbBase.SchToUnit(0.25);
            Seg pinSeg = pin.PinSeg;
            CadColor? nameColor, numColor;
            string name, num;
            // Label extents scale from the text size: 68 / 5 = 13.6 mil, so widthNum is twice
            // MilToUnit(13.6), widthName three times it, and both heights once. Both sizes are 68,
            // so swapping them in the width formulas changes nothing here.
            int nameSize = 68, numSize = 68;
            TextJust nameTextJust = TextJust.LowerRight, numTextJust = TextJust.LowerRight;
            int widthNum = 2 * Geom.Geom.MilToUnit((double)nameSize / 5.0);
            int widthName = 3 * Geom.Geom.MilToUnit((double)numSize / 5.0);
            int heightName = Geom.Geom.MilToUnit((double)nameSize / 5.0);
            int heightNum = Geom.Geom.MilToUnit((double)numSize / 5.0);
            Pnt pntName = new Pnt();
            Pnt pntNum = new Pnt();
            int rotateName = 0;
            int rotateNum = 0;
            int pivotX = 0;
            int pivotY = 0;
            // For inverted and inverted-clock pins, P2 of the drawn segment moves by 0.5 units in
            // the pin's direction. For example, a Top pin has its P2.Y lowered by 2 × offset.
            if (pin.PinShape == PinShape.Inverted || pin.PinShape == PinShape.InvertedClock)
            {
                switch (pin.CookedPinOri)
                {
                    case PinOri.Top:
                        pinSeg.P2.Y -= offset * 2;
                        break;
                    case PinOri.Bottom:
                        pinSeg.P2.Y += offset * 2;
                        break;
                    case PinOri.Left:
                        pinSeg.P2.X -= offset * 2;
                        break;
                    case PinOri.Right:
                        pinSeg.P2.X += offset * 2;
                        break;
                }
            }
            // The line is added after the inversion adjustment, so it uses the moved end point.
            SVGpins.Add(new SVG.Basic_Shapes.SVGLine(pinSeg, "black"));


            nameColor = (CadColor?)pin[SysPropId.SchPinNameColor];
            numColor = (CadColor?)pin[SysPropId.SchPinNumColor];
            // Tilde characters are removed from the name and number before they are drawn.
            name = pin.PinName.Replace("~", "");
            num = pin.PinNum.Replace("~", "");

            // Label anchors come from OriginalPinSeg, not the adjusted segment. Each anchor sits
            // widthNum or widthName to one side of P2 and is raised by the text height. Top and
            // Bottom reuse the Left and Right offsets and add a -90 rotation. An orientation not
            // listed keeps the default points, zero rotation and LowerRight justification.
            switch (pin.CookedPinOri)
            {
                case PinOri.Left:
                    pntNum = new Pnt(pin.OriginalPinSeg.P2.X - widthNum, pin.OriginalPinSeg.P1.Y + heightNum);
                    pntName = new Pnt(pin.OriginalPinSeg.P2.X + widthName, pin.OriginalPinSeg.P2.Y + heightName);
                    rotateNum = 0;
                    rotateName = 0;
                    numTextJust = TextJust.LowerLeft;
                    nameTextJust = TextJust.CenterRight;
                    break;
                case PinOri.Right:
                    pntNum = new Pnt(pin.OriginalPinSeg.P2.X + widthNum, pin.OriginalPinSeg.P1.Y + heightNum);
                    pntName = new Pnt(pin.OriginalPinSeg.P2.X - widthName, pin.OriginalPinSeg.P2.Y + heightName);
                    rotateNum = 0;
                    rotateName = 0;
                    numTextJust = TextJust.LowerRight;
                    nameTextJust = TextJust.CenterLeft;
                    break;
                case PinOri.Top:
                    pntNum = new Pnt(pin.OriginalPinSeg.P2.X - widthNum, pin.OriginalPinSeg.P1.Y + heightNum);
                    pntName = new Pnt(pin.OriginalPinSeg.P2.X + widthName, pin.OriginalPinSeg.P2.Y + heightName);
                    rotateNum = -90;
                    rotateName = -90;
                    numTextJust = TextJust.LowerLeft;
                    nameTextJust = TextJust.CenterRight;
                    break;
                case PinOri.Bottom:
                    pntNum = new Pnt(pin.OriginalPinSeg.P2.X + widthNum, pin.OriginalPinSeg.P1.Y + heightNum);
                    pntName = new Pnt(pin.OriginalPinSeg.P2.X - widthName, pin.OriginalPinSeg.P2.Y + heightName);
                    rotateNum = -90;
                    rotateName = -90;
                    numTextJust = TextJust.LowerRight;
                    nameTextJust = TextJust.CenterLeft;
                    break;
            }
            // Per-pin label offsets are added after the orientation placement, so they shift text
            // relative to the computed anchor.
            pntNum += pin.NumOffset;
            pntName += pin.NameOffset;
            // Rotation pivots on the pin's world location, so vertical labels turn about the pin
            // rather than about their own anchor point.
            pivotX = pin.WorldLocation.X;
            pivotY = pin.WorldLocation.Y;
            // Fallback colour used for the name or number when the pin has no colour property for
            // it.
            CadColor defaultColor = new CadColor(255, 32, 32, 32);

            if (nameColor != null) SVGpins.Add(new SVG.Text.SVGText(name, pntName.X, pntName.Y, rotateName, pivotX, pivotY, nameSize, nameColor.Value, nameTextJust));
            else SVGpins.Add(new SVG.Text.SVGText(name, pntName.X, pntName.Y, rotateName, pivotX, pivotY, nameSize, defaultColor, nameTextJust));


            if (numColor != null) SVGpins.Add(new SVG.Text.SVGText(num, pntNum.X, pntNum.Y, rotateNum, pivotX, pivotY, numSize, numColor.Value, numTextJust));
            else SVGpins.Add(new SVG.Text.SVGText(num, pntNum.X, pntNum.Y, rotateNum, pivotX, pivotY, numSize, defaultColor, numTextJust));



            if (pin.SubNet == null)     // if pin is not tied
            {
                // tie to badge(highlight) nets with no connections
                int badge_offset = DbBase.SchToUnit(0.4);   // marker offset

                Pnt pnt = pin.WorldLocation;
                // Square of side 2 × badge_offset (0.8 units) centred on the pin. It goes to
                // SVGobjects, so it is emitted before all pin graphics.
                Rct rect = new Rct(pnt.X - badge_offset, pnt.Y - badge_offset,
                                   pnt.X + badge_offset, pnt.Y + badge_offset);

                CadColor badgeColor = new CadColor(200, 200, 50, 50);
                SVGobjects.Add(new SVG.Basic_Shapes.SVGRect(rect, badgeColor));
                // No-connect pins also get an X: two diagonals from the centre ± half the width,
                // which run corner to corner across the square.
                if (pin.PinType == PinType.NC)
                {
                    Seg seg;
                    seg = new Seg(rect.Center.X - (rect.Width / 2), rect.Center.Y - (rect.Width / 2), rect.Center.X + (rect.Width / 2), rect.Center.Y + (rect.Width / 2));
                    SVGpins.Add(new SVG.Basic_Shapes.SVGLine(seg, badgeColor));

                    seg = new Seg(rect.Center.X - (rect.Width / 2), rect.Center.Y + (rect.Width / 2), rect.Center.X + (rect.Width / 2), rect.Center.Y - (rect.Width / 2));
                    SVGpins.Add(new SVG.Basic_Shapes.SVGLine(seg, badgeColor));
                }
            }
            else
                if (pin.WireCount > 1) // badge
            {
                // Connected pins with more than one wire get a blue circle of radius 0.25 units at
                // the pin; a pin with exactly one wire gets no marker.
                int sub_net_offset = DbBase.SchToUnit(0.25);
                Geom.Circle circle1 = new Circle(pin.WorldLocation, sub_net_offset);
                SVGpins.Add(new SVG.Basic_Shapes.SVGCircle(circle1, "blue"));
            }
            int offsetRadius = DbBase.SchToUnit(0.25);
            // The inversion circle touches P2 and lies on the P1 side. X is compared first, then
            // Y. For example, P1.X > P2.X puts the centre at P2.X + r. If P1 equals P2, none of
            // the branches match and the default Circle is drawn.
            if (pin.PinShape == PinShape.Inverted || pin.PinShape == PinShape.InvertedClock)
            {
                Geom.Circle circle;
                circle = new Circle();
                if (pin.PinSeg.P1.X > pin.PinSeg.P2.X)
                {
                    circle = new Circle(pin.PinSeg.P2.X + offsetRadius, pin.PinSeg.P2.Y, offsetRadius);
                }
                else if (pin.PinSeg.P1.X < pin.PinSeg.P2.X)
                {
                    circle = new Circle(pin.PinSeg.P2.X - offsetRadius, pin.PinSeg.P2.Y, offsetRadius);
                }
                else if (pin.PinSeg.P1.Y < pin.PinSeg.P2.Y)
                {
                    circle = new Circle(pin.PinSeg.P2.X, pin.PinSeg.P2.Y - offsetRadius, offsetRadius);
                }
                else if (pin.PinSeg.P1.Y > pin.PinSeg.P2.Y)
                {
                    circle = new Circle(pin.PinSeg.P2.X, pin.PinSeg.P2.Y + offsetRadius, offsetRadius);
                }
                
                // Stroke width is 0.1 schematic units; the colour is fixed for both the inversion
                // circle and the clock wedge.
                int thicknessCircle = DbBase.SchToUnit(0.1);
                CadColor colorCircle = new CadColor(255, 0, 0, 255);

                SVGpins.Add(new SVG.Basic_Shapes.SVGCircle(circle, colorCircle, thicknessCircle));
            }

            Poly polyShape = null;
            // The clock wedge is three points on the side of P2 away from P1. Its tip lies 0.5
            // units past P2, and its arms end 0.1 units past P2 and 0.4 units to either side. For
            // example, with P1.X > P2.X the tip is at (P2.X - 0.5 units, P2.Y). An inverted clock
            // pin gets both the circle and the wedge.
            if (pin.PinShape == PinShape.Clock || pin.PinShape == PinShape.InvertedClock)
            {
                
                Pnt pnt1 = new Pnt();
                Pnt pnt2 = new Pnt();
                Pnt pnt3 = new Pnt();

                if (pin.PinSeg.P1.X > pin.PinSeg.P2.X)
                {
                    pnt1 = new Pnt(pin.PinSeg.P2.X - DbBase.SchToUnit(0.1), pin.PinSeg.P2.Y - DbBase.SchToUnit(0.4));
                    pnt2 = new Pnt(pin.PinSeg.P2.X - DbBase.SchToUnit(0.5), pin.PinSeg.P2.Y);
                    pnt3 = new Pnt(pin.PinSeg.P2.X - DbBase.SchToUnit(0.1), pin.PinSeg.P2.Y + DbBase.SchToUnit(0.4));
                }
                else if (pin.PinSeg.P1.X < pin.PinSeg.P2.X)
                {
                    pnt1 = new Pnt(pin.PinSeg.P2.X + DbBase.SchToUnit(0.1), pin.PinSeg.P2.Y - DbBase.SchToUnit(0.4));
                    pnt2 = new Pnt(pin.PinSeg.P2.X + DbBase.SchToUnit(0.5), pin.PinSeg.P2.Y);
                    pnt3 = new Pnt(pin.PinSeg.P2.X + DbBase.SchToUnit(0.1), pin.PinSeg.P2.Y + DbBase.SchToUnit(0.4));
                }
                else if (pin.PinSeg.P1.Y < pin.PinSeg.P2.Y)
                {
                    pnt1 = new Pnt(pin.PinSeg.P2.X - DbBase.SchToUnit(0.4), pin.PinSeg.P2.Y + DbBase.SchToUnit(0.1));
                    pnt2 = new Pnt(pin.PinSeg.P2.X, pin.PinSeg.P2.Y + DbBase.SchToUnit(0.5));
                    pnt3 = new Pnt(pin.PinSeg.P2.X + DbBase.SchToUnit(0.4), pin.PinSeg.P2.Y + DbBase.SchToUnit(0.1));
                }
                else if (pin.PinSeg.P1.Y > pin.PinSeg.P2.Y)
                {
                    pnt1 = new Pnt(pin.PinSeg.P2.X - DbBase.SchToUnit(0.4), pin.PinSeg.P2.Y - DbBase.SchToUnit(0.1));
                    pnt2 = new Pnt(pin.PinSeg.P2.X, pin.PinSeg.P2.Y - DbBase.SchToUnit(0.5));
                    pnt3 = new Pnt(pin.PinSeg.P2.X + DbBase.SchToUnit(0.4), pin.PinSeg.P2.Y - DbBase.SchToUnit(0.1));
                }

                polyShape = new Poly();
                polyShape.Add(new PolyPnt(pnt1));
                polyShape.Add(new PolyPnt(pnt2));
                polyShape.Add(new PolyPnt(pnt3));
                int thicknessPoly = DbBase.SchToUnit(0.1);
                CadColor colorPoly = new CadColor(255, 0, 0, 255);

                // Drawn as an open polyline, so the wedge has no closing edge.
                SVGpins.Add(new SVG.Basic_Shapes.SVGPolyline(polyShape, colorPoly, thicknessPoly));
            }
        }
        #endregion

        void SpoolTie(SchTie tie)
        {
            // Ties become a blue circle at their world location, with a radius of half their
            // bounds width.
            Geom.Circle circle = new Circle(tie.WorldLocation, tie.WorldBounds.Width / 2);
            SVGobjects.Add(new SVG.Basic_Shapes.SVGCircle(circle, "blue"));
        }

        /// <summary>
        /// Shapes and subnets produce no output even though the dispatcher routes them here.
        /// </summary>
        void SpoolShape(SchShape shape)
        {
        }
        void SpoolSchsubNet(SchSubNet schSubNet)
        {
        }
        void SpoolSchSymbolSet(SchSymbolSet schSymbolSet)
        {
            // Symbol sets are walked through SectionList, not ChildList, and each entry is spooled
            // as a section.
            foreach (SchSection section in schSymbolSet.SectionList)
                SpoolSection(section);
        }

        void SpoolSchSymbol(SchSymbol schSymbol)
        {
            foreach (DbBase obj in schSymbol.ChildList)
                SpoolSchemaObject(obj);
        }

        void SpoolSchemaObject(DbBase obj)
        {
            // Class IDs without a case are skipped silently. The page case lets nested pages
            // recurse through SpoolPage.
            switch (obj.ClassId)
            {
                case DbClassId.SchArc: SpoolArc(obj as SchArc); break;

                case DbClassId.SchCircle: SpoolCircle(obj as SchCircle); break;

                case DbClassId.SchLine: SpoolLine(obj as SchLine); break;

                case DbClassId.SchPage: SpoolPage(obj as SchPage); break;

                case DbClassId.SchPart: SpoolPart(obj as SchPart); break;

                case DbClassId.SchPin: SpoolPin(obj as SchPin); break;

                case DbClassId.SchPoly: SpoolPoly(obj as SchPoly); break;

                case DbClassId.SchPort: SpoolPort(obj as SchPort); break;

                case DbClassId.SchRect: SpoolRect(obj as SchRect); break;

                case DbClassId.SchSection: SpoolSection(obj as SchSection); break;

                case DbClassId.SchShape: SpoolShape(obj as SchShape); break;

                case DbClassId.SchSubNet: SpoolSchsubNet(obj as SchSubNet); break;

                case DbClassId.SchSymbol: SpoolSchSymbol(obj as SchSymbol); break;

                case DbClassId.SchSymbolSet: SpoolSchSymbolSet(obj as SchSymbolSet); break;

                case DbClassId.SchText: SpoolText(obj as SchText); break;

                case DbClassId.SchTie: SpoolTie(obj as SchTie); break;

                case DbClassId.SchWire: SpoolWire(obj as SchWire); break;
            }
        }

        void SpoolPage(SchPage page)
        {
            // Children are spooled in list order, which fixes the order of SVGobjects and so the
            // drawing order in the output.
            foreach (DbBase obj in page.ChildList)
            {
                SpoolSchemaObject(obj);
            }
        }

        /// <summary>
        /// Generates an SVG output for a specific page and adds the string into a defined StringBuilder
        /// </summary>
        /// <param name="page"></param>
        /// <param name="pageNumber"></param>
        /// <param name="schematicSVG"></param>
        public void GeneratePage(SchPage page, int pageNumber, ref StringBuilder schematicSVG)
        {
            // Clearing both lists drops the previous page's shapes before this page is walked.
            SVGobjects.Clear();
            SVGpins.Clear();
            SpoolPage(page);

            // Pin graphics come after every shape in SVGobjects, including the unconnected-pin
            // badge rectangles added during the walk.
            SVGobjects.AddRange(SVGpins);
            // The canvas starts at 0,0 and takes only the width and height of the page's world
            // bounds, not its origin.
            SVG.SVGGenerator generator = new SVG.SVGGenerator(0, 0, page.WorldBounds.Width, page.WorldBounds.Height);
            generator.Generate(SVGobjects, pageNumber, page.Name, ref schematicSVG);
        }
    }
}
