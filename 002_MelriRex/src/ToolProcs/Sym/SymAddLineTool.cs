/*
 * Lets the user draw new schematic lines into the active section, or move and reshape one existing
 * line, by reacting to the messages passed to HandleMessage. In add mode the first Click or
 * BeginDrag creates a line pinned at the gridded point. MouseMove and Drag stretch its end, and a
 * second Click or an EndDrag commits it in its own undo frame. The tool then stays active for the
 * next line. In edit mode the constructor opens one undo frame that EndTool closes, and drags
 * either translate the whole line or move one endpoint, as chosen by the pick ticket. Messages not
 * handled here go to the shared PartWizCommon handler first and then to the previous tool.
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

    public class SymAddLineTool : PartWizCommon, IHandleMessages
    {
        private PartEditorController _doc;
        private PartWizView _view;

        /// <summary>
        /// Taken from the controller's active object at construction; each committed line is added
        /// as a child of this section.
        /// </summary>
        private SchSection _section;
        /// <summary>
        /// The line being drawn or edited; in add mode it is null between lines, which is how the
        /// next Click knows to start a new one.
        /// </summary>
        private SchLine _line;
        private bool _fromDrag;                     // we started from a drag, so we are editing an existing entity
        /// <summary>
        /// True when constructed without a line; it picks add or edit behaviour in every message
        /// and decides whether EndTool closes an undo frame.
        /// </summary>
        private bool _bAddingNew;
        /// <summary>
        /// Whole-line moves add only the difference since the previous Drag, then store the new
        /// cursor here.
        /// </summary>
        private Pnt _startPnt;                     // to handle moving 
        /// <summary>
        /// Copied from the ticket: PickSeg or PickReverse means the segment was grabbed; otherwise
        /// a corner of 0 moves Start and any other value moves End.
        /// </summary>
        private PickCode _pickCode;
        private int _pickCorner;


        public SymAddLineTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, SchLine line = null, PickTicket ticket = null, bool fromBeginDrag = false)
        {
            _prevTool = prevTool;

            _doc = doc;
            _view = view;
            _section = _doc.ActiveObject as SchSection;
            _startPnt = _view.GriddedCursorPos;

            if (line == null)
            {
                _bAddingNew = true;
            }
            else
            {
                // In edit mode the ticket must be supplied; this frame stays open across every
                // drag step and is closed in EndTool, so the whole move becomes one undoable
                // change.
                _doc.OpenUndoFrame("Move line");
                _line = line;
                _bAddingNew = false;
                _pickCode = ticket.PickCode;
                _pickCorner = ticket.BestCorner;
            }

            // Both view flags are restored by EndTool when the tool leaves.
            _view.DraggingAllowed = false;
            _view.OnlyGridMoves = true;
            _fromDrag = fromBeginDrag;
            _view.SetToolCursor("LineCursor", "Move/add line.");
            CadFramework.Mapper.SetChecked("SymAddLine", true);
        }

        void EndTool(bool recordChange = true)
        {
            // Only edit mode opened a frame in the constructor; each added line already used its
            // own frame, closed on commit.
            if (!_bAddingNew)
            {
                CadFramework.CurrentController.CloseUndoFrame(true);
            }

            CadFramework.Mapper.SetChecked("SymSelect", true);
            _view.DraggingAllowed = true;
            _view.OnlyGridMoves = false;
            Framework.Dispatcher.PopTool();
            _view.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    // Only an uncommitted line is deleted; committed lines are safe from this
                    // because _line is set to null right after AddChild.
                    if (_bAddingNew && _line != null)
                    {
                        _line.Delete();
                        _line = null;
                    }
                    EndTool(false);
                    return true;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SymAddLineTool_LineTool"));
                    menu.AddTextItem("Cancel", CadFramework.Rm.GetString("SymAddLineTool_Cancel"), "Esc");
                    // Properties is offered only while a line exists, because the Properties
                    // handler hands _line to the form.
                    if (_line != null)
                    {
                        menu.AddSeparator();
                        menu.AddTextItem("Properties", CadFramework.Rm.GetString("SymAddLineTool_Properties"), "");
                    }
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;

                case "Properties":
                    PropForm form = new PropForm(_doc, _line, false, true);
                    form.ShowPropDialog();
                    return true;

                case "Click":
                case "BeginDrag":
                    if (_bAddingNew)
                    {
                        // Example: a first Click at gridded (100,200) sets Start and End both to
                        // (100,200), a zero-length line whose End then follows the cursor.
                        if (_line == null)
                        {
                            _line = new SchLine();
                            // A drag uses the gridded point where it began rather than the current
                            // cursor, which may already have moved.
                            if (msg.Message == "BeginDrag")
                            {
                                _line.Start = new Pnt(_view.GriddedStartPos);
                                _line.End = new Pnt(_view.GriddedStartPos);
                            }
                            else
                            {
                                _line.Start = new Pnt(_view.GriddedCursorPos);
                                _line.End = new Pnt(_view.GriddedCursorPos);
                            }
                            _line.Dragging = true;
                        }
                        else
                        {
                            // A second click on the start point leaves zero length; the click is
                            // swallowed and the line stays in progress.
                            if (_line.Seg.Length <= 0)
                                return true;        // not dropped

                            _line.Dragging = false;
                            // Each finished line gets its own undo frame around AddChild, so lines
                            // are undone one at a time.
                            _doc.OpenUndoFrame("Add line");

                            _section.AddChild(_line);

                            _doc.CloseUndoFrame(true);
                            // Clearing _line lets the next Click start a fresh line while the tool
                            // stays active.
                            _line = null;
                        }
                    }
                    else
                    {
                        // In edit mode any click or new drag ends the edit and closes the open
                        // frame.
                        EndTool();
                    }
                    return true;

                case "MouseMove":
                case "Drag":
                    if (_line != null)
                    {
                        if (_bAddingNew)
                        {
                            _line.End = new Pnt(_view.GriddedCursorPos);
                        }
                        else       // move existing line
                        {
                            if ((_pickCode == PickCode.PickSeg) || (_pickCode == PickCode.PickReverse))
                            {
                                // Example: with _startPnt (0,0) and the cursor at (10,0), both
                                // ends shift by (10,0); a next move to (15,0) shifts them by only
                                // 5.
                                Pnt delta = _view.GriddedCursorPos - _startPnt;
                                _startPnt = new Pnt(_view.GriddedCursorPos);
                                _line.Start += delta;
                                _line.End += delta;
                            }
                            else if (_pickCorner == 0)
                                _line.Start = new Pnt(_view.GriddedCursorPos);
                            else
                                _line.End = new Pnt(_view.GriddedCursorPos);
                        }
                    }
                    return true;

                case "EndDrag":
                    // Releasing a drag in add mode commits the line the same way as the second
                    // Click; in edit mode it ends the tool.
                    if (_bAddingNew && _line != null)
                    {
                        _line.Dragging = false;
                        _doc.OpenUndoFrame("Add line");
                        _section.AddChild(_line);
                        _doc.CloseUndoFrame(true);
                        _line = null;
                    }
                    else
                        EndTool(true);
                    return true;

                case "ViewportRepainted":
                    // The uncommitted line refreshes itself after each viewport repaint.
                    if (_line != null)
                    {
                        _line.RefreshObject();
                    }
                    return true;

                default:
                    // Unhandled messages try the shared PartWizCommon handler, then fall back to
                    // the tool that was active before this one.
                    if (HandleMessage(_doc, _view, msg))
                        return true;

                    return _prevTool.HandleMessage(msg);
            }
        }
    }
}
