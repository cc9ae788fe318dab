using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Windows.Controls;
using System.Windows;

using Geom;
using CadCore;
using Framework.CadObject.Sch;
using Framework.Undo;

namespace Framework.CadObject
{
    /// <summary>
    /// Pad layout summary filled in by Footprint.CalcFootprintMetrics and written into the Metrics
    /// element on save.
    /// </summary>
    public class FpMetrics
    {
        public int NumberOfNamedPads {
            get; set;
        }
        public int PadRows {
            get; set;
        }
        public int PadCols {
            get; set;
        }
        public int XPitch {
            get; set;
        }
        public int YPitch {
            get; set;
        }
        public bool IsSMD {
            get; set;
        }
        public FpMetrics()
        {
        }
    }

    /// <summary>
    /// A footprints serves the same purpose as a component except that it is not given a
    /// RefDes.  Instead, a new component with a real refdes is created when place into
    /// a design.  A library contains footprints with appropriate names.  collecting
    /// footprints allow the saving of footprints shared between different designs.
    ///
    /// Footprints are created from:
    ///   * A symbol/logic part is removed and stripped of refdes and became useless.
    ///   * A footprint is copied and pasted into a library, or a design
    ///
    /// A footprint of a design is added to a library when a footprint is copied and
    /// pasted into the library.  Footprints can be pasted to a design which will
    /// assign an appropriate refdes to them.
    /// </summary>
    public class Footprint : DbBase, IXmlSerialize
    {
        protected Guid _libGuid;
        public override DbClassId ClassId {
            get {
                return DbClassId.PcbFootprint;
            }
        }
        public override DbClassBits ClassBit {
            get {
                return base.ClassBit | DbClassBits.PcbFootprintBit;
            }
        }
        private string _name = "";
        public override string Name {
            get {
                return _name;
            }
            set {
                // The numbers 10701 and 12202 are passed as property ids to ChangeValue. The undo
                // lambdas reassign the property, so the undo itself records a change.
                ChangeValue(10701, _name,
                    () => {
                        _name = value;
                    },
                    (string oldVal) => {
                        Name = oldVal;
                    });
            }
        }
        public Guid LibGuid {
            get {
                return _libGuid;
            }
            set {
                ChangeValue(12202, _libGuid,
                () => {
                    _libGuid = value;
                },
                (Guid oldVal) => {
                    LibGuid = oldVal;
                });
            }
        }

        private List<DbBase> _childList = new List<DbBase>();
        public override ReadOnlyCollection<DbBase> ChildList {
            get {
                return _childList.AsReadOnly();
            }
        }
        public override int ChildCount {
            get {
                return _childList.Count;
            }
        }
        public IEnumerable<Pad> Pads {
            get {
                return _childList.OfType<Pad>();
            }
        }

        public override Rct LocalBounds {
            get {
                // Fab layers stay out of the bounds, so fabrication-only drawing does not enlarge
                // the footprint's extent.
                Rct bounds = new Rct(Rct.InvalidRect);

                foreach (DbBase dbBase in _childList) {
                    if (dbBase.Layer != Layer.FpFab &&
                        dbBase.Layer != Layer.Fab1 &&
                        dbBase.Layer != Layer.Fab2)
                        bounds.Union(dbBase.WorldBounds);
                }
                return bounds;
            }
        }

        public override Rct WorldBounds {
            get {
                Shape s = LocalBounds;
                TransformToWorld(ref s);
                return s.Bounds();
            }
        }
        protected override void DoAddChild(DbBase child)
        {
            switch (child.ClassId) {
                case DbClassId.PcbPad:
                case DbClassId.PcbText:
                case DbClassId.PcbPoly:
                case DbClassId.PcbTie:
                    _childList.Add(child);
                    break;
                default:
                    // Only pads, text, polys and ties are accepted.
                    throw new Exception("Adding invalid child type to footprint.");
            }
        }
        protected override void DoRemoveChild(DbBase child)
        {
            _childList.Remove(child);
        }

        /// <summary>
        /// Calculate the rows/cols of a footprint and the pin pitch (based on named pads only).
        /// Speical case:  If there is only one row or col, then a zero value will be stored
        /// for the pitch value.
        /// </summary>
        public void CalcFootprintMetrics(FpMetrics metrics)
        {
            // Any named pad that has a drill marks the footprint as not SMD. Unnamed pads never
            // affect the metrics.
            metrics.IsSMD = true;
            int namedPadCount = 0;
            HashSet<int> xSet = new HashSet<int>();
            HashSet<int> ySet = new HashSet<int>();
            foreach (DbBase child in ChildList) {
                if (child is Pad) {
                    Pad pad = child as Pad;
                    if (pad.Name.Length > 0) {
                        namedPadCount++;
                        if (pad.Drill > 0)
                            metrics.IsSMD = false;
                        Pnt pos = pad.WorldLocation;
                        xSet.Add(pos.X);
                        ySet.Add(pos.Y);
                    }
                }
            }
            metrics.PadRows = ySet.Count;
            metrics.PadCols = xSet.Count;
            if (xSet.Count > 1) {
                int[] setVals = new int[xSet.Count];
                xSet.CopyTo(setVals);
                Array.Sort(setVals);
                // Uses the gap next to the middle distinct coordinate, so a larger gap at the edge
                // is ignored. For example, x values {0,100,200,500} give XPitch = 200 - 100 = 100.
                if (xSet.Count == 2)
                    metrics.XPitch = setVals[1] - setVals[0];
                else
                    metrics.XPitch = setVals[xSet.Count / 2] - setVals[xSet.Count / 2 - 1];
            }

            if (ySet.Count > 1) {
                int[] setVals = new int[ySet.Count];
                ySet.CopyTo(setVals);
                Array.Sort(setVals);
                if (ySet.Count == 2)
                    metrics.YPitch = setVals[1] - setVals[0];
                else
                    metrics.YPitch = setVals[ySet.Count / 2] - setVals[ySet.Count / 2 - 1];
            }
            metrics.NumberOfNamedPads = namedPadCount;
        }

        /// <summary>
        /// Create a hidden component for the given part from copies of the footprint's
        /// children, mapping footprint layers onto top board layers.
        /// </summary>
        public Comp CreateComponent(SchPart part)
        {
            Comp comp = new Comp(part) {
                Hidden = true,
                RefDes = part.RefDes
            };

            foreach (DbBase child in _childList) {
                DbBase childCopy = (DbBase)child.DeepCopy();

                // Footprint layers are mapped to top-side board layers, and inner, plane, fab,
                // courtyard and height layers are dropped. Any layer not listed is copied
                // unchanged.
                switch (childCopy.Layer) {
                    case Layer.FpAssy:
                        childCopy.Layer = Layer.AsTop;
                        break;
                    case Layer.FpMask:
                        childCopy.Layer = Layer.SmTop;
                        break;
                    case Layer.FpPaste:
                        childCopy.Layer = Layer.SpTop;
                        break;
                    case Layer.FpSilk:
                        childCopy.Layer = Layer.SsTop;
                        break;
                    case Layer.FpSurface:
                        childCopy.Layer = Layer.Top;
                        break;
                    case Layer.FpInner:
                    case Layer.FpPlane:
                    case Layer.FpFab:
                    case Layer.FpCourt:
                    case Layer.FpHeight:
                        continue;
                }
                comp.AddChild(childCopy);
            }
            return comp;
        }

        public override bool Serialize(XElement elem)
        {
            FpMetrics metrics = new FpMetrics();
            // Metrics are recomputed on every save, so the stored values always match the current
            // pads.
            CalcFootprintMetrics(metrics);
            elem.Add(new XAttribute("Name", Name));
            elem.Add(new XAttribute("LibGuid", LibGuid.ToString()));

            XElement metricsElem = new XElement("Metrics");
            metricsElem.Add(
                new XAttribute("NamedPadCount", metrics.NumberOfNamedPads.ToString()),
                new XAttribute("PadRows", metrics.PadRows.ToString()),
                new XAttribute("PadCols", metrics.PadCols.ToString()),
                new XAttribute("XPitch", metrics.XPitch.ToString()),
                new XAttribute("YPitch", metrics.YPitch.ToString()),
                new XAttribute("IsSmd", metrics.IsSMD.ToString())
                );
            elem.Add(metricsElem);

            if (Props.Count > 0)
                Props.Serialize(elem);

            // now write children, to their own element for more readability
            XElement bitBucket = new XElement("BitBucket");
            foreach (DbBase child in ChildList) {
                XElement childElem = null;

                switch (child.ClassId) {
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

                if (childElem != null) {
                    child.Serialize(childElem);
                    bitBucket.Add(childElem);
                }
            }
            elem.Add(bitBucket);

            return true;
        }

        public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            Props.DeSerialize(elem, uidMap);
            Name = (string)elem.Attribute("Name");
            string idStr = (string)elem.Attribute("LibGuid");
            // Guid.Parse throws if LibGuid is missing or malformed.
            LibGuid = Guid.Parse(idStr);

            // load all children
            XElement bitBucket = elem.Element("BitBucket");
            if (bitBucket != null) {
                bool saveUidMapping = DbBase.SkipUidMapping;
                // UID mapping is turned off while children load and the old value is restored
                // afterwards, and before an unknown element throws. An exception thrown by a child
                // leaves it turned off.
                DbBase.SkipUidMapping = true;

                IEnumerable<XElement> children = bitBucket.Elements();
                foreach (XElement childElem in children) {
                    switch (childElem.Name.LocalName) {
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
                            DbBase.SkipUidMapping = saveUidMapping;
                            throw new DeserializeGeneralException("Unknown element type.");
                    }
                }
                DbBase.SkipUidMapping = saveUidMapping;
            }

            return true;
        }

        public override void GetToolTipInfo(List<string> strList)
        {
            base.GetToolTipInfo(strList);
            strList.Add("Name: " + Name);
        }

        /// <summary>
        /// Move to coordinate location.  Reconnnect ratlists if specified.
        /// Updated the traces for each ratlist that is reconnected.
        /// </summary>
        public void MoveTo(Pnt loc, bool reconn = true)
        {
            Location = new Pnt(loc);
            foreach (DbBase child in _childList) {
                // Only Tie children are acted on by this loop.
                if (child is Tie) {
                    Tie tie = child as Tie;
                    if (tie.Net != null) {
                        if (reconn) {
                            MST mst = new MST();
                            mst.Minimize(tie.Net, ReconnType.Euclidian);
                        }
                        // Only the end corners of each track are moved to the tie's new world
                        // position; the interior corners stay where they were.
                        foreach (Route track in tie.TrackList) {
                            if (object.ReferenceEquals(track.Start, tie))
                                track.SetCornerLoc(0, new Pnt(tie.WorldLocation));

                            if (object.ReferenceEquals(track.End, tie))
                                track.SetCornerLoc(track.Count - 1, new Pnt(tie.WorldLocation));

                        }
                    }
                }
            }
        }

        public override object DeepCopy()
        {
            // The backing fields are set directly so that the copy does not record undo changes.
            Footprint copy = new Footprint() {
                _name = this.Name,
                _libGuid = this.LibGuid,
            };

            foreach (DbBase child in _childList) {
                DbBase childCopy = (DbBase)child.DeepCopy();
                // Children are added to the copy's list directly, bypassing DoAddChild type checks
                // and AddChild side effects.
                childCopy.Parent = copy;
                copy._childList.Add(childCopy);
            }
            return copy;
        }
    }
}
