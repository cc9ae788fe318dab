/*
 * Acts as the first stage of interactive routing. A click on a track or pad works out where and on
 * which layer a route should start, then pushes AddRouteToolStage2 with that result. A pick on a
 * track's first or last corner is redirected to the tie at that end. A pick elsewhere on a track
 * takes the track's net and layer, plus either the corner location or the gridded cursor projected
 * onto the picked segment; a pad pick takes the pad's net, location and final layer. Cancel
 * restores select-mode view settings and turns interactive DRC off, and a switch to the Top layer
 * swaps in AddConnTool.
 */
using System.Windows;
using Framework;
using Framework.CadObject;
using Geom;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using Path=System.IO.Path;

namespace MelriRex.ToolProcs.Pcb
{
    public class AddRouteTool : IHandleMessages
    {
        public SelectTool _selTool;
        private MelriRex.Controllers.PcbController _pcbDoc;

        private static string _lastNetName = "NET_0";

        public AddRouteTool(SelectTool selTool)
        {
            _selTool = selTool;
            _pcbDoc = _selTool.doc as MelriRex.Controllers.PcbController;
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.PerformInteractiveDRC = true;
            _selTool._view.SetToolCursor("AddConnNewNetCursor", "Pick start");
        }

        PcbNet CreateNewNet()
        {
            string name = _lastNetName;
            do
            {
                name = StringUtils.StepName(name, 0, 1);
            }
            while (_selTool.doc.RootObj.FindChild(name) != null);

            PcbNet newNet = new PcbNet(null);
            newNet.Name = name;
            _lastNetName = name;
            return newNet;
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Click":
                    PickTicket pt = _selTool.PickTrackOrTie(1.0);
                    if (pt.BestObject == null)
                        break;
                    Layer layer = (Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer];
                    Pnt new_pnt = new Pnt();
                    // Corner 0 and the last corner are replaced by the ties at the track's ends,
                    // which the class checks below then classify in place of the track.
                    if (pt.BestObject.ClassId == DbClassId.PcbRoute)
                    {
                        Route trk = pt.BestObject as Route;
                        if (pt.PickCode == PickCode.PickCorner && pt.BestCorner == 0)
                        {
                            pt.BestObject = trk.Start; //Start tie, not trk
                        }
                        else if (pt.PickCode == PickCode.PickCorner && pt.BestCorner == trk.Count - 1)
                        {
                            pt.BestObject = trk.End; //End tie, not trk
                        }
                    }
                    if (pt.BestObject.ClassId == DbClassId.PcbRoute)
                    {
                        Route trk = pt.BestObject as Route;
                        if (trk.Parent != null && trk.Parent.ClassId == DbClassId.PcbNet)
                            pt.BestNet = trk.Parent as PcbNet;
                        // Segment picks project the gridded cursor onto the segment from
                        // BestCorner to BestCorner+1; corner picks use the corner's own location,
                        // and the layer comes from that corner.
                        if (pt.PickCode == PickCode.PickSeg || pt.PickCode == PickCode.PickReverse)
                        {
                            new_pnt = _selTool._view.CurrentGriddedLoc.ClosestPoint(trk.GetCornerLoc(pt.BestCorner), trk.GetCornerLoc(pt.BestCorner + 1));
                        }
                        else
                        {
                            new_pnt = trk.GetCornerLoc(pt.BestCorner);
                        }
                        layer = trk.GetCornerLayer(pt.BestCorner);

                    }
                    else if (pt.BestObject.ClassId == DbClassId.PcbPad)
                    {
                        Pad pad = pt.BestObject as Pad;
                        pt.BestNet = pad.Net;
                        new_pnt = pad.WorldLocation;
                        // GetFinalLayer resolves the pad's layer from the board's current layer.
                        layer = pad.GetFinalLayer((Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer]);
                    }
                    // Any other object keeps the current layer and a default-constructed Pnt; the
                    // filled-in ticket carries net, layer and location to the second stage.
                    pt.BestLayer = layer;
                    pt.PickLoc = new_pnt;
                    AddRouteToolStage2 stage2 = new AddRouteToolStage2(this, pt);
                    Dispatcher.PushTool(stage2);
                    break;

                case "Cancel":
                    CadFramework.Mapper.SetChecked("PcbSelect", true);
                    _selTool._view.DraggingAllowed = true;
                    _selTool._view.OnlyGridMoves = false;
                    // Cancel undoes the view and DRC settings that the constructor applied, then
                    // leaves the tool.
                    _selTool.doc.PerformInteractiveDRC = false;
                    Dispatcher.PopTool();
                    break;

                case "ContextMenu":
                    break; //No context menu

                case "EndDrag": //ignore this
                    break;

                case "LayerChanged":
                    if ((Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] == Layer.Top)
                    {
                        Dispatcher.PopTool();
                        Dispatcher.PushTool(new AddConnTool(_selTool));
                    }
                    break;

                default:
                    return _selTool.HandleMessage(msg);
            }
            return true;
        }


    }
}
