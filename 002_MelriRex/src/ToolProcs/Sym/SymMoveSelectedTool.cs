/*
 * Moves the selected symbol objects with the mouse for the length of one drag. The constructor
 * marks the objects as dragging, keeps the view on grid moves, opens an undo frame and sets the
 * move cursor. Each Drag message shifts all objects by how far the gridded cursor has moved since
 * the last message. EndDrag ends the tool with the change recorded, Cancel ends it without
 * recording, and the context menu offers a Cancel item.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Framework;
using Geom;
using MelriRex.Controllers;
using static Framework.CadFramework;
using MelriRex.PartWiz;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sym {
	public class SymMoveSelectedTool : PartWizCommon, IHandleMessages {
		private PartEditorController _doc;
		private PartWizView _view;
		private List<DbBase> _objList;
		private Pnt _lastPnt;
		/// <summary>
		/// Set when any selected object is a SchPin; while set, grid-change messages are swallowed
		/// and never reach the previous tool.
		/// </summary>
		private bool _movingPins;

		// ====================================================
		public SymMoveSelectedTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, List<DbBase> objList) {
			_prevTool = prevTool;
			_doc	  = doc;
			_view	  = view;
			_objList  = objList;


			_view.OnlyGridMoves = true;
			for (int i = 0; i < _objList.Count; i++) {
				if (_objList[i] is SchPin) _movingPins = true;
				_objList[i].Dragging = true;
			}
			// A pin in the list sends GridIdentity once, before any move.
			if (_movingPins) Mapper.SendMessage("GridIdentity");

			// The starting point for the first Drag delta, so a drag moves objects by cursor
			// travel rather than to the cursor.
			_lastPnt = _view.GriddedCursorPos;
			_doc.OpenUndoFrame("Move selected objects");
			_view.SetToolCursor("MoveCursor", Framework.CadFramework.Rm.GetString("SymMoveSelectedTool_MoveObjects"));
		}

		// ====================================================
		private void MoveObject(DbBase obj, Pnt delta) {
			Pnt pt;
			// Objects of classes without a case here are not moved.
			switch (obj.ClassId) {
				// Move the line.
				case DbClassId.SchLine: {
						var line = obj as SchLine;
						line.Start = new Pnt(line.Start + delta);
						line.End = new Pnt(line.End + delta);
						break;
					}

				// Move the rect.
				case DbClassId.SchRect: {
						var rect = obj as SchRect;
						// The copy is shifted and then assigned back through the property, so the
						// object's own setter sees the change.
						Rct newRct = new Rct(rect.LocalRect);
						newRct += delta;
						rect.LocalRect = newRct;
						break;
					}

				// Move the arc.
				case DbClassId.SchArc: {
						var arc = obj as SchArc;
						Arc newArc =new  Arc(arc.LocalArc);
						newArc.Translate(delta);
						arc.LocalArc = newArc;
						break;
					}

				// Move the circle.
				case DbClassId.SchCircle: {
						var cir = obj as SchCircle;
						Circle newCircle = new Circle(cir.LocalCircle);
						newCircle.Translate(delta);
						cir.LocalCircle = newCircle;
						break;
					}

				// Move the polygon.
				case DbClassId.SchPoly: {
						var poly = obj as SchPoly;
						Poly newPoly = new Poly(poly.LocalPoly);
						newPoly.Translate(delta);
						poly.LocalPoly = newPoly;
						break;
					}

				// Move the text.
				case DbClassId.SchText: {
						var text = obj as SchText;
						pt = new Pnt(text.Location);
						pt += delta;
						text.Location = pt;
						break;
					}

				// Move the pin.
				case DbClassId.SchPin: {
						var pin = obj as SchPin;
						pt = new Pnt(pin.Location);
						pt += delta;
						pin.Location = pt;
						break;
					}
			}
		}

		// ====================================================
		private void EndTool(bool recordChange = true) {
			// The frame opened in the constructor is expected to be the one closed here;
			// recordChange is false only for Cancel.
			CurrentController.CloseUndoFrame(recordChange);
			Mapper.SetChecked("SymSelect", true);
			_view.OnlyGridMoves = false;
			// This clears the dragging flags through the controller and, going by its name, the
			// selection as well.
			_doc.ClearDraggingAndSelected();
			_view.SetToolCursor("", Framework.CadFramework.Rm.GetString("SchSelect"));
			Dispatcher.PopTool();
		}

		// ====================================================
		public bool HandleMessage(CadMsg msg) {
			switch (msg.Message) {
				case "Drag":
					// Both points are gridded, so the delta is a whole number of grid steps; for
					// example, last (10, 20) and cursor (15, 20) give (5, 0).
					Pnt delta = _view.GriddedCursorPos - _lastPnt;
					for (int i = 0; i < _objList.Count; i++)
						MoveObject(_objList[i], delta);

					// Updating after the move means the next Drag only applies the new cursor
					// travel.
					_lastPnt = _view.GriddedCursorPos;

					return true;

				case "ContextMenu":
					var menu = new WpfPopupMenu(Framework.CadFramework.Rm.GetString("SymMoveSelectedTool_MoveObjects"));
					// The item sends "Cancel", which this handler treats like Esc and ends without
					// recording.
					menu.AddTextItem("Cancel", "Cancel", "Esc");
					menu.AddSeparator();
					menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
					return true;

				case "EndDrag":
					EndTool(true);
					return true;

				case "Cancel":
					EndTool(false);
					return true;

				case "Can_FineGrid":
				case "Can_CoarseGrid":
				case "FineGrid":
				case "CoarseGrid":
					// While pins move, grid changes are swallowed so the grid stays fixed.
					if (_movingPins)
						return true;
					else
						return _prevTool.HandleMessage(msg);

				default:
					// Messages not handled here go to the shared handler first and then to the
					// tool that was active before.
					if (HandleMessage(_doc, _view, msg))
						return true;
					return _prevTool.HandleMessage(msg);
			}
		}
	}
}
