using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Xml.Linq;
using System.Runtime.Serialization;

using CadCore;
using Geom;
using Framework.Undo;

namespace Framework.CadObject
{
    // ***************************************************************************************
    /*  ROUTE                                                       (class)
     * 
     *  Routes contain one or more corner points - list _crnList
     * 
     *  GetSegment(n) - segment from corner n to corner n+1, using corner n's width
     * 
     */


    // ********************************************************************************************
    /* Route class
     * 
     *  Parent is a PcbNet.  Start and End are the ties the route connects.
     */


    [DataContract]

    public class Route : DbBase
    {
        // ----------------------------------------------------------------------------------------
        // private variables

        Tie _start;
        Tie _end;

        // corner points of the route, in route-order
        List<Crn> _crnList = new List<Crn>();


        // ----------------------------------------------------------------------------------------
        // constructors

        public Route()
        {
        }

        public void ClearStartEnd()
        {
            _start = null;
            _end = null;
        }

        // ----------------------------------------------------------------------------------------
        // public properties

        //  The class identifier
        public override DbClassId ClassId  { get { return DbClassId.PcbRoute; } }
        //  The class Bitmask
        public override DbClassBits ClassBit { get { return base.ClassBit | DbClassBits.PcbRouteBit; } }

        // ---------------------------------------------------------------------
        // start tie for the route

        public Tie Start
        {
            get { return _start; }
            protected set
            {
                // The undo action goes back through the property setter, so undo itself is
                // recorded as a change.
                ChangeValue(10504, _start,

                    () => { _start = value; },  // action
                    oldVal => Start = oldVal,   // undo action
                    false
                );
            }
        }

        // ---------------------------------------------------------------------
        // end tie for the route

        public Tie End
        {
            get { return _end; }
            protected set
            {
                ChangeValue(10505, _end,

                    () => { _end = value;},  // action
                    oldVal => End = oldVal,   // undo action
                    false
                );
            }
        }

        // ---------------------------------------------------------------------
        // Uids for Start & End ties (for use in serialization)

        [DataMember(Name = "Start")]
        public int JSONStart
        {
            // Throws NullReferenceException if the tie is unset, so serializing a route without
            // both ties fails.
            get { return _start.Uid; }
            // Deliberately empty, since the ties are rebuilt from uids by DeSerialize.
            set { }
        }

        [DataMember(Name = "End")]
        public int JSONEnd
        {
            get { return _end.Uid; }
            set { }
        }

        // ---------------------------------------------------------------------
        // list of Corners for the route, in route-order

        [DataMember]
        public List<Crn> Corners
        {
            get { return _crnList; }
            set
            {
                ChangeValue(10506, _crnList,

                    () => { _crnList = value; },
                    (List<Crn> oldVal) => Corners = oldVal,
                    false
                );
            }
        }

        // ---------------------------------------------------------------------
        // Count of number of corners

        public int Count { get { return _crnList.Count; } }

        // ---------------------------------------------------------------------
        // Net that this route belongs to

        public override PcbNet Net
        {
            get
            {
                // for routes, always the parent
                if (Parent != null && Parent.ClassId == DbClassId.PcbNet)
                    return Parent as PcbNet;
                return null;    // should never happen
            }
        }

        // ---------------------------------------------------------------------
        // track spacing for route is net spacing

        // for serialization purposes
        [DataMember]
        public  override int Spacing
        {
            get
            {
                if (Net != null)
                {
                    // A net spacing of 0 means not set, so the board default is used instead, and
                    // 0 if that is missing.
                    if(Net.Spacing != 0)
                        return Net.Spacing;     // from net record if set
                    
                    // default net spacing        
                    return ((int?)this[SysPropId.PcbDefaultSpacing]) ?? 0;
                }
                return ((int?)this[SysPropId.PcbDefaultSpacing]) ?? 0;
            }

            set
            {
                // Spacing is always derived from the net. It is a DataMember only so that it gets
                // written out, and assigning it throws.
                throw new Exception("Cannot set spacing-per-route");
            }
        }

        // ------------------------------------------------------------------
        // Local bounds for this item - common for debug

        public override Geom.Rct LocalBounds
        {
            get
            {
                Rct r = Bounds(0);
                return r;
            }
        }

        // --------------------------------------------------------------------
        // Generic get/set for system property ID's - used occassionally

        public override object this[SysPropId propId]
        {
            get
            {
                switch (propId)
                {
                    case SysPropId.PcbNetName:
                    case SysPropId.PcbNetWidth:
                    case SysPropId.PcbNetSpacing:

                        // routes & vias get these from net
                        if (Net != null)
                            return Net[propId];
                        else
                            return base[propId];

                    default:

                        return base[propId];    // anything else... default
                }
            }
            
            set
            {
                switch (propId)
                {
                    case SysPropId.PcbNetName:
                    case SysPropId.PcbNetWidth:
                    case SysPropId.PcbNetSpacing:

                        // routes & vias get these from net
                        if (Net != null)
                            Net[propId] = value;
                        else
                            base[propId] = value;
                        break;

                    default:

                        base[propId] = value;    // anything else... default
                        break;

                }
            }
        }

        // ------------------------------------------------------------------
        // Get superset of class property names supported by this object
        //  used to display names in GUI object inspector

        public override List<SysPropId> GetMappedPropNames()
        {
            // get base object property names
            List<SysPropId> names = base.GetMappedPropNames();

            // add in the specific ones we also support

            names.Add(SysPropId.PcbNetName);
            names.Add(SysPropId.PcbNetWidth);
            names.Add(SysPropId.PcbNetSpacing);

            names.Add(SysPropId.PcbNetCtrlZ);
            names.Add(SysPropId.PcbNetFreqHz);
            names.Add(SysPropId.PcbNetMinLength);
            names.Add(SysPropId.PcbNetMaxLength);
            names.Add(SysPropId.PcbNetPlaneConnected);
            names.Add(SysPropId.PcbNetColor);
            
            return names;
        }

        // ***********************************************************************
        // public methods

        // ------------------------------------------------------------------
        // Return the bounds of this route

        public Rct Bounds(int margin)
        {
            int maxWidth = 0;
            Rct r = new Rct();
            r.Invalidate();

            foreach (Crn trk in _crnList)
            {
                r.Union(trk.Location);
                if (trk.Width > maxWidth)
                    maxWidth = trk.Width;
            }
            
            // increase rect to account for half of the widest track width (plus margin)
            r.Expand(maxWidth / 2 + margin);
            // With a widest track of 10 and a margin of 2, the box grows by 7 on each side. With
            // no corners the rectangle stays invalidated.
            return r;
        }

        // ----------------------------------------------------------------------
        // adds/removes route to a given tie

        public void SetStart(Tie tie)
        {
            // Tie currently assigned?
            if (_start != null)
                _start.RemoveTrack(this);
            
            // now set it
            Start = tie;
            
            // Tie currently assigned?
            if (_start != null)
            {
                _start.AddTrack(this);

                // An empty route gets a first corner on Rats with width 0 so there is always a
                // point to pin to the tie. SetEnd does the same, which means an empty route that
                // gets its end first has only one corner, pinned to the end tie.
                if (Count == 0)
                {
                    // add a corner
                    Crn c = new Crn(new Geom.Pnt(_start.WorldLocation), 0, Framework.CadObject.Layer.Rats, Framework.CadObject.CornerFlags.NoFlags);
                    AddCorner(c);
                }

                // now set corner points to match Tie location
                SetCornerLoc(0, new Geom.Pnt(_start.WorldLocation));
            }
        }

        // ----------------------------------------------------------------------------
        // adds/removes route to a given tie

        public void SetEnd(Tie tie)
        {
            // Tie currently assigned?
            if (_end != null)
                _end.RemoveTrack(this);

            // now set it
            End = tie;

            // Tie currently assigned?
            if (_end != null)
            {
                _end.AddTrack(this);

                if (Count == 0 || (Count == 1 && _start != null))
                {
                    // add a corner
                    Crn c = new Crn(new Geom.Pnt(_end.WorldLocation), 0, Framework.CadObject.Layer.Rats, Framework.CadObject.CornerFlags.NoFlags);
                    AddCorner(c);
                }

                // now set corner points to match Tie location
                SetCornerLoc(Count-1, new Geom.Pnt(_end.WorldLocation));
            }
        }

        // ----------------------------------------------------------------------------
        // inserts a corner - idx is the NEW corner's index

        public void InsertCorner(int idx, Crn c)
        {
            // A copy of c is inserted, so later changes to the caller's Crn do not affect the
            // route. The undo removes it by index, which assumes the indices have not shifted
            // since.
            ChangeValue<Crn>(10507, idx, null, 
            
                () => { _crnList.Insert(idx, new Crn(c)); },
                (i, oldVal) => RemoveCorner(i),
                true
            );
        }


        // ------------------------------------------------------------------
        // adds a corner to the end of the list

        public void AddCorner(Crn c)
        {
            InsertCorner(Count, c);
        }

        // ------------------------------------------------------------------
        // removes a corner - count is adjusted on return

        public void RemoveCorner(int idx)
        {
            // The removed corner is copied before removal so that undo reinserts an independent
            // copy at the same index.
            ChangeValue<Crn>(10508, idx, new Crn(_crnList[idx]),

                () => { _crnList.RemoveAt(idx); },
                (i, oldVal) => InsertCorner(i, oldVal),
                true
            );
        }

        // ----------------------------------------------------------------------
        // Functions to get moment to moment work in progress for Cmd routine

        public Crn GetCorner(int idx)
        {
            return _crnList[idx];
        }
                
        public Pnt GetCornerLoc(int idx)
        {
            return _crnList[idx].Location;
        }

        public Seg GetSegment(int idx)
        {
            // idx must be at most Count-2, because the segment runs from corner idx to corner
            // idx+1.
            return new Seg(_crnList[idx].Location, _crnList[idx + 1].Location);
        }

        public ThickSeg GetThickSegment(int idx)
        {
            // Uses half of corner idx's width as the radius, because a segment takes the width of
            // its start corner. idx must be at most Count-2.
            return new ThickSeg(_crnList[idx].Location, _crnList[idx + 1].Location, _crnList[idx].Width/2);
        }

        public int GetCornerWidth(int idx)
        {
            return _crnList[idx].Width;
        }

        public Layer GetCornerLayer(int idx)
        {
            return _crnList[idx].Layer;
        }

        public bool GetCornerConnected(int idx)
        {
            if ((_crnList[idx].Flags & CornerFlags.Connected) != CornerFlags.Connected)
                return false;
            return true;
        }
        
        public bool IsCornerFanoutVia(int idx)
        {
            if ((_crnList[idx].Flags & CornerFlags.FanoutVia) != CornerFlags.FanoutVia)
                return false;
            return true;
        }
        public bool IsCornerSquareVia(int idx)
        {
            if ((_crnList[idx].Flags & CornerFlags.SquareVia) != CornerFlags.SquareVia)
                return false;
            return true;
        }
        public bool IsCornerMicroVia(int idx)
        {
            if ((_crnList[idx].Flags & CornerFlags.MicroVia) != CornerFlags.MicroVia)
                return false;
            return true;
        }
        public bool IsCornerLargeVia(int idx)
        {
            if ((_crnList[idx].Flags & CornerFlags.LargeVia) != CornerFlags.LargeVia)
                return false;
            return true;
        }
        public bool IsCornerBlindVia(int idx)
        {
            if ((_crnList[idx].Flags & CornerFlags.BlindVia) != CornerFlags.BlindVia)
                return false;
            return true;
        }

        // ------------------------------------------------------------------
        // sets a corner

        public void SetCorner(int idx, Crn c)
        {
            // Stores the caller's Crn itself, not a copy, and undo puts back the previous
            // instance.
            ChangeValue(10509, idx, _crnList[idx],
            
                () => { _crnList[idx] = c; },
                (i, oldVal) => SetCorner(i, oldVal),
                false
            );
        }

        public void SetCornerLoc(int idx, Pnt p)
        {
            ChangeValue(10510, idx, _crnList[idx].Location,

                () => { _crnList[idx]._loc = p; },
                (i, oldVal) => SetCornerLoc(i, oldVal),
                false
            );
        }
     
        public void SetCornerWidth(int idx, int width)
        {
            ChangeValue(10511, idx, _crnList[idx].Width,
                 
                () => { _crnList[idx]._width = width; },
                (i, oldVal) => SetCornerWidth(i, oldVal),
                false
            );
        }
      
        // ------------------------------------------------------------------
        // corner layer operations

        public void SetCornerLayer(int idx, Layer layer)
        {
            ChangeValue(10512, idx, _crnList[idx].Layer,
 
                () => { _crnList[idx]._layer = layer; },
                (i, oldVal) => SetCornerLayer(i, oldVal),
                false
            );
        }

        public void SetCornerLayer(int idx, int layer)
        {
            // passthru for integer layer numbers
            SetCornerLayer(idx, (Layer)layer);
        }

        // -------------------------------------------------------------------------
        // set flags for route corner idx

        public void SetCornerFlags(int idx, CornerFlags flags)
        {
            ChangeValue(10513, idx, _crnList[idx].Flags,
            
                () => { _crnList[idx]._flags = flags; },
                (i, oldVal) => SetCornerFlags(i, oldVal),
                false
            );
        }

        public void SetCornerFanoutVia(int idx, bool set)
        {
            // Get existing flags, set or clear as required
            CornerFlags f = _crnList[idx].Flags;

            if(set)
                f |= Framework.CadObject.CornerFlags.FanoutVia;
            else
                f &= ~Framework.CadObject.CornerFlags.FanoutVia;

            SetCornerFlags(idx, f);
        }
        public void SetCornerSquareVia(int idx, bool set)
        {
            // Get existing flags, set or clear as required
            CornerFlags f = _crnList[idx].Flags;

            if (set)
                f |= Framework.CadObject.CornerFlags.SquareVia;
            else
                f &= ~Framework.CadObject.CornerFlags.SquareVia;

            SetCornerFlags(idx, f);
        }
        public void SetCornerMicroVia(int idx, bool set)
        {
            // Get existing flags, set or clear as required
            CornerFlags f = _crnList[idx].Flags;

            if (set)
                f |= Framework.CadObject.CornerFlags.MicroVia;
            else
                f &= ~Framework.CadObject.CornerFlags.MicroVia;

            SetCornerFlags(idx, f);
        }

        public void SetCornerLargeVia(int idx, bool set)
        {
            // Get existing flags, set or clear as required
            CornerFlags f = _crnList[idx].Flags;

            if (set)
                f |= Framework.CadObject.CornerFlags.LargeVia;
            else
                f &= ~Framework.CadObject.CornerFlags.LargeVia;

            SetCornerFlags(idx, f);
        }

        public void SetCornerBlindVia(int idx, bool set)
        {
            // Get existing flags, set or clear as required
            CornerFlags f = _crnList[idx].Flags;

            if (set)
                f |= Framework.CadObject.CornerFlags.BlindVia;
            else
                f &= ~Framework.CadObject.CornerFlags.BlindVia;

            SetCornerFlags(idx, f);
        }

        public void SetCornerConnected(int idx, bool set)
        {
            // Get existing flags, set or clear as required
            CornerFlags f = _crnList[idx].Flags;

            if (set)
                f |= Framework.CadObject.CornerFlags.Connected;
            else
                f &= ~Framework.CadObject.CornerFlags.Connected;

            SetCornerFlags(idx, f);
        }
        // -----------------------------------------------------------------
        // true if route is a single rats nest segment on the rats layer

        public bool IsCompletelyUnrouted()
        {
            // route starts in unrouted state according to our implementation
            if (Count == 2 && GetCornerLayer(0) == Layer.Rats)
                return true;
            return false;
        }

        // -----------------------------------------------------------------
        // true if route is all complete

        public bool IsCompletelyRouted()
        {
            // return false at any unconnected rats segment in our route...
            for(int n = 0; n < Count-1; n++)
            {
                // Only segment start corners are checked, since the last corner carries no
                // segment. A Rats segment marked Connected counts as routed.
                if(_crnList[n].Layer == Layer.Rats
                    && (_crnList[n].Flags & CornerFlags.Connected) != CornerFlags.Connected)
                    return false;
            }
            // passed all tests, it is complete
            return true;
        }

        // -----------------------------------------------------------------
        // true if route is partially complete

        public bool IsPartiallyRouted()
        {
            // return true at any segment on a real layer...
            for (int n = 0; n < Count - 1; n++)
            {
                if (_crnList[n].Layer != Layer.Rats)
                    return true;
            }

            // passed all tests, it is NOT partially routed
            return false;
        }
        
        // -----------------------------------------------------------------
        // true if idx is a via corner
        
        public bool IsVia(int crnIdx)
        {
            // never first and last segment
            if (crnIdx > 0 && crnIdx < Count - 1)
            {
                // if layers different, we are a via or fanout
                if (_crnList[crnIdx - 1].Layer != _crnList[crnIdx].Layer)
                {
                    // rats layer is never a via, unless the corner is flagged as a fanout
                    if (_crnList[crnIdx - 1].Layer != Layer.Rats && _crnList[crnIdx].Layer != Layer.Rats || IsCornerFanoutVia(crnIdx))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // ------------------------------------------------------------------
        // Reverses the connection
        //  Returns the number of segments to move the tracking corner
        //  for follow mode tracking
         
        public int Reverse(int trackingCrn)
        {
            List<Crn> newList = new List<Crn>();
            int i;

            // Each segment's width and layer are stored on its start corner, so after reversal
            // corner i takes the width and layer of corner i-1, the segment that now leaves it.
            // The new last corner gets width 0 on the Rats layer because no segment leaves it.
            // Flags stay with their own point.
            for (i = Count-1;  i >= 0; i--)
            {
                Framework.CadObject.Layer layer;
                if (i > 0)
                    layer = _crnList[i-1].Layer;
                else
                    layer = Framework.CadObject.Layer.Rats;

                int width;
                if (i > 0)
                    width = GetCornerWidth(i - 1);
                else
                    width = 0;

                CornerFlags flags = _crnList[i].Flags;
                newList.Add(new Crn(_crnList[i].Location, width,  layer, flags));
            }

            // The whole list is swapped in one step through the Corners setter, so undo restores
            // the old list as a single change.
            Corners = newList;
            
            // reverse Start & End ties too!
            Tie tie = Start;
            Tie end = End;
            // SetStart and SetEnd also move corner 0 and the last corner to the tie locations.
            // They run after the list swap so that they act on the reversed corners.
            SetStart(end);
            SetEnd(tie);
            // Returns the tracking corner's position in the reversed list less one. For example,
            // with Count = 5 and trackingCrn = 1 the result is 2, and the old corner 1 is now at
            // index 3.
            return Count - trackingCrn - 2;

        }

        // ------------------------------------------------------------------
        // Returns the shape of this entry for oversize DRC

        public override Shape GetGeometry(int oversizeRad, int segIdx = -1)
        {

            // for entire route, we return a poly
            if (segIdx == -1)
            {
                Poly ply = new Poly(Count);
                for (int n = 0; n < Count; n++)
                    ply.Add(new PolyPnt(_crnList[n].Location));
                return ply;
            }

            // otherwise, we return a segment with width
            ThickSeg ts = new ThickSeg(
                Corners[segIdx].Location,
                Corners[segIdx+1].Location,
                Corners[segIdx].Width / 2 + oversizeRad);
            return ts;

        }

        // ------------------------------------------------------------------
        // Set width of routes

        public void SetRouteWidth(int width)
        {
            // loop over corners
            for (int n = 0; n < Count; n++)
            {
                if (GetCornerWidth(n) != width)
                { 
                    SetCornerWidth(n, width);
                }
            }
        }

        // ------------------------------------------------------------------
        // Picks this item for pick/snap operation
        //   PickLoc, MaxDistance, CurrentLayer & Flags are passed in via the ticket.
        //   The best match found is written back to the ticket.

        public override void Pick(PickTicket ticket)
        {

            // abort here for permissions to skip over route types
            if ((ticket.Flags & PickableFlags.RoutesPickable) == 0)
                return;

            int cost;
            int bestDist = int.MaxValue;
            int bestCorner = 0;
            PickCode bestPickCode = PickCode.NoPick;

            // look for best pick from our corners list

            PcbBoard board = null;
            DbBase testObj = this;

            // Walks up the parents to find the board, which supplies via drill and annular sizes.
            // A route that is not under a board is never picked.
            while (true)
            {
                if (testObj.Parent == null)
                    break;
                if (testObj.Parent is Framework.CadObject.PcbBoard)
                {
                    board = testObj.Parent as Framework.CadObject.PcbBoard;
                    break;
                }
                testObj = testObj.Parent;
            }
            if (board == null)
                return;     // not on a board

            for (int n = 0; n < Count - 1; n++)
            {
                Layer lr = GetCornerLayer(n);

                if (ticket.RootObject != null && ticket.RootObject is PcbBoard)
                {
                    // don't pick if layer is hidden
                    CadColor color = (CadColor)((PcbBoard)ticket.RootObject)[SysPropId.PcbLayerColor, (int)lr];
                    if (color.A == 0)  // alpha = 0 - invisible
                        continue;
                }

                // A via is costed as a circle of drill plus two annular rings, then still falls
                // through to the segment test. The segment result replaces the via result whenever
                // it is no worse.
                if (IsVia(n))
                {
                    // check vias as circles first
                    Circle via = new Geom.Circle(Corners[n].Location,
                                                (((int)board[SysPropId.PcbDefaultViaDrill]) + ((int)board[SysPropId.PcbDefaultViaAnnular] * 2)) / 2);

                    cost = ticket.PickLoc.Distance(via);
                    if (cost <= bestDist)
                    {
                        bestPickCode = PickCode.PickVia;
                        bestDist = cost;
                        bestCorner = n;
                    }
                }
                else if (lr == Layer.Rats && GetCornerConnected(n) || (ticket.HiContrast && lr != ticket.CurrentLayer && lr != Layer.Rats))
                {
                    // skip ratsnest segments when connected - we may still hit vias
                    // skip other tracks for picking in hicontrast mode
                    continue;
                }


                cost = ticket.PickLoc.Distance(Corners[n].Location, Corners[n + 1].Location);
                // better to overlay new layer segment than old rats segment
                // plus one unit of distance per layer away from the current layer

                if (cost < 0)
                    cost = 0;   // is inside fat segment

                // Adds one unit of cost per layer between this segment and the current layer, so
                // that on equal distance the segment nearer the current layer wins.
                cost += Math.Abs((int)Corners[n].Layer - (int)ticket.CurrentLayer);

                if (cost <= bestDist)
                {
                    // Found a match, not a win yet, but forget all else...
                    // Check end points to see if this is a corner or segment hit..
                    // this does a little overkill here, since the ticket may not request
                    // CornerPick at all

                    int dA = ticket.PickLoc.Distance(Corners[n].Location);
                    int dB = ticket.PickLoc.Distance(Corners[n + 1].Location);

                    // the closer end gets "corner" credit
                    if (dA < dB)
                    {
                        // pick start/end corner hit (doesn't count for first and last points...)
                        if (dA <= ticket.MaxDistance*2 && n > 0)
                        {
                            bestPickCode = PickCode.PickCorner;
                            bestDist = cost;
                            bestCorner = n;
                        }
                        else
                        {
                            // or pick segment hit - always counts
                            bestPickCode = PickCode.PickSeg;
                            bestDist = cost;
                            bestCorner = n;
                        }
                    }
                    else
                    {
                        // pick start/end corner hit (doesn't count for first and last points...)
                        if (dB <= ticket.MaxDistance*2 && n + 1 < Count - 1)
                        {
                            bestPickCode = PickCode.PickCorner;
                            bestDist = cost;
                            bestCorner = n+1;
                        }
                        else
                        {
                            // note different code for reverse
                            bestPickCode = PickCode.PickReverse;
                            bestDist = cost;
                            bestCorner = n;
                        }
                    }
                }
            }

            // If even our closest match is too far away to pick, skip it
            if (bestDist > ticket.MaxDistance)
                return;

            // in free pick mode..
            if (ticket.PickCode == PickCode.PickObject)
                bestDist = ticket.BestDistance - 1; // dist is 1dist indexed in pick object mode - same cost as pad

            // Check costs vs. other pick ticket hits already found

            // Tiebreaker.  Pick closest by distance or WIDTH for equal distances.
            if (bestDist < ticket.BestDistance)
            {
                // new best route... note that we don't care about multilayer..
                ticket.BestDistance = bestDist;
                ticket.BestObject = this;
                // BestArea holds the corner width so that equal-distance ties favour the narrower
                // track.
                ticket.BestArea = Corners[bestCorner].Width;   // wid is used in the tiebreaker for route
                ticket.BestLayer = Corners[bestCorner].Layer;
                ticket.BestCorner = bestCorner;
                ticket.PickCode = bestPickCode;
            }
            else if (bestDist == ticket.BestDistance)
            {
                // within equal tiebreakers, pick hierarchy is:
                // 1) Pick narrowest one
                // 2) Pick one closest to the current layer
                bool replace = false;

                if (Corners[bestCorner].Width < ticket.BestArea)
                    replace = true;
                else if (Corners[bestCorner].Width == ticket.BestArea
                    && Math.Abs((int)Corners[bestCorner].Layer - (int)ticket.CurrentLayer) < (int)ticket.BestLayer )
                    replace = true;

                // store if we won
                if (replace)
                {
                    ticket.BestDistance = bestDist;
                    ticket.BestObject = this;
                    ticket.BestArea = Corners[bestCorner].Width;   // wid is used in the tiebreaker for route
                    ticket.BestCorner = bestCorner;
                    ticket.PickCode = bestPickCode;
                    // On the tie branch BestLayer holds a layer distance, not a layer, while the
                    // strict-win branch above stores the actual layer. The comparison just above
                    // reads it as a distance.
                    ticket.BestLayer = (Layer)Math.Abs((int)Corners[bestCorner].Layer - (int)ticket.CurrentLayer);
                }
            }
        }

        // ----------------------------------------------------------------
        // Reduce routes to clean up geometry

        public int Reduce(int trackingCorner, bool skipTrackingCrn = false)
        {
            bool repeat = true;

            // note loop until no redundant ops found...
            while (repeat)
            {
                repeat = false;

                // work from back to front, so we can cleanly eliminate numerous same-size tracks
                for (int n = Count - 2; n >= 0; n--)
                {
                    // When the tracking corner is skipped, its segment is never merged or
                    // straightened, so the corner being dragged survives. The neighbouring test at
                    // n-1 can still remove its predecessor.
                    if( skipTrackingCrn && n == trackingCorner)
                        continue;

                    // The tolerance is half a mil, that is 0.0005 inch, converted to board units.
                    // Near-coincident corners are merged when both segments match in width and
                    // layer, or when either one is a Rats segment.
                    if (_crnList[n].Location.IsCloseTo(_crnList[n + 1].Location, Geom.Geom.InchToUnit(0.0005)))
                    {
                        // eliminate any redundant corner in case of small number of tracks
                        // within half a mil distance
                        if ((_crnList[n].Width == _crnList[n + 1].Width && _crnList[n].Layer == _crnList[n + 1].Layer)
                            || _crnList[n].Layer == Layer.Rats || _crnList[n+1].Layer == Layer.Rats)
                        {
                            // adjust corner index for this operation ?
                            if (n <= trackingCorner)
                                trackingCorner--;

                            RemoveCorner(n);
                            repeat = true;
                            // After a removal Count has dropped, so n+1 may now be past the end.
                            // The continue only lets the loop decrement n, and repeat forces a
                            // full new pass.
                            continue;
                        }
                    }

                    // eliminate any "straight" routes
                    Pnt midPoint = _crnList[n].Location; 
                    // Comparing against both neighbours avoids a slope between identical points.
                    // The last corner is never a candidate because the loop starts at Count-2.
                    if(n > 0 && _crnList[n].Location != _crnList[n+1].Location && _crnList[n].Location != _crnList[n-1].Location)
                    {
                        double slopeA = midPoint.SlopeTo(_crnList[n-1].Location);
                        double slopeB = midPoint.SlopeTo(_crnList[n+1].Location);

                        // Slopes are treated as angles in degrees. A difference close to 0 or 180
                        // (within 0.1) means the two neighbours line up with corner n, so the
                        // corner can go without changing the path.
                        double ang = Math.Abs(slopeB - slopeA) % 180;
                        if (ang < 0.1 || ang > 179.9)
                        {
                            // only when both segments share layer and width
                            if (GetCornerLayer(n - 1) == GetCornerLayer(n) && GetCornerWidth(n - 1) == GetCornerWidth(n))
                            {
                                // adjust corner index for this operation ?
                                if (n <= trackingCorner)
                                    trackingCorner--;
                                RemoveCorner(n);
                                repeat = true;
                            }
                        }
                    }
                }
            }
            return trackingCorner;
        }

        // -----------------------------------------------------------------------
        // Turning angle, for trace delay estimate

        public double TurningAngle(int crnIdx)
        {
            // only valid for non-end corners

            if (crnIdx < 1 || crnIdx > Count - 2)
                return 0;

            Pnt prev = _crnList[crnIdx - 1].Location;
            Pnt next = _crnList[crnIdx + 1].Location;
            Pnt ctr = _crnList[crnIdx].Location;
            
            double ang1 = prev.SlopeTo(ctr);
            double ang2 = ctr.SlopeTo(next);

            double theta = ang2 - ang1;
            // Brings the turn into the range -180 to 180. For example, 10 minus 350 gives -340,
            // then 20, which is a 20 degree turn.
            if (theta < 0)
                theta += 360;   // handle negative angles
            if (theta > 180)
                theta -= 360;   // handle out of range high angles
            return theta;
        }


        // ----------------------------------------------------------------
        // Debug toolTip info display
        
        public override void GetToolTipInfo(List<string> strList)
        {
            // get class details
            base.GetToolTipInfo(strList);

            // Show routing parameters

            if (this.Net == null)
                strList.Add("Net : No net!");
            else
                strList.Add("Net name: " + Net.Name);

            if (Start == null)
                strList.Add("Start: No start!");
            else if (Start is Pad)
            {
                Pad pad = Start as Pad;
                strList.Add("Start: Pin '" + pad.Name + "'");
            }
            else
                strList.Add("Start: Tie at " + Start.WorldLocation.ToString());

            if (End == null)
                strList.Add("End: No End!");
            else if (End is Pad)
            {
                Pad pad = End as Pad;
                strList.Add("End: Pin '" + pad.Name + "'");
            }
            else
                strList.Add("End: Tie at " + End.WorldLocation.ToString());

        }

        // -------------------------------------------------------------
        // save to XML
        // virtual
        //  <PcbRoute...>

        public override bool Serialize( XElement elem )
        {
            // note that start & end ties can't link to non-existing ties

            if (Start == null || End == null)
                return false;

            // Start and End are checked before base.Serialize so that a route with a missing tie
            // writes nothing at all rather than a half-filled element.
            base.Serialize(elem);
            
            Units savedUnits = Units.In;

            // store full attributes
            elem.Add(new XAttribute("Start", Start.Uid),
                     new XAttribute("End", End.Uid)
                     );

            for (int n = 0; n < Corners.Count; n++)
            {
                XElement crn = new XElement("Crn");
                crn.Add(new XAttribute("X", UnitFuncs.ToString(Corners[n].Location.X, savedUnits)));
                crn.Add(new XAttribute("Y", UnitFuncs.ToString(Corners[n].Location.Y, savedUnits)));
                crn.Add(new XAttribute("Width", UnitFuncs.ToString(Corners[n].Width, savedUnits)));
                crn.Add(new XAttribute("Layer", Corners[n].Layer));
                // Only set flags are written and Connected is never saved, so after a reload every
                // corner's Connected flag is clear.
                if(IsCornerFanoutVia(n))
                    crn.Add(new XAttribute("FanoutVia", true.ToString()));
                if (IsCornerLargeVia(n))
                    crn.Add(new XAttribute("LargeVia", true.ToString()));
                if (IsCornerSquareVia(n))
                    crn.Add(new XAttribute("SquareVia", true.ToString()));
                if (IsCornerMicroVia(n))
                    crn.Add(new XAttribute("MicroVia", true.ToString()));
                if (IsCornerBlindVia(n))
                    crn.Add(new XAttribute("BlindVia", true.ToString()));

                elem.Add(crn);
            }

            return true;
        }

        // -------------------------------------------------------------
        // restore from XML
        // virtual
        // returns true on success

        public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            // read attributes 
            XAttribute startAttr = elem.Attribute("Start");
            XAttribute endAttr = elem.Attribute("End");

            if (startAttr == null || endAttr == null)
                return false;

            // The tie uids are parsed before base.DeSerialize so that a route missing either
            // attribute returns false without registering anything. Any non-integer text throws
            // FormatException here.
            int startTieUid = int.Parse((string)startAttr);
            int endTieUid = int.Parse((string)endAttr);

            // set our UID and do other housekeeping
            base.DeSerialize(elem, uidMap);

            // we need our net stored in our parent note
            XElement parentElem = elem.Parent;
            int netUid = int.Parse((string)parentElem.Attribute("Id"));

            // NOTE WE KNOW PARENT IS A NET, so set it in out tie...

            PcbNet net = null;
            // Assumes the parent element's Id is present in uidMap and maps to a DbBase; a missing
            // key throws KeyNotFoundException and a non-DbBase value throws on the cast. If the
            // parent is not a net, net stays null and the ties below are moved onto a null net.
            if (((DbBase)uidMap[netUid]).ClassId == DbClassId.PcbNet)
            {
                net = uidMap[netUid] as PcbNet;
            }

            // set up tie start/end references
            if (uidMap[startTieUid] is Tie)
            {
                Tie tie = uidMap[startTieUid] as Tie;
                Start = tie;
                tie.AddTrack(this);
                if (tie.Net != net)
                    tie.SetNet(net);
            }

            if (uidMap[endTieUid] is Tie)
            {
                Tie tie = uidMap[endTieUid] as Tie;
                End = tie;
                tie.AddTrack(this);
                if (tie.Net != net)
                    tie.SetNet(net);
            }

            // get each corner
            foreach (XElement crn in elem.Elements("Crn"))
            {
                // Coordinates are read as millimetres while Serialize writes them as inches, so a
                // file written by this class is only read back correctly if UnitFuncs honours a
                // unit suffix carried in the string.
                int x = (UnitFuncs.Parse((string)crn.Attribute("X"), Units.Mm));
                int y = (UnitFuncs.Parse((string)crn.Attribute("Y"), Units.Mm));
                int width = (UnitFuncs.Parse((string)crn.Attribute("Width"), Units.Mm));

                Layer layer = LayerFuncs.ParseLayerName((string)crn.Attribute("Layer"));

                // where flags are specified...
                CornerFlags flags = CornerFlags.NoFlags;

                // fanout corner
                XAttribute va = crn.Attribute("FanoutVia");       // not all files have this
                if (va != null)
                {
                    bool flag = Boolean.Parse(va.Value);
                    if (flag)
                        flags |= CornerFlags.FanoutVia;
                }

                // large via corner
                XAttribute vl = crn.Attribute("LargeVia");       // not all files have this
                if (vl != null)
                {
                    bool flag = Boolean.Parse(vl.Value);
                    if (flag)
                        flags |= CornerFlags.LargeVia;
                }
                // square via corner
                XAttribute vs = crn.Attribute("SquareVia");       // not all files have this
                if (vs != null)
                {
                    bool flag = Boolean.Parse(vs.Value);
                    if (flag)
                        flags |= CornerFlags.SquareVia;
                }
                // micro via corner
                XAttribute vm = crn.Attribute("MicroVia");       // not all files have this
                if (vm != null)
                {
                    bool flag = Boolean.Parse(vm.Value);
                    if (flag)
                        flags |= CornerFlags.MicroVia;
                }

                // blind via
                XAttribute vb = crn.Attribute("BlindVia");       // not all files have this
                if (vb != null)
                {
                    bool flag = Boolean.Parse(vb.Value);
                    if (flag)
                        flags |= CornerFlags.BlindVia;
                }


                AddCorner(new Crn(new Geom.Pnt(x, y), width, layer, flags));
            }
            // remove redundant corners from serialization (that might
            // already exist in this file, albeit unlikely)
            Reduce(0, false);
            return true;
        }
        
        // -----------------------------------------------------------------
        // dump in XML format

        public override void DumpObject(StringBuilder sb)
        {
            string startName = "";
            string endName = "";

            if (Start != null && Start is Pad)
            {
                Pad pad = Start as Pad;
                startName = pad.FullName;
            }

            if (End != null && End is Pad)
            {
                Pad pad = End as Pad;
                endName = pad.FullName;
            }

            sb.Append("<PcbRoute Start=\"" + startName + "\" End=\"" + endName + "\"/>");

        }

        public override List<Geom.Pnt> GetSnapPoints()
        {
            List<Pnt> snaps = new List<Pnt>();
            Circle via;
            Circle viat;
            // The board is taken as the grandparent, which assumes a route sits under a net whose
            // parent is the board. A route with no parent throws here.
            DbBase board = this.Parent.Parent;

            // Vias only, add their locations
            for (int n = 0; n < Count - 1; n++)
            {
                if (IsVia(n))
                {
                    // the via drill circle
                    via = new Circle(GetCornerLoc(n),
                                     (int)board[SysPropId.PcbDefaultViaDrill] / 2);
                    snaps.AddRange(via.SnapPoints());

                    // the via outside circle
                    viat = new Circle(GetCornerLoc(n),
                                     ((int)board[SysPropId.PcbDefaultViaDrill]
                                     + (int)board[SysPropId.PcbDefaultViaAnnular] * 2) / 2);
                    snaps.AddRange(viat.SnapPoints());
                }
            }
            
            // only vias supply snap points - corners and segments do not
            return snaps;
        }
    }

    // --------------------------------------------------------------------
    // Pick ticket - pass in the PickLoc (pick location) and optional
    //  MaxDistance value, CurrentLayer; all others are returned filled
    //  in for a pick/snap operation.
    
    public class PickTicket
    {
        public Geom.Pnt PickLoc;
        public Layer CurrentLayer;
        public int MaxDistance;
        public PickableFlags Flags;     // type filter pick by *TYPE*
        public bool HiContrast;			// enable hi-contrast drawing/pick mode
        public DbBase RootObject;       // usually PcbBoard, but could be the footprint - argument to PcbBoard[] subscript
        public DbBase ObjectToIgnore;   // usually null, but used to skip pick when dragging this item
        
        // return values
        public DbBase BestObject;
        /// <summary>
        /// Starts at int.MaxValue so that any real hit replaces it.
        /// </summary>
        public int BestDistance = int.MaxValue;
        public int BestCorner;
        /// <summary>
        /// These start at the maximum value so that the first candidate always wins.
        /// </summary>
        public double BestArea = double.MaxValue;
        public PickCode PickCode;
        public OutCode OutCode;
        public Layer BestLayer;
        public PcbNet BestNet;

        // arg constructor
        public PickTicket(Geom.Pnt pickLoc, PickableFlags flags, DbBase rootObj, Layer currentLayer, int maxDist, bool hiContrast = false)
        {
            PickLoc = pickLoc;
            CurrentLayer = currentLayer;
            MaxDistance = maxDist;
            Flags = flags;
            HiContrast = hiContrast;
            RootObject = rootObj;
        }

        // ARG constrction when only looking for distance
        public PickTicket(Geom.Pnt pickLoc, int maxDist)
        {
            PickLoc = pickLoc;
            MaxDistance = maxDist;
        }
    }
}
