/*
 * Reshapes a PCB polygon into a circle around a fixed center while the user drags. The center is
 * the midpoint of the polygon's corners 0 and 3, and the radius follows the gridded cursor. The
 * constructor disables dragging, forces grid moves, turns on interactive DRC, opens an undo frame
 * and marks the polygon as dragged and selected; EndTool undoes each of those settings. A click
 * keeps the new shape, and Cancel closes the frame without recording it.
 */
using CadCore;
using Framework;
using MelriRex.Widgets;
using MelriRex.Helpers;
using MelriRex.Controllers;
using Geom;
using Framework.CadObject;
using System.Windows.Controls;
using System.Windows;

namespace MelriRex.ToolProcs.Pcb
{
    class CircleBoardTool : IHandleMessages
    {
        SelectToolBase _selTool;
        PcbPoly _arc;
        Pnt _center;
        /// <summary>
        /// Smallest radius allowed, 0.05 inch in database units.
        /// </summary>
        int minRadius = Geom.Geom.InchToUnit(0.05);

        public CircleBoardTool(SelectToolBase selTool, PcbPoly arc)
        {
            _selTool = selTool;
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.PerformInteractiveDRC = true;
            _arc = arc;
            // Needs at least four corners. For example, corner 0 at (0,0) and corner 3 at (100,0)
            // give the center (50,0).
            var endCorners = new Geom.Seg((Pnt)_arc.Corners[0], (Pnt)_arc.Corners[3]);
            _center = endCorners.MidPnt();
            CadFramework.CurrentController.OpenUndoFrame("Adjust Arc Radius");
            _selTool.doc.SetDraggingAndSelected(_arc);

        }

        public void EndTool(bool recordChange = true)
        {
            CadFramework.CurrentController.CloseUndoFrame(recordChange);
            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            _selTool.doc.PerformInteractiveDRC = false;
            CadFramework.Mapper.SetChecked("PcbSelect", true);
            Dispatcher.PopTool();
            _selTool.doc.ClearDraggingAndSelected();

        }

        public bool HandleMessage(CadMsg msg)
        {

            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(recordChange: false);
                    return true;
                
                case "MouseMove":
                    // With the center at (50,0) and the cursor at (50,80), the polygon becomes a
                    // circle of radius 80. Any distance at or below minRadius is raised to
                    // minRadius.
                    var p = _selTool._view.CurrentGriddedLoc;
                    var radius = _center.Distance(p);
                    if( radius <= minRadius) { radius = minRadius; }
                    var circle = new Circle(_center, radius);
                    _arc.LocalCorners = circle.ToPoly();
                    return true;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu("Modify arc");
                    // The Cancel item sends the Cancel message handled above.
                    menu.AddTextItem("Cancel", "Cancel", "Esc");
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;
                case "Click":
                    EndTool(recordChange: true);
                    return true;
                default:
                    return false;
            }
        }
    }
}
