/*
 * Models a schematic wire as a polyline of corners joined at each end to a SchTie. SetStart and
 * SetEnd keep both sides linked by removing the wire from the old tie and adding it to the new
 * one. Corner edits go through ChangeValue so they can be undone. Reading SubNet puts both ties
 * onto one sub-net as a side effect, and Pick sorts a hit into a corner, segment or reverse pick.
 * Serialize writes the tie Uids and corners, and DeSerialize needs those ties already in the uid
 * map.
 */
namespace Framework.CadObject.Sch
{
    using System;
    using System.Collections.Generic;
    using Geom;
    using CadCore;
    using Framework.Undo;
    using System.Xml.Linq;

    public class SchWire : DbBase
    {
        /// <summary>
        /// Both ends must be set for SubNet to return a value and for Serialize to write corners.
        /// </summary>
        SchTie _start, _end;
        readonly Props _props = new Props();
        Poly _poly = new Poly();

        public override DbClassId ClassId { get { return DbClassId.SchWire; } }
        public override DbClassBits ClassBit { get { return base.ClassBit | DbClassBits.SchWireBit; } }

        public SchTie Start
        {
            get { return _start; }
            private set
            {
                // Private, so outside code goes through SetStart, which also updates the tie's
                // wire list.
                ChangeValue(12901, _start, () => _start = value, oldVal => Start = oldVal);
            }
        }

        public SchTie End
        {
            get { return _end; }
            private set
            {
                ChangeValue(12902, _end, () => _end = value, oldVal => End = oldVal);
            }
        }

        public override Props Props { get { return _props; } }

        public Poly Corners
        {
            get { return _poly; }
            set
            {
                ChangeValue(12905, _poly, () => _poly = value, oldVal => Corners = oldVal);
            }
        }

        public int Count { get { return _poly.Count; } }

        public override Rct LocalBounds
        {
            get
            {
                Rct bounds = _poly.Bounds();
                return bounds;
            }
        }

        /// <summary>
        /// The corner bounds are returned without a transform, so world and local bounds are equal.
        /// </summary>
        public override Rct WorldBounds
        {
            get
            {
                return LocalBounds;
            }
        }

        public SchSubNet SubNet
        {
            get
            {
                if (Start != null && End != null)
                {
                    // When the ties disagree, End takes Start's sub-net, or Start takes End's if
                    // Start has none, so reading this property can change a tie.
                    if (!object.ReferenceEquals(Start.SubNet, End.SubNet))
                    {
                        // This can happen if we are drawing the schematic
                        // or globally joining two wires in the schematic
                        // views
                        if (Start.SubNet != null)
                        {
                            End.SetSubNet(Start.SubNet);
                        }
                        else
                        {
                            Start.SetSubNet(End.SubNet);
                        }
                    }
                    return Start.SubNet;
                }
                else
                {
                    return null;
                }
            }
        }

        public SchTie GetOtherEnd(SchTie tie)
        {
            // Returns End for the start tie, Start for the end tie and null for a tie not on this
            // wire; if both ends are the same tie, End is returned.
            if (!ReferenceEquals(_start, tie))
            {
                if (!ReferenceEquals(_end, tie))
                {
                    return null;
                }

                return _start;
            }

            return _end;
        }

        public void SetStart(SchTie tie)
        {
            // The old tie is unlinked before the switch and the new one linked after, so each tie
            // lists only wires that end on it; passing null just detaches the start.
            if (_start != null)
            {
                _start.RemoveWire(this);
            }

            Start = tie;

            if (_start != null)
            {
                _start.AddWire(this);
            }
        }

        public void SetEnd(SchTie tie)
        {
            if (_end != null)
            {
                _end.RemoveWire(this);
            }

            End = tie;

            if (_end != null)
            {
                _end.AddWire(this);
            }
        }

        public void InsertCorner(int idx, Pnt p)
        {
            // The undo step removes the corner at the same index.
            ChangeValue(12907, idx, null,
                () => { _poly.Insert(idx, new PolyPnt(new Pnt(p))); },
                (int i, Pnt oldVal) => { this.RemoveCorner(i); },
                true);
        }

        public void AddCorner(Pnt p)
        {
            // Appends by inserting at the current count.
            InsertCorner(this.Count, p);
        }

        public void RemoveCorner(int idx)
        {
            // The removed PolyPnt is kept as the old value so undo can insert it again at the same
            // index.
            ChangeValue(12908, idx, _poly[idx],
                () => { _poly.Remove(idx); },
                (int i, PolyPnt oldVal) => { this.InsertCorner(i, oldVal); },
                true);
        }

        public Pnt GetCornerLoc(int idx)
        {
            return _poly[idx].Pnt;
        }

        /// <summary>
        /// Segment idx runs from corner idx to corner idx+1, so valid indexes are 0 to Count-2.
        /// </summary>
        public Seg GetSegment(int idx)
        {
            return new Seg(_poly[idx].Pnt, _poly[idx + 1].Pnt);
        }

        public void SetCornerLoc(int idx, Pnt p) // Used in wire editing
        {
            ChangeValue(10510, idx, _poly[idx].Pnt,
                () => { _poly[idx].Pnt = p; },
                (int i, Pnt oldVal) => { this.SetCornerLoc(i, oldVal); });
        }

        public bool IsSegVert(int crnIdx)
        {
            // For a wire of 4 corners, indexes 0 to 2 are allowed and 3 throws; the segment is
            // vertical when both ends share an X.
            if (crnIdx > this.Count - 2)
            {
                throw new Exception("IsSegVert: bad corner index");
            }

            var c1 = GetCornerLoc(crnIdx);
            var c2 = GetCornerLoc(crnIdx + 1);
            return c1.X == c2.X;
        }

        public int Reverse(int trackingCrn)
        {
            // The reversed order is built on a new Poly and assigned through Corners, so the
            // change is undoable.
            Poly poly = new Poly(this._poly);
            poly.Reverse();
            this.Corners = poly;

            // Must also change the ties
            SchTie tie = this.Start;
            // Swapped through the private setters rather than SetStart/SetEnd, because the wire
            // stays attached to the same two ties and only their roles change.
            this.Start = this.End;
            this.End = tie;

            // Maps a segment index onto the reversed wire. Example: with 5 corners, segment 1
            // (corners 1 to 2) becomes segment 5 - 1 - 2 = 2, which joins those same corners at
            // their new indexes 2 and 3.
            return this.Count - trackingCrn - 2;
        }

        public override void Pick(PickTicket ticket)
        {
            int bestDist = Int32.MaxValue;
            int bestCrn = 0;
            PickCode bestCode = PickCode.NoPick;

            // An object named in ObjectToIgnore is skipped, and a tie already found outranks any
            // wire.
            if (ReferenceEquals(this, ticket.ObjectToIgnore))
            {
                return;
            }

            if (ticket.BestObject is SchTie)
            {
                return;
            }

            // Search all segments in wire
            for (int idx = 0; idx < Count - 1; idx++)
            {
                // Each segment is scored by the pick point's distance to it; because the test is
                // <=, a later segment at an equal distance wins.
                int segDist = ticket.PickLoc.Distance(Corners[idx].Pnt, Corners[idx + 1].Pnt);

                if (segDist < 0)
                {
                    segDist = 0;
                }

                if (segDist <= bestDist)
                {
                    int crnDist1 = ticket.PickLoc.Distance(Corners[idx].Pnt);
                    int crnDist2 = ticket.PickLoc.Distance(Corners[idx + 1].Pnt);
                    // The nearer end of the segment decides the kind of pick. A near first corner
                    // within twice MaxDistance, and not the wire's first corner, gives a corner
                    // pick; otherwise the segment itself is picked.
                    if (crnDist1 < crnDist2)
                    {
                        if (crnDist1 <= (ticket.MaxDistance * 2) && idx != 0 && idx != Count - 1) // don't allow picks of first or last corners
                        {
                            bestCode = PickCode.PickCorner;
                            bestDist = segDist;
                            bestCrn = idx;
                        }
                        else
                        {
                            bestCode = PickCode.PickSeg;
                            bestDist = segDist;
                            bestCrn = idx;
                        }
                    }
                    else
                    {
                        // A near far corner is picked without updating bestDist, so it only holds
                        // if a closer segment was already found.
                        if (crnDist2 <= (ticket.MaxDistance * 2))
                        {
                            if (idx <= Count - 2)
                            {
                                bestCode = PickCode.PickCorner;
                                bestCrn = idx + 1;
                            }
                        }
                        else
                        {
                            // When the far corner is the nearer one but not within twice
                            // MaxDistance, the hit is reported as PickReverse on this segment.
                            bestCode = PickCode.PickReverse;
                            bestDist = segDist;
                            bestCrn = idx;
                        }
                    }
                }
            }

            // Nothing is reported unless the best segment lies within MaxDistance; a wire hit has
            // BestArea 0.
            if (bestDist < ticket.MaxDistance)
            {
                ticket.BestDistance = bestDist;
                ticket.BestObject = this;
                ticket.BestArea = 0;
                ticket.BestCorner = bestCrn;
                ticket.PickCode = bestCode;
            }
        }

        public override DbInfo GetInfo()
        {
            DbInfo info = new DbInfo();
            string text = "Wire: ";
            // Reading SubNet may first bring the two ties onto the same sub-net.
            if (SubNet != null)
            {
                text += this.SubNet.Name;
            }

            info.ObjHeader = text;

            if (this.Start != null)
            {
                info.ValueList.Add(new DbInfoValue() { ValueName = "Start", Value = this.Start });
            }

            if (this.End != null)
            {
                info.ValueList.Add(new DbInfoValue() { ValueName = "End", Value = this.End });
            }

            return info;
        }

        #region File I/O

        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);

            // A wire missing either tie is written with only its base attributes and no corners.
            if (Start == null || End == null)
            {
                return true;
            }

            elem.Add(
                new XAttribute("StartRef", Start.Uid.ToString()),
                new XAttribute("EndRef", End.Uid.ToString())
                );

            // Corners are written with micron units.
            for (var idx = 0; idx < this.Corners.Count; idx++)
            {
                XElement crnElem = new XElement("Crn");
                crnElem.Add(new XAttribute("X", this.Corners[idx].Pnt.X.ToString(Units.Micron)));
                crnElem.Add(new XAttribute("Y", this.Corners[idx].Pnt.Y.ToString(Units.Micron)));
                elem.Add(crnElem);
            }

            return true;
        }

        public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            base.DeSerialize(elem, uidMap);

            XAttribute startRefAttr = elem.Attribute("StartRef");
            XAttribute endRefAttr = elem.Attribute("EndRef");

            if (startRefAttr != null && endRefAttr != null)
            {
                int startRef = int.Parse((string)elem.Attribute("StartRef"));
                int endRef = int.Parse((string)elem.Attribute("EndRef"));
                // Both tie Uids must already be loaded and must differ, or loading fails.
                if (!(uidMap.ContainsKey(startRef) && uidMap.ContainsKey(endRef)) || (startRef == endRef))
                {
                    return false;
                }
                else
                {
                    // A referenced object that is not a SchTie is skipped, leaving that end unset.
                    if (uidMap[startRef] is SchTie)
                    {
                        SchTie tie = uidMap[startRef] as SchTie;
                        this.SetStart(tie);
                    }

                    if (uidMap[endRef] is SchTie)
                    {
                        SchTie tie = uidMap[endRef] as SchTie;
                        this.SetEnd(tie);
                    }
                }

                // Corners are read only when both tie references are present, and each is appended
                // through AddCorner.
                System.Collections.Generic.IEnumerable<XElement> childElements = elem.Elements("Crn");
                foreach (XElement childElem in childElements)
                {
                    int x = UnitFuncs.Parse((string)childElem.Attribute("X"), Units.Mil);
                    int y = UnitFuncs.Parse((string)childElem.Attribute("Y"), Units.Mil);
                    this.AddCorner(new Pnt(x, y));
                }
            }

            return true;
        }

        #endregion

        #region IDbCopy Members

        public override object DeepCopy()
        {
            // The copy gets the properties and its own Poly of the corners; its ties are left
            // unset.
            SchWire copy = new SchWire();
            copy.Props.CopyFrom(this.Props);
            copy._poly = new Poly(this._poly);

            return copy;
        }

        #endregion

        public override void GetToolTipInfo(System.Collections.Generic.List<string> strList)
        {
            strList.Add("Wire");
        }
    }
}
