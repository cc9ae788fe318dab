/*
 * Moves, rotates and flips a selection of schematic objects and reroutes the wires that link the
 * selection to the rest of the page. Construction splits each pin with several wires on a selected
 * symbol into a tie plus a short pin-to-tie wire. It then sorts the selected pins and ties and
 * records one from-to entry for each wire with exactly one selected end, caching each affected
 * subnet's wires and building route seed lists. Unmap must run before objects move and Map after,
 * because both use each object's current bounds. AutoWire's background worker routes the from-tos
 * in list order through a shared WireRouter, and FinalizeWiring removes drag ties, clears Visited
 * marks and rebuilds the touched subnets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;

namespace Router
{
    /// <summary>
    /// Holds the state for one move: the selection, the from-to entries, the subnet wire cache, a
    /// quad tree of symbols for overlap tests, and the router and thread handles for background
    /// routing. Construction already edits the page by inserting ties and wires.
    /// </summary>
    public class SchMoveUtil
    {
        // ===== Private Member Variables
        private readonly List<FromTo> _fromToList;
        /// <summary>
        /// Caches each touched subnet's wires, as returned by GetWires when the subnet was first
        /// met; used for graph IDs, seeds and final cleanup.
        /// </summary>
        private readonly Dictionary<SchSubNet, List<SchWire>> _subNetMap;
        /// <summary>
        /// Starts as the caller's selection; PrepareForMove appends wires whose ends are both
        /// selected so they move with it.
        /// </summary>
        private readonly List<DbBase> _selList; // selected objects
        /// <summary>
        /// Raised by AutoWire so that a running worker skips its remaining routes; cleared before
        /// each new worker starts.
        /// </summary>
        private bool _abortAutoWire;
        /// <summary>
        /// Manual-reset event that the worker sets as its last step; AutoWire resets it before
        /// aborting an older run.
        /// </summary>
        private readonly EventWaitHandle _autoWireFinished;
        /// <summary>
        /// The current worker thread; the worker sets it to null when it finishes, so readers copy
        /// it to a local first.
        /// </summary>
        private Thread _autoWireThread;
        /// <summary>
        /// Objects are keyed by WorldBounds, and RemoveObject is given the object's current bounds,
        /// so removal must happen before the object moves.
        /// </summary>
        private readonly QuadTree<DbBase> _quadTree; // for detecting overlapping objects
        private readonly SchPage _schPage;
        /// <summary>
        /// The one-argument MapObject call takes an object out of the router, as in Unmap, and the
        /// call with false puts it back, as in Map.
        /// </summary>
        private readonly WireRouter _wireRouter;

        // ===== Constructors
        public SchMoveUtil(SchPage page, DbBase objToMove)
        {
            _autoWireFinished = new EventWaitHandle(false, EventResetMode.ManualReset);
            _quadTree = new QuadTree<DbBase>();
            _fromToList = new List<FromTo>();
            _selList = new List<DbBase> {objToMove};
            _schPage = page;
            _wireRouter = new WireRouter();
            _subNetMap = new Dictionary<SchSubNet, List<SchWire>>();
            // Tie points are prepared first, so that PrepareForMove already sees the new ties and
            // pin-to-tie wires when it builds the from-to list.
            PrepareTiePoints();
            PrepareForMove();
        }

        /// <summary>
        /// Same setup as the single-object constructor; the list is copied, so later additions to
        /// the selection leave the caller's list unchanged.
        /// </summary>
        public SchMoveUtil(SchPage page, List<DbBase> objList)
        {
            _autoWireFinished = new EventWaitHandle(false, EventResetMode.ManualReset);
            _quadTree = new QuadTree<DbBase>();
            _fromToList = new List<FromTo>();
            _selList = new List<DbBase>();
            _selList.AddRange(objList);
            _schPage = page;
            _wireRouter = new WireRouter();
            _subNetMap = new Dictionary<SchSubNet, List<SchWire>>();
            PrepareTiePoints();
            PrepareForMove();
        }

        /// <summary>
        /// For each pin of a selected symbol with two or more wires, adds a tie at the pin's
        /// location, re-attaches those wires to the tie, and joins pin and tie with a new wire. The
        /// tie keeps the original wires in place while the moving pin drags only the short wire,
        /// which the router can reroute. Pins with zero or one wire are left as they are. The tie
        /// and the pin both receive the pin's subnet.
        /// </summary>
        private void PrepareTiePoints()
        {
            foreach (DbBase db in _selList)
            {
                if (!(db is SchSymbol)) continue;
                var sym = db as SchSymbol;
                foreach (var pin in sym.ChildList.OfType<SchPin>())
                {
                    if (pin.WireCount < 2) continue;
                    SchSubNet subnet = pin.SubNet;
                    var newTie = new SchTie {Location = pin.WorldLocation};
                    // Walking from the end keeps the lower indices valid if re-attaching a wire
                    // removes it from the pin's WireList.
                    for (int k = pin.WireCount - 1; k >= 0; k--)
                    {
                        SchWire wire = pin.WireList[k];
                        if (ReferenceEquals(wire.Start, pin))
                            wire.SetStart(newTie);
                        else if (ReferenceEquals(wire.End, pin))
                            wire.SetEnd(newTie);
                        else
                            throw new Exception("Neither wire start nor end tie to pin.");
                    }
                    newTie.SetSubNet(subnet);
                    _schPage.AddChild(newTie);
                    pin.SetSubNet(subnet);
                    // Both corners lie on the pin, so the new wire has zero length until the move
                    // reroutes it.
                    var newWire = new SchWire();
                    newWire.AddCorner(pin.WorldLocation);
                    newWire.AddCorner(pin.WorldLocation);
                    newWire.SetStart(pin);
                    newWire.SetEnd(newTie);
                    _schPage.AddChild(newWire);
                }
            }
        }

        /// <summary>
        /// Builds the routing plan. It fills the quad tree with every symbol on the page, groups
        /// selected pins by orientation and selected free ties in slot 4, then walks their wires. A
        /// wire with both ends selected joins the selection; any other wire becomes a from-to whose
        /// From is the end being walked. Finally it labels connected ties per subnet, gathers seed
        /// wires, and takes the wires to be rerouted out of the router.
        /// </summary>
        private void PrepareForMove()
        {
            _wireRouter.SetActivePage(_schPage);
            // create a quad tree containing symbols not selected
            var w = Geom.Geom.InchToUnit(80.0);
            var h = Geom.Geom.InchToUnit(80.0);
            _quadTree.Init(new Rct(w, h));
            foreach (SchSymbol sch in _schPage.Symbols)
                _quadTree.AddObject(sch, sch.WorldBounds);
            // separate pins into non-tie pins and tie pins
            var pinList = new List<SchTie>[5]; // arranged by pin orientation + tie pins
            // Each PinOri value indexes its own list; pins fit into these SchTie lists because
            // SchPin converts to SchTie.
            pinList[(int) PinOri.Left] = new List<SchTie>();
            pinList[(int) PinOri.Right] = new List<SchTie>();
            pinList[(int) PinOri.Top] = new List<SchTie>();
            pinList[(int) PinOri.Bottom] = new List<SchTie>();
            pinList[4] = new List<SchTie>(); // tie pins
            foreach (DbBase db in _selList)
            {
                if (db is SchSymbol)
                {
                    var sym = db as SchSymbol;
                    foreach (var pin in sym.ChildList.OfType<SchPin>())
                        pinList[(int) pin.PinOri].Add(pin);
                }
                // Pins pass the SchTie test too, so they are excluded here and reached only
                // through their symbol; only free ties selected directly go into slot 4.
                if (!(db is SchPin) && db is SchTie)
                {
                    var tie = db as SchTie;
                    pinList[4].Add(tie);
                }
            }
            // create From-To list of connections that need to be routed
            for (int k = 0; k < 5; k++)
            {
                IEnumerable<SchTie> pinOrder;
                // Left and top lists are ordered by Y, the others by X; this sets the order of
                // _fromToList and so the order in which the worker routes.
                if (k == (int) PinOri.Left || k == (int) PinOri.Top)
                    // for left and top orientation; sort by position to reduce router complexity on top and left edges
                    pinOrder = pinList[k].OrderBy(pin => pin.Location.Y);
                else
                    pinOrder = pinList[k].OrderBy(pin => pin.Location.X);
                foreach (SchTie tie in pinOrder)
                    foreach (SchWire wire in tie.WireList)
                    {
                        // Visited marks a wire that already became a from-to, so a wire reached
                        // from both of its ends is planned once; the marks stay set until
                        // FinalizeWiring.
                        if (wire.Visited)
                            continue;
                        wire.Visited = true;
                        if (wire.Start.Selected && wire.End.Selected)
                        {
                            // skip over wires that have both ends selected
                            if (!_selList.Contains(wire))
                                _selList.Add(wire);
                            // Clearing the mark lets the wire be met again from its other end,
                            // where the Contains check keeps it from being added twice.
                            wire.Visited = false;
                            continue;
                        }
                        // From is always the walked tie on the selected side and To the far end;
                        // if neither end is the tie, the wire list and the wire ends disagree.
                        if (ReferenceEquals(wire.Start, tie))
                            _fromToList.Add(new FromTo(wire.Start, wire.End, wire));
                        else if (ReferenceEquals(wire.End, tie))
                            _fromToList.Add(new FromTo(wire.End, wire.Start, wire));
                        else
                            throw new Exception("Tie not a wire end.");
                        // build list of wires per subnet
                        SchSubNet subnet = wire.SubNet;
                        // Wires without a subnet are not cached, and each subnet's wire list is
                        // fetched only once.
                        if (subnet != null && !_subNetMap.ContainsKey(subnet))
                            _subNetMap[subnet] = subnet.GetWires();
                    }
            }
            // for each subnet, assign distinct graph IDs to all ties in subnet
            foreach (SchSubNet subnet in _subNetMap.Keys)
            {
                // Labels restart at 1 in every subnet.
                int k = 1;
                foreach (SchTie tie in subnet.TieList)
                    tie.GraphId = k++;
                foreach (SchWire wire in _subNetMap[subnet])
                {
                    if (wire.Selected)
                        continue;
                    // Merges the End's label into the Start's label. With ties A=1, B=2, C=3 and
                    // wires A-B and B-C, the first merge sets B to 1 and the second sets C from 3
                    // to 1, so all three share one ID. Selected wires join nothing, since they
                    // move with the selection.
                    CombineGraphIds(subnet, wire.End.GraphId, wire.Start.GraphId);
                }
            }
            // for each from-to, get list of wires in subnet that can be used as a seed for the route
            foreach (FromTo ft in _fromToList)
            {
                // From-tos with a selected end whose ClassId is SchTie get no seed wires.
                if (ft.From.Selected && ft.From.ClassId == DbClassId.SchTie)
                    continue;
                if (ft.To.Selected && ft.To.ClassId == DbClassId.SchTie)
                    continue;
                // also search using graph analysis
                if (_subNetMap.ContainsKey(ft.SubNet))
                {
                    List<SchWire> list = _subNetMap[ft.SubNet];
                    foreach (SchWire wire in list)
                    {
                        // Seeds are the unselected wires of the subnet that did not become
                        // from-tos and do not touch the From end, i.e. the parts of the net that
                        // stay in place.
                        if (wire.Visited || wire.Selected || ReferenceEquals(wire.Start, ft.From) || ReferenceEquals(wire.End, ft.From))
                            // visited so as to not seed with same wire twice
                            continue;
                        ft.SeedList.Add(wire);
                    }
                }
            }
            // remove the wires to be replaced from the router
            foreach (FromTo ft in _fromToList)
                _wireRouter.MapObject(ft.OrigWire); // remap original wire later
        }

        /// <summary>
        /// Relabels every tie in the subnet whose GraphId equals oldId; each merge is one pass over
        /// the ties.
        /// </summary>
        private void CombineGraphIds(SchSubNet subnet, int oldId, int newId)
        {
            foreach (SchTie tie in subnet.TieList)
            {
                if (tie.GraphId == oldId)
                    tie.GraphId = newId;
            }
        }

        /// <summary>
        /// Takes each selected object out of the router, and symbols and ties out of the quad tree,
        /// using their current bounds; it must run before those objects move.
        /// </summary>
        public void Unmap()
        {
            foreach (DbBase db in _selList)
            {
                _wireRouter.MapObject(db);
                if (db is SchSymbol || db.ClassId == DbClassId.SchTie)
                    _quadTree.RemoveObject(db, db.WorldBounds);
            }
        }

        /// <summary>
        /// Puts the selection back into the router and symbols and ties into the quad tree at their
        /// current bounds, so it belongs after a move; the worker also calls it before routing.
        /// </summary>
        public void Map()
        {
            foreach (DbBase db in _selList)
            {
                _wireRouter.MapObject(db, false);
                if (db is SchSymbol || db.ClassId == DbClassId.SchTie)
                    _quadTree.AddObject(db, db.WorldBounds);
            }
        }

        /// <summary>
        /// Maps every unselected symbol of the page back into the router so its overlap with moved
        /// objects can be detected.
        /// </summary>
        public void MapUnselected()
        {
            // remap -- to detect overlap errors
            foreach (SchSymbol sym in _schPage.Symbols)
            {
                if (sym.Selected)
                    continue;
                _wireRouter.MapObject(sym, false);
            }
        }

        /// <summary>
        /// Returns false at the first other symbol in the tree that overlaps sym's bounds, skipping
        /// sym itself. Two off-page ports are compared with the looser ExcludesOrBorder test, every
        /// other pair with the strict Excludes test. With no hits it returns true.
        /// </summary>
        private bool CheckLocation(SchSymbol sym)
        {
            Rct rect = sym.WorldBounds;
            var retList = new List<QtObject<DbBase>>();
            _quadTree.Gather(rect, retList);
            foreach (var row in retList)
            {
                // The as-cast yields null for objects that are not symbols, so the is test skips
                // them.
                var obj = row.Item as SchSymbol;
                if (obj is SchSymbol)
                {
                    var s = (SchSymbol) obj;
                    if (ReferenceEquals(s, sym))
                        continue;
                    Rct r = s.WorldBounds;
                    if (sym is SchPort && s is SchPort && ((sym as SchPort).IsOffPage) && ((s as SchPort).IsOffPage))
                    {
                        // two offpage connectors can overlap as long as they don't perfectly overlap
                        if (!r.ExcludesOrBorder(rect))
                            return false;
                    }
                    else
                    {
                        if (!r.Excludes(rect))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A tie may touch a symbol's border, but any deeper overlap with a symbol in the tree
        /// makes the location invalid.
        /// </summary>
        private bool CheckLocation(SchTie tie)
        {
            Rct rect = tie.WorldBounds;
            var retList = new List<QtObject<DbBase>>();
            _quadTree.Gather(rect, retList);
            foreach (var row in retList)
            {
                var obj = row.Item as SchSymbol;
                if (obj is SchSymbol)
                {
                    var s = (SchSymbol) obj;
                    Rct r = s.WorldBounds;
                    if (!r.ExcludesOrBorder(rect))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rotates each selected wire with both ends selected by angle a about its first corner,
        /// then moves that corner onto the start tie's current world location, so the rotated shape
        /// follows wherever that tie now is. Wires with a free end are left for the router.
        /// </summary>
        public void RotateWires(double a)
        {
            foreach (DbBase db in _selList)
            {
                if (!(db is SchWire))
                    continue;
                var wire = db as SchWire;
                if (wire.Start.Selected && wire.End.Selected)
                {
                    var poly = new Poly(wire.Corners);
                    Pnt first = poly[0];
                    poly.Translate(-first);
                    poly.Rotate(a);
                    poly.Translate(wire.Start.WorldLocation);
                    wire.Corners = poly;
                }
            }
        }

        /// <summary>
        /// Reflects p across symPnt, giving 2*symPnt - p; for p = 3 and symPnt = 10 the result is
        /// 17.
        /// </summary>
        private int MirrorPoint(int p, int symPnt)
        {
            return p + 2*(symPnt - p);
        }

        /// <summary>
        /// Mirrors every corner of every selected wire across the vertical line through center.X,
        /// or, when flipHorz is false, across the horizontal line through center.Y. Unlike
        /// RotateWires and Move, it does not test the wire's ends.
        /// </summary>
        public void FlipWires(Pnt center, bool flipHorz = true)
        {
            foreach (DbBase db in _selList)
            {
                if (!(db is SchWire))
                    continue;
                var wire = db as SchWire;
                var poly = new Poly(wire.Corners);
                for (int k = 0; k < poly.Count; k++)
                {
                    var p = new Pnt(poly[k]);
                    // change X for left/right flip, change Y for top/bottom flip
                    if (flipHorz)
                        p.X = MirrorPoint(p.X, center.X); // left/right
                    else
                        p.Y = MirrorPoint(p.Y, center.Y); // top/bottom
                    poly[k] = new PolyPnt(p);
                }
                wire.Corners = poly;
            }
        }

        /// <summary>
        /// Shifts each selected object by delta according to its ClassId and returns false if a
        /// moved port, section or tie now overlaps a symbol. The move is applied even then, so the
        /// caller decides whether to keep it. Objects with other class IDs are not moved.
        /// </summary>
        public bool Move(Pnt delta)
        {
            bool success = true;
            foreach (DbBase db in _selList)
            {
                switch (db.ClassId)
                {
                    case DbClassId.SchLine:
                        var line = db as SchLine;
                        if (line != null)
                        {
                            line.Start = new Pnt(line.Start + delta);
                            line.End = new Pnt(line.End + delta);
                        }
                        break;
                    case DbClassId.SchRect:
                        var rect = db as SchRect;
                        if (rect != null)
                        {
                            var r = new Rct(rect.LocalRect);
                            r += delta;
                            rect.LocalRect = r;
                        }
                        break;
                    case DbClassId.SchArc:
                        var arc = db as SchArc;
                        if (arc != null)
                        {
                            var a = new Arc(arc.LocalArc);
                            a.Translate(delta);
                            arc.LocalArc = a;
                        }
                        break;
                    case DbClassId.SchCircle:
                        var circle = db as SchCircle;
                        if (circle != null)
                        {
                            var c = new Circle(circle.LocalCircle);
                            c.Translate(delta);
                            circle.LocalCircle = c;
                        }
                        break;
                    case DbClassId.SchPoly:
                        var poly = db as SchPoly;
                        if (poly != null)
                        {
                            var p = new Poly(poly.LocalPoly);
                            p.Translate(delta);
                            poly.LocalPoly = p;
                        }
                        break;
                    case DbClassId.SchText:
                        var text = db as SchText;
                        if (text != null)
                        {
                            var textLoc = new Pnt(text.Location);
                            if (text.Parent is SchSection)
                            {
                                // The text location is in the section's local frame, so the world
                                // delta is first rotated by the inverse of the section's rotation;
                                // for a section at 90 degrees the delta is turned by 270.
                                var d = new Pnt(delta);
                                d.Rotate(360.0 - text.Parent.Rotation);
                                textLoc += d;
                            }
                            else
                                textLoc += delta;
                            text.Location = textLoc;
                        }
                        break;
                    case DbClassId.SchPort:
                        var port = db as SchPort;
                        if (port != null)
                        {
                            var portLoc = new Pnt(port.Location);
                            portLoc += delta;
                            port.Location = portLoc;
                            if (!CheckLocation(port))
                                success = false;
                        }
                        break;
                    case DbClassId.SchSection:
                        var section = db as SchSection;
                        if (section != null)
                        {
                            var sectionLoc = new Pnt(section.Location);
                            sectionLoc += delta;
                            section.Location = sectionLoc;
                            if (!CheckLocation(section))
                                success = false;
                        }
                        break;
                    case DbClassId.SchTie:
                        var tie = db as SchTie;
                        if (tie != null)
                        {
                            var tieLoc = new Pnt(tie.WorldLocation);
                            tieLoc += delta;
                            tie.Location = tieLoc;
                            if (!CheckLocation(tie))
                                success = false;
                        }
                        break;
                    case DbClassId.SchWire:
                        var wire = db as SchWire;
                        if (wire != null)
                        {
                            if (wire.Start != null && wire.End != null)
                            {
                                // Here continue goes to the next selected object; wires with a
                                // free end keep their corners and are rerouted by the worker
                                // instead.
                                if (!wire.Start.Selected || !wire.End.Selected)
                                    continue;
                                var corners = new Poly(wire.Corners);
                                corners.Translate(delta);
                                wire.Corners = corners;
                            }
                        }
                        break;
                }
            }
            return success;
        }

        /// <summary>
        /// Starts a new background routing run, first aborting and joining any run still alive, so
        /// only one worker at a time uses the router and the from-to list.
        /// </summary>
        public void AutoWire()
        {
            var oldThread = _autoWireThread;
            if (oldThread != null && oldThread.IsAlive)
            {
                // Reset before raising the abort flag, so the event is next set by the worker at
                // the end of this run rather than left over from an earlier run.
                _autoWireFinished.Reset();
                _abortAutoWire = true;
                // The wait lasts until the old worker has exited, so the next worker never shares
                // the router and from-to list with it.
                oldThread.Join(); // wait for old thread to die
            }
            // The flag is cleared only after the old worker has exited, so the new worker starts
            // without an abort.
            _abortAutoWire = false;
            var start = new ThreadStart(AutoWireWorker);
            _autoWireThread = new Thread(start) {Name = "AutoWireWorker"};
            _autoWireThread.Start();
        }

        /// <summary>
        /// Runs on the worker thread. It takes the original wires out of the router, maps the
        /// selection at its new place, then routes each from-to in list order, mapping each found
        /// path so that later routes avoid it. After an abort, the remaining original wires are
        /// mapped back unchanged. A failed search sets Failed and leaves the wire's corners as they
        /// were.
        /// </summary>
        private void AutoWireWorker()
        {
            // from-to list:  defines which tie pins are required to be changed (by their index within the symbol)
            foreach (FromTo ft in _fromToList)
                _wireRouter.MapObject(ft.OrigWire);
            Map();
            foreach (FromTo ft in _fromToList)
            {
                if (_abortAutoWire)
                {
                    _wireRouter.MapObject(ft.OrigWire, false);
                    continue;
                }
                Poly poly = _wireRouter.FindPath(ft.From.WorldLocation, ft.To.WorldLocation, ft.SeedList);
                if (ReferenceEquals(poly, null))
                    ft.Failed = true;
                else
                {
                    ft.OrigWire.Corners = poly;
                    _wireRouter.MapObject(ft.OrigWire, false);
                    if (ft.NewTo != null)
                        ft.NewTo.Location = poly[poly.Count - 1].Pnt; // set last segment to tie to;  the tie we dragged
                    ft.Failed = false;
                }
            }
            // Only a run that was not aborted reports completion; the thread is cleared and the
            // event set either way, so waiters are released after an abort too.
            if (!_abortAutoWire)
                Mapper.SendMessage("AutoWireComplete", null);
            _autoWireThread = null;
            _autoWireFinished.Set();
        }

        /// <summary>
        /// Blocks the caller until the current worker, if any, has exited; the field is copied
        /// first because the worker clears it.
        /// </summary>
        public void WaitOnAutoWire()
        {
            var thread = _autoWireThread;
            if (thread != null && thread.IsAlive)
            {
                // This returns only when the running worker has exited.
                thread.Join();
            }
        }

        /// <summary>
        /// The same wait as WaitOnAutoWire, but done by polling IsAlive every millisecond instead
        /// of calling Join.
        /// </summary>
        public void WaitAutoWireComplete()
        {
            var thread = _autoWireThread;
            if (thread != null)
            {
                while (thread.IsAlive)
                    Thread.Sleep(1);
            }
        }

        /// <summary>
        /// True only if no from-to is marked Failed; with no from-tos it returns true.
        /// </summary>
        public bool IsWireSolutionValid()
        {
            foreach (FromTo ft in _fromToList)
            {
                if (ft.Failed)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the drag ties and unhides each To end. It then clears the Visited marks that
        /// PrepareForMove set on the cached subnet wires and rebuilds each touched subnet from the
        /// page.
        /// </summary>
        public void FinalizeWiring()
        {
            foreach (FromTo ft in _fromToList)
            {
                if (ft.NewTo != null)
                {
                    ft.NewTo.Dragging = false;
                    ft.NewTo.Delete();
                }
                ft.To.Hidden = false;
            }
            foreach (SchSubNet sub in _subNetMap.Keys)
            {
                foreach (SchWire wire in _subNetMap[sub])
                    wire.Visited = false;
                sub.ReconstructSubNet(_schPage);
            }
        }
    }

    /// <summary>
    /// A grid cell with X and Y coordinates and a flag marking it as a source cell.
    /// </summary>
    internal class WaveCell
    {
        public bool Source;
        public int X; // ordered X
        public int Y; // ordered Y

        public WaveCell(int x, int y, bool source)
        {
            X = x;
            Y = y;
            Source = source;
        }
    }
}
