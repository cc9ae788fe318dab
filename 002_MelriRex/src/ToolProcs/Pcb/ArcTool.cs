/*
 * Interactive arc tool for PCB outlines, whose mode is chosen by the constructor's ticket. With no
 * ticket it adds a new arc in three clicks. The first click anchors a rubber-band line, the second
 * turns that line into an arc that mouse moves then bend, and the third adds the arc to the root
 * object in its own undo frame. With a ticket it reshapes an existing arc's three corners as the
 * mouse moves, inside an undo frame opened at construction and closed by EndTool. The view's
 * dragging and grid settings and interactive DRC are switched on at start and restored in EndTool.
 */
using System.Windows.Controls;
using Framework;
using Framework.CadObject;
using Geom;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Pcb {
    public class ArcTool : IHandleMessages {
        private SelectToolBase _selTool;      // the select tool that we belong to

        private PcbPoly _arc;           // the arc being moved / created
        private PcbPoly _line;
        private Pnt _startPt;
        private Pnt _endPt;
        /// <summary>
        /// True in the three-click add mode. The two click flags record which of the first two
        /// clicks have happened.
        /// </summary>
        private bool _bAddingNew;
        private bool _bStartPtClicked;
        private bool _bEndPointClicked;
        /// <summary>
        /// Corner indices into _arc, used in edit mode, where the arc occupies three consecutive
        /// corners with the centre in the middle.
        /// </summary>
        private int _startIndex;
        private int _endIndex;
        private int _centerIndex;

        // space for tool to remember last settings
        private int _lastWidth = Geom.Geom.InchToUnit(0.025);
        private Layer _lastLayer = Layer.SsTop;


        //######################################################################
        //                                Methods
        //######################################################################

        //----------------------------------------------------------------------
        // constructor
        //----------------------------------------------------------------------
        public ArcTool(SelectToolBase selTool, PickTicket ticket) {
            _selTool = selTool;
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.PerformInteractiveDRC = true;
            if (ticket == null) {
                _bAddingNew = true;
                _bStartPtClicked = false;
                _bEndPointClicked = false;
                _selTool._view.SetToolCursor("ArcCursor",
                                                    CadFramework.Rm.GetString("FpArcTool_AddArc"));
            }
            else {
                _bAddingNew = false;
                _arc = ticket.BestObject as PcbPoly;
                // The three arc corners start at BestCorner. A PickArcStart pick makes BestCorner
                // the start and BestCorner + 2 the end, any other pick reverses them, and the
                // centre is BestCorner + 1 in both cases.
                if (ticket.PickCode == PickCode.PickArcStart) {
                    _startIndex = ticket.BestCorner;
                    _endIndex = ticket.BestCorner + 2;
                }
                else {
                    _startIndex = ticket.BestCorner + 2;
                    _endIndex = ticket.BestCorner;
                }
                _centerIndex = ticket.BestCorner + 1;
                _startPt = _arc.Corners[_startIndex].Pnt;
                _endPt = _arc.Corners[_endIndex].Pnt;
                CadFramework.CurrentController.OpenUndoFrame("Adjust Arc Radius");
                _selTool.doc.SetDraggingAndSelected(_arc);
            }
        }

        //----------------------------------------------------------------------
        // end the tool and go back to the select tool
        //----------------------------------------------------------------------

        public void EndTool(bool recordChange = true) {
            // Only edit mode has an undo frame open here. Add mode opens and closes its own frame
            // around AddChild.
            if (!_bAddingNew) {
                CadFramework.CurrentController.CloseUndoFrame(recordChange);
            }

            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            _selTool.doc.PerformInteractiveDRC = false;

            CadFramework.Mapper.SetChecked("PcbSelect", true);
            Dispatcher.PopTool();
            _selTool.doc.ClearDraggingAndSelected();
        }

        //----------------------------------------------------------------------
        // message handler
        //----------------------------------------------------------------------
        public bool HandleMessage(CadMsg msg) {
            switch (msg.Message) {
                case MsgTypes.Cancel:
                    // In add mode, the unplaced line or arc is deleted. In edit mode,
                    // EndTool(false) closes the frame without recording the change.
                    if (_bAddingNew) {
                        if (_line != null) {
                            _line.Delete();
                            _line = null;
                        }
                        if (_arc != null) {
                            _arc.Delete();
                            _arc = null;
                        }
                    }
                    EndTool(false);
                    return true;
                case MsgTypes.MouseMove:
                    // In add mode nothing moves before the first click, and between the first and
                    // second clicks only the line's end follows the cursor. After the second
                    // click, and always in edit mode, control falls through to reshape the arc.
                    if (_bAddingNew) {
                        if (_bStartPtClicked) {
                            if (_bEndPointClicked == false) {
                                _endPt = _selTool._view.CurrentGriddedLoc;
                                _line.SetCorner(1, new PolyPnt(_endPt));
                                return true;
                            }
                        }
                        else {
                            return true;
                        }
                    }
                    // The chord from _startPt to _endPt has half-length radius1, and radius2 is
                    // the cursor's distance from the chord midpoint. A zero radius2 returns early,
                    // which avoids dividing by zero below.
                    Seg seg = new Seg(_startPt, _endPt);
                    Pnt c = seg.Center;
                    int radius1 = c.Distance(_startPt);
                    int radius2 = c.Distance(_selTool._view.CurrentGriddedLoc);
                    if (radius2 == 0) {
                        return true;
                    }
                    // rad = (radius1² + radius2²) / (2·radius2) is the radius of the circle
                    // through both chord ends that bulges radius2 from the midpoint; doubles keep
                    // the squares from overflowing int. For example, radius1 30 and radius2 10
                    // give rad 50 and a centre offset of 40.
                    double r2 = (double)radius1 * radius1 + (double)radius2 * radius2;
                    double rad = r2 / (radius2 * 2.0);
                    int dist;
                    // The sign of dist puts the centre on one side of the chord or the other,
                    // depending on which side the cursor is on. The centre is then placed dist
                    // units from the midpoint, along the direction 90 degrees from the chord's
                    // slope.
                    if (_selTool._view.CurrentGriddedLoc.IsLeft(_startPt, _endPt) <= 0) {
                        dist = (int)rad - radius2;
                    }
                    else {
                        dist = radius2 - (int)rad;
                    }
                    double ang = _startPt.SlopeTo(_endPt);
                    double newAng = (ang + 90) % 360;
                    Pnt n = new Pnt(dist, 0);
                    n.Rotate(newAng);
                    n += c;
                    Arc nArc;
                    // Start and end are passed in reverse order when the cursor is on the left
                    // side, so the arc's direction follows the cursor's side of the chord.
                    if (_selTool._view.CurrentGriddedLoc.IsLeft(_startPt, _endPt) > 0) {
                        nArc = new Arc(_endPt, _startPt, n);
                    }
                    else {
                        nArc = new Arc(_startPt, _endPt, n);
                    }
                    if (_bAddingNew) {
                        // A new arc is rebuilt as a whole polygon. An existing arc only has its
                        // three corners replaced, with begin, centre and end flags, so the rest of
                        // its polygon stays untouched.
                        _arc.LocalCorners = nArc.ArcToPoly();
                    }
                    else {
                        _arc.SetCorner(_startIndex, new PolyPnt(nArc.Start, CrnFlags.Arcbeg));
                        _arc.SetCorner(_centerIndex, new PolyPnt(nArc.Center, CrnFlags.Arcctr));
                        _arc.SetCorner(_endIndex, new PolyPnt(nArc.End, CrnFlags.Arcend));
                    }
                    return true;
                case "ContextMenu":
                    var menu = new WpfPopupMenu("Modify arc");
                    menu.AddTextItem("Cancel", "Cancel", "Esc");
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;
                case "Click":
                    if (_bAddingNew) {
                        if (_bStartPtClicked == false) {
                            _bStartPtClicked = true;
                            _selTool.doc.SetDraggingAndSelected(_line);
                            _startPt = _selTool._view.CurrentGriddedLoc;
                            _endPt = _startPt;
                            _line = new PcbPoly();
                            _line.Type = PcbPolyType.Outline;
                            _line.Layer = _lastLayer;
                            _line.LineWidth = _lastWidth;
                            _line.AddCorner(new PolyPnt(_startPt));
                            _line.AddCorner(new PolyPnt(_endPt));
                            _line.Dragging = true;
                        }
                        else if (_bEndPointClicked == false) {
                            // A second click on the start point is ignored, so the chord never has
                            // zero length. Otherwise the line is replaced by an initial arc
                            // through the chord's midpoint.
                            if (_endPt != _startPt) {
                                _bEndPointClicked = true;
                                Seg line = _line.Corners.GetSegment(0);
                                Arc arc = new Arc(_startPt, _endPt, line.MidPnt());
                                _arc = new PcbPoly();
                                _arc.Type = PcbPolyType.Outline;
                                _arc.Layer = _lastLayer;
                                _arc.LineWidth = _lastWidth;
                                _arc.LocalCorners = arc.ArcToPoly();
                                _arc.Dragging = true;
                                _line.Delete();
                                _line = null;
                            }
                        }
                        else {
                            // On the third click the arc is added to the root under an "Add Arc"
                            // undo frame. _arc is cleared first, so EndTool leaves the placed arc
                            // in place.
                            _arc.Dragging = false;
                            CadFramework.CurrentController.OpenUndoFrame("Add Arc");
                            _selTool.doc.RootObj.AddChild(_arc);
                            CadFramework.CurrentController.CloseUndoFrame(true);
                            _arc = null;
                            EndTool(false);
                        }
                    }
                    else {
                        // In edit mode any click ends the tool and records the reshaped arc.
                        EndTool();
                    }
                    return true;
                default:
                    // Unknown messages return false rather than being forwarded to the select
                    // tool.
                    return false;
            }
        }
    }
}
