using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MelriRex.Controllers;
using MelriRex.Widgets;
using Framework;
using Framework.CadObject;
using Geom;

namespace MelriRex.ToolProcs.Fp
{
    /// <summary>
    /// Process attached to a mouse button while in FP move selected tool mode.
    /// This drags a selection of objects with it.  On release the state reverts to Fp selection mode.
    /// </summary>
    public class FpMoveSelectedTool : PartWizCommon, IHandleMessages
    {
        /// <summary>
        /// Drags the selection while the button is held; the undo frame opened here closes in
        /// EndTool.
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
        /// <param name="objList">List of objects to drag around the screen.</param>
        public FpMoveSelectedTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, List<DbBase> objList) {
            _prevTool = prevTool;
            _doc = doc;
            _view = view;
            _objList = objList;
            // Starting point for the first Drag delta.
            _lastPnt = _view.GriddedCursorPos;

            // Cursor positions snap to the grid, so each delta is a whole number of grid steps.
            _view.OnlyGridMoves = true;
            for (int n = 0; n < _objList.Count; n++) {
                _objList[n].Dragging = true;
            }
            _doc.OpenUndoFrame("Move selected objects");
            _view.SetToolCursor("MoveCursor", CadFramework.Rm.GetString("FpMoveSelectedTool_MoveObjects"));
        }

        /// <summary>
        /// Move the given object by the given displacement.  Handles different object types.
        /// </summary>
        /// <param name="obj">The object to move.</param>
        /// <param name="delta">The displacement vector.</param>
        void MoveObject(DbBase obj, Pnt delta) {
            switch (obj.ClassId) {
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
        void EndTool(bool recordChange=true)
        {
            CadFramework.CurrentController.CloseUndoFrame(recordChange);
            CadFramework.Mapper.SetChecked("FpSelect", true);
            _view.OnlyGridMoves = false;
            // Unlike the arrow tool, this clears both the dragging flags and the selection when
            // the move ends.
            _doc.ClearDraggingAndSelected();
            _view.SetToolCursor("", CadFramework.Rm.GetString("FpMoveSelectedTool_Select"));

            Dispatcher.PopTool();
        }

        /// <summary>
        /// Handle generic messages.
        /// </summary>
        /// <param name="msg">The generic message.</param>
        /// <returns></returns>
        public bool HandleMessage(CadMsg msg) {

            switch (msg.Message) {
                case "Drag":
                    {
                        // Delta since the last Drag, not since the start; from (100,0) to (150,25)
                        // it is (50,25).
                        Pnt delta = _view.GriddedCursorPos - _lastPnt;
                        for (int n = 0; n < _objList.Count; n++) {
                            MoveObject(_objList[n], delta);
                        }
                        // Updated after each move so the next delta does not repeat this one.
                        _lastPnt = _view.GriddedCursorPos;
                        return true;
                    }
                case "ContextMenu":
                    {
                        WpfPopupMenu menu = new WpfPopupMenu(
                            CadFramework.Rm.GetString("FpMoveSelectedTool_MoveObjects"));
                        // Sends "Cancel", which ends the tool and discards the moves.
                        menu.AddTextItem("Cancel", "Cancel", "Esc");
                        menu.AddSeparator();

                        menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                        return true;
                    }
                case "EndDrag":
                    {
                        // Releasing the button keeps the move as one undo step.
                        EndTool(true);
                        return true;
                    }
                case "Cancel": {
                        EndTool(false);
                        return true;
                    }
                default:
                    if (!HandleMessage(_doc, _view, msg))  { // stuff that doesn't depend on the particular type of tool.
                        return _prevTool.HandleMessage(msg); // punt to previous tool in stack.
                    }
                    return true;
            }
        }
    }
}
