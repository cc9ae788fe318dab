/*
 * A tool that either adds a new arc to the part editor's active section or moves an arc that
 * already exists. When adding, the first click starts a straight SchLine chord that follows the
 * cursor. A second click or an EndDrag replaces the line with an arc, and later moves bend the arc
 * through the cursor. A further click adds the arc in an "Add Arc" undo frame and stays in the
 * tool; an EndDrag adds it and exits. When moving, the constructor saves the original arc and
 * opens an undo frame, and Drag messages shift the arc. EndTool restores the view settings, closes
 * the move frame, pops the tool and clears the dragging selection.
 */
using MelriRex.Controllers;
using MelriRex.Widgets;
using Geom;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace MelriRex.ToolProcs.Sym {
    public class SymArcTool : PartWizCommon, IHandleMessages {
        // locals
		PartEditorController _doc;
        PartWizView _view;
        SchSection _section;

        // arc object if adding new
        SchArc _arc;
        SchLine _line;

        // used for variable arc and moving arc
        Pnt _startPt;
        /// <summary>
        /// _startPt and _endPt are the ends of the chord. They stay fixed once the arc exists, and
        /// every bend is computed from them.
        /// </summary>
        Pnt _endPt;
        /// <summary>
        /// The cursor position at the last move step. Each Drag shifts the arc by the difference
        /// from it.
        /// </summary>
        Pnt _startPnt;
        /// <summary>
        /// The arc as it was before a move, put back if the move is cancelled.
        /// </summary>
        Arc _origArc;

        bool _fromDrag;
        bool _bAddingNew;
        /// <summary>
        /// Neither flag set means the tool is waiting for a start point. Only the start flag means
        /// the chord line is being drawn. Both set means the arc is being bent.
        /// </summary>
        bool _bStartPtClicked;
        bool _bEndPointClicked;

        // constructor
        public SymArcTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, SchArc arc = null, bool fromBeginDrag = false) {
            _prevTool = prevTool;
            _doc = doc;
            _view = view;
            _arc = arc;
            _section = _doc.ActiveObject as SchSection;
            _bStartPtClicked = false;
            _bEndPointClicked = false;

            // set view mode
            Mapper.SetChecked("SymAddArc", true);

            // init for new or move?
            if (arc == null) {
                _bAddingNew = true;
                _view.SetToolCursor("ArcCursor", Rm.GetString("SymArcTool_AddArc"));
            } else {
                // For a move the undo frame opens here; EndTool closes it.
                CurrentController.OpenUndoFrame("Move/modify arc");

                _bAddingNew = false;
                _startPt = arc.LocalArc.Start;
                _endPt = arc.LocalArc.End;
                _origArc = arc.LocalArc;
                // The move begins from where the cursor is, so the first Drag shifts the arc by 0
                // plus any cursor motion since then.
                _startPnt = _view.GriddedCursorPos;
                _doc.SetDraggingAndSelected(_arc);
            }

            // The view's own drag handling is turned off and moves snap to the grid while this
            // tool runs. EndTool turns both back.
            _view.DraggingAllowed = false;
            _view.OnlyGridMoves = true;
            _fromDrag = fromBeginDrag;
        }

        private void EndTool(bool recordChange = true) {
            _view.DraggingAllowed = true;
            _view.OnlyGridMoves = false;
            // Only move mode opened a frame. In add mode the frame is opened and closed around
            // AddChild.
            if (!_bAddingNew) {
                CurrentController.CloseUndoFrame(recordChange);
            }
			Dispatcher.PopTool();
            Mapper.SetChecked("SymSelect", true);
            _view.SetToolCursor("CrosshairCursor", " ");
            _doc.ClearDraggingAndSelected();
        }

        #region message handler

        // message handler
        public bool HandleMessage(CadMsg msg) {
            switch (msg.Message) {
                case "Cancel":
                    // Cancel backs out one stage. A chord line being drawn is deleted and the tool
                    // stays. A moved arc is restored and the tool exits without recording. A new
                    // arc being bent is deleted and the tool stays. With nothing in progress, the
                    // tool exits.
                    if (_line != null) {
                        _line.Dragging = false;
                        _line.Delete();
                        _line = null;
                    }
                    else {
                        if (_arc != null && !_bAddingNew) {
                            _arc.LocalArc = _origArc;
                            _arc.Dragging = false;
                            EndTool(false);
                        }
                        else if (_arc != null) {
                            _arc.Dragging = false;
                            _arc.Delete();
                            _arc = null;
                        } else {
                            EndTool(false);
                        }
                    }

                    // clear 
                    _bStartPtClicked    = false;
                    _bEndPointClicked   = false;

                    return true;
                case "ContextMenu":
                    // show popup
                    WpfPopupMenu pum = new WpfPopupMenu(Rm.GetString("SymArcTool_ArcTool"));
                    pum.AddTextItem("Cancel", Rm.GetString("SymArcTool_Cancel"), "Esc");
                    // Properties is only offered once an arc exists.
                    if (_arc != null) {
                        pum.AddSeparator();
                        pum.AddTextItem("Properties", Rm.GetString("SymArcTool_Properties"), "");
                    }

                    pum.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    return true;
                case "Properties":
                    // show attribute dialog
                    MelriRex.Forms.PropForm propForm = new MelriRex.Forms.PropForm(_doc, _arc, false, true);
                    propForm.ShowPropDialog();
                    return true;
                case "Click":
                case "BeginDrag":

                    if (_bAddingNew) {
                        if (_bStartPtClicked) {
                            if (!_bEndPointClicked) {
                                _bEndPointClicked = true;

                                _arc = new SchArc();
                                // The chord's midpoint is passed in the argument slot that gets
                                // Center when the arc is moved. Since both ends are equally far
                                // from it, the arc starts as a half circle on the chord.
                                Arc a = new Arc(_startPt, _endPt, _line.LocalSeg.MidPnt());
                                _arc.Dragging = true;
                                _arc.LocalArc = a;

                                _line.Delete();
                                _line = null;
                            }
                            else {
                                _arc.Dragging = false;
                                CurrentController.OpenUndoFrame("Add Arc");
                                _section.AddChild(_arc);
                                CurrentController.CloseUndoFrame(true);
                                _doc.ClearDraggingAndSelected();
                                _arc = null;

                                // clear 
                                _bStartPtClicked = false;
                                _bEndPointClicked = false;
                            }
                        }
                        else {
                            // The first point snaps to the grid, and the chord begins with zero
                            // length.
                            _bStartPtClicked = true;

                            _doc.SetDraggingAndSelected(_line);

                            _startPt    = _view.GriddedCursorPos;
                            _endPt      = _startPt;

                            _line = new SchLine();
                            _line.Start = _startPt;
                            _line.End = _endPt;
                            _line[SysPropId.SchLineStyle] = SchLineStyle.Solid;
                            _line[SysPropId.SchLineWidth] = DbBase.SchToUnit(0.05);
                            _line.Dragging = true;
                        }
                    }
                    else {

                        // In move mode a click releases the arc and ends the tool, and the move's
                        // undo frame is recorded.
                        if (_arc == null) {
                            _arc = new SchArc();
                            _doc.SetDraggingAndSelected(_arc);
                        }
                        else {
                            _arc.Dragging = false;
                            _doc.ClearDraggingAndSelected();
                            _arc = null;

                            EndTool();
                        }
                    }
                    return true;
                case "Drag":
                case "MouseMove":

                    // is a line, update end point
                    if (_line != null) {
                        _endPt = _view.GriddedCursorPos;
                        _line.End = _endPt;
                    }
                    else if (_arc != null) {
                        // While moving, all three points shift by the gridded cursor change since
                        // the last event. _startPnt is then reset, so the steps don't add up
                        // twice.
                        if (msg.Message == "Drag" && !_bAddingNew) {
                            Pnt diffPnt = _view.GriddedCursorPos - _startPnt;
                            _arc.LocalArc = new Arc(_arc.LocalArc.Start + diffPnt, _arc.LocalArc.End + diffPnt, _arc.LocalArc.Center + diffPnt);
                            _startPnt = _view.GriddedCursorPos;
                        }
                        else {
                            // update pt used to build arc calculation
                            Seg s                       = new Seg(_startPt, _endPt);
                            Pnt centerPnt               = s.Center;
                            double dHeight              = (double)(centerPnt.Distance(_startPt));
                            int offsetDist              = centerPnt.Distance(_view.GriddedCursorPos);
                            if (offsetDist == 0) {
                                return true;
                            }
                            double hypot                = (dHeight * dHeight) + ((double)offsetDist * offsetDist);
                            // For half-chord 10 and offset 10 this is 10, the radius of a
                            // semicircle; offsetDist 0 would make it infinite, so it returns
                            // above.
                            double hyptdiv              = hypot / (offsetDist * 2d);
                            int direction;
                            // Example: with h 10 and d 5 the radius is 12.5, truncated to 12, so
                            // direction is 7 or -7 depending on which side the cursor is on. A
                            // cursor past the semicircle point makes d larger than the radius, and
                            // the sign flips.
                            if (_view.GriddedCursorPos.IsLeft(_startPt, _endPt) <= 0) {
                                direction               = (int)hyptdiv - offsetDist;
                            }
                            else {
                                direction               = offsetDist - (int)hyptdiv;
                            }
                            // The point (direction, 0) is turned by the chord angle plus 90, so it
                            // lies on the perpendicular of the chord. It is then moved onto the
                            // chord midpoint. The angles are in degrees, as the 90 and the % 360
                            // imply.
                            double lineAngle            = _startPt.SlopeTo(_endPt);
                            double rotateAngle          = (lineAngle + 90) % 360;
                            Pnt centerPt                = new Pnt(direction, 0);
                            centerPt.Rotate(rotateAngle);
                            centerPt                    = centerPt + centerPnt;
                            Arc newArc = null;
                            // The endpoint order is swapped using the same side test that picked
                            // the sign of direction.
                            if( _view.GriddedCursorPos.IsLeft(_startPt, _endPt) > 0 ) {
                                newArc                  = new Arc(_endPt, _startPt, centerPt);
                            }
                            else {
                                newArc                  = new Arc(_startPt, _endPt, centerPt);
                            }
                            _arc.LocalArc               = newArc;
                        }
                    }

                    return true;
                case "EndDrag":
                    // In add mode, releasing while the chord line is live turns it into an arc,
                    // just like a second click. A later EndDrag with the arc being bent adds it
                    // and exits. In move mode, EndDrag ends the tool and records the move.
                    if (_bAddingNew) {
                        if (_line != null) {
                            _bEndPointClicked = true;

                            _arc = new SchArc();
                            Arc a = new Arc(_startPt, _endPt, _line.LocalSeg.MidPnt());
                            _arc.Dragging = true;
                            _arc.LocalArc = a;

                            _line.Delete();
                            _line = null;
                        }
                        else {
                            if (_bEndPointClicked) {
                                _arc.Dragging = false;
                                CurrentController.OpenUndoFrame("Add Arc");
                                _section.AddChild(_arc);
                                CurrentController.CloseUndoFrame(true);
                                _doc.ClearDraggingAndSelected();
                                _arc = null;

                                // clear 
                                _bStartPtClicked = false;
                                _bEndPointClicked = false;

                                EndTool();
                            }
                        }
                    }
                    else {
                        EndTool(); // pop toolproc
                    }
                    return true;
                default:
                    // Unhandled messages go first to the shared PartWizCommon handler, and then to
                    // the previous tool.
                    if (HandleMessage(_doc, _view, msg)) {
                        break;
                    }
                    return _prevTool.HandleMessage(msg);
            }
            return true;
        }

        #endregion
    }
}
