/*
 * Drives interactive routing of one route toward its end pad. The constructor opens an undo frame
 * and picks the layer, width and spacing for the new copper. It then inserts a floating corner
 * that follows the mouse, and HandleMessage edits the route corner by corner until a finishing
 * message calls EndTool. Throughout, _crnIdx indexes that floating corner and corner _crnIdx-1 is
 * the last committed one. The layer stored on a corner is the layer of the segment leaving it, so
 * the unrouted remainder carries Layer.Rats. Messages not handled here fall through to the
 * SelectTool passed to the constructor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Geom;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using MelriRex.Controllers;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Pcb
{
    public class RouteConnTool : IHandleMessages
    {
        private SelectTool _selTool;
        private Route _route;
        /// <summary>
        /// The route's end cast to Pad; Click measures the floating corner's distance to it to
        /// decide whether the route has connected.
        /// </summary>
        private Pad _target;
        /// <summary>
        /// Index of the floating corner that tracks the mouse; after the constructor it is at least
        /// 1, because the floating corner is inserted after the starting one.
        /// </summary>
        private int _crnIdx;
        /// <summary>
        /// Layer for new segments; whenever the tool changes it, the board's current layer is
        /// brought into line.
        /// </summary>
        private Layer _layer;
        /// <summary>
        /// Width given to each committed segment; the board default is used when this would be
        /// zero.
        /// </summary>
        private int _width;
        private PcbController _pcbDoc;
        /// <summary>
        /// Net spacing or the board default, used here only to fill the context menu's spacing
        /// field when the net has none.
        /// </summary>
        private int _spacing;

        /// <summary>
        /// crnIdx is the corner routing resumes from; with reverse set, the route is reversed first
        /// and Reverse supplies that corner's new index, so routing runs from Start toward End.
        /// </summary>
        public RouteConnTool(SelectTool selTool, Route track, int crnIdx, bool reverse)
        {
            _selTool = selTool;
            if (_selTool.doc is PcbController)
                _pcbDoc = _selTool.doc as PcbController;

            // These view and document settings are restored by EndTool.
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.PerformInteractiveDRC = true;
            _selTool.doc.SetHoveredObject(null);

            _route = track;

            if (reverse)
                crnIdx = _route.Reverse(crnIdx);

            _crnIdx = crnIdx;

            var fromLoc = _route.Start.WorldLocation;

            _target = _route.End as Pad;

            // Starting at the first corner: the start pad picks the layer from the board's current
            // layer, and the board's current layer is moved to it if the two differ.
            if (crnIdx == 0)
            {
                var startPad = track.Start as Pad;
                _layer = startPad.GetFinalLayer((Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer]);
                if (_layer != (Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer])
                    _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = _layer;
                _width = _route.Net.Width;
                _spacing = _route.Net.Spacing;
            }
            else
            {
                // Resuming mid-route: the new copper takes the width of the segment that ends at
                // this corner, which is stored on corner crnIdx-1.
                _width = _route.Corners[crnIdx-1].Width;
                _spacing = _route.Net.Spacing;

                // After a fanout via the previous segment's layer is not reused; routing continues
                // on whatever layer is current.
                if (_route.IsCornerFanoutVia(crnIdx))
                {
                    _layer = (Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer];
                } 
                else
                { 
                    _layer = _route.Corners[crnIdx-1].Layer;
                    if (_layer != (Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer])
                        _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = _layer;
                }
            }

            // Layer.Rats marks unrouted segments, so copper drawn from here goes on Top instead.
            if (_layer == Layer.Rats)
                _layer = Layer.Top;
            // Zero means unset, so the board default is used; a missing default gives 0 through
            // GetValueOrDefault.
            if (_width == 0)
                _width = ((int?)_pcbDoc.PcbBoard[SysPropId.PcbDefaultTraceWidth]).GetValueOrDefault();
            if (_spacing == 0)
                _spacing = ((int?)_pcbDoc.PcbBoard[SysPropId.PcbDefaultSpacing]).GetValueOrDefault();

            _selTool.doc.SetDraggingAndSelected(_route);

            // Opened here and closed by EndTool, so every edit until the tool ends undoes as one
            // step.
            CurrentController.OpenUndoFrame("Route wire");
            // Commits the starting corner: the segment leaving it gets the chosen layer and width.
            _route.SetCornerLayer(_crnIdx, _layer);
            _route.SetCornerWidth(_crnIdx, _width);

            // Add another unused corner to db pickup all mouse movement
            var snapAngle = _pcbDoc.PcbBoard[SysPropId.PcbGridSize] as Pnt;
            // The floating corner starts at the mouse location, angle-snapped from the route start
            // with the grid size's X component.
            var angIns = Pnt.AngleSnap(fromLoc, _selTool._view.CurrentLoc, 45, snapAngle.X);
            // Layer.Rats marks the segment leaving the floating corner as still unrouted.
            var corner = new Crn(angIns, _width, Layer.Rats);
            _route.InsertCorner(_crnIdx+1, corner);
            // From here on _crnIdx points at the floating corner.
            _crnIdx++;
        }

        /// <summary>
        /// Every path that finishes routing ends here: it closes the constructor's undo frame,
        /// checks the PcbSelect command, resets the view and DRC settings and pops this tool.
        /// </summary>
        private void EndTool()
        {
            CurrentController.CloseUndoFrame(true);
            Mapper.SetChecked("PcbSelect", true);

            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            _selTool.doc.PerformInteractiveDRC = false;
            Dispatcher.PopTool();

            _selTool.doc.ClearDraggingAndSelected();
            _selTool._view.SetToolCursor("", Rm.GetString("RouteConnTool_Select"));
        }

        /// <summary>
        /// Drops the floating corner and makes the last committed corner the floating one by giving
        /// its outgoing segment Layer.Rats. With _crnIdx 3, corner 3 is removed, corner 2 becomes
        /// Rats and _crnIdx becomes 2. The guard keeps the starting corner.
        /// </summary>
        private void RipbackLastSeg()
        {
            if (_crnIdx > 1)
            {
                _route.SetCornerLayer(_crnIdx-1, Layer.Rats);
                _route.RemoveCorner(_crnIdx--);
            }
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                // Removes the floating corner, leaves the segment from the last committed corner
                // unrouted, and runs Reduce from that corner before ending.
                case "Cancel":
                    _route.RemoveCorner(_crnIdx);
                    _route.Net.ConnectivityValid = false;
                    _route.SetCornerLayer(_crnIdx - 1, Layer.Rats);
                    _route.Reduce(_crnIdx - 1, true);
                    EndTool();
                    return true;

                case "Delete":
                // Same net effect as Backspace: the floating corner goes first, then the new last
                // corner's segment becomes Rats.
                case "EditDelete":
                    if (_crnIdx > 1)
                    {
                        _route.RemoveCorner(_crnIdx);
                        _crnIdx--;
                        _route.SetCornerLayer(_crnIdx, Layer.Rats);
                    }
                    return true;

                case "Can_LayerCombo":
                    return true;

                case "LayerChanged":
                    var newLayer = (Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer];
                    // Only layers from Top to Bot are accepted; this relies on the Layer enum
                    // placing the inner layers between them.
                    if (newLayer < Layer.Top || newLayer > Layer.Bot)
                        return true;

                    // With only the start corner committed and a start on a single layer, a
                    // zero-length segment on the start's own layer is inserted at the start point.
                    // The new layer then begins at corner 1, and the floating corner shifts to
                    // index 2.
                    if (_crnIdx == 1)
                    {
                        var loc = _route.Start.Layer;
                        if (loc != Layer.AllLayers && loc != newLayer)
                        {
                            _route.SetCornerLayer(0, loc);

                            var corner2 = new Crn(_route.GetCornerLoc(0), _width, newLayer);
                            _route.InsertCorner(1, corner2);
                            _crnIdx++;
                        }
                    }

                    // The pending segment, from the last committed corner to the mouse, moves to
                    // the new layer.
                    _route.SetCornerLayer(_crnIdx - 1, newLayer);
                    _route.Net.ConnectivityValid = false;
                    _layer = newLayer;
                    return false;


                case "MouseMove":
                {
                    Pnt iLoc;
                    // Ctrl gives a free grid-snapped point. Otherwise AngleSnap2 places the corner
                    // relative to both neighbours, which needs a corner after the floating one.
                    if (_selTool._view.CtrlDown)
                    {
                        iLoc = _selTool._view.CurrentLoc;
                        iLoc.SnapToGrid(_selTool._view.GridSize.X);
                    }
                    else
                        iLoc = Pnt.AngleSnap2(_route.GetCornerLoc(_crnIdx-1), _route.GetCornerLoc(_crnIdx+1), _selTool._view.CurrentLoc, 45, 90, _selTool._view.GridSize.X);

                    _route.SetCornerLoc(_crnIdx, iLoc);
                    return true;
                }

                case "Backspace":
                    RipbackLastSeg();
                    return true;


                case "BeginDrag":
                case "Click":
                {
                    var lastCrnOfTrack = _route.GetCorner(_crnIdx);
                    // Distance to the end pad on the pending segment's layer, less half the trace
                    // width (integer division). With width 10, a corner 5 units from the pad gives
                    // 5 - 5 = 0, which counts as connected.
                    var dist = _target.Distance(lastCrnOfTrack.Location, _route.GetCornerLayer(_crnIdx-1)) - lastCrnOfTrack.Width / 2;

                    if (dist <= 0)
                    {
                        // We have a connection
                        _route.SetCornerLayer(_crnIdx, _layer);
                        // The finished route is passed to Reduce from corner 0.
                        _route.Reduce(0, false);
                        _route.Net.ConnectivityValid = false;
                        EndTool();
                    }
                    else if (_crnIdx < _route.Count - 1)
                    {
                        // Reduce returns the index the committed corner now has, and that becomes
                        // _crnIdx.
                        _crnIdx = _route.Reduce(_crnIdx, true);

                        _route.SetCornerLayer(_crnIdx, _layer);
                        _route.SetCornerWidth(_crnIdx, _width);
                        // A new floating corner starts on top of the committed one, with
                        // Layer.Rats for the still unrouted remainder.
                        var corner = new Crn(lastCrnOfTrack.Location, _width, Layer.Rats);
                        _route.InsertCorner(++_crnIdx, corner);
                        _route.Net.ConnectivityValid = false;  
                        
                        // If at least two corners follow the new floating corner and the nearer
                        // one lies within one trace width, the click joins it. The floating corner
                        // takes the previous segment's layer and routing ends.
                        if (_crnIdx < _route.Count-2)
                        {
                            if (_route.GetCornerLoc(_crnIdx).Distance(_route.GetCornerLoc(_crnIdx+1)) <= _width)
                            {
                                    _route.SetCornerLayer(_crnIdx, _route.GetCornerLayer(_crnIdx-1));
                                    _route.Reduce(0, false);
                                    EndTool();
                            }
                        }
                 }
                    return true;
                }

                case "DoubleClick":
                    // Finishes wherever the mouse is: the floating corner is committed on the
                    // current layer and routing ends without reaching the pad.
                    _route.SetCornerLayer(_crnIdx, _layer);
                    _route.Reduce(0, false);
                    _route.Net.ConnectivityValid = false;
                    EndTool();
                    return true;

                case "ContextMenu":
                {
                    // Each item id is a message name handled further down; the edit handlers read
                    // the typed text from msg.ControlValue.
                    var popup = new WpfPopupMenu(Rm.GetString("RouteConnTool_RouteTool"));
                    popup.AddTextItem("Cancel", "Cancel", "Esc");
                    popup.AddSeparator();
                    popup.AddTextItem("FanoutVia", Rm.GetString("RouteConnTool_FanoutViaHere"), "F");
                    popup.AddTextItem("NextLayer", Rm.GetString("RouteConnTool_NextLayer"), "N");
                    popup.AddEditItem("ChangeNetName", Rm.GetString("RouteConnTool_NetName"), _route.Net.Name);
                    // Zero net width or spacing means unset, so the tool's own value is shown
                    // instead.
                    popup.AddEditItem("ChangeNetWidth", Rm.GetString("RouteConnTool_NetWidth"), UnitFuncs.ToString(_route.Net.Width == 0 ? _width : _route.Net.Width, CurrentController.CurrentUnits));
                    popup.AddEditItem("ChangeNetSpacing", Rm.GetString("RouteConnTool_NetSpacing"), UnitFuncs.ToString(_route.Net.Spacing == 0 ? _spacing : _route.Net.Spacing, CurrentController.CurrentUnits));
                    popup.AddSeparator();
                    popup.AddEditItem("ChangeSegmentWidth", Rm.GetString("RouteConnTool_SegmentWidth"), UnitFuncs.ToString(_route.GetCornerWidth(_crnIdx), CurrentController.CurrentUnits));
                    popup.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;
                }

                case "ChangeNetName":
                {
                    // Names are trimmed and upper-cased. The change is refused only when a
                    // different board child already has that name, so keeping the net's current
                    // name passes.
                    var newName = msg.ControlValue.Trim();
                    newName = newName.ToUpper();
                    var nextGroup = _pcbDoc.PcbBoard.FindChild(newName);
                    if (nextGroup != null && !ReferenceEquals(nextGroup, _route.Net))
                        ErrorMessage(Rm.GetString("RouteConnTool_BadNetName"));
                    else
                        _route.Net.Name = newName;
                    return true;
                }

                case "ChangeNetWidth":
                    if (msg.ControlValue.Length > 0)
                    {
                        // Empty input is ignored, and unparsable or zero widths are rejected. A
                        // valid width also becomes _width, so later committed segments use it.
                        var width = UnitFuncs.Parse(msg.ControlValue, CurrentController.CurrentUnits);
                        if (width == UnitFuncs.BadValue || width == 0)
                            ErrorMessage(Rm.GetString("RouteConnTool_BadNetWidth"));
                        else
                        {
                            _route.Net.Width = width;
                            _route.Net.ConnectivityValid = false;
                            _width = width;
                        }                       
                    }                    
                    return true;

                case "ChangeNetSpacing":
                    if (msg.ControlValue.Length > 0)
                    {
                        var spacing = UnitFuncs.Parse(msg.ControlValue, CurrentController.CurrentUnits);
                        if (spacing == UnitFuncs.BadValue || spacing == 0)
                            ErrorMessage(Rm.GetString("RouteConnTool_BadNetSpacing"));
                        else
                            _route.Net.Spacing = spacing;
                    }            
                    return true;

                case "ChangeSegmentWidth":
                    if (msg.ControlValue.Length > 0)
                    {
                        var width = UnitFuncs.Parse(msg.ControlValue, CurrentController.CurrentUnits);
                        if (width == UnitFuncs.BadValue || width == 0)
                            ErrorMessage(Rm.GetString("RouteConnTool_BadSegmentWidth"));
                        else
                        {
                            // Applies to the pending segment, which leaves corner _crnIdx-1, and
                            // to later segments through _width.
                            _route.SetCornerWidth(_crnIdx-1, width);
                            _width = width;
                            _route.Net.ConnectivityValid = false;
                        }
                    }
                    return true;

                case "KeyDown":
                    switch (msg.ControlValue)
                    {
                        case "F":
                        case "f":
                            FanoutVia();
                            return true;

                        case "N":
                            NextLayer();
                            return true;

                        // Letter keys come as key names, so the digit row arrives as D0–D9. D1
                        // maps to In1, and D0 maps to In10.
                        case "T":                        
                            ChangeLayer(Layer.Top);
                            return true;

                        case "B":                         
                            ChangeLayer(Layer.Bot);
                            return true;

                        case "D1":
                            ChangeLayer(Layer.In1);
                            return true;

                        case "D2":
                            ChangeLayer(Layer.In2);
                            return true;

                        case "D3":
                            ChangeLayer(Layer.In3);
                            return true;

                        case "D4":
                            ChangeLayer(Layer.In4);
                            return true;

                        case "D5":
                            ChangeLayer(Layer.In5);
                            return true;

                        case "D6":
                            ChangeLayer(Layer.In6);
                            return true;

                        case "D7":
                            ChangeLayer(Layer.In7);
                            return true;

                        case "D8":
                            ChangeLayer(Layer.In8);
                            return true;

                        case "D9":
                            ChangeLayer(Layer.In9);
                            return true;

                        case "D0":
                            ChangeLayer(Layer.In10);
                            return true;
                    }
                    // Other keys return here unhandled and are not passed to the select tool.
                    return false;

                case "FanoutVia":
                    FanoutVia();
                    return true;

                case "NextLayer":
                    NextLayer();
                    return true;
            }
            // Every message not matched above is handed to the select tool.
            return _selTool.HandleMessage(msg);
        }

        /// <summary>
        /// Ends routing at the last committed corner. The floating corner is removed, the segment
        /// beyond that corner is left unrouted, and the corner is marked as a fanout via. Resuming
        /// from it later uses the current layer, as the constructor's fanout branch shows.
        /// </summary>
        private void FanoutVia()
        {
            _route.RemoveCorner(_crnIdx);
            _route.SetCornerLayer(_crnIdx-1, Layer.Rats);
            _route.SetCornerFanoutVia(_crnIdx-1, true);
            _route.Net.ConnectivityValid = false;
            EndTool();
        }

        /// <summary>
        /// Cycles through the layers in the order Top, In1, up to the last inner layer, Bottom, then
        /// back to Top. A two-layer board goes straight from Top to Bottom.
        /// </summary>
        private void NextLayer()
        {
            int layerCount = (int)_pcbDoc.PcbBoard[SysPropId.PcbLayerCount];
            int layerMaxNum = (int)_pcbDoc.PcbBoard[SysPropId.PcbLayerCount] - 1;

            if ((Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] == Layer.Top)
            {
                if (layerCount == 2)
                    _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Bot;
                else
                    _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.In1;
            }
            else if ((Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] == Layer.Bot)
                _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Top;
            else if ((Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] < (Layer)layerMaxNum)
                _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = (Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] + 1;
            else
                _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = Layer.Bot;

            // The cycled layer becomes the layer for the pending and later segments.
            _layer = (Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer];

            // Same start-corner split as in LayerChanged, so a single-layer start keeps its own
            // layer.
            if (_crnIdx == 1)
            {
                var loc = _route.Start.Layer;
                if (loc != Layer.AllLayers && loc != _layer)
                {
                    _route.SetCornerLayer(0, loc);

                    var corner2 = new Crn(_route.GetCornerLoc(0), _width, _layer);
                    _route.InsertCorner(1, corner2);
                    _crnIdx++;
                }
            }

            _route.SetCornerLayer(_crnIdx-1, (Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer]);
            _route.Net.ConnectivityValid = false;
        }

        /// <summary>
        /// Checks the requested layer against the board's layer count, then applies it to the
        /// pending segment, _layer and the board's current layer.
        /// </summary>
        public void ChangeLayer(Layer newLayer)
        {
            switch (newLayer)
            {
                case Layer.Top:
                case Layer.Bot:
                break;

                default:
                    // Inner layers run from In1 to In1 + NumLayers - 3. For example, a 4-layer board
                    // allows only In1 and In2, and other layer choices are ignored.
                    if (newLayer < Layer.In1 || newLayer >= (Layer)(byte)((int)Layer.In1 + (int)_pcbDoc.PcbBoard[SysPropId.PcbLayerCount] - 2))
                        return;
                    break;
            }

            if (_crnIdx == 1)
            {
                var loc = _route.Start.Layer;
                if (loc != Layer.AllLayers && loc != newLayer)
                {
                    _route.SetCornerLayer(0, loc);

                    var corner2 = new Crn(_route.GetCornerLoc(0), _width, newLayer);
                    _route.InsertCorner(1, corner2);
                    _crnIdx++;
                }
            }

            // Moves the pending segment, records the layer for later segments and makes it the
            // board's current layer.
            _route.SetCornerLayer(_crnIdx - 1, newLayer);
            _layer = newLayer;
            _pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] = newLayer;
            _route.Net.ConnectivityValid = false;
        }
    }
}
