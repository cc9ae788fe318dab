/*
 * Moves an existing schematic section, or places new sections of a part type, by dragging it with
 * the cursor while SchMoveUtil lifts, moves and re-wires its connections. The constructor sets up
 * the section and an undo frame. MouseMove, Drag and Rotate messages move it step by step and
 * start auto-wiring, and AutoWireComplete or a failed move updates _badLoc and the cursor. A click
 * waits for auto-wiring and refuses to commit while _badLoc is set; it then commits the move
 * through EndTool, or adds the new section to the active page and starts another. EndTool finishes
 * wiring, closes or cancels the undo frame, discards an unplaced new section and pops the tool.
 */
using System;
using System.Linq;
using System.Text;
using Framework.CadObject.Sch;
using Framework;
using Framework.Undo;
using Geom;
using MelriRex.Widgets;
using Framework.CadObject;
using Router;
using System.Windows.Controls;

namespace MelriRex.ToolProcs.Sch
{
    public class AddSectionTool : IHandleMessages
    {
        #region private members

        SchSelectTool _selTool = null;                          // Underlying selection tool
        SchSection _section = null;                             // Section moving around
        bool _bAddingNew = false;                               // Flag whether or not were adding a new part
        /// <summary>
        /// Reset to the gridded cursor after each move, so drag vectors are incremental rather than
        /// measured from the first position.
        /// </summary>
        Pnt _startPos = new Pnt(0, 0);                          // Original cursor location
        Pnt _startLocation = null;                              // Original location of section when moving an existing part
        /// <summary>
        /// Grows by 90 on each Rotate message and is given to every new section that
        /// CreateNewSection makes afterwards.
        /// </summary>
        double _startRot = 0;                                   // Original rotation of section
        bool _badLoc = false;                                   // Flag whether or not current move location is good
        PartType _pt = null;                                    // Part type being added (if adding new)
        SchMoveUtil _moveUtil = null;                           // Utility class to handle wire connections
        bool _hasRotated = false;                               // If the part has been rotated

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="selTool">Select tool this move is being derived from</param>
        /// <param name="part">Part (or section) being moved</param>
        public AddSectionTool(SchSelectTool selTool, Object part)
        {
            _selTool = selTool;
            _startPos = _selTool.View.CurrentGriddedLoc;
            _startRot = 0;
            // Free dragging is turned off and grid-only moves on while the tool runs; the exit
            // paths restore both.
            _selTool.View.DraggingAllowed = false;
            _selTool.View.OnlyGridMoves = true;

            _selTool.View.GraphicView.Focus();

            // The existing selection is cleared so that only this section is dragged and selected.
            _selTool.Controller.ClearDraggingAndSelected();

            // Moving an existing section opens its undo frame here; adding a new one opens it
            // inside CreateNewSection. Any other object type throws.
            if (part is SchSection)
            {
                _section = part as SchSection;
                _startLocation = _section.Location;
                CadFramework.CurrentController.OpenUndoFrame("Move section " + _section.GetFullRefDes());
                _bAddingNew = false;
            }
            else if (part is PartType)
            {
                _pt = part as PartType;
                _bAddingNew = true;
                _section = CreateNewSection(_pt);
            }
            else
                throw new Exception("AddSectionTool: Unrecognized object.");

            _selTool.Controller.SetDraggingAndSelected(_section);
            // SchMoveUtil handles the section and the active page's wiring for the rest of the
            // move; a new one is made for each new section.
            _moveUtil = new SchMoveUtil(_selTool.Controller.Schematic.ActivePage, _section);

            // A MouseMove message is sent at once so the section is placed at the cursor before
            // any real mouse movement.
            CadFramework.Mapper.SendMessage("MouseMove", null);
            _selTool.View.SetToolCursor("MoveSectionCursor", CadFramework.Rm.GetString("AddSectionTool_MovePart"));
        }

        /// <summary>
        /// Creates a new section of the given part type
        /// </summary>
        private SchSection CreateNewSection(PartType pt)
        {
            try
            {
                // The part type's prototype is added to the schematic only the first time it is
                // needed.
                if (_selTool.Controller.Schematic.FindPrototype(pt.Name) == null)
                {
                    SchPart part = DbDesign.AssemblePart(pt);
                    _selTool.Controller.Schematic.AddPrototype(part);
                }

                // The undo frame opened here stays open while the section is dragged; on a failure
                // anywhere in the block the current frame is cancelled and the exception rethrown.
                _selTool.Controller.OpenUndoFrame("Add section");
                SchSection section = _selTool.Controller.Schematic.InstantiatePartType(pt, "");
                // The new section starts at the last gridded cursor position with the accumulated
                // rotation.
                section.Location = _startPos;
                section.Rotation = _startRot;
                section.Dragging = true;
                return section;
            }
            catch
            {
                CadFramework.CurrentController.CancelFrame(true);
                throw;
            }
        }

        /// <summary>
        /// End the move tool
        /// </summary>
        /// <param name="recordChange">Whether the move should be recorded</param>
        private void EndTool(bool recordChange = true)
        {
            // With recordChange set and the spot invalid, the method returns at once and the tool
            // stays active.
            if (recordChange && _badLoc)
            {
                return;
            }

            _section.Dragging = false;
            _selTool.Controller.ClearDraggingAndSelected();
            CadFramework.Mapper.SendMessage("TaxonomyPopupDisabled", false);

            // In adding mode the section still being dragged was never placed, so it is unmapped
            // and returned to its symbol set, its part removed if no section is in use, and its
            // open frame cancelled.
            if (_bAddingNew)
            {
                SchPart part = _section.Part;

                _selTool.Controller.UnmapObject(_section);
                _section.ReturnToSymbolSet(true);
                if (!part.AnySectionUsed())
                    _selTool.Controller.Schematic.RemovePart(part);

                if (_selTool.Controller.IsUndoFrameOpen)
                    _selTool.Controller.CancelFrame(false);
            }
            else
            {
                // MoveTo is applied at the final location before FinalizeWiring commits the wire
                // changes.
                if (recordChange)
                {
                    _section.MoveTo(_section.Location);
                }

                _moveUtil.FinalizeWiring();

                // The undo frame is cancelled on a cancel, or when the section ends where it
                // started without rotation or flip; otherwise it is closed and recorded.
                if (!recordChange || (_startLocation == _section.Location && !_hasRotated))
                {
                    if (_selTool.Controller.IsUndoFrameOpen)
                        _selTool.Controller.CancelFrame(true);
                }
                else
                {
                    _selTool.Controller.CloseUndoFrame(true);
                }
            }

            // Hands control back to the select tool and resets its cursor.
            CadFramework.Mapper.SetChecked("SchSelect", true);
            _selTool.View.DraggingAllowed = true;
            _selTool.View.OnlyGridMoves = false;
            Dispatcher.PopTool();
            _selTool.View.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
        }

        /// <summary>
        /// Handle messages being sent to the system
        /// </summary>
        /// <param name="msg">Message</param>
        /// <returns>Whether or not the message was handled</returns>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(false);
                    return true;

                case "ContextMenu":
                    {
                        WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("AddSectionTool_MovePartTool"));
                        menu.AddTextItem("Cancel", CadFramework.Rm.GetString("FpArcTool_Cancel"), "Esc");
                        menu.AddSeparator();
                        menu.AddTextItem("Rotate", CadFramework.Rm.GetString("AddSectionTool_Rotate"), "R");
                        menu.AddTextItem("FlipSecHorz", CadFramework.Rm.GetString("SchSelectTool_FlipHorz"), "");
                        menu.AddTextItem("FlipSecVert", CadFramework.Rm.GetString("SchSelectTool_FlipVert"), "");
                        menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                        return true;
                    }

                // Detect the wiring completed message that rules out requiring a specific
                // order to commit our wires before finalizing the layout.
                case "AutoWireComplete":
                    // Auto-wiring runs in the background, and its completion message decides
                    // whether the current spot is valid.
                    if (_moveUtil.IsWireSolutionValid())
                    {
                        _selTool.View.SetToolCursor("MoveSectionCursor", CadFramework.Rm.GetString("AddSectionTool_MovePart"));
                        _badLoc = false;
                    }
                    else
                    {
                        _selTool.View.SetToolCursor("MoveSectionErrCursor", CadFramework.Rm.GetString("AddSectionTool_PartCannotBePlacedHere"));
                        _moveUtil.MapUnselected();
                        _badLoc = true;
                    }
                    return true;

                case "KeyDown":
                    // R rotates by sending Rotate and then MouseMove so the wires are re-fitted at
                    // the cursor; any other key is reported as unhandled without going to the
                    // select tool.
                    switch (msg.ControlValue)
                    {
                        case "r":
                        case "R":
                            {
                                CadFramework.Mapper.SendMessage("Rotate", null);
                                CadFramework.Mapper.SendMessage("MouseMove", null);
                            }
                            return true;
                    }
                    return false;

                case "Rotate":
                    {
                        // Rotate section and re-fit wires.
                        _hasRotated = true;
                        _moveUtil.Unmap();
                        // Rotation steps by 90 and wraps, so 270 becomes 0.
                        _section.Rotation = (_section.Rotation + 90) % 360;
                        _moveUtil.RotateWires(90);
                        _startRot += 90;
                        Pnt dragVect = new Pnt(0, 0);
                        // A zero move re-checks the rotated placement without shifting it; on
                        // success the section is mapped back and auto-wiring starts.
                        if (!_moveUtil.Move(dragVect))
                        {
                            _selTool.View.SetToolCursor("MoveSectionErrCursor", CadFramework.Rm.GetString("AddSectionTool_PartCannotBePlacedHere"));
                            _badLoc = true;
                            _moveUtil.MapUnselected();
                        }
                        else
                        {
                            _moveUtil.Map();
                            _moveUtil.AutoWire();
                        }
                        // Resetting _startPos keeps the next MouseMove from applying an old
                        // offset.
                        _startPos = _selTool.View.CurrentGriddedLoc;
                    }
                    return true;

                case "RotateImmed":
                    {
                        _hasRotated = true;
                        _moveUtil.Unmap();
                        // The section is translated so the pivot is at the origin, rotated, and
                        // then shifted back by the pivot. Extra must be a Pnt.
                        Pnt tofrom = msg.Extra as Pnt;
                        bool bIsWireSolutionValid = false;

                        // Back to origin
                        _section.Location -= tofrom;
                        // Both the rotation and the location relative to the pivot are turned by
                        // 90 before the pivot offset is added back.
                        _section.Rotation = (_section.Rotation + 90) % 360;
                        _section.Location.Rotate(90);

                        // Move to new location
                        _section.Location += tofrom;

                        // Rotate and move the wires
                        _moveUtil.RotateWires(90);
                        _moveUtil.Map();
                        _moveUtil.AutoWire();

                        // Unlike Rotate, this waits for auto-wiring, validates at once and then
                        // ends the tool, though EndTool returns early if _badLoc is set. The zero
                        // move is tried only when the wire solution is valid, and the result
                        // reports both checks.
                        _moveUtil.WaitOnAutoWire();
                        bIsWireSolutionValid = _moveUtil.IsWireSolutionValid();

                        bool fSuccess = bIsWireSolutionValid && _moveUtil.Move(new Pnt(0, 0));

                        EndTool(true);
                        return fSuccess;
                    }

                case "FlipSecHorz":
                case "FlipSecVert":
                    {
                        // Flips are done by the select tool, and if it refuses, the message is
                        // reported unhandled. A flip counts as a rotation so the undo frame is
                        // kept, and the section is made the dragged selection again.
                        if (!_selTool.HandleMessage(msg))
                        {
                            return false;
                        }
                        _hasRotated = true;

                        _selTool.Controller.SetDraggingAndSelected(_section);
                    }
                    return true;

                case "MouseMove":
                case "Drag":
                    {
                        // The drag vector is the gridded cursor's change since the last move.
                        // Example: _startPos (100,100) and cursor (120,100) move the section by
                        // (20,0), after which _startPos becomes (120,100).
                        Pnt dragVect = _selTool.View.CurrentGriddedLoc - _startPos;
                        _moveUtil.Unmap();
                        // The section is unmapped before the move; a failed move marks the spot
                        // bad, otherwise the section is mapped again and auto-wiring started.
                        if (!_moveUtil.Move(dragVect))
                        {
                            _selTool.View.SetToolCursor("MoveSectionErrCursor", CadFramework.Rm.GetString("AddSectionTool_PartCannotBePlacedHere"));
                            _badLoc = true;
                            _moveUtil.MapUnselected();
                        }
                        else
                        {
                            _moveUtil.Map();
                            _moveUtil.AutoWire();
                        }
                        _startPos = _selTool.View.CurrentGriddedLoc;
                    }
                    return true;

                case "Click":
                case "BeginDrag":
                    {
                        // Pending auto-wiring is awaited so _badLoc reflects the finished wire
                        // solution before anything is committed.
                        _moveUtil.WaitOnAutoWire();
                        if (_badLoc)
                        {
                            CadFramework.ErrorMessage(CadFramework.Rm.GetString("AddSectionTool_PartCannotBePlacedHere"));
                            return true;
                        }

                        if (_bAddingNew)
                        {
                            _section.Dragging = false;
                            // The drag-time frame is cancelled and a fresh frame records only the
                            // section being added to the page.
                            CadFramework.CurrentController.CancelFrame(false);
                            CadFramework.CurrentController.OpenUndoFrame("Add section");
                            // When the part's section count equals its symbol set's count minus
                            // one, the part's removal is registered as the undo rollback, a
                            // PartPlaced analytics event is sent and the part is marked placed.
                            if (_section.Part.SectionCount == _section.Part.PartType.SymbolSet.SectionCount - 1)
                            {
                                CadFramework.CurrentController.AddUndoOperation(_section.Part, new RollbackAction<SchPart>(_selTool.Controller.Schematic.RemovePart), _section.Part);
                                new MelriRex.REST.AnalyticsEndpoint("PartPlaced", _section.Part.PartType.AnalyticsValues, null, null);
                                _section.Part.IsPlaced = true;
                            }
                            _selTool.Controller.Schematic.ActivePage.AddChild(_section);
                            CadFramework.CurrentController.CloseUndoFrame(true);

                            _selTool.Controller.ClearDraggingAndSelected();

                            // With a part type set, another section is created straight away, so
                            // repeated clicks place further sections.
                            if (_pt != null)
                            {
                                _section = CreateNewSection(_pt);

                                _selTool.Controller.SetDraggingAndSelected(_section);
                                _moveUtil = new SchMoveUtil(_selTool.Controller.Schematic.ActivePage, _section);
                                CadFramework.Mapper.SendMessage("MouseMove", null);
                            }
                            else
                            {
                                // Otherwise control returns to the select tool and an End message
                                // is sent.
                                CadFramework.Mapper.SetChecked("SchSelect", true);
                                _selTool.View.DraggingAllowed = true;
                                _selTool.View.OnlyGridMoves = false;
                                Dispatcher.PopTool();
                                _selTool.View.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
                                CadFramework.Mapper.SendMessage("End", null);
                            }
                        }
                        else
                        {
                            // For a moved section, a click commits the move.
                            EndTool(true);
                        }
                    }
                    return true;

                case "EndDrag":
                    EndTool();
                    return true;

                case "EndRotate":
                    // Auto-wiring must finish before the rotation is committed.
                    _moveUtil.WaitOnAutoWire();
                    EndTool();
                    return true;

                case "Can_SchSelect":
                    {
                        // Reports the SchSelect command as available, so choosing it reaches the
                        // case below and cancels this tool.
                        return true;
                    }

                case "SchSelect":
                    {
                        EndTool(false);
                    }
                    return true;

                // If a delete was processed, cancel the add or move
                case "Delete":
                case "EditDelete":
                    EndTool(false);
                    return true;

                default:
                    // Unlisted messages are forwarded to the select tool.
                    return _selTool.HandleMessage(msg);
            }
        }
    }
}
