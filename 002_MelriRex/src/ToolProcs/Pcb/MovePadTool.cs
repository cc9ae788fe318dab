/*
 * Moves an existing pad, or places new pads one after another when constructed without one. Pad
 * size, drill, rotation, shape and layer are kept in static fields shared by all instances. They
 * are refreshed from every pad the tool touches and used as defaults for the next new pad. Moving
 * an existing pad runs inside an undo frame opened in the constructor and closed or cancelled in
 * EndTool. Each new pad is added in its own short frame on Click, and the pad still floating at
 * the cursor when the tool ends is deleted.
 */
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Pcb
{
    public class MovePadTool : IHandleMessages
    {
        private SelectToolBase _selTool;
        private Pad _pad;
        private bool _fromDrag;

        /// <summary>
        /// Static, so these defaults outlive the tool instance; the starting size is 0.055 inch
        /// converted to internal units, and the starting drill is zero.
        /// </summary>
        private static int _lastWidth = Geom.Geom.InchToUnit(0.055);
        private static int _lastHeight = Geom.Geom.InchToUnit(0.055);
        private static int _lastDrill = Geom.Geom.InchToUnit(0);
        private static Layer _lastLayer = Layer.Top;
        private static double _lastRot = 0;
        private static bool _lastIsRound = true;
        /// <summary>
        /// Starting name for new pads; CreateNewPad steps it until no object uses that name.
        /// </summary>
        private static string _lastPadName = "_PAD1";
        /// <summary>
        /// True when the tool places new pads, which changes what Click and EndTool do.
        /// </summary>
        private bool _bAddingNew;
        /// <summary>
        /// Position before the move, compared in EndTool to decide whether a cancel has to roll
        /// back.
        /// </summary>
        private Pnt _startLocation;

        public MovePadTool(SelectToolBase selTool, Pad pad, bool fromBeginDrag = false)
        {
            _selTool = selTool;
            // A null pad selects adding mode. No undo frame is opened here because each placed pad
            // gets its own frame on Click.
            if (pad == null)
            {
                _bAddingNew = true;
                _pad = CreateNewPad();
            }
            else
            {
                CurrentController.OpenUndoFrame("Move Pad " + pad.Name);
                _pad = pad;
                // Settings are remembered at once so a later new pad copies this pad.
                _startLocation = _pad.Location;
                RememberPadSettings(pad);                
                _bAddingNew = false;
                _pad.Selected = true;
            }
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;

            _fromDrag = fromBeginDrag;
            // EndTool clears the dragging and selection state set here.
            _selTool.doc.SetDraggingAndSelected(_pad);
            _selTool._view.SetToolCursor("PadCursor", Rm.GetString("MovePadTool_MovePad"));
        }

        /// <summary>
        /// track so it can default next time.
        /// </summary>
        /// <param name="pad"></param>
        private void RememberPadSettings(Pad pad)
        {
            _lastWidth = pad.Width;
            _lastHeight = pad.Height;
            _lastDrill = pad.Drill;
            _lastRot = pad.Rotation;
            _lastIsRound = pad.IsRound;
            _lastLayer = pad.Layer;
        }

        /// <summary>
        /// create a pad and assign it default properties for width, height, etc.
        /// </summary>
        /// <returns></returns>
        private Pad CreateNewPad()
        {
            Pad pad = new Pad();

            string padName = _lastPadName;
            while (true)
            {
                // The loop stops at the first name that no child of the root object uses; StepName
                // with arguments 0 and 1 gives the next candidate.
                if (_selTool.doc.RootObj.FindChild(padName) == null)
                {
                    break;
                }
                padName = StringUtils.StepName(padName,0,1);
            }
            pad.Name = padName;
            // Storing the found name makes the next search start from it.
            _lastPadName = padName;

            pad.Width = _lastWidth;
            pad.Height = _lastHeight;
            pad.Drill = _lastDrill;
            // Only undrilled pads get a layer here; drilled pads keep whatever layer Pad starts
            // with.
            if (pad.Drill == 0)
            {
                pad.Layer = _lastLayer;
            }
            pad.Rotation = _lastRot;
            pad.IsRound = _lastIsRound;
            pad.Location = _selTool._view.CurrentGriddedLoc;
            // The pad is not added to the document here; it only floats with the cursor until
            // Click adds it.
            pad.Dragging = true;
            return pad;
        }

        private void EndTool(bool recordChange = true)
        {
            _pad.Dragging = false;
            _selTool.doc.ClearDraggingAndSelected();
            // In adding mode the pad still at the cursor was never added, so it is deleted.
            if (_bAddingNew)
            {
                _pad.Delete();
            }
            else
            {
                // A cancel rolls the frame back only if the pad actually moved. If it did not
                // move, or the change is recorded, the frame is closed.
                if (!recordChange && _startLocation !=  _pad.Location)
                {
                    CurrentController.CancelFrame(true);
                }
                else
                {
                    CurrentController.CloseUndoFrame(true);
                }
                _pad.Selected = false;
            }
            // Runs in both modes, so edits to the last pad become the next defaults.
            RememberPadSettings(_pad);

            Mapper.SetChecked("PcbSelect", true);
            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            var doc = CurrentController as PcbController;
            // Copper pours are refreshed after the pad change.
            doc.PcbBoard.RefreshCopperPours();
            Dispatcher.PopTool();
            _selTool._view.SetToolCursor("", Rm.GetString("MovePadTool_Select"));
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(false);
                    return true;

                case "ContextMenu":
                {
                    var doc = CurrentController;
                    WpfPopupMenu popup = new WpfPopupMenu(Rm.GetString("MovePadTool_MovePadTool"));
                    popup.AddTextItem("Cancel", "Cancel", "Esc");
                    popup.AddSeparator();
                    // Entry ids match the cases below, so choosing or editing one arrives here as
                    // that message.
                    popup.AddCheckboxItem("PadIsRound", Rm.GetString("MovePadTool_RoundPad"), _pad.IsRound);
                    // The backside choice is offered only for undrilled pads, the same condition
                    // CreateNewPad uses when it assigns a layer.
                    if (_pad.Drill == 0)
                    {
                        popup.AddCheckboxItem("BacksidePad", Rm.GetString("MovePadTool_Backside"), _pad.Layer == Layer.Bot);
                    }
                    popup.AddEditItem("PadWidth", Rm.GetString("MovePadTool_Width"), Geom.UnitFuncs.ToString(_pad.Width, doc.CurrentUnits));
                    popup.AddEditItem("PadHeight", Rm.GetString("MovePadTool_Height"), Geom.UnitFuncs.ToString(_pad.Height, doc.CurrentUnits));
                    popup.AddEditItem("PadDrill", Rm.GetString("MovePadTool_Drill"), Geom.UnitFuncs.ToString(_pad.Drill, doc.CurrentUnits));
                    popup.AddEditItem("PadRotation", Rm.GetString("MovePadTool_Rotation"), Geom.Geom.AngleToString(_pad.Rotation));
                    popup.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    return true;
                }

                case "BacksidePad":
                    if ((msg.Flags & MsgFlags.Checked) != 0)
                    {
                        _pad.Layer = Layer.Bot;
                    }
                    else
                    {
                        _pad.Layer = Layer.Top;
                    }
                    return true;

                case "PadRotation":
                    if (msg.ControlValue.Length > 0)
                    {
                        // StringToAngle may throw on bad input; the catch reports the error and
                        // keeps the old rotation.
                        try
                        {
                            double rot = Geom.Geom.StringToAngle(msg.ControlValue);
                            _pad.Rotation = rot;
                        }
                        catch
                        {
                            ErrorMessage(Rm.GetString("MovePadTool_BadRotation"));
                        }
                    }
                    return true;

                case "PadIsRound":
                    // Both flags are tested, so a message with neither flag leaves the shape
                    // unchanged.
                    if ((msg.Flags & MsgFlags.Checked) != 0)
                    {
                        _pad.IsRound = true;
                    }
                    else if ((msg.Flags & MsgFlags.Unchecked) != 0)
                    {
                        _pad.IsRound = false;
                    }
                    return true;

                case "PadWidth":
                    if (msg.ControlValue.Length > 0)
                    {
                        var doc = CurrentController;
                        int newValue = (ParseUnitString(msg.ControlValue, doc.CurrentUnits));
                        // Only BadValue is rejected; zero is accepted as a width.
                        if (newValue == Geom.UnitFuncs.BadValue)
                        {
                            ErrorMessage(Rm.GetString("MovePadTool_BadWidth"));
                        }
                        else
                        {
                            _pad.Width = newValue;
                        }
                    }
                    return true;

                case "PadHeight":
                    if (msg.ControlValue.Length > 0)
                    {
                        var doc = CurrentController;
                        int newValue = (ParseUnitString(msg.ControlValue, doc.CurrentUnits));
                        if (newValue == Geom.UnitFuncs.BadValue)
                        {
                            ErrorMessage(Rm.GetString("MovePadTool_BadHeight"));
                        }
                        else
                        {
                            _pad.Height = newValue;
                        }
                    }
                    return true;

                case "PadDrill":
                    if (msg.ControlValue.Length > 0)
                    {
                        var doc = CurrentController;
                        int newValue = ParseUnitString(msg.ControlValue, doc.CurrentUnits);
                        if (newValue == Geom.UnitFuncs.BadValue)
                        {
                            ErrorMessage(Rm.GetString("MovePadTool_BadDrill"));
                        }
                        else
                        {
                            // A drill of zero is accepted.
                            _pad.Drill = newValue;
                        }
                    }
                    return true;

                case "MouseMove":
                case "Drag":
                    // The pad follows the grid-snapped cursor for both plain moves and drags.
                    _pad.MoveTo(_selTool._view.CurrentGriddedLoc, true);
                    return true;

                case "Click":
                    // In adding mode a click drops the pad inside its own Add Pad frame and
                    // creates the next pad at once, so the tool keeps placing pads until it is
                    // cancelled.
                    if (_bAddingNew)
                    {
                        _pad.Dragging = false;
                        CurrentController.OpenUndoFrame("Add Pad");
                        var doc = CurrentController as CommonController;
                        doc.RootObj.AddChild(_pad);
                        CurrentController.CloseUndoFrame(true);
                        RememberPadSettings(_pad);
                        _pad.Selected = false;
                        _pad = CreateNewPad();
                        _selTool.doc.SetDraggingAndSelected(_pad);
                    }
                    else
                    {
                        // A click while moving an existing pad commits the move and closes the
                        // frame.
                        EndTool();
                    }
                    return true;

                case "EndDrag":
                    EndTool();
                    return true;

                // Can_ queries are answered here instead of being forwarded to the select tool.
                case "Can_PcbSelect":
                    return true;

                case "Can_MovePadTool":
                    return false;

                case "PcbSelect":
                    // Switching to select counts as a cancel and rolls back an unrecorded move.
                    EndTool(false);
                    return true;

                case "Delete":
                case "EditDelete":
                    // Delete also ends the tool without recording; it does not delete an existing
                    // pad being moved.
                    EndTool(false);
                    return true;

                default:
                    // Other messages go to the select tool.
                    return _selTool.HandleMessage(msg);
            }
        }
    }
}
