/*
 * Moves the selected symbol objects by whole grid steps in response to arrow-key messages. The
 * constructor flags every object as dragging, limits the view to grid moves and opens an undo
 * frame. Each arrow message then shifts all objects by one working-grid step, or ten with Shift
 * held. Releasing an arrow key closes the frame with the change recorded, while Cancel closes it
 * unrecorded; both clear the dragging flags and pop this tool. Messages it does not handle go to
 * the shared PartWizCommon handler first and then to the tool that was active before.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Framework;
using Geom;
using MelriRex.Controllers;
using static Framework.CadFramework;
using MelriRex.PartWiz;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sym {
	public class SymArrowMoveSelectedTool : PartWizCommon, IHandleMessages {
		private PartEditorController _doc;
		private PartWizView _view;
		private List<DbBase> _objList;
		private Pnt _lastPnt;
		/// <summary>
		/// Set when the list holds at least one SchPin; while set, grid-change messages are
		/// swallowed so the grid stays fixed during the move.
		/// </summary>
		private bool _movingPins;

		// ====================================================
		public SymArrowMoveSelectedTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, List<DbBase> objList) {
			_prevTool = prevTool;
			_doc	  = doc;
			_view	  = view;
			_objList  = objList;

			// Grid-only moves stay on until EndTool switches them off, so EndTool must run on
			// every way out of this tool.
			_view.OnlyGridMoves = true;
			for (int i = 0; i < _objList.Count; i++) {
				if (_objList[i] is SchPin) _movingPins = true;
				_objList[i].Dragging = true;
			}
			// This is sent once, before any move, and only when a pin is in the list.
			if (_movingPins) Mapper.SendMessage("GridIdentity");

			_lastPnt = _view.GriddedCursorPos;
			// Every arrow step up to the key release falls into this one undo frame, so
			// auto-repeated presses undo as a single move.
			_doc.OpenUndoFrame("Move selected objects");
		}

		// ====================================================
		private void MoveObject(DbBase obj, Pnt delta) {
			Pnt pt;
			// Classes without a case here stay where they are.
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
						// The geometry is copied, shifted and assigned back through the property,
						// so the object's setter receives the new value.
						Rct newRct = new Rct(rect.LocalRect);
						newRct += delta;
						rect.LocalRect = newRct;
						break;
					}

				// Move the arc.
				case DbClassId.SchArc: {
						var arc = obj as SchArc;
						Arc newArc = new Arc(arc.LocalArc);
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
			// True on an arrow-key release and false on Cancel; the frame is closed through
			// CurrentController, not through _doc.
			CurrentController.CloseUndoFrame(recordChange);
			Mapper.SetChecked("SymSelect", true);
			_view.OnlyGridMoves = false;
			for (int i = 0; i < _objList.Count; i++)
				_objList[i].Dragging = false;
			_view.SetToolCursor("", Framework.CadFramework.Rm.GetString("SchSelect"));
			Dispatcher.PopTool();
		}

		// ====================================================
		public bool HandleMessage(CadMsg msg) {
			switch (msg.Message) {
				case "Left":
				case "Right":
				case "Up":
				case "Down":
					Pnt delta = null;
					// Only Shift on its own counts; Shift together with Ctrl gives a single step.
					bool shift = Keyboard.Modifiers == ModifierKeys.Shift;

					switch (msg.Message) {
						// With a WorkingGrid of 5, Shift+Left gives (-50, 0) and a plain Up gives
						// (0, 5); Up is positive Y here.
						case "Left":	delta = new Pnt(-(shift ? 10 :  1) * _view.WorkingGrid,           0); break;
						case "Right":	delta = new Pnt( (shift ? 10 :  1) * _view.WorkingGrid,           0); break;
						case "Up":		delta = new Pnt(                                          0,  (shift ? 10 :  1) * _view.WorkingGrid); break;
						case "Down":	delta = new Pnt(                                          0, -(shift ? 10 :  1) * _view.WorkingGrid); break;
					}

					// One delta is applied to every object, so their positions relative to each
					// other are kept.
					for (int i = 0; i < _objList.Count; i++)
						MoveObject(_objList[i], delta);

					return true;
				case "KeyUp":
					var ke = msg.Extra as KeyEventArgs;
					// Only the release of an arrow key ends the tool; any other key release is
					// swallowed and the move goes on.
					if (ke.Key == Key.Left	||
						ke.Key == Key.Right ||
						ke.Key == Key.Up	||
						ke.Key == Key.Down) {
						EndTool();
						return true;
					}
					return true;

				case "Cancel":
					EndTool(false);
					return true;

				case "Can_FineGrid":
				case "Can_CoarseGrid":
				case "FineGrid":
				case "CoarseGrid":
					// Returning true without forwarding blocks the grid change while pins move.
					if (_movingPins)
						return true;
					else
						return _prevTool.HandleMessage(msg);

				default:
					// Anything not handled here is tried by the shared handler first and then by
					// the previous tool.
					if (HandleMessage(_doc, _view, msg))
						return true;
					return _prevTool.HandleMessage(msg);
			}
		}

	}
}
