/*
 * Second stage of interactive track routing. It holds a two-corner Route whose last corner follows
 * the gridded cursor, and it grows that route as the user clicks. A click on a tie or a near
 * enough route of a compatible net ends the track: the last corner snaps there, the track goes
 * under the start net, the end ties are attached and the tool pops, all inside one undo frame. A
 * net with a generated unique name is made when neither end has one. Clicks anywhere else only fix
 * the current bend and start a new segment. Layer and width changes apply to the corner before the
 * floating one, and unhandled messages go to the first-stage tool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.Controllers;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Pcb {
    public class AddRouteToolStage2 : IHandleMessages {
        private AddRouteTool _stage1;           // the tool that started us
        private PickTicket _startTicket;
        private Route _track;                   // track being added
        private Layer _layer;                   // current layer
        /// <summary>
        /// Index of the corner that follows the cursor. AddCrn sets it from Reduce's result and
        /// then moves it to the newly appended corner, so layer and segment-width edits target the
        /// corner at _trackCrn - 1.
        /// </summary>
        private int _trackCrn;                  // current track corner being changed

        // name of last net we created (save between ADD_TRACKS)
        private string _lastNetName = "NET_1";

        /// <summary>
        /// Both corners start at the pick point, 0.007 inch wide, on the picked layer. Corner 0
        /// stays anchored at the start and corner 1 becomes the floating corner, which is why
        /// _trackCrn starts at 1.
        /// </summary>
        public AddRouteToolStage2(AddRouteTool stage1, PickTicket ticket) {
            _stage1 = stage1;
            _startTicket = ticket;
            _track = new Route();
            _track.Dragging = true;
            _track.AddCorner(new Crn(ticket.PickLoc, Geom.Geom.InchToUnit(0.007), ticket.BestLayer,
                                       CornerFlags.NoFlags));
            _track.AddCorner(new Crn(ticket.PickLoc, Geom.Geom.InchToUnit(0.007), ticket.BestLayer,
                                       CornerFlags.NoFlags));
            _trackCrn = 1;
            _stage1._selTool._view.SetToolCursor("AddConnNewNetCursor",
                                                 "Pick start");
        }

        #region IHandleMessages functions
        //----------------------------------------------------------------------
        // return a new net, auto generating the name such that it is unique
        //----------------------------------------------------------------------
        private PcbNet CreateNewNet() {
            // The name is stepped before the first lookup, so the seed itself is never reused.
            // Stepping repeats until RootObj.FindChild finds no object with that name.
            string name = _lastNetName;
            do {
                name = StringUtils.StepName(name, 0, 1);
            } while (_stage1._selTool.doc.RootObj.FindChild(name) != null);

            // The net is returned unattached, and the caller adds it to RootObj. _lastNetName is
            // updated so the next call resumes stepping from this name.
            PcbNet net = new PcbNet(null);
            net.Name = name;
            _lastNetName = name;
            return net;
        }

        //----------------------------------------------------------------------
        // add a new corner to the track being added
        //----------------------------------------------------------------------
        public void AddCrn(Pnt p) {
            // Reduce is given the floating corner, and its returned index replaces _trackCrn. The
            // new corner is therefore appended relative to the corners that remain after
            // reduction.
            _trackCrn = _track.Reduce(_trackCrn, false);
            // The appended corner copies the width and layer of the corner before it, which is the
            // bend just fixed. A new segment thus keeps settings chosen with ChangeLayer or
            // ChangeSegmentWidth.
            _track.AddCorner(new Crn(p, _track.GetCornerWidth(_trackCrn - 1),
                                     _track.GetCornerLayer(_trackCrn - 1),
                                     CornerFlags.NoFlags));
            // The new last corner becomes the floating one that MouseMove and Drag reposition.
            _trackCrn++;
        }

        //----------------------------------------------------------------------
        // split the track that we just hit into two tracks at this spot
        //----------------------------------------------------------------------
        public void SplitTrack(PickTicket ticket, PcbNet netToUse) {
        }

        //----------------------------------------------------------------------
        // handle msg from the framework or from child tools
        //----------------------------------------------------------------------
        public bool HandleMessage(CadMsg msg) {
            switch (msg.Message) {
                case MsgTypes.Cancel: // ESC hit
                    // Dragging is cleared before the track is deleted. The tool then pops itself,
                    // so control returns to the tool beneath it.
                    _track.Dragging = false;
                    _track.Delete();
                    Dispatcher.PopTool();
                    return true;

                case MsgTypes.MouseMove: // mouse moved
                case MsgTypes.Drag: // during drag
                    // Only the floating corner moves; earlier corners stay where clicks fixed
                    // them.
                    _track.SetCornerLoc(_trackCrn,
                                        new Pnt(_stage1._selTool._view.CurrentGriddedLoc));
                    return true;

                // Each early return below keeps routing. AddCrn is given the floating corner's
                // current location, which fixes a bend there and appends a fresh floating corner.
                case MsgTypes.Click: {
                        // get net 
                        PcbNet startNet = _startTicket.BestNet;
                        // get tie at click point, use track loc if none
                        Pnt loc = new Pnt();
                        // get ending ticket
                        PickTicket endTicket = _stage1._selTool.PickTrackOrTie(1);
                        // if the starting ticket is equal to the ending ticket, add a corner to the route?
                        if (endTicket.BestObject == _startTicket.BestObject) {
                            // Clicking the object routing started from cannot end the track, so
                            // the click only adds a bend.
                            AddCrn(_track.GetCornerLoc(_trackCrn - 1));
                            return true;
                        }
                        // figure out the best net
                        if ((endTicket.BestObject != null) &&
                            (endTicket.BestObject is Tie) &&
                            (endTicket.BestDistance <= 0)) {
                            // get tie at click point
                            Tie tie = endTicket.BestObject as Tie;
                            // make sure tie isn't already connected to another net
                            if (tie.Net != null && tie.Net != startNet) {
                                // A tie that already belongs to a different net cannot end this
                                // track, so the click becomes a bend instead.
                                AddCrn(_track.GetCornerLoc(_trackCrn - 1));
                                return true;
                            }

                            // A start with no net adopts the tie's net, and the end location snaps
                            // to the tie's location.
                            if (startNet == null) startNet = tie.Net;
                            loc = tie.Location;
                        }
                        else if ((endTicket.BestObject != null) &&
                                 (endTicket.BestObject is Route) &&
                                 (endTicket.BestDistance <= Geom.Geom.InchToUnit(0.007))) {
                            // A route counts as hit within 0.007 inch of the click. Its owning net
                            // must match the start net, or the start adopts it when the start had
                            // none.
                            Route route = endTicket.BestObject as Route;
                            if (route.Parent != null && route.Parent.ClassId == DbClassId.PcbNet) {
                                PcbNet net = route.Parent as PcbNet;
                                if (startNet != null && startNet != net) {
                                    AddCrn(_track.GetCornerLoc(_trackCrn - 1));
                                    return true;
                                }

                                if (startNet == null) startNet = net;
                                // For a segment pick, the end snaps to the closest point on the
                                // segment between corners BestCorner and BestCorner + 1. Otherwise
                                // it snaps to the picked corner itself.
                                if (endTicket.PickCode == PickCode.PickSeg ||
                                    endTicket.PickCode == PickCode.PickReverse) {
                                    loc = _stage1._selTool._view.CurrentGriddedLoc.ClosestPoint(
                                                route.GetCornerLoc(endTicket.BestCorner),
                                                route.GetCornerLoc(endTicket.BestCorner + 1));
                                }
                                else {
                                    loc = route.GetCornerLoc(endTicket.BestCorner);
                                }
                            }
                        }
                        else {
                            // Empty space, or an object that is neither a tie nor a route, only
                            // adds a bend.
                            AddCrn(_track.GetCornerLoc(_trackCrn - 1));
                            return true;
                        }

                        // The final corner moves to the snapped location, and the end ticket is
                        // updated to the same point before the track is committed.
                        _track.SetCornerLoc(_track.Count - 1, new Pnt(loc));
                        endTicket.PickLoc = loc;
                        // Net creation, placement, tie attachment and the final reduction form a
                        // single undo step named "Add track".
                        _stage1._selTool.doc.OpenUndoFrame("Add track");
                        if (startNet == null) {
                            // Neither end supplied a net, so a fresh uniquely named net is created
                            // and added to the root before the track is placed in it.
                            startNet = CreateNewNet();
                            _stage1._selTool.doc.RootObj.AddChild(startNet);
                        }
                        startNet.AddChild(_track); // place in DB - does early DRC
                        if (_startTicket.BestObject is Route) {
                            SplitTrack(_startTicket, startNet);
                        }
                        else if (_startTicket.BestObject is Tie) {
                            // A start tie without a net is given the track's net, then becomes the
                            // track's start connection.
                            Tie tie = _startTicket.BestObject as Tie;
                            if (tie.Net == null) {
                                tie.SetNet(startNet);
                            }
                            _track.SetStart(tie);
                        }
                        else {
                            throw new Exception("Unexpected start object type.");
                        }
                        if (endTicket.BestObject is Route) {
                            // split into two tracks at this intersection
                            SplitTrack(endTicket, startNet);
                        }
                        else if (endTicket.BestObject is Tie) {
                            // The end tie is handled the same way: it gets the net if it has none
                            // and becomes the track's end connection.
                            Tie tie = endTicket.BestObject as Tie;
                            if (tie.Net == null) {
                                tie.SetNet(startNet);
                            }
                            _track.SetEnd(tie);
                        }
                        else {
                            throw new Exception("Unexpected start object type.");
                        }

                        // The whole track is reduced from corner 0 once both ends are attached.
                        // Dragging then stops and the undo frame is committed with the change
                        // recorded.
                        _track.Reduce(0, false);
                        _track.Dragging = false;
                        _stage1._selTool.doc.CloseUndoFrame(true);
                        Dispatcher.PopTool();
                    }
                    return true;
                // EndDrag is consumed without action, so only a click finishes or bends the route.
                case MsgTypes.EndDrag: // end of drag
                    return true;
                case MsgTypes.ContextMenu: // context menu
                {
                    // Net width and spacing entries appear only once the track belongs to a net.
                    // The segment width shown is read from the floating corner.
                    var menu = new WpfPopupMenu("Route Tool");
                    menu.AddTextItem("Cancel", "Cancel", "Esc");
                    menu.AddSeparator();
                    menu.AddTextItem("NextLayer", "Next layer", "N");
                    if (_track != null && _track.Net != null) {
                        menu.AddEditItem("ChangeNetWidth", "Net width",
                                         UnitFuncs.ToString(_track.Net.Width,
                                                            CadFramework.CurrentController.CurrentUnits));
                        menu.AddEditItem("ChangeNetSpacing", "Net Spacing",
                                         UnitFuncs.ToString(_track.Net.Spacing,
                                                            CadFramework.CurrentController.CurrentUnits));
                        menu.AddSeparator();
                    }
                    if (_track != null) {
                        menu.AddEditItem("ChangeSegmentWidth", "Segment width:",
                                         UnitFuncs.ToString(_track.GetCornerWidth(_trackCrn),
                                                            CadFramework.CurrentController.CurrentUnits));
                    }
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;
                }
                case "ChangeNetName": // change net's name
                {
                    // The name is trimmed and upper-cased before the uniqueness check; for example
                    // " net_5 " becomes "NET_5". The rename succeeds when no child has that name
                    // or the match is this track's own net.
                    string name = msg.ControlValue.Trim();
                    name = name.ToUpper();
                    DbBase obj = _stage1._selTool.doc.RootObj.FindChild(name);
                    if ((obj == null) || (obj == _track.Net)) {
                        _track.Net.Name = name;
                    }
                    else {
                        CadFramework.ErrorMessage("Net '" + name + "' already exists.");
                    }
                    return true;
                }
                case "ChangeNetWidth": // change net's width
                {
                    // Empty text leaves the width unchanged. Text that UnitFuncs.Parse rejects
                    // yields BadValue and only raises an error message.
                    if (msg.ControlValue.Length > 0) {
                        int width = UnitFuncs.Parse(msg.ControlValue,
                                                    CadFramework.CurrentController.CurrentUnits);
                        if (width == UnitFuncs.BadValue) {
                            CadFramework.ErrorMessage("Invalid net width.");
                        }
                        else {
                            _track.Net.Width = width;
                        }
                    }
                    return true;
                }
                case "ChangeNetSpacing": // change net's spacing
                {
                    if (msg.ControlValue.Length > 0) {
                        int spacing = UnitFuncs.Parse(msg.ControlValue,
                                                      CadFramework.CurrentController.CurrentUnits);
                        if (spacing == UnitFuncs.BadValue) {
                            CadFramework.ErrorMessage("Invalid net spacing.");
                        }
                        else {
                            _track.Net.Spacing = spacing;
                        }
                    }
                    return true;
                }
                case "ChangeSegmentWidth": // change width of current segment
                {
                    if (msg.ControlValue.Length > 0) {
                        int width = UnitFuncs.Parse(msg.ControlValue,
                                                    CadFramework.CurrentController.CurrentUnits);
                        if (width == UnitFuncs.BadValue) {
                            CadFramework.ErrorMessage("Invalid segment width.");
                        }
                        else {
                            // The width goes to the last fixed corner, where the segment under the
                            // cursor starts.
                            _track.SetCornerWidth(_trackCrn - 1, width);
                        }
                    }
                    return true;
                }
                case MsgTypes.KeyDown:
                    // N cycles layers, T and B pick the outer layers, and D1 to D6 pick Layer.Top
                    // plus that digit, subject to ChangeLayer's range check. Any other key reaches
                    // the break, and the method returns false.
                    switch (msg.ControlValue) {
                        case "N":
                            NextLayer();
                            return true;

                        case "T":
                            ChangeLayer(Layer.Top);
                            return true;

                        case "B":
                            ChangeLayer(Layer.Bot);
                            return true;

                        case "D1":
                            ChangeLayer(Layer.Top + 1);
                            return true;

                        case "D2":
                            ChangeLayer(Layer.Top + 2);
                            return true;

                        case "D3":
                            ChangeLayer(Layer.Top + 3);
                            return true;

                        case "D4":
                            ChangeLayer(Layer.Top + 4);
                            return true;

                        case "D5":
                            ChangeLayer(Layer.Top + 5);
                            return true;

                        case "D6":
                            ChangeLayer(Layer.Top + 6);
                            return true;
                    }
                    break;
                case "NextLayer":
                    NextLayer();
                    return true;
                default:
                    // Messages this stage does not handle are passed to the first-stage tool.
                    return _stage1.HandleMessage(msg);
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Cycles the board's current layer: Bot wraps to Top, the layer whose value equals
        /// PcbLayerCount + 1 moves to Bot, and any other layer steps up by one. For example, with
        /// PcbLayerCount 4, lastInnerLayer is 5, so a layer of value 5 goes to Bot and a layer of
        /// value 3 goes to 4. The result is applied to the last fixed corner and cached in _layer.
        /// </summary>
        private void NextLayer() {
            PcbController controller = (_stage1._selTool.doc as PcbController);
            Layer currentLayer = (Layer)controller.PcbBoard[SysPropId.PcbCurrentLayer];
            int lastInnerLayer = (int)controller.PcbBoard[SysPropId.PcbLayerCount] - 1 + 2;
            if ((currentLayer == Layer.Bot)) {
                controller.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Top;
            }
            else if ((int)currentLayer == (byte)lastInnerLayer) { // we are at next bot
                controller.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Bot;
            }
            else {
                controller.PcbBoard[SysPropId.PcbCurrentLayer] =
                    (Layer)((byte)currentLayer + 1);
            }

            _track.SetCornerLayer(_trackCrn - 1,
                                  (Layer)controller.PcbBoard[SysPropId.PcbCurrentLayer]);
            _layer = (Layer)controller.PcbBoard[SysPropId.PcbCurrentLayer];
        }

        /// <summary>
        /// Returns early for a layer above Bot, or for a layer below Bot whose value exceeds
        /// PcbLayerCount + 1. Because &amp;&amp; binds tighter than ||, either test alone causes
        /// the return. With PcbLayerCount 4, a layer of value 6 below Bot is ignored. An accepted
        /// layer is set on the last fixed corner, cached in _layer and stored as the board's
        /// current layer.
        /// </summary>
        public void ChangeLayer(Layer newLayer) {
            PcbController controller = (_stage1._selTool.doc as PcbController);
            if (((int)newLayer > (int)controller.PcbBoard[SysPropId.PcbLayerCount] + 1) && (newLayer < Layer.Bot) ||
                (newLayer > Layer.Bot)) {
                return;
            }

            _track.SetCornerLayer(_trackCrn - 1, newLayer);
            _layer = newLayer;
            controller.PcbBoard[SysPropId.PcbCurrentLayer] = newLayer;
        }
    }
}
