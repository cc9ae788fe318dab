/*
 * Models a placed board component whose pads, ties, polygons and text are stored as children in
 * local coordinates and mapped to the board by the component's location, rotation and side. The
 * RefDes, Location, Rotation and BackSide setters go through ChangeValue, which takes a restore
 * callback for undo, and the SysPropId indexer forwards to them. XML Serialize and DeSerialize
 * write and rebuild the attributes and the child elements. MoveTo, Rotate and FlipSide each record
 * a single undo entry, then pause undo while they change the component and pull attached track
 * ends onto the moved pads and ties. Static builders return ready-made sample components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using Framework.Undo;
using System.Runtime.Serialization;
using CadCore;
using Geom;

using Framework.CadObject.Sch;
namespace Framework.CadObject
{
    /// <summary>
    /// Only members marked DataMember take part in data-contract serialization: RefDes, Location,
    /// Rotation, BackSide, and the children through JSONChildList.
    /// </summary>
    [DataContract]
    public class Comp : DbBase, IXmlSerialize
    {
        /// <summary>
        /// Backing value for RefDes; when a schematic part is linked, the setter may replace the
        /// value with the part's own designator.
        /// </summary>
        private string _refDes = "";
        private Pnt _location = new Pnt();
        private double _rotation;
        private bool _backSide;
        /// <summary>
        /// Holds the children in insertion order; Add and Remove reach it only through DoAddChild
        /// and DoRemoveChild, and readers get a read-only wrapper.
        /// </summary>
        private List<DbBase> _childList = new List<DbBase>();
        private Props _props = new Props();

        public override DbClassId ClassId { get { return DbClassId.PcbComp; } }
        public override DbClassBits ClassBit { get { return base.ClassBit | DbClassBits.PcbCompBit; } }
        public override Props Props { get { return _props; } }
        public override string Name
        {
            get { return RefDes; }
            set { RefDes = value; }
        }

        /// <summary>
        /// Optional schematic part set only by the constructor; when it is null, RefDes is stored
        /// exactly as given.
        /// </summary>
        private SchPart _part;

        [DataMember]
        [DbColumn(DbColumnType.Atomic)]
        public string RefDes
        {
            get
            {
                return _refDes;
            }
            set
            {
                // When a part is linked and the new designator differs, it is pushed to the part
                // first and then read back, so the component stores whatever the part accepted
                // rather than the raw input.
                if (_part != null)
                {
                    if (_part.RefDes != value)
                    {
                        _part.SetRefDesFromPCB(value);
                        value = _part.RefDes;
                    }
                }
                // ChangeValue gets the property id, the old value, an action that stores the new
                // one and a callback that restores an old value through this setter, so undo goes
                // through the same linked-part check.
                this.ChangeValue((int)SysPropId.CompRefDes, _refDes, () => { _refDes = value; }, (string oldVal) => { this.RefDes = oldVal; });
            }
        }
        [DbColumn(DbColumnType.Pnt)]
        [DataMember]
        public override Pnt Location
        {
            get
            {
                return _location;
            }
            set
            {
                // The Pnt reference is stored as given, not copied; MoveTo passes a fresh Pnt for
                // this reason.
                this.ChangeValue((int)SysPropId.CompLocation, _location, () => { _location = value; }, (Pnt oldVal) => { this.Location = oldVal; });

            }
        }
        [DataMember]
        [DbColumn(DbColumnType.Atomic)]
        public override double Rotation
        {
            get { return _rotation; }
            set
            {
                this.ChangeValue((int)SysPropId.CompRotation, _rotation, () => { _rotation = value; }, (double oldVal) => { this.Rotation = oldVal; });

            }
        }
        [DataMember]
        [DbColumn(DbColumnType.Atomic)]
        public bool BackSide
        {
            get { return _backSide; }
            set
            {
                // The restore callback passes oldVal through Convert.ToBoolean before it is
                // assigned back.
                this.ChangeValue((int)SysPropId.CompFlipped, _backSide, () => { _backSide = value; }, (bool oldVal) => { this.BackSide = Convert.ToBoolean(oldVal); });

            }
        }

        public override ReadOnlyCollection<DbBase> ChildList
        {
            // AsReadOnly wraps the live list, so callers see later additions but cannot add or
            // remove through it.
            get { return _childList.AsReadOnly(); }
        }
        [DbColumn(DbColumnType.ObjList)]
        public IEnumerable<Pad> Pads
        {
            // OfType filters lazily, so each enumeration reflects the current children and skips
            // anything that is not a Pad.
            get { return _childList.OfType<Pad>(); }
        }
        /// <summary>
        /// This property is used only to setup the JSON serializer.  This needs to match the name of the
        /// property that exposes the Comp children in JSON.
        /// </summary>
        [DataMember(Name = "ChildList")]
        public List<Framework.CadObject.DbBase> JSONChildList { get => _childList; }
        public override int ChildCount { get { return _childList.Count; } }

        public override Rct LocalBounds
        {
            get
            {
                // Starts from an invalid rectangle and unions each child's local bounds; with no
                // children the invalid rectangle is returned unchanged.
                var retBounds = new Rct(Rct.InvalidRect);
                foreach (DbBase child in _childList)
                {
                    retBounds.Union(child.LocalBounds);
                }
                return retBounds;
            }
        }
        /// <summary>
        /// Recomputed on each read from the world bounds, so it follows moves, rotations and flips
        /// without any cached state.
        /// </summary>
        [DbColumn(DbColumnType.Pnt)]
        public Pnt Center { get { return WorldBounds.Center; } }
        public override Rct WorldBounds
        {
            get
            {
                // Local bounds go through the full transform chain and the bounding box of the
                // result is returned, so a rotated component gets the box around its rotated
                // outline.
                Shape shp = LocalBounds;
                TransformToWorld(ref shp);
                return shp.Bounds();
            }
        }
        public override void TransformToWorld(ref Shape shp)
        {
            // A rectangle can only stay a rectangle under multiples of 90 degrees; for example, at
            // 45 degrees it becomes a Poly before rotating, while at 90 or 180 it stays a Rct.
            if (shp is Rct && (Rotation % 90 != 0))
            {
                Poly temp = new Poly(shp as Rct);
                shp = temp;
            }
            // Order matters: rotate about the local origin, mirror for the back side, then
            // translate, so rotation and mirroring happen around the component origin, not the
            // board origin.
            shp.Rotate(Rotation);
            if (BackSide)
            {
                shp.Mirror();
            }
            shp.Translate(Location);
            // A parent's transform is applied last, so a nested component ends up in the parent's
            // world frame.
            if (Parent != null)
            {
                Parent.TransformToWorld(ref shp);
            }
        }
        public override object this[SysPropId propId]
        {
            get
            {
                switch (propId)
                {
                    case SysPropId.CompRefDes:
                        return RefDes;

                    case SysPropId.CompLocation:
                        return Location;

                    case SysPropId.CompRotation:
                        return Rotation;

                    case SysPropId.CompFlipped:
                        return BackSide;

                    default:
                        // Ids not handled here fall to the base indexer.
                        return base[propId];
                }
            }
            set
            {
                switch (propId)
                {
                    case SysPropId.CompRefDes:
                        // Setting the designator through the generic indexer is refused; only the
                        // RefDes property may change it.
                        throw new DbGeneralException("Cannot set the reference designator by a property.");

                    case SysPropId.CompLocation:
                        // Unboxing casts throw InvalidCastException when the value is not exactly
                        // the expected type.
                        Location = (Pnt)value;
                        break;

                    case SysPropId.CompRotation:
                        Rotation = (double)value;
                        break;

                    case SysPropId.CompFlipped:
                        BackSide = (bool)value;
                        break;

                    default:
                        base[propId] = value;
                        break;
                }
            }
        }

        public Comp(SchPart part = null) : base()
        {
            _part = part;
        }
        public override List<SysPropId> GetMappedPropNames()
        {
            // Adds ten component ids to the base list, including footprint, part number, centroid,
            // height, lock and placed-by-user, which this class's own indexer does not handle.
            List<SysPropId> retList = base.GetMappedPropNames();

            retList.Add(SysPropId.CompRefDes);
            retList.Add(SysPropId.CompLocation);
            retList.Add(SysPropId.CompRotation);
            retList.Add(SysPropId.CompFlipped);
            retList.Add(SysPropId.CompFootprint);
            retList.Add(SysPropId.CompPartNum);
            retList.Add(SysPropId.CompCentroid);
            retList.Add(SysPropId.CompHeight);
            retList.Add(SysPropId.CompLocked);
            retList.Add(SysPropId.CompPlacedByUser);

            return retList;
        }
        public override bool MaybeChangeProp(SysPropId propId, object value)
        {
            // Reports true for the same ten ids that GetMappedPropNames adds, without checking the
            // value; every other id is left to the base class.
            switch (propId)
            {
                case SysPropId.CompRefDes:
                case SysPropId.CompLocation:
                case SysPropId.CompRotation:
                case SysPropId.CompFlipped:
                case SysPropId.CompFootprint:
                case SysPropId.CompPartNum:
                case SysPropId.CompCentroid:
                case SysPropId.CompHeight:
                case SysPropId.CompLocked:
                case SysPropId.CompPlacedByUser:
                    return true;

                default:
                    return base.MaybeChangeProp(propId, value);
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
        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override void Pick(PickTicket ticket)
        {
            base.Pick(ticket);
        }
        public override bool Serialize(System.Xml.Linq.XElement elem)
        {
            // The base writes its own data into the element first; the component attributes and
            // child elements are appended after it.
            base.Serialize(elem);
            Units u = Units.Mil;
            // Location is written in mil through UnitFuncs, while rotation and side use the
            // current culture's default ToString.
            elem.Add(new XAttribute("RefDes", RefDes),
                new XAttribute("X", UnitFuncs.ToString(Location.X, u)),
                new XAttribute("Y", UnitFuncs.ToString(Location.Y, u)),
                new XAttribute("Rot", Rotation.ToString()),
                new XAttribute("Bot", BackSide.ToString())
                );
            foreach (DbBase child in ChildList)
            {
                XElement childElem = null;
                // Only ties, pads, polygons and text get an element; a child of any other class id
                // is left out of the output.
                switch (child.ClassId)
                {
                    case DbClassId.PcbTie:
                        childElem = new XElement("Tie");
                        break;

                    case DbClassId.PcbPad:
                        childElem = new XElement("Pad");
                        break;

                    case DbClassId.PcbPoly:
                        childElem = new XElement("Poly");
                        break;

                    case DbClassId.PcbText:
                        childElem = new XElement("Text");
                        break;

                }
                if (childElem != null)
                {
                    child.Serialize(childElem);
                    elem.Add(childElem);
                }
            }
            return true;
        }
        /// <summary>
        /// Rebuilds the component from attributes and child elements; the children are appended to
        /// those it already has.
        /// </summary>
        public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            base.DeSerialize(elem, uidMap);
            Pnt loc = new Pnt();
            Units u = Units.Mm;
            // The cast to string yields null when the attribute is absent, and Double.Parse and
            // Boolean.Parse throw on null, so a missing Rot or Bot attribute aborts loading.
            RefDes = (string)elem.Attribute("RefDes");
            // X and Y are parsed with UnitFuncs in mm.
            loc.X = UnitFuncs.Parse((string)elem.Attribute("X"), u);
            loc.Y = UnitFuncs.Parse((string)elem.Attribute("Y"), u);
            Rotation = Double.Parse((string)elem.Attribute("Rot"));
            BackSide = Boolean.Parse((string)elem.Attribute("Bot"));
            // Location is assigned last, after rotation and side, from a freshly built point.
            Location = loc;

            IEnumerable<XElement> childElems = elem.Elements();
            foreach (XElement childElem in childElems)
            {
                switch (childElem.Name.LocalName)
                {
                    // Prop elements are skipped here.
                    case "Prop":
                        continue;
                    case "Pad":
                        Pad pad = new Pad();
                        pad.DeSerialize(childElem, uidMap);
                        AddChild(pad);
                        break;

                    case "Tie":
                        Tie tie = new Tie();
                        tie.DeSerialize(childElem, uidMap);
                        AddChild(tie);
                        break;

                    case "Poly":
                        PcbPoly poly = new PcbPoly();
                        poly.DeSerialize(childElem, uidMap);
                        AddChild(poly);
                        break;

                    case "Text":
                        PcbText text = new PcbText();
                        text.DeSerialize(childElem, uidMap);
                        AddChild(text);
                        break;

                    default:
                        // Any other child element stops the load with an exception; children added
                        // before it stay attached.
                        throw new DeserializeGeneralException("Unknown element type.");

                }
            }
            return true;
        }
        public override void DumpObject(StringBuilder sb)
        {
            base.DumpObject(sb);
        }
        public override void GetToolTipInfo(List<string> strList)
        {
            base.GetToolTipInfo(strList);
            // Location is shown in the controller's current units; rotation uses the invariant
            // culture so the decimal separator does not depend on locale.
            Units u = CadFramework.CurrentController.CurrentUnits;
            strList.Add("Component: " + RefDes);
            strList.Add("   Loc: " + Location.ToString(u));
            strList.Add("   Rot: " + Rotation.ToString(System.Globalization.CultureInfo.InvariantCulture));
            strList.Add("  Side: " + (BackSide ? "Bot" : "Top"));
        }

        /// <summary>
        /// Find a Pad with a specific name.
        /// </summary>
        /// <param name="name">Name to find.</param>
        /// <returns>Pad if found, otherwise null.</returns>
        public Pad FindPad(string name)
        {
            // Linear scan by index over all children; the first pad whose Name equals the argument
            // exactly (case-sensitive) wins, and null comes back when none matches.
            for (int i = 0; i < ChildCount; ++i)
            {
                if (ChildList[i] is Pad)
                {
                    var pad = ChildList[i] as Pad;
                    if (pad.Name == name)
                    {
                        return pad;
                    }
                }
            }
            return null;
        }
        public void MoveTo(Pnt loc, bool reconn = true)
        {
            // The undo entry captures the current Location before anything changes; undoing calls
            // MoveTo with that point and the same reconn flag.
            CadFramework.CurrentController.AddUndoOperation(Uid, (int)SysPropId.CompMoveTo, Location, (Pnt oldVal) => { MoveTo(oldVal, reconn); }, this);
            // Undo is paused so the Location change and the track edits below do not record
            // entries of their own; the earlier pause state is saved rather than assumed false, so
            // an outer paused operation such as Rotate stays paused.
            var oldPause = CadFramework.CurrentController.UndoPaused;
            CadFramework.CurrentController.UndoPaused = true;
            // A copy of loc is stored so later changes to the caller's point do not move the
            // component.
            Location = new Pnt(loc);
            foreach (DbBase child in _childList)
            {
                if (child is Tie)
                {
                    var tie = child as Tie;
                    if (tie.Net != null)
                    {
                        if (reconn)
                        {
                            // With reconn set, the tie's net is re-minimized with Euclidian
                            // reconnection before its tracks are adjusted.
                            MST mst = new MST();
                            mst.Minimize(tie.Net, ReconnType.Euclidian);
                        }
                        foreach (var trk in tie.TrackList)
                        {
                            // A track may start, end or do both at this tie; the first corner or
                            // the last corner is moved onto the tie's new world location.
                            if (object.ReferenceEquals(trk.Start, tie))
                            {
                                trk.SetCornerLoc(0, new Pnt(tie.WorldLocation));
                            }
                            if (object.ReferenceEquals(trk.End, tie))
                            {
                                trk.SetCornerLoc(trk.Count - 1, new Pnt(tie.WorldLocation));
                            }
                        }
                    }
                }
            }
            // Restores the saved state, not simply false, so nesting does not switch undo back on
            // early.
            CadFramework.CurrentController.UndoPaused = oldPause;
        }
        public void Rotate(double angle)
        {
            // Use the "long" version of AddUndoOperation, which encapsulates this operation in its own cluster.
            CadFramework.CurrentController.AddUndoOperation(new RollbackPropAction(() => { Rotate(360 - angle); }), null);
            // PausedOperation() ensures that the Undo isn't active while rotating parts in a component.
            CadFramework.CurrentController.PausedOperation(() => {
                // C# % keeps the sign, so Rotate(-90) from 0 stores -90; its undo Rotate(450)
                // gives 360 % 360 = 0.
                Rotation = (Rotation + angle) % 360;
                // Moving to the current location changes no position but reruns the tie pass in
                // MoveTo, pulling track ends onto the rotated ties and reconnecting their nets.
                MoveTo(Location);
            });
        }
        public void FlipSide()
        {
            // Flipping twice returns to the start, so the undo action is just another FlipSide.
            CadFramework.CurrentController.AddUndoOperation(new RollbackPropAction(() => { FlipSide(); }), null);
            CadFramework.CurrentController.PausedOperation(() =>
            {
                BackSide = !BackSide;
                foreach (DbBase child in ChildList)
                {
                    switch (child.ClassId)
                    {
                        case DbClassId.PcbPad:
                            var pad = child as Pad;
                            // Each pad moves to the opposite layer, and attached track ends are
                            // then pulled to its mirrored world location.
                            pad.Layer = pad.Layer.GetOppositeLayer();
                            foreach (var trk in pad.TrackList)
                            {
                                if (object.ReferenceEquals(trk.Start, pad))
                                {
                                    trk.SetCornerLoc(0, new Pnt(pad.WorldLocation));
                                    // Only pads with no drill change the layer of the attached
                                    // track corner. Drilled pads leave track layers alone, and
                                    // corners with Layer.Rats are never changed.
                                    if (pad.Drill == 0 && trk.GetCornerLayer(0) != Layer.Rats)
                                    {
                                        trk.SetCornerLayer(0, pad.Layer);
                                    }
                                }
                                if (object.ReferenceEquals(trk.End, pad))
                                {
                                    trk.SetCornerLoc(trk.Count - 1, new Pnt(pad.WorldLocation));
                                    // At the end of a track the layer is read and set on the
                                    // corner before the last one, Count - 2, while the location
                                    // goes to the last corner.
                                    if (pad.Drill == 0 && trk.GetCornerLayer(trk.Count-2) != Layer.Rats)
                                    {
                                        trk.SetCornerLayer(trk.Count-2, pad.Layer);
                                    }
                                }
                            }
                            if (pad.Net != null)
                            {
                                // Connectivity is marked invalid before RefreshNet, so the refresh
                                // recomputes it with the pad's new layer.
                                pad.Net.ConnectivityValid = false;
                                pad.Net.RefreshNet();
                            }
                            break;

                        case DbClassId.PcbPoly:
                            var poly = child as PcbPoly;
                            // For an arc outline the corners flagged as arc begin and arc end
                            // trade places, since mirroring reverses the arc's direction; with
                            // several flags the last of each wins, and a corner flagged both
                            // counts only as begin.
                            if (poly.LocalCorners.IsArc)
                            {
                                var pnts = poly.LocalCorners.Pnts;
                                int startIndex = -1;
                                int endIndex = -1;
                                for (int i = 0; i < pnts.Count; ++i)
                                {
                                    if ((pnts[i].Flags & CrnFlags.Arcbeg) == CrnFlags.Arcbeg)
                                    {
                                        startIndex = i;
                                    }
                                    else if ((pnts[i].Flags & CrnFlags.Arcend) == CrnFlags.Arcend)
                                    {
                                        endIndex = i;
                                    }
                                }
                                // Nothing is swapped unless both a begin and an end corner were
                                // found.
                                if (startIndex >= 0 && endIndex >= 0)
                                {
                                    pnts[startIndex].Swap(pnts[endIndex]);
                                }
                            }
                            var layer = poly.Layer.GetOppositeLayer();
                            poly.Layer = layer;
                            break;

                        case DbClassId.PcbText:
                            var txt = child as PcbText;
                            var layer1 = txt.Layer.GetOppositeLayer();
                            txt.Layer = layer1;
                            // Text on a top layer is shown unmirrored and text on a bottom layer
                            // mirrored; a layer in neither group leaves Mirrored as it was.
                            switch (txt.Layer)
                            {
                                case Layer.Top:
                                case Layer.SsTop:
                                case Layer.AsTop:
                                case Layer.SmTop:
                                case Layer.SpTop:
                                    txt.Mirrored = false;
                                    break;

                                case Layer.Bot:
                                case Layer.SsBot:
                                case Layer.AsBot:
                                case Layer.SmBot:
                                case Layer.SpBot:
                                    txt.Mirrored = true;
                                    break;
                            }
                            break;

                        default:
                            break;
                    }
                }
            });
        }
        /// <summary>
        /// Builds a sample through-hole part with ten round drilled pads on each side and a
        /// silkscreen outline; the designator is set before the children are added.
        /// </summary>
        public static Comp BuildTestComp(string refDes)
        {
            // A null part means the designator is stored as given.
            Comp retComp = new Comp(null);
            retComp.RefDes = refDes;
            for (int i = 0; i < 10; ++i)
            {
                Pad newPad = new Pad();
                newPad.Name = (i + 1).ToString();
                // Pads 1 to 10 sit at x = 0 to 0.9 inch in 0.1 inch steps along y = 0.
                Pnt p = new Pnt(Geom.Geom.InchToUnit(0.1 * i), 0);
                newPad.Location = p;
                newPad.Width = Geom.Geom.InchToUnit(0.052);
                newPad.Height = Geom.Geom.InchToUnit(0.052);
                newPad.Drill = Geom.Geom.InchToUnit(0.037);
                newPad.IsRound = true;
                retComp.AddChild(newPad);
            }
            // The second row counts down from 20, so pad 20 sits above pad 1 at y = 0.3 inch and
            // pad 11 above pad 10.
            int j = 20;
            for (int i = 0; i < 10; ++i)
            {
                Pad newPad = new Pad();
                newPad.Name = (j).ToString();
                Pnt p = new Pnt(Geom.Geom.InchToUnit(0.1 * i), Geom.Geom.InchToUnit(0.3));
                newPad.Location = p;
                newPad.Width = Geom.Geom.InchToUnit(0.052);
                newPad.Height = Geom.Geom.InchToUnit(0.052);
                newPad.Drill = Geom.Geom.InchToUnit(0.037);
                newPad.IsRound = true;
                retComp.AddChild(newPad);
                --j;
            }
            // Closed outline between the rows, with a 0.05 inch notch cut into the left edge from
            // y = 0.125 to 0.175 inch.
            Poly outLine = new Poly();
            outLine.Add(Geom.Geom.InchToUnit(-0.05), Geom.Geom.InchToUnit(0.05))
                    .Add(Geom.Geom.InchToUnit(0.95), Geom.Geom.InchToUnit(0.05))
                    .Add(Geom.Geom.InchToUnit(0.95), Geom.Geom.InchToUnit(0.25))
                    .Add(Geom.Geom.InchToUnit(-0.05), Geom.Geom.InchToUnit(0.25))
                    .Add(Geom.Geom.InchToUnit(-0.05), Geom.Geom.InchToUnit(0.175))
                    .Add(Geom.Geom.InchToUnit(0.0), Geom.Geom.InchToUnit(0.175))
                    .Add(Geom.Geom.InchToUnit(0.0), Geom.Geom.InchToUnit(0.125))
                    .Add(Geom.Geom.InchToUnit(-0.05), Geom.Geom.InchToUnit(0.125))
                    .Add(Geom.Geom.InchToUnit(-0.05), Geom.Geom.InchToUnit(0.05));
            PcbPoly pcbPoly = new PcbPoly();
            pcbPoly.LocalCorners = outLine;
            pcbPoly.Type = PcbPolyType.Outline;
            pcbPoly.LineWidth = Geom.Geom.InchToUnit(0.01);
            pcbPoly.Layer = Layer.SsTop;
            retComp.AddChild(pcbPoly);

            return retComp;
        }
        /// <summary>
        /// Same two-row layout as BuildTestComp, but with undrilled rectangular pads on a 1 mm
        /// pitch and rows 4 mm apart.
        /// </summary>
        public static Comp BuildSOLTestComp(string refDes)
        {
            Comp retComp = new Comp(null);
            retComp.RefDes = refDes;
            for (int i = 0; i < 10; ++i)
            {
                Pad newPad = new Pad();
                newPad.Name = (i + 1).ToString();
                Pnt p = new Pnt(Geom.Geom.MmToUnit(1.0 * i), 0);
                newPad.Location = p;
                newPad.Width = Geom.Geom.MmToUnit(0.35);
                newPad.Height = Geom.Geom.MmToUnit(1.0);
                newPad.Drill = 0;
                newPad.IsRound = false;
                retComp.AddChild(newPad);
            }
            int j = 20;
            for (int i = 0; i < 10; ++i)
            {
                Pad newPad = new Pad();
                newPad.Name = (j).ToString();
                Pnt p = new Pnt(Geom.Geom.MmToUnit(1.0 * i), Geom.Geom.MmToUnit(4.0));
                newPad.Location = p;
                newPad.Width = Geom.Geom.MmToUnit(0.35);
                newPad.Height = Geom.Geom.MmToUnit(1.0);
                newPad.Drill = 0;
                newPad.IsRound = false;
                retComp.AddChild(newPad);
                --j;
            }
            Poly outLine = new Poly();
            outLine.Add(Geom.Geom.MmToUnit(-0.5), Geom.Geom.MmToUnit(0.5))
                    .Add(Geom.Geom.MmToUnit(9.5), Geom.Geom.MmToUnit(0.5))
                    .Add(Geom.Geom.MmToUnit(9.5), Geom.Geom.MmToUnit(3.5))
                    .Add(Geom.Geom.MmToUnit(-0.5), Geom.Geom.MmToUnit(3.5))
                    .Add(Geom.Geom.MmToUnit(-0.5), Geom.Geom.MmToUnit(0.5));
            PcbPoly pcbPoly = new PcbPoly();
            pcbPoly.LocalCorners = outLine;
            pcbPoly.Type = PcbPolyType.Outline;
            pcbPoly.LineWidth = Geom.Geom.InchToUnit(0.01);
            pcbPoly.Layer = Layer.SsTop;
            retComp.AddChild(pcbPoly);

            return retComp;
        }
        /// <summary>
        /// Builds a 20 by 20 ball grid of undrilled round pads on a 1 mm pitch, 400 pads in all.
        /// </summary>
        public static Comp BuildBGATestComp(string refDes)
        {
            Comp retComp = new Comp(null);
            retComp.RefDes = refDes;
            int x = 0;
            int y = 0;
            for (char caps = 'A'; caps <= 'T'; ++caps)
            {
                for (int nums = 1; nums <= 20; ++nums)
                {
                    Pad newPad = new Pad();
                    // The letter selects the row along y and the number the column along x, giving
                    // names A1 to T20.
                    newPad.Name = caps + nums.ToString();
                    newPad.Location = new Pnt(x, y);
                    newPad.Width = newPad.Height = Geom.Geom.MmToUnit(0.55);
                    newPad.IsRound = true;
                    newPad.Drill = 0;
                    retComp.AddChild(newPad);
                    x += Geom.Geom.MmToUnit(1.0);
                }
                // x resets at the end of each row while y steps up by 1 mm.
                x = 0;
                y += Geom.Geom.MmToUnit(1.0);
            }
            Poly outLine = new Poly();
            outLine.Add(Geom.Geom.MmToUnit(0.0), Geom.Geom.MmToUnit(-0.5))
                    .Add(Geom.Geom.MmToUnit(19.5), Geom.Geom.MmToUnit(-0.5))
                    .Add(Geom.Geom.MmToUnit(19.5), Geom.Geom.MmToUnit(19.5))
                    .Add(Geom.Geom.MmToUnit(-0.5), Geom.Geom.MmToUnit(19.5))
                    .Add(Geom.Geom.MmToUnit(-0.5), Geom.Geom.MmToUnit(0.0))
                    .Add(Geom.Geom.MmToUnit(0.0), Geom.Geom.MmToUnit(-0.5));
            PcbPoly pcbPoly = new PcbPoly();
            pcbPoly.LocalCorners = outLine;
            pcbPoly.Type = PcbPolyType.Outline;
            pcbPoly.LineWidth = Geom.Geom.InchToUnit(0.01);
            pcbPoly.Layer = Layer.SsTop;
            retComp.AddChild(pcbPoly);

            return retComp;
        }
        /// <summary>
        /// Builds a sample surface-mount part with five undrilled pads on each of four sides,
        /// numbered 1 to 20 around the outline.
        /// </summary>
        public static Comp BuildSMDTestComp(string refDes)
        {
            Comp retComp = new Comp(null);
            retComp.RefDes = refDes;
            for (int i = 0; i < 5; ++i)
            {
                Pad newPad = new Pad();
                newPad.Name = (i + 1).ToString();
                Pnt p = new Pnt(Geom.Geom.InchToUnit(0.05 * i), 0);
                newPad.Location = p;
                newPad.Width = Geom.Geom.InchToUnit(0.025);
                newPad.Height = Geom.Geom.InchToUnit(0.1);
                newPad.Drill = 0;
                newPad.IsRound = false;
                retComp.AddChild(newPad);
            }
            // Pads 6 to 10 stand on the right at x = 0.3 inch, rising from y = 0.1 to 0.3 inch and
            // turned 90 degrees by swapping width and height.
            for (int i = 0; i < 5; ++i)
            {
                Pad newPad = new Pad();
                newPad.Name = (i + 6).ToString();
                Pnt p = new Pnt(Geom.Geom.InchToUnit(0.3), Geom.Geom.InchToUnit(0.1) + Geom.Geom.InchToUnit(0.05 * i));
                newPad.Location = p;
                newPad.Width = Geom.Geom.InchToUnit(0.1);
                newPad.Height = Geom.Geom.InchToUnit(0.025);
                newPad.Drill = 0;
                newPad.IsRound = false;
                retComp.AddChild(newPad);
            }
            // Pads 11 to 15 run back from x = 0.2 to 0 inch along the top edge at y = 0.4 inch.
            for (int i = 0; i < 5; ++i)
            {
                Pad newPad = new Pad();
                newPad.Name = (i + 11).ToString();
                Pnt p = new Pnt(Geom.Geom.InchToUnit(0.2) - Geom.Geom.InchToUnit(0.05 * i), Geom.Geom.InchToUnit(0.4));
                newPad.Location = p;
                newPad.Width = Geom.Geom.InchToUnit(0.025);
                newPad.Height = Geom.Geom.InchToUnit(0.1);
                newPad.Drill = 0;
                newPad.IsRound = false;
                retComp.AddChild(newPad);
            }
            for (int i = 0; i < 5; ++i)
            {
                Pad newPad = new Pad();
                newPad.Name = (i + 16).ToString();
                // Pads 16 to 20 stand on the left at x = -0.1 inch and step down from y = 0.3 to
                // 0.1 inch, closing the loop near pad 1.
                Pnt p = new Pnt(Geom.Geom.InchToUnit(-0.1), Geom.Geom.InchToUnit(0.35) - Geom.Geom.InchToUnit(0.05 * (i + 1)));
                newPad.Location = p;
                newPad.Width = Geom.Geom.InchToUnit(0.1);
                newPad.Height = Geom.Geom.InchToUnit(0.025);
                newPad.Drill = 0;
                newPad.IsRound = false;
                retComp.AddChild(newPad);
            }
            Poly outLine = new Poly();
            outLine.Add(Geom.Geom.InchToUnit(-0.05), Geom.Geom.InchToUnit(0.05))
                    .Add(Geom.Geom.InchToUnit(0.25), Geom.Geom.InchToUnit(0.05))
                    .Add(Geom.Geom.InchToUnit(0.25), Geom.Geom.InchToUnit(0.35))
                    .Add(Geom.Geom.InchToUnit(-0.05), Geom.Geom.InchToUnit(0.35))
                    .Add(Geom.Geom.InchToUnit(-0.05), Geom.Geom.InchToUnit(0.05));
            PcbPoly pcbPoly = new PcbPoly();
            pcbPoly.LocalCorners = outLine;
            pcbPoly.Type = PcbPolyType.Outline;
            pcbPoly.LineWidth = Geom.Geom.InchToUnit(0.01);
            pcbPoly.Layer = Layer.SsTop;
            retComp.AddChild(pcbPoly);

            return retComp;
        }
    }
}
