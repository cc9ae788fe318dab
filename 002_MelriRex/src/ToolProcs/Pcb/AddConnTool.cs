/*
 * Draws straight connections between ties on the PCB and groups them into nets. The first click on
 * a tie creates a two-corner Route whose second corner follows the mouse. Each later click on a
 * tie commits that route inside one undo frame and starts a new rubber-band route from the tie
 * just reached, so connections chain from tie to tie. Cancel drops the pending route, or leaves
 * the tool when none is pending. Unhandled messages fall through to the shared SelectTool.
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
    public class AddConnTool : IHandleMessages
    {
        private SelectTool _selTool;
        private Tie _startTie;
        private Route _track;
        private MelriRex.Controllers.PcbController _pcbDoc;

        /// <summary>
        /// Static, so numbering continues across tool instances; it holds the last name handed out,
        /// which CreateNewNet steps forward from.
        /// </summary>
        private static string _lastNetName = "NET_0";

        /// <summary>
        /// Moves snap to the grid and dragging is off while the tool runs; Cancel with nothing
        /// pending restores DraggingAllowed but leaves OnlyGridMoves set.
        /// </summary>
        public AddConnTool(SelectTool selTool)
        {
            _selTool = selTool;
            _pcbDoc = _selTool.doc as MelriRex.Controllers.PcbController;
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool._view.SetToolCursor("AddConnNewNetCursor", "Pick start");
        }

        /// <summary>
        /// Repeats StepName from the last issued name until RootObj.FindChild finds no child with
        /// it, so an existing name is never reused; the net comes back detached, and the caller
        /// must add it to the root.
        /// </summary>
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
                case "Cancel":
                    if (_track == null)
                    {
                        CadFramework.Mapper.SetChecked("PcbSelect", true);
                        _selTool._view.DraggingAllowed = true;
                        Dispatcher.PopTool();
                    }
                    else
                    {
                        // The net is read before _startTie is cleared; after the pending route is
                        // deleted, the net is re-minimized with MST using Euclidian reconnection
                        // and then checked again.
                        PcbNet net = _startTie.Net;
                        _track.Delete();
                        _track = null;
                        _startTie = null;
                        if (net != null)
                        {
                            MST mst = new MST();
                            mst.Minimize(net, ReconnType.Euclidian);
                            net.CheckNet();
                        }
                    }
                    break;

                case "ContextMenu":
                    break; //No context menu

                case "MouseMove":
                case "Drag":
                    // Once a start tie is chosen, corner 1 of the pending route follows
                    // CurrentLoc, the raw cursor location rather than the gridded one.
                    _selTool.PickTrackOrTie(1.0);
                    if (_startTie == null)
                        _selTool._view.SetToolCursor("AddConnNewNetCursor", "Pick start");
                    else
                    {
                        _selTool._view.SetToolCursor("AddConnCursor", "Pick next node in net");
                        _track.SetCornerLoc(1, new Pnt(_selTool._view.CurrentLoc));
                    }
                    break;

                case "Click":
                    if (_startTie == null)
                    {
                        PickTicket pt = _selTool.PickTie(1.0);
                        if (pt.BestObject != null)
                        {
                            _startTie = pt.BestObject as Tie;
                            // Both corners start on the tie, so the route has a movable end;
                            // MouseMove drags corner 1.
                            _track = new Route();
                            _track.AddCorner(new Crn(_startTie.WorldLocation));
                            _track.AddCorner(new Crn(_startTie.WorldLocation));
                            _track.Dragging = true;
                        }
                    }
                    else
                    {
                        PickTicket pt = _selTool.PickTie(1.0);
                        if (pt.BestObject != null)
                        {
                            Tie end = pt.BestObject as Tie;
                            // Ties in two different existing nets are refused with an error and
                            // nothing changes; otherwise the route joins the start tie's net, else
                            // the end tie's net, else a freshly named net added to the root.
                            if (end.Net != null && _startTie.Net != null && end.Net != _startTie.Net)
                            {
                                CadFramework.ErrorMessage("Combining nets not yet implemented.");
                            }
                            else
                            {
                                PcbNet net = _startTie.Net;

                                // Net assignment, insertion of the route and the net check all
                                // fall inside one undo frame, which is closed with true.
                                CadFramework.CurrentController.OpenUndoFrame("Add connection");
                                if (net == null)
                                    net = end.Net;
                                if (net == null)
                                {
                                    net = CreateNewNet();
                                    _selTool.doc.RootObj.AddChild(net);
                                }
                                if (_startTie.Net == null)
                                    _startTie.SetNet(net);
                                if (end.Net == null)
                                    end.SetNet(net);
                                net.AddChild(_track);

                                _track.SetStart(_startTie);
                                _track.SetEnd(end);
                                net.CheckNet();
                                _track.Dragging = false;
                                CadFramework.CurrentController.CloseUndoFrame(true);
                                // The end tie becomes the next start, so further clicks chain
                                // connections without picking the start again.
                                _startTie = end;
                                _track = new Route();
                                _track.AddCorner(new Crn(_startTie.WorldLocation));
                                _track.AddCorner(new Crn(_startTie.WorldLocation));
                                _track.Dragging = true;
                            }
                        }
                    }
                    break;

                case "EndDrag": //ignore this
                    break;

                // Backing out to select mode is always allowed; the pad-move tool is refused.
                case "Can_PcbSelect":
                    return true; //You can back out of this tool at any time

                case "Can_MovePadTool":
                    return false;

                case "PcbSelect":
                    return true;

                case "LayerChanged":
                    // The tool switches only when no start tie is picked; a current layer other
                    // than Top hands control to AddRouteTool, which swaps back to this tool on
                    // Top.
                    if (_startTie==null && (Layer)_pcbDoc.PcbBoard[SysPropId.PcbCurrentLayer] != Layer.Top)
                    {
                        Dispatcher.PopTool();
                        Dispatcher.PushTool(new AddRouteTool(_selTool));
                    }
                    break;

                default:
                    return _selTool.HandleMessage(msg);
            }
            return true;
        }
    }
}
