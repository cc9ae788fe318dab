/*
 * Inserts new corners into a PCB polygon, one after another, each following the cursor until it is
 * placed. The constructor duplicates the picked corner and places the copy after it as the
 * floating corner at _currentCrn. Every Click fixes that corner and inserts a fresh duplicate to
 * drag, so the floating corner always sits just past the last placed one. The tool ends on Cancel,
 * on a click that adds nothing, or on a broken board outline; EndTool then removes the floating
 * corner, closes the single undo frame and rebuilds net connectivity and pour fill. Layer keys and
 * the context menu change the polygon's layer and line width while the tool runs.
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
using System.Windows.Controls;
using System.Windows;
using Framework.CadObject;
using MelriRex.Forms;

namespace MelriRex.ToolProcs.Pcb
{
    public class InsertPolyCornerTool : IHandleMessages
    {
        readonly SelectToolBase _selTool;
        readonly PcbController _pcbDoc;
        readonly PcbPoly _poly;
        /// <summary>
        /// Copy of the corners taken before any change, restored when a board-outline edit turns
        /// out invalid.
        /// </summary>
        readonly Poly _origPoly;
        /// <summary>
        /// Index of the corner that moves with the cursor and has not been placed yet.
        /// </summary>
        int _currentCrn;

        public InsertPolyCornerTool(SelectToolBase selTool, PickTicket ticket)
        {
            _selTool = selTool;
            _pcbDoc = selTool.doc as PcbController;
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.PerformInteractiveDRC = true;
            _poly = ticket.BestObject as PcbPoly;
            if (_poly != null)
            {
                _origPoly = new Poly(_poly.LocalCorners);
                CadFramework.CurrentController.OpenUndoFrame("Insert poly corner");
                // When a segment was picked, BestCorner is passed through the polygon's Reverse
                // before it is used as an insertion index.
                if(ticket.PickCode == PickCode.PickSeg)
                {
                    ticket.BestCorner = _poly.Reverse(ticket.BestCorner);
                }
                _selTool.doc.SetHoveredObject(null);
                // The new corner starts on top of the picked one, so the shape does not change
                // until the mouse moves.
                _poly.InsertCorner(ticket.BestCorner+1, new PolyPnt(_poly.GetCorner(ticket.BestCorner)));
                _currentCrn = ticket.BestCorner + 1;
                _selTool.doc.SetDraggingAndSelected(_poly);
            }
        }

        /// <summary>
        /// Pass doNotDisturb as true only after _origPoly has been restored, when there is no
        /// floating corner left to remove. Otherwise the floating corner is dropped and Reduce
        /// tidies the outline. The undo frame is always recorded, even on Cancel, so corners
        /// already placed are kept.
        /// </summary>
        public void EndTool(bool doNotDisturb = false)
        {
            if (!doNotDisturb)
            {
                _poly.RemoveCorner(_currentCrn);
                _poly.Reduce(0, false);
            }
            CadFramework.CurrentController.CloseUndoFrame(true);
            if (_poly.Net != null)
            {
                _poly.Net.ConnectivityValid = false;
                _poly.Net.RefreshNet();
            }
            CadFramework.Mapper.SetChecked("PcbSelect", true);
            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            _selTool.doc.PerformInteractiveDRC = false;
            Dispatcher.PopTool();
            _selTool._view.SetToolCursor("", CadFramework.Rm.GetString("InsertPolyCrnTool_Select"));
            _selTool.doc.ClearDraggingAndSelected();
            //Calculate new pourfill
            if(_poly.Type == PcbPolyType.Filled)
                _poly.PourFill(_pcbDoc.PcbBoard);
        }

        /// <summary>
        /// Moves the polygon to newLayer and makes that layer the board's current layer too.
        /// </summary>
        public void ChangeLayer(Layer newLayer)
        {
            var pcb = _selTool.doc as PcbController;
            _poly.Layer = newLayer;
            if (pcb != null)
                pcb.PcbBoard[SysPropId.PcbCurrentLayer] = newLayer;
            if (_poly.Net != null)
            {
                _poly.Net.ConnectivityValid = false;
                _poly.Net.RefreshNet();
            }
        }

        public bool HandleMessage(CadMsg msg)
        {
            double angle;
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(doNotDisturb: false);
                    return true;
                case "MouseMove":
                    _poly.SetCorner(_currentCrn, new PolyPnt(_selTool._view.CurrentGriddedLoc));
                    return true;
                case "Click":
                    // On the last corner, a copy is inserted so that EndTool's removal of the
                    // floating corner still leaves this placed corner in the polygon.
                    if (_currentCrn == _poly.Count - 1)
                    {
                        _poly.InsertCorner(_currentCrn, new PolyPnt(_poly.GetCorner(_currentCrn)));
                        EndTool(doNotDisturb: false);
                        return true;
                    }
                    if (_currentCrn >= 1 && _currentCrn + 1 < _poly.Count)
                    {
                        var pnt = _poly.GetCorner(_currentCrn).Pnt;
                        // A click on top of a neighbouring corner adds nothing, so it ends the
                        // tool and removes the duplicate.
                        if (pnt == (_poly.GetCorner(_currentCrn - 1).Pnt) || pnt == (_poly.GetCorner(_currentCrn + 1).Pnt))
                        {
                            EndTool(doNotDisturb: false);
                            return true;
                        }
                        angle = _poly.LocalCorners.TurningAngle(_currentCrn);
                        // A straight-through corner (angle 0 or 180), such as (50,0) between (0,0)
                        // and (100,0), is kept without reducing. Otherwise Reduce runs and returns
                        // the corner's index after the cleanup.
                        if(angle != 180 && angle != 0)
                        {
                            _currentCrn = _poly.Reduce(_currentCrn, false);
                            if (_poly.Type == PcbPolyType.BoardOutline)
                            {
                                // A board outline needs more than three corners and must not cross
                                // itself; on failure the original corners come back and the tool
                                // ends.
                                if (_poly.Count <= 3)
                                {
                                    System.Windows.MessageBox.Show(CadFramework.Rm.GetString("BoardOutlineViolationNotEnoughVertices")); //Outline array is too small
                                    _poly.LocalCorners = _origPoly;
                                    EndTool(doNotDisturb: true);
                                    return true;
                                }
                                if (_poly.LocalCorners.DoesSelfIntersect())
                                {
                                    System.Windows.MessageBox.Show(CadFramework.Rm.GetString("BoardOutlineViolationSelfIntersection")); //Outlines may not self-intersect
                                    _poly.LocalCorners = _origPoly;
                                    EndTool(doNotDisturb: true);
                                    return true;
                                }
                            }
                        }
                        
                        // Starts the next floating corner right after the one just placed.
                        _poly.InsertCorner(_currentCrn + 1, new PolyPnt(_poly.GetCorner(_currentCrn)));
                        _currentCrn++;
                        if (_poly.Net != null)
                        {
                            _poly.Net.ConnectivityValid = false;
                            _poly.Net.RefreshNet();
                        }
                        return true;
                    }
                    // Reached when _currentCrn is 0 or out of range, which falls through to end
                    // the tool after the switch.
                    break;
                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("InsertPolyCrnTool_InsertCornerTool"));
                    menu.AddTextItem("Cancel", "Cancel", "Esc");
                    // Line width can be edited only for polygons that are not filled.
                    if (_poly.Type != PcbPolyType.Filled)
                    {
                        menu.AddSeparator();
                        menu.AddEditItem("ChangeWidth", CadFramework.Rm.GetString("InsertPolyCrnTool_LineWidth"), Geom.UnitFuncs.ToString(_poly.LineWidth, CadFramework.CurrentController.CurrentUnits));
                    }
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;

                case "Properties":
                    var pcb = _selTool.doc as PcbController;
                    var polys = new List<PcbPoly> { _poly };
                    if (pcb != null)
                    {
                        var form = new PcbPolyProps(pcb.PcbBoard, polys) { Owner = System.Windows.Application.Current.MainWindow as MainWindow };
                        form.ShowDialog();
                    }
                    return true;

                case "ChangeWidth":
                    if (msg.ControlValue.Length > 0)
                    {
                        // Text is parsed in the current units. An empty value is ignored, and
                        // unparsable text reports an error and keeps the old width.
                        var newWidth = UnitFuncs.Parse(msg.ControlValue, CadFramework.CurrentController.CurrentUnits);
                        if (newWidth != UnitFuncs.BadValue)
                        {
                            _poly.LineWidth = newWidth;
                            if (_poly.Net != null)
                            {
                                _poly.Net.ConnectivityValid = false;
                                _poly.Net.RefreshNet();
                            }
                        }
                        else
                        {
                            CadFramework.ErrorMessage(CadFramework.Rm.GetString("InsertPolyCrnTool_BadWidth"));
                        }
                    }
                    return true;

                case "KeyDown":
                    switch (msg.ControlValue)
                    {
                        case "N":
                            NextLayer();
                            return true;
                        case "T":
                            ChangeLayer(Layer.Top);
                            return true;
                        case "B":
                            ChangeLayer(Layer.Bot);
                            return true;
                        // Digit keys 1 to 6 pick the layer that many steps above Top.
                        case "D1":
                            ChangeLayer((byte)1 + Layer.Top);
                            return true;
                        case "D2":
                            ChangeLayer((byte)2 + Layer.Top);
                            return true;
                        case "D3":
                            ChangeLayer((byte)3 + Layer.Top);
                            return true;
                        case "D4":
                            ChangeLayer((byte)4 + Layer.Top);
                            return true;
                        case "D5":
                            ChangeLayer((byte)5 + Layer.Top);
                            return true;
                        case "D6":
                            ChangeLayer((byte)6 + Layer.Top);
                            return true;
                    }
                    return false;
                case "NextLayer":
                    NextLayer();
                    return true;
                default:
                    // Messages this tool does not handle are passed on to the select tool.
                    return _selTool.HandleMessage(msg);
            }

            EndTool(doNotDisturb: false);
            return true;
        }

        /// <summary>
        /// Moves the board's current layer to the next one and puts the polygon on it. Top goes to
        /// Bot when the board has two layers, and to (Layer)2 otherwise. The last layer (count − 1)
        /// goes to Bot, and any other layer goes up by one. With a count of 4 the order is Top, 2,
        /// 3, Bot.
        /// </summary>
        private void NextLayer()
        {
            var pcb = _selTool.doc as PcbController;
            if (pcb != null)
            {
                var innerCount = (int)_pcbDoc.PcbBoard[SysPropId.PcbLayerCount];
                Layer lastLayer = (Layer)(byte)((int)pcb.PcbBoard[SysPropId.PcbLayerCount] - 1);
                if ((Layer)(byte)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] == Layer.Top)
                {
                    if (innerCount == 2) //Use bottom layer if no inners
                        _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Bot;
                    else
                        _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = (Layer)2;
                }
                else if ((Layer)(byte)pcb.PcbBoard[SysPropId.PcbCurrentLayer] == lastLayer)
                    pcb.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Bot;
                else
                {
                    Layer curLayer = (Layer)(byte)pcb.PcbBoard[SysPropId.PcbCurrentLayer];
                    pcb.PcbBoard[SysPropId.PcbCurrentLayer] = (Layer)(byte)(curLayer + 1);
                }
                _poly.Layer = (Layer)(byte)pcb.PcbBoard[SysPropId.PcbCurrentLayer];
            }
            if (_poly.Net != null)
            {
                _poly.Net.ConnectivityValid = false;
                _poly.Net.RefreshNet();
            }

        }
    }
}
