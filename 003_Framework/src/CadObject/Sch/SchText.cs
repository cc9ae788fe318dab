/*
 * Represents one line of schematic text with an undoable string, location, rotation, point height
 * and justification. When the string starts with '$', CookedString replaces it with the value of
 * the named property and cuts a few title-block fields to fixed lengths. That displayed string
 * drives LocalBounds, WorldBounds, picking and the info panel. Bounds are estimated from point
 * height and character count, then shifted so the justification anchor sits at the local origin.
 * Serialize and DeSerialize store the raw string and layout values as XML attributes.
 */
namespace Framework.CadObject.Sch
{
    using System;
    using System.Collections.Generic;
    using Geom;
    using CadCore;
    using Framework.Undo;
    using System.Xml.Linq;

    public class SchText : DbBase, IXmlSerialize
    {
        /// <summary>
        /// Character limits used by CookedString; a longer value is cut to this many characters and
        /// gets "..." appended.
        /// </summary>
        private const int designNameLen = 20;
        private const int revisionLen = 6;
        private const int companyNameLen = 22;
        private const int titleLen = 26;

        string _string = "";
        Props _props = new Props();
        Pnt _location = new Pnt();
        double _rotation = 0;
        double _ptHeight = 10;
        TextJust _justify;
        bool _canDelete = true;

        public override DbClassId ClassId { get { return DbClassId.SchText; } }
        public override DbClassBits ClassBit { get { return base.ClassBit | DbClassBits.SchTextBit; } }
        public override Props Props { get { return _props; } }

        public string String
        {
            get { return _string; }
            set
            {
                // The raw text, which may be a '$' property reference; CookedString gives what is
                // displayed.
                ChangeValue(11901, _string, () => _string = value, oldVal => String = oldVal);
            }
        }

        public string CookedString
        {
            get
            {
                // Only a leading '$' makes the text a property reference; any other string is
                // returned unchanged.
                if ((_string.Length > 0) && (_string[0] == '$'))
                {
                    object cookedString = null;
                    string propName = _string.Substring(1);
                    // A known system property is read by id, so the truncation for its id can
                    // apply; an unknown name falls through to a lookup by the name string.
                    SysProp prop = SystemProps.GetSysProp(propName);
                    if (prop != null)
                    {
                        cookedString = this[prop.Id];
                        if (prop.Id == SysPropId.DesignName)
                        {
                            if ((cookedString != null) && (cookedString is string))
                            {
                                string first = cookedString.ToString();
                                // Example: a 25-character design name becomes its first 20
                                // characters plus "...", 23 in all; a name of exactly 20 is left
                                // whole.
                                if (first.Length > designNameLen)
                                {
                                    cookedString = first.Substring(0, designNameLen) + "...";
                                }
                            }
                        }
                        else if (prop.Id == SysPropId.DesignRevision)
                        {
                            if ((cookedString != null) && (cookedString is string))
                            {
                                string revision = cookedString.ToString();
                                // The revision uses the shortest limit, 6 characters.
                                if (revision.Length > revisionLen)
                                {
                                    cookedString = revision.Substring(0, revisionLen) + "...";
                                }
                            }
                        }
                        else if (prop.Id == SysPropId.DesignCompany)
                        {
                            if ((cookedString != null) && (cookedString is string))
                            {
                                string first = cookedString.ToString();
                                if (first.Length > companyNameLen)
                                {
                                    cookedString = first.Substring(0, companyNameLen) + "...";
                                }
                            }
                        }
                        else if (prop.Id == SysPropId.SchPageTitle)
                        {
                            if ((cookedString != null) && (cookedString is string))
                            {
                                string first = cookedString.ToString();
                                if (first.Length > titleLen)
                                {
                                    cookedString = first.Substring(0, titleLen) + "...";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Names that are not system properties are still looked up on this object,
                        // by name.
                        cookedString = this[propName];
                    }

                    if (cookedString != null)
                    {
                        string str = cookedString.ToString();
                        // A property that exists but is empty shows the property name itself,
                        // while a null value shows an empty string.
                        if (str.Length == 0)
                        {
                            return propName;
                        }
                        else
                        {
                            return cookedString.ToString();
                        }
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return _string;
                }
            }
        }

        /// <summary>
        /// This is in local space of the parent, so it is in SchSection space
        /// </summary>
        public override Pnt Location
        {
            get { return _location; }
            set
            {
                ChangeValue(11902, _location, () => _location = value, oldVal => Location = oldVal);
            }
        }

        public override double Rotation
        {
            get { return _rotation; }
            set
            {
                ChangeValue(11903, _rotation, () => _rotation = value, oldVal => Rotation = oldVal);
            }
        }

        public double PointHeight
        {
            get { return _ptHeight; }
            set
            {
                ChangeValue(11904, _ptHeight, () => _ptHeight = value, oldVal => PointHeight = oldVal);
            }
        }

        public TextJust Justify
        {
            get { return _justify; }
            set
            {
                ChangeValue(11905, _justify, () => _justify = value, oldVal => Justify = oldVal);
            }
        }

        public override Rct LocalBounds
        {
            get
            {
                // A zero height is replaced with the default 10 directly, bypassing ChangeValue,
                // so the size estimate below never collapses.
                if (_ptHeight == 0)
                {
                    _ptHeight = 10;
                }

                // Points are turned into inches at 72 per inch before converting to units, so the
                // default 10 points is 10/72 inch.
                int height = Geom.InchToUnit(PointHeight * 0.0138888888888);
                // A rough width in integer arithmetic: half the height per character plus 1.5
                // units per character. With a height of 100 units and 4 characters that is 50*4 +
                // 6 = 206.
                int width = (height / 2 * CookedString.Length) + (CookedString.Length * 3 / 2);
                int halfHeight = height / 2;
                int halfWidth = width / 2;

                // We have to do this the hard way, since width and height can be negative depending on point height
                Rct rct = new Rct(0, 0, width, height);
                // Shifts the rectangle so the point named by the justification lands on the local
                // origin. For the 206 by 100 example, CenterCenter moves it by (-103, -50) and
                // UpperRight by (-206, -100). A value not listed leaves it placed as LowerLeft.
                switch (Justify)
                {
                    case TextJust.CenterCenter:
                        rct.Translate(new Pnt(-halfWidth, -halfHeight));
                        break;
                    case TextJust.CenterRight:
                        rct.Translate(new Pnt(-width, -halfHeight));
                        break;
                    case TextJust.UpperCenter:
                        rct.Translate(new Pnt(-halfWidth, -height));
                        break;
                    case TextJust.UpperRight:
                        rct.Translate(new Pnt(-width, -height));
                        break;
                    case TextJust.CenterLeft:
                        rct.Translate(new Pnt(0, -halfHeight));
                        break;
                    case TextJust.UpperLeft:
                        rct.Translate(new Pnt(0, -height));
                        break;
                    case TextJust.LowerCenter:
                        rct.Translate(new Pnt(-halfWidth, 0));
                        break;
                    case TextJust.LowerRight:
                        rct.Translate(new Pnt(-width, 0));
                        break;
                    case TextJust.LowerLeft:
                        rct.Translate(new Pnt(0, 0));
                        break;
                }

                return rct;
            }
        }

        public bool CanDelete
        {
            get { return _canDelete; }
            set
            {
                _canDelete = value;
            }
        }

        public bool Invisible { get; set; } = false;

        public override Rct WorldBounds
        {
            get
            {
                // Local bounds go through TransformToWorld and the resulting shape is cast back to
                // a Rct.
                Shape bounds = LocalBounds;
                TransformToWorld(ref bounds);
                return bounds as Rct;
            }
        }

        /// <summary>
        /// This gets the world location and rotation of the text, recursing up the parent chain
        /// </summary>
        public void GetWorldTransform(out Pnt loc, out double rot)
        {
            // The world location is the local origin carried through TransformToWorld.
            loc = new Pnt(0, 0);
            Shape shape = loc;
            TransformToWorld(ref shape);
            loc = shape as Pnt;

            // Only the text's own rotation and its direct parent's rotation are summed.
            rot = Rotation;
            if (Parent != null)
            {
                rot += Parent.Rotation;
            }

            // Brings the angle into the range 0 to under 360, then folds 180 and above down by
            // 180, so the result is at least 0 and under 180. Example: 30 plus a parent at 250 is
            // 280, which becomes 100; -90 becomes 270 and then 90.
            while (rot < 0)
            {
                rot += 360;
            }

            while (rot >= 360)
            {
                rot -= 360;
            }

            if (rot >= 180)
            {
                rot -= 180;
            }
        }

        public override void Pick(PickTicket ticket)
        {
            // Page-border text is never picked; a missing or non-bool property counts as false.
            if ((this[SysPropId.SchPageBorder] as bool?).GetValueOrDefault())
            {
                return;
            }

            Rct bounds = WorldBounds;

            // A hit needs the pick point inside the bounds and is reported at distance 0, with
            // half the box area as BestArea.
            if (bounds.PntInside(ticket.PickLoc))
            {
                ticket.BestDistance = 0;
                ticket.BestObject = this;
                ticket.BestArea = bounds.Area() / 2;
                ticket.PickCode = PickCode.PickObject;
            }
        }

        public override DbInfo GetInfo()
        {
            // Needs a current controller, whose units format the location.
            return new DbInfo()
            {
                ObjHeader = "Text: " + this.CookedString,
                ValueList = 
                {
                    new DbInfoValue() { ValueName = "Original", Value = this.String },
                    new DbInfoValue() { ValueName = "Justify", Value = this.Justify.ToString() },
                    new DbInfoValue() { ValueName = "Height", Value = this.PointHeight.ToString() },
                    new DbInfoValue() { ValueName = "Location", Value = this.WorldLocation.ToString(CadFramework.CurrentController.CurrentUnits) },
                    new DbInfoValue() { ValueName = "Rotation", Value = this.Rotation.ToString() }, 
                }
            };
        }

        #region File I/O

        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);

            // The raw string is stored, not the cooked one, so property references survive a round
            // trip.
            elem.Add(new XAttribute("String", String));
            elem.Add(new XAttribute("Rot", Rotation.ToString()));
            elem.Add(new XAttribute("PtHeight", PointHeight.ToString()));
            elem.Add(new XAttribute("Justify", Justify.ToString()));
            elem.Add(new XAttribute("Invisible", Invisible.ToString()));
            // Coordinates are written with micron units.
            elem.Add(new XAttribute("X", Location.X.ToString(Units.Micron)));
            elem.Add(new XAttribute("Y", Location.Y.ToString(Units.Micron)));

            return true;
        }

        public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            base.DeSerialize(elem, uidMap);

            String = (string)elem.Attribute("String");
            // Rot and PtHeight must be present and numeric or double.Parse throws; Justify and
            // Invisible keep their current values when missing or unreadable.
            Rotation = double.Parse((string)elem.Attribute("Rot"));
            PointHeight = double.Parse((string)elem.Attribute("PtHeight"));
            TextJust just;
            if (Enum.TryParse((string)elem.Attribute("Justify"), out just))
            {
                Justify = just;
            }

            bool invis;
            if (Boolean.TryParse((string)elem.Attribute("Invisible"), out invis))
            {
                Invisible = invis;
            }

            int x = UnitFuncs.Parse((string)elem.Attribute("X"), Units.Mil);
            int y = UnitFuncs.Parse((string)elem.Attribute("Y"), Units.Mil);
            // Each loaded value is assigned through its property setter and so passes through
            // ChangeValue.
            Location = new Pnt(x, y);

            return true;
        }

        #endregion

        #region IDbCopy Members

        public override object DeepCopy()
        {
            // Fields are copied directly, so the copy is built without ChangeValue calls;
            // properties come across through Props.CopyFrom.
            SchText copy = new SchText();
            copy.Props.CopyFrom(this.Props);
            copy._string = this._string;
            copy._location = this._location;
            copy._rotation = this._rotation;
            copy._ptHeight = this._ptHeight;
            copy._justify = this._justify;
            copy.Invisible = this.Invisible;

            return copy;
        }

        #endregion
    }
}
