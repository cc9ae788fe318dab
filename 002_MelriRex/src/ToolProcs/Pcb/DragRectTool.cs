/*
 * Rubber-band selection for the PCB view: a drag draws a rectangle and its release selects the
 * objects that fall fully inside it. The constructor takes a snapshot of the board's pick flags
 * and of which layers are visible, where a layer counts as visible when its color has nonzero
 * alpha. On EndDrag, GetObjectsInRect walks the object tree from the root, filtering by those
 * flags and layers. The result replaces the selection, or is toggled with Ctrl or appended with
 * Shift. The tool pops itself after a drag ends or on Cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CadCore;
using Framework;
using MelriRex.Widgets;
using MelriRex.Helpers;
using MelriRex.Controllers;
using Geom;
using Framework.CadObject;

namespace MelriRex.ToolProcs.Pcb
{
    public class DragRectTool : IHandleMessages
    {
        SelectTool _selTool;
        PickableFlags _pickFlags;
        /// <summary>
        /// Visibility per layer index, taken once at tool start; later color changes are not seen
        /// during the drag.
        /// </summary>
        bool[] _layerVis;

        public DragRectTool(SelectTool selTool)
        {
            _selTool = selTool;
            var pcb = _selTool.doc as PcbController;
            _pickFlags = (PickableFlags)pcb.PcbBoard[SysPropId.PcbPickFlags];
            _layerVis = new bool[55];
            for (int i = 0; i < 54; i++)
            {
                var color = ((CadColor?)pcb.PcbBoard[SysPropId.PcbLayerColor, i]).GetValueOrDefault();
                if (color.A > 0)
                    _layerVis[i] = true;
            }
        }

        /// <summary>
        /// Adds to selList the objects under obj that fully fit in r. The first switch returns
        /// early for any object whose class is not pickable or whose layer is hidden, which prunes
        /// its children too. Classes not named there pass straight through.
        /// </summary>
        internal void GetObjectsInRect(Rct r, DbBase obj, List<DbBase> selList)
        {
            switch (obj.ClassId)
            {
                case DbClassId.PcbPad:
                    if ((_pickFlags & PickableFlags.PadsPickable) == 0)
                        return;
                    var pcb = _selTool.doc as PcbController;
                    // A pad's effective layer depends on the board's current layer, so
                    // GetFinalLayer resolves it before the visibility lookup.
                    Layer compLayer = (Layer)(byte)pcb.PcbBoard[SysPropId.PcbCurrentLayer];
                    if (_layerVis[(byte)(obj as Pad).GetFinalLayer(compLayer)])
                        break;
                    return;

                case DbClassId.PcbComp:
                    if ((_pickFlags & PickableFlags.CompsPickable) == 0)
                        return;
                    break;

                case DbClassId.PcbRoute:
                    {
                        if ((_pickFlags & PickableFlags.RoutesPickable) == 0)
                            return;
                        var visible = false;
                        var rt = obj as Route;
                        // A route is pickable if any segment lies on a visible layer; a Rats-layer
                        // corner counts only when unconnected.
                        for (int i = 0; i < rt.Count - 1 && !visible; i++)
                        {
                            Layer layer = rt.GetCornerLayer(i);
                            if (_layerVis[(byte)layer] && (layer != Layer.Rats || !rt.GetCornerConnected(i)))
                                visible = true;
                        }
                        if (visible)
                            break;
                        return;
                    }

                // Ties are never picked by a rectangle, and neither are their children.
                case DbClassId.PcbTie:
                    return;

                case DbClassId.PcbText:
                    if ((_pickFlags & PickableFlags.TextPickable) == 0)
                        return;
                    if (_layerVis[(byte)obj.Layer])
                    {
                        break;
                    }
                    return;

                case DbClassId.PcbPoly:
                    if ((_pickFlags & PickableFlags.PolysPickable) == 0)
                        return;
                    if (_layerVis[(byte)obj.Layer])
                        break;
                    return;
            }

            bool grabChildren = false;
            // Components, schematic sections and nets are containers. They are never added for
            // being inside the rectangle; their children are visited instead.
            switch (obj.ClassId)
            {
                case DbClassId.PcbComp:
                case DbClassId.SchSection:
                case DbClassId.PcbNet:
                    grabChildren = true;
                    break;
            }

            if (!grabChildren && r.Contains(obj.WorldBounds))
            {

                // A child of a component stands for its component when components are pickable, so
                // any fully enclosed pad or text selects the whole component once. Otherwise the
                // child itself is added.
                if (obj.Parent != null && obj.Parent is Comp && (_pickFlags & PickableFlags.CompsPickable) == PickableFlags.CompsPickable)
                {
                    if (!selList.Contains(obj.Parent))
                        selList.Add(obj.Parent);
                }
                else
                    selList.Add(obj);
            }
            else
            {
                // Objects that are not fully inside, and the container classes, are searched child
                // by child.
                foreach (DbBase child in obj.ChildList)
                {
                    if (child is PcbPoly)
                    {
                        PcbPoly p = child as PcbPoly;
                        // Board outlines are skipped so a drag never selects the board outline.
                        if (p.Type == PcbPolyType.BoardOutline)
                            continue;
                    }
                    GetObjectsInRect(r, child, selList);
                }
            }
        }

        public void EndTool()
        {
            _selTool._view.ClearSelectRect();
            Dispatcher.PopTool();
        }

        public bool HandleMessage(CadMsg msg)
        {
            Rct r;
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool();
                    return true;
                case "Drag":
                    // The rectangle follows the cursor live while the drag is in progress.
                    r = new Rct(_selTool._view.DragStartLoc, _selTool._view.CurrentLoc);
                    _selTool._view.SetSelectRect(r);
                    return true;
                case "EndDrag":
                    r = new Rct(_selTool._view.DragStartLoc, _selTool._view.CurrentLoc);
                    // The drag may run in any direction from its start, so the rectangle is passed
                    // through Sanitize before the containment tests.
                    r.Sanitize();
                    //Find objs inside
                    List<DbBase> objs = new List<DbBase>();
                    GetObjectsInRect(r, _selTool.doc.RootObj, objs);
                    //Select or toggle-select those found
                    if (_selTool._view.CtrlDown)
                        _selTool.doc.ToggleSelect(objs);
                    else if (_selTool._view.ShiftDown)
                        _selTool.doc.AppendSelect(objs);
                    else
                        _selTool.doc.Select(objs);
                    EndTool();
                    return true;
                default:
                    return false;
            }
        }
    }
}
