/*
 * Inserts new corners into an existing polygon right after a picked corner and lets the user place
 * them one after another with the cursor. The whole session runs inside one undo frame that the
 * constructor opens and EndTool closes. The constructor inserts a copy of the picked corner, and
 * _currentCrn tracks that floating copy, which MouseMove and Drag move to the gridded cursor. Each
 * Click either fixes the floating corner and inserts another copy after it, or ends the tool.
 * EndTool removes the corner that is still floating and reduces the polygon.
 */
namespace MelriRex.ToolProcs.Sym
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using Framework;
    using Framework.CadObject;
    using Framework.CadObject.Sch;
    using Geom;
    using MelriRex.Controllers;
    using MelriRex.Forms;
    using MelriRex.Widgets;

    public class SymInsertPolyCornerTool : PartWizCommon, IHandleMessages
    {
        private PartEditorController _doc;
        private PartWizView _view;

        SchPoly _poly;
        /// <summary>
        /// Index of the floating corner that follows the cursor; it always points at the most
        /// recently inserted copy.
        /// </summary>
        int _currentCrn;

        public SymInsertPolyCornerTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, SchPoly poly, PickTicket ticket, bool fromDrag = false)
        {
            _prevTool = prevTool;

            _doc = doc;
            _view = view;

            _view.DraggingAllowed = false;
            _view.OnlyGridMoves = true;
            // The polygon worked on is the ticket's best object.
            _poly = ticket.BestObject as SchPoly;
            CadFramework.CurrentController.OpenUndoFrame("Insert poly corner");

            // Reverse returns the picked corner's index in the reversed order, so inserting at
            // BestCorner + 1 still lands right after that same corner.
            if (ticket.PickCode == PickCode.PickReverse)
                ticket.BestCorner = _poly.Reverse(ticket.BestCorner);

            _doc.SetHoveredObject(null);
            _doc.SetDraggingAndSelected(_poly);
            // Example: with BestCorner 2, a copy of corner 2 is inserted at index 3 and becomes
            // the floating corner; the old corner 3 moves to index 4.
            _poly.InsertCorner(ticket.BestCorner + 1, new PolyPnt(_poly.GetCorner(ticket.BestCorner)));
            _currentCrn = ticket.BestCorner + 1;
        }

        public void EndTool()
        {
            // The corner still following the cursor is removed before Reduce is run from index 0.
            _poly.RemoveCorner(_currentCrn);
            _poly.Reduce(0, false);

            CadFramework.CurrentController.CloseUndoFrame(true);
            CadFramework.Mapper.SetChecked("SymSelect", true);
            _view.DraggingAllowed = true;
            _view.OnlyGridMoves = false;
            Framework.Dispatcher.PopTool();
            _view.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
            _doc.ClearDraggingAndSelected();
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool();
                    return true;

                case "MouseMove":
                case "Drag":
                    _poly.SetCorner(_currentCrn, new PolyPnt(_view.GriddedCursorPos));
                    return true;

                case "Click":
                case "BeginDrag":
                    // When the floating corner is last, a copy is inserted at its index; EndTool
                    // then removes that copy at _currentCrn, so the placed last corner stays.
                    if (_currentCrn == (_poly.Count - 1))
                    {
                        _poly.InsertCorner(_currentCrn, new PolyPnt(_poly.GetCorner(_currentCrn)));
                        EndTool();
                    }
                    else
                    {
                        Pnt c1 = _poly.GetCorner(_currentCrn).Pnt;
                        // A corner dropped onto either neighbour adds nothing; the tool ends, and
                        // EndTool removes it.
                        if (c1 == _poly.GetCorner(_currentCrn - 1).Pnt ||
                            c1 == _poly.GetCorner(_currentCrn + 1).Pnt)
                        {
                            EndTool();
                            return true;
                        }
                        // For any turning angle other than 0 or 180, Reduce runs at this corner
                        // and its return value becomes the current index; a fresh copy is then
                        // inserted after it to float.
                        double ang = _poly.LocalPoly.TurningAngle(_currentCrn);
                        if (ang != 180 && ang != 0)
                            _currentCrn = _poly.Reduce(_currentCrn, false);
                        _poly.InsertCorner(_currentCrn + 1, new PolyPnt(_poly.GetCorner(_currentCrn)));
                        _currentCrn++;
                    }
                    return true;

                case "EndDrag":
                    // Releasing a drag does not end insertion; only Click, BeginDrag or Cancel
                    // move the tool on.
                    return true;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SymInsertPolyCornerTool_MoveCornerTool"));
                    menu.AddTextItem("Cancel", CadFramework.Rm.GetString("SymInsertPolyCornerTool_Cancel"), "Esc");
                    menu.AddSeparator();
                    menu.AddTextItem("Properties", CadFramework.Rm.GetString("SymInsertPolyCornerTool_Properties"), "Properties");
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;

                case "Properties":
                    PropForm form = new PropForm(_doc, _poly, false, true);
                    form.ShowPropDialog();
                    return true;

                default:
                    if (HandleMessage(_doc, _view, msg))
                        return true;

                    return _prevTool.HandleMessage(msg);
            }
        }
    }
}
