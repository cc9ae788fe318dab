/*
 * Drags a selection of PCB objects as a group, following the grid-snapped cursor offset. The
 * constructor narrows the selection to pads, components, routes, text and polygons, and replaces
 * parts of a component with the component itself. It then collects the tracks attached to the
 * moved items and opens one undo frame for the whole move. Each Drag shifts all objects by the
 * change since the previous message, then re-pins the ends of the collected tracks to their start
 * and end objects. EndTool commits or cancels the frame and clears the Visited marks the
 * constructor set on tracks.
 */
using System.Collections.Generic;
using System.Linq;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Pcb
{
    public class MovePcbObjects : IHandleMessages
    {
        private List<DbBase> _objList;
        /// <summary>
        /// Tracks whose ends must follow the moved objects, each listed once.
        /// </summary>
        private List<Route> _endPointList;                      
        private PcbController _doc;
        private Pnt _lastCursorLoc;
        private SelectTool _selTool;
        // lets us check if comps are locked only once, not with every drag
        private bool _locksChecked;

        public MovePcbObjects(SelectTool selTool, List<DbBase> objList)
        {            
            _selTool = selTool;
            _doc = (PcbController)CurrentController;
            _objList = new List<DbBase>();
            _endPointList = new List<Route>();
            
            // Objects of other classes are dropped from the move.
            foreach (DbBase obj in objList)
            {
                switch (obj.ClassId)
                {
                    case DbClassId.PcbPad:
                    case DbClassId.PcbComp:
                    case DbClassId.PcbRoute:
                    case DbClassId.PcbText:
                    case DbClassId.PcbPoly:
                        AddObjectToList(obj);
                        break;
                }

            }
            // list of endpoints to set,clear visited flags
            // after list built we can find endpoints

            foreach (DbBase obj in _objList)
            {
                // Visited keeps a track from being listed twice when more than one object reaches
                // it; EndTool clears the flag again.
                if (obj is Route)
                {
                    Route track = obj as Route;
                    if (!track.Visited)
                    {
                        _endPointList.Add(track);
                        track.Visited = true;
                    }
                }
                else if (obj is Tie)
                {
                    // A standalone pad or tie has no component to carry its tracks, so list them here.
                    foreach (Route tr in (obj as Tie).TrackList)
                    {
                        if (!tr.Visited)
                        {
                            _endPointList.Add(tr);
                            tr.Visited = true;
                        }
                    }
                }
                else if (obj is Comp)
                {
                    Comp comp = obj as Comp;
                    foreach (Pad p in comp.Pads)
                    {
                        foreach (Route tr in p.TrackList)
                        {
                            if (!tr.Visited)
                            {
                                _endPointList.Add(tr);
                                tr.Visited = true;
                            }
                        }
                    }
                }
            }

            // Drag deltas are measured from this gridded position.
            _lastCursorLoc = _selTool._view.CurrentGriddedLoc;
            _doc.OpenUndoFrame("Move selected objects");
        }

        private void AddObjectToList(DbBase obj)
        {
            // A child of a component is swapped for the component, so picking a pad moves its
            // whole component. Contains stops duplicates when several children share a parent.
            if (obj.Parent != null && obj.Parent is Comp)
            {
                if (! _objList.Contains(obj.Parent))
                {
                    _objList.Add(obj.Parent);
                }
            }
            else
            {
                if (! _objList.Contains(obj))
                {
                    _objList.Add(obj);
                }
            }
        }

        private void FixupEndpoints()
        {
            Pnt loc;

            foreach (Route track in _endPointList)
            {
                // The first corner goes to the world location of the track's Start object and the
                // last corner to its End object, so attached tracks stretch with the move.
                loc = track.Start.WorldLocation;
                track.SetCornerLoc(0, loc);

                loc = track.End.WorldLocation;
                track.SetCornerLoc(track.Count-1, loc);

                track.Net.ConnectivityValid = false;
            }
        }

        // move an object
        private void Shift(DbBase obj, Pnt delta)
        {
            switch (obj.ClassId)
            {
                case DbClassId.PcbPad:
                case DbClassId.PcbTie:
                    // Pads are handled through Tie and share its Location.
                    Tie t = obj as Tie;
                    t.Location = t.Location + delta;
                    break;

                case DbClassId.PcbComp:
                    Comp c = obj as Comp;
                    c.Location = c.Location + delta;
                    break;

                case DbClassId.PcbRoute:
                    Route tr = obj as Route;
                    // A route has no single location, so each corner is translated.
                    for (int i = 0; i < tr.Count; i++)
                    {
                        Pnt loc = new Pnt(tr.GetCornerLoc(i));
                        loc.Translate(delta);
                        tr.SetCornerLoc(i, loc);
                    }
                    break;

                case DbClassId.PcbText:
                    PcbText txt = obj as PcbText;
                    txt.Location = txt.Location + delta;
                    break;

                case DbClassId.PcbPoly:
                    PcbPoly pl = obj as PcbPoly;
                    // The polygon's corners are copied, translated and assigned back.
                    Poly p = new Poly(pl.LocalCorners);
                    p.Translate(delta);
                    pl.LocalCorners = p;
                    break;
            }
        }

        private void EndTool(bool recordChange)
        {
            // Cancelling rolls back every shift made since the constructor opened the frame.
            if (!recordChange)
            {
                _doc.CancelFrame(true);
            }
            else
            {
                foreach(DbBase obj in _objList)
                {
                    var comp = obj as Comp;
                    if(comp!=null)
                    {
                        // Each moved component is marked as placed by the user before the frame
                        // closes, so the flag is part of the same undo step.
                        comp[SysPropId.CompPlacedByUser] = true;
                    }
                }
                _doc.CloseUndoFrame(true);
            }

            _doc.PcbBoard.RefreshCopperPours();

            Dispatcher.PopTool();
            _doc.ClearDraggingAndSelected();

            // Visited flags are reset so later tools find them cleared.
            foreach (Route route in _endPointList)
            {
                route.Visited = false;
            }

            _selTool._view.SetToolCursor("", Rm.GetString("MovePcbObjects_Select"));
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(false);
                    return true;

                case "ContextMenu":
                    WpfPopupMenu popup = new WpfPopupMenu(Rm.GetString("MovePcbObjects_MovePcbObjects"));
                    popup.AddTextItem("Cancel", "Cancel", "Esc");
                    popup.AddSeparator();
                    popup.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    return true;

                case "Drag":
                    // The lock check runs on the first Drag only. If a moved component is locked,
                    // the whole move is cancelled.
                    if (!_locksChecked && CompsLocked())
                    {
                        EndTool(false);
                        return true;
                    }
                    // The delta is incremental: a last position of (100,100) and a cursor at
                    // (150,100) shift everything by (50,0), and the new position becomes the base
                    // for the next Drag.
                    Pnt delta = _selTool._view.CurrentGriddedLoc - _lastCursorLoc;
                    foreach (DbBase obj in _objList)
                    {
                        Shift(obj, delta);
                    }
                    // Endpoints are fixed after all objects have moved, so they read the final
                    // locations.
                    FixupEndpoints();
                    _lastCursorLoc = _selTool._view.CurrentGriddedLoc;
                    return true;

                case "Click":
                case "EndDrag":
                    EndTool(true);
                    return true;
            }
            // Messages not handled here return false rather than going to the select tool.
            return false;
        }

        private bool CompsLocked()
        {
            List<string> lockedComps = new List<string>();

            foreach (Comp comp in _objList.OfType<Comp>())
            {
                // A missing lock property counts as unlocked.
                bool? locked = (bool?)comp[SysPropId.CompLocked];
                if (locked != null && (bool) locked)
                {
                    lockedComps.Add(comp.RefDes);
                }
            }
            // Set whether or not anything is locked, so the scan is not repeated on later drags.
            _locksChecked = true;
            if (lockedComps.Count > 0)
            {
                System.Windows.MessageBox.Show(Rm.GetString("MovePcbObjects_LockedComps"));
                return true;
            }
            return false;
        }
    }
}
