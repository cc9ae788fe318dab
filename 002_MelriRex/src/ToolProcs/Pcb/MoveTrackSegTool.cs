/*
 * Drags one segment of a track while the cursor moves. Moves are applied as the change in gridded
 * cursor position since the previous Drag. The constructor opens an undo frame and, when the
 * segment is the track's first or last, inserts a copy of the end corner so the endpoint stays
 * fixed and a joining segment appears. Drag moves the two corners of the segment depending on its
 * orientation and that of its neighbours. EndDrag reduces the track, marks its net's connectivity
 * stale and ends the tool.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Framework.CadObject;
using Geom;
using Framework;
using MelriRex.Controllers;
using MelriRex.Forms;
using MelriRex.Widgets;
using MelriRex.ToolProcs.Pcb;

namespace MelriRex.ToolProcs.Pcb
{
    /// <summary>
    /// Allows user to drag an segment of a wire. If the segment goes horizontal/vertical the tool
    /// will try and keep the segment going horizontal/vertical. If, say, a vertical segment that is
    /// between two horizontal segments is moved horizontally then the tool will also move the
    /// horizontal segments.
    /// </summary>

    public class MoveTrackSegTool : IHandleMessages
    {
        private SelectTool _selTool;
        private Route      _track;      // Track whose segment is being moved
        /// <summary>
        /// The segment runs from this corner to _crnIdx + 1.
        /// </summary>
        private int        _crnIdx;     // index to the first corner of the segment
        /// <summary>
        /// Last gridded cursor position seen. Each Drag moves by the difference from this point and
        /// then updates it, so the moves add up step by step.
        /// </summary>
        private Pnt        _startLoc;

        public MoveTrackSegTool(SelectTool selTool, Route route, int crnIdx)
        {
            _selTool = selTool;
            _track = route;
            _crnIdx = crnIdx;

            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.SetHoveredObject(null);
            _selTool.doc.SetDraggingAndSelected(_track);
            CadFramework.CurrentController.OpenUndoFrame("Move track corner");

            //--------------------------------------------------------------
            //
            //  If we are moving the first or last segments, then they
            //  are extended so we also show the extension.
            //
            //--------------------------------------------------------------

            if (_crnIdx == 0)
            {
                // A copy of corner 0 is inserted in front, so the original endpoint stays put
                // while the copy moves. The segment then begins one index later.
                Crn origCrn = _track.GetCorner(0);
                _track.InsertCorner(0, new Crn(origCrn));
                _crnIdx++;
            }

            // This check is made after the first-segment insert. A two-corner track with _crnIdx 0
            // becomes three corners with _crnIdx 1, which equals Count - 2, so it is extended at
            // both ends.
            if (_crnIdx == _track.Count - 2)
            {
                Crn origCrn = _track.GetCorner(_track.Count - 2);
                // The new corner is placed at the last corner's location and takes the width and
                // layer of the dragged segment's first corner, so the moving segment pulls a new
                // segment away from the fixed end.
                _track.InsertCorner(_track.Count - 1, new Crn(_track.GetCornerLoc(_track.Count - 1), 
                    origCrn.Width, origCrn.Layer, 0));
            }

            _startLoc = _selTool._view.CurrentGriddedLoc;
        }


        public void EndTool(bool recordChange = true)
        {
            CadFramework.CurrentController.CloseUndoFrame(recordChange);
            CadFramework.Mapper.SetChecked("PcbSelect", true);
            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            Dispatcher.PopTool();
            _selTool.doc.ClearDraggingAndSelected();
            _selTool._view.SetToolCursor("", CadFramework.Rm.GetString("MoveTrackCornerTool_Select"));
        }


        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(false);
                    return true;

                case "Drag":
                    Seg seg;

                    seg = _track.GetSegment(_crnIdx);
                    if (seg.IsVert)
                    {
                        // A vertical segment moves only in X, and the Y part of the cursor move is
                        // dropped so it stays vertical. For example, a cursor move from (100,50)
                        // to (120,70) shifts both corners by +20 in X.
                        int xlat = _selTool._view.CurrentGriddedLoc.X - _startLoc.X;
                        Pnt start = new Pnt(_track.GetCornerLoc(_crnIdx));
                        Pnt end = new Pnt(_track.GetCornerLoc(_crnIdx + 1));

                        start.X += xlat;
                        end.X += xlat;
                        _track.SetCornerLoc(_crnIdx, start);
                        _track.SetCornerLoc(_crnIdx + 1, end);
                    }
                    else if (seg.IsHorz)
                    {
                        // A horizontal segment moves only in Y, so it stays horizontal.
                        int ylat = _selTool._view.CurrentGriddedLoc.Y - _startLoc.Y;
                        Pnt start = new Pnt(_track.GetCornerLoc(_crnIdx));
                        Pnt end = new Pnt(_track.GetCornerLoc(_crnIdx + 1));

                        start.Y += ylat;
                        end.Y += ylat;
                        _track.SetCornerLoc(_crnIdx, start);
                        _track.SetCornerLoc(_crnIdx + 1, end);
                    }
                    else
                    {
                        //
                        //  First see if both neighbouring segments have the same orientation
                        //
                        Seg prevSeg = _track.GetSegment(_crnIdx - 1);
                        // Both neighbours always exist, because the constructor made _crnIdx at
                        // least 1 and at most Count - 3.
                        Seg nextSeg = _track.GetSegment(_crnIdx + 1);
                        // With both neighbours horizontal, the slanted segment moves in X only, so
                        // its ends slide along the neighbours and the neighbours stay horizontal.
                        if (prevSeg.IsHorz && nextSeg.IsHorz)
                        {
                            int xlat = _selTool._view.CurrentGriddedLoc.X - _startLoc.X;
                            Pnt start = new Pnt(_track.GetCornerLoc(_crnIdx));
                            Pnt end = new Pnt(_track.GetCornerLoc(_crnIdx + 1));

                            start.X += xlat;
                            end.X += xlat;
                            _track.SetCornerLoc(_crnIdx, start);
                            _track.SetCornerLoc(_crnIdx + 1, end);
                        }
                        else if (prevSeg.IsVert && nextSeg.IsVert)
                        {
                            // With both neighbours vertical, the segment moves in Y only, so its
                            // ends slide along them.
                            int ylat = _selTool._view.CurrentGriddedLoc.Y - _startLoc.Y;
                            Pnt start = new Pnt(_track.GetCornerLoc(_crnIdx));
                            Pnt end = new Pnt(_track.GetCornerLoc(_crnIdx + 1));

                            start.Y += ylat;
                            end.Y += ylat;
                            _track.SetCornerLoc(_crnIdx, start);
                            _track.SetCornerLoc(_crnIdx + 1, end);
                        }
                        else
                        {
                            //
                            // Handle the case where we have three segments not all of which are in the same orientation.
                            //
                            int xlat = _selTool._view.CurrentGriddedLoc.X - _startLoc.X;
                            // Each end moves along its own neighbour: X only beside a horizontal
                            // neighbour, Y only otherwise. A neighbour that is not horizontal is
                            // treated like a vertical one. For example, with prev horizontal, next
                            // vertical and a cursor move of (10,5), start moves +10 in X and end
                            // moves +5 in Y.
                            int ylat = _selTool._view.CurrentGriddedLoc.Y - _startLoc.Y;
                            Pnt start = new Pnt(_track.GetCornerLoc(_crnIdx));
                            Pnt end = new Pnt(_track.GetCornerLoc(_crnIdx + 1));

                            if (prevSeg.IsHorz)
                                start.X += xlat;
                            else
                                start.Y += ylat;

                            if (nextSeg.IsHorz)
                                end.X += xlat;
                            else
                                end.Y += ylat;

                            _track.SetCornerLoc(_crnIdx, start);
                            _track.SetCornerLoc(_crnIdx + 1, end);
                        }
                    }

                    // The base point is moved up to the current position so the next Drag applies
                    // only the new movement.
                    _startLoc = _selTool._view.CurrentGriddedLoc;
                    return true;

                case "EndDrag":
                    // The track is merged once the drag ends, and the net is marked stale because
                    // the track's geometry has changed.
                    _track.Reduce(0, false);
                    _track.Net.ConnectivityValid = false;
                    EndTool();
                    return true;
            }

            // Messages other than Cancel, Drag and EndDrag are left for other handlers.
            return false;
        }
    }
}
