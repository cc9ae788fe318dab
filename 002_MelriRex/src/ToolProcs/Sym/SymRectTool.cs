/*
 * Draws new rectangles into the active schematic section, or moves or resizes one existing
 * rectangle. In add mode the first Click or BeginDrag creates a zero-size rectangle at an anchor,
 * each move stretches it between anchor and cursor, and a second click or the end of the drag
 * commits it in its own undo frame. In edit mode the constructor opens an undo frame, the out code
 * picks which side or corner follows the cursor or whether the whole rectangle moves, and a click
 * or drag end closes the frame while Cancel rolls it back. EndTool restores the select tool, view
 * flag and cursor, then pops this tool.
 */
using System;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Controllers;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sym {
	public class SymRectTool: PartWizCommon, IHandleMessages {
		///------------------------------------------------------------------------
		//  Start of SymRectTool class
		///------------------------------------------------------------------------
		private PartEditorController _doc;
		private PartWizView _view;
		private SchRect _rect;
		private SchSection _section;
		private Geom.Pnt _startPnt;
		private bool _bAddingNew;
		/// <summary>
		/// Which side or corner of an existing rectangle follows the cursor; DirNone moves the
		/// whole rectangle.
		/// </summary>
		private Geom.OutCode _outCode;

		public SymRectTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, SchRect rect = null, Geom.OutCode outCode = Geom.OutCode.DirNone,
			bool fromBeginDrag = false) {
				_prevTool = prevTool;
				_doc = doc;
				_view = view;
                _outCode = outCode;
				if (!(_doc.ActiveObject is SchSection)) {
                    throw new Exception("This tool expects doc.ActiveObject to be a SchSection.");
                }
			    _section = _doc.ActiveObject as SchSection;
                CadFramework.Mapper.SetChecked("SymAddRect", true);
                if (rect == null) {
					_bAddingNew = true;
                    _view.SetToolCursor("RectCursor", CadFramework.Rm.GetString("SymRectTool_AddRect"));
                } else {
                    _doc.OpenUndoFrame("Move rect");
					_rect = rect;
					_bAddingNew = false;
					_doc.SetDraggingAndSelected(_rect);
					switch (_outCode) {
						case Geom.OutCode.Left:
						case Geom.OutCode.Top:
						case Geom.OutCode.Right:
						case Geom.OutCode.Bottom:
						    _view.SetToolCursor("RectEdgeCursor", CadFramework.Rm.GetString("SymRectTool_AdjustSide"));
							break;
                        case Geom.OutCode.LeftTop:
                        case Geom.OutCode.RightTop:
                        case Geom.OutCode.LeftBottom:
                        case Geom.OutCode.RightBottom:
							_view.SetToolCursor("RectCrnCursor", CadFramework.Rm.GetString("SymRectTool_AdjustCorner"));
							break;
						case Geom.OutCode.DirNone:
							_view.SetToolCursor("MoveCursor", CadFramework.Rm.GetString("SymRectTool_MoveRectangle"));
							// Only a move needs the anchor; side and corner edits set the new edge
							// straight from the cursor.
							_startPnt = _view.GriddedCursorPos;
							break;
					}
				}
			    _view.OnlyGridMoves = true;
        }

		/// <summary>
		/// Undo frames are closed or cancelled by the callers before this runs.
		/// </summary>
		private void EndTool( bool recordChange = true ) {
            CadFramework.Mapper.SetChecked("SymSelect", true);
		    _view.OnlyGridMoves = false;
			Dispatcher.PopTool();
            _view.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
            _doc.ClearDraggingAndSelected();
		}
		
		public bool HandleMessage( CadMsg msg ) {
			switch (msg.Message) {
                case "Cancel":
                    // In add mode Cancel first drops a rectangle being stretched and keeps the
                    // tool; only a Cancel with nothing in progress ends it.
                    if (_bAddingNew) {
						if (_rect != null) {
							_rect.Delete();
						} else {
							EndTool(false);
						}
						_rect = null;
                    } else {
                    	// Edit mode rolls back the frame the constructor opened before leaving.
                    	_doc.CancelFrame(true);
                        EndTool(false);
                    }
                    return true;
                case "ContextMenu": {
                        WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SymRectTool_RectangleTool"));
                        menu.AddTextItem("Cancel", "Cancel", "Esc");
                        menu.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    }
                    return true;
                case "MouseMove":
                case "Drag":
					// Before the first click in add mode there is no rectangle, so moves do
					// nothing.
					if (_rect != null) {
	                    if (_bAddingNew) {
							// The box is rebuilt on every move from the fixed anchor and the
							// cursor, and sanitized before its corners are copied.
							Geom.Rct curRect = new Geom.Rct(_startPnt, _view.GriddedCursorPos);
							curRect.Sanitize();
							_rect.LLCorner = curRect.LLCorner;
							_rect.URCorner = curRect.URCorner;
	                    } else {
							// Edits go to a copy of the local rectangle that is assigned back in
							// one step; sides may cross here and are sanitized when the edit ends.
							Geom.Rct curRect = new Geom.Rct(_rect.LocalRect);
							// Each side or corner code moves that side or corner of Rct to the cursor.
							switch (_outCode) {
								case Geom.OutCode.Left:
									curRect.Left = _view.GriddedCursorPos.X;
									break;
								case Geom.OutCode.Top:
									curRect.Top = _view.GriddedCursorPos.Y;
									break;
								case Geom.OutCode.Right:
									curRect.Right = _view.GriddedCursorPos.X;
									break;
								case Geom.OutCode.Bottom:
									curRect.Bottom = _view.GriddedCursorPos.Y;
									break;
								case Geom.OutCode.RightTop:
									curRect.URCorner = _view.GriddedCursorPos;
									break;
								case Geom.OutCode.LeftTop:
									curRect.ULCorner = _view.GriddedCursorPos;
									break;
								case Geom.OutCode.RightBottom:
									curRect.LRCorner = _view.GriddedCursorPos;
									break;
								case Geom.OutCode.LeftBottom:
									curRect.LLCorner = _view.GriddedCursorPos;
									break;
								case Geom.OutCode.DirNone:
									// Translates by the difference from the last cursor position,
									// then takes the cursor as the new anchor.
									Geom.Pnt vector = _view.GriddedCursorPos - _startPnt;
									curRect.Translate(vector);
									_startPnt = _view.GriddedCursorPos;
									break;
							}
							_rect.LocalRect = curRect;
	                    }
					}
                    return true;
                case "Click":
                case "BeginDrag":
                    if (_bAddingNew) {
						if (_rect == null) {
							_rect = new SchRect();
							// A drag anchors where it began and a click at the current cursor;
							// both start a zero-size rectangle.
							switch (msg.Message) {
								case "BeginDrag":
									_startPnt = _view.GriddedStartPos;
									break;
								default:
									_startPnt = _view.GriddedCursorPos;
									break;
							}

							_rect.LLCorner = new Geom.Pnt(_startPnt);
							_rect.URCorner = new Geom.Pnt(_startPnt);
							
							_doc.SetDraggingAndSelected(_rect);
						} else {
                            // A second click before the rectangle has any area is swallowed, so
                            // nothing is added and stretching goes on.
                            if (_rect.Rect.FloatArea() <= 0) {
								return true;
							}
							// The rectangle is committed in its own "Add Rect" undo frame and
							// _rect is cleared, so the next click starts another while the tool
							// stays active.
							_rect.Dragging = false;
							_doc.OpenUndoFrame("Add Rect");
                            _section.AddChild(_rect);
							_doc.CloseUndoFrame(true);
							_doc.ClearDraggingAndSelected();
							_rect = null;
                        }
                    } else {
                        _rect.Sanitize();
                        _doc.CloseUndoFrame(true);
                        EndTool();
                    }
                    return true;
                case "EndDrag":
                    // A drag in add mode commits the sanitized rectangle with no area check and
                    // then the tool ends, unlike the click path, which stays.
                    if (_bAddingNew) {
						if (!object.ReferenceEquals(_rect, null)) {
							_rect.Sanitize();
							_rect.Dragging = false;
							_doc.OpenUndoFrame("Add Rect");
							_section.AddChild(_rect);
							_doc.CloseUndoFrame(true);
							_doc.ClearDraggingAndSelected();
							_rect = null;
						}
                    } else {
                        _rect.Sanitize();
                        _rect.Dragging = false;
                        _doc.CloseUndoFrame(true);
                    }
                    EndTool();
                    return true;
                case "ViewportRepainted":
					if (_rect != null) {
						_rect.RefreshObject();
					}
					return true;
				default:
                    if (HandleMessage(_doc, _view, msg)) {
                        return true;
                    }
					return _prevTool.HandleMessage(msg);
			}
		}
	}
	///------------------------------------------------------------------------
	//  End of SymRectTool class
	///------------------------------------------------------------------------
}
