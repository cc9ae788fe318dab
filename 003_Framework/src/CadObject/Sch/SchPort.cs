/*
 * Models a schematic port symbol: an object with a location, rotation, port type and net name,
 * drawn through its child objects. Every property setter goes through ChangeValue so edits can be
 * undone, and the SysPropId indexer sends generic property access to those same setters.
 * CreatePort builds the child geometry for each port type. Serialize writes the fields and the
 * known child kinds to XML, and DeSerialize reads them back and then points the pin's sub-net at
 * this port. Pick and WorldBounds both start from LocalBounds and map it to world space with
 * TransformToWorld.
 */
using CadCore;
using Geom;
using Framework.Undo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Framework.CadObject.Sch
{
    // Port symbol
    public class SchPort : SchSymbol, IXmlSerialize
    {
        #region Properties

        /// <summary>
        /// Fixed type tag. Serialize below switches on the same kind of tag on each child to pick
        /// that child's XML element name.
        /// </summary>
        override public DbClassId ClassId
        {
            get { return DbClassId.SchPort; }
        }

        /// <summary>
        /// ORs the port bit onto the inherited bits, so a mask test against the base class bits and
        /// one against SchPortBit both match.
        /// </summary>
        override public DbClassBits ClassBit
        {
            get
            {
                return base.ClassBit | DbClassBits.SchPortBit;
            }
        }

        /// <summary>
        /// _location is written only inside the ChangeValue action, by DeepCopy and by the field
        /// initializer; the last two bypass undo recording.
        /// </summary>
        override public Pnt Location
        {
            get { return this._location; }
            set
            {
                // The undo action goes back through the property setter, so a restore is itself
                // recorded like any other change.
                ChangeValue((int)SysPropId.SchPortLocation, this._location, () =>
                {
                    this._location = value;
                }, (Pnt oldVal) =>
                {
                    this.Location = oldVal;
                });
            }
        }

        /// <summary>
        /// Stored as given, with no range check or normalising, so any double passed in is kept
        /// unchanged.
        /// </summary>
        override public double Rotation
        {
            get { return _rotation; }
            set
            {
                ChangeValue((int)SysPropId.SchPortRotation, this._rotation, () =>
                {
                    this._rotation = value;
                }, (double oldVal) =>
                {
                    this.Rotation = oldVal;
                });
            }
        }

        /// <summary>
        /// Setting this changes only the stored value and therefore IsOffPage. The child geometry
        /// built by CreatePort for the old type stays as it is.
        /// </summary>
        public PortType PortType
        {
            get { return _portType; }
            set
            {
                // Same undo pattern; the trailing false is doNotCompress.
                ChangeValue((int)SysPropId.SchPortType, _portType, () =>
                {
                    this._portType = value;
                }, (PortType oldVal) =>
                {
                    this.PortType = oldVal;
                }, false);
            }
        }

        /// <summary>
        /// The field starts as an empty string. DeSerialize can set it to null when the attribute
        /// is absent, and Serialize then omits the attribute, so null survives a save and reload.
        /// </summary>
        public string NetName
        {
            get { return this._netName; }
            set
            {
                ChangeValue((int)SysPropId.SchPortNetName, _netName, () =>
                {
                    this._netName = value;
                }, (string oldVal) =>
                {
                    this.NetName = oldVal;
                });
            }
        }

        /// <summary>
        /// Maps the local bounding shape with TransformToWorld and then takes the bounds of the
        /// mapped shape, so rotation can give a box that differs from the local one.
        /// </summary>
        override public Rct WorldBounds
        {
            get
            {
                Shape shape = LocalBounds;
                TransformToWorld(ref shape);
                return shape.Bounds();
            }
        }

        /// <summary>
        /// Any other PortType value, such as DGnd, Pwr or Label, gives false.
        /// </summary>
        public bool IsOffPage
        {
            get { return _portType == PortType.OffPageIn || _portType == PortType.OffPageOut || _portType == PortType.OffPageBiDi; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The four port ids go to the typed properties, so generic edits pass through the same
        /// undo-recording setters. Any other id falls through to the base indexer.
        /// </summary>
        override public object this[SysPropId propId]
        {
            get
            {
                switch (propId)
                {
                    case SysPropId.SchPortLocation:
                        return this.Location;
                    case SysPropId.SchPortRotation:
                        return this.Rotation;
                    case SysPropId.SchPortType:
                        return this.PortType;
                    case SysPropId.SchPortNetName:
                        return this.NetName;
                    default:
                        return base[propId];
                }
            }
            set
            {
                switch (propId)
                {
                    case SysPropId.SchPortLocation:
                        this.Location = (Pnt)value;
                        break;
                    case SysPropId.SchPortRotation:
                        // A null value resets rotation to 0. A non-null value must be a boxed
                        // double for the unboxing cast to succeed.
                        this.Rotation = value == null ? 0 : (double)value;
                        break;
                    case SysPropId.SchPortType:
                        // Null maps to default(PortType), the enum member whose value is zero.
                        this.PortType = value == null ? default(PortType) : (PortType)value;
                        break;
                    case SysPropId.SchPortNetName:
                        // ToString means any object is accepted and stored in its text form.
                        this.NetName = value.ToString();
                        break;
                    default:
                        base[propId] = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Base ids come first, then the four ids this class's indexer handles itself.
        /// </summary>
        override public List<SysPropId> GetMappedPropNames()
        {
            List<SysPropId> mappedProps = base.GetMappedPropNames();
            mappedProps.Add(SysPropId.SchPortLocation);
            mappedProps.Add(SysPropId.SchPortRotation);
            mappedProps.Add(SysPropId.SchPortType);
            mappedProps.Add(SysPropId.SchPortNetName);
            return mappedProps;
        }

        /// <summary>
        /// Returns the first SchPin in child order, or null when there is none; CreatePort adds no
        /// pin for Label.
        /// </summary>
        public SchPin GetPortPin()
        {
            foreach (var dbBase in ChildList)
                if (dbBase is SchPin)
                    return dbBase as SchPin;
            return null;
        }

        /// <summary>
        /// Returns the first SchText child, or null. CreatePort gives text only to Pwr, the
        /// off-page types and Label, so the ground types return null.
        /// </summary>
        public SchText GetPortText()
        {
            foreach (var dbBase in ChildList)
                if (dbBase is SchText)
                    return dbBase as SchText;
            return null;
        }

        /// <summary>
        /// Returns the parent only when it is a SchPage; a port under any other parent gives null.
        /// </summary>
        public SchPage GetPortPage()
        {
            if (Parent != null && Parent is SchPage)
                return Parent as SchPage;
            return null;
        }

        public void MoveTo(Pnt loc)
        {
            // Records one undo entry for the whole move. Its action calls MoveTo with the old
            // location, so an undo is recorded the same way a move is.
            CadFramework.CurrentController.AddUndoOperation(Uid, 12125, this.Location, (Pnt oldVal) =>
            {
                MoveTo(oldVal);
            }, this, false);
            // Undo is paused while the Location setter runs so that ChangeValue adds no second
            // entry. The earlier pause state is then restored, so a call made while already paused
            // stays paused.
            bool bPauseUndo = CadFramework.CurrentController.UndoPaused;
            CadFramework.CurrentController.UndoPaused = true;
            Location = new Pnt(loc);
            CadFramework.CurrentController.UndoPaused = bPauseUndo;
        }
        // Overrides
        override public void Pick(PickTicket ticket)
        {
            // Notes which sides carry a pin so the hit box can be shrunk by one SchToUnit step on
            // those sides.
            bool hasLeftPin = false;
            bool hasBottomPin = false;
            bool hasRightPin = false;
            bool hasTopPin = false;
            foreach (var dbBase in ChildList)
            {
                if (dbBase is SchPin)
                {
                    var pin = dbBase as SchPin;
                    if (pin.PinOri == PinOri.Left)
                        hasLeftPin = true;
                    else if (pin.PinOri == PinOri.Bottom)
                        hasBottomPin = true;
                    else if (pin.PinOri == PinOri.Right)
                        hasRightPin = true;
                    else if (pin.PinOri == PinOri.Top)
                        hasTopPin = true;
                }
            }
            // Bottom is raised and Top lowered, so Bottom is the smaller y. Example: if
            // LocalBounds spanned x from SchToUnit(-10) to SchToUnit(2) and a Right pin exists,
            // the hit box ends at SchToUnit(1).
            Rct shape = LocalBounds;
            if (hasLeftPin)
                shape.Left += SchToUnit(1);
            if (hasBottomPin)
                shape.Bottom += SchToUnit(1);
            if (hasRightPin)
                shape.Right -=SchToUnit(1);
            if (hasTopPin)
                shape.Top -= SchToUnit(1);
            // The Rct is converted to a Shape so it can pass through TransformToWorld. The hit
            // test uses the bounds of the mapped shape.
            Shape s=shape;
            TransformToWorld(ref s);
            // A hit sets distance 0 and reports the area of the shrunk local rect, not the mapped
            // one. A miss leaves the ticket untouched, so an earlier best object remains.
            if (s.Bounds().PntInside(ticket.PickLoc))
            {
                ticket.BestDistance = 0;
                ticket.BestObject = this;
                ticket.BestArea = shape.Area();
                ticket.PickCode = PickCode.PickObject;
            }
        }

        /// <summary>
        /// Builds a display summary: a Pin group with the GetPortPin result, a Decorations group
        /// with the other children, and values for type, location and rotation.
        /// </summary>
        override public DbInfo GetInfo()
        {
            DbInfo info = new DbInfo();
            info.ObjHeader = "Port: " + NetName;
            DbInfoGroup pinGroup = new DbInfoGroup();
            pinGroup.GroupName = "Pin";
            pinGroup.ItemList.Add(GetPortPin());
            info.GroupList.Add(pinGroup);
            DbInfoGroup decoGroup = new DbInfoGroup();
            decoGroup.GroupName = "Decorations";
            // Except removes the pin and also collapses duplicate entries, following LINQ set
            // semantics.
            decoGroup.ItemList.AddRange(ChildList.Except(pinGroup.ItemList));
            info.GroupList.Add(decoGroup);
            info.ValueList.Add(new DbInfoValue { ValueName = "Port type", Value = PortType });
            info.ValueList.Add(new DbInfoValue { ValueName = "Location", Value = Location });
            info.ValueList.Add(new DbInfoValue { ValueName = "Rotation", Value = Rotation });

            return info;
        }


        // Serialization
        override public bool Serialize(XElement elem)
        {
            this["ORDINAL"] = null; // do not serialize "ordinal"
            // ORDINAL is cleared before base.Serialize runs, so the base writer already sees the
            // cleared value.
            base.Serialize(elem);

            // Attributes

            Units mode = Units.Native;
            // Coordinates are written in Units.Native, and DeSerialize parses them with the same
            // mode, so the two must change together.
            elem.Add(new XAttribute("X", UnitFuncs.ToString(Location.X, mode)));
            elem.Add(new XAttribute("Y", UnitFuncs.ToString(Location.Y, mode)));
            elem.Add(new XAttribute("Rot", Rotation.ToString()));

            // Written as the enum member name. DeSerialize reads it with Enum.TryParse, and an
            // unrecognised name there leaves the type unchanged.
            elem.Add(new XAttribute("Type", PortType.ToString()));
            if (NetName != null)
                elem.Add(new XAttribute("NetName", NetName));

            // Child objects
            XElement childElem;
            // Only the seven class ids listed get an element. A child of any other class is
            // skipped without notice and will be absent after reloading.
            foreach (var dbBase in this.ChildList)
            {
                childElem = null;
                switch (dbBase.ClassId)
                {
                    case DbClassId.SchPin:
                        childElem = new XElement("Pin");
                        break;
                    case DbClassId.SchText:
                        childElem = new XElement("SchText");
                        break;
                    case DbClassId.SchRect:
                        childElem = new XElement("Rect");
                        break;
                    case DbClassId.SchLine:
                        childElem = new XElement("Line");
                        break;
                    case DbClassId.SchArc:
                        childElem = new XElement("Arc");
                        break;
                    case DbClassId.SchCircle:
                        childElem = new XElement("Circle");
                        break;
                    case DbClassId.SchPoly:
                        childElem = new XElement("Poly");
                        break;
                }
                if (childElem != null)
                {
                    dbBase.Serialize(childElem);
                    elem.Add(childElem);
                }
            }

            return true;
        }

        override public bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            // The base restore runs first. The text and pin lookups below read ChildList after it.
            base.DeSerialize(elem, uidMap);
            // hard code net name text
            var text = GetPortText();
            // Whatever string the file held for the first SchText child is replaced with the same
            // literal CreatePort assigns.
            if (text != null)
                text.String = "$%%SCHPORTNETNAME"; 
            // Attributes
            int x = UnitFuncs.Parse((string)elem.Attribute( "X"), Units.Native);
            int y = UnitFuncs.Parse((string)elem.Attribute("Y"), Units.Native);
            Location = new Pnt(x, y);
            // No fallback is given here; Serialize always writes Rot.
            Rotation = double.Parse((string)elem.Attribute("Rot"));

            // Type
            PortType type;
            if (Enum.TryParse<PortType>((string)elem.Attribute("Type"), out type))
                PortType = type;

            // NetName
            NetName = (string)elem.Attribute("NetName");

            // rebind net - before port DeSerilized net do not know its port!!!
            var pin = GetPortPin();
            // Only a pin that already has a sub-net is told about this port; a pin without one, or
            // no pin at all, is left alone.
            if (pin != null && pin.SubNet != null)
            {
                pin.SubNet.SetPort( this);
            }

            return true;
        }



        /// <summary>
        /// Makes a detached copy. Props are copied, each child is deep-copied and given the copy as
        /// parent, and the four fields are written directly, so the copy records no undo entries.
        /// </summary>
        override public object DeepCopy()
        {
            SchPort port = new SchPort();
            port.Props.CopyFrom(this.Props);// auto copy base/current class inheritted props to itself
            foreach (var child in this._childList)
            {
                // Children are added to _childList directly rather than through AddChild.
                var childCopy = (DbBase)child.DeepCopy();
                childCopy.Parent = port;
                port._childList.Add(childCopy);
            }
            port.Name = Name;
            port._location = Location;
            port._rotation = Rotation;
            port._portType = PortType;
            port._netName = NetName;
            return port;
        }        

        #endregion

        #region Static methods

        /// <summary>
        /// Builds a port with child geometry for the given type. Coordinates are in SchToUnit steps
        /// around the port origin. The pin is made up front but added only for types that use one.
        /// The netName argument is used only by Pwr, the off-page types and Label; the ground types
        /// set their own fixed names.
        /// </summary>
        static public SchPort CreatePort(PortType type, string netName = null)
        {
            SchPort port = new SchPort();
            port.PortType = type;
            SchPin pin = new SchPin();
            switch (type)
            {
                // A triangle below the origin with corners (-1,0), (0,-1) and (1,0); the first
                // corner is repeated to close it. The pin sits at (0,2) with Top orientation.
                case PortType.DGnd:
                    {
                        SchPoly poly = new SchPoly();
                        poly.AddCorner(new PolyPnt(SchToUnit(-1), SchToUnit(0)));
                        poly.AddCorner(new PolyPnt(SchToUnit(0), SchToUnit(-1)));
                        poly.AddCorner(new PolyPnt(SchToUnit(1), SchToUnit(0)));
                        poly.AddCorner(new PolyPnt(SchToUnit(-1), SchToUnit(0)));
                        port.AddChild(poly);
                        port.NetName = "DGND";
                        pin.PinOri = PinOri.Top;
                        pin.PinType = PinType.Ground;
                        pin.Location = new Pnt(SchToUnit(0), SchToUnit(2));
                        port.AddChild(pin);
                        return port;
                    }
                // Three horizontal bars that narrow downward: widths 2, 1 and 0.5 at y = 0, -0.5
                // and -1. The pin is placed as for DGnd.
                case PortType.AGnd:
                    {
                        SchLine line1 = new SchLine();
                        line1.LocalSeg = new Seg(SchToUnit(-1), 0, SchToUnit(1), 0);
                        port.AddChild(line1);
                        SchLine line2 = new SchLine();
                        line2.LocalSeg = new Seg(SchToUnit(-0.5), SchToUnit(-0.5), SchToUnit(0.5), SchToUnit(-0.5));
                        line2.LocalSeg = new Seg(SchToUnit(-0.5), SchToUnit(-0.5), SchToUnit(0.5), SchToUnit(-0.5));
                        port.AddChild(line2);
                        SchLine line3 = new SchLine();
                        line3.LocalSeg = new Seg(SchToUnit(-0.25), SchToUnit(-1), SchToUnit(0.25), SchToUnit(-1));
                        port.AddChild(line3);
                        port.NetName = "AGND";
                        pin.PinOri = PinOri.Top;
                        pin.PinType = PinType.Ground;
                        pin.Location = new Pnt(SchToUnit(0), SchToUnit(2));
                        port.AddChild(pin);
                        return port;
                    }
                // A bar from x -1 to 1 at y 0, plus three strokes that each run one unit left and
                // one unit down from x = -1, 0 and 1.
                case PortType.EarthGnd:
                    {
                        SchLine line1 = new SchLine();
                        line1.LocalSeg = new Seg(SchToUnit(-1), 0, SchToUnit(1), 0);
                        port.AddChild(line1);
                        SchLine line2 = new SchLine();
                        line2.LocalSeg = new Seg(SchToUnit(-1), SchToUnit(0), SchToUnit(-2), SchToUnit(-1));
                        port.AddChild(line2);
                        SchLine line3 = new SchLine();
                        line3.LocalSeg = new Seg(SchToUnit(0), SchToUnit(0), SchToUnit(-1), SchToUnit(-1));
                        port.AddChild(line3);
                        SchLine line4 = new SchLine();
                        line4.LocalSeg = new Seg(SchToUnit(1), SchToUnit(0), SchToUnit(0), SchToUnit(-1));
                        port.AddChild(line4);
                        port.NetName = "EARTH";
                        pin.PinOri = PinOri.Top;
                        pin.PinType = PinType.Ground;
                        pin.Location = new Pnt(SchToUnit(0), SchToUnit(2));
                        port.AddChild(pin);
                        return port;
                    }
                // A bar at y 0 with text centred just above it at y 0.1. The pin is at (0,-2) with
                // Bottom orientation, so Pick shrinks the bottom side.
                case PortType.Pwr:
                    {
                        SchLine line = new SchLine();
                        line.LocalSeg = new Seg(SchToUnit(-1), 0, SchToUnit(1), 0);
                        port.AddChild(line);
                        SchText netText = new SchText();
                        netText.String = "$%%SCHPORTNETNAME"; // hard code net name text
                        netText.PointHeight = 8;
                        netText.Justify = TextJust.LowerCenter;
                        netText.Location = new Pnt(0, SchToUnit(0.1));
                        port.AddChild(netText);
                        port.NetName = netName;
                        pin.PinOri = PinOri.Bottom;
                        pin.PinType = PinType.Power;
                        pin.Location = new Pnt(SchToUnit(0), SchToUnit(-2));
                        port.AddChild(pin);
                        return port;
                    }
                // An arrow body from x -10 to 0 that comes to a point at the origin, filled with
                // the given CadColor. Text is centred at x -5 and the pin is at (2,0) with Right
                // orientation.
                case PortType.OffPageIn:
                    {
                        SchPoly body = new SchPoly();
                        body.AddCorner(new PolyPnt(SchToUnit(0), SchToUnit(0)));
                        body.AddCorner(new PolyPnt(SchToUnit(-0.5), SchToUnit(0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(-10), SchToUnit(0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(-10), SchToUnit(-0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(-0.5), SchToUnit(-0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(0), SchToUnit(0)));
                        body[SysPropId.SchFillColor] = new CadColor(0, 0, 0, 0);
                        port.AddChild(body);
                        SchText netText = new SchText();
                        netText.String = "$%%SCHPORTNETNAME"; // hard code net name text
                        netText.PointHeight = 6;
                        netText.Justify = TextJust.CenterCenter;
                        netText.Location = new Pnt(SchToUnit(-5), SchToUnit(0.05));
                        port.AddChild(netText);
                        port.NetName = netName;
                        pin.PinOri = PinOri.Right;
                        pin.PinType = PinType.Input;
                        pin.Location = new Pnt(SchToUnit(2), SchToUnit(0));
                        port.AddChild(pin);
                        return port;
                    }
                // The point is at the left end, x -10, and the right end is flat at x 0. Text and
                // pin are placed as for OffPageIn.
                case PortType.OffPageOut:
                    {
                        SchPoly body = new SchPoly();
                        body.AddCorner(new PolyPnt(SchToUnit(-10), SchToUnit(0)));
                        body.AddCorner(new PolyPnt(SchToUnit(-9.5), SchToUnit(-0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(0), SchToUnit(-0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(0), SchToUnit(0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(-9.5), SchToUnit(0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(-10), SchToUnit(0)));
                        body[SysPropId.SchFillColor] = new CadColor(0, 0, 0, 0);
                        port.AddChild(body);
                        SchText netText = new SchText();
                        netText.String = "$%%SCHPORTNETNAME"; // hard code net name text
                        netText.PointHeight = 6;
                        netText.Justify = TextJust.CenterCenter;
                        netText.Location = new Pnt(SchToUnit(-5), SchToUnit(0.05));
                        port.AddChild(netText);
                        port.NetName = netName;
                        pin.PinOri = PinOri.Right;
                        pin.PinType = PinType.Output;
                        pin.Location = new Pnt(SchToUnit(2), SchToUnit(0));
                        port.AddChild(pin);
                        return port;
                    }
                // Points at both ends, x -10 and x 0, with flat top and bottom edges at y ±0.5.
                case PortType.OffPageBiDi:
                    {
                        SchPoly body = new SchPoly();
                        body.AddCorner(new PolyPnt(SchToUnit(-10), SchToUnit(0)));
                        body.AddCorner(new PolyPnt(SchToUnit(-9.5), SchToUnit(-0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(-0.5), SchToUnit(-0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(0), SchToUnit(0)));
                        body.AddCorner(new PolyPnt(SchToUnit(-0.5), SchToUnit(0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(-9.5), SchToUnit(0.5)));
                        body.AddCorner(new PolyPnt(SchToUnit(-10), SchToUnit(0)));
                        body[SysPropId.SchFillColor] = new CadColor(0, 0, 0, 0);
                        port.AddChild(body);
                        SchText netText = new SchText();
                        netText.String = "$%%SCHPORTNETNAME"; // hard code net name text
                        netText.PointHeight = 6;
                        netText.Justify = TextJust.CenterCenter;
                        netText.Location = new Pnt(SchToUnit(-5), SchToUnit(0.05));
                        port.AddChild(netText);
                        port.NetName = netName;
                        pin.PinOri = PinOri.Right;
                        pin.PinType = PinType.IO;
                        pin.Location = new Pnt(SchToUnit(2), SchToUnit(0));
                        port.AddChild(pin);
                        return port;                        
                    }
                // Two crossing strokes form an X with half-size 0.2 around the origin, and the
                // text starts lower-left at (0,0.2). No pin is added, so GetPortPin returns null
                // for a label.
                case PortType.Label:
                    {
                        SchPoly poly = new SchPoly();
                        poly.AddCorner(new PolyPnt(SchToUnit(-0.2), SchToUnit(-0.2)));
                        poly.AddCorner(new PolyPnt(SchToUnit(0.2), SchToUnit(0.2)));
                        port.AddChild(poly);
                        poly = new SchPoly();
                        poly.AddCorner(new PolyPnt(SchToUnit(0.2), SchToUnit(-0.2)));
                        poly.AddCorner(new PolyPnt(SchToUnit(-0.2), SchToUnit(0.2)));
                        port.AddChild(poly);
                        SchText netText = new SchText();
                        netText.String = "$%%SCHPORTNETNAME"; // hard code net name text
                        netText.PointHeight = 6;
                        netText.Justify = TextJust.LowerLeft;
                        netText.Location = new Pnt(SchToUnit(0), SchToUnit(0.2));
                        port.AddChild(netText);
                        port.NetName = netName;
                        return port;
                    }                
            }
            // Reached for any PortType value not handled by a case above.
            return null;
        }
        #endregion

        #region Data members
        /// <summary>
        /// _netName starts as an empty string rather than null, so a port made with new SchPort()
        /// still writes a NetName attribute with an empty value. _portType starts at the enum's
        /// zero value.
        /// </summary>
        Pnt _location = new Pnt();
        double _rotation = 0;
        PortType _portType;
        string _netName = "";
        #endregion
    }

}
