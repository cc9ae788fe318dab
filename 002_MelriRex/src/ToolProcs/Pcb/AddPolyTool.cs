/*
 * Draws polygons on the current PCB layer, either as outlines or as filled shapes. The first click
 * creates a PcbPoly with two corners at the gridded cursor, and _currentCrn points at the second
 * corner, which MouseMove keeps moving. Each later click fixes that corner by appending another
 * one. Clicking corner 0 again, clicking twice on one spot, Cancel or the ClosePoly menu item end
 * the shape through FinishAddingPoly. That method adds the shape to the document in an undo frame
 * or discards it when too small, and for filled shapes it pours the fill and opens the property
 * form. The chosen type persists for later shapes through _lastType.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Framework;
using Framework.CadObject;
using Geom;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using Path=System.IO.Path;
using MelriRex.Forms;
using MelriRex.Widgets;
using MelriRex.Controllers;

namespace MelriRex.ToolProcs.Pcb
{
    public class AddPolyTool : IHandleMessages
    {
        private SelectToolBase _selTool;
        private PcbPoly _pcbPoly = null;
        private int _currentCrn;
        /// <summary>
        /// Default line width of 0.010 inch in internal units, from Geom.InchToUnit; nothing in
        /// this class changes it.
        /// </summary>
        private int _lastWidth = Geom.Geom.InchToUnit(0.010);
        private PcbPolyType _lastType = PcbPolyType.Outline;
        /// <summary>
        /// Set by the constructor; it forces the filled path in FinishAddingPoly even when the
        /// polygon's Type is Outline.
        /// </summary>
        private bool _isFilled = false;

        public AddPolyTool(SelectToolBase selTool, bool isFilled = false)
        {
            _selTool = selTool;
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.PerformInteractiveDRC = true;
            _selTool._view.SetToolCursor("PolyCursor", CadFramework.Rm.GetString("AddPolyTool_ClickToStart"));
            if (isFilled)
            {
                _isFilled = true;
            }
        }

        /// <summary>
        /// Runs once per polygon and leaves _pcbPoly null, so the next click starts a new shape.
        /// </summary>
        private void FinishAddingPoly()
        {
            // A filled shape that is not yet closed gets a copy of corner 0 appended before the
            // size test, which raises its Count by one.
            if (_pcbPoly.Type == PcbPolyType.Filled && !_pcbPoly.LocalCorners.Closed)
                _pcbPoly.AddCorner(new PolyPnt(_pcbPoly.GetCorner(0)));
            _pcbPoly.Dragging = false;

            // Fewer than two corners, or only two on a filled shape, is not usable and is discarded
            // instead of added.
            if (_pcbPoly.Count > 2 || (_pcbPoly.Count == 2 && _pcbPoly.Type != PcbPolyType.Filled && !_isFilled))
            {
                CadFramework.CurrentController.OpenUndoFrame("Add Polygon");
                _selTool.doc.RootObj.AddChild(_pcbPoly);
                CadFramework.CurrentController.CloseUndoFrame(true);
            }
            else
                _pcbPoly.Delete();
            _selTool.doc.ClearDraggingAndSelected();

            // Filled handling runs after the shape has been added or deleted. With two corners the
            // second is dropped; with more, a closing copy of corner 0 is appended, the type is
            // set to Filled, and the fill is poured before the property form opens.
            if (_pcbPoly.Type == PcbPolyType.Filled || _isFilled)
            {
                if (_pcbPoly.Count == 2)
                {
                    _pcbPoly.RemoveCorner(1);
                }
                else if(_pcbPoly.Count > 2)
                {
                    _pcbPoly.AddCorner(new PolyPnt(_pcbPoly.GetCorner(0)));   // Close the polygon
                    _pcbPoly.Type = PcbPolyType.Filled;
                    MelriRex.Controllers.PcbController pcbDoc = _selTool.doc as MelriRex.Controllers.PcbController;
                    _pcbPoly.PourFill(pcbDoc.PcbBoard);                       // Pour the polygon

                    PropForm form = new PropForm(pcbDoc, _pcbPoly, true, true);
                    form.ShowPropDialog();
                }
            }
            _pcbPoly = null;
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    if (_pcbPoly == null)
                    {
                        CadFramework.Mapper.SetChecked("PcbSelect", true);
                        _selTool._view.DraggingAllowed = true;
                        _selTool._view.OnlyGridMoves = false;
                        Dispatcher.PopTool();
                        _selTool.doc.ClearDraggingAndSelected();
                    }
                    else
                    {
                        // Cancel during a shape drops the rubber-band corner that follows the
                        // cursor, lets Reduce tidy the rest, then finishes; with no shape, it
                        // restores dragging and free moves and leaves the tool.
                        _pcbPoly.RemoveCorner(_currentCrn);
                        _pcbPoly.Reduce(0, false);
                        FinishAddingPoly();
                    }
                    break;

                case "Click":
                    if (_pcbPoly == null)
                    {
                        // A new shape takes the remembered type, the current board layer and the
                        // stored width; both corners start at the gridded cursor so corner 1 can
                        // follow the mouse.
                        _pcbPoly = new PcbPoly();
                        _pcbPoly.Type = _lastType;

                        MelriRex.Controllers.PcbController pcbDoc = _selTool.doc as MelriRex.Controllers.PcbController;
                        _pcbPoly.Layer = (Layer)pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer];

                        _pcbPoly.LineWidth = _lastWidth;
                        _pcbPoly.AddCorner(new PolyPnt(_selTool._view.CurrentGriddedLoc));
                        _pcbPoly.AddCorner(new PolyPnt(_selTool._view.CurrentGriddedLoc));
                        _pcbPoly.Dragging = true;
                        _currentCrn = 1;
                        _selTool.doc.SetDraggingAndSelected(_pcbPoly);
                    }
                    else
                    {
                        PolyPnt lastPnt = _pcbPoly.GetCorner(_pcbPoly.Count - 1);
                        PolyPnt prevPnt = _pcbPoly.GetCorner(_pcbPoly.Count - 2);
                        // Example: after a click at (5,5), the last two corners are both (5,5); a
                        // second click there without moving the mouse closes the shape to corner 0
                        // and finishes it.
                        if (lastPnt.Pnt == prevPnt.Pnt && lastPnt.Pnt == _selTool._view.CurrentGriddedLoc)
                        {
                            _pcbPoly.AddCorner(new PolyPnt(_pcbPoly.GetCorner(0)));
                            FinishAddingPoly();
                        }
                        else
                        {
                            // Appending fixes the dragged corner where it is and starts a new
                            // moving one; reaching corner 0's location again ends the shape, so
                            // clicking back on the start point closes it.
                            _pcbPoly.AddCorner(new PolyPnt(_selTool._view.CurrentGriddedLoc));
                            _currentCrn++;
                            PolyPnt firstPnt = _pcbPoly.GetCorner(0);
                            if (firstPnt.Pnt == _selTool._view.CurrentGriddedLoc)
                            {
                                FinishAddingPoly();
                            }
                        }
                    }
                    break;

                case "MouseMove":
                    if (_pcbPoly != null)
                        _pcbPoly.SetCorner(_currentCrn, new PolyPnt(_selTool._view.CurrentGriddedLoc));
                    break;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("AddPolyTool_PolygonTool"));
                    menu.AddTextItem("Cancel", "Cancel", "Esc");
                    menu.AddSeparator();
                    // The Filled choice appears only once an outline has more than two corners; a
                    // filled setting always offers switching back to a polyline.
                    if (_lastType == PcbPolyType.Outline)
                    {
                        if (_pcbPoly != null && _pcbPoly.Count > 2)
                        {
                            menu.AddTextItem("FilledPoly", CadFramework.Rm.GetString("AddPolyTool_SolidFilled"), "");
                        }
                    }
                    else
                    {
                        menu.AddTextItem("LinePoly", CadFramework.Rm.GetString("AddPolyTool_Polyline"), "");
                    }
                    if (_pcbPoly != null)
                    {
                        menu.AddTextItem("ClosePoly", CadFramework.Rm.GetString("AddPolyTool_ClosePoly"), "");
                    }

                    if (_pcbPoly != null)
                    {
                        menu.AddSeparator();
                        menu.AddTextItem("Properties", CadFramework.Rm.GetString("AddPolyTool_Properties"), "");
                    }
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    break;

                case "ClosePoly":
                    // The moving corner is dropped first; a closing copy of corner 0 is added only
                    // if at least two corners remain.
                    _pcbPoly.RemoveCorner(_currentCrn);
                    if (_pcbPoly.Count > 1)
                    {
                        PolyPnt cp = _pcbPoly.GetCorner(0);
                        _pcbPoly.AddCorner(new PolyPnt(cp));
                    }
                    FinishAddingPoly();
                    break;

                case "LayerChanged":
                    // Layer switches apply to the shape in progress; with no shape, the next click
                    // reads the current layer anyway.
                    if (_pcbPoly != null)
                    {
                        MelriRex.Controllers.PcbController pcbDoc = _selTool.doc as MelriRex.Controllers.PcbController;
                        _pcbPoly.Layer = (Layer)pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer];
                    }
                    break;

                // Both the current shape and later shapes pick up the chosen type.
                case "FilledPoly":
                    if (_pcbPoly != null)
                        _pcbPoly.Type = PcbPolyType.Filled;
                    _lastType = PcbPolyType.Filled;
                    break;

                case "LinePoly":
                    if (_pcbPoly != null)
                        _pcbPoly.Type = PcbPolyType.Outline;
                    _lastType = PcbPolyType.Outline;
                    break;

                // Opens the property dialog on the shape in progress, passed as a one-item list,
                // modal over the main window.
                case "Properties":
                    {
                        MelriRex.Controllers.PcbController pcbDoc = _selTool.doc as MelriRex.Controllers.PcbController;
                        List<PcbPoly> polyList = new List<PcbPoly>();
                        polyList.Add(_pcbPoly);
                        PcbPolyProps form = new PcbPolyProps(pcbDoc.PcbBoard, polyList);
                        form.Owner = System.Windows.Application.Current.MainWindow as MainWindow;

                        form.ShowDialog();
                        return true;
                    }

                default:
                    return _selTool.HandleMessage(msg);
            }
            return true;
        }


    }
}
