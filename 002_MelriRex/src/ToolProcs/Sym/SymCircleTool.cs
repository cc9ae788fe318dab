/*
 * Lets the user add circles to the active section, or move or resize one existing circle. In add
 * mode the first Click or BeginDrag creates a circle at the gridded cursor with a starting radius
 * of SchToUnit(1). MouseMove then sets the radius to the cursor distance, snapped to the working
 * grid, and a second Click commits the circle in its own undo frame while the tool stays active.
 * In edit mode the constructor opens an undo frame that EndTool closes. Drag moves the centre when
 * the tool began from a drag; otherwise it resizes. The controller's dragging and selected set
 * follows the current circle and is cleared when the tool ends.
 */
namespace MelriRex.ToolProcs.Sym
{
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

    public class SymCircleTool : PartWizCommon, IHandleMessages
    {
        private PartEditorController _doc;
        private PartWizView _view;

        private SchSection _section;
        /// <summary>
        /// The circle being drawn or edited; in add mode it is null between circles, so the next
        /// Click starts a new one.
        /// </summary>
        private SchCircle _circle;
        private Pnt _startPt;
        private bool _fromDrag;                     // we started from a drag, so we are editing an existing entity
        private bool _bAddingNew;

        public SymCircleTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, SchCircle circle = null, bool fromBeginDrag = false)
        {
            _prevTool = prevTool;

            _doc = doc;
            _view = view;

            _section = _doc.ActiveObject as SchSection;
            CadFramework.Mapper.SetChecked("SymAddCircle", true);

            if (circle == null)
            {
                _bAddingNew = true;
                _view.SetToolCursor("CircleCursor", CadFramework.Rm.GetString("SymCircleTool_AddCircle"));
            }
            else
            {
                // Held open for every move or resize step; EndTool closes it with recordChange, so
                // Cancel passes false and the change is not recorded.
                _doc.OpenUndoFrame("Move/modify circle");
                _circle = circle;
                _bAddingNew = false;
                _startPt = _view.GriddedCursorPos;
            }

            _doc.SetDraggingAndSelected(_circle);

            _view.DraggingAllowed = false;
            _view.OnlyGridMoves = true;

            _fromDrag = fromBeginDrag;
        }

        void EndTool(bool recordChange = true)
        {
            // Only edit mode opened a frame in the constructor; new circles commit inside their
            // own frames.
            if (!_bAddingNew)
            {
                CadFramework.CurrentController.CloseUndoFrame(recordChange);
            }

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
                    if (_bAddingNew && _circle != null)
                    {
                        _circle.Delete();
                        _circle = null;
                    }
                    EndTool(false);
                    return true;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SymCircleTool_CircleTool"));
                    menu.AddTextItem("Cancel", "Cancel", "Esc");
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;

                case "Click":
                case "BeginDrag":
                    if (_bAddingNew)
                    {
                        if (_circle == null)
                        {
                            _circle = new SchCircle();
                            // The centre is fixed at the gridded click point; the first MouseMove
                            // replaces this starting radius with the snapped cursor distance.
                            _circle.LocalCircle = new Circle(_view.GriddedCursorPos, DbBase.SchToUnit(1));
                            _doc.SetDraggingAndSelected(_circle);
                        }
                        else
                        {
                            // A radius of zero after snapping means the cursor is on the centre;
                            // the click is ignored and the circle stays in progress.
                            if (_circle.Circle.Radius <= 0)
                                return true;        // not dropped

                            _circle.Dragging = false;
                            _doc.OpenUndoFrame("Add Circle");

                            _section.AddChild(_circle);

                            _doc.CloseUndoFrame(true);
                            // Clearing the dragging set and _circle lets the next Click start a
                            // new circle.
                            _doc.ClearDraggingAndSelected();
                            _circle = null;
                        }
                    }
                    else
                    {
                        EndTool();
                    }
                    return true;

                case "MouseMove":
                    if (_circle != null)
                    {
                        // The radius is the integer distance from the centre to the gridded
                        // cursor, snapped to the view's working grid.
                        int radius = _circle.Circle.Center.Distance(_view.GriddedCursorPos);

                        int snapped = Geom.Snap(radius, _view.WorkingGrid);
                        _circle.LocalCircle = new Circle(_circle.LocalCircle.Center, snapped);
                    }
                    return true;

                case "Drag":
                    if (_circle != null)
                    {
                        if(_fromDrag)       // if we are modifying using beginning drag, snap to grid while dragging
                        {
                            // The radius is kept and only the centre follows the gridded cursor.
                            int oldRadius = _circle.Circle.Radius;
                            _circle.LocalCircle = new Circle(_view.GriddedCursorPos, oldRadius);
                        }
                        else
                        {
                            // Resizing during a drag snaps to SchToUnit(1.0) steps rather than to
                            // the working grid that MouseMove uses.
                            int radius = _circle.Circle.Center.Distance(_view.GriddedCursorPos);
                            int newRadius = Geom.Snap(radius, DbBase.SchToUnit(1.0));
                            _circle.LocalCircle = new Circle(_circle.LocalCircle.Center, newRadius);
                        }
                    }
                    return true;

                case "EndDrag":
                    // Unlike a Click, an EndDrag commits a new circle and then ends the tool; in
                    // edit mode it just closes the move frame through EndTool.
                    if (_circle != null && _bAddingNew)
                    {
                        _doc.OpenUndoFrame("Add Circle");
                        _section.AddChild(_circle);
                        _doc.CloseUndoFrame(true);
                    }
                    EndTool(true);
                    return true;

                case "ViewportRepainted":
                    if (_circle != null)
                    {
                        _circle.RefreshObject();
                    }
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
