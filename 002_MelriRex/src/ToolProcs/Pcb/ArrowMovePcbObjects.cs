/*
 * Moves a set of selected PCB objects by whole grid steps in response to arrow keys, keeping
 * attached tracks joined to the pads that move. The constructor narrows the selection to movable
 * objects, replaces component children with their component, and gathers every route whose end
 * corners must follow a moved pad, marking each with Visited so it is listed once. It then opens
 * an undo frame. Each arrow message shifts all listed objects and re-snaps the collected route
 * ends. Releasing an arrow key closes the frame and pops the tool, while Cancel or a locked
 * component discards the frame; both clear the Visited marks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CadCore;
using Framework;
using MelriRex.Widgets;
using MelriRex.Helpers;
using MelriRex.Controllers;
using Geom;
using System.Windows.Input;
using System.Windows;
using Framework.CadObject;

namespace MelriRex.ToolProcs.Pcb
{
    public class ArrowMovePcbObjects : IHandleMessages
    {
        /// <summary>
        /// Select tool that pushed this one; supplies the view for grid size, cursor location and
        /// tool cursor.
        /// </summary>
        SelectTool _selTool;
        CommonController _doc;
        Pnt _lastCursorLoc;
        /// <summary>
        /// Objects to shift, without duplicates; a pad, text or other child of a component is
        /// stored as its component so it moves only once.
        /// </summary>
        List<DbBase> _objList;
        /// <summary>
        /// Routes whose first and last corners are re-snapped after each step; each route appears
        /// once thanks to its Visited flag.
        /// </summary>
        List<Route> _endPointList;
        /// <summary>
        /// Set after the first arrow press so the lock check and its message box happen only once
        /// per tool run.
        /// </summary>
        bool _locksChecked = false;

        public ArrowMovePcbObjects(SelectTool selTool, List<DbBase> objList)
        {
            _selTool = selTool;
            _doc = _selTool.doc;
            _objList = new List<DbBase>();
            _endPointList = new List<Route>();
            foreach (var obj in objList)
            {
                // Only these classes are movable; any other class in the selection is dropped.
                switch (obj.ClassId)
                {
                    case DbClassId.PcbComp:
                    case DbClassId.PcbRoute:
                    case DbClassId.PcbPad:
                    case DbClassId.PcbText:
                    case DbClassId.PcbPoly:
                        AddObjectToList(obj);
                        break;
                }
            }

            //Find all the connected routes
            foreach (var item in _objList)
            {
                // A selected route is listed so its ends can be pulled back onto its Start and End
                // after the whole route has been translated.
                if(item is Route)
                {
                    var route = item as Route;
                    if(!route.Visited)
                    {
                        _endPointList.Add(route);
                        route.Visited = true;
                    }
                }
                else if(item is Tie)
                {
                    // A standalone pad has no component to carry its tracks, so list them here.
                    foreach(var track in (item as Tie).TrackList)
                    {
                        // Visited guards against listing a track twice when both its end pads
                        // belong to moved objects.
                        if(!track.Visited)
                        {
                            _endPointList.Add(track);
                            track.Visited = true;
                        }
                    }
                }
                else if(item is Comp)
                {
                    // A component's tracks hang off its pads, so every track of every pad is
                    // collected.
                    var comp = item as Comp;
                    foreach(var pad in comp.Pads)
                    {
                        foreach(var track in pad.TrackList)
                        {
                            if(!track.Visited)
                            {
                                _endPointList.Add(track);
                                track.Visited = true;
                            }
                        }
                    }
                }
            }

            _doc = (PcbController)CadFramework.CurrentController;
            _lastCursorLoc = _selTool._view.CurrentGriddedLoc;

            // This frame stays open across every step until EndTool either closes it as one
            // undoable move or cancels it.
            CadFramework.CurrentController.OpenUndoFrame("Move selected objects");
        }

        /// <summary>
        /// Substitutes the parent component when there is one, and ignores an object or parent
        /// already present.
        /// </summary>
        private void AddObjectToList(DbBase obj)
        {
            if(obj.Parent != null && obj.Parent is Comp)
            {
                if(!_objList.Contains(obj.Parent))
                {
                    _objList.Add(obj.Parent);
                }
            }
            else
            {
                if(!_objList.Contains(obj))
                {
                    _objList.Add(obj);
                }
            }
        }

        /// <summary>
        /// Sets corner 0 and the last corner of each collected route to the world location of its
        /// Start and End, so the track follows its pads while inner corners stay put. The route's
        /// net is flagged for a connectivity rebuild.
        /// </summary>
        void FixupEndpoints()
        {
            Pnt p;
            foreach (var route in _endPointList)
            {
                p = route.Start.WorldLocation;
                route.SetCornerLoc(0, p);
                p = route.End.WorldLocation;
                route.SetCornerLoc(route.Count - 1, p);
                route.Net.ConnectivityValid = false;
            } 
        }

        void Shift(DbBase obj, Pnt delta)
        {
            switch (obj.ClassId)
            {
                // Pads and ties are both moved through the Tie type.
                case DbClassId.PcbPad:
                case DbClassId.PcbTie:
                    var pad = obj as Tie;
                    pad.Location += delta;
                    break;
                case DbClassId.PcbComp:
                    var comp = obj as Comp;
                    comp.Location += delta;
                    // Marks the component as placed by the user once it has been moved.
                    comp[SysPropId.CompPlacedByUser] = true;
                    break;
                case DbClassId.PcbRoute:
                    var route = obj as Route;
                    // Every corner is translated on a copy of its point and written back.
                    for (int i = 0; i < route.Count; i++)
                    {
                        Pnt p = new Pnt(route.GetCornerLoc(i));
                        p.Translate(delta);
                        route.SetCornerLoc(i, p);
                    }
                    break;
                case DbClassId.PcbText:
                    {
                        PcbText text = obj as PcbText;
                        text.Location += delta;
                        break;
                    }
                case DbClassId.PcbPoly:
                    {
                        PcbPoly poly  = obj as PcbPoly;
                        for (int i = 0; i < poly.Count; i++)
                        {
                            PolyPnt p = new PolyPnt(poly.GetCorner(i));
                            p.Translate(delta);
                            poly.SetCorner(i, p);
                        }
                        // A filled polygon's pour is recomputed at its new position against the
                        // board.
                        if (poly.Type == PcbPolyType.Filled)
                        {
                            poly.PourFill((_doc as PcbController).PcbBoard);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Closes the undo frame when the move is kept, otherwise cancels it. It then pops this
        /// tool, clears the Visited marks so later tools see clean routes, and restores the select
        /// cursor.
        /// </summary>
        void EndTool(bool recordChange)
        {
            if (!recordChange)
            {
                CadFramework.CurrentController.CancelFrame(false);
            }
            else
            {
                CadFramework.CurrentController.CloseUndoFrame(true);
            }

            Dispatcher.PopTool();

            foreach (var route in _endPointList)
            {
                route.Visited = false;
            }

            _selTool._view.SetToolCursor("", CadFramework.Rm.GetString("MovePcbObjects_Select"));
        }

        public bool HandleMessage(CadMsg msg)
        {
            Pnt delta;
            switch (msg.Message)
            {
                // Cancel throws away every step taken so far.
                case "Cancel":
                    EndTool(false);
                    return true;
                case "Left":
                case "Right":
                case "Up":
                case "Down":
                    // The first arrow press checks locks; a locked component aborts the whole
                    // move, including unlocked objects.
                    if(!_locksChecked && CompsLocked())
                    {
                        EndTool(false);
                        return true;
                    }
                    break;
                case "KeyUp":
                    KeyEventArgs e = msg.Extra as KeyEventArgs;
                    // Releasing an arrow key ends the move and records it as one undo step. Any
                    // other key release is consumed without effect.
                    if(e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
                    {
                        EndTool(true);
                        return true;
                    }
                    return true;
            }

            delta = null;
            // The test is equality, so Shift held together with Ctrl or Alt counts as not shifted.
            bool shiftDown = Keyboard.Modifiers == ModifierKeys.Shift;
            switch (msg.Message)
            {
                case "Left":
                    {
                        // One grid step, or ten with Shift. With a grid X size of 25 units,
                        // Shift+Left gives a delta of (-250, 0). Up adds to Y and Down subtracts.
                        int pixels = shiftDown ? 10 : 1;
                        delta = new Pnt(-pixels * _selTool._view.GridSize.X, 0);
                        break;
                    }
                case "Right":
                    {
                        int pixels = shiftDown ? 10 : 1;
                        delta = new Pnt(pixels * _selTool._view.GridSize.X, 0);
                        break;
                    }
                case "Up":
                    {
                        int pixels = shiftDown ? 10 : 1;
                        delta = new Pnt(0, pixels * _selTool._view.GridSize.Y);
                        break;
                    }
                case "Down":
                    {
                        int pixels = shiftDown ? 10 : 1;
                        delta = new Pnt(0, -pixels * _selTool._view.GridSize.Y);
                        break;
                    }
            }

            // Delta stays null for any message not handled above, and the method then returns
            // false.
            if (delta != null)
            {
                foreach (var dbBase in _objList)
                {
                    Shift(dbBase, delta);
                }

                FixupEndpoints();
                _lastCursorLoc = _selTool._view.CurrentGriddedLoc;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A component counts as locked only when CompLocked reads exactly true; a null or false
        /// value leaves it movable. The check marks itself done whatever the outcome.
        /// </summary>
        private bool CompsLocked()
        {
            List<string> refDeses = new List<string>();
            foreach(var comp in _objList.OfType<Comp>())
            {
                if ((bool?)comp[SysPropId.CompLocked] == true)
                {
                    refDeses.Add(comp.RefDes);
                }
            }

            _locksChecked = true;

            if(refDeses.Count > 0)
            {
                MessageBox.Show(CadFramework.Rm.GetString("MovePcbObjects_LockedComps"));
                return true;
            }

            return false;
        }
    }
}
