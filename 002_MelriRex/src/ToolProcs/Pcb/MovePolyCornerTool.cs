/*
 * Runs an interactive drag of one corner of a PcbPoly, moving it to the gridded cursor on each
 * mouse move. The constructor copies the corner list, locks the view to grid-only moves with view
 * dragging off and interactive DRC on, marks the poly as dragged and opens an undo frame. A click
 * merges the edited corners, checks a board outline for too few corners or self-intersection
 * (restoring the copy if either fails), marks the net's connectivity stale and ends the tool.
 * Cancel ends it without recording. EndTool closes the undo frame, pours a filled poly again and
 * restores the view flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Framework;
using Framework.CadObject;
using Geom;

namespace MelriRex.ToolProcs.Pcb
{
    public class MovePolyCornerTool : IHandleMessages
    {
        SelectToolBase _selTool;
        PcbPoly _pcbPoly;
        /// <summary>
        /// Copy of the corners taken before any move, used on Click to put a rejected board outline
        /// back as it was.
        /// </summary>
        Poly _origPoly;
        int _cornerIdx;

        public MovePolyCornerTool(SelectToolBase selTool, PcbPoly pcbPoly, int corner)
        {
            _selTool = selTool;
            // These three settings hold only while the tool runs; EndTool sets each back.
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.PerformInteractiveDRC = true;
            _pcbPoly = pcbPoly;
            // A new Poly is built here so that later SetCorner calls on the live poly leave this
            // snapshot unchanged.
            _origPoly = new Poly(pcbPoly.LocalCorners);
            _cornerIdx = corner;
            _selTool.doc.SetHoveredObject(null);
            _selTool.doc.SetDraggingAndSelected(_pcbPoly);
            // Every corner move until EndTool falls inside this one undo frame, so a completed
            // drag undoes as a single step.
            CadFramework.CurrentController.OpenUndoFrame("Move poly corner");
        }

        public void EndTool(bool recordChange = true)
        {
            // Cancel passes false, so the frame closes without being recorded and the refill below
            // is skipped.
            CadFramework.CurrentController.CloseUndoFrame(recordChange);

            if (recordChange && _pcbPoly.Type == PcbPolyType.Filled)
            {
                // The fill is poured again only when the document is a PcbController; for any
                // other document the cast gives null and no pour happens.
                MelriRex.Controllers.PcbController boardMgr = _selTool.doc as MelriRex.Controllers.PcbController;
                if (boardMgr != null)
                    _pcbPoly.PourFill(boardMgr.PcbBoard);
            }

            CadFramework.Mapper.SetChecked("PcbSelect", true);
            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            _selTool.doc.PerformInteractiveDRC = false;
            Dispatcher.PopTool();
            _selTool._view.SetToolCursor("", CadFramework.Rm.GetString("MovePolyCornerTool_Select"));
            _selTool.doc.ClearDraggingAndSelected();
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(false);
                    return true;

                case "MouseMove":
                    // For a closed poly with more than three entries, the first and last entries
                    // are set to the same point together. This keeps the closing point joined to
                    // the start; for example, with Count 5 and _cornerIdx 4, entries 0 and 4 both
                    // follow the cursor.
                    if ((_cornerIdx == 0 || _cornerIdx == _pcbPoly.Count - 1) && _pcbPoly.LocalCorners.Closed
                        && _pcbPoly.Count > 3)
                    {
                        _pcbPoly.SetCorner(0, new PolyPnt(_selTool._view.CurrentGriddedLoc));
                        _pcbPoly.SetCorner(_pcbPoly.Count - 1, new PolyPnt(_selTool._view.CurrentGriddedLoc));
                    }
                    else
                    {
                        _pcbPoly.SetCorner(_cornerIdx, new PolyPnt(_selTool._view.CurrentGriddedLoc));
                    }
                    return true;

                case "ContextMenu":
                    Widgets.WpfPopupMenu menu = new Widgets.WpfPopupMenu(CadFramework.Rm.GetString
                        ("MovePolyCornerTool_MovePolyCornerTool"));
                    menu.AddTextItem("Cancel", "Cancel", "Esc");
                    menu.AddSeparator();
                    menu.AddTextItem("Properties", CadFramework.Rm.GetString("MovePolyCornerTool_Properties"), "");
                    // If msg.Extra is not a ContextMenuEventArgs, the as-cast passes null to
                    // ShowPopup.
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;

                case "Properties":
                    var boardMgr = _selTool.doc as MelriRex.Controllers.PcbController;
                    // The properties dialog takes a list of polys, so this single poly is wrapped
                    // in a one-item list.
                    var polyList = new List<PcbPoly>();
                    polyList.Add(_pcbPoly);
                    var dlg = new MelriRex.Forms.PcbPolyProps(boardMgr.PcbBoard, polyList)
                    {
                        Owner = System.Windows.Application.Current.MainWindow as MainWindow
                    };
                    dlg.ShowDialog();
                    return true;

                case "Click":
                    // The poly is reduced before the outline checks, so the corner count below is
                    // taken after merging.
                    _pcbPoly.Reduce(0, false);

                    if (_pcbPoly.Type == PcbPolyType.BoardOutline)
                    {
                        // The limit is 4 entries rather than 3, because the closed outline repeats
                        // its start point as its last entry; a triangle therefore counts as 4.
                        if (_pcbPoly.Count < 4)             // Must have at least 3 vertices to have an area
                        {
                            System.Windows.MessageBox.Show(CadFramework.Rm.GetString("BoardOutlineViolationNotEnoughVertices"));
                            // On either violation the snapshot is put back, and the tool still
                            // ends with the change recorded.
                            _pcbPoly.LocalCorners = _origPoly; // resetting will also reduce the poly back to its previous shape in case it got 
                        }                                      // reduced after the move
                        else if (_pcbPoly.LocalCorners.DoesSelfIntersect())
                        {
                            System.Windows.MessageBox.Show(CadFramework.Rm.GetString("BoardOutlineViolationSelfIntersection"));
                            _pcbPoly.LocalCorners = _origPoly;
                        }
                    }

                    // Moving a corner can change what the poly touches, so its net's connectivity
                    // is marked stale and refreshed.
                    if (_pcbPoly.Net != null)
                    {
                        _pcbPoly.Net.ConnectivityValid = false;
                        _pcbPoly.Net.RefreshNet();
                    }

                    EndTool(true);
                    return true;
            }

            // Returning false for any other message tells the caller that this tool did not
            // consume it.
            return false;
        }
    }
}
