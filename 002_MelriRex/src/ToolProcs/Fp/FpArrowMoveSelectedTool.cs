using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using MelriRex.Controllers;
using MelriRex.Widgets;
using Framework;
using Framework.CadObject;
using Geom;

namespace MelriRex.ToolProcs.Fp
{
    /// <summary>
    /// This tool will track keyboard arrow presses and move the currently selected objects accordingly.  
    /// </summary>
    public class FpArrowMoveSelectedTool : PartWizCommon, IHandleMessages
    {
        /// <summary>
        /// The objects move only by whole grid steps; an undo frame stays open from construction
        /// until EndTool.
        /// </summary>
        PartEditorController _doc;
        PartWizView _view;
        List<DbBase> _objList;
        Pnt _lastPnt;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="prevTool">The tool to receive processing if this one outs.</param>
        /// <param name="doc">The active FP document.</param>
        /// <param name="view">The active FP view.</param>
        /// <param name="objList">List of objects to move around the screen.</param>
        public FpArrowMoveSelectedTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, List<DbBase> objList)
        {
            _prevTool = prevTool;
            _doc = doc;
            _view = view;
            _objList = objList;
            // Kept current, but the arrow moves work from WorkingGrid and never read it.
            _lastPnt = _view.GriddedCursorPos;

            _view.OnlyGridMoves = true;
            for (int n = 0; n < _objList.Count; n++)
            {
                // Marks the objects as being moved; EndTool clears the flag.
                _objList[n].Dragging = true;
            }
            // Every arrow press until the key is released goes into this one undo frame, so one
            // undo reverts the whole run.
            _doc.OpenUndoFrame("Move selected objects");
        }
        /// <summary>
        /// Move the given object by the given displacement.  Handles different object types.
        /// </summary>
        /// <param name="obj">The object to move.</param>
        /// <param name="delta">The displacement vector.</param>
        void MoveObject(DbBase obj, Pnt delta)
        {
            switch (obj.ClassId)
            {
                case DbClassId.PcbPad:
                    Pad pad = obj as Pad;
                    pad.Location += delta;
                    break;
                case DbClassId.PcbText:
                    PcbText text = obj as PcbText;
                    text.Location += delta;
                    break;
                case DbClassId.PcbPoly:
                    PcbPoly poly = obj as PcbPoly;
                    // The corners are translated on a copy and assigned back, so the LocalCorners
                    // setter sees the change.
                    var pts = new Poly(poly.LocalCorners);
                    pts.Translate(delta);
                    poly.LocalCorners = pts;
                    break;
            }
        }

        /// <summary>
        /// End the tool.
        /// </summary>
        /// <param name="recordChange"> Keep or dump the changes just made.</param>
        void EndTool(bool recordChange = true)
        {
            // true keeps the moves as one undo step; false discards them.
            CadFramework.CurrentController.CloseUndoFrame(recordChange);
            CadFramework.Mapper.SetChecked("FpSelect", true);
            _view.OnlyGridMoves = false;
            for (int n = 0; n < _objList.Count; n++)
            {
                _objList[n].Dragging = false;
            }
            _view.SetToolCursor("", CadFramework.Rm.GetString("FpMoveSelectedTool_Select"));
            Dispatcher.PopTool();
        }

        /// <summary>
        /// Handle arrow key down a maybe shifter.
        /// </summary>
        /// <param name="msg">The generic message.</param>
        /// <returns></returns>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Left":
                case "Right":
                case "Up":
                case "Down":
                    {
                        Pnt delta = null;
                        // Only Shift alone counts; with Shift+Ctrl the step stays at one grid
                        // unit.
                        bool shifter = Keyboard.Modifiers == ModifierKeys.Shift;

                        switch (msg.Message)
                        {
                            case "Left":
                                // Shift moves 10 grid steps; with a WorkingGrid of 25 units that
                                // is 250 units instead of 25.
                                delta = new Pnt(-(shifter ? 10 : 1) * _view.WorkingGrid, 0); // moving... <--LEFT-- >...
                                break;
                            case "Right":
                                delta = new Pnt((shifter ? 10 : 1) * _view.WorkingGrid, 0); // moving... >--RIGHT-->...
                                break;
                            case "Up":
                                // Up adds to y, so y grows upward here.
                                delta = new Pnt(0, (shifter ? 10 : 1) * _view.WorkingGrid); // moving... ^--UP-->...
                                break;
                            case "Down":
                                delta = new Pnt(0, -(shifter ? 10 : 1) * _view.WorkingGrid); // moving... <--DOWN--v...
                                break;
                        }
                        for (int n = 0; n < _objList.Count; n++)
                        {
                            MoveObject(_objList[n], delta);
                        }
                        _lastPnt = _view.GriddedCursorPos;
                        return true;
                    }
                case "KeyUp":
                    {
                        KeyEventArgs e = msg.Extra as KeyEventArgs;
                        // Any arrow release ends the tool; other key releases are swallowed and
                        // the tool stays.
                        if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
                        {
                            EndTool(true);
                        }
                        return true;
                    }
                case "Cancel":
                    {
                        EndTool(false);
                        return true;
                    }
                default:
                    if (!HandleMessage(_doc, _view, msg)) // stuff that doesn't depend on the particular type of tool.
                    {
                        // Messages neither handled here nor in the shared handler go to the tool
                        // below on the stack.
                        return _prevTool.HandleMessage(msg); // punt to previous tool in stack.
                    }
                    return true;
            }
        }
    }
}
