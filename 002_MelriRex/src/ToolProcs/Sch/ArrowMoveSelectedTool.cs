/*
 * Moves the selected schematic objects one grid step per arrow-key press, or ten grid steps with
 * Shift held. The move is committed when an arrow key is released. The constructor filters the
 * selection, marks the objects as dragging, opens an undo frame and builds a `SchMoveUtil` for the
 * active page. Each key press unmaps, moves, and then either remaps only the unselected objects
 * (move refused) or remaps and starts auto-wiring. AutoWireComplete and refused moves set
 * `_badLoc`. The undo frame is recorded only if `_badLoc` is clear when the tool ends.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Geom;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using CadCore;
using Router;

namespace MelriRex.ToolProcs.Sch
{
    public class ArrowMoveSelectedTool : IHandleMessages
    {
        private SchSelectTool _selTool;
        private List<DbBase> _objList;
        private Pnt _lastPnt;
        private SchMoveUtil _moveUtil;
        /// <summary>
        /// True when the last move was refused or the wiring that followed it was invalid; KeyUp
        /// then closes the undo frame without recording it.
        /// </summary>
        private bool _badLoc;

        public ArrowMoveSelectedTool(SchSelectTool selTool, List<DbBase> objList)
        {
            _selTool = selTool;
            _objList = CorrectSelectionList(objList);
            _selTool.Controller.Select(_objList);
            _lastPnt = _selTool.View.CurrentGriddedLoc;
            _badLoc = false; 

            for (var i = 0; i < _objList.Count; i++)
                _objList[i].Dragging = true;

            CurrentController.OpenUndoFrame("Arrow Move selected objects");
            _moveUtil = new SchMoveUtil(_selTool.Controller.Schematic.ActivePage, _objList);
        }

        // Leave out wires lacking an end and ties without wires.
        private List<DbBase> CorrectSelectionList(List<DbBase> objList)
        {
            // Wires missing either end and ties with no wires are dropped. The HashSet also
            // removes duplicates, so the order of the returned list is not guaranteed to match
            // `objList`.
            HashSet<DbBase> set = new HashSet<DbBase>();
            foreach (DbBase obj in objList)
            {
                if (obj is SchWire)
                {
                    SchWire wire = obj as SchWire;
                    if (ReferenceEquals(wire, null) ||
                        ReferenceEquals(wire.Start, null) ||
                        ReferenceEquals(wire.End, null))
                        continue;
                }
                if (obj is SchTie)
                {
                    SchTie tie = obj as SchTie;
                    if (tie.WireCount == 0)
                        continue;
                }
                set.Add(obj);
            }

            return new List<DbBase>(set);
        }

        /// <summary>
        /// Dragging and selection are cleared and the wiring is finalised before the undo frame
        /// closes. The filtered list is selected again afterwards.
        /// </summary>
        private void EndTool(bool recordChange = true)
        {
            _selTool.Controller.ClearDraggingAndSelected();
                _moveUtil.FinalizeWiring();
                CurrentController.CloseUndoFrame(recordChange);
            _selTool.Controller.Select(CorrectSelectionList(_objList));
            Mapper.SetChecked("SchSelect", true);
            _selTool.View.OnlyGridMoves = false;
            Dispatcher.PopTool();
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "AutoWireComplete":
                    if (!_moveUtil.IsWireSolutionValid())
                    {
                        _badLoc = true;
                        _moveUtil.MapUnselected();
                    }
                    else
                        _badLoc = false;
                    break;

                case "Left":
                case "Right":
                case "Up":
                case "Down":
                    Pnt delta = null;
                    // Only Shift alone gives the large step; for example, Shift with Ctrl gives
                    // single grid steps.
                    var moveBigger = Keyboard.Modifiers == ModifierKeys.Shift;
                    switch (msg.Message)
                    {
                        case "Left":
                            delta = new Pnt((moveBigger ? -10 : -1) * _selTool.View.GridSize.X, 0);
                            break;
                        case "Right":
                            delta = new Pnt((moveBigger ? 10 : 1) * _selTool.View.GridSize.X, 0);
                            break;
                        case "Up":
                            delta = new Pnt(0, (moveBigger ? 10 : 1) * _selTool.View.GridSize.Y);
                            break;
                        case "Down":
                            delta = new Pnt(0, (moveBigger ? -10 : -1) * _selTool.View.GridSize.Y);
                            break;
                    }

                    // A refused move marks the location as bad and remaps only the unselected
                    // objects. A successful move remaps and starts auto-wiring; the result is
                    // checked when AutoWireComplete arrives.
                    _moveUtil.Unmap();
                    if (!_moveUtil.Move(delta))
                    {
                        _badLoc = true;
                        _moveUtil.MapUnselected();
                    }
                    else
                    {
                        _moveUtil.Map();
                        _moveUtil.AutoWire();
                    }
                    break;

                case "KeyUp":
                    var args = msg.Extra as KeyEventArgs;
                    // Releasing an arrow key waits for any running auto-wire before ending.
                    // Releasing other keys is consumed without ending the tool.
                    if (args.Key == Key.Left || args.Key == Key.Right ||
                        args.Key == Key.Up || args.Key == Key.Down)
                    {
                        _moveUtil.WaitOnAutoWire();
                        EndTool(!_badLoc);
                    }
                    return true;

                case "Cancel":
                    EndTool(false);
                    return true;

                default:
                    return _selTool.HandleMessage(msg);
            }
            return true;
        }
    }
}
