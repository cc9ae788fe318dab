/*
 * Edits the properties of an existing route without rerouting it. The constructor opens an undo
 * frame and sets up the view, and the context menu edits the net name, net width, net spacing and
 * one segment's width. Cancel or Click closes the frame through EndTool. Closing the context menu
 * and deleting the object both send Cancel, and messages not handled here fall through to the
 * SelectTool.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Geom;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using MelriRex.Controllers;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Pcb
{
    internal class RoutePropTool : IHandleMessages
    {
        /// <summary>
        /// Corner whose outgoing segment the segment-width edit changes; the menu offers that edit
        /// only when this index lies inside the route.
        /// </summary>
        private readonly int _crnIdx;
        private readonly PcbController _pcbDoc;
        private readonly Route _route;
        private readonly SelectTool _selTool;
        private readonly int _spacing;
        /// <summary>
        /// Starts at the board's default trace width and follows accepted width edits; the menu
        /// shows it when the net has no width.
        /// </summary>
        private int _width;

        public RoutePropTool(SelectTool selTool, Route track, int crnIdx)
        {
            _selTool = selTool;
            if (_selTool.doc is PcbController)
                _pcbDoc = _selTool.doc as PcbController;

            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.PerformInteractiveDRC = true;
            _selTool.doc.SetHoveredObject(null);

            _route = track;

            // Both fields are still zero at this point, so both take the board defaults, and a
            // missing default gives 0.
            if (_width == 0)
                _width = ((int?) _pcbDoc.PcbBoard[SysPropId.PcbDefaultTraceWidth]).GetValueOrDefault();
            if (_spacing == 0)
                _spacing = ((int?) _pcbDoc.PcbBoard[SysPropId.PcbDefaultSpacing]).GetValueOrDefault();

            _crnIdx = crnIdx;

            _selTool.doc.SetDraggingAndSelected(_route);
            // Closed by EndTool, so all property edits undo together.
            CurrentController.OpenUndoFrame("Route wire prop");
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                // A click ends the tool just like Cancel.
                case "Click":
                    EndTool();

                    return true;

                case "DelObj":
                    // The deletion runs inside this tool's undo frame, and the Cancel sent
                    // afterwards is the message this tool handles by ending.
                    EditCommands.PerformDelete();
                    Mapper.SendMessage("Cancel", null);
                    return true;

                case "ContextMenu":
                {
                    var popup = new WpfPopupMenu(Rm.GetString("RouteConnTool_RouteTool"));
                    popup.AddTextItem("Cancel", "Cancel", "Esc");
                    popup.AddSeparator();
                    // Delete is offered only when the route is not completely unrouted.
                    if (!_route.IsCompletelyUnrouted())
                    {
                        popup.AddTextItem("DelObj", Rm.GetString("SelectTool_DeleteObj"), "");
                        popup.AddSeparator();
                    }
                    popup.AddEditItem("ChangeNetName", Rm.GetString("RouteConnTool_NetName"), _route.Net.Name);
                    popup.AddEditItem("ChangeNetWidth", Rm.GetString("RouteConnTool_NetWidth"), UnitFuncs.ToString(_route.Net.Width == 0 ? _width : _route.Net.Width, CurrentController.CurrentUnits));
                    popup.AddEditItem("ChangeNetSpacing", Rm.GetString("RouteConnTool_NetSpacing"), UnitFuncs.ToString(_route.Net.Spacing == 0 ? _spacing : _route.Net.Spacing, CurrentController.CurrentUnits));
                    popup.AddSeparator();
                    // The segment-width field appears only for a corner index inside the route.
                    if (_crnIdx >= 0 && _crnIdx < _route.Count)
                    {
                        popup.AddEditItem("ChangeSegmentWidth", Rm.GetString("RouteConnTool_SegmentWidth"), UnitFuncs.ToString(_route.GetCornerWidth(_crnIdx), CurrentController.CurrentUnits));
                    }
                    // When the menu closes it sends Cancel, so the tool ends with it.
                    popup.ContextMenu.Closed += (_, __) => { Mapper.SendMessage("Cancel", null); };
                    popup.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;
                }

                case "ChangeNetName":
                {
                    var newName = msg.ControlValue.Trim();
                    newName = newName.ToUpper();
                    var nextGroup = _pcbDoc.PcbBoard.FindChild(newName);
                    if (nextGroup != null && !ReferenceEquals(nextGroup, _route.Net))
                        ErrorMessage(Rm.GetString("RouteConnTool_BadNetName"));
                    else
                    {
                        _route.Net.Name = newName;
                        // Only an accepted rename triggers RemapData.
                        _pcbDoc.RemapData();
                    }
                    return true;
                }
                case "ChangeNetWidth":
                    if (msg.ControlValue.Length > 0)
                    {
                        var width = UnitFuncs.Parse(msg.ControlValue, CurrentController.CurrentUnits);
                        // Empty input is ignored, and unparsable or zero widths are rejected; an
                        // accepted width also replaces _width.
                        if (width == UnitFuncs.BadValue || width == 0)
                            ErrorMessage(Rm.GetString("RouteConnTool_BadNetWidth"));
                        else
                        {
                            _route.Net.Width = width;
                            _route.Net.ConnectivityValid = false;
                            _width = width;
                        }
                    }
                    return true;

                case "ChangeNetSpacing":
                    if (msg.ControlValue.Length > 0)
                    {
                        var spacing = UnitFuncs.Parse(msg.ControlValue, CurrentController.CurrentUnits);
                        if (spacing == UnitFuncs.BadValue || spacing == 0)
                            ErrorMessage(Rm.GetString("RouteConnTool_BadNetSpacing"));
                        else
                            _route.Net.Spacing = spacing;
                    }
                    return true;

                case "ChangeSegmentWidth":
                    if (msg.ControlValue.Length > 0)
                    {
                        var width = UnitFuncs.Parse(msg.ControlValue, CurrentController.CurrentUnits);
                        if (width == UnitFuncs.BadValue || width == 0)
                            ErrorMessage(Rm.GetString("RouteConnTool_BadSegmentWidth"));
                        else
                        {
                            // The width goes to the segment leaving the picked corner itself.
                            _route.SetCornerWidth(_crnIdx, width);
                            _width = width;
                            _route.Net.ConnectivityValid = false;
                        }
                    }
                    return true;
            }
            return _selTool.HandleMessage(msg);
        }

        private void EndTool()
        {
            // Closes the constructor's undo frame, checks the PcbSelect command, resets the view
            // and DRC settings and pops this tool.
            CurrentController.CloseUndoFrame(true);
            Mapper.SetChecked("PcbSelect", true);

            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            _selTool.doc.PerformInteractiveDRC = false;
            Dispatcher.PopTool();

            _selTool.doc.ClearDraggingAndSelected();
            _selTool._view.SetToolCursor("", Rm.GetString("RouteConnTool_Select"));
        }
    }
}
