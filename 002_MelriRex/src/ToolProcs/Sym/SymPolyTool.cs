/*
 * Draws new polygons into the active section one click at a time, or drags one existing polygon to
 * a new place. For a new polygon the first Click creates two corners at the cursor, and the second
 * one floats under the mouse at index _currentCrn. Each later Click adds a new floating corner,
 * and clicking on the first corner's point or pressing Cancel finishes the polygon.
 * FinishAddingPoly commits a polygon of two or more corners in its own undo frame and deletes
 * anything smaller, and the tool stays active. In move mode the undo frame opened by the
 * constructor is closed on EndDrag, which also pops the tool, while Cancel uses CancelFrame.
 */
namespace MelriRex.ToolProcs.Sym
{
    using System;
    using System.Linq;
    using System.Text;
    using Framework;
    using Framework.CadObject;
    using Geom;
    using WpfGeom;
    using MelriRex.Widgets;
    using System.Windows;
    using System.Windows.Controls;
    using MelriRex.Controllers;
    using MelriRex.Forms;
    using Framework.CadObject.Sch;
    using DialogResult = System.Windows.Forms.DialogResult;


    public class SymPolyTool : PartWizCommon, IHandleMessages
    {
        private PartEditorController _doc;
        private PartWizView _view;

        private SchSection _section;
        private SchPoly _poly;
        private int _lastWidth = Geom.InchToUnit(.01);
        private Pnt _startPnt;                     // to handle moving
        private bool _fromDrag;                     // we started from a drag, so we are editing an existing entity
        /// <summary>
        /// True only for the existing-polygon mode; FinishAddingPoly resets it.
        /// </summary>
        private bool _movingPoly;
        /// <summary>
        /// Index of the floating corner that follows the mouse while a new polygon is drawn.
        /// </summary>
        private int _currentCrn;

        public SymPolyTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, SchPoly poly = null, bool fromBeginDrag = false)
        {
            _prevTool = prevTool;

            _doc = doc;
            _view = view;

            _section = _doc.ActiveObject as SchSection;


            if (poly == null)
            {
                _movingPoly = false;
            }
            else
            {
                // One frame covers the whole drag of the existing polygon.
                _doc.OpenUndoFrame("Edit poly");
                _poly = poly;
                _startPnt = _view.GriddedCursorPos;
                _doc.SetDraggingAndSelected(_poly);
                _movingPoly = true;
            }

            _view.OnlyGridMoves = true;
            _fromDrag = fromBeginDrag;
            _view.SetToolCursor("PolyCursor", CadFramework.Rm.GetString("SymPolyTool_AddPoly"));
            CadFramework.Mapper.SetChecked("SymAddPoly", true);
        }

        void FinishAddingPoly()
        {
            _poly.Dragging = false;

            // Example: a Cancel right after the first click removes the floating corner of a
            // 2-corner polygon, leaving 1, so it is deleted instead of added.
            if (_poly.Count >= 2)
            {
                CadFramework.CurrentController.OpenUndoFrame("Add Polygon");

                _section.AddChild(_poly);
                CadFramework.CurrentController.CloseUndoFrame(true);
            }
            else
            {
                _poly.Delete();
            }
            // Resetting these lets the next Click begin a brand-new polygon.
            _poly = null;
            _movingPoly = false;
            _doc.ClearDraggingAndSelected();
        }

        public bool HandleMessage(CadMsg msg)
        {

            switch (msg.Message)
            {
                case "Cancel":
                    // With no polygon in progress, Cancel leaves the tool.
                    if (_poly == null)
                    {
                        CadFramework.Mapper.SetChecked("SymSelect", true);
                        _view.OnlyGridMoves = false;
                        Framework.Dispatcher.PopTool();
                        _doc.ClearDraggingAndSelected();
                        return true;
                    }
                    else
                    {
                        if (_movingPoly)
                        {
                            // A cancelled move uses CancelFrame instead of closing the frame with
                            // a recorded change.
                            _doc.CancelFrame(true);
                            Framework.Dispatcher.PopTool();
                            _doc.ClearDraggingAndSelected();
                            return true;
                        }

                        // The floating corner is dropped and the polygon reduced, then the
                        // remaining corners are committed or discarded by FinishAddingPoly.
                        _poly.RemoveCorner(_currentCrn);
                        _poly.Poly.Reduce(0, false);
                        FinishAddingPoly();
                        return true;
                    }

                case "Click":
                    if (_poly == null)         // first click
                    {
                        _poly = new SchPoly();
                        // Index 0 is the fixed anchor and index 1 is the corner that MouseMove
                        // moves.
                        _poly.AddCorner(new PolyPnt(_view.GriddedCursorPos));
                        _poly.AddCorner(new PolyPnt(_view.GriddedCursorPos));
                        _poly.Dragging = true;
                        _currentCrn = 1;
                        _doc.SetDraggingAndSelected(_poly);
                    }
                    else
                    {
                        // Example: with corners [A,B] and B floating at the click point, C is
                        // added there too and _currentCrn becomes 2, which fixes B and leaves C
                        // floating.
                        _poly.AddCorner(new PolyPnt(_view.GriddedCursorPos));     // add a new corner
                        _currentCrn++;
                        PolyPnt p0 = _poly.GetCorner(0);
                        // A click on the first corner's gridded point closes and commits the
                        // polygon.
                        if (p0.Pnt == _view.GriddedCursorPos)
                            FinishAddingPoly();
                    }
                    return true;

                case "MouseMove":
                    // The null check makes MouseMove do nothing before the first click.
                    _poly?.SetCorner(_currentCrn, new PolyPnt(_view.GriddedCursorPos));
                    return true;

                case "BeginDrag":
                    // New polygons are built from clicks only, so the start of a drag is
                    // swallowed.
                    return true;

                case "Drag":
                    if (_movingPoly)
                    {
                        // Example: with _startPnt (0,0) and the cursor at (20,10), a copy of the
                        // polygon is moved by (20,10) and assigned back, and the next Drag moves
                        // it only by the further change.
                        Pnt delta = _view.GriddedCursorPos - _startPnt;
                        _startPnt = _view.GriddedCursorPos;
                        Poly p = new Poly(_poly.LocalPoly);
                        p.Translate(delta);
                        _poly.LocalPoly = p;
                    }

                    return true;

                case "EndDrag":
                    if (_movingPoly)
                    {
                        CadFramework.CurrentController.CloseUndoFrame(true);
                        _doc.ClearDraggingAndSelected();
                        Framework.Dispatcher.PopTool();
                    }

                    return true;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SymPolyTool_PolygonTool"));
                    menu.AddTextItem("Cancel", CadFramework.Rm.GetString("SymPolyTool_Cancel"), "Esc");
                    if (_poly != null)
                    {
                        menu.AddSeparator();
                        menu.AddTextItem("Properties", CadFramework.Rm.GetString("SymPolyTool_Properties"), "");
                    }
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;

                case "Properties":
                    PropForm form = new PropForm(_doc, _poly, false, true);
                    // After the dialog closes, the in-progress polygon is put back into the
                    // dragging and selected set.
                    form.Closed += propForm_Closed;
                    form.ShowPropDialog();
                    return true;

                case "ViewportRepainted":
                    _poly?.RefreshObject();
                    return true;

                default:
                    if (HandleMessage(_doc, _view, msg))
                        return true;

                    return _prevTool.HandleMessage(msg);
            }
        }

        private void propForm_Closed(object sender, EventArgs e)
        {
            if (_poly != null)
            {
                _doc.SetDraggingAndSelected(_poly);
            }
        }

    }
}
