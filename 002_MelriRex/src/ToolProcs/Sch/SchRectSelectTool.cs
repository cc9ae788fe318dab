/*
 * Rubber-band selection over the schematic's active page. Drag redraws the selection rectangle
 * from the drag start to the cursor; EndDrag normalizes it, collects every eligible object whose
 * world bounds lie inside it, then toggles, appends to or replaces the selection depending on Ctrl
 * and Shift, and pops the tool.
 */
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using System.Collections.Generic;

namespace MelriRex.ToolProcs.Sch
{
    public class SchRectSelectTool : IHandleMessages
    {
        SchSelectTool _selTool;

        /// <summary>
        /// Constructor, just save some local data shortcuts.
        /// </summary>
        /// <param name="selTool"></param>
        public SchRectSelectTool(SchSelectTool selTool)
        {
            _selTool = selTool;
            if( _selTool.Controller != null)
            {
                var ctl = _selTool.Controller;
            }
        }

        /// <summary>
        /// This function gets all of the objects. It recurses through
        /// any children.
        /// </summary>
        /// <param name="r"></param>
        /// <param name="obj"></param>
        /// <param name="selList"></param>
        internal void GetObjectsInRect(Rct r, DbBase obj, List<DbBase> selList)
        {
            Rct wb;
            // Objects flagged no-select are skipped along with their whole subtree; a missing flag
            // counts as selectable.
            if (!((bool?)obj[SysPropId.SchNoSelect]).GetValueOrDefault())
            {
                // Page and schematic containers are never selected themselves, but their children
                // are still searched.
                if ((obj.ClassId != DbClassId.SchPage) && (obj.ClassId != DbClassId.Schematic))
                {
                    wb = obj.WorldBounds;
                    if (r.Contains(wb))
                    {
                        if (!IsObjUnbound(wb))
                        {
                            selList.Add(obj);
                        }
                    }
                }

                if (obj is SchSection)
                {
                    // If the section itself was just added, its parts come with it; otherwise only
                    // its text children are searched, so a text inside a partly covered section
                    // can still be picked.
                    if ((selList.Count <= 0) || (selList[selList.Count - 1] != obj))
                    {
                        foreach (DbBase crnt in obj.ChildList)
                        {
                            if (crnt is SchText)
                            {
                                GetObjectsInRect(r, crnt, selList);
                            }
                        }
                    }
                }
                else if (!(obj is SchSymbol))
                {
                    // Symbol children are never searched; any other object is searched through all
                    // its children.
                    foreach (DbBase crnt in obj.ChildList)
                    {
                        GetObjectsInRect(r, crnt, selList);
                    }
                }
            }
        }

        bool IsObjUnbound(Rct worldBounds)
        {
            // Matches only the inverted bound with left and bottom at int.MaxValue and right and
            // top at int.MinValue, so such an object is never added.
            return (worldBounds.Left == worldBounds.Bottom) && (worldBounds.Left == int.MaxValue)
                && (worldBounds.Right == worldBounds.Top) && (worldBounds.Right == int.MinValue);
        }

        public void EndTool()
        {
            _selTool.View.ClearSelectRect();
            Dispatcher.PopTool();
        }

        public bool HandleMessage(CadMsg msg)
        {
            Rct rct;
            List<DbBase> selList;
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool();
                    break;

                case "Drag":
                    // Uses the raw cursor, not the gridded one, so the band follows the mouse
                    // exactly.
                    rct = new Rct(_selTool.View.DragStartLoc, _selTool.View.CurrentLoc);
                    _selTool.View.SetSelectRect(rct);
                    break;

                case "EndDrag":
                    rct = new Rct(_selTool.View.DragStartLoc, _selTool.View.CurrentLoc);
                    // Normalized before hit testing so a drag up or left still gives a usable
                    // rectangle.
                    rct.Sanitize();
                    selList = new List<DbBase>();
                    GetObjectsInRect(rct, _selTool.Controller.Schematic.ActivePage, selList);
                    // Ctrl toggles the found objects, Shift adds them, and otherwise they replace
                    // the current selection; Ctrl wins if both are held.
                    if (_selTool.View.CtrlDown)
                    {
                        _selTool.Controller.ToggleSelect(selList);
                    }
                    else if (_selTool.View.ShiftDown)
                    {
                        _selTool.Controller.AppendSelect(selList);
                    }
                    else
                    {
                        _selTool.Controller.Select(selList);
                    }
                    EndTool();
                    break;

                // Pass anything we don't recognize to the dealer
                default:
                    return false;
            }
            return true;
        }
    }
}
