/*
 * Lets the user draw a routed schematic wire from a pin, a tie or a point on a wire to another
 * pin, tie or wire. The constructor picks the start object from the pick ticket, records its
 * subnet and port, and creates a dragging wire; when the start is a point inside a wire it also
 * creates a dragging tie. Each MouseMove routes from the last fixed point to the gridded cursor,
 * rebuilds the unfixed corners, checks the object under the cursor and sets `_inErr` and the
 * cursor to match. A Click on open space fixes the corners drawn so far as a bend. A Click on a
 * valid end commits the wire inside one undo frame, merges the two subnets, sets the port and pops
 * the tool. Messages this tool does not handle are passed to the select tool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Geom;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using CadCore;
using MelriRex.Controllers;
using MelriRex.Forms;
using MelriRex.Widgets;
using Router;

namespace MelriRex.ToolProcs.Sch
{
    public class AddWireTool : IHandleMessages
    {
        /// <summary>
        /// Select tool whose view, controller and picking this tool uses; the default case forwards
        /// unhandled messages to it.
        /// </summary>
        private readonly SchSelectTool _selTool;
        private readonly WireRouter _router = new WireRouter();
        /// <summary>
        /// Point that routing starts from: first the start object's location, then the last fixed
        /// corner after each bend click.
        /// </summary>
        private Pnt _startLoc;
        private readonly SchWire _wire;
        /// <summary>
        /// Created only when the start is a point inside a wire; on commit it splits that wire and
        /// becomes the new wire's start.
        /// </summary>
        private readonly SchTie _tie;
        /// <summary>
        /// Number of corners fixed by bend clicks. MouseMove keeps these and replaces every corner
        /// after them; it starts at 0, so the first route replaces the whole wire.
        /// </summary>
        private int _cornerCount;
        private readonly SchPin _startPin;
        private readonly SchTie _startTie;
        private readonly SchSubNet _startSub;
        /// <summary>
        /// Wire picked as the start; it is split at `_tie` only when the wire is committed.
        /// </summary>
        private readonly SchWire _wireToSplit;
        /// <summary>
        /// Object under the cursor at the last MouseMove; null means open space. Click decides what
        /// to do from it.
        /// </summary>
        private DbBase _endObj;
        /// <summary>
        /// Set when the last MouseMove found no route or an end that is not allowed; Click does
        /// nothing while it is true.
        /// </summary>
        private bool _inErr;
        /// <summary>
        /// Port reached from the start object, either directly or through its subnet; a non-null
        /// value rejects any end that also leads to a port.
        /// </summary>
        private readonly SchPort _startPort;

        /// <summary>
        /// Grid-only moves are turned on and view dragging is turned off here; both Cancel and a
        /// committed wire turn them back.
        /// </summary>
        public AddWireTool(SchSelectTool selTool, PickTicket ticket)
        {
            _selTool = selTool;
            _selTool.View.DraggingAllowed = false;
            _selTool.View.OnlyGridMoves = true;
            _startPort = null;

            if (ticket.BestObject is SchWire)
            {
                var wire = ticket.BestObject as SchWire;

                // If the gridded point sits on the wire's start or end object,
                // start from that object instead.  Sometimes the picked point
                // is in both the wire and one of its end objects.
                                
                Pnt loc = wire.Start.WorldLocation;
                // Example: a wire runs from (0,0) to (10,0) and the gridded cursor is at (10,0);
                // BestObject becomes `wire.End`, so the tool starts from that end object and does
                // not split the wire.
                if (_selTool.View.CurrentGriddedLoc == loc)
                    ticket.BestObject = wire.Start;
                else
                {
                    loc = wire.End.WorldLocation;
                    if (_selTool.View.CurrentGriddedLoc == loc)
                        ticket.BestObject = wire.End;
                }
            }

            // Still a wire after the end-object check, so the start is a new tie at the gridded
            // cursor. The tie takes the picked wire's subnet and port, but it stays off the page
            // until commit.
            if (ticket.BestObject is SchWire)
            {
                _wireToSplit = ticket.BestObject as SchWire;
                _startSub = _wireToSplit.SubNet;
                if (_startSub != null && _startSub.Port != null)
                    _startPort = _startSub.Port;
                _tie = new SchTie();
                _startLoc = _selTool.View.CurrentGriddedLoc;
                _tie.Location = _selTool.View.CurrentGriddedLoc;
                _tie.Dragging = true;
            }
            else if (ticket.BestObject is SchPin)
            {
                // A pin start uses the pin's own world location, not the gridded cursor. The port
                // comes from the pin itself if it is a port, otherwise from its subnet.
                _startPin = ticket.BestObject as SchPin;
                _startLoc = _startPin.WorldLocation;
                _startSub = _startPin.SubNet;
                if (_startPin.IsPort())
                    _startPort = _startPin.GetPort();
                else if (_startSub != null && _startSub.Port != null)
                    _startPort = _startSub.Port;
            }
            else if (ticket.BestObject is SchTie)
            {
                // A tie start also begins at the tie's own location and takes its port only
                // through its subnet.
                _startTie = ticket.BestObject as SchTie;
                _startLoc = _startTie.WorldLocation;
                _startSub = _startTie.SubNet;
                if (_startSub != null && _startSub.Port != null)
                    _startPort = _startSub.Port;
            }

            // The preview wire has no corners until the first MouseMove. It takes the start
            // subnet's wire colour when that colour is set.
            _wire = new SchWire { Dragging = true };
            if (_startSub != null)
            {
                CadColor? color = _startSub.WiresColor;
                if (color != null)
                    _wire[SysPropId.Color] = (CadColor)color;
            }

            // Routing uses the schematic's active page; the commit adds the wire to the same page.
            _router.SetActivePage(_selTool.Controller.Schematic.ActivePage);

            _selTool.View.SetToolCursor("AddWireCursor", Rm.GetString("AddWireTool_ClickOnWire"));
        }

        /// <summary>
        /// Returns true for every message handled here. Any message not listed goes to the select
        /// tool, and its answer is returned.
        /// </summary>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                // Removes the preview wire and any tie not yet placed, clears the hover, turns the
                // view settings back and pops the tool. No undo frame is open yet at this point.
                case "Cancel":
                    _wire.Delete();
                    if (_tie != null)
                        _tie.Delete();
                    _selTool.Controller.SetHoveredObject(null);
                    _selTool.View.DraggingAllowed = true;
                    _selTool.View.OnlyGridMoves = false;
                    Dispatcher.PopTool();
                    break;

                // Delete is swallowed while a wire is being drawn.
                case "Delete":
                    return true;

                case "DoubleClick":
                    {
                        // If nothing is selected, the schematic is added to the selection first.
                        if (_selTool.Controller.SelectionList.Count == 0)
                            _selTool.Controller.SelectionList.Add(_selTool.Controller.Schematic);
                        // Picks at the raw cursor, not the gridded one. A picked pin is replaced
                        // by its parent, so the owning part gets selected.
                        PickTicket pt = _selTool.Pick(_selTool.View.CurrentLoc);
                        var c = pt.BestObject;
                        if (c is SchPin && c.Parent != null)
                            c = c.Parent;
                        _selTool.Controller.SetHoveredObject(c);
                        if (c != null)
                        {
                            _selTool.Controller.Select(c);
                            // Every picked object other than a tie opens the property dialog. The
                            // wire being drawn is then dropped by sending Cancel.
                            if (!(c is SchTie))
                            {
                                var form1 = new PropForm(_selTool.Controller,
                                                         _selTool.Controller.SelectionList, true, true);
                                form1.ShowPropDialog();
                            }
                            Mapper.SendMessage("Cancel", null);
                        }
                        return true;
                    }

                case "ContextMenu":
                    // The popup's only entry is Cancel, shown with the Esc shortcut.
                    var popup = new WpfPopupMenu(Rm.GetString("AddWireTool_AddWireTool"));
                    popup.AddTextItem("Cancel", "Cancel", "Esc");
                    popup.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    return true;

                case "MouseMove":
                    {
                        Pnt loc = _selTool.View.CurrentGriddedLoc;
                        var pickExclude = new List<DbBase>();
                        // The exclude list is empty, so nothing is kept out of the end-object
                        // pick.
                        _endObj = WireUtil.PickWireEndObject(loc, pickExclude);

                        // Routing to the pin's own location makes the wire end exactly on the pin
                        // even when the gridded cursor differs from it.
                        if (_endObj is SchPin)
                            loc = (_endObj as SchPin).WorldLocation;

                        _inErr = false;

                        // Routes from `_startLoc`. If no path is found, the error cursor is shown
                        // and the previous corners are left as they were; `_endObj` keeps its new
                        // value, but `_inErr` blocks Click.
                        Poly path = _router.FindPath(_startLoc,
                                                     loc, new List<SchWire>());
                        if (ReferenceEquals(path, null))
                        {
                            _selTool.View.SetToolCursor("AddWireErrCursor",
                                                        Rm.GetString("AddWireTool_ClickOnWire"));
                            _inErr = true;
                            return true;
                        }

                        // Remove old corners.
                        while (_wire.Count > _cornerCount)
                            _wire.RemoveCorner(_wire.Count - 1);

                        // Add new corners.
                        for (int i = 0; i < path.Count; i++)
                            _wire.AddCorner(path[i].Pnt);

                        // Ending on the pin the wire started from is refused after the corners are
                        // updated. `_endObj` is cleared as well, so a later Click would not treat
                        // the pin as an end.
                        if (_startPin != null && _endObj == _startPin)
                        {
                            _endObj = null;
                            _inErr = true;
                            return true;
                        }

                        // No object under the cursor: the normal cursor is shown, and a Click
                        // fixes a bend.
                        if (_endObj == null)
                            _selTool.View.SetToolCursor("AddWireCursor",
                                                        Rm.GetString("AddWireTool_ClickOnWire"));
                        else if (_endObj is SchPin)
                        {
                            var pin = _endObj as SchPin;
                            // A pin is refused if it already has two or more wires, or if it has
                            // one wire whose far end has more than three wires. Example: the pin's
                            // single wire goes to a tie with 4 wires, so the pin is refused.
                            if (pin.WireCount > 1 ||
                                (pin.WireCount == 1 && pin.WireList[0].GetOtherEnd(pin).WireCount > 3))
                            {
                                _selTool.View.SetToolCursor("AddWireErrCursor",
                                                            Rm.GetString("AddWireTool_ClickOnWire"));
                                _inErr = true;
                            }
                            else
                            {
                                // Ports: when the start leads to a port, any end pin that is a
                                // port, or whose subnet has a port, is refused.
                                if ((pin.IsPort() || (pin.SubNet != null && pin.SubNet.Port != null)) &&
                                    _startPort != null)
                                {
                                    _selTool.View.SetToolCursor("AddWireErrCursor",
                                                                Rm.GetString(
                                                                    "AddWireTool_AlreadyTiedToPort"));
                                    _inErr = true;
                                }
                                else if (pin.SubNet != null && ReferenceEquals(pin.SubNet, _startSub))
                                {
                                    _selTool.View.SetToolCursor("AddWireErrCursor",
                                                                Rm.GetString(
                                                                    "AddWireTool_RedundantWire"));
                                    _inErr = true;
                                }
                                else
                                {
                                    _selTool.View.SetToolCursor("EndWireAtPinCursor",
                                                                Rm.GetString("AddWireTool_EndAtPin"));
                                }
                            }
                        }
                        else if (_endObj is SchTie)
                        {
                            var tie = _endObj as SchTie;
                            // Tie end: the same port rule is applied, but only through the tie's
                            // subnet.
                            if (tie.SubNet != null && tie.SubNet.Port != null && _startPort != null)
                            {
                                _selTool.View.SetToolCursor("AddWireErrCursor",
                                                            Rm.GetString("AddWireTool_AlreadyTiedToPort"));
                                _inErr = true;
                            }
                            else if (ReferenceEquals(_startSub, tie.SubNet))
                            {
                                _selTool.View.SetToolCursor("AddWireErrCursor",
                                                            Rm.GetString("AddWireTool_RedundantWire"));
                                _inErr = true;
                            }
                            else
                            {
                                _selTool.View.SetToolCursor("EndWireAtTieCursor",
                                                            Rm.GetString("AddWireTool_TieAtJunction"));
                            }
                        }
                        else if (_endObj is SchWire)
                        {
                            var wire = _endObj as SchWire;
                            // Wire end: the port rule again goes through the wire's subnet; a
                            // valid end here makes the Click split the wire with a new tie.
                            if (wire.SubNet != null && wire.SubNet.Port != null && _startPort != null)
                            {
                                _selTool.View.SetToolCursor("AddWireErrCursor",
                                                            Rm.GetString(
                                                                "AddWireTool_AlreadyTiedToPort"));
                                _inErr = true;
                            }
                            else if (ReferenceEquals(_startSub, wire.SubNet))
                            {
                                _selTool.View.SetToolCursor("AddWireErrCursor",
                                                            Rm.GetString("AddWireTool_RedundantWire"));
                                _inErr = true;
                            }
                            else
                            {
                                _selTool.View.SetToolCursor("EndWireAtTieCursor",
                                                            Rm.GetString("AddWireTool_TieAtWire"));
                            }
                        }
                        else
                            throw new Exception("Picked object type not expected.");
                        return true;
                    }

                // BeginDrag is swallowed, so a press-and-drag does not start another tool.
                case "BeginDrag":
                    return true;

                case "Click":
                    if (_inErr)
                        return true;

                    // A click on open space or on the preview wire fixes its corners as a bend:
                    // `_cornerCount` keeps them through later MouseMoves, and routing resumes from
                    // the last corner. With no corners yet, the click does nothing.
                    if (_endObj == null || _endObj == _wire)
                    {
                        if (_wire.Count > 0)
                        {
                            _cornerCount = _wire.Count;
                            _startLoc = _wire.GetCornerLoc(_cornerCount - 1);
                            _router.MapObject(_wire, false);
                        }
                    }
                    else
                    {
                        // From here on, adding, splitting and subnet merging all go into one undo
                        // frame, which is closed after the subnets are rebuilt.
                        CurrentController.OpenUndoFrame("Add wire");
                        _selTool.Controller.Schematic.ActivePage.AddChild(_wire);
                        _wire.Dragging = false;

                        // Attaches the start. A split start first splits the picked wire at `_tie`
                        // and then adds `_tie` to the page.
                        if (_startPin != null)
                            _wire.SetStart(_startPin);
                        else if (_startTie != null)
                            _wire.SetStart(_startTie);
                        else if (_wireToSplit != null)
                        {
                            WireUtil.SplitWire(_selTool.Controller.Schematic.ActivePage, _wireToSplit, _tie);
                            _wire.SetStart(_tie);
                            _tie.Dragging = false;
                            _selTool.Controller.Schematic.ActivePage.AddChild(_tie);
                        }

                        // Filled from the end object: its subnet, the object that becomes the
                        // wire's end, and its port if it has one.
                        SchSubNet otherSub = null;
                        SchTie otherEnd = null;
                        SchPort otherPort = null;

                        if (_endObj is SchPin)
                        {
                            var pin = _endObj as SchPin;
                            _wire.SetEnd(pin);

                            // The last segment is re-routed into the pin itself: the old final
                            // corner is replaced by a path from the second-to-last corner to the
                            // exact pin location. If no path is found the corners already routed
                            // to the pin are kept.
                            if (_wire.Count > 1)
                            {
                                _cornerCount = _wire.Count;
                                _router.MapObject(_wire, true);
                                Poly pv =
                                    _router.FindPath(_wire.GetCornerLoc(_cornerCount - 2),
                                                     pin.WorldLocation, new List<SchWire>());
                                if (!ReferenceEquals(pv, null))
                                {
                                    _wire.Corners.Remove(_cornerCount - 1);
                                    _wire.Corners.Add(pv);
                                }
                                _router.MapObject(_wire, false);
                            }

                            // For a pin end, the pin's own port is used first, then the port of
                            // its subnet.
                            otherEnd = pin;
                            otherSub = pin.SubNet;
                            if (pin.IsPort())
                                otherPort = pin.GetPort();
                            else if (otherSub != null && otherSub.Port != null)
                                otherPort = otherSub.Port;
                        }
                        else if (_endObj is SchTie)
                        {
                            otherEnd = _endObj as SchTie;
                            _wire.SetEnd(otherEnd);

                            otherSub = otherEnd.SubNet;
                            if (otherEnd.IsPort())
                                otherPort = otherEnd.GetPort();
                            else if (otherSub != null && otherSub.Port != null)
                                otherPort = otherSub.Port;
                        }
                        else if (_endObj is SchWire)
                        {
                            // A wire end is split by a new tie at the gridded cursor; that tie
                            // becomes the wire's end and is added to the page.
                            SchWire wire = _endObj as SchWire;
                            otherSub = wire.SubNet;
                            if (otherSub != null && otherSub.Port != null)
                                otherPort = otherSub.Port;

                            var tie = new SchTie { Location = _selTool.View.CurrentGriddedLoc, };
                            otherEnd = tie;
                            WireUtil.SplitWire(_selTool.Controller.Schematic.ActivePage, wire, otherEnd);
                            _wire.SetEnd(otherEnd);
                            _selTool.Controller.Schematic.ActivePage.AddChild(otherEnd);
                        }

                        // A wire joining two ports is refused with an exception, which leaves the
                        // undo frame open.
                        if (_startPort != null && otherPort != null)
                            throw new Exception("Port on both ends.");


                        SchSubNet sub;
                        // Only the end has a subnet: that subnet is reused. Neither has one: a new
                        // subnet is added to the page, and if its name is empty it is named from
                        // the 1-based page position and its Uid. Example: the active page is
                        // second in Pages, so idx is 1 and the name is "N_2_" followed by the Uid.
                        if (_startSub == null)
                        {
                            if (otherSub == null)
                            {
                                sub = new SchSubNet();
                                if (sub.Name.Length == 0)
                                {
                                    List<SchPage> pageList = _selTool.Controller.Schematic.Pages.ToList();
                                    int idx = pageList.IndexOf(_selTool.Controller.Schematic.ActivePage);
                                    sub.Name = "N_" + (idx + 1) + "_" + sub.Uid;
                                }

                                _selTool.Controller.Schematic.ActivePage.AddChild(sub);
                            }
                            else
                                sub = otherSub;
                        }
                        else
                        {
                            // Both ends have subnets: every tie of the end's subnet moves to the
                            // start's subnet, and the end's subnet is removed from the page. The
                            // loop always reads `TieList[0]`, so it ends only when `SetSubNet`
                            // takes each tie out of `otherSub`.
                            if (otherSub != null)
                            {
                                while (otherSub.TieCount > 0)
                                    otherSub.TieList[0].SetSubNet(_startSub);
                                _selTool.Controller.Schematic.ActivePage.RemoveChild(otherSub);
                            }

                            sub = _startSub;
                        }

                        // The start's port takes priority; the end's port is used only when the
                        // start has none.
                        if (_startPort != null)
                            sub.Port = _startPort;
                        else if (otherPort != null)
                            sub.Port = otherPort;

                        // The start pin or tie is reassigned only if it is not already in the
                        // merged subnet; a split tie always receives it.
                        if (_startPin != null)
                        {
                            if (_startPin.SubNet != sub)
                                _startPin.SetSubNet(sub);
                        }
                        else if (_startTie != null)
                        {
                            if (_startTie.SubNet != sub)
                                _startTie.SetSubNet(sub);
                        }
                        else if (_tie != null)
                            _tie.SetSubNet(sub);

                        // The end object joins the subnet last, and then the subnet is rebuilt
                        // from the active page.
                        otherEnd.SetSubNet(sub);
                        sub.ReconstructSubNet(_selTool.Controller.Schematic.ActivePage);

                        // Records the undo frame, turns the view settings back, checks the select
                        // command and returns to the select tool.
                        CurrentController.CloseUndoFrame(true);
                        _selTool.View.DraggingAllowed = true;
                        _selTool.View.OnlyGridMoves = false;
                        Mapper.SetChecked("SchSelect", true);
                        _selTool.View.SetToolCursor("", Rm.GetString("SchSelect"));
                        Dispatcher.PopTool();
                    }
                    return true;

                default:
                    return _selTool.HandleMessage(msg);
            }
            return true;
        }
    }
}
