/*
 * Lets the user break an existing PCB track at a picked corner and route new corners from there,
 * one click per corner. The constructor duplicates the picked corner to make a floating corner
 * that MouseMove drags. Click commits that corner and creates the next floating corner. EndTool
 * removes the last floating corner, simplifies the track and closes the undo frame opened in the
 * constructor, so all edits of one session undo as a unit. _currentCrn indexes the floating
 * corner, and _layer holds the layer a corner gets when it is committed. Layer keys, menu edits
 * and fanout vias act on the corners around _currentCrn, and messages the tool does not handle go
 * to the select tool it was started from.
 */
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Pcb
{
    public class InsertTrackCornerTool : IHandleMessages
    {
        private SelectTool _selTool;
        private PcbController _pcbDoc;
        /// <summary>
        /// The track being edited; corners are inserted into it directly, so changes show while the
        /// tool runs.
        /// </summary>
        private Route _track;
        /// <summary>
        /// Index of the floating corner that follows the cursor; every insert or removal before it
        /// must keep this index in step.
        /// </summary>
        private int _currentCrn;
        /// <summary>
        /// Index of the first floating corner, used as the lower bound for Delete.
        /// </summary>
        private int _firstCrn;
        /// <summary>
        /// Layer to assign when a corner is committed, kept here because the floating corner itself
        /// sits on Layer.Rats.
        /// </summary>
        private Layer _layer;

        public InsertTrackCornerTool(SelectTool selTool, PickTicket ticket)
        {
            _selTool = selTool;
            _pcbDoc = selTool.doc as PcbController;
            // EndTool restores the view flags changed here; any new exit path must call EndTool or
            // the view stays in grid-only, no-drag mode.
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.PerformInteractiveDRC = true;
            _track = ticket.BestObject as Route;
            // The frame stays open for the whole session and is closed only in EndTool.
            CurrentController.OpenUndoFrame("Insert track corner");
            // For a reverse pick the track is reversed first, and the corner index is remapped
            // through Reverse's return so it still names the same physical corner.
            if (ticket.PickCode == PickCode.PickReverse)
            {
                ticket.BestCorner = _track.Reverse(ticket.BestCorner);
            }

            _selTool.doc.SetHoveredObject(null);
            _selTool.doc.SetDraggingAndSelected(_track);
            // Duplicates the picked corner right after itself; picking corner 2 puts a copy at 3,
            // which becomes the floating corner, and the old corner 3 shifts to 4.
            _track.InsertCorner(ticket.BestCorner+1, new Crn(_track.GetCorner(ticket.BestCorner)));
            _currentCrn = ticket.BestCorner + 1;            
            _firstCrn = _currentCrn;
            // The layer is read before it is overwritten with Layer.Rats, so the real layer is
            // kept for committed corners.
            _layer = _track.GetCornerLayer(_currentCrn);
            _track.SetCornerLayer(_currentCrn, Layer.Rats);

        }

        public void EndTool()
        {
            // The floating corner is removed before Reduce so the uncommitted cursor position
            // never becomes part of the track.
            _track.RemoveCorner(_currentCrn);

            // Reduce runs from corner 0 over the finished track.
            _track.Reduce(0,false);
            CurrentController.CloseUndoFrame(true);
            _track.Net.ConnectivityValid = false;
            Mapper.SetChecked("PcbSelect", true);
            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            _selTool.doc.PerformInteractiveDRC = false;
            // Pops this tool off the dispatcher so messages return to the select tool.
            Dispatcher.PopTool();
            _selTool.doc.ClearDraggingAndSelected();

           _selTool._view.SetToolCursor("", Rm.GetString("InsertTrackCrnTool_Select"));
        }

        public void ChangeLayer(Layer newLayer)
        {
            PcbController doc = _selTool.doc as PcbController;
            // Rejects layers between the board's last layer and Bot; with a layer count of 4,
            // anything above Top plus 4 but below Bot is ignored, so inner layers the board lacks
            // cannot be chosen.
            if (newLayer > (Layer)(byte)((int)doc.PcbBoard[SysPropId.PcbLayerCount] + (int)Layer.Top) && newLayer < Layer.Bot )
            {
                return;
            }
            // Layers beyond Bot are ignored as well.
            if (newLayer > Layer.Bot)
                return;
            // The layer goes on the corner before the floating one, the last committed corner, and
            // it also becomes the board's current layer.
            _track.SetCornerLayer(_currentCrn - 1, newLayer);
            _layer = newLayer;
            doc.PcbBoard[SysPropId.PcbCurrentLayer] = newLayer;
            _track.Net.ConnectivityValid = false;
        }

        public bool HandleMessage(CadMsg msg)
        {
            Pnt loc;
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool();
                    return true;

                case "MouseMove":
                    if (!_selTool._view.CtrlDown)
                    {
                        // Without Ctrl the floating corner snaps to a 45-degree direction from the
                        // previous corner, using the grid X size as the step.
                        loc = Pnt.AngleSnap(_track.GetCornerLoc(_currentCrn - 1), _selTool._view.CurrentLoc, 45.0, _selTool._view.GridSize.X);
                    }
                    else
                    {
                        // ctrl key down means no snap
                        loc = _selTool._view.CurrentLoc;
                        loc.SnapToGrid(_selTool._view.GridSize.X);
                    }
        
                    _track.SetCornerLoc(_currentCrn, loc);
                    return true;

                case "Click":
                    // When the floating corner is the track's last corner, a copy is inserted
                    // before it. EndTool then removes the copy at _currentCrn, so the clicked
                    // point stays as the new track end.
                    if (_currentCrn == _track.Count - 1)
                    {
                        _track.InsertCorner(_currentCrn, new Crn(_track.GetCorner(_currentCrn)));
                        EndTool();
                        return true;
                    }
                    // A click on the previous or next corner's location would make a zero-length
                    // segment, so the session ends and EndTool drops the floating corner.
                    if (_track.GetCornerLoc(_currentCrn) == _track.GetCornerLoc(_currentCrn - 1) || _track.GetCornerLoc(_currentCrn) == _track.GetCornerLoc(_currentCrn + 1))
                    {
                        EndTool();
                        return true;
                    }
                    double turningAngle = _track.TurningAngle(_currentCrn);
                    if (turningAngle != 180.0 && turningAngle != 0.0)
                    {
                        // Reduce may remove corners, so its return value replaces the index to
                        // keep _currentCrn on the clicked corner.
                        _currentCrn = _track.Reduce(_currentCrn,false);
                    }
                    // Commits the clicked corner: a copy after it becomes the new floating corner,
                    // and the clicked corner takes the remembered layer.
                    _track.InsertCorner(_currentCrn + 1, new Crn(_track.GetCorner(_currentCrn)));
                    _track.SetCornerLayer(_currentCrn, _layer);
                    _track.Net.ConnectivityValid = false;
                    _currentCrn++;

                    return true;

                case "ContextMenu":
                    // Item ids match message names handled in this switch, so choosing an entry
                    // comes back as that message. Edit items show current values in the current
                    // units.
                    WpfPopupMenu popup = new WpfPopupMenu(Rm.GetString("InsertTrackCrnTool_RouteTool"));
                    popup.AddTextItem("Cancel", "Cancel", "Esc");
                    popup.AddSeparator();
                    popup.AddTextItem("FanoutVia", Rm.GetString("InsertTrackCrnTool_FanoutViaHere"), "F");
                    popup.AddTextItem("NextLayer", Rm.GetString("InsertTrackCrnTool_NextLayer"), "N");
                    popup.AddEditItem("ChangeNetWidth", Rm.GetString("InsertTrackCrnTool_NetWidth"), Geom.UnitFuncs.ToString(_track.Net.Width, CurrentController.CurrentUnits));
                    popup.AddEditItem("ChangeNetSpacing", Rm.GetString("InsertTrackCrnTool_NetSpacing"), Geom.UnitFuncs.ToString(_track.Net.Spacing, CurrentController.CurrentUnits));
                    popup.AddSeparator();
                    popup.AddEditItem("ChangeSegmentWidth", Rm.GetString("InsertTrackCrnTool_SegmentWidth"), Geom.UnitFuncs.ToString(_track.GetCornerWidth(_currentCrn), CurrentController.CurrentUnits));
                    popup.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    return true;

                case "ChangeNetWidth":
                    // An empty edit field leaves the value as it was; input that cannot be parsed,
                    // or zero, shows an error and changes nothing.
                    if (msg.ControlValue.Length > 0)
                    {
                        int width = Geom.UnitFuncs.Parse(msg.ControlValue, CurrentController.CurrentUnits);
                        if (width == Geom.UnitFuncs.BadValue || width == 0)
                        {
                            ErrorMessage(Rm.GetString("InsertTrackCrnTool_BadNetWidth"));
                        }
                        else
                        {
                            _track.Net.Width = width;
                            _track.Net.ConnectivityValid = false;
                        }
                    }
                    return true;

                case "ChangeNetSpacing":
                    if (msg.ControlValue.Length > 0)
                    {
                        int spacing = Geom.UnitFuncs.Parse(msg.ControlValue, CurrentController.CurrentUnits);
                        if (spacing == Geom.UnitFuncs.BadValue || spacing == 0)
                        {
                            ErrorMessage(Rm.GetString("InsertTrackCrnTool_BadNetSpacing"));
                        }
                        else
                        {
                            // Unlike the width changes, a spacing change does not mark
                            // connectivity invalid.
                            _track.Net.Spacing = spacing;
                        }
                    }
                    return true;

                case "ChangeSegmentWidth":
                    if (msg.ControlValue.Length > 0)
                    {
                        int walkOut = Geom.UnitFuncs.Parse(msg.ControlValue, CurrentController.CurrentUnits);
                        if (walkOut == Geom.UnitFuncs.BadValue || walkOut == 0)
                        {
                            ErrorMessage(Rm.GetString("InsertTrackCrnTool_BadSegmentWidth"));
                        }
                        else
                        {
                            // Like layer changes, the width goes on the corner before the floating
                            // one.
                            _track.SetCornerWidth(_currentCrn - 1, walkOut);
                            _track.Net.ConnectivityValid = false;
                        }
                    }
                    return true;

                case "KeyDown":
                    // Key names follow WPF Key values, so D1 to D6 are the digit keys 1 to 6,
                    // which select inner layers.
                    switch (msg.ControlValue)
                    {
                        case "F":
                            FanoutVia();
                            return true;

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
                            ChangeLayer(Layer.In1);
                            return true;

                        case "D2":
                            ChangeLayer(Layer.In2);
                            return true;

                        case "D3":
                            ChangeLayer(Layer.In3);
                            return true;

                        case "D4":
                            ChangeLayer(Layer.In4);
                            return true;

                        case "D5":
                            ChangeLayer(Layer.In5);
                            return true;

                        case "D6":
                            ChangeLayer(Layer.In6);
                            return true;
                    }
                    // Other keys return false instead of going to the select tool.
                    return false;


                case "FanoutVia":
                    FanoutVia();
                    return true;

                case "Delete":
                case "EditDelete":
                    // Only removes corners added during this session. _firstCrn was the first
                    // floating corner, so the original track corners before it are kept.
                    if (_currentCrn > _firstCrn)
                    {
                        _track.RemoveCorner(_currentCrn);
                        _currentCrn--;
                        // The previous corner becomes the floating corner again and is put back on
                        // Layer.Rats, like the first one.
                        _track.SetCornerLayer(_currentCrn, Layer.Rats);
                    }
                    return true;

                case "NextLayer":
                    NextLayer();
                    return true;

                default:
                    // Any other message goes to the select tool's handler.
                    return _selTool.HandleMessage(msg);
            }
        }

        private void FanoutVia()
        {
            // Fixes the floating corner at its current location as a fanout via, then makes a copy
            // float after it. EndTool removes the copy and keeps the via corner.
            _track.SetCornerLayer(_currentCrn, Layer.Rats);
            _track.SetCornerFanoutVia(_currentCrn, true);
            _track.InsertCorner(_currentCrn + 1, new Crn(_track.GetCorner(_currentCrn)));
            _track.Net.ConnectivityValid = false;
            _currentCrn++;
            EndTool();
        }

        private void NextLayer()
        {
            PcbController doc = _selTool.doc as PcbController;
            int maxLayerIndex = (int)_pcbDoc.PcbBoard[SysPropId.PcbLayerCount];
            // penLayer works out to the layer count itself, for example 4 on a 4-layer board.
            int penLayer = 2 + (maxLayerIndex - 2);
            // Cycles Top to In1 (or to Bot on a two-layer board) and Bot to Top. Inner layers move
            // upward while their numeric value is below penLayer, and anything else goes to Bot.
            if ((Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] == Layer.Top)
            {
                if (maxLayerIndex == 2)
                {
                    _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Bot;
                }
                else
                {
                    _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.In1;
                }
            }
            else if ((Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] == Layer.Bot)
            {
                _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Top;
            }
            else if ((int)(Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] < penLayer)
            {
                _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = (Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] + 1;
            }
            else
            {
                _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Bot;
            }
            // As in ChangeLayer, the new layer is applied to the last committed corner and stored
            // in _layer for later commits.
            _track.SetCornerLayer(_currentCrn - 1, (Layer)doc.PcbBoard[SysPropId.PcbCurrentLayer]);
            _layer = (Layer)doc.PcbBoard[SysPropId.PcbCurrentLayer];
            _track.Net.ConnectivityValid = false;
        }
    }
}
