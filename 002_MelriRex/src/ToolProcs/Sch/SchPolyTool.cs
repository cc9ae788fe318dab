using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.Forms;
using MelriRex.Widgets;
using System.Windows.Controls;

namespace MelriRex.ToolProcs.Sch
{
    /// <summary>
    /// Tool for adding a new polygon corner by corner, or for dragging an existing one; which mode
    /// applies is fixed by whether a poly was passed in.
    /// </summary>
    internal class SchPolyTool : IHandleMessages
    {
        #region Private Data
        private SchSelectTool _selTool;
        private SchPoly _poly;
        private Pnt _startPnt;
        private int _lastWidth = Geom.Geom.InchToUnit(0.01);
        private bool _fromDrag;
        private bool _bAddingNew;
        private int _currentCrn;
        #endregion

        #region Utilities
        /// <summary>
        /// The tool constructor when called to add a new Poly or drag an existing one.
        /// </summary>
        /// <param name="selTool">Pass in the existing select tool.</param>
        /// <param name="poly">Pass a null poly for creating a new one</param>
        /// <param name="fromBeginDrag">True if we got here via a drag. In that case, allow it to abrupty end
        /// on mouse up.</param>
        public SchPolyTool(SchSelectTool selTool, SchPoly poly = null, bool fromBeginDrag = false)
        {
            _selTool = selTool;
            _poly = poly;
            if (poly == null)
            {
                _bAddingNew = true;
                _selTool.View.SetToolCursor("PolyCursor", CadFramework.Rm.GetString("SchPolyTool_AddPoly"));
            }
            else
            {
                // Editing an existing poly opens an undo frame here, so every exit path in edit
                // mode must close or cancel it; add mode opens its own short frame per finished
                // poly instead.
                _selTool.Controller.OpenUndoFrame("Edit poly");
                _poly = poly;
                // Drag deltas are measured from this gridded point and it is advanced after each
                // step, so moves accumulate incrementally rather than from the original press.
                _startPnt = _selTool.View.CurrentGriddedLoc;
                _selTool.Controller.SetDraggingAndSelected(_poly);
                _bAddingNew = false;
            }
            _selTool.View.OnlyGridMoves = true;
            _fromDrag = fromBeginDrag;

        }

        /// <summary>
        /// Ends the tool.
        /// </summary>
        private void EndTool(bool recordChange = true)
        {
            // Only edit mode holds an open undo frame; closing one in add mode would close a frame
            // this tool never opened.
            if (!_bAddingNew)
            {
                CadFramework.CurrentController.CloseUndoFrame(recordChange);
            }
            _selTool.View.OnlyGridMoves = false;
            Dispatcher.PopTool();
            CadFramework.Mapper.SetChecked("SchSelect", true);
            _selTool.View.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
            _selTool.Controller.ClearDraggingAndSelected();
        }

        /// <summary>
        /// Ends the 'add' loop, by finalizing the results.
        /// </summary>
        private void FinishAddingPoly()
        {
            // If we have at least a three sided poly, lets clean things up and add it.
            _poly.Dragging = false;
            // A poly always starts with two corners (the anchor and the rubber-band corner), so
            // only a count of three or more is kept; anything shorter is discarded instead of
            // added to the page.
            if (_poly.Count >= 3)
            {
                // The add is wrapped in its own frame so each finished poly is a single undo step,
                // independent of any later poly drawn in the same session.
                CadFramework.CurrentController.OpenUndoFrame("Add Polygon");
                _selTool.Controller.Schematic.ActivePage.AddChild(_poly);
                CadFramework.CurrentController.CloseUndoFrame(true);
            }
            else
            {
                _poly.Delete();
            }
            // Resetting to null with add mode still on lets the next click start a fresh poly
            // without leaving the tool.
            _poly = null;
            _bAddingNew = true;
            _selTool.Controller.ClearDraggingAndSelected();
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
                    // No poly in progress means nothing to undo or delete, so the tool simply pops
                    // back to select.
                    if (_poly == null)
                    {
                        CadFramework.Mapper.SetChecked("SchSelect", true);
                        _selTool.View.OnlyGridMoves = false;
                        Dispatcher.PopTool();
                        _selTool.Controller.ClearDraggingAndSelected();
                        return true;
                    }
                    if (!_bAddingNew)
                    {
                        // Edit mode cancels the open frame, restoring the poly to where it was
                        // before the drag.
                        _selTool.Controller.CancelFrame(true);
                        Dispatcher.PopTool();
                        _selTool.Controller.ClearDraggingAndSelected();
                    }
                    else
                    {
                        // The last corner is the one following the mouse, so it is dropped before
                        // the poly is finished; Reduce then tidies the remaining points.
                        _poly.RemoveCorner(_currentCrn);
                        _poly.Poly.Reduce(0);
                        FinishAddingPoly();
                    }
                    break;

                case "Click": 
                    // This first click switches us to add mode.
                    if (_poly == null)
                    {
                        // Two corners at the same spot: corner 0 is the fixed start and corner 1
                        // follows the mouse, which is why the current corner index starts at 1.
                        _poly = new SchPoly();
                        _poly.AddCorner(new PolyPnt(_selTool.View.CurrentGriddedLoc));
                        _poly.AddCorner(new PolyPnt(_selTool.View.CurrentGriddedLoc));
                        _poly.Dragging = true;
                        _currentCrn = 1;
                        _selTool.Controller.SetDraggingAndSelected(_poly);
                    }
                    else
                    {
                        // Each click freezes the moving corner and appends a new one that becomes
                        // the mouse-following corner.
                        _poly.AddCorner(new PolyPnt(_selTool.View.CurrentGriddedLoc));
                        _currentCrn++;
                        PolyPnt firstCnr = _poly.GetCorner(0);
                        // Clicking back on the first corner closes the shape and ends this poly.
                        if (firstCnr.Pnt == _selTool.View.CurrentGriddedLoc)
                        {
                            FinishAddingPoly();
                        }
                    }
                    break;

                case "MouseMove":
                    if (_poly != null)
                    {
                        _poly.SetCorner(_currentCrn, new PolyPnt(_selTool.View.CurrentGriddedLoc));
                    }
                    break;

                case "BeginDrag":
                    // Swallowed so the select tool does not start its own drag while this tool is
                    // active.
                    return true;

                case "Drag":
                    if (!_bAddingNew )
                    {
                        // Example: previous point (100,100), mouse now at (130,90) gives a step of
                        // (30,-10).
                        Pnt newPos = _selTool.View.CurrentGriddedLoc - _startPnt;
                        _startPnt = _selTool.View.CurrentGriddedLoc;
                        // A copy is translated and assigned back, so the setter sees a new poly
                        // rather than an in-place change.
                        Poly lp = new Poly(_poly.LocalPoly);
                        lp.Translate(newPos);
                        _poly.LocalPoly = lp;
                    }
                    break;

                case "EndDrag":
                    // Edit mode ends on mouse-up, committing the frame opened in the constructor.
                    if (!_bAddingNew)
                    {
                        CadFramework.CurrentController.CloseUndoFrame(true);
                        _selTool.Controller.ClearDraggingAndSelected();
                        Dispatcher.PopTool();
                    }
                    break;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SchPolyTool_PolygonTool"));
                    menu.AddTextItem("Cancel", CadFramework.Rm.GetString("SchPolyTool_Cancel"), "Esc");
                    if (_poly != null)
                    {
                        menu.AddSeparator();
                        menu.AddTextItem("Properties", CadFramework.Rm.GetString("SchPolyTool_Properties"), "");
                    }
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    break;

                case "Properties":
                    PropForm form = new PropForm(_selTool.Controller, _poly, false, true);
                    form.Closed += propForm_Closed;
                    form.ShowPropDialog();
                    break;

                // Pass anything we don't recognize to the dealer
                default:
                    // Unhandled messages fall through to the select tool, so its shortcuts keep
                    // working under this tool.
                    return _selTool.HandleMessage(msg);
            }
            return true;
        }

        void propForm_Closed(object sender, System.EventArgs e)
        {
            if (_poly != null)
            {
                // The property dialog can change the selection, so the poly in progress is marked
                // dragging and selected again once it closes.
                _selTool.Controller.SetDraggingAndSelected(_poly);
            }
        }
    }
}
