/*
 * Edits schematic wires in place: it picks the wire, pin or tie under a point, splits a wire at a
 * tie, and slides one wire segment sideways. Sliding is the main path. SlideWireSeg gives fixed
 * pin ends an extra corner and lets ExtendWireToDrag gather parallel segments and ties, reached
 * through connected ties, into a WireChange list. It then moves each entry, checks the moved wires
 * with the WireRouter, and moves the applied entries back in reverse if a check fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;

namespace Router {
    public static class WireUtil {
        /// <summary>
        /// Each wire, pin or tie gathered near loc scores itself against one shared PickTicket,
        /// whose BestObject, possibly null, is returned. With subNet set, wires and ties of other
        /// subnets are skipped, but pins are offered whatever their subnet.
        /// </summary>
        public static DbBase PickWireEndObject(Pnt loc, List<DbBase> objsToIgnore, SchSubNet subNet = null) {
            // 0.45 schematic units in database units; the gather rectangle is twice this wide and
            // high.
            int diam = DbBase.SchToUnit(0.45);
            PickTicket ticket = new PickTicket(loc, diam);
            List<QtObject<ICadObject>> qt_list = new List<QtObject<ICadObject>>();
            CadFramework.CurrentController.SpatialMap.Gather(new Rct(loc, diam * 2, diam * 2), qt_list);
            foreach(QtObject<ICadObject> qt_obj in qt_list) {
                DbBase obj = qt_obj.Item as DbBase;
                if(objsToIgnore.Contains(obj)) { continue; }
                if(obj is SchWire || obj is SchPin || obj is SchTie) {
                    if(subNet != null) {
                        if(obj is SchWire) {
                            SchWire wire = obj as SchWire;
                            if(wire.SubNet != subNet) { continue; }
                        } else if(obj is SchTie) {
                            SchTie tie = obj as SchTie;
                            if(tie.SubNet != subNet) { continue; }
                        }
                    }
                    obj.Pick(ticket);
                }
            }
            return ticket.BestObject;
        }
        /// <summary>
        /// The original keeps the corners up to the tie, and a new wire with copied props takes the
        /// rest plus the old end; the two meet at the tie. Example: corners (0,0),(10,0),(10,10)
        /// with the tie at (10,5) become (0,0),(10,0),(10,5) and (10,5),(10,10).
        /// </summary>
        public static void SplitWire(SchPage page, SchWire wireToSplit, SchTie tieToUse) {
            int crnIdx = -1;
            Pnt seg_loc = tieToUse.WorldLocation;

            for(int i = 0; i < wireToSplit.Count - 1; i++) {
                // A tie on an existing corner splits there, except on the first corner, which
                // would leave a wire of one corner.
                if(seg_loc == wireToSplit.GetCornerLoc(i)) {
                    if(i == 0) { throw new Exception("Cannot split wire at first corner."); }
                    crnIdx = i;
                    break;
                }
                Seg seg = new Seg(wireToSplit.GetCornerLoc(i), wireToSplit.GetCornerLoc(i + 1));
                // A tie inside segment i gets a new corner at i+1. One on the segment's far end is
                // left to the next corner test, so a tie on the last corner throws below.
                if(seg.Distance(seg_loc) == 0 && seg_loc != wireToSplit.GetCornerLoc(i + 1)) {
                    wireToSplit.InsertCorner(i + 1, seg_loc);
                    crnIdx = i + 1;
                    break;
                }
            }
            if(crnIdx == -1) { throw new Exception("Failed to locate split point on wire."); }

            SchWire newWire = new SchWire();
            newWire.Props.CopyFrom(wireToSplit.Props);
            for(int i = crnIdx; i < wireToSplit.Count; i++) {
                newWire.AddCorner(wireToSplit.GetCornerLoc(i));
            }
            // Corner crnIdx stays on both wires as their shared point.
            while(wireToSplit.Count > (crnIdx + 1)) { wireToSplit.RemoveCorner(wireToSplit.Count - 1); }
            newWire.SetStart(tieToUse);
            // The old end goes to the new wire before the original's end is replaced by the tie.
            newWire.SetEnd(wireToSplit.End);
            wireToSplit.SetEnd(tieToUse);
            page.AddChild(newWire);
        }
        static bool InChangeList(DbBase obj, List<WireChange> changeList) {
            foreach(WireChange change in changeList) { if(object.ReferenceEquals(obj, change.Obj)) { return true; } }
            return false;
        }
        /// <summary>
        /// Queues the wire's segment at that end and the tie there. It then follows every other
        /// wire on the tie whose first segment is parallel: a single-segment wire through to its
        /// far end unless that end is a pin, and a longer one only by its first segment. Wires
        /// already queued are not followed again, which ends the recursion.
        /// </summary>
        static void ExtendWireToDrag(SchWire wire, bool start, List<WireChange> changeList) {
            bool vert = wire.IsSegVert(start ? 0 : wire.Count - 2);
            SchTie tie = start ? wire.Start : wire.End;
            if(start) {
                tie = wire.Start;
                WireChange wc1 = new WireChange(wire, 0, null);
                changeList.Add(wc1);
            } else {
                tie = wire.End;
                WireChange wc1 = new WireChange(wire, wire.Count - 2, null);
                changeList.Add(wc1);
            }
            WireChange wc = new WireChange(tie, 0, null);
            changeList.Add(wc);
            for(int i = 0; i < tie.WireCount; i++) {
                SchWire otherw = tie.WireList[i];
                if(object.ReferenceEquals(wire, otherw)) { continue; }
                // Wires ending at the tie are reversed before their segment 0 is read as the one
                // touching it.
                if(object.ReferenceEquals(otherw.End, tie)) { otherw.Reverse(0); }
                Seg seg = otherw.GetSegment(0);
                if((vert && seg.IsVert) || (!vert && !seg.IsVert)) {
                    if(otherw.Count == 2) {
                        if((!(otherw.End is SchPin)) && (!InChangeList(otherw, changeList))) {
                            ExtendWireToDrag(otherw, false, changeList);
                        }
                    } else {
                        if(!InChangeList(otherw, changeList)) {
                            ExtendWireToDrag(otherw, true, changeList);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// At a pin end, a duplicate corner is inserted so the pin keeps its own corner, crn
        /// becomes 1 at the start, and the move is allowed. At a tie, endTie receives it, parallel
        /// wires go to extraWire, and val must lie strictly inside the range covered by the
        /// perpendicular wires' first segments.
        /// </summary>
        static bool SlideWireEnd(SchWire wire, ref int crn, ref SchTie endTie, bool start, int val, List<SchWire> extraWire) {
            bool vert = wire.IsSegVert(crn);
            SchTie tie = start ? wire.Start : wire.End;
            if(tie is SchPin) {
                if(start) {
                    wire.InsertCorner(1, new Pnt(wire.GetCornerLoc(0)));
                    crn = 1;
                } else {
                    wire.InsertCorner(wire.Count - 1, new Pnt(wire.GetCornerLoc(wire.Count - 1)));
                }
            } else {
                endTie = tie;
                int minVal = Int32.MaxValue;
                int maxVal = Int32.MinValue;
                for(int i = 0; i < tie.WireCount; i++) {
                    SchWire otherw = tie.WireList[i];
                    if(object.ReferenceEquals(wire, otherw)) { continue; }
                    if(object.ReferenceEquals(otherw.End, tie)) { otherw.Reverse(0); }
                    Seg seg = otherw.GetSegment(0);
                    if((vert && seg.IsVert) || (!vert && !seg.IsVert)) {
                        extraWire.Add(otherw);
                    } else {
                        if(vert) {
                            // A vertical segment is bounded in X by horizontal wires; one spanning
                            // X 0 to 20 allows val 1 to 19.
                            if(seg.P1.X < minVal) { minVal = seg.P1.X; }
                            if(seg.P2.X < minVal) { minVal = seg.P2.X; }
                            if(seg.P1.X > maxVal) { maxVal = seg.P1.X; }
                            if(seg.P2.X > maxVal) { maxVal = seg.P2.X; }
                        } else {
                            if(seg.P1.Y < minVal) { minVal = seg.P1.Y; }
                            if(seg.P2.Y < minVal) { minVal = seg.P2.Y; }
                            if(seg.P1.Y > maxVal) { maxVal = seg.P1.Y; }
                            if(seg.P2.Y > maxVal) { maxVal = seg.P2.Y; }
                        }
                    }
                }
                // Happens only when no perpendicular wire was found. The swap turns the empty
                // range into Int32.MinValue to Int32.MaxValue, so nearly any val passes.
                if(minVal > maxVal) {
                    int tmp = minVal;
                    minVal = maxVal;
                    maxVal = tmp;
                }
                if(val <= minVal || val >= maxVal) { return false; }
            }
            return true;
        }
        /// <summary>
        /// A vertical segment takes newLoc.X and a horizontal one takes newLoc.Y. Returns false
        /// after moving the applied entries back when the router rejects a moved wire. Corners
        /// inserted at pin ends stay in either case, and crn follows them.
        /// </summary>
        public static bool SlideWireSeg(SchWire wire, ref int crn, Pnt newLoc, WireRouter router) {
            bool vert = wire.IsSegVert(crn);

            List<WireChange> changeList = new List<WireChange>();
            if(crn == 0) {
                // A pin end cannot move, so a duplicate corner beside it leaves a zero-length stub
                // that the move stretches, and the dragged segment becomes index 1.
                if(wire.Start is SchPin) {
                    wire.InsertCorner(1, new Pnt(wire.GetCornerLoc(0)));
                    crn = 1;
                } else {
                    ExtendWireToDrag(wire, true, changeList);
                }
            }
            // Tested after the start case, whose insertion raises Count: a single segment between
            // two pins goes from 2 to 4 corners and is dragged as segment 1.
            if(crn == (wire.Count - 2)) {
                if(wire.End is SchPin) {
                    wire.InsertCorner(wire.Count - 1, new Pnt(wire.GetCornerLoc(wire.Count - 1)));
                } else {
                    ExtendWireToDrag(wire, false, changeList);
                }
            }
            changeList.Add(new WireChange(wire, crn, null));
            bool ok = true;
            for(int i = 0; i < changeList.Count; i++) {
                WireChange change = changeList[i];
                router.MapObject(change.Obj, true);
                if(change.Obj is SchWire) {
                    SchWire w = change.Obj as SchWire;
                    Pnt p1 = new Pnt(w.GetCornerLoc(change.Idx));
                    Pnt p2 = new Pnt(w.GetCornerLoc(change.Idx + 1));
                    // Val keeps the old first corner. Undo uses only its axis coordinate, which
                    // both corners of an axis-aligned segment share.
                    change.Val = new Pnt(p1);
                    if(vert) {
                        p1.X = newLoc.X;
                        p2.X = newLoc.X;
                    } else {
                        p1.Y = newLoc.Y;
                        p2.Y = newLoc.Y;
                    }
                    w.SetCornerLoc(change.Idx, p1);
                    w.SetCornerLoc(change.Idx + 1, p2);
                    // Checks the moved segment and the one before it. The first failure stops the
                    // loop, leaving later entries with a null Val.
                    if(!(router.CheckWire(w, change.Idx > 0 ? change.Idx - 1 : 0, change.Idx))) {
                        ok = false;
                        break;
                    }
                } else {
                    SchTie tie = change.Obj as SchTie;
                    Pnt p1 = new Pnt(tie.Location);
                    change.Val = new Pnt(p1);
                    if(vert) {
                        p1.X = newLoc.X;
                    } else {
                        p1.Y = newLoc.Y;
                    }
                    tie.Location = p1;
                    // Each wire on the tie has its end corner at the tie moved along with it.
                    for(int j = 0; j < tie.WireCount; j++) {
                        SchWire wire2 = tie.WireList[j];
                        if(object.ReferenceEquals(wire2.Start, tie)) {
                            wire2.SetCornerLoc(0, new Pnt(tie.Location));
                        } else {
                            wire2.SetCornerLoc(wire2.Count - 1, new Pnt(tie.Location));
                        }
                    }
                }
            }
            // Undo runs in reverse order and skips entries never applied; the rejected entry
            // itself is restored too.
            if(!ok) {
                for(int i = changeList.Count - 1; i >= 0; i--) {
                    WireChange change = changeList[i];
                    if(object.ReferenceEquals(change.Val, null)) { continue; }
                    router.MapObject(change.Obj, true);
                    if(change.Obj is SchWire) {
                        SchWire w = change.Obj as SchWire;
                        Pnt p1 = new Pnt(w.GetCornerLoc(change.Idx));
                        Pnt p2 = new Pnt(w.GetCornerLoc(change.Idx + 1));
                        if(vert) {
                            p1.X = change.Val.X;
                            p2.X = change.Val.X;
                        } else {
                            p1.Y = change.Val.Y;
                            p2.Y = change.Val.Y;
                        }
                        w.SetCornerLoc(change.Idx, p1);
                        w.SetCornerLoc(change.Idx + 1, p2);
                    } else {
                        SchTie tie = change.Obj as SchTie;
                        tie.Location = change.Val;
                        for(int j = 0; j < tie.WireCount; j++) {
                            SchWire wire2 = tie.WireList[j];
                            if(object.ReferenceEquals(wire2.Start, tie)) {
                                wire2.SetCornerLoc(0, new Pnt(tie.Location));
                            } else {
                                wire2.SetCornerLoc(wire2.Count - 1, new Pnt(tie.Location));
                            }
                        }
                    }
                }
            }
            return ok;
        }
    }
}
