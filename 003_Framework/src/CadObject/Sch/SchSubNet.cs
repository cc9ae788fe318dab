/*
 * Maintains one electrical subnet of a schematic: its ties (junction points and pins), an optional
 * port that supplies the name, and the wires hanging off those ties. ReconstructSubNet collects
 * every wire reachable through the ties and cuts the wires into segments. MergeSegWithList splits
 * those segments so that overlaps and T-junctions become shared endpoints, and RemoveLoops drops
 * cycles. The old wires and non-pin ties are then deleted, and minimal wires between fresh ties
 * are rebuilt on the given page. Tie and property changes go through undo recording, while
 * SetNameFromPcb pushes a net name to the port, the subnet and its local labels with undo paused.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Xml.Linq;

using Geom;
using CadCore;

namespace Framework.CadObject.Sch
{
    /// <summary>
    /// Pins are ties too; reconstruction keeps them and rebuilds every other tie.
    /// </summary>
    public class SchSubNet : DbBase, IXmlSerialize
    {
        /// <summary>
        /// The quadtree is static, so all subnets share one instance; it spans an 80 by 80 inch
        /// square anchored at the origin, converted from inches to units and then to schematic
        /// units.
        /// </summary>
        static SchSubNet()
        {
            Rct r = new Rct(0, 0, UnitToSch(Geom.Geom.InchToUnit(80)), UnitToSch(Geom.Geom.InchToUnit(80)));
            _reconstructionQt = new Geom.QuadTree<Geom.Shape>();
            _reconstructionQt.Init(r);
        }

        public override DbClassId ClassId { get { return DbClassId.SchSubNet; } }
        public override DbClassBits ClassBit { get { return base.ClassBit | DbClassBits.SchSubNetBit; } }

        /// <summary>
        /// When a port is set, its NetName wins and _name is ignored on read, but the setter always
        /// writes _name, so assigning Name on a ported subnet only shows once the port is cleared.
        /// </summary>
        public override string Name 
        {
            get 
            {
                if (_port != null)
                    return _port.NetName;
                return _name;
            }
            set 
            {
                // ChangeValue receives the old value and an undo callback that restores it through
                // this same setter.
                ChangeValue(12501, _name, () => { _name = value; }, (string oldVal) => { Name = oldVal; });
            } 
        }

        string _name = "";
        List<SchTie> _tieList = new List<SchTie>();
        SchPort _port;
        public SchPort Port
        {
            get { return _port; }
            set { ChangeValue(12503, _port, () => { _port = value; }, (SchPort oldVal) => { Port = oldVal; }); }
        }

        public int TieCount { get { return _tieList.Count; } }
        public ReadOnlyCollection<SchTie> TieList { get { return _tieList.AsReadOnly(); } }
        public IEnumerable<SchPin> Pins { get { return _tieList.OfType<SchPin>(); } }

        /// <summary>
        /// Only the first tie's first wire is consulted. GetValueOrDefault turns a missing colour
        /// into the default CadColor, so the result is null only when there are no ties or the
        /// first tie has no wires.
        /// </summary>
        public CadColor? WiresColor
        {
            get 
            {
                CadColor? color = null;
                if (_tieList.Any() && _tieList[0].WireCount > 0)
                    color = ((CadColor?)_tieList[0].WireList[0][SysPropId.SchWireColor]).GetValueOrDefault();
                return color;
            }
        }

        /// <summary>
        /// Registers RemoveTie as the inverse before adding, so undoing an add removes the tie;
        /// with no current controller nothing is recorded and the tie is simply added.
        /// </summary>
        public void AddTie(SchTie tie)
        {
            CadFramework.CurrentController?.AddUndoOperation(tie, RemoveTie, tie);
            _tieList.Add(tie);
        }

        /// <summary>
        /// Mirror of AddTie: undoing a removal adds the tie back.
        /// </summary>
        public void RemoveTie(SchTie tie)
        {
            CadFramework.CurrentController?.AddUndoOperation(tie, AddTie, tie);
            _tieList.Remove(tie);
        }

        public void SetPort(SchPort port)
        {
            Port = port;
        }

        /// <summary>
        /// A wire shared by two ties appears in both WireLists; the Contains check keeps each wire
        /// once, in first-seen order, at a cost quadratic in the wire count.
        /// </summary>
        public List<SchWire> GetWires()
        {
            List<SchWire> wires = new List<SchWire>();

            foreach (var t in _tieList)
            {
                foreach (var w in t.WireList)
                {
                    if (!wires.Contains(w))
                        wires.Add(w);
                }
            }

            return wires;
        }

        /// <summary>
        /// Adds s1 to segList so that collinear overlaps become shared pieces and a segment ending
        /// on another's interior splits one of them there. Pieces are merged recursively, so each
        /// is checked against the whole list again. The scan runs backwards, so RemoveAt(i) and
        /// pieces appended at the end never shift entries still to be visited. Segments that cross
        /// with neither ending on the other stay whole.
        /// </summary>
        void MergeSegWithList(Seg s1, List<Seg> segList)
        {
            // Remove empty segment.
            if (s1.P1 == s1.P2)
                return;

            // Any segment that is not vertical takes the horizontal branch below.
            Boolean isVert = s1.IsVert;
            for (int i = segList.Count - 1; i >= 0; --i)
            {
                Seg s = segList[i];
                if (isVert)
                {
                    // Both segments are vertical.
                    // Order segments.
                    if (s1.P2.Y < s1.P1.Y)
                        s1.Swap();
                    // Four collinear cases on the same X follow, tried in order. s contains s1,
                    // e.g. s 0–10 and s1 3–5: s is replaced by 0–3, 3–5 and 5–10. s1 contains s:
                    // only s1's outer parts are added. Then the two partial overlaps. Disjoint or
                    // end-touching segments match none of these, and the scan moves on.
                    if (s.IsVert)
                    {
                        if (s.P2.Y < s.P1.Y)
                            s.Swap();
                        // Segments are overlapping and on same X.
                        if (s1.P1.X == s.P1.X)
                        {
                            // s is larger 
                            if (s1.P1.Y >= s.P1.Y && s1.P2.Y <= s.P2.Y)
                            {
                                segList.RemoveAt(i);
                                // Split add smaller segs. 
                                if (s.P1 != s1.P1)
                                    MergeSegWithList(new Seg(s.P1, s1.P1), segList);
                                if (s1.P1 != s1.P2)
                                    MergeSegWithList(s1, segList);
                                if (s1.P2 != s.P2)
                                    MergeSegWithList(new Seg(s1.P2, s.P2), segList);
                                return;
                            }
                            // s1 is larger
                            else if (s.P1.Y >= s1.P1.Y && s.P2.Y <= s1.P2.Y)
                            {
                                // Split add smaller segs. 
                                if (s1.P1 != s.P1)
                                    MergeSegWithList(new Seg(s1.P1, s.P1), segList);
                                // s stays as the shared middle piece; e.g. s1 0–10 with s 3–5
                                // merges 0–3 and 5–10.
                                if (s.P2 != s1.P2)
                                    MergeSegWithList(new Seg(s.P2, s1.P2), segList);
                                return;
                            }
                            // s1 intersects s2 at end.
                            else if (s1.P1.Y < s.P1.Y && s1.P2.Y > s.P1.Y)
                            {
                                // Reached only when neither segment contains the other, so s1
                                // stops strictly inside s: s1 0–5 with s 3–10 becomes 0–3, 3–5 and
                                // 5–10.
                                segList.RemoveAt(i);
                                // Split add smaller segs. 
                                if (s1.P1 != s.P1)
                                    MergeSegWithList(new Seg(s1.P1, s.P1), segList);
                                if (s.P1 != s1.P2)
                                    MergeSegWithList(new Seg(s.P1, s1.P2), segList);
                                if (s1.P2 != s.P2)
                                    MergeSegWithList(new Seg(s1.P2, s.P2), segList);
                                return;
                            }
                            // s1 intersects s2 at beginning.
                            else if (s1.P1.Y < s.P2.Y && s1.P2.Y > s.P2.Y)
                            {
                                // s1 starts strictly inside s and runs past its top: s 0–5 with s1
                                // 3–10 gives 0–3, 3–5 and 5–10. Equal lower ends were already
                                // caught by the containment tests.
                                segList.RemoveAt(i);
                                // Split add smaller segs. 
                                if (s.P1 != s1.P1)
                                    MergeSegWithList(new Seg(s.P1, s1.P1), segList);
                                if (s1.P1 != s.P2)
                                    MergeSegWithList(new Seg(s1.P1, s.P2), segList);
                                if (s.P2 != s1.P2)
                                    MergeSegWithList(new Seg(s.P2, s1.P2), segList);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Order horz segment.
                        if (s.P2.X < s.P1.X)
                            s.Swap();
                        // Create new point at intersection.
                        Pnt p = new Pnt(s1.P1.X, s.P1.Y);
                        // Intersect segments have same X. Split s1.
                        if (s.P1.X == s1.P1.X || s.P2.X == s1.P1.X)
                        {
                            // p is where s1's line meets the horizontal segment's Y. s1 is split
                            // only when p lies strictly inside it, so a horizontal segment
                            // touching s1's end changes nothing. E.g. s1 at x=5 from y 0 to 10
                            // with s from (0,4) to (5,4): p=(5,4), giving halves 0–4 and 4–10.
                            if (p.Y > s1.P1.Y && p.Y < s1.P2.Y)
                            {
                                // Split add smaller segs. 
                                if (s1.P1 != p)
                                    MergeSegWithList(new Seg(s1.P1, p), segList);
                                if (s1.P2 != p)
                                    MergeSegWithList(new Seg(s1.P2, p), segList);
                                return;
                            }
                        }
                        // Segments intersect. Split segment2 and overide this.
                        else if ((s1.P1.Y == s.P1.Y || s1.P2.Y == s.P1.Y) && (p.X > s.P1.X && p.X < s.P2.X))
                        {
                            // Here s1 ends on s's line at a point strictly inside s, so s is split
                            // at p instead. There is no return: s1 keeps scanning the lower
                            // indices and is appended afterwards.
                            segList.RemoveAt(i);
                            // Split add smaller segs. 
                            if (s.P1 != p)
                                MergeSegWithList(new Seg(s.P1, p), segList);
                            if (p != s.P2)
                                MergeSegWithList(new Seg(p, s.P2), segList);
                        }
                    }
                }
                else
                {
                    // Both segments are horizontal.
                    // Order segments.
                    if (s1.P2.X < s1.P1.X)
                        s1.Swap();
                    // Mirror of the vertical branch with X and Y swapped.
                    if (s.IsHorz)
                    {
                        if (s.P2.X < s.P1.X)
                            s.Swap();
                        // Segments are overlapping and on same Y.
                        if (s1.P1.Y == s.P1.Y)
                        {
                            // s is larger 
                            if (s1.P1.X >= s.P1.X && s1.P2.X <= s.P2.X)
                            {
                                segList.RemoveAt(i);
                                // Split add smaller segs. 
                                if (s.P1 != s1.P1)
                                    MergeSegWithList(new Seg(s.P1, s1.P1), segList);
                                if (s1.P1 != s1.P2)
                                    MergeSegWithList(s1, segList);
                                if (s1.P2 != s.P2)
                                    MergeSegWithList(new Seg(s1.P2, s.P2), segList);
                                return;
                            }
                            // s1 is larger
                            else if (s.P1.X >= s1.P1.X && s.P2.X <= s1.P2.X)
                            {
                                // Split add smaller segs. 
                                if (s1.P1 != s.P1)
                                    MergeSegWithList(new Seg(s1.P1, s.P1), segList);
                                if (s.P2 != s1.P2)
                                    MergeSegWithList(new Seg(s.P2, s1.P2), segList);
                                return;
                            }
                            // s1 intersects s2 at end.
                            else if (s1.P1.X < s.P1.X && s1.P2.X > s.P1.X)
                            {
                                segList.RemoveAt(i);
                                // Split add smaller segs. 
                                if (s1.P1 != s.P1)
                                    MergeSegWithList(new Seg(s1.P1, s.P1), segList);
                                if (s.P1 != s1.P2)
                                    MergeSegWithList(new Seg(s.P1, s1.P2), segList);
                                if (s1.P2 != s.P2)
                                    MergeSegWithList(new Seg(s1.P2, s.P2), segList);
                                return;
                            }
                            // s1 intersects s2 at beginning.
                            else if (s1.P1.X < s.P2.X && s1.P2.X > s.P2.X)
                            {
                                segList.RemoveAt(i);
                                // Split add smaller segs. 
                                if (s.P1 != s1.P1)
                                    MergeSegWithList(new Seg(s.P1, s1.P1), segList);
                                if (s1.P1 != s.P2)
                                    MergeSegWithList(new Seg(s1.P1, s.P2), segList);
                                if (s.P2 != s1.P2)
                                    MergeSegWithList(new Seg(s.P2, s1.P2), segList);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Order vert segment.
                        if (s.P2.Y < s.P1.Y)
                            s.Swap();
                        // Create new point at intersection.
                        Pnt p = new Pnt(s.P1.X, s1.P1.Y);
                        // Intersect segments have same X. Split s.
                        if (s1.P1.X == s.P1.X || s1.P2.X == s.P1.X)
                        {
                            // Mirror of the vertical case: a horizontal s1 ending on the interior
                            // of vertical s splits s. Scanning then continues.
                            if (p.Y > s.P1.Y && p.Y < s.P2.Y)
                            {
                                // Split add smaller segs. 
                                segList.RemoveAt(i);
                                if (s.P1 != p)
                                    MergeSegWithList(new Seg(s.P1, p), segList);
                                if (p != s.P2)
                                    MergeSegWithList(new Seg(p, s.P2), segList);
                            }
                        }
                        // Segments intersect. Split s1.
                        else if (s.P1.Y == s1.P1.Y || s.P2.Y == s1.P1.Y)
                        {
                            // s ends on s1's line strictly inside s1, so s1 is split at p and its
                            // halves are merged in place of s1.
                            if (p.X > s1.P1.X && p.X < s1.P2.X)
                            {
                                // Split add smaller segs. 
                                if (s1.P1 != p)
                                    MergeSegWithList(new Seg(s1.P1, p), segList);
                                if (p != s1.P2)
                                    MergeSegWithList(new Seg(p, s1.P2), segList);
                                return;
                            }
                        }
                    }
                }
            }
            // No case consumed s1, so it is disjoint from, or only touches, every listed segment,
            // and it is kept whole.
            segList.Add(s1);
        }


        /// <summary>
        /// Keeps a spanning forest of the segment graph. Each distinct endpoint gets an index, and
        /// loops holds a component label per index. A segment is kept only when it joins two
        /// different labels, after which every index with the second label is relabelled to the
        /// first. For a square A-B, B-C, C-D, D-A, the first three are kept and D-A is dropped
        /// because D and A already share a label; which edge of a cycle goes depends on list order.
        /// </summary>
        List<Seg> RemoveLoops(List<Seg> segList)
        {
            // Points are dictionary keys, so segments connect only where endpoints compare equal;
            // that is why junctions must already be split into shared endpoints.
            var d = new Dictionary<Pnt, int>();
            int count = 0;
            var newSegs = new List<Seg>();
            foreach (var s in segList)
            {
                int p1 = 0, p2 = 0;
                if (!d.TryGetValue(s.P1, out p1))
                {
                    d.Add(s.P1, count);
                    p1 = count;
                    count++;
                }
                if (!d.TryGetValue(s.P2, out p2))
                {
                    d.Add(s.P2, count);
                    p2 = count;
                    count++;
                }
            }
            var loops = new int[count];
            for (int i = 0; i < count; i++)
                loops[i] = i;

            foreach (var s in segList)
            {
                var p1 = d[s.P1];
                var p2 = d[s.P2];

                if (loops[p1] != loops[p2])
                {
                    newSegs.Add(s);
                    var l1 = loops[p1];
                    var l2 = loops[p2];
                    // Relabelling scans every index, so each union costs time proportional to the
                    // point count.
                    for (int i = 0; i < count; i++)
                    {
                        if (loops[i] == l2)
                            loops[i] = l1;
                    }
                }
            }
            return newSegs;
        }

        static QuadTree<Shape> _reconstructionQt;
        /// <summary>
        /// Needs at least one wire reachable through the ties, since wireList[0] supplies the
        /// colour. All old wires and non-pin ties are deleted and rebuilt from the merged,
        /// loop-free segments. Branches that reach no pin are peeled off, and wires passing through
        /// plain two-wire ties are joined.
        /// </summary>
        public void ReconstructSubNet(SchPage page)
        {
            var wireList = this.GetWires();
            var color = (CadColor?)wireList[0].Props.GetProp(SysPropId.SchWireColor);
            var segList = new List<Seg>();

            foreach (var w in wireList)
            {
                // A wire with Count corners contributes Count-1 segments, indices 0 to Count-2.
                for (int i = 0; i < w.Count - 1; i++)
                {
                    var s = w.GetSegment(i);
                    MergeSegWithList(s, segList);
                }
            }

            // Remove possible loops
            segList = RemoveLoops(segList);

            var tieList = new List<SchTie>();
            // Pins survive the deletion below and are offered first when new wires look for ties
            // at their endpoints.
            tieList.AddRange(Pins); // Create Tie list from Pins first.

            // Delete old stuff.
            foreach (var w in wireList)
            {
                // Wires are detached from both ends before removal so that tie wire counts reach
                // zero, which the check in the tie loop relies on.
                w.SetEnd(null);
                w.SetStart(null);
                w.Remove();
            }
            // Runs backwards because RemoveTie shrinks _tieList, which TieList wraps live.
            for (int i = TieCount - 1; i >= 0; i--)
            {
                var t = TieList[i];
                if (!(t is SchPin))
                {
                    if (t.WireCount > 0)
                        throw new Exception("Tie still connected.");
                    RemoveTie(t);
                    t.Remove();
                }
            }

            var newWireList = new List<SchWire>();
            // Create new Wires
            foreach (var s in segList)
            {
                var sw = new SchWire();
                newWireList.Add(sw);
                var p = new Poly(2);
                p.Add(new PolyPnt(s.P1.X, s.P1.Y));
                p.Add(new PolyPnt(s.P2.X, s.P2.Y));
                sw.Corners = p;

                // Every tie is compared without a break, so a later tie at the same point
                // overrides an earlier match.
                foreach(var tie in tieList)
                {
                    if (tie.WorldLocation == s.P1)
                        sw.SetStart(tie);
                    else if(tie.WorldLocation == s.P2)
                        sw.SetEnd(tie);
                }
                // An unmatched endpoint gets a fresh tie appended to tieList, so a later segment
                // sharing that point reuses it instead of creating another.
                if (sw.Start == null)
                {
                    var newTie = new SchTie();
                    newTie.Location = s.P1;
                    tieList.Add(newTie);
                    sw.SetStart(newTie);
                }
                if (sw.End == null)
                {
                    var newTie = new SchTie();
                    newTie.Location = s.P2;
                    tieList.Add(newTie);
                    sw.SetEnd(newTie);
                }
            }

            // Remove dangling wires.
            for (int i = tieList.Count - 1; i >= 0; i--)
            {
                // Starting from each non-pin tie with exactly one wire, that wire is dropped and
                // the walk moves to the tie at its other end. This repeats until a pin or a tie
                // with another wire count is reached. E.g. pin P–A–B with B a dead end: B's wire
                // goes, then A has one wire left and its wire to P goes too, stopping at P.
                var tie = tieList[i];
                if (tie == null)
                    continue;
                while (!(tie is SchPin) && tie.WireCount == 1)
                {
                    var w = tie.WireList[0];
                    var other = tie == w.Start ? w.End : w.Start;
                    w.SetStart(null);
                    w.SetEnd(null);
                    newWireList.Remove(w);
                    if (tie.WireCount != 0)
                        throw new Exception("Tie should be empty");
                    // Slots are nulled rather than removed so index i stays valid while the walk
                    // clears ties elsewhere in the list; RemoveAll compacts them afterwards.
                    tieList[tieList.FindIndex(x => x == tie)] = null;
                    tie = other;
                }
            }
            tieList.RemoveAll(x => x == null);

            // Split pins and merge wires through ties with two wires.
            for (int i = tieList.Count - 1; i >= 0; i--)
            {
                // A non-pin tie with two wires is dissolved by joining the wires. A pin with two
                // wires gets a new tie at its location that takes both wires, plus a zero-length
                // wire back to the pin, leaving the pin one connection. The new tie is appended
                // beyond i and is not revisited.
                var tie = tieList[i];
                if (tie.WireCount == 2)
                {
                    var w1 = tie.WireList[0];
                    var w2 = tie.WireList[1];
                    if (tie is SchPin)
                    {
                        var newTie = new SchTie();
                        newTie.Location = new Pnt(tie.WorldLocation);
                        tieList.Add(newTie);
                        if (w1.End == tie)
                            w1.Reverse(0);
                        if (w2.End == tie)
                            w2.Reverse(0);
                        w1.SetStart(newTie);
                        w2.SetStart(newTie);
                        if (tie.WireCount != 0)
                            throw new Exception("Expecting pin to be unconnected.");
                        var pinWire = new SchWire();
                        pinWire.AddCorner(new Pnt(tie.WorldLocation));
                        pinWire.AddCorner(new Pnt(tie.WorldLocation));
                        pinWire.SetStart(tie);
                        pinWire.SetEnd(newTie);
                        newWireList.Add(pinWire);
                    }
                    else
                    {
                        // Reversal orients w1 to end at the tie and w2 to start there, so
                        // appending w2's corners continues the path; the shared point appears
                        // twice until Reduce runs at the end.
                        if (w1.Start == tie)
                            w1.Reverse(0);
                        if (w2.End == tie)
                            w2.Reverse(0);
                        var corners = new Poly(w1.Corners);
                        corners.Add(w2.Corners);
                        w1.Corners = corners;
                        w1.SetEnd(w2.End);
                        w2.SetStart(null);
                        w2.SetEnd(null);
                        newWireList.Remove(w2);
                        if (tie.WireCount != 0)
                            throw new Exception("Tie should be empty");
                        // Removing only index i keeps the backward scan valid.
                        tieList.RemoveAt(i);
                    }
                }
            }

            // Split pins with three wires.
            for (int i = tieList.Count - 1; i >= 0; i--)
            {
                // Same split for pins with three wires; the new tie then holds all three plus the
                // pin stub. Pins with one wire or more than three are left as they are.
                var tie = tieList[i];
                if (tie.WireCount == 3)
                {
                    var w1 = tie.WireList[0];
                    var w2 = tie.WireList[1];
                    var w3 = tie.WireList[2];
                    if (tie is SchPin)
                    {
                        var newTie = new SchTie();
                        newTie.Location = new Pnt(tie.WorldLocation);
                        tieList.Add(newTie);
                        if (w1.End == tie)
                            w1.Reverse(0);
                        if (w2.End == tie)
                            w2.Reverse(0);
                        if (w3.End == tie)
                            w3.Reverse(0);
                        w1.SetStart(newTie);
                        w2.SetStart(newTie);
                        w3.SetStart(newTie);
                        if (tie.WireCount != 0)
                            throw new Exception("Expecting pin to be unconnected.");
                        var pinWire = new SchWire();
                        pinWire.AddCorner(new Pnt(tie.WorldLocation));
                        pinWire.AddCorner(new Pnt(tie.WorldLocation));
                        pinWire.SetStart(tie);
                        pinWire.SetEnd(newTie);
                        newWireList.Add(pinWire);
                    }
                }
            }

            // Connect two ties directly when no wire is left.
            if (newWireList.Count == 0 && tieList.Count == 2)
            {
                // Covers the case where every wire was peeled or merged away but exactly two ties
                // remain: a straight wire joins them directly.
                var sw = new SchWire();
                var corners = new Poly();
                corners.Add(new PolyPnt(tieList[0].WorldLocation));
                corners.Add(new PolyPnt(tieList[1].WorldLocation));
                sw.Corners = corners;
                sw.SetStart(tieList[0]);
                sw.SetEnd(tieList[1]);
                newWireList.Add(sw);
            }

            // Add to Pages.
            foreach (var tie in tieList)
            {
                // Only non-pin ties are bound to this subnet and placed on the page.
                if (!(tie is SchPin))
                {
                    tie.SetSubNet(this);
                    page.AddChild(tie);
                }
            }
            foreach (var w in newWireList)
            {
                // Corners are copied, reduced and assigned back. The first wire's colour, when it
                // had one, is reapplied to every new wire with the page passed along.
                page.AddChild(w);
                var p = new Poly(w.Corners);
                p.Reduce(0, false);
                w.Corners = p;
                if (color != null)
                    w.Props.SetProp(page, SysPropId.SchWireColor, color.Value);
            }
        }

        public void CheckSubNet()
        {
        }

        /// <summary>
        /// Returns early for an on-page port. Undo stays paused for the whole rename, and the
        /// previous pause state is restored at the end. The current controller is read directly, so
        /// one must exist.
        /// </summary>
        public void SetNameFromPcb(string netName)
        {
            // Rename subnet only if local or off-page connector.
            if (Port != null && !Port.IsOffPage)
                return;

            var undoPaused = CadFramework.CurrentController.UndoPaused;
            CadFramework.CurrentController.UndoPaused = true;

            // Labels are collected first so the ChildList enumeration is finished before
            // RemoveChild changes the page.
            var textToRemove = new List<SchText>();
            // Local net name.
            if (this.Parent is SchPage)
            {
                var page = Parent as SchPage;
                foreach (var t in page.ChildList.OfType<SchText>() )
                {
                    var subNet = (string)t[SysPropId.SchTextSubNet];
                    // Labels match on the current Name, which is the port's net name when a port
                    // is set, so matching must happen before the rename below.
                    if (subNet != null && subNet == Name)
                    {
                        textToRemove.Add(t);
                    }
                }
                foreach(var t in textToRemove)
                {
                    // An empty net name deletes the label. Otherwise both its text and its subnet
                    // tag take the new name, so the label still matches on the next rename.
                    if (netName.Length == 0)
                    {
                        page.RemoveChild(t);
                    }
                    else
                    {
                        t.String = netName;
                        t[SysPropId.SchTextSubNet] = netName;
                    }
                }
            }
            // An off-page port takes the name itself; a subnet without a port stores it in _name.
            if(Port != null)
            {
                Port.NetName = netName;
            }
            else
            { 
                Name = netName;
            }

            CadFramework.CurrentController.UndoPaused = undoPaused;
        }

        public override DbInfo GetInfo()
        {
            var info = new DbInfo();
            info.ObjHeader = "Subnet: " + Name;
            // The port, when set, is listed first. Only pins whose parent is an SchSection are
            // listed after it.
            if (Port != null)
                info.ValueList.Add(new DbInfoValue { ValueName = "Port", Value = Port });
            foreach (var p in this.Pins)
            {
                if (p.Parent is SchSection)
                    info.ValueList.Add(new DbInfoValue { ValueName = "Pin", Value = p });
            }
            return info;
        }

        #region Serialize
        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);
            // Writes Name as read, which is the port's net name when a port is set.
            elem.Add(new XAttribute("Name", Name));
            return true;
        }

        public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            base.DeSerialize(elem, uidMap);
            // Goes through the Name setter, so only _name receives the value.
            Name = (string)elem.Attribute("Name");
            return true;
        }
        #endregion
    }
}
