/*
 * Places copies of a set of symbol objects under the cursor, and pastes them as often as the user
 * clicks. The constructor deep-copies the source objects into a hidden template list.
 * PreparePasteAction then builds a visible, dragging set from it, giving each pin an unused number
 * and centring the set on the gridded cursor. Mouse moves shift that set and check the pins for
 * overlap. A click adds the set to the active section in its own undo frame and builds the next
 * set at once. Cancel deletes the set that was never committed, releases its pin numbers and pops
 * the tool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Framework;
using static Framework.CadFramework;
using Geom;
using MelriRex.Controllers;
using System.Windows;
using System.Windows.Controls;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.PartWiz;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sym {
	public class SymPasteTool : PartWizCommon, IHandleMessages {
		private PartEditorController _doc;
		private PartWizView _view;
		/// <summary>
		/// This is the document's active object at construction, cast to SchSection; pasted objects
		/// are added to it and pin overlap is checked against its children.
		/// </summary>
		private SchSection _section;
		/// <summary>
		/// The union of the world bounds of the objects taken into one paste round, before they are
		/// shifted to the cursor.
		/// </summary>
		private Rct _bounds;
		private Pnt _lastCursorLoc;

		/// <summary>
		/// A hidden template taken once from the source list; every paste round copies from it, so
		/// later edits to the source objects do not change later pastes.
		/// </summary>
		List<DbBase> _origList = new List<DbBase>();
		List<DbBase> _pasteList;

        Dictionary<string, SchPart> _protoMap = new Dictionary<string, SchPart>();
		/// <summary>
		/// True while a pasted pin overlaps an existing pin; clicks are ignored while it is set.
		/// </summary>
		bool _badLoc;

        // =============================================================
		private void Shift(DbBase obj, Pnt delta) {
			// Translates one object by delta according to its class; objects whose class has no
			// case are left where they are.
			switch (obj.ClassId) {
				case DbClassId.SchPort: {
						var port = obj as SchPort;
						port.Location += delta;
						break;
					}
				case DbClassId.SchSection: {
						var section = obj as SchSection;
						section.Location += delta;
						break;
					}
				case DbClassId.SchTie: {
						var tie = obj as SchTie;
						tie.Location += delta;
						break;
					}
				case DbClassId.SchWire: {
						var wire = obj as SchWire;
						// Wire and shape geometry is copied, translated and assigned back, while
						// simple locations are moved with +=.
						Poly newWire = new Poly(wire.Corners);
						newWire.Translate(delta);
						wire.Corners = newWire;
						break;
					}
				case DbClassId.SchRect: {
						var rect = obj as SchRect;
						Rct newRct = new Rct(rect.LocalRect);
						newRct.Translate(delta);
						rect.LocalRect = newRct;
						break;
					}
				case DbClassId.SchCircle: {
						var cir = obj as SchCircle;
						Circle newCircle = new Circle(cir.LocalCircle);
						newCircle.Translate(delta);
						cir.LocalCircle = newCircle;
						break;
					}
				case DbClassId.SchPin: {
						var pin = obj as SchPin;
						pin.Location += delta;
						break;
					}
				case DbClassId.SchLine: {
						var line = obj as SchLine;
						Seg newLine = new Seg(line.LocalSeg);
						newLine.Translate(delta);
						line.LocalSeg = newLine;
						break;
					}
				case DbClassId.SchPoly: {
						var poly = obj as SchPoly;
						Poly newPoly = new Poly(poly.LocalPoly);
						newPoly.Translate(delta);
						poly.LocalPoly = newPoly;
						break;
					}
				case DbClassId.SchArc: {
						var arc = obj as SchArc;
						Arc newArc = new Arc(arc.LocalArc);
						newArc.Translate(delta);
						arc.LocalArc = newArc;
						break;
					}
				case DbClassId.SchText: {
						var text = obj as SchText;
						text.Location += delta;
						break;
					}
			}
		}

		// =====================================================
		public SymPasteTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, List<DbBase> objList) {
			_prevTool = prevTool;
			_doc	  = doc;
			_view	  = view;
			_section  = _doc.ActiveObject as SchSection;

			bool hasPin = false;
			foreach (DbBase obj in objList) {
				if (obj.ClassId == DbClassId.SchPin) hasPin = true;
				DbBase copy = obj.DeepCopy() as DbBase;
				copy.Hidden = true;
				_origList.Add(copy);
			}

			// If any source object is a pin, the view's grid is reset through GridIdentity before
			// the first set is placed.
			if (hasPin) view.GridIdentity();

			_pasteList = new List<DbBase>();
			PreparePasteAction();
		}

		// ===========================================================
		private void PreparePasteAction() {
            //First Copy essential item
            List<DbBase> copyRoot = new List<DbBase>();
            foreach(DbBase item in _origList)
            {
                DbBase copy = item.DeepCopy() as DbBase;
				copy.Hidden = true;
				copyRoot.Add(copy);
            }
			_pasteList.Clear();
			_bounds = new Rct();
			_bounds.Invalidate();

			// Only the ten listed classes are pasted; objects of any other class, sections
			// included, are dropped from the set.
			foreach (DbBase obj in copyRoot) {
				switch (obj.ClassId) {
					case DbClassId.SchPin:
					case DbClassId.SchLine:
					case DbClassId.SchRect:
					case DbClassId.SchArc:
					case DbClassId.SchCircle:
					case DbClassId.SchPoly:
					case DbClassId.SchText:
					case DbClassId.SchPort:
					case DbClassId.SchTie:
					case DbClassId.SchWire:
						// Make sure the pin numbers are unique.
						if (obj.ClassId == DbClassId.SchPin) {
							// The search starts at "1" and steps with StepName until it finds a
							// number not in PinNumbers, so earlier paste rounds and existing pins
							// are skipped over.
							string num = "1";
							while (true) {
								if (!_doc.PinNumbers.Contains(num)) break;
								num = StringUtils.StepName(num);
							}

							(obj as SchPin).PinNum = num;
							(obj as SchPin).PinName = "A" + (Convert.ToInt32(num) - 1);
							// The number is reserved as soon as the set is built; EndTool gives it
							// back if the set is never committed.
							_doc.PinCount++;
							_doc.PinNumbers.Add(num);
						}

						// The bounds are gathered before any shift, so they cover the objects
						// where they were copied from.
						_bounds.Union(obj.WorldBounds);

						// Make sure we're not accidentally messing up anything.
						obj.Selected = false;
						obj.Hovered  = false;
						obj.Dragging = false;
						obj.Hidden   = true;

						// Deep copy prevents us from messing with our original list.
						DbBase newObj = obj.DeepCopy() as DbBase;
						newObj.Hidden = false;
						newObj.Dragging = true;

						_pasteList.Add(newObj);
						break;
				}
			}

			// Center the object on the origin.
			Pnt center = _bounds.Center;
			// The centre is snapped to one schematic unit and negated, so adding the cursor below
			// gives the offset that brings the set's centre to the cursor.
			center.X = -Geom.Geom.Snap(center.X, DbBase.SchToUnit(1.0));
			center.Y = -Geom.Geom.Snap(center.Y, DbBase.SchToUnit(1.0));

			// Move it to the current cursor position.
			center += _view.GriddedCursorPos;

			// Reposition all the objects
			for (int i = 0; i < _pasteList.Count; i++) {
				DbBase obj = _pasteList[i];
				Shift(obj, center);
			}

			// Drag and MouseMove measure from here, so later moves shift the set by cursor travel
			// only.
			_lastCursorLoc = _view.GriddedCursorPos;
		}

		// =========================================================
		private void EndTool(bool recordChange) {
			// Only the uncommitted set is in _pasteList at this point, because each click hands
			// its set to the section and builds a new one.
			foreach (DbBase obj in _pasteList) {
				if (!(obj is SchSection)) {
					if (obj.ClassId == DbClassId.SchPin) {
						_doc.PinCount--;
						_doc.PinNumbers.Remove((obj as SchPin).PinNum);
					}
					obj.Delete();
				}
			}

			_view.SetToolCursor("", Framework.CadFramework.Rm.GetString("SchSelect"));
			Dispatcher.PopTool();
			// "End" is sent after the tool has been popped.
			Mapper.SendMessage("End");
		}

		// ============================================================
		private bool CheckPinLocation(SchPin pin) {
			Rct pinBounds = pin.WorldBounds;
			// Any overlap counts: a pin fails unless its bounds lie fully apart from those of
			// every other pin in the section.
			foreach (DbBase sectionObj in _section.ChildList) {
				if (!object.ReferenceEquals(sectionObj, pin) && sectionObj is SchPin) {
					SchPin sectionPin = sectionObj as SchPin;
					if (!pinBounds.Excludes(sectionPin.WorldBounds)) {
						_view.SetToolCursor("PinErrCursor", Framework.CadFramework.Rm.GetString("SymPasteTool_PinEncroaches"));
						return false;
					}
				}
			}

			// A pin that passes clears the error cursor left by an earlier failure.
			_view.SetToolCursor("", "");
			return true;
		}

		// ===========================================================
		public bool HandleMessage(CadMsg msg) {
			switch (msg.Message) {
				case "Cancel":
					EndTool(false);
					return true;

				case "Drag":
				case "MouseMove":
					// Reposition all the pasted objects
					Pnt delta = _view.GriddedCursorPos - _lastCursorLoc;
					bool hasPin = false;
					foreach (DbBase obj in _pasteList) {
						Shift(obj, delta);
						// Checking stops at the first pin that fails, so _badLoc stays true if any
						// pin overlaps, and is false only when every pin checked has passed.
						if (obj is SchPin && !hasPin) {
							if (!CheckPinLocation(obj as SchPin)) {
								_badLoc = true;
								hasPin = true;
							} else
								_badLoc = false;
						}
					}
					_lastCursorLoc = _view.GriddedCursorPos;
					return true;

				case "BeginDrag":
				case "Click":
					if (_badLoc)
						return true;

					// Each click is one undo step that holds the whole set.
					CurrentController.OpenUndoFrame("Paste");
					foreach (DbBase obj in _pasteList) {
						obj.Dragging = false;
						_section.AddChild(obj);
					}

					CurrentController.CloseUndoFrame(true);
					// A fresh set is built at the cursor at once, with new pin numbers, so the
					// next click pastes again.
					PreparePasteAction();

					return true;

				case "EndDrag":
					return true;

				case "ContextMenu":
					var menu = new WpfPopupMenu(Framework.CadFramework.Rm.GetString("PartWiz2SymPage_SelectTool"));
					menu.AddTextItem("Cancel", Framework.CadFramework.Rm.GetString("PartWiz2SymPage_Cancel"), "");
					menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
					return true;

				case "KeyUp":
					// R rotates only when the set is a single pin; any other KeyUp leaves the
					// switch and returns false without reaching the previous tool.
					if (msg.ControlValue == "R") {
						if (_pasteList.Count == 1 && _pasteList[0].ClassId == DbClassId.SchPin) {
							SchPin pin = _pasteList[0] as SchPin;
							pin.Rotate();
							return true;
						}
					}
					break;

				default:
					if (HandleMessage(_doc, _view, msg))
						return true;

					return _prevTool.HandleMessage(msg);
			}

			return false;
		}
	}
}
