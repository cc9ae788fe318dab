/*
 * Implements an interactive PCB measuring ruler that runs as a pushed tool on top of a select
 * tool. Clicks and mouse moves arrive through HandleMessage, and each proposed point comes from
 * GetCurrentLocation. That method applies optional grid snapping, then a 45-degree restriction
 * around the ruler's first corner, then snapping to nearby pads, polygons, text, tracks or
 * component children through tryClosestPoint and closestPoint. The ruler is a two-corner PcbPoly
 * of Ruler type shown as the dragged selection. A PcbRulerPage overlay in the main window's view
 * grid shows the measurement between its corners, and the static snap options carry over to later
 * ruler sessions.
 */
using System;
using System.Collections.Generic;
using MelriRex.Controllers;
using MelriRex.Forms;
using Framework.CadObject;
using Geom;
using Framework;
using System.Windows.Controls;
using System.Windows;

namespace MelriRex.ToolProcs.Pcb
{
    public class PcbRulerTool : IHandleMessages
    {
        #region constructor
        /// <summary>
        /// Underlying select tool; its view and document are used throughout, and unhandled
        /// messages are forwarded to it.
        /// </summary>
        private SelectTool selTool = null;
        /// <summary>
        /// Ruler line being measured; it is kept after the second click so the finished measurement
        /// stays visible, and deleted on the next new measurement or when the tool ends.
        /// </summary>
        private PcbPoly poly = null;
        private PcbRulerPage pcbRulerPage = null;
        private Grid viewGrid = null;
        /// <summary>
        /// Index of the corner that follows the cursor: 1 while a measurement is in progress, 0
        /// when idle or finished.
        /// </summary>
        int currentCrn = 0;
        /// <summary>
        /// The option flags are static, so choices made from the context menu persist across every
        /// instance of the tool.
        /// </summary>
        static bool SnapToGrid = false;
        static bool Restrict45degree = false;
        static bool SelectPins = true;
        static bool SelectPolygons = true;
        static bool SelectText = true;
        static bool SelectComponents = true;
        static bool SelectTracks = true;

        /// <summary>
        /// Search radius in board units for both grid snapping and object snapping, 0.05 inch.
        /// </summary>
        int selectDistance = Geom.Geom.InchToUnit(0.05);
        /// <summary>
        /// Line width given to the ruler polygon.
        /// </summary>
        int polyWidth = Geom.Geom.InchToUnit(0.001);
        PcbPolyType polyType = PcbPolyType.Ruler;

        public PcbRulerTool(SelectToolBase selTool)
        {
            this.selTool = selTool as SelectTool;
            // Dragging is turned off and grid-only moves on while the tool is active; EndTool
            // restores both.
            this.selTool._view.DraggingAllowed = false;
            this.selTool._view.OnlyGridMoves = true;
            this.selTool._view.SetToolCursor("RulerCursor", "Click to start measurement");
            pcbRulerPage = new PcbRulerPage();
            pcbRulerPage.VerticalAlignment = VerticalAlignment.Top;
            pcbRulerPage.HorizontalAlignment = HorizontalAlignment.Right;
            // The result page is added to the main window's ViewGrid here and removed again in
            // EndTool.
            viewGrid = Application.Current.MainWindow.FindName("ViewGrid") as Grid;
            viewGrid.Children.Add(pcbRulerPage);
        }

          
        #endregion constructor

        /// <summary>
        /// finds the absolutely-closest point to the cursor for a given object
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="curr"></param>
        /// <param name="useSnaps"></param>
        /// <returns></returns>
        private Pnt closestPoint(DbBase obj, Pnt curr, bool useSnaps)
        {
            // Snap points are tried first; the nearest one is used only if it lies within
            // selectDistance, otherwise the code falls through to the object's geometry.
            if (useSnaps)
            {
                List<Pnt> snaps = obj.GetSnapPoints();
                if (snaps.Count > 0)
                {
                    Pnt result = null;
                    int minDist = int.MaxValue;
                    int curDist;
                    foreach (Pnt p in snaps)
                    {
                        curDist = p.Distance(curr);
                        if (curDist < minDist)
                        {
                            minDist = curDist;
                            result = p;
                        }
                    }
                    if (minDist < selectDistance)
                    {
                        return result;
                    }
                }
            }

            // ClosestApproach gives a segment between the cursor and the nearest point of the
            // shape; which end equals the cursor decides the fallback result at the end.
            Shape shape = obj.GetGeometry(0, -1);
            Seg seg = shape.ClosestApproach(curr);

            //pads are round, not square
            if (obj is PcbPoly)
            {
                // For a polygon the returned point is moved from P2 toward P1 by half the line
                // width along the segment. Example: P1 (0,0), P2 (100,0) and width 40 give
                // distance 20 and the point (80,0).
                double distance = (obj as PcbPoly).LineWidth / 2;
                //spec says square, but if seglength<width, don't bother!
                if (seg.Length > distance)
                {
                    //polyshape.distance will return closest polyline segment
                    //pad/component is square, make it round and find point on circle
                    double yDist = distance * (seg.P2.X - seg.P1.X) / seg.Length;
                    double xDist = distance * (seg.P2.Y - seg.P1.Y) / seg.Length;
                    return new Pnt(seg.P2.X - (int)yDist, seg.P2.Y - (int)xDist);
                }
            }
            //routes are round, not square
            else if (obj is Route)
            {
                //polyshape.distance will return closest polyline segment
                Route route = obj as Route;
                // A route's width can differ per corner, so half the width at the segment closest
                // to the cursor is used, with the same pull-back from P2 as for polygons.
                double distance = route.GetCornerWidth((shape as Poly).ClosestSegmentIdx(curr)) / 2;
                if (seg.Length > distance)
                {
                    //route is round, not square, make it round and find point on circle
                    double yDist = distance * (seg.P2.X - seg.P1.X) / seg.Length;
                    double xDist = distance * (seg.P2.Y - seg.P1.Y) / seg.Length;
                    return new Pnt(seg.P2.X - (int)yDist, seg.P2.Y - (int)xDist);
                }
            }
            // When no width adjustment applies, the segment end that is not the cursor position is
            // returned.
            if (seg.P1 == curr)
                return seg.P2;
            else
                return seg.P1;
        }

        /// <summary>
        /// check whether or not the selected object is selectable
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private Pnt tryClosestPoint(DbBase obj, Pnt current)
        {
            // Returns the snapped point for the first matching category whose flag is on and whose
            // shape is within selectDistance of the cursor, or null when none applies.
            Shape shape = obj.GetGeometry(0, -1);
            Pnt result = null;

            if (SelectPins && obj is Pad && shape.Distance(current) < this.selectDistance)
            {
                result = this.closestPoint(obj, current, true);
            }
            else if (SelectPolygons && obj is PcbPoly && !object.ReferenceEquals(obj, this.poly) && (obj as PcbPoly).Type != PcbPolyType.Outline && shape.Distance(current) < this.selectDistance)
            {
                // Polygons exclude the ruler itself and board outlines, and they snap only to
                // their geometry, never to snap points.
                result = this.closestPoint(obj, current, false);
            }
            else if (SelectText && obj is PcbText && shape.Distance(current) < this.selectDistance)
            {
                result = this.closestPoint(obj, current, true);
            }
            else if (SelectTracks && obj is Route && shape.Distance(current) < this.selectDistance)
            {
                result = this.closestPoint(obj, current, true);
            }
            else if (SelectComponents && obj.Parent is Comp && shape.Distance(current) < this.selectDistance)
            {
                // Component membership is tested through the object's parent, so any child of a
                // Comp qualifies.
                result = this.closestPoint(obj, current, true);
            }

            return result;
        }

        /// <summary>
        /// gets location of the current cursor
        /// </summary>
        /// <returns></returns>
        private Pnt GetCurrentLocation()
        {
            // CurrentLoc is the raw cursor position and CurrentGriddedLoc the nearest grid point.
            Pnt current = selTool._view.CurrentLoc;
            Pnt gridded = selTool._view.CurrentGriddedLoc;
            Pnt mouseposition = null;

            // Grid snapping applies only when the grid point is within selectDistance of the
            // cursor.
            if (SnapToGrid && (gridded.Distance(current) < selectDistance))
            {
                current = gridded;
            }
            // While measuring, the point is projected onto the nearest multiple of 45 degrees
            // around the first corner at the same distance. The slope is treated as degrees: 30
            // rounds to 45 and 20 to 0, and Math.Round takes 22.5/45 = 0.5 to the even value,
            // giving 0.
            if (Restrict45degree && (currentCrn > 0 ))
            {
                Pnt firstpoint = poly.Corners[0];
                double angle = firstpoint.SlopeTo(current);
                int distance = firstpoint.Distance(current);
                angle = Math.Round(angle / 45) * 45;
                angle = angle * Math.PI / 180;
                current = new Pnt((int)
                    (firstpoint.X + (distance * Math.Cos(angle))),
                    (int)(firstpoint.Y + (distance * Math.Sin(angle))));
            }
            // Object snapping runs last, so a hit on a nearby object overrides both grid snapping
            // and the 45-degree restriction.
            if (SelectComponents || SelectPins || SelectPolygons || SelectText || SelectTracks)
            {
                List<QtObject<ICadObject>> underneath = new List<QtObject<ICadObject>>();
                // Candidates are gathered from the spatial map in a rectangle around the gridded
                // point; the first one that yields a point wins, in the order the map returns
                // them.
                Rct rect = new Rct(gridded, selectDistance, selectDistance);
                CadFramework.CurrentController.SpatialMap.Gather(rect, underneath);
                foreach (QtObject<ICadObject> i in underneath)
                {
                    mouseposition = tryClosestPoint(i.Item as DbBase, current);
                    if (mouseposition != null)
                    {
                        return mouseposition;
                    }
                }
            }
            return current;
        }

        /// <summary>
        /// End the ruler tool
        /// </summary>
        private void EndTool(bool recordChange = true)
        {
            // Re-checks the select command, restores the view settings, pops this tool and removes
            // the ruler line and overlay.
            CadFramework.Mapper.SetChecked("PcbSelect", true);
            selTool._view.DraggingAllowed = true;
            selTool._view.OnlyGridMoves = false;
            Dispatcher.PopTool();
            selTool.doc.ClearDraggingAndSelected();
            if (poly != null)
            {
                poly.Delete();
            }
            currentCrn = 0;
            viewGrid.Children.Remove(pcbRulerPage);
        }

        /// <summary>
        /// Message handling
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    // Cancel ends the tool and removes any ruler on screen.
                    EndTool(false);
                    return true;
                case "Click":
                    {
                        Pnt where = GetCurrentLocation();
                        // A second click fixes the moving corner and ends the measurement; the
                        // ruler stays shown until the next click starts a new one.
                        if (currentCrn > 0)
                        {
                            poly.SetCorner(currentCrn, new PolyPnt(where));
                            currentCrn = 0;
                        }
                        else
                        {
                            // Starting a new measurement deletes the previous ruler.
                            if (poly != null)
                            {
                                poly.Delete();
                            }
                            poly = new PcbPoly();
                            poly.Type = polyType;
                            PcbController doc = selTool.doc as PcbController;
                            poly.Layer = (Layer)doc.PcbBoard[SysPropId.PcbCurrentLayer];
                            poly.LineWidth = polyWidth;
                            // Both corners start at the clicked point; corner 1 then follows the
                            // cursor on MouseMove.
                            poly.AddCorner(new PolyPnt(where));
                            poly.AddCorner(new PolyPnt(where));
                            // The ruler is drawn as the dragged and selected object on the board's
                            // current layer.
                            poly.Dragging = true;
                            selTool.doc.SetDraggingAndSelected(poly);
                            currentCrn++;
                        }
                        return true;
                    }
                case "MouseMove":
                    {
                        if (currentCrn > 0 && poly != null)
                        {
                            // The overlay is refreshed with corners 0 and 1 on every move while
                            // measuring.
                            poly.SetCorner(currentCrn, new PolyPnt(GetCurrentLocation()));
                            pcbRulerPage.UpdateData(poly.GetCorner(0), poly.GetCorner(1));
                        }
                        return true;
                    }

                case "ContextMenu":
                    {
                        //create the menu
                        MelriRex.Widgets.WpfPopupMenu menu = new Widgets.WpfPopupMenu("Ruler Context Menu");
                        menu.AddTextItem("Cancel", "Cancel", "Esc");
                        menu.AddSeparator();
                        menu.AddCheckboxItem("SnapToGrid", "Snap To Grid Points", SnapToGrid);
                        menu.AddCheckboxItem("Restrict45degree", "Restrict to 45 degree angles", Restrict45degree);
                        menu.AddSeparator();
                        menu.AddTextItem("SelectAll", "Select All", "");
                        menu.AddTextItem("SelectNone", "Select None", "");
                        menu.AddSeparator();
                        menu.AddCheckboxItem("SelectPins", "Select Pins", SelectPins);
                        menu.AddCheckboxItem("SelectPolygons", "Select Polygons", SelectPolygons);
                        menu.AddCheckboxItem("SelectText", "Select Text", SelectText);
                        menu.AddCheckboxItem("SelectComponents", "Select Components", SelectComponents);
                        menu.AddCheckboxItem("SelectTracks", "Select Tracks", SelectTracks);
                        // Item names match the message cases below, each of which toggles or sets
                        // the corresponding static flag.
                        menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                        return true;
                    }
                case "SnapToGrid":
                    SnapToGrid = !SnapToGrid;
                    return true;
                case "Restrict45degree":
                    Restrict45degree = !Restrict45degree;
                    return true;
                // Select All and Select None set all five object categories at once.
                case "SelectAll":
                    SelectPins = true;
                    SelectPolygons = true;
                    SelectText = true;
                    SelectComponents = true;
                    SelectTracks = true;
                    return true;
                case "SelectNone":
                    SelectPins = false;
                    SelectPolygons = false;
                    SelectText = false;
                    SelectComponents = false;
                    SelectTracks = false;
                    return true;
                case "SelectPins":
                    SelectPins = !SelectPins;
                    return true;
                case "SelectPolygons":
                    SelectPolygons = !SelectPolygons;
                    return true;
                case "SelectText":
                    SelectText = !SelectText;
                    return true;
                case "SelectComponents":
                    SelectComponents = !SelectComponents;
                    return true;
                case "SelectTracks":
                    SelectTracks = !SelectTracks;
                    return true;
                default:
                    // Any other message goes to the underlying select tool.
                    return selTool.HandleMessage(msg);
            }
        }
    }
}
