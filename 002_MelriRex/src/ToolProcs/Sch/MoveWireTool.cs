/*
 * Drags one wire segment sideways, or one corner, while keeping every segment horizontal or
 * vertical. The constructor reverses the wire if needed so the picked segment is indexed from the
 * start, opens an undo frame and marks the wire as dragging. Each Drag first inserts copies of the
 * end points when the working segment touches an end of the wire, so the wire's first and last
 * points stay where they are. It then shifts the segment, or the corner together with a neighbour,
 * by the gridded delta. EndDrag applies `Poly.Reduce(0)` to the corners, rebuilds the subnet and
 * commits.
 */
using System;
using Geom;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace MelriRex.ToolProcs.Sch
{
    public class MoveWireTool : IHandleMessages
    {
        private SchSelectTool _selTool;
        private SchWire _wire;
        /// <summary>
        /// Index of the working corner; in segment mode it is the first corner of the segment being
        /// moved.
        /// </summary>
        private int _corner;
        private bool _movingCorner;
        private Pnt _startLoc;

        public MoveWireTool(SchSelectTool selTool, PickTicket ticket)
        {
            _selTool = selTool;
            _wire = ticket.BestObject as SchWire;
            _startLoc = _selTool.View.GriddedDragStartLoc;
            _movingCorner = false;
            // For a reversed pick, the wire is reversed and the corner index is replaced by the
            // value `Reverse` returns. A corner pick switches to corner mode.
            if (ticket.PickCode == PickCode.PickReverse)
                ticket.BestCorner = _wire.Reverse(ticket.BestCorner);
            else if (ticket.PickCode == PickCode.PickCorner)
                _movingCorner = true;
            _corner = ticket.BestCorner;
            // Example: with 4 corners, a corner index of 2 is the last segment. The wire is
            // reversed and the index becomes 0, so the start-side handling in Drag covers it.
            if (_corner == _wire.Count - 2)
            {
                _wire.Reverse(0);
                _corner = 0;
            }

            CurrentController.OpenUndoFrame("Move wire");
            _selTool.Controller.SetDraggingAndSelected(_wire);
            _selTool.View.SetToolCursor("StartWireCursor", Rm.GetString("MoveWireTool_MoveWire"));
        }

        /// <summary>
        /// Closes the undo frame, recording it only if `recordChange` is set, and returns to the
        /// select tool.
        /// </summary>
        private void EndTool(bool recordChange)
        {
            CurrentController.CloseUndoFrame(recordChange);
            Dispatcher.PopTool();
            _selTool.View.SetToolCursor("", Rm.GetString("SchSelect"));
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                // Cancel and Delete are consumed and do nothing, so the drag continues.
                case "Cancel":
                    return true;

                case "Delete":
                    return true;

                case "Drag":
                    {
                        // The index before any stub is inserted; corner mode uses it below.
                        int corner = _corner;
                        // Example: corners A,B,C with index 0 become A,A',B,C and the index
                        // becomes 1. Moving A'–B then leaves A in place and adds a jog A–A'.
                        // Because the index is no longer 0, later drags do not insert again.
                        if (_corner == 0)
                        {
                            _wire.InsertCorner(1, new Pnt(_wire.GetCornerLoc(0)));
                            _corner++;
                        }
                        // The same treatment for the last segment: a copy of the final point is
                        // inserted before it.
                        if (_corner == _wire.Count - 2)
                            _wire.InsertCorner(_wire.Count - 1, new Pnt(_wire.GetCornerLoc(_wire.Count - 1)));

                        Pnt delta = _selTool.View.CurrentGriddedLoc - _startLoc;
                        _startLoc = _selTool.View.CurrentGriddedLoc;

                        // Zero gridded movement changes nothing, but `_startLoc` has already been
                        // updated.
                        if (delta.X == 0 && delta.Y == 0)
                            return true;

                        if (_movingCorner)
                        {
                            // A corner next to the start gets one more copy of the start point,
                            // and the working index moves to 2. A corner next to the end gets a
                            // copy of the end point.
                            if (_corner == 1)
                            {
                                _wire.InsertCorner(1, new Pnt(_wire.GetCornerLoc(0)));
                                corner = 2;
                            }
                            if (_corner == _wire.Count - 3)
                                _wire.InsertCorner(_wire.Count - 1, new Pnt(_wire.GetCornerLoc(_wire.Count - 1)));
                            _corner = corner;

                            Pnt c1 = new Pnt(_wire.GetCornerLoc(_corner - 1));
                            Pnt c2 = new Pnt(_wire.GetCornerLoc(_corner));
                            Pnt c3 = new Pnt(_wire.GetCornerLoc(_corner + 1));

                            // If the corner coincides with either neighbour, its direction cannot
                            // be told, so nothing is moved.
                            if (c1 == c2 || c2 == c3)
                                return true;

                            // On each axis the corner moves together with whichever neighbour
                            // shares that coordinate, so both segments touching it stay straight.
                            // Example: c1=(0,0), c2=(0,10), c3=(20,10) with delta (5,0) gives
                            // c1=(5,0) and c2=(5,10), while c3 is unchanged.
                            if (delta.X != 0)
                            {
                                if (c2.X == c1.X)
                                {
                                    c2.X += delta.X;
                                    c1.X += delta.X;
                                }
                                else if (c2.X == c3.X)
                                {
                                    c2.X += delta.X;
                                    c3.X += delta.X;
                                }
                            }
                            if (delta.Y != 0)
                            {
                                if (c2.Y == c1.Y)
                                {
                                    c2.Y += delta.Y;
                                    c1.Y += delta.Y;
                                }
                                else if (c2.Y == c3.Y)
                                {
                                    c2.Y += delta.Y;
                                    c3.Y += delta.Y;
                                }
                            }

                            _wire.SetCornerLoc(_corner - 1, c1);
                            _wire.SetCornerLoc(_corner, c2);
                            _wire.SetCornerLoc(_corner + 1, c3);
                        }
                        else
                        {
                            // A vertical segment (equal X) moves by delta.X only; any other
                            // segment moves by delta.Y. Example: (10,0)-(10,30) with delta (5,7)
                            // becomes (15,0)-(15,30).
                            Pnt c1 = _wire.GetCornerLoc(_corner);
                            Pnt c2 = _wire.GetCornerLoc(_corner + 1);
                            Pnt n1, n2;
                            if (c1.X == c2.X)
                            {
                                n1 = new Pnt(c1.X + delta.X, c1.Y);
                                n2 = new Pnt(c2.X + delta.X, c2.Y);
                            }
                            else
                            {
                                n1 = new Pnt(c1.X, c1.Y + delta.Y);
                                n2 = new Pnt(c2.X, c2.Y + delta.Y);
                            }

                            _wire.SetCornerLoc(_corner, n1);
                            _wire.SetCornerLoc(_corner + 1, n2);
                        }
                        break;
                    }

                case "EndDrag":
                    {
                        // The corners go through `Poly.Reduce(0)` before they are written back.
                        // The subnet is rebuilt only if the wire belongs to one.
                        Poly poly = new Poly(_wire.Corners);
                        poly.Reduce(0);
                        _wire.Corners = poly;
                        _selTool.Controller.ClearDraggingAndSelected();
                        if (_wire.SubNet != null)
                            _wire.SubNet.ReconstructSubNet(_selTool.Controller.Schematic.ActivePage);
                        EndTool(true);
                        break;
                    }

                default:
                    // Unhandled messages are not forwarded to the select tool.
                    return false;
            }
            return true;
        }
    }
}
