/*
 * Places new schematic ports and moves existing ones, keeping attached wiring in step through a
 * SchMoveUtil built around the port. Each mouse move shifts the port by the gridded delta since
 * the last event, and the move util re-routes wires and reports, through AutoWireComplete, whether
 * the spot is valid. A Click at a valid spot adds a new port to the active page, or ends the move
 * of an existing one through EndTool, which closes or cancels the undo frame the constructor
 * opened. Power, ground and off-page-out ports, or names queued on the select tool, start another
 * port right away.
 */
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.Forms;
using MelriRex.Widgets;
using Router;
using System.Collections.Generic;

namespace MelriRex.ToolProcs.Sch
{
    public class SchPortTool : IHandleMessages
    {
        #region Private Data
        /// <summary>
        /// The select tool this tool is pushed over; it supplies the view, controller and the queue
        /// of pending port names, and receives any message not handled here.
        /// </summary>
        private SchSelectTool _selTool;
        private SchPort _port;
        /// <summary>
        /// True while placing a port that is not yet on the page; decides whether EndTool deletes
        /// the port or closes the move undo frame.
        /// </summary>
        private bool _bAddingNew;
        /// <summary>
        /// Gridded cursor location of the last processed move, so each MouseMove or Drag shifts the
        /// port only by the change since then.
        /// </summary>
        private Pnt _startPos;
        /// <summary>
        /// Location of an existing port when the tool began; EndTool compares against it to decide
        /// between cancelling and closing the undo frame.
        /// </summary>
        private Pnt _startLocation;
        /// <summary>
        /// Set when a move fails or the auto-wire solution is invalid, and cleared only by a valid
        /// AutoWireComplete; while set, Click refuses to place or finish.
        /// </summary>
        private bool _badLoc;
        private SchMoveUtil _moveUtil;
        #endregion

        #region Utilities
        /// <summary>
        /// The tool constructor when called to add a new port or drag an existing one.
        /// </summary>
        /// <param name="selTool">Pass in the existing select tool.</param>
        /// <param name="port">Pass a null port for creating a new one</param>
        public SchPortTool(SchSelectTool selTool, SchPort port, PortType portType, string netName = null)
        {
            _selTool = selTool;
            // Taken before any port is created so a new port appears exactly under the cursor and
            // the first move has a zero delta.
            _startPos = _selTool.View.CurrentGriddedLoc;
            _selTool.View.DraggingAllowed = false;
            _selTool.View.OnlyGridMoves = true;

            if (port == null)
            {
                _bAddingNew = true;
                _port = SchPort.CreatePort(portType, netName);
                _port.Location = _startPos;
            }
            else
            {
                _port = port;
                _startLocation = _port.Location;
                SchPin portPin = _port.GetPortPin();
                // Stays open until EndTool, so the whole move, including rewiring, is one undo
                // step.
                CadFramework.CurrentController.OpenUndoFrame("Move port");

                _bAddingNew = false;
            }

            _selTool.Controller.SetDraggingAndSelected(_port);
            // Regardless of port type we add the port to the wire move util
            _moveUtil = new SchMoveUtil(_selTool.Controller.Schematic.ActivePage, _port);
            _selTool.View.SetToolCursor("PortCursor", CadFramework.Rm.GetString("SchPortTool_MovePort"));
        } 

        /// <summary>
        /// Ends the tool.
        /// </summary>
        private void EndTool(bool recordChange = true)
        {
            _selTool.Controller.ClearDraggingAndSelected();
            // Drops any names still queued for placement so a later port tool does not pick them
            // up.
            _selTool.PortNameList.Clear();

            if (_bAddingNew)
            {
                // A new port was never added to the page, so it is unmapped and deleted instead of
                // left behind.
                _selTool.Controller.UnmapObject(_port);
                _port.Delete();
            }
            else
            {
                if (recordChange)
                {
                    _port.MoveTo(_port.Location);
                }
                _moveUtil.FinalizeWiring();
                // On cancel, the frame is only cancelled when the port actually moved; an unmoved
                // port, or a committed move, closes the frame.
                if( !recordChange && _startLocation != _port.Location )
                {
                    _selTool.Controller.CancelFrame(true);
                }
                else
                {
                    _selTool.Controller.CloseUndoFrame(true);
                }
            }

            CadFramework.Mapper.SetChecked("SchSelect", true);
            _selTool.View.DraggingAllowed = true;
            _selTool.View.OnlyGridMoves = false;
            Dispatcher.PopTool();
            _selTool.View.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
        } 
        #endregion

        /// <summary>
        /// Handle1 message from the frame work
        /// </summary>
        /// <param name="msg">The message</param>
        /// <returns>True if message was handled</returns>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    // Cancel ends without recording, so a new port is deleted and a moved port's
                    // frame is cancelled.
                    EndTool(false);
                    break;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SchPortTool_MovePortTool"));
                    menu.AddTextItem("Cancel", CadFramework.Rm.GetString("FpArcTool_Cancel"), "Esc");
                    menu.AddSeparator();
                    menu.AddTextItem("Rotate", CadFramework.Rm.GetString("SchPortTool_Rotate"), "R");
                    menu.AddTextItem("FlipSecHorz", CadFramework.Rm.GetString("SchSelectTool_FlipHorz"), "");
                    menu.AddTextItem("FlipSecVert", CadFramework.Rm.GetString("SchSelectTool_FlipVert"), "");
                    menu.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    break;

                case "KeyDown":
                    switch (msg.ControlValue)
                    {
                        case "r": case "R":
                            // Routed through the mapper so the key takes the same path as the
                            // Rotate menu item.
                            CadFramework.Mapper.SendMessage("Rotate");
                            return true;
                    }
                    return false;

                case "Rotate":
                    if (!_bAddingNew)
                    {
                        // An existing port's wires are unmapped before rotating and re-routed
                        // after; for a new port only the angle changes.
                        _moveUtil.Unmap();
                    }
                    _port.Rotation += 90;
                    // Keeps the angle in 0..270; for example 270 plus 90 gives 360, which wraps to
                    // 0.
                    if (_port.Rotation >= 360)
                    {
                        _port.Rotation -= 360;
                    }
                    if (!_bAddingNew)
                    {
                        _moveUtil.Map();
                        _moveUtil.AutoWire();
                    }
                    break;

                case "RotateImmed":
                    
                    // Do the rotation around the ship center
                    _moveUtil.Unmap();
                    // The port is rotated about the point passed in Extra: shift it so that point
                    // is the origin, rotate, then shift back by that same point. For
                    // example, the point (10,0) relative to that center becomes (0,10).
                    _port.Location -= msg.Extra as Pnt;
                    _port.Rotation = (_port.Rotation + 90) % 360;
                    _port.Location.Rotate(90);
                    _port.Location += msg.Extra as Pnt;

                    _moveUtil.RotateWires(90);
                    _moveUtil.Map();
                    _moveUtil.AutoWire();
                    _moveUtil.WaitOnAutoWire();

                    {
                        bool good = _moveUtil.IsWireSolutionValid();
                        if (good)
                        {
                            // A zero-length Move is made only when the wiring is valid, and its
                            // result becomes the return value.
                            good = _moveUtil.Move(new Pnt(0, 0));
                        }
                        // The tool ends after a single immediate rotation, and the caller learns
                        // from the return value whether the result was valid.
                        EndTool(true);
                        return good;
                    }

                case "FlipSecHorz": case "FlipSecVert":
                    // Flips are done by the select tool; on success the port is marked dragging
                    // and selected again so this tool keeps working on it.
                    if (_selTool.HandleMessage(msg))
                    {
                        _selTool.Controller.SetDraggingAndSelected(_port);
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                case "AutoWireComplete":
                    // Sent when auto-wiring finishes; the cursor shows whether the port can be
                    // dropped at its current spot.
                    if (!_moveUtil.IsWireSolutionValid())
                    {
                        _selTool.View.SetToolCursor("MoveSectionErrCursor", CadFramework.Rm.GetString("SchPortTool_PortCannotBePlacedHere"));
                        _badLoc = true;
                    }
                    else
                    {
                        _selTool.View.SetToolCursor("MoveSectionCursor", CadFramework.Rm.GetString("SchPortTool_MovePort"));
                        _badLoc = false;
                    }
                    break;

                case "MouseMove": case "Drag":
                    {
                        // Delta since the last event; for example a last location of (100,200) and
                        // a cursor at (150,200) give (50,0).
                        Pnt delPnt = _selTool.View.CurrentGriddedLoc - _startPos;
                        _moveUtil.Unmap();
                        _moveUtil.Unmap();      // Have to unmap twice, because of the wind (odd/even count) issue
                        bool good = _moveUtil.Move(delPnt);
                        if (!good)
                        {
                            _selTool.View.SetToolCursor("MoveSectionErrCursor", CadFramework.Rm.GetString("SchPortTool_PortCannotBePlacedHere"));
                            _badLoc = true;
                            // On failure only the unselected objects are mapped again and no
                            // auto-wire is started.
                            _moveUtil.MapUnselected();
                        }
                        else
                        {
                            _moveUtil.Map();
                            _moveUtil.AutoWire();
                        }
                        // Updated on success and failure alike, so the next delta starts from this
                        // cursor position.
                        _startPos = _selTool.View.CurrentGriddedLoc;
                    }
                    break;

                case "Click":
                    if (_badLoc)
                    {
                        CadFramework.ErrorMessage(CadFramework.Rm.GetString("SchPortTool_PortCannotBePlacedHere"));
                        return true;
                    }
                    if (_bAddingNew)
                    {
                        CadFramework.CurrentController.OpenUndoFrame("Add port");
                        _selTool.Controller.Schematic.ActivePage.AddChild(_port);
                        CadFramework.CurrentController.CloseUndoFrame(true);
                        _selTool.Controller.ClearDraggingAndSelected();

                        double curRot = _port.Rotation;
                        // For these types another port with the same type and net name is started
                        // at the cursor after each placement.
                        bool addOne = (    _port.PortType == PortType.Pwr 
                                        || _port.PortType == PortType.AGnd
                                        || _port.PortType == PortType.DGnd 
                                        || _port.PortType == PortType.OffPageOut);
                        if (addOne)
                        {
                            string name = _port.NetName;
                            _port = SchPort.CreatePort(_port.PortType, name);
                            _port.Location = _selTool.View.CurrentGriddedLoc;
                            _port.Rotation = curRot;
                            _selTool.Controller.SetDraggingAndSelected(_port);
                        _moveUtil = new SchMoveUtil(_selTool.Controller.Schematic.ActivePage, _port);

                        if (addOne)
                        {
                            if (_port.PortType == PortType.OffPageOut)
                            {
                                // We had the original pin name, now add it to the list if it is the first instance:
                                bool found = false;
                                // The schematic keeps a count and an indexed list of off-page
                                // output names; a missing count is treated as zero.
                                int numNets = ((int?)_selTool.Controller.Schematic[SysPropId.SchOutputCount]).GetValueOrDefault();
                                for (int ii = 0; ii < numNets; ii++)
                                {
                                    string str = (string)_selTool.Controller.Schematic[SysPropId.SchOutputPort, ii];
                                    if (str == name)
                                    {
                                        found = true;
                                        break;
                                    }
                                }

                                // Appends the name once: with a count of 2 holding A and B,
                                // placing C sets the count to 3 and index 2 to C.
                                if (!found)
                                {
                                    numNets += 1;
                                    _selTool.Controller.Schematic[SysPropId.SchOutputCount] = numNets;
                                    _selTool.Controller.Schematic[SysPropId.SchOutputPort, numNets - 1] = name;
                                }
                            }
                        }
                        _selTool.View.SetToolCursor("PortCursor", CadFramework.Rm.GetString("SchPortTool_MovePort"));
                        }
                        else if (_selTool.PortNameList.Count > 0)
                        {
                            _port = SchPort.CreatePort(_port.PortType, _selTool.PortNameList.Dequeue());
                            _port.Location = _selTool.View.CurrentGriddedLoc;
                            _port.Rotation = curRot;
                            _selTool.Controller.SetDraggingAndSelected(_port);
                        _moveUtil = new SchMoveUtil(_selTool.Controller.Schematic.ActivePage, _port);
                        _selTool.View.SetToolCursor("PortCursor", CadFramework.Rm.GetString("SchPortTool_MovePort"));
                        }
                        else
                        {
                            // With nothing left to place the tool exits without EndTool, which
                            // would unmap and delete the port just added because _bAddingNew is
                            // still true.
                            CadFramework.Mapper.SetChecked("SchSelect", true);
                            _selTool.View.DraggingAllowed = true;
                            _selTool.View.OnlyGridMoves = false;
                            Dispatcher.PopTool();
                            _selTool.View.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
                        }
                    }
                    else
                    {
                        EndTool(true);
                    }
                    break;

                case "EndDrag":
                    EndTool(true);
                    break;

                case "Can_SchSelect":
                    return true;

                case "SchSelect":
                    // Switching to the select tool abandons the port as Cancel does.
                    EndTool(false);
                    return true;

                default:
                    return _selTool.HandleMessage(msg);
            }
            return true;
        }
    }
}
