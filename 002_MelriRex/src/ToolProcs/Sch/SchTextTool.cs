using System.Windows;
using System.Windows.Controls;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.Forms;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sch
{
    /// <summary>
    /// Tool for placing new texts on the active page, asking for each string in turn, or for
    /// moving an existing text.
    /// </summary>
    public class SchTextTool : IHandleMessages
    {
        #region Private Data
        private SchSelectTool _selTool;
        private SchText _text;
        private bool _bAddingNew;
        private Pnt _startPnt;
        private Pnt _startLocation;
        #endregion

        #region Utilities
        /// <summary>
        /// The tool constructor when called to add new text or move an existing one.
        /// </summary>
        /// <param name="selTool">Pass in the existing select tool.</param>
        /// <param name="text">Pass a null text for creating a new one, then call CreateNewText.</param>
        /// <param name="fromBeginDrag">True if we got here via a drag; either way a drag end or a
        /// click ends a move.</param>
        public SchTextTool(SchSelectTool selTool, SchText text, bool fromBeginDrag)
        {
            _selTool = selTool;
            _startPnt = _selTool.View.CurrentGriddedLoc;
            _selTool.View.DraggingAllowed = false;
            _selTool.View.OnlyGridMoves = true;

            if (text == null)
            {
                _bAddingNew = true;
            }
            else
            {
                // Moving an existing text opens an undo frame that EndTool closes or cancels.
                CadFramework.CurrentController.OpenUndoFrame("Move text");
                _text = text;
                _startLocation = _text.Location;
                _bAddingNew = false;
                _selTool.Controller.SetDraggingAndSelected(_text);
                _selTool.View.SetToolCursor("SchTextCursor", CadFramework.Rm.GetString("SchSelectTool_MoveText"));
            }
        }

        /// <summary>
        /// Asks for the string and hangs a new text on the cursor; a blank or cancelled entry
        /// returns false with no text in hand.
        /// </summary>
        public bool CreateNewText()
        {
            SchAddTextDlg textDlg = new SchAddTextDlg();
            textDlg.Title = CadFramework.Rm.GetString("SchTextTool_AddNewText");
            textDlg.Owner = Application.Current.MainWindow as MainWindow;

            if (textDlg.ShowDialog() == true)
            {
                string str = textDlg.ResultBox.Text.Trim();
                if (str.Length > 0)
                {
                    _text = new SchText();
                    _text.String = str;
                    // New text starts at 12 points, like net labels.
                    _text.PointHeight = 12;
                    _startPnt = _selTool.View.CurrentGriddedLoc;
                    _text.Location = new Pnt(_startPnt);
                    _selTool.Controller.SetDraggingAndSelected(_text);
                    _selTool.View.SetToolCursor("SchTextCursor", CadFramework.Rm.GetString("SchTextTool_AddText"));
                    return true;
                }
            }

            _text = null;
            return false;
        }

        /// <summary>
        /// Ends the tool. New text still in hand was never placed, so it is dropped.
        /// </summary>
        private void EndTool(bool recordChange = true)
        {
            _selTool.Controller.ClearDraggingAndSelected();
            if (_bAddingNew)
            {
                if (_text != null)
                {
                    _selTool.Controller.UnmapObject(_text);
                    _text.Delete();
                }
            }
            else
            {
                // Cancelling after a real move rolls the frame back; otherwise it is closed.
                if (!recordChange && _startLocation != _text.Location)
                {
                    CadFramework.CurrentController.CancelFrame(true);
                }
                else
                {
                    CadFramework.CurrentController.CloseUndoFrame(true);
                }
                _text.Selected = false;
            }

            CadFramework.Mapper.SetChecked("SchSelect", true);
            _selTool.View.DraggingAllowed = true;
            _selTool.View.OnlyGridMoves = false;
            Dispatcher.PopTool();
            _selTool.View.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
        }

        /// <summary>
        /// Rotates in 90-degree steps, wrapping at 360.
        /// </summary>
        private void RotateText()
        {
            if (_text == null)
                return;
            double rot = _text.Rotation + 90;
            if (rot >= 360)
                rot -= 360;
            _text.Rotation = rot;
        }
        #endregion

        /// <summary>
        /// Handle message from the frame work
        /// </summary>
        /// <param name="msg">The message</param>
        /// <returns>True if message was handled</returns>
        public bool HandleMessage(CadMsg msg)
        {
            switch (msg.Message)
            {
                case "Cancel":
                    EndTool(false);
                    break;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SchTextTool_MoveTextTool"));
                    menu.AddTextItem("Cancel", CadFramework.Rm.GetString("SchTextTool_Cancel"), "Esc");
                    menu.AddSeparator();
                    menu.AddTextItem("RotateText", CadFramework.Rm.GetString("SchTextTool_Rotate"), "R");
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    break;

                case "KeyDown":
                    switch (msg.ControlValue)
                    {
                        case "r": case "R":
                            RotateText();
                            return true;
                    }
                    return false;

                case "RotateText":
                    RotateText();
                    break;

                case "MouseMove": case "Drag":
                    if (_text != null)
                    {
                        // The delta since the last event is turned into the parent's frame, so
                        // a part's text follows the cursor whatever the part's rotation.
                        Pnt delPnt = _selTool.View.CurrentGriddedLoc - _startPnt;
                        double parentRot = 0;
                        for (DbBase parent = _text.Parent; parent != null; parent = parent.Parent)
                        {
                            parentRot += parent.Rotation;
                        }
                        delPnt.Rotate(360.0 - parentRot);
                        _text.Location += delPnt;
                        _startPnt = new Pnt(_selTool.View.CurrentGriddedLoc);
                    }
                    break;

                case "Click": case "BeginDrag":
                    if (_bAddingNew)
                    {
                        // Each placed text gets its own undo frame, then the next string is asked
                        // for at once; a cancelled dialog ends the tool.
                        CadFramework.CurrentController.OpenUndoFrame("Add text");
                        _selTool.Controller.Schematic.ActivePage.AddChild(_text);
                        CadFramework.CurrentController.CloseUndoFrame(true);
                        _selTool.Controller.ClearDraggingAndSelected();
                        _text.Selected = false;
                        _text = null;

                        if (!CreateNewText())
                        {
                            EndTool(false);
                        }
                    }
                    else
                    {
                        EndTool(true);
                    }
                    break;

                case "EndDrag":
                    // When adding, text is placed on a click, so the end of a drag is ignored.
                    if (!_bAddingNew)
                    {
                        EndTool(true);
                    }
                    break;

                // Pass anything we don't recognize to the dealer
                default:
                    return _selTool.HandleMessage(msg);
            }
            return true;
        }
    }
}
