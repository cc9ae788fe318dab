/*
 * Drags the selected schematic objects by gridded mouse movement and auto-wires after each step.
 * The constructor drops sections whose parent is also selected, marks the rest as dragging, opens
 * an undo frame and builds a `SchMoveUtil` for the active page. Each Drag or MouseMove moves by
 * the gridded distance since the previous event. AutoWireComplete and refused moves update the
 * cursor and `_badLoc`. Click or EndDrag waits for auto-wiring and then either reports an error or
 * commits. Cancel cancels the undo frame.
 */
using System;
using System.Collections.Generic;
using Geom;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Router;

namespace MelriRex.ToolProcs.Sch
{
    public class MoveSelectedTool : IHandleMessages
    {
        private SchSelectTool _selTool;
        private List<DbBase> _objList;
        private Pnt _lastPnt;
        private SchMoveUtil _moveUtil;
        private bool _badLoc;

        public MoveSelectedTool(SchSelectTool selTool, List<DbBase> objList)
        {
            _selTool = selTool;
            _objList = objList;
            _lastPnt = _selTool.View.CurrentGriddedLoc;
            _badLoc = false; 

            // Remove child sections if their parents are also being
            // moved.
            for (int i = _objList.Count - 1; i >= 0; i--)
            {
                DbBase obj = _objList[i];
                if (obj.Parent is SchSection && _objList.Contains(obj.Parent))
                {
                    obj.DraggingAndSelected = false;
                    _objList.RemoveAt(i);
                }
            }

            for (var i = 0; i < _objList.Count; i++)
                _objList[i].Dragging = true;

            CurrentController.OpenUndoFrame("Move selected objects");
            _moveUtil = new SchMoveUtil(_selTool.Controller.Schematic.ActivePage, _objList);
            _selTool.View.SetToolCursor("MoveCursor", Rm.GetString("MoveSelectedTool_MoveObjects"));
        }

        /// <summary>
        /// Both paths finalise the wiring first. A cancel then calls `CancelFrame`, while a commit
        /// closes and records the undo frame.
        /// </summary>
        private void EndTool(bool recordChange = true)
        {
            _selTool.Controller.ClearDraggingAndSelected();
            if (!recordChange)
            {
                _moveUtil.FinalizeWiring();
                CurrentController.CancelFrame(true);
            }
            else
            {
                _moveUtil.FinalizeWiring();
                CurrentController.CloseUndoFrame(true);
            }
            Mapper.SetChecked("SchSelect", true);
            _selTool.View.OnlyGridMoves = false;
            Dispatcher.PopTool();
            _selTool.View.SetToolCursor("", Rm.GetString("SchSelect"));
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "AutoWireComplete":
                    if (!_moveUtil.IsWireSolutionValid())
                    {
                        _selTool.View.SetToolCursor("MoveSectionErrCursor",
                                                Rm.GetString("MoveSelectedTool_PartCannotBePlacedHere"));
                        _badLoc = true;
                    }
                    else
                    {
                        _selTool.View.SetToolCursor("MoveSectionCursor",
                                                Rm.GetString("MoveSelectedTool_MovePart"));
                        _badLoc = false;
                    }
                        break;
                    
                case "Drag":
                case "MouseMove":
                    {
                        // Example: `_lastPnt` is (10,20) and the gridded cursor is (15,20), so the
                        // delta is (5,0). `_lastPnt` is updated even when the move is refused, so
                        // the next delta is measured from the cursor, not from the last valid
                        // position.
                        Pnt delta = _selTool.View.CurrentGriddedLoc - _lastPnt;

                        // Objects are unmapped before moving. A refused move remaps only the
                        // unselected objects; a successful move remaps all of them and starts
                        // auto-wiring.
                        _moveUtil.Unmap();
                        if (!_moveUtil.Move(delta))
                        {
                            _selTool.View.SetToolCursor("MoveSectionErrCursor",
                                                    Rm.GetString("MoveSelectedTool_PartCannotBePlacedHere"));
                            _badLoc = true;
                            _moveUtil.MapUnselected();
                        }
                        else
                        {
                            _moveUtil.Map();
                            _moveUtil.AutoWire();
                        }

                        _lastPnt = _selTool.View.CurrentGriddedLoc;
                        break;
                    }

                case "EndDrag":
                case "Click":
                    {
                        // At a bad location an error is shown and the tool stays active, so the
                        // user can keep moving or cancel.
                        _moveUtil.WaitOnAutoWire();
                        if (_badLoc)
                            CadFramework.ErrorMessage(Rm.GetString("MoveSelectedTool_PartCannotBePlacedHere"));
                        else
                            EndTool();
                        break;
                    }

                case "Can_EditDelete":
                case "Delete":
                case "EditDelete":
                    // Can_EditDelete answers false here; Delete and EditDelete are swallowed
                    // during the move.
                    if (msg.Message == "Can_EditDelete")
                        return false;
                    break;

                case "Cancel":
                    EndTool(false);
                    break;

                default:
                    // Unlike the other move tools, unhandled messages are not forwarded to the
                    // select tool.
                    return false;
            }
            return true;
        }
    }
}
