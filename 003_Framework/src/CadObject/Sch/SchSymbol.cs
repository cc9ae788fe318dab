/*
 * Models a schematic symbol as a container of child objects (pins, text, lines, arcs, circles,
 * rectangles and polygons) held in local coordinates and placed in the world through the symbol's
 * transform. The Name, SwapId and LibGuid setters record each change through ChangeValue so it can
 * be undone. Serialize writes the symbol attributes plus a BitBucket element holding the supported
 * children. DeSerialize rebuilds those children, then removes outline lines of one fixed size and
 * merges chains of connected lines into SchPoly children, so a loaded symbol can differ from its
 * XML. Flip mirrors every child about the grid-snapped centre of the graphic bounds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Linq;
using Framework.CadObject.Sch;
using Framework.Undo;
using CadCore;
using Geom;

namespace Framework.CadObject.Sch
{
    public class SchSymbol : DbBase, IXmlSerialize
    {

        public override DbClassId ClassId
        {
            get { return DbClassId.SchSymbol; }
        }

        public override DbClassBits ClassBit
        {
            get { return base.ClassBit | DbClassBits.SchSymbolBit; }
        }

        /// <summary>
        /// Backing fields for Name, SwapId and LibGuid. The property setters write them through
        /// ChangeValue, while DeepCopy writes _symbolName and _libGuid directly.
        /// </summary>
        protected string _symbolName = "";
        protected int _swapId = 0;
        protected Guid _libGuid;

        /// <summary>
        /// Child objects in insertion order. ChildList exposes a read-only view of this same list,
        /// so index-based loops over ChildList see removals at once.
        /// </summary>
        internal List<DbBase> _childList = new List<DbBase>();
        protected Props _props = new Props();

        public override String Name
        {
            get { return _symbolName; }
            set
            {
                ChangeValue(12001,
                    _symbolName,
                    () => _symbolName = value,
                    (String oldVal) => { Name = oldVal; },
                    false
                );
            }
        }

        public int SwapId
        {
            set
            {
                ChangeValue(12202,
                    _swapId,
                    () => _swapId = value,
                    (Int32 oldVal) => { SwapId = oldVal; },
                    false
                );
            }
            get { return _swapId; }
        }

        public Guid LibGuid
        {
            set
            {
                ChangeValue(12203,
                    _libGuid,
                    () => _libGuid = value,
                    (Guid oldVal) => { LibGuid = oldVal; },
                    false
                );
            }
            get { return _libGuid; }
        }

        public override Props Props
        {
            get { return _props; }
        }

        public override ReadOnlyCollection<DbBase> ChildList
        {
            get { return _childList.AsReadOnly(); }
        }

        public override int ChildCount
        {
            get { return _childList.Count; }
        }

        public override Geom.Rct LocalBounds
        {
            get
            {
                // Starts from Geom.Rct.InvalidRect and grows with each non-text child, so a symbol
                // with only text children, or no children, returns that starting rectangle.
                // Leaving text out means labels do not shift the bounds that Flip uses for its
                // pivot.
                Geom.Rct rc = new Geom.Rct(Geom.Rct.InvalidRect);

                foreach (var child in _childList)
                {
                    // Skip sym name, part ref, etc.
                    if (child is SchText)
                        continue;
                    rc.Union(child.LocalBounds);
                }
                return rc;
            }
        }

        public override Geom.Rct WorldBounds
        {
            get
            {
                Geom.Shape shape = LocalBounds;
                TransformToWorld(ref shape);
                // After a rotation the transformed bounds may no longer be axis-aligned, so the
                // method returns the bounding box of the transformed shape.
                return shape.Bounds(0);
            }
        }

        protected override void DoAddChild(DbBase child)
        {
             _childList.Add(child);
        }

        protected override void DoRemoveChild(DbBase child)
        {
            _childList.Remove(child);
        }

        public SchPin GetLastPin()
        {
            // Returns the pin added last in child order, or null when the symbol has no pins.
            return _childList.OfType<SchPin>().LastOrDefault();
        }


        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);
            // Add the attributes
            elem.Add(new XAttribute("SymbolName", Name));

            // LibGuid is written only when the symbol has no parent, sits in a library, or has a
            // parent that is neither a SchSymbolSet nor a SchPage.
            if (Parent == null || Parent.ClassId == DbClassId.DbLibrary ||
                (!(Parent is SchSymbolSet) && !(Parent is SchPage)))
            {
                elem.Add(new XAttribute("LibGuid", LibGuid.ToString()));
            }

            // Add child objects in bit bucket
            XElement childList = new XElement("BitBucket");
            foreach (var child in ChildList)
            {
                XElement el = null;
                // Each supported child class maps to its own element name, which DeSerialize maps
                // back. Children of any other class are left out of the BitBucket.
                switch (child.ClassId)
                {
                    case DbClassId.SchPin: el = new XElement("Pin"); break;
                    case DbClassId.SchText: el = new XElement("SchText"); break;
                    case DbClassId.SchRect: el = new XElement("Rect"); break;
                    case DbClassId.SchLine: el = new XElement("Line"); break;
                    case DbClassId.SchArc: el = new XElement("Arc"); break;
                    case DbClassId.SchCircle: el = new XElement("Circle"); break;
                    case DbClassId.SchPoly: el = new XElement("Poly"); break;
                }
                // Default clause omitted - many objects are not serialized
                if (el != null)
                {
                    child.Serialize(el);
                    childList.Add(el);
                }
            }
            elem.Add(childList);
            return true;
        }

        /// <summary>
        /// Removes every SchLine whose horizontal and vertical extents have exactly the magnitudes
        /// 410000 and 205000, in either direction, and keeps all other children. Iterating from the
        /// last index down keeps the indices still to be visited valid after each removal.
        /// </summary>
        private void StripSymbol( SchSymbol sym)
        {
            // Strip out the outline graphic
            for (int i = sym.ChildCount - 1; i >= 0 ; i--)
            {
                if (sym.ChildList[i] is SchLine)
                {
                    SchLine line = sym.ChildList[i] as SchLine;
                    int xLen = line.LocalSeg.P2.X - line.LocalSeg.P1.X;
                    int yLen = line.LocalSeg.P2.Y - line.LocalSeg.P1.Y;
                    if (Math.Abs(xLen) == 410000 &&
                        Math.Abs(yLen) == 205000)
                    {
                        sym.RemoveChild(sym.ChildList[i]);
                    }
                }
            }
        }


        int FlipPnt(int p, int x)
        {
	        // Mirrors coordinate p about x. For p = 3 and x = 5 the result is 7, and a point on
	        // the pivot stays where it is.
	        return 2 * x - p;
        }
        public void Flip( bool flipHorz, Geom.Pnt gridSize )
        {
            // Flip the symbol
            if (Rotation == 90 || Rotation == 270)
                flipHorz = !flipHorz;

            // The pivot is snapped to the grid so that mirrored grid-aligned coordinates stay on
            // the grid, because 2x - p of two grid multiples is again a grid multiple.
            Geom.Pnt flipPivot = LocalBounds.Center;
            flipPivot.SnapToGrid(gridSize);
		
            // Flip each child
            foreach( var child in ChildList)
            {
                if (child is SchLine)
                {
                    SchLine flipChild = (SchLine)child;
                    Geom.Seg seg = new Geom.Seg(flipChild.LocalSeg);
                    if (flipHorz)
                    {
                        seg.P1.X = FlipPnt(seg.P1.X, flipPivot.X);
                        seg.P2.X = FlipPnt(seg.P2.X, flipPivot.X);
                    }
                    else
                    {
                        seg.P1.Y = FlipPnt(seg.P1.Y, flipPivot.Y);
                        seg.P2.Y = FlipPnt(seg.P2.Y, flipPivot.Y);
                    }
                    flipChild.LocalSeg = seg;
                }
                else if (child is SchArc)
                {
                    SchArc arc = (SchArc)child;
                    Geom.Arc flippedArc = new Geom.Arc(arc.LocalArc);
                    Geom.Arc localArc = new Geom.Arc(arc.LocalArc);
                    // The arc is moved so the pivot becomes the origin, mirrored by negating one
                    // coordinate, then moved back. Start and End are exchanged because a mirror
                    // reverses the arc's turning direction, and swapping them keeps the same sweep
                    // sense from Start to End.
                    localArc.Start -= flipPivot;
                    flippedArc.Start -= flipPivot;
                    localArc.Center -= flipPivot;
                    flippedArc.Center -= flipPivot;
                    localArc.End -= flipPivot;
                    flippedArc.End -= flipPivot;

                    if (flipHorz)
                    {
                        flippedArc.Start.X = -localArc.End.X;
                        flippedArc.Start.Y = localArc.End.Y;
                        flippedArc.End.X = -localArc.Start.X;
                        flippedArc.End.Y = localArc.Start.Y;
                        flippedArc.Center.X = -localArc.Center.X;
                    }
                    else
                    {
                        flippedArc.Start.X = localArc.End.X;
                        flippedArc.Start.Y = -localArc.End.Y;
                        flippedArc.End.X = localArc.Start.X;
                        flippedArc.End.Y = -localArc.Start.Y;
                        flippedArc.Center.Y = -localArc.Center.Y;
                    }
                    flippedArc.Start += flipPivot;
                    flippedArc.Center += flipPivot;
                    flippedArc.End += flipPivot;
                    arc.LocalArc = flippedArc;
                }
                else if (child is SchPoly)
                {
                    SchPoly poly = (SchPoly)child;
                    for (int crnIdx = 0; crnIdx < poly.Count; crnIdx++)
                    {
                        // Corners are mirrored one at a time through SetCornerLoc, so each moved
                        // corner is a separate recorded change on the polygon.
                        Geom.Pnt crn = new Geom.Pnt(poly.GetCornerLoc(crnIdx));
                        if (flipHorz)
                            crn.X = FlipPnt(crn.X, flipPivot.X);
                        else
                            crn.Y = FlipPnt(crn.Y, flipPivot.Y);
                        poly.SetCornerLoc(crnIdx, crn);
                    }
                }
                else if (child is SchRect)
                {
                    SchRect rect = (SchRect)child;
                    Geom.Rct newRct = new Rct(rect.LocalRect);
                    if (flipHorz)
                    {
                        // Mirroring swaps which edge is smaller, so the new Left comes from the
                        // old Right. The next line reads the original LocalRect.Left because
                        // newRct.Left has just been overwritten. Example: pivot 10, Left 2 and
                        // Right 6 give Left 14 and Right 18.
                        newRct.Left = FlipPnt(newRct.Right, flipPivot.X);
                        newRct.Right = FlipPnt(rect.LocalRect.Left, flipPivot.X);
                    }
                    else
                    {
                        newRct.Top = FlipPnt(newRct.Bottom, flipPivot.Y);
                        newRct.Bottom = FlipPnt(rect.LocalRect.Top, flipPivot.Y);                       
                    }
                    rect.LocalRect = newRct;
                }
                else if (child is SchCircle)
                {
                    SchCircle circle = (SchCircle)child;
                    // Only the centre is mirrored; the rest of the circle is copied unchanged.
                    Geom.Circle newCircle = new Geom.Circle(circle.LocalCircle);
                    if (flipHorz)
                        newCircle.Center.X = FlipPnt(newCircle.Center.X, flipPivot.X);
                    else
                        newCircle.Center.Y = FlipPnt(newCircle.Center.Y, flipPivot.Y);
                    circle.LocalCircle = newCircle;
                }
                else if (child is SchPin)
                {
                    // Flip the pin
                    SchPin sp = (SchPin)child;
                    Geom.Pnt newLoc = new Geom.Pnt(sp.Location);
                    if (flipHorz)
                    {
                        newLoc.X = FlipPnt(newLoc.X, flipPivot.X);
                    }
                    else
                    {
                        newLoc.Y = FlipPnt(newLoc.Y, flipPivot.Y);
                    }
                    sp.Location = newLoc;
                    // Reverse direction of the pin if necessary
                    if ((flipHorz && (sp.PinOri == PinOri.Left || sp.PinOri == PinOri.Right)) ||
                        (!flipHorz && (sp.PinOri == PinOri.Top || sp.PinOri == PinOri.Bottom)))
                    {
                        // Pins pointing along the flip axis turn to face the other way. The code
                        // takes opposite PinOri values to be two apart, so numeric value 0 becomes
                        // 2 and 3 becomes 1.
                        sp.PinOri = (PinOri)( (((short)sp.PinOri) + 2) % 4);
                    }
                    // Flip the offsets also
                    if (flipHorz)
                    {
                        // The label offsets are negated along the flip axis rather than mirrored
                        // about the pivot as the pin location is.
                        sp.NameOffset = new Geom.Pnt(-sp.NameOffset.X, sp.NameOffset.Y);
                        sp.NumOffset = new Geom.Pnt(-sp.NumOffset.X, sp.NumOffset.Y);
                    }
                    else
                    {
                        sp.NameOffset = new Geom.Pnt(sp.NameOffset.X, -sp.NameOffset.Y);
                        sp.NumOffset = new Geom.Pnt(sp.NumOffset.X, -sp.NumOffset.Y);
                    }
                }
                // Might be a compound symbol, not supported!
                else if (child is SchText)
                {
                    // Flip the text
                    SchText ct = (SchText)child;
                    // Only the text anchor is mirrored.
                    Geom.Pnt newLoc = new Geom.Pnt(ct.Location);
                    if (flipHorz)
                    {
                        newLoc.X = FlipPnt(newLoc.X, flipPivot.X);
                    }
                    else
                    {
                        newLoc.Y = FlipPnt(newLoc.Y, flipPivot.Y);
                    }
                    ct.Location = newLoc;
                }
                else
                {
                    // Any other child class stops the flip with an exception, by which point the
                    // children before it in ChildList have already been changed.
                    throw new Exception("Unexpected child object in section.");
                }
            }

        }

        public override bool DeSerialize(XElement elem, Dictionary<Int32, Object> uidMap)
        {
            base.DeSerialize(elem, uidMap);
            // Name is set through its property, so the loaded name is recorded like an edit. A
            // missing SymbolName attribute gives null.
            Name = (string)elem.Attribute("SymbolName");
            if (elem.Attribute("LibGuid") != null)
            {
                string guid = (string)elem.Attribute("LibGuid");
                // Guid.Parse throws a FormatException on a malformed value. When the attribute is
                // absent, _libGuid keeps its current value.
                LibGuid = Guid.Parse(guid);
            }
            XElement bb = elem.Element("BitBucket");
            if (bb != null)
            {
                // The SkipUidMapping setting in effect before the children are read is restored
                // after the loop.
                bool oldFlag = DbBase.SkipUidMapping;
                foreach (var el in bb.Elements())
                {
                    switch(el.Name.LocalName)
                    {
                        case "Pin":
                            SchPin sp = new SchPin();
                            sp.DeSerialize(el, uidMap);
                            AddChild(sp);
                            break;
                        case "SchText":
                            SchText st = new SchText();
                            st.DeSerialize(el, uidMap);
                            // Invisible text children are read but not attached, so they are gone
                            // if the symbol is saved again.
                            if (!st.Invisible)
                            {
                                AddChild(st);
                            }
                            break;
                        case "Rect":
                            SchRect sr = new SchRect();
                            sr.DeSerialize(el, uidMap);
                            AddChild(sr);
                            break;
                        case "Line":
                            SchLine sl = new SchLine();
                            sl.DeSerialize(el, uidMap);
                            AddChild(sl);
                            break;
                        case "Arc":
                            SchArc sa = new SchArc();
                            sa.DeSerialize(el, uidMap);
                            AddChild(sa);
                            break;
                        case "Circle":
                            SchCircle sc = new SchCircle();
                            sc.DeSerialize(el, uidMap);
                            AddChild(sc);
                            break;
                        case "Poly":
                            SchPoly sh = new SchPoly();
                            sh.DeSerialize(el, uidMap);
                            AddChild(sh);
                            break;
                        case "Prop":
                            // Sub-symbols have properties, but we assume they are default.
                            break;
                        default:
                            // Any element name not listed here aborts loading with a
                            // DeserializeGeneralException.
                            throw new DeserializeGeneralException("Unknown element type.");
                    }
                }
                DbBase.SkipUidMapping = oldFlag;
            }
            // Throw away the outline - obsolete
            StripSymbol( this);
            // Runs after the outline lines have been removed, so those lines are never merged into
            // polygons.
            ConvertToPoly();
            return true;
        }

        private void ConvertToPoly()
        {
            // Indexes every SchLine by both end points, then follows chains of lines that share
            // end points and replaces each chain of two or more lines with one SchPoly. The
            // lookups with freshly built PolyPnt values, and the != test below, depend on PolyPnt
            // comparing by coordinates.
            var symList = this.ChildList.OfType<SchLine>().ToList();
            Dictionary<PolyPnt, List<SchLine>> linesByEnd =
                new Dictionary<PolyPnt, List<SchLine>>();
            foreach (var line in symList)
            {
                PolyPnt pnt1 = new PolyPnt( line.Start.X, line.Start.Y);
                PolyPnt pnt2 =  new PolyPnt( line.End.X, line.End.Y);
                if ( !linesByEnd.ContainsKey( pnt1))
                    linesByEnd[pnt1] = new List<SchLine>();
                if ( !linesByEnd.ContainsKey( pnt2))
                    linesByEnd[pnt2] = new List<SchLine>();
                linesByEnd[pnt1].Add( line);
                linesByEnd[pnt2].Add( line);
            }
            HashSet<SchLine> usedLines = new HashSet<SchLine>();
            foreach( var line in symList)
            {
                SchLine nextLine = null;
                if (!usedLines.Contains(line))
                {

                    SchPoly newPoly = new SchPoly();
                    // Get polypnt
                    newPoly.AddCorner(new PolyPnt(line.Start.X, line.Start.Y));
                    PolyPnt crossPnt = new PolyPnt( line.End.X, line.End.Y);
                    newPoly.AddCorner(crossPnt);
                    // Get list
                    List<SchLine> crossList = linesByEnd[crossPnt];
                    // Only the end of the starting line is extended, and lines attached to its
                    // start point are not followed backwards. The starting line is excluded by
                    // Uid, and lines already used by an earlier chain are skipped.
                    nextLine = crossList.FirstOrDefault(x => x.Uid != line.Uid &&
                                                                !usedLines.Contains(x));
                    while (nextLine != null)
                    {
                        // add used nets
                        usedLines.Add(line);
                        usedLines.Add(nextLine);
                        // Add next corner and add to list
                        var nextCrn = new PolyPnt(nextLine.Start.X, nextLine.Start.Y);
                        // The next line may be stored in either direction. If its start is not the
                        // shared point, its start is the far end; otherwise its end is.
                        if (nextCrn != crossPnt)
                        {
                            crossPnt = nextCrn;
                        }
                        else
                        {
                            crossPnt = new PolyPnt(nextLine.End.X, nextLine.End.Y);
                        }
                        newPoly.AddCorner(crossPnt);
                        // Get list
                        List<SchLine> theNextList = linesByEnd[crossPnt];
                        // The walk stops when no unused line touches the new end. Example: four
                        // lines around a unit square starting at (0,0) give the corners (0,0),
                        // (1,0), (1,1), (0,1), (0,0), because back at (0,0) both touching lines
                        // are already used.
                        nextLine = theNextList.FirstOrDefault(x => x.Uid != line.Uid &&
                                                                      !usedLines.Contains(x));
                    }
                    // Count is at least three whenever a continuation was found, so this keeps
                    // every chain of two or more lines.
                    if (newPoly.Count > 2)
                        AddChild(newPoly);
                }
            }
            // Delete original SchLines
            foreach (var line in usedLines)
            {
                // Every line that became part of a polygon is removed, leaving the new SchPoly
                // children in its place.
                RemoveChild(line);
            }
        }

        public override Object DeepCopy()
        {
            // Fills the fields and child list directly, bypassing ChangeValue and AddChild. Each
            // child is deep-copied and its Parent set to the new symbol.
            SchSymbol newSch = new SchSymbol();
            newSch.Props.CopyFrom(this.Props);
            newSch._symbolName = this.Name;
            newSch._libGuid = this._libGuid;
            foreach (var child in this._childList)
            {
                DbBase theChild = (DbBase)child.DeepCopy();
                theChild.Parent = newSch;
                newSch._childList.Add(theChild);
            }
            return newSch;
        }
    }
}
