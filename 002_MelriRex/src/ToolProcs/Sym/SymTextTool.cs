/*
 * Places new text items in the active section, or moves one existing text. With existing text the
 * constructor opens an undo frame and selects the text. MouseMove and Drag move it, and a Click or
 * EndDrag ends the tool through EndTool, which closes the frame. For new text, CreateText asks for
 * a string in a dialog and creates an SchText that follows the cursor. A Click commits it in its
 * own undo frame and at once opens the dialog for the next text, while an empty or cancelled
 * dialog ends the tool. The R key or the menu entry rotates the current text by 90 degrees.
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
    using System.Windows;
    using System.Windows.Controls;
    using MelriRex.Controllers;
    using MelriRex.Forms;
    using MelriRex.Widgets;
    using Framework.CadObject.Sch;
    using DialogResult = System.Windows.Forms.DialogResult;

    public class SymTextTool : PartWizCommon, IHandleMessages
    {
        private PartEditorController _doc;
        private PartWizView _view;

        private SchSection _section;
        private SchText _txt;
        private bool _bAddingNew;              // true if it's a new text, false if we are editing
        private bool _fromDrag;                     // we started from a drag, so we are editing an existing entity

        public SymTextTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, SchText txt = null, bool fromBeginDrag = false)
        {
            _prevTool = prevTool;

            _view = view;
            _doc = doc;
            _section = _doc.ActiveObject as SchSection;

            _txt = txt;

            _fromDrag = fromBeginDrag;
            _view.DraggingAllowed = false;
            _view.OnlyGridMoves = true;

            // Without a text argument, _txt stays null and _bAddingNew stays false until
            // CreateText succeeds.
            if (txt != null)
            {
                _doc.OpenUndoFrame("Move Text");
                _bAddingNew = false;
                _txt.Selected = true;
                _doc.SetDraggingAndSelected(_txt);
            }
            _view.SetToolCursor("SchTextCursor", CadFramework.Rm.GetString("SymTextTool_AddText"));
            CadFramework.Mapper.SetChecked("SymAddText", true);
        }

        public bool CreateText()
        {
            SchAddTextDlg textDlg = new SchAddTextDlg();
            textDlg.Owner = Application.Current.MainWindow as MainWindow;

            if (textDlg.ShowDialog() == true)
            {
                // The text is trimmed, so an entry of only whitespace is treated like a cancelled
                // dialog.
                string txt = textDlg.ResultBox.Text.Trim();
                if (txt.Length > 0)
                {
                    _txt = new SchText();
                    _txt.String = txt;
                    // New text starts at a fixed 12 point height on the gridded cursor and follows
                    // it until a Click places it.
                    _txt.PointHeight = 12;
                    _txt.Dragging = true;
                    _txt.Location = new Pnt(_view.GriddedCursorPos);
                    _doc.AddDraggingAndSelected(_txt);
                    _view.SetToolCursor("SchTextCursor", CadFramework.Rm.GetString("SchTextTool_AddText"));
                    _bAddingNew = true;
                    return true;
                }
            }

            // A cancelled or empty dialog leaves no text, turns off grid-only moves and clears the
            // dragging set; returning false tells the caller to end the tool.
            _txt = null;
            _view.OnlyGridMoves = false;
            _view.SetToolCursor("", CadFramework.Rm.GetString("SymTextTool_Select"));
            _doc.ClearDraggingAndSelected();
            return false;
        }

        void EndTool(bool recordChange = true)
        {
            if (_txt != null)
            {
                _txt.Dragging = false;
                // A new text here is always the uncommitted one, because each placed text was
                // committed before CreateText replaced _txt; so it is deleted.
                if (_bAddingNew)
                {
                    _txt.Delete();
                }
                else
                {
                    // Edit mode closes the frame opened in the constructor; Cancel passes false so
                    // the move is not recorded.
                    _doc.CloseUndoFrame(recordChange);
                    _txt.Selected = false;
                }
            }
            CadFramework.Mapper.SetChecked("SymSelect", true);
            _view.DraggingAllowed = true;
            _view.OnlyGridMoves = false;
            _doc.ClearDraggingAndSelected();
            Framework.Dispatcher.PopTool();
            _view.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
        }

        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(false);
                    return true;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SymTextTool_MoveTextTool"));
                    menu.AddTextItem("Cancel", "Cancel", "Esc");
                    menu.AddSeparator();
                    menu.AddTextItem("RotateText", CadFramework.Rm.GetString("SymTextTool_Rotate"), "R");
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;

                case "KeyDown":
                    switch (msg.ControlValue)
                    {
                        case "R":
                        case "r":
                            RotateText();
                            return true;
                    }
                    // Any other key returns false here rather than going on to the previous tool.
                    return false;

                case "RotateText":
                    RotateText();
                    return true;

                case "MouseMove":
                case "Drag":
                    if (_txt != null)
                    {
                        _txt.Location = _view.GriddedCursorPos;
                    }
                    return true;

                case "Click":
                case "BeginDrag":
                    if (_bAddingNew)
                    {
                        // Place the created text
                        _txt.Dragging = false;
                        // The floating text is committed in its own frame before the dialog for
                        // the next text is shown.
                        _doc.OpenUndoFrame("Add Text");
                        _section.AddChild(_txt);
                        _doc.CloseUndoFrame(true);
                        _txt.Selected = false;

                        if (!CreateText())      // pulls up dialog and sets up the new texts and sets it to dragging
                        {
                            EndTool(false);
                        }
                    }
                    else
                    {
                        EndTool();
                    }
                    return true;

                case "EndDrag":
                    // In add mode releasing a drag is ignored; only an edit ends here.
                    if (!_bAddingNew)
                        EndTool(true);
                    return true;

                case "ViewportRepainted":
                    if (_txt != null)
                    {
                        _txt.RefreshObject();
                    }
                    return true;

                default:
                    if (HandleMessage(_doc, _view, msg))
                        return true;

                    return _prevTool.HandleMessage(msg);
            }
        }

        private void RotateText()
        {
            // Example: 270 plus 90 gives 360, which wraps to 0, so the rotation stays within 0,
            // 90, 180 and 270 when it starts at one of them.
            _txt.Rotation += 90;
            if (_txt.Rotation >= 360)
                _txt.Rotation -= 360;
        }
    }

}
