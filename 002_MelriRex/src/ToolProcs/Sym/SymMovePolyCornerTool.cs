/*
 * Moves one corner of a polygon with the cursor inside a single undo frame that the constructor
 * opens. MouseMove and Drag put the corner on the gridded cursor, and for closed polygons the
 * first and last corners move together. A Click or BeginDrag commits by reducing a copy of the
 * polygon and assigning it back, then EndTool closes the frame with the change recorded. Cancel
 * closes it without recording. EndTool restores the view flags and clears the dragging set before
 * it pops the tool.
 */
namespace MelriRex.ToolProcs.Sym
{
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


    public class SymMovePolyCornerTool : PartWizCommon, IHandleMessages
    {
        private PartEditorController _doc;
        private PartWizView _view;

        private SchSection _section;
        private SchPoly _poly;
        private bool _fromDrag;
        /// <summary>
        /// Index of the corner being moved, as given by the caller.
        /// </summary>
        private int _currentCrn;



        public SymMovePolyCornerTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, SchPoly poly, int crn, bool fromBeginDrag = false)
        {
            _prevTool = prevTool;

            _doc = doc;
            _view = view;

            _section = _doc.ActiveObject as SchSection;
            _poly = poly;
            _currentCrn = crn;
            _fromDrag = fromBeginDrag;

            _view.DraggingAllowed = false;
            _view.OnlyGridMoves = true;
            _doc.SetDraggingAndSelected(_poly);
            _doc.OpenUndoFrame("Move poly corner");
        }

        // end the tool
        public void EndTool(bool recordChange = true)
        {
            _doc.CloseUndoFrame(recordChange);
            CadFramework.Mapper.SetChecked("SymSelect", true);
            _view.DraggingAllowed = true;
            _view.OnlyGridMoves = false;
            _view.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
            _doc.ClearDraggingAndSelected();
            Framework.Dispatcher.PopTool();
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(false);
                    return true;

                case "MouseMove":
                case "Drag":
                    if (_currentCrn == 0 || _currentCrn == (_poly.Count - 1))       // first and last corners are the same...
                    {
                        // Example: a closed polygon with Count 5 writes both index 0 and index 4
                        // when either is grabbed; other polygons fall through and move only
                        // _currentCrn.
                        if (_poly.Closed && _poly.Count > 3)
                        {
                            _poly.SetCorner(0, new PolyPnt(_view.GriddedCursorPos));
                            _poly.SetCorner(_poly.Count - 1, new PolyPnt(_view.GriddedCursorPos));
                            return true;
                        }
                    }
                    _poly.SetCorner(_currentCrn, new PolyPnt(_view.GriddedCursorPos));
                    return true;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SchMovePolyCornerTool_MoveCornerTool"));
                    menu.AddTextItem("Cancel", CadFramework.Rm.GetString("SchMovePolyCornerTool_Cancel"), "Esc");
                    menu.AddSeparator();
                    menu.AddTextItem("Properties", CadFramework.Rm.GetString("SchMovePolyCornerTool_Properties"), "");
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;

                case "Properties":
                    PropForm form = new PropForm(_doc, _poly, false, true);
                    form.ShowPropDialog();
                    return true;

                case "Click":
                case "BeginDrag":
                    // Reduce runs once, on commit, on a new Poly built from the current shape,
                    // which is then assigned back through LocalPoly.
                    Poly p = new Poly(_poly.Poly);
                    p.Reduce(0, false);
                    _poly.LocalPoly = p;
                    EndTool(true);
                    return true;

                case "EndDrag":
                    // Releasing a drag keeps the tool active; a Click or BeginDrag commits.
                    return true;

                case "ViewportRepainted":
                    // The polygon refreshes itself after each viewport repaint.
                    _poly.RefreshObject();
                    return true;


                default:
                    // Unhandled messages try the shared PartWizCommon handler, then the previous
                    // tool.
                    if (HandleMessage(_doc, _view, msg))
                        return true;

                    return _prevTool.HandleMessage(msg);
            }
        }
    }
}
