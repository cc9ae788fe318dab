/*
 * Drives component placement on the PCB canvas. When built without a comp, it creates one with the
 * next unused reference designator and drags it with the gridded cursor; each click adds it to the
 * board in its own undo frame and starts another. When built with an existing comp, it opens an
 * undo frame, snaps the comp to the grid, and moves it until a click or drag ends the tool.
 * EndTool restores the select tool's view state and pops this tool. Messages not handled here go
 * to the SelectTool.
 */
using System.Text;
using System.Windows.Controls;
using CadCore;
using Framework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;
using MelriRex.Widgets;
using System.Windows;

namespace MelriRex.ToolProcs.Pcb
{
    /// <summary>
    /// Used to add a component to the Pcb canvas.  Constructor can also move already
    /// existing comps - thus it's also used to implement CompMoveTool.
    /// </summary>
    public class AddCompTool : IHandleMessages
    {
        private SelectTool _selTool;
        private Comp _comp;
        private bool _bAddingNew;
        private bool _bDragging;
        private Pnt _startPos;
        private Pnt _startLocation;
        private bool _hasRotated;

        /// <summary>
        /// Static, so designator numbering continues across tool instances instead of restarting
        /// for each one.
        /// </summary>
        private static string _lastRefDes = "U0";

        public AddCompTool(SelectTool selTool, Comp comp, bool bDragging = false, bool bSnapToCursor = false)
        {
            _selTool = selTool;
            _comp = comp;
            _bDragging = bDragging;
            // Gridded cursor position of the last move. Each move shifts the comp by the cursor's
            // change since then.
            _startPos = _selTool._view.CurrentGriddedLoc;
            _selTool._view.OnlyGridMoves = true;

            if (_comp == null)
            {
                _bAddingNew = true;
                _comp = CreateNewComp();
                selTool.doc.SetDraggingAndSelected(_comp);
                
            }
            else
            {
                // Recorded so EndTool can tell whether the comp actually moved.
                _startLocation = comp.Location;
                // Left open while moving; EndTool either closes or cancels it.
                CadFramework.CurrentController.OpenUndoFrame("Move comp " + comp.RefDes);
                _bAddingNew = false;
                PcbController cont = CadFramework.CurrentController as PcbController;
                Pnt dim = cont.PcbBoard[SysPropId.PcbGridSize] as Pnt;
                // Snaps the comp onto the grid by subtracting the remainder. With a 25 by 25 grid,
                // (110, 60) gives remainders (10, 10) and moves to (100, 50). C# remainders keep
                // the dividend's sign, so negative coordinates snap toward zero.
                int xMod = (int)comp.Location.X % dim.X;
                int yMod = (int)comp.Location.Y % dim.Y;
                Pnt newLoc = new Pnt(xMod, yMod);

                _comp.MoveTo(_comp.Location - newLoc, false);

                if (bSnapToCursor)
                {
                    _comp.MoveTo(_selTool._view.CurrentGriddedLoc, false);
                }
            }


            _selTool._view.SetToolCursor("CompCursor", CadFramework.Rm.GetString("AddCompTool_MoveComp"));
        }

        private Comp CreateNewComp()
        {
            // Steps the last designator with StringUtils.StepName until the board has no child of
            // that name, so two comps never share a designator.
            string refDes = _lastRefDes;
            PcbController pc;
            do
            {
                refDes = StringUtils.StepName(refDes, 0, 1);
                pc = _selTool.doc as PcbController;
            }
            while (pc.PcbBoard.FindChild(refDes) != null);
            _lastRefDes = refDes;

            _comp = Comp.BuildTestComp(refDes);
            _comp.Location = _startPos;
            _comp.Dragging = true;

            return _comp;
        }

        /// <summary>
        /// In add mode, the comp still following the cursor was never added to the board, so it is
        /// deleted. For a move, the frame is cancelled when recordChange is false or when the
        /// location is unchanged and no rotate or flip occurred; the &amp;&amp; binds before the
        /// ||. Because the constructor already snapped to the grid, an off-grid start counts as a
        /// move. Otherwise the comp is flagged inside the still-open frame, and the frame is
        /// closed.
        /// </summary>
        private void EndTool(bool recordChange = true)
        {
            _comp.Dragging = false;

            if (_bAddingNew)
            {
                _comp.Delete();
            }

            else if (!recordChange || _startLocation == _comp.Location && _hasRotated == false)
            {
                _selTool.doc.CancelFrame();
            }

            else
            {
                _comp[SysPropId.CompUnconnected] = true;
                
                CadFramework.CurrentController.CloseUndoFrame();
            }

            // Hands control back to the select tool and undoes the view settings made in the
            // constructor.
            CadFramework.Mapper.SetChecked("PcbSelect", true);
            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            Dispatcher.PopTool();
            _selTool.doc.ClearDraggingAndSelected();
            _selTool._view.SetToolCursor("", CadFramework.Rm.GetString("AddCompTool_Select"));
            PcbController pcbController = CadFramework.CurrentController as PcbController;
            pcbController.PcbBoard.RefreshCopperPours();
        }

        #region IHandleMessages Members

        /// <summary>
        /// Returns true when the message was handled here. A KeyDown other than r or f returns
        /// false and is not passed to the select tool.
        /// </summary>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(false);
                    return true;
                case "ContextMenu":
                    {
                        WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("AddCompTool_MoveCompTool"));
                        menu.AddTextItem("Cancel", "Cancel", "Esc");

                        menu.AddSeparator();

                        menu.AddTextItem("Rotate", CadFramework.Rm.GetString("AddCompTool_Rotate"), "R");
                        menu.AddTextItem("FlipSide", CadFramework.Rm.GetString("AddCompTool_FlipSide"), "F");

                        menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                        return true;
                    }
                case "KeyDown":
                    {
                        switch (msg.ControlValue)
                        {
                            case "r":
                            case "R":
                                // Keys send the same message ids the context menu items use, so
                                // both reach the same cases below.
                                CadFramework.Mapper.SendMessage("Rotate", null);
                                return true;
                            case "f":
                            case "F":
                                CadFramework.Mapper.SendMessage("FlipSide", null);
                                return true;
                        }
                    }
                    return false;
                case "Rotate":
                    _hasRotated = true;
                    // Rotates in 90-degree steps and wraps at 360: from 270 it becomes 360, then
                    // 0.
                    _comp.Rotation += 90;
                    if (_comp.Rotation >= 360)
                        _comp.Rotation -= 360;
                    _comp.MoveTo(_comp.Location, false);
                    return true;
                case "FlipSide":
                    // A flip also counts as a change, so EndTool records the move even when the
                    // location is unchanged.
                    _hasRotated = true;
                    _comp.FlipSide();
                    return true;
                case "MouseMove":
                case "Drag":
                    Pnt newLocation;
                    // A locked comp ends the tool without recording anything.
                    if ((bool?)_comp[SysPropId.CompLocked] == true)
                    {
                        MessageBox.Show(CadFramework.Rm.GetString("AddCompTool_CompIsLocked"));
                        EndTool(false);
                        return true;
                    }
                    // Moves by the cursor's gridded change. With _startPos at (100, 100) and the
                    // cursor at (125, 100), the comp moves by (25, 0) and _startPos becomes (125,
                    // 100), so the comp keeps its offset from the cursor.
                    newLocation = _selTool._view.CurrentGriddedLoc - _startPos;
                    _comp.MoveTo(_comp.Location + newLocation, false);
                    _startPos = _selTool._view.CurrentGriddedLoc;
                    return true;
                case "Click":
                    // In add mode, a click commits the current comp in its own undo frame and
                    // starts a new one. In move mode, a click ends the tool and records the move.
                    if (_bAddingNew)
                    {
                        _comp.Dragging = false;
                        CadFramework.CurrentController.OpenUndoFrame("Add Comp");
                        if (CadFramework.CurrentController is PcbController)
                        {
                            var pc = CadFramework.CurrentController as PcbController;
                            pc.PcbBoard.AddChild(_comp);
                        }
                        CadFramework.CurrentController.CloseUndoFrame();
                        // start new comp
                        _comp = CreateNewComp();
                        _selTool.doc.SetDraggingAndSelected(_comp);
                    }
                    else
                    {
                        EndTool();
                    }
                    return true;
                case "BeginDrag":
                case "EndDrag":
                    EndTool();
                    return true;
                // While this tool is active, PcbSelect stays available (it ends the tool without
                // recording) and MovePadTool is disabled.
                case "Can_PcbSelect":
                    return true;
                case "Can_MovePadTool":
                    return false;
                case "PcbSelect":
                    EndTool(false);
                    return true;
            }

            return _selTool.HandleMessage(msg);
        }
        #endregion
    }
}
