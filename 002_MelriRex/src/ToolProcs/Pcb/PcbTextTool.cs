/*
 * Places new PCB text or moves existing text with the cursor. Given no text, it builds one from
 * settings remembered in static fields and shows TextDlg. Each click then adds the dragged text to
 * the root in an undo frame and opens the dialog for the next copy, until a dialog is cancelled.
 * Given existing text, it opens an undo frame at once and moves the text by incremental cursor
 * deltas, and EndTool closes or cancels that frame. In both modes EndTool restores the view
 * settings, remembers the text's settings and pops the tool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Framework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;
using MelriRex.Forms;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Pcb {
    public class PcbTextTool : IHandleMessages {

        private readonly SelectTool _selTool;
        private PcbText _text;
        private readonly bool _bAddingNew;
        private Pnt _startPnt;
        private readonly Pnt _startLocation;

        // last used parameters
        private static int _lastTextHeight = Geom.Geom.InchToUnit(0.1);
        /// <summary>
        /// These last-used settings are static, so they carry over to every later PcbTextTool
        /// instance in the process.
        /// </summary>
        private static int _lastLineWidth = Geom.Geom.InchToUnit(0.01);
        private static Layer _lastLayer = Layer.Top;
        private static double _lastRot;
        private static bool _lastMirror;
        /// <summary>
        /// Set when the TextDlg for a new text is cancelled; the CheckCancel message then ends the
        /// tool.
        /// </summary>
        private bool _cancel;

        //----------------------------------------------------------------------
        // constructor
        //----------------------------------------------------------------------
        public PcbTextTool(SelectTool selTool, PcbText text) {
            _cancel = false;
            _selTool = selTool;
            if (text == null) {
                _bAddingNew = true;
                // The constructor only records a cancelled dialog in _cancel. Ending the tool is
                // left to CheckCancel.
                _cancel = !CreateText();
            }
            else {
                // Move mode opens the undo frame immediately and keeps the original location.
                // EndTool compares that location to decide between cancelling and closing the
                // frame.
                CadFramework.CurrentController.OpenUndoFrame("Move text ");
                _text = text;
                _startLocation = _text.Location;
                _bAddingNew = false;
                _text.Selected = true;
            }
            // Reference point for the first drag delta; each move then replaces it.
            _startPnt = _selTool._view.CurrentGriddedLoc;
            _selTool._view.DraggingAllowed = false;
            _selTool._view.OnlyGridMoves = true;
            _selTool.doc.PerformInteractiveDRC = true;
            _selTool.doc.SetDraggingAndSelected(_text);
            _selTool._view.SetToolCursor("PcbTextCursor",
                                         CadFramework.Rm.GetString("AddTextTool_MoveText"));
        }

        //----------------------------------------------------------------------
        // remember text settings for next time
        //----------------------------------------------------------------------
        private void RememberTextSettings(PcbText text) {
            _lastTextHeight = text.TextHeight;
            _lastLineWidth = text.LineWidth;
            _lastLayer = text.Layer;
            _lastRot = text.Rotation;
            _lastMirror = text.Mirrored;
        }

        //----------------------------------------------------------------------
        // Create a new PcbText with properties assigned by the user in the TextDlg.
        //----------------------------------------------------------------------
        private bool CreateText() {
            PcbTextTool tool = this;

            // The text starts as "TEXT" at the gridded cursor with the remembered settings. It is
            // assigned to _text before the dialog opens, so TextDlg edits that object. A null
            // dialog result counts as false.
            PcbText text = new PcbText();
            text.String = "TEXT";
            text.TextHeight = _lastTextHeight;
            text.LineWidth = _lastLineWidth;
            text.Rotation = _lastRot;
            text.Layer = _lastLayer;
            text.Mirrored = _lastMirror;
            text.Location = _selTool._view.CurrentGriddedLoc;
            text.Dragging = true;
            tool._text = text;
            var dlg = new TextDlg(_selTool.doc, _text, null) {
                                                           Owner = System.Windows.Application.Current.MainWindow as MainWindow
                                                       };
            return dlg.ShowDialog().GetValueOrDefault();
        }
        //----------------------------------------------------------------------
        // End this tool.  If the user moved the text (EndDrag), recordChange is true.
        //----------------------------------------------------------------------
        private void EndTool(bool recordChange = true) {
            _text.Dragging = false;
            _selTool.doc.ClearDraggingAndSelected();
            // In add mode, the text still being dragged is unplaced, so it is deleted. Texts
            // placed by earlier clicks are already in the root.
            if (_bAddingNew) {
                _text.Delete();
            }
            else {
                // A move that ends without recording and with a changed location cancels the
                // frame. Every other case closes it.
                if (recordChange == false && _startLocation != _text.Location) {
                    CadFramework.CurrentController.CancelFrame(true);
                }
                else {
                    CadFramework.CurrentController.CloseUndoFrame(true);
                }
                _text.Selected = false;
            }
            // Settings are remembered here even from a deleted or cancelled text.
            RememberTextSettings(_text);
            CadFramework.Mapper.SetChecked("PcbSelect", true);
            _selTool._view.DraggingAllowed = true;
            _selTool._view.OnlyGridMoves = false;
            _selTool.doc.PerformInteractiveDRC = false;

            Dispatcher.PopTool();
            _selTool._view.SetToolCursor("",
                                         CadFramework.Rm.GetString("AddTextTool_Select"));

        }

        //----------------------------------------------------------------------
        // handle msgs from the framework
        //----------------------------------------------------------------------
        public bool HandleMessage(CadMsg msg) {
            switch (msg.Message) {
                case MsgTypes.Cancel: // ESC hit, let framework do rest
                    EndTool(false);
                    return true;
                case MsgTypes.ContextMenu: // context menu
                    var menu = new WpfPopupMenu(CadFramework.Rm.GetString("AddTextTool_MoveTextTool"));
                    menu.AddTextItem(MsgTypes.Cancel, MsgTypes.Cancel, "Esc");
                    menu.AddSeparator();
                    menu.AddTextItem("Rotate", CadFramework.Rm.GetString("AddTextTool_Rotate"), "R");
                    menu.AddTextItem("Properties", CadFramework.Rm.GetString("AddTextTool_TextProperties"), "");
                    menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                    return true;
                case "Properties":
                    var dlg = new TextDlg(_selTool.doc, _text, null) {
                                                                   Owner = System.Windows.Application.Current.MainWindow as MainWindow
                                                               };
                    // After the dialog closes, the switch breaks and the method returns true.
                    dlg.ShowDialog();
                    break;
                case "Rotate":
                    // Each Rotate adds 90 degrees. The R key sends a Rotate message through the
                    // mapper instead of rotating directly.
                    _text.Rotation += 90.0;
                    return true;
                case MsgTypes.KeyDown: // handle key down
                    switch (msg.ControlValue) {
                        case "r":
                        case "R":
                            CadFramework.Mapper.SendMessage("Rotate", null);
                            return true;
                    }
                    break;
                case MsgTypes.MouseMove:
                case MsgTypes.Drag:
                    {
                        Pnt pnt = _selTool._view.CurrentGriddedLoc - _startPnt;
                        // For text owned by a Comp, the delta is converted into the component's
                        // frame. X is negated on the back side, then the delta is rotated by 360
                        // minus the component's rotation; for example, a component at 90 degrees
                        // rotates the delta by 270.
                        if (_text.Parent is Comp) {
                            // back side 
                            if (((Comp)_text.Parent).BackSide) {
                                pnt.X = -pnt.X;
                            }
                            double parentRot = (360.0 - _text.Parent.Rotation);
                            pnt.Rotate(parentRot);
                        }
                        _text.Location += pnt;
                        // Resetting the reference after each move keeps every delta incremental.
                        _startPnt = new Pnt(_selTool._view.CurrentGriddedLoc);
                        return true;
                    }
                case MsgTypes.Click: // single click - place copy
                    // Each click places the current text and immediately starts another through
                    // the dialog. Cancelling that dialog ends the tool, which deletes the unplaced
                    // copy.
                    if (_bAddingNew) {
                        _text.Dragging = false;
                        CadFramework.CurrentController.OpenUndoFrame("Add text");
                        CommonController controller = (CommonController)CadFramework.CurrentController;
                        controller.RootObj.AddChild(_text);
                        CadFramework.CurrentController.CloseUndoFrame(true);
                        RememberTextSettings(_text);
                        _text.Selected = false;
                        _cancel = !CreateText();
                        if (_cancel) {
                            EndTool(false);
                        }
                    }
                    else {
                        // In move mode a click commits the move and records it in the undo frame.
                        EndTool(true);
                    }
                    return true;
                case MsgTypes.EndDrag: // drag ended
                    EndTool(true);
                    return true;
                // Selecting is allowed while this tool runs, but starting another text-move tool
                // is refused.
                case "Can_PcbSelect":
                    return true;
                case "Can_MoveTextTool":
                    return false;
                case "PcbSelect":
                    EndTool(false);
                    return true;
                case "Delete":
                    // Delete is swallowed so it does not reach the select tool while text is being
                    // placed or moved.
                    return true;
                case "CheckCancel":
                    if (_cancel) {
                        EndTool(false);
                    }
                    return true;
                default:
                    // Anything else is forwarded to the select tool.
                    return _selTool.HandleMessage(msg);
            }
            return true;
        }
    }
}
