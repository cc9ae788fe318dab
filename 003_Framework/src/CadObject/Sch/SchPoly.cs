/*
 * Represents a schematic polygon or polyline whose corners are kept in local coordinates in a
 * Geom.Poly and converted to world coordinates on demand through TransformToWorld. Each edit to
 * the corner list, whether replacing, inserting, removing or moving corners, goes through
 * ChangeValue with an apply action and an inverse action, so undo can run the opposite edit. Pick
 * tests a pick location against the interior, segments and corners, and updates the shared
 * PickTicket only when this polygon is nearer than the best candidate so far, or equally near with
 * a measure no larger. Reduce and Reverse rewrite the corner list while keeping a caller's corner
 * index meaningful. Serialize and DeSerialize store the corners as Crn child elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Geom;
using Framework.Undo;
using CadCore;

namespace Framework.CadObject.Sch
{
    public class SchPoly : SchShape, IXmlSerialize
    {
        public override DbClassId ClassId
        {
            get { return DbClassId.SchPoly; }
        }

        public override DbClassBits ClassBit
        {
            get { return base.ClassBit | DbClassBits.SchPolyBit; }
        }

        /// <summary>
        /// Corner list in the polygon's own coordinate space. Callers who want world positions use
        /// Poly or WorldBounds, which transform a copy and leave this list as it is.
        /// </summary>
        private Geom.Poly _poly = new Geom.Poly();

        public int Count
        {
            get { return _poly.Count; }
        }

        public Geom.Poly LocalPoly
        {
            get
            {
                return _poly;
            }
            set
            {
                // Swaps the whole corner list in one recorded step. Undo assigns the previous Poly
                // object back through this same setter.
                ChangeValue(11801,
                    _poly,
                    () => _poly = value,
                    (Poly oldVal) => { LocalPoly = oldVal; },
                    false
                );
            }
        }

        public Geom.Poly Poly
        {
            get
            {
                // The copy is transformed rather than _poly, so repeated reads never build the
                // transform into the stored local corners.
                Geom.Shape shape = new Geom.Poly(_poly);
                TransformToWorld(ref shape);
                return shape as Geom.Poly;
            }
        }

        public bool Closed
        {
            get { return _poly.Closed; }
        }

        public override Geom.Rct LocalBounds
        {
            get
            {
                Geom.Rct rct = new Geom.Rct( _poly.Bounds( 0));
                return rct;
            }
        }

        public override Geom.Rct WorldBounds
        {
            get
            {
                Geom.Shape shape = LocalBounds;
                TransformToWorld(ref shape);
                // A transform such as a rotation can turn the rectangle into a general polygon. In
                // that case the world bounds are the bounding box of the transformed outline.
                return shape is Geom.Rct ?
                    shape as Geom.Rct : ( shape as Poly).Bounds(0);
            }
        }

        public SchPoly() {
        }

        /// <summary>
        /// idx may equal Count, which appends the corner. Any other index outside the list is
        /// ignored without error. The undo action removes the corner again at the same index.
        /// </summary>
        public void InsertCorner(int idx, PolyPnt p )
        {
            if (idx >= 0 && idx <= _poly.Count)
            {
                ChangeValue(11805,
                    idx,
                    default(PolyPnt),
                    () => _poly.Insert(idx, p),
                    (int i, PolyPnt oldVal) => { RemoveCorner(i); },
                    true
                );
            }
        }

        public void AddCorner( PolyPnt p )
        {
            InsertCorner(Count, p );
        }

        public void RemoveCorner( int idx )
        {
            if (idx >= 0 && idx < _poly.Count)
            {
                // The removed corner is passed as the old value and InsertCorner is the undo
                // action, so undo puts that exact point back at idx.
                ChangeValue(11807,
                    idx,
                    _poly[idx],
                    () => _poly.Remove(idx),
                    InsertCorner,
                    true
                );
            }
        }

        public PolyPnt GetCorner( int idx )
        {
            return idx >= 0 && idx < _poly.Count ?
                _poly[idx] : null;
        }

        public Pnt GetCornerLoc( int idx )
        {
            return idx >= 0 && idx < _poly.Count ?
                 _poly[idx].Pnt : null;
        }

        public void SetCorner( int idx, PolyPnt p )
        {
            if (idx >= 0 && idx < _poly.Count)
            {
                ChangeValue(11808,
                    idx,
                    _poly[idx],
                    () => _poly[idx] = p,
                    (int i, PolyPnt oldVal) => { SetCorner(i, oldVal); },
                    false
                );
            }
        }

        public void SetCornerLoc(int idx, Pnt p)
        {
            if (idx >= 0 && idx < _poly.Count)
            {
                // Stores a new Pnt built from p instead of p itself, so later changes to the
                // caller's object do not move the corner. Undo restores the previous location.
                ChangeValue(11809,
                    idx,
                    _poly[idx].Pnt,
                    () => _poly[idx].Pnt = new Pnt(p),
                    (int i, Pnt oldVal) => { SetCornerLoc(i, oldVal); },
                    false
                );
            }
        }

        public Seg GetSegment( int crnIdx )
        {
            // Returns the segment from corner crnIdx to the next corner, so the highest accepted
            // index is Count - 2. For a three-corner polygon, indices 0 and 1 give segments and
            // index 2 gives null.
            return crnIdx >= 0 && crnIdx + 1 < _poly.Count ?
                new Seg( _poly[ crnIdx].Pnt, _poly[ crnIdx + 1].Pnt) : null;
        }

        public override void Pick(PickTicket ticket)
        {
            // Polygons flagged as the page border can never be picked.
            if (((bool?)this[SysPropId.SchPageBorder]).GetValueOrDefault())
            {
                return;
            }

            int minDist = Int32.MaxValue;
            int minCrnIdx = 0;
            PickCode pickCode = PickCode.NoPick;
            // Distances are measured in world coordinates, because the pick location is compared
            // with the transformed copy.
            Poly poly = Poly;
            int lineWidth = ((int?)this[SysPropId.SchLineWidth]).GetValueOrDefault();

            // Check for inside poly case
            if (ticket.PickLoc.InPoly(poly))
            {
                minDist = 0;
                minCrnIdx = -1;
                pickCode = PickCode.PickObject;
            }
            
            // Check each side of polygon
            for (int i = 0; i < Count - 1; i++) 
            {
                int dist = ticket.PickLoc.Distance(poly[i].Pnt, poly[i + 1].Pnt);
                // Using <= lets later segments win ties. The starting value of Int32.MaxValue
                // means the first segment is always taken.
                if (dist <= minDist)
                {
                    minDist = dist;
                    minCrnIdx = i;
                    int distIPnt = ticket.PickLoc.Distance(poly[i]);
                    int distJPnt = ticket.PickLoc.Distance(poly[i+1]);
                    // Classifies the hit on the nearest segment. If the nearer end is within
                    // MaxDistance, it is a corner hit on that end. If the first end is nearer but
                    // out of range, it is a segment hit. Otherwise the result is PickReverse.
                    // Example with MaxDistance 5: end distances 3 and 9 give PickCorner at i,
                    // while 8 and 9 give PickSeg.
                    if( distIPnt < distJPnt)
                    {
                        pickCode = distIPnt <= ticket.MaxDistance
                            ? PickCode.PickCorner : PickCode.PickSeg;
                    }
                    else if(distJPnt <= ticket.MaxDistance)
                    {
                        pickCode = PickCode.PickCorner;
                        minCrnIdx = i + 1;
                    }
                    else
                    {
                        pickCode = PickCode.PickReverse;                        
                    }
                }
            }
 
            if (minDist <= ticket.MaxDistance)
            {
                if (minDist < 0)
                {
                    minDist = 0;
                }

                // When strictly nearer than the ticket's current best, this object takes over
                // every best field. It records the bounding-box area for interior hits and the
                // line width for edge or corner hits, as the measure used to break ties.
                if (minDist < ticket.BestDistance)
                {
                    ticket.BestDistance = minDist;
                    ticket.BestObject = this;
                    ticket.BestCorner = minCrnIdx;
                    ticket.BestArea = (pickCode == PickCode.PickObject)
                        ? poly.Bounds(0).Area() : lineWidth;
                    ticket.PickCode = pickCode;
                    return;
                }

                // On an equal distance, this object replaces the current best whenever its measure
                // is less than or equal to BestArea. Among equally close candidates, the last one
                // checked with the smallest measure wins.
                if (minDist == ticket.BestDistance)
                { 
                    bool selBest = false;

                    if (pickCode == PickCode.PickObject)
                    {
                        if (poly.Bounds(0).Area() < ticket.BestArea)
                        {
                            selBest = true;
                        }
                        else if (poly.Bounds(0).Area() == ticket.BestArea)
                        {
                            selBest = true;
                        }
                    }
                    else
                    {
                        if (lineWidth < ticket.BestArea)
                        {
                            selBest = true;
                        }
                        else if (lineWidth == ticket.BestArea)
                        {
                            selBest = true;
                        }
                    }

                    if (selBest)
                    {

                        ticket.BestDistance = minDist;
                        ticket.BestObject = this;
                        ticket.BestCorner = minCrnIdx;
                        ticket.BestArea = (pickCode == PickCode.PickObject) ?
                                poly.Bounds(0).Area() : lineWidth;
                        ticket.PickCode = pickCode;

                    }
               }
            }
        }

        public bool IsFilled()
        {
            if (!this.Poly.Closed)
                return false;
            // A fill colour with zero alpha counts as no fill, and an open outline is never
            // filled.
            if (((CadColor?)this[SysPropId.SchFillColor]).GetValueOrDefault().A != 0)
                return true;
            return false;
        }

        public override DbInfo GetInfo()
        {
            DbInfo info = new DbInfo() { ObjHeader = "Poly: " + Name + " (" + Poly.Count +")" };
            // Corner values come from the world-space Poly and are formatted in the controller's
            // current units.
            Poly poly = new Poly(this.Poly);
            for (int i = 0; i < this.Poly.Count; i++)
            {
                info.ValueList.Add(new DbInfoValue
                {
                    ValueName = "Crn " + i,
                    Value = poly[i].Pnt.ToString(CadFramework.CurrentController.CurrentUnits)
                });
            }
            return info;
        }

        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);
            // Add child objects in bit bucket
            for (int i = 0; i < this.Poly.Count; i++)
            {
                XElement child = new XElement("Crn");
                child.Add(new XAttribute("X", UnitFuncs.ToString(LocalPoly[i].X, Units.In)));
                child.Add(new XAttribute("Y", UnitFuncs.ToString(LocalPoly[i].Y, Units.In)));
                if (LocalPoly[i].Flags != CrnFlags.Corner)
                {
                    child.Add(new XAttribute("Flags", LocalPoly[i].Flags.ToString()));
                }
                elem.Add(child);
            }
            return true;
        }
        public override bool DeSerialize(XElement elem, Dictionary<Int32, Object> uidMap)
        {
            base.DeSerialize(elem, uidMap);
            foreach (var el in elem.Elements("Crn"))
            {
                int x = UnitFuncs.Parse((String)el.Attribute("X"), Units.Native);
                int y = UnitFuncs.Parse((String)el.Attribute("Y"), Units.Native);
                PolyPnt polyPnt = new PolyPnt(x, y);
                string flags = (String)el.Attribute("Flags");
                CrnFlags decodedFlags;
                // A missing or unrecognised Flags value keeps the flags the new PolyPnt was
                // constructed with.
                if (flags != null && Enum.TryParse<CrnFlags>(flags, out decodedFlags))
                {
                    polyPnt.Flags = decodedFlags;
                }
                // Corners are appended through AddCorner, so loading uses the same recorded-edit
                // path as inserting corners interactively.
                AddCorner(polyPnt);
            }
            return true;
        }

        // Remove line segments of zero length and extraneous line segments of 180 or 0 degrees
        // You need to pass a tracking corner to this function if you are adding and
        // deleting lines in the same polygon.

        public int Reduce( int trackingCorner, bool skipTrackingCrn = false )
        {
            // Repeats whole passes until a pass removes nothing, because deleting a corner can
            // make its former neighbours zero-length or collinear.
            bool pass = true;
            while (pass)
            {
                pass = false;
                // Walks the interior corners from the end backwards. The first and last corners
                // are never removed, and a removal does not shift the indices still to be visited.
                for (int i = Count - 2; i >= 1; i--)
                {
                    if (skipTrackingCrn && i == trackingCorner)
                        continue;

                    // Drops corner i when it lies within 0.0005 inch of the next corner. The
                    // tracking index goes down by one when the removed corner is at or before it,
                    // so tracking corner 4 becomes 3 after corner 2 is removed.
                    if (_poly[i].Pnt.IsCloseTo(_poly[i + 1].Pnt, Geom.Geom.InchToUnit(0.0005)))
                    {
                        if (i <= trackingCorner)
                            trackingCorner--;
                        RemoveCorner(i);
                        pass = true;
                        continue;
                    }

                    Pnt iPnt = _poly[i].Pnt;
                    if (i > 0 && _poly[i].Pnt != _poly[i + 1].Pnt && _poly[i].Pnt != _poly[i - 1].Pnt)
                    {
                        double slopeI = iPnt.SlopeTo(_poly[i - 1].Pnt);
                        double slopeJ = iPnt.SlopeTo(_poly[i + 1].Pnt);
                        // Compares the directions to both neighbours modulo 180, so a corner where
                        // the path runs straight on or doubles back is removed. For slopes 10.05
                        // and 190.0, the difference of 179.95 counts as collinear.
                        double diff = Math.Abs(slopeJ - slopeI) % 180d;
                        if (diff < 0.1 || diff > 179.9)
                        {
                            if (i <= trackingCorner)
                                trackingCorner--;
                            RemoveCorner(i);
                            pass = true;
                        }
                    }
                }
            }
            return trackingCorner;
        }

        /// <summary>
        /// Rebuilds the corners in reverse order and installs them through LocalPoly, so the whole
        /// reversal is one undoable change. The return value maps a segment index: in a five-corner
        /// polygon, the segment from corner 1 to corner 2 becomes the segment starting at corner 5
        /// - 1 - 2 = 2.
        /// </summary>
        public int Reverse(int trackingCrn)
        {
            Poly newPoly = new Poly();
            for (int i = Count - 1; i >= 0; i--)
            {
                newPoly.Add(_poly[i]);
            }
            LocalPoly = newPoly;
            return Count - trackingCrn - 2;
        }

        /// <summary>
        /// Sets the props and corners directly on the new object, bypassing ChangeValue, so
        /// building the copy records no undo steps.
        /// </summary>
        public override Object DeepCopy()
        {
            SchPoly newPoly = new SchPoly();
            newPoly.Props.CopyFrom(this.Props);
            newPoly._poly = new Poly(_poly);
            return newPoly;
        }

        public override void DumpObject( StringBuilder sb)
        {
        }
   }

}
