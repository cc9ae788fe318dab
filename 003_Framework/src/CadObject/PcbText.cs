using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Geom;
using CadCore;
using Framework.Undo;

namespace Framework.CadObject
{
    /// <summary>
    /// Text object for use on PCB(s)
    /// </summary>
    public class PcbText : DbBase, IXmlSerialize
    {
        #region Fields

        private string _string = "";
        private double _rotation;
        private readonly Props _props = new Props();
        private Pnt _location = new Pnt();
        private bool _mirrored;
        private int _textHeight;
        private int _lineWidth;
        private Layer _layer;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Return the class of this DbBase object.
        /// </summary>
        public override DbClassId ClassId
        {
            get { return DbClassId.PcbText; }
        }

        public override DbClassBits ClassBit
        {
            get { return base.ClassBit | DbClassBits.PcbTextBit; }
        }

        /// <summary>
        /// Return the properties map object.
        /// </summary>
        public override Props Props
        {
            get { return _props; }
        }

        /// <summary>
        /// Gets or sets the string that displays.  May be simple text or a pseudo-symbol
        /// like "$SetNumber"
        /// </summary>
        public string String
        {
            get { return _string; }
            set
            {
                // Every setter goes through ChangeValue so the change is undoable; the undo action
                // re-enters the public setter with the old value.
                ChangeValue(UndoSubType.PcbTextString, _string, () => { _string = value; },
                    (oldVal) => { String = oldVal; });
            }
        }

        /// <summary>
        /// A string that is rendered, after resolving a pseudo-symbol.
        /// </summary>
        public string CookedString
        {
            get
            {
                // Only a leading '$' marks a pseudo-symbol; null or empty text and any other text
                // are rendered unchanged.
                if (!string.IsNullOrEmpty(_string) && _string[0] == '$')
                {
                    // Do Pseudo-symbol lookup.
                    string str = _string.Substring(1);
                    SysProp prop = SystemProps.GetSysProp(str);
                    // A name known to SystemProps is read through the typed indexer, anything else
                    // as a plain property name, so "$SetNumber" resolves either way.
                    object val = (prop != null) ? (this[prop.Id]) : this[str];
                    // When the lookup yields nothing, the raw text, '$' included, is rendered so
                    // the missing symbol stays visible.
                    if (val != null)
                        return val.ToString();
                    else
                        return _string;
                }
                else
                    return _string;
            }
        }

        /// <summary>
        /// Gets or sets the location
        /// </summary>
        public override Pnt Location
        {
            get { return _location; }
            set
            {
                ChangeValue(UndoSubType.PcbTextLocation, _location, () => { _location = value; },
                    (oldVal) => { Location = oldVal; });
            }
        }

        /// <summary>
        /// Gets or sets the rotation.  In degrees.
        /// </summary>
        public override double Rotation
        {
            get { return _rotation; }
            set
            {
                // Wraps a single turn only: -90 becomes 270 and 360 becomes 0, but -400 stays -40
                // and 725 stays 365.
                double val = value;
                if (val < 0)
                    val += 360;
                if (val >= 360)
                    val -= 360;
                // The normalized value is what gets stored and recorded for undo, and the undo
                // action goes back through this setter.
                ChangeValue(UndoSubType.PcbTextRotation, _rotation, () => { _rotation = val; },
                    (oldVal) => { Rotation = oldVal; });
            }
        }

        /// <summary>
        /// Gets or sets the text height
        /// </summary>
        public int TextHeight
        {
            get { return _textHeight; }
            set
            {
                ChangeValue(UndoSubType.PcbTextHeight, _textHeight, () => { _textHeight = value; },
                    (oldVal) => { TextHeight = oldVal; });
            }
        }

        /// <summary>
        /// Gets or sets the mirrored
        /// </summary>
        public bool Mirrored
        {
            get { return _mirrored; }
            set
            {
                ChangeValue(UndoSubType.PcbTextMirrored, _mirrored, () => { _mirrored = value; },
                    (oldVal) => { Mirrored = oldVal; });
            }
        }

        /// <summary>
        /// Gets or sets the width of the lines that make up the glyphs
        /// </summary>
        public int LineWidth
        {
            get { return _lineWidth; }
            set
            {
                ChangeValue(UndoSubType.PcbTextLineWidth, _lineWidth, () => { _lineWidth = value; },
                    (oldVal) => { LineWidth = oldVal; });
            }
        }

        /// <summary>
        /// Gets or sets the layer of the text
        /// </summary>
        public override Layer Layer
        {
            get { return _layer; }
            set
            {
                ChangeValue(UndoSubType.PcbTextLayer, _layer, () => { _layer = value; },
                    (oldVal) => { Layer = oldVal; });
            }
        }

        /// <summary>
        /// Returns the local Rct that bounds the text geometry.
        /// </summary>
        public override Rct LocalBounds
        {
            get
            {
                // Arguably, the extents should know about the line width, too?  
                // The text could be infinitely wide with a big enough LineWidth.
                return StrokedFont.GetExtent(CookedString,TextHeight,Location,Rotation,Mirrored);
            }
        }

        /// <summary>
        /// Gets the world rectangle.
        /// </summary>
        public override Rct WorldBounds
        {
            get
            {
                // The extent is built at the origin with no rotation or mirror so TransformToWorld
                // applies placement exactly once.
                Shape sh = StrokedFont.GetExtent(CookedString, TextHeight, new Pnt(0, 0), 0, false);
                this.TransformToWorld(ref sh);
                Rct b = sh.Bounds();
                
                // This is a little harder than we'd want.  In some cases the mirror effects's
                // the space based on our parent's state (Comp).  
                bool mirror = Mirrored;
                // Text on a back-side component reads mirrored in world space, so the component's
                // side is XORed with the text's own flag.
                if (this.Parent is Comp)
                {
                    // XOR
                    mirror ^= ((Comp)this.Parent).BackSide;
                }

                if (mirror)
                {
                    // Horizontal flip here, about the text's world location...
                    Pnt worldLoc;
                    double worldRot;
                    GetWorldTransform(out worldLoc, out worldRot);
                    int newLeft = 2 * worldLoc.X - b.Left;
                    int newRight = 2 * worldLoc.X - b.Right;
                    b.Left = Math.Min(newLeft, newRight);
                    b.Right = Math.Max(newLeft, newRight);
                }
                return b;
            }
        }

        /// <summary>
        /// Get derived properties for a generic treatment of DbBase objects
        /// </summary>
        /// <param name="propId"></param>
        /// <returns></returns>
        public override object this[SysPropId propId]
        {
            get
            {
                switch (propId)
                {
                    case SysPropId.TextString: return String;
                    case SysPropId.TextLocation: return Location;
                    case SysPropId.TextRotation: return Rotation;
                    case SysPropId.TextMirrored: return Mirrored;
                    case SysPropId.TextHeight: return TextHeight;
                    case SysPropId.TextLineWidth: return LineWidth;
                    case SysPropId.TextLayer: return Layer;
                    default: return base[propId];
                }
            }
            set
            {
                switch (propId)
                {
                    case SysPropId.TextString: String = (string)value; return;
                    case SysPropId.TextLocation: Location = (Pnt)value; return;
                    // A null value in a nullable cast becomes zero or false through
                    // GetValueOrDefault rather than throwing.
                    case SysPropId.TextRotation: Rotation = ((double?)value).GetValueOrDefault(); return;
                    case SysPropId.TextMirrored: Mirrored = ((bool?)value).GetValueOrDefault(); return;
                    case SysPropId.TextHeight: TextHeight = ((int?)value).GetValueOrDefault(); return;
                    case SysPropId.TextLineWidth: LineWidth = ((int?)value).GetValueOrDefault(); return;
                    case SysPropId.TextLayer: Layer = ((Layer?)value).GetValueOrDefault(); return;
                    default: base[propId] = value; return;
                }
            }
        }

        /// <summary>
        /// Adds the text properties to the base list so generic property views see them.
        /// </summary>
        public override List<SysPropId> GetMappedPropNames()
        {
            List<SysPropId> names = base.GetMappedPropNames();
            names.Add(SysPropId.TextString);
            names.Add(SysPropId.TextLocation);
            names.Add(SysPropId.TextRotation);
            names.Add(SysPropId.TextMirrored);
            names.Add(SysPropId.TextHeight);
            names.Add(SysPropId.TextLineWidth);
            names.Add(SysPropId.TextLayer);
            return names;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Retrieves the shape(s) describing the geometry relative to the object's
        /// coordinate system.  Oversize to be used for other operations may be specified.
        /// </summary>
        /// <param name="oversizeRad"></param>
        /// <returns></returns>
        public override Shape GetGeometry(int oversizeRad, int segIdx = -1)
        {
            // Unlike WorldBounds, only the text's own Mirrored flag is applied here and the
            // parent's side is not.
            Shape sh = StrokedFont.GetExtent(CookedString, TextHeight, new Pnt(0, 0), 0, Mirrored);
            TransformToWorld(ref sh);
            return sh;
        }

        /// <summary>
        /// Checks the ticket to see if this symbol should be meld with the current best hit object refered to
        /// in the ticket.  If so, updates things to reflect a new best hit.
        /// </summary>
        /// <param name="ticket"></param>
        public override void Pick(PickTicket ticket)
        {
            if (ticket == null)
                return;
            if ((ticket.Flags & PickableFlags.TextPickable) == 0)
                return;

            if (ticket.RootObject is PcbBoard)
            {
                // On a board, the layer colour decides pickability: a fully transparent layer
                // hides its text from picking.
                var color = (CadColor)ticket.RootObject[SysPropId.PcbLayerColor, (int)Layer];
                // If we aren't visible, or are not a legal NULL pick.
                if (color.A == 0)
                    return;
            }

            // Lets go with our bounding box as the hit box.
            // We could get more/less sophisticated with this for different object types...
            Rct locrct = WorldBounds;

            // Picking uses the world bounding box, so a click anywhere inside the text rectangle
            // counts as a hit.
            int dist = ticket.PickLoc.Distance(locrct);
            if (dist <= ticket.MaxDistance && dist < ticket.BestDistance)
            {
                ticket.BestDistance = dist;
                ticket.BestObject = this;
                ticket.PickCode = PickCode.PickObject;
                // Adds the layer distance from the current layer to the area so that, among equal
                // boxes, text on the current layer ranks first.
                ticket.BestArea = (long) locrct.Area() + Math.Abs((int)_layer - (int)ticket.CurrentLayer);
                // Locations are field is invalid, so we punt.
            }
        }

        /// <summary>
        /// Like WorldTransform, but includes the rotation from the parent(s).
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="rot"></param>
        public void GetWorldTransform(out Pnt loc, out double rot)
        {
            loc = new Pnt(0,0);
            // Transforms the origin point so loc carries all parent offsets.
            Shape sh = loc;
            TransformToWorld(ref sh);
            loc = sh as Pnt;
            rot = Rotation;
            // Only the direct parent's rotation is added to the text's own.
            if (Parent != null)
                rot += Parent.Rotation;
            
            // Loops, because the summed rotation can exceed one full turn.
            while (rot < 0) 
                rot += 360;
            while (rot >= 360) 
                rot -= 360;
        }

        /// <summary>
        /// Writes make generic object members out as xml.
        /// </summary>
        /// <param name="elem"></param>
        /// <returns></returns>
        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);
            elem.Add(new XAttribute("String", String));
            elem.Add(new XAttribute("Rot", Rotation.ToString()));
            // Lengths are written in mil but read back in mm below, so a save then load pair only
            // agrees if UnitFuncs.Parse honours the unit text in the string.
            elem.Add(new XAttribute("TextHeight", UnitFuncs.ToString(TextHeight, Units.Mil)));
            elem.Add(new XAttribute("LineWidth", UnitFuncs.ToString(LineWidth, Units.Mil)));
            elem.Add(new XAttribute("Mirrored", Mirrored.ToString()));
            elem.Add(new XAttribute("Layer", Layer.ToString()));
            elem.Add(new XAttribute("X", UnitFuncs.ToString(Location.X, Units.Mil)));
            elem.Add(new XAttribute("Y", UnitFuncs.ToString(Location.Y, Units.Mil)));
            return true;
        }

        /// <summary>
        /// Parse the xml and create symbol object.
        /// </summary>
        /// <param name="elem"></param>
        /// <param name="uidMap"></param>
        /// <returns></returns>
        public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            base.DeSerialize(elem, uidMap);
            // Each setter here records undo, so loading a text produces one undo entry per
            // property.
            String = (string)elem.Attribute("String");
            // double.Parse uses the current culture, as does Rotation.ToString on save.
            Rotation = double.Parse((string)elem.Attribute("Rot"));
            TextHeight = UnitFuncs.Parse((string)elem.Attribute("TextHeight"), Units.Mm);
            LineWidth = UnitFuncs.Parse((string)elem.Attribute("LineWidth"), Units.Mm);
            Mirrored = bool.Parse((string)elem.Attribute("Mirrored"));
            Layer = LayerFuncs.ParseLayerName((string)elem.Attribute("Layer"));
            int x = UnitFuncs.Parse((string)elem.Attribute("X"), Units.Mm);
            int y = UnitFuncs.Parse((string)elem.Attribute("Y"), Units.Mm);
            Location = new Pnt(x, y);
            return true;
        }

        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        /// <returns></returns>
        public override object DeepCopy()
        {
            //Clone encompassing properties.  
            PcbText pt = new PcbText();
            // Fields are copied directly so the copy records no undo steps; Layer alone goes
            // through its setter.
            pt.Props.CopyFrom(this.Props);
            pt._string = this._string;
            pt.Layer = this._layer;
            pt._location = this._location;
            pt._rotation = this._rotation;
            pt._textHeight = this._textHeight;
            pt._lineWidth = this._lineWidth;
            pt._mirrored = this._mirrored;
            return pt;
        }

        /// <summary>
        /// Return a list of strings in the parameter that describe this object.
        /// </summary>
        /// <param name="strList">The list to add string to.</param>
        public override void GetToolTipInfo(List<string> strList)
        {
            strList.Add("    String: " + String);
            strList.Add("    Height: " + Geom.UnitFuncs.ToString(TextHeight, CadFramework.CurrentController.CurrentUnits));
            strList.Add("Line width: " + Geom.UnitFuncs.ToString(LineWidth, CadFramework.CurrentController.CurrentUnits));
            strList.Add("     Layer: " + Layer.ToString());
            strList.Add("  Location: " + Location.ToString(CadFramework.CurrentController.CurrentUnits));
            strList.Add("  Rotation: " + Rotation.ToString());
            strList.Add("  Mirrored: " + Mirrored.ToString());
        }

        /// <summary>
        /// Return a list of snap points relevant to this object.  Snappoints are intended to serve
        /// the purpose of aligning the pin on a driver with a hole.
        /// </summary>
        /// <returns>List of snap points in world coordinates.</returns>
        public override List<Pnt> GetSnapPoints()
        {
            List<Pnt> snaps = new List<Pnt>();
            // The list allocated above is replaced; the bounding box snap points are used.
            snaps = WorldBounds.SnapPoints();
            return snaps;
        }
        #endregion Methods
    }
}
