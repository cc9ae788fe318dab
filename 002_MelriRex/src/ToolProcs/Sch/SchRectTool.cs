/*
 * Draws new schematic rectangles and moves or reshapes existing ones. For a new one, the first
 * Click or BeginDrag anchors a zero-size rectangle, MouseMove or Drag stretches it between the
 * anchor and the gridded cursor, and the next Click or EndDrag adds it to the page in its own undo
 * frame, leaving the tool ready for another. For an existing one the constructor opens a "Move
 * rect" frame; Drag translates it, MouseMove moves the edge or corner named by _outCode, and
 * Click, BeginDrag or EndDrag normalizes it and ends the tool through EndTool.
 */
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.Widgets;
using System.Windows.Controls;

namespace MelriRex.ToolProcs.Sch
{
    public class SchRectTool : IHandleMessages
    {
        #region Private Data
        private SchSelectTool _selTool;
        /// <summary>
        /// The rectangle in progress; null between new rectangles, which is how the next Click
        /// knows to start one.
        /// </summary>
        private SchRect _rect;
        /// <summary>
        /// For a new rectangle the fixed anchor corner; for an existing one the cursor location of
        /// the last Drag, used for incremental moves.
        /// </summary>
        private Pnt _startPnt;
        private bool _fromDrag;
        private bool _bAddingNew;
        /// <summary>
        /// Which side or corner of an existing rectangle follows the cursor on MouseMove; DirNone
        /// leaves its shape unchanged.
        /// </summary>
        private OutCode _outCode;
        #endregion

        #region Utilities
        /// <summary>
        /// The tool constructor when called to add a new Rect or drag an existing one.
        /// </summary>
        /// <param name="selTool">Pass in the existing select tool.</param>
        /// <param name="rect">Pass a null rect for creating a new one</param>
        /// <param name="fromBeginDrag">True if we got here via a drag. In that case, allow it to abrupty end
        /// on mouse up.</param>
        public SchRectTool(SchSelectTool selTool, SchRect rect = null, OutCode outCode = OutCode.DirNone, bool fromBeginDrag = false)
        {
            _selTool = selTool;
            _outCode = outCode;
            if (rect == null)
            {
                _bAddingNew = true;
                _selTool.View.SetToolCursor("RectCursor", CadFramework.Rm.GetString("SchRectTool_AddRect"));
            }
            else
            {
                CadFramework.CurrentController.OpenUndoFrame("Move rect");
                _rect = rect;
                _bAddingNew = false;
                _selTool.Controller.SetDraggingAndSelected(_rect);
                _startPnt = selTool.View.CurrentGriddedLoc;

                // Only side and corner codes change the cursor; any other code leaves it as it
                // was.
                switch( _outCode)
                {
                    case OutCode.Right: case OutCode.Top: case OutCode.Left: case OutCode.Bottom:
                        _selTool.View.SetToolCursor("RectEdgeCursor", CadFramework.Rm.GetString("SchRectTool_AdjustSide"));
                        break;
                    case OutCode.LeftTop: case OutCode.LeftBottom: case OutCode.RightTop: case OutCode.RightBottom:
                        _selTool.View.SetToolCursor("RectCrnCursor", CadFramework.Rm.GetString("SchRectTool_AdjustCorner"));
                        break;
                }
            }
            _selTool.View.OnlyGridMoves = true;
            _fromDrag = fromBeginDrag;

        }

        /// <summary>
        /// Ends the tool.
        /// </summary>
        private void EndTool(bool recordChange = true)
        {
            // Only an edit of an existing rectangle has an open frame here; new rectangles open
            // and close their own when added.
            if (!_bAddingNew)
            {
                CadFramework.CurrentController.CloseUndoFrame(recordChange);
            }
            CadFramework.Mapper.SetChecked("SchSelect", true);
            _selTool.View.OnlyGridMoves = false;
            Dispatcher.PopTool();
            _selTool.View.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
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
                    EndTool(false);
                    // EndTool runs first with recordChange false; a new rectangle that was never
                    // added to the page is then deleted.
                    if (_rect != null)
                    {
                        if (_bAddingNew)
                        {
                            _rect.Delete();
                        }
                    }
                    break;

                case "ContextMenu":
                    WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SchRectTool_RectTool"));
                    menu.AddTextItem("Cancel", "Cancel", "Esc");
                    menu.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    break;

                case "Click": case "BeginDrag":
                    // This first click switches us to add mode.
                    if (_bAddingNew)
                    {
                        if (_rect == null)
                        {
                            // Both corners start at the gridded anchor, each as its own Pnt, so
                            // the rectangle begins with zero size.
                            _rect = new SchRect();
                            _startPnt = _selTool.View.CurrentGriddedLoc;
                            _rect.LLCorner = new Pnt(_startPnt);
                            _rect.URCorner = new Pnt(_startPnt);
                            _selTool.Controller.SetDraggingAndSelected(_rect);
                        }
                        else
                        {
                            // Only a Click commits; a BeginDrag on a started rectangle is ignored,
                            // so the drag keeps stretching it until EndDrag commits.
                            if (msg.Message == "Click")
                            {
                                _rect.Dragging = false;
                                CadFramework.CurrentController.OpenUndoFrame("Add Rect");
                                _selTool.Controller.Schematic.ActivePage.AddChild(_rect);
                                CadFramework.CurrentController.CloseUndoFrame(true);
                                _selTool.Controller.ClearDraggingAndSelected();
                                // Clearing the reference lets the next Click start another
                                // rectangle without leaving the tool.
                                _rect = null;
                            }
                        }
                    }
                    else
                    {
                        // Any Click or BeginDrag on an existing rectangle finishes the edit.
                        _rect.Sanitize();
                        EndTool(true);
                    }
                    break;

                case "MouseMove": case "Drag":
                    if (_rect != null)
                    {
                        if (_bAddingNew)
                        {
                            // The anchor stays fixed and the cursor may be on any side of it: an
                            // anchor of (100,100) and a cursor of (40,160) give a rectangle
                            // spanning x 40..100 and y 100..160.
                            Rct tmpRct = new Rct(_startPnt, _selTool.View.CurrentGriddedLoc);
                            tmpRct.Sanitize();
                            _rect.LLCorner = tmpRct.LLCorner;
                            _rect.URCorner = tmpRct.URCorner;
                        }
                        else
                        {
                            if (msg.Message == "Drag")
                            {
                                // Moves the whole rectangle by the change since the last Drag:
                                // with the last point (0,0), a cursor at (5,0) turns corners
                                // (10,10)-(20,20) into (15,10)-(25,20).
                                Pnt delPnt = _selTool.View.CurrentGriddedLoc - _startPnt;
                                _rect.LocalRect = new Rct(_rect.LocalRect.LLCorner + delPnt, _rect.LocalRect.URCorner + delPnt);
                                _startPnt = _selTool.View.CurrentGriddedLoc;
                            }
                            else
                            {
                                // Works on a copy of the local rectangle and assigns the result
                                // back in one step.
                                Rct rct = new Rct(_rect.LocalRect);
                                // Only the named side or corner moves; sides can cross here, and
                                // the Sanitize on Click or EndDrag puts the rectangle back in
                                // order.
                                switch( _outCode)
                                {
                                    case OutCode.Right:
                                        rct.Right = _selTool.View.CurrentGriddedLoc.X;
                                        break;
                                    case OutCode.Top:
                                        rct.Top = _selTool.View.CurrentGriddedLoc.Y;
                                        break;
                                    case OutCode.Left:
                                        rct.Left = _selTool.View.CurrentGriddedLoc.X;
                                        break;
                                    case OutCode.Bottom:
                                        rct.Bottom = _selTool.View.CurrentGriddedLoc.Y;
                                        break;
                                    case OutCode.RightTop:
                                        rct.URCorner = _selTool.View.CurrentGriddedLoc;
                                        break;
                                    case OutCode.LeftTop:
                                        rct.ULCorner = _selTool.View.CurrentGriddedLoc;
                                        break;
                                    case OutCode.RightBottom:
                                        rct.LRCorner = _selTool.View.CurrentGriddedLoc;
                                        break;
                                    case OutCode.LeftBottom:
                                        rct.LLCorner = _selTool.View.CurrentGriddedLoc;
                                        break;
                                }

                                _rect.LocalRect = rct;
                            }
                        }
                    }
                    break;

                case "EndDrag":
                    if (_bAddingNew)
                    {
                        // Same commit as Click, so a press-drag-release draws a rectangle in one
                        // gesture.
                        _rect.Dragging = false;
                        CadFramework.CurrentController.OpenUndoFrame("Add Rect");
                        _selTool.Controller.Schematic.ActivePage.AddChild(_rect);
                        CadFramework.CurrentController.CloseUndoFrame(true);
                        _selTool.Controller.ClearDraggingAndSelected();
                        _rect = null;
                    }
                    else
                    {
                        // Normalizes after reshaping, in case a side was dragged past its
                        // opposite, then records the edit.
                        _rect.Sanitize();
                        EndTool(true);
                    }
                    break;

                // Pass anything we don't recognize to the dealer
                default:
                    // Unhandled messages go to the select tool.
                    return _selTool.HandleMessage(msg);
            }
            return true;
        }
    }
}
