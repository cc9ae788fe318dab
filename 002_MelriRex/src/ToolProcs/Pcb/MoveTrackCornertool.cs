/*
 * Drags an end corner of a track to the gridded cursor. When that corner is a via, it also drags
 * the via corners of other routes on the same net that lie within a search distance. The
 * constructor builds the list of route-and-corner pairs by searching the spatial map, marks every
 * involved route as dragged and opens an undo frame. Each MouseMove or Drag sets every pair's
 * corner to the same gridded point. Click or EndDrag reduces each route, marks its net's
 * connectivity stale and ends the tool. EndTool closes the undo frame and resets the view flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using Framework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;

namespace MelriRex.ToolProcs.Pcb
{
    /// <summary>
    /// Links a route to one of its corner indices, so that corners on several routes can be moved
    /// in step.
    /// </summary>
    class RouteCornerPair
    {
        public Route Route;
        public int CrnIdx;
    }

    /// <summary>
    /// Allows user to drag an end corner of a wire. If the corner ends on another (or multiple) wire and
    /// a via, then all of the other wires and the via will be moved together.
    /// </summary>
    public class MoveTrackCornerTool : IHandleMessages
    {
        SelectTool _selTool;
        /// <summary>
        /// The first entry is always the dragged corner; any further entries are via corners on
        /// other routes.
        /// </summary>
        private List<RouteCornerPair> _pairList = new List<RouteCornerPair>();
        bool _bDragging;

        public MoveTrackCornerTool(SelectTool selTool, Route track, int corner, bool dragging = false)
        {
            _selTool = selTool;
            _bDragging = dragging;
            _selTool._view.OnlyGridMoves = true;
            RouteCornerPair pair = new RouteCornerPair 
                { CrnIdx = corner, Route = track };
            _pairList.Add(pair);

            // Find the vias of other routes on the same net that sit on this corner
            bool isVia;
            int distance;
            Pnt corLoc = track.GetCornerLoc(corner);
            PcbController pcbController = (PcbController) _selTool.doc;
            if (track.IsVia(corner))
            {
                // For a via, the distance is half the default via drill plus the default spacing.
                // For example, drill 21 and spacing 8 give 10 + 8 = 18, since the integer division
                // truncates.
                distance = ((int) pcbController.PcbBoard[SysPropId.PcbDefaultViaDrill]/2)
                           + ((int) pcbController.PcbBoard[SysPropId.PcbDefaultSpacing]);

                isVia = true;
            }
            else
            {
                // For a plain corner, the distance is half its width. Because isVia is false, no
                // other routes' corners are added below.
                distance = track.GetCornerWidth(corner)/2;
                isVia = false;
            }

            // The square has sides twice the distance. It only collects candidates from the
            // spatial map; the exact distance test is done per corner below.
            Rct rct= new Rct(track.GetCornerLoc(corner), distance * 2, distance * 2);
            List<Geom.QtObject<ICadObject>> foundList = new List<QtObject<ICadObject>>();
            CadFramework.CurrentController.SpatialMap.Gather(rct, foundList);

            foreach (var qObj in foundList)
            {
                var dbObj = qObj.Item as DbBase;
                // The dragged track itself is skipped, and only Route objects on the same net are
                // considered.
                if (ReferenceEquals(dbObj, track) == false && dbObj is Route)
                {
                    var route = dbObj as Route;
                    if (route.Net == track.Net)
                    {
                        for (int i = 0; i < route.Count; i++)
                        {
                            // A corner is added only when it is also a via and lies within the
                            // distance of the dragged corner; ordinary corners of other routes
                            // stay where they are.
                            if (isVia && route.IsVia(i) && route.GetCornerLoc(i).Distance(corLoc) <= distance)
                            {
                                pair = new RouteCornerPair() {CrnIdx = i, Route = route};
                                _pairList.Add(pair);
                            }
                        }
                    }
                }
            }

            _selTool.doc.SetHoveredObject(null);
            // Every route in the pair list is marked as dragged, so all of them are shown moving
            // together.
            _selTool.doc.SetDraggingAndSelected(new List<DbBase>(_pairList.Select(p => p.Route))); 
            CadFramework.CurrentController.OpenUndoFrame("Move track corner");
        }

        public void EndTool(bool recordChange = true)
        {
            // Passing false discards the moves made since the constructor opened the frame.
            CadFramework.CurrentController.CloseUndoFrame(recordChange);
            CadFramework.Mapper.SetChecked("PcbSelect", true);
            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            _selTool.doc.PerformInteractiveDRC = false;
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

                // Delete is consumed and ignored while the drag is in progress.
                case "Delete":
                    // Don't allow delete in the middle of the drag.
                    return true;


                case "MouseMove":
                case "Drag":
                    foreach (var p in _pairList)
                    {
                        // Every pair goes to the same gridded point, each in its own Pnt, so the
                        // vias stay on top of each other.
                        p.Route.SetCornerLoc(p.CrnIdx, new Pnt(_selTool._view.CurrentGriddedLoc));
                    }

                    return true;

                case "Click":
                case "EndDrag":
                    foreach (var p in _pairList)
                    {
                        // Each route is merged after the move, and its net is marked for a
                        // connectivity update.
                        p.Route.Reduce(0, false);
                        p.Route.Net.ConnectivityValid = false;
                    }
                    EndTool();
                    return true;
            }

            return false;
        }
    }
}
