/*
 * Lets the user place new pins in the active schematic section, or move one existing pin, with the
 * pin following the gridded cursor. The constructor either builds a floating pin through
 * CreateNewPin or opens an undo frame for the pin it is given. HandleMessage then moves the pin by
 * cursor deltas and uses CheckPinLocation to refuse spots that overlap another pin. In add mode
 * each accepted click commits the pin in its own undo frame and at once creates the next one, so
 * pins keep being added until Cancel; in move mode a click or the end of a drag finishes. EndTool
 * undoes the per-mode setup and pops the tool.
 */
using System;
using System.Linq;
using Framework;
using Framework.CadObject.Sch;
using Framework.CadObject;
using MelriRex.Controllers;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sym {
	public class AddPinTool: PartWizCommon, IHandleMessages {
		///------------------------------------------------------------------------
		//  Start of AddPinTool class
		///------------------------------------------------------------------------
		private PartEditorController _doc;
		private PartWizView _view;
		private SchPin _pin;
		private SchSection _section;
		private bool _fromDrag;
		/// <summary>
		/// True while placing new pins and false while moving the pin passed to the constructor;
		/// EndTool uses it to choose between deleting the floating pin and closing the move undo
		/// frame.
		/// </summary>
		private bool _bAddingNew;
		/// <summary>
		/// Union of the world bounds of every SchShape child of the section, gathered once in the
		/// constructor.
		/// </summary>
		private Geom.Rct _shapeExtents;
		/// <summary>
		/// Last gridded cursor position seen; moves shift the pin by the difference from it, so the
		/// pin keeps its offset from the cursor instead of jumping onto it.
		/// </summary>
		private Geom.Pnt _startPnt;

		public AddPinTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, SchPin pin = null, 
            bool fromBeginDrag = false) {
				_prevTool = prevTool;
				_doc = doc;
				_view = view;
			    _view.GridIdentity();
			    _startPnt = _view.UnitGriddedCursorPos;
				// Every later step works on the section, so any other active object stops
				// construction with an exception.
				if (!(_doc.ActiveObject is SchSection)) {
                    throw new Exception("This tool expects doc.ActiveObject to be a SchSection.");
                }
			    _section = _doc.ActiveObject as SchSection;

                if (pin == null) {
                    _bAddingNew = true;
                    _pin = CreateNewPin();
                } else {
                    // This frame stays open for the whole move and is closed by EndTool, recorded
                    // or not.
                    _doc.OpenUndoFrame("Move pin "+pin.PinName);
                    _pin = pin;
                    _bAddingNew = false;
                    _pin.Selected = true;
                    _doc.SetDraggingAndSelected(_pin);
                }

	            // Both view flags are put back by EndTool.
	            _view.DraggingAllowed = false;
	            _view.OnlyGridMoves = true;

                _fromDrag = fromBeginDrag;

                _view.SetToolCursor("PinCursor", CadFramework.Rm.GetString("AddPinTool_AddPin"));

                CadFramework.Mapper.SetChecked("SymAddOnePin", true);

			    _shapeExtents = new Geom.Rct();
			    foreach (DbBase dbBase in _section.ChildList) {
			        SchShape shape = dbBase as SchShape;
			        if (shape != null) {
                        Geom.Rct shapeRect = dbBase.WorldBounds;
			            _shapeExtents.Union(shapeRect);
			        }
			    }
            }

        /// <summary>
        /// Builds a floating pin at the gridded cursor that copies number, name, orientation, type
        /// and shape from the section's last pin, or uses the defaults below when there is none. It
        /// then steps the number and name with StringUtils.StepName until each is free.
        /// </summary>
        private SchPin CreateNewPin() {
            SchPin pin = new SchPin();
            string newPinNameRoot = _section.SectionName;
            string newPinName = "A0";
            if (newPinNameRoot != "") {
                newPinName = newPinNameRoot + "0";
            }
            string newPinNum = "1";
            PinOri newPinOri = PinOri.Right;
            PinType newPinType = PinType.Passive;
            PinShape newPinShape = PinShape.Normal;
            SchPin lastPin = _section.GetLastPin();
            if (lastPin != null) {
                newPinNum = lastPin.PinNum;
                newPinName = lastPin.PinName;
                newPinOri = lastPin.PinOri;
                newPinType = lastPin.PinType;
                newPinShape = lastPin.PinShape;
            }

            // The document's set of used numbers is seeded from the section's pins only when the
            // set is empty and the section already has pins; otherwise the existing set is used
            // unchanged.
            if (_doc.PinNumbers.Count == 0 && _section.Pins.Any()) {
                foreach (SchPin existingPin in _section.Pins) {
                    _doc.PinNumbers.Add(existingPin.PinNum);
                }                
            }
            while (true) {
                if (_doc.PinNumbers.Contains(newPinNum)) {
                    newPinNum = StringUtils.StepName(newPinNum);
                    continue;
                }
                break;
            }
            pin.PinNum = newPinNum;
            // The number is reserved at once, so EndTool must release it again when this pin is
            // discarded instead of committed.
            _doc.PinNumbers.Add(newPinNum);

            // Names are checked against the section's pins through FindPinName, not against the
            // document's number set.
            while (true) {
                if (_section.FindPinName(newPinName) != null) {
                    newPinName = StringUtils.StepName(newPinName);
                    continue;
                }
                break;
            }
            pin.PinName = newPinName;
            pin.PinOri = newPinOri;
            pin.PinShape = newPinShape;
            pin.PinType = newPinType;
            pin.Location = _view.UnitGriddedCursorPos;
            pin.Dragging = true;
            // Balanced by the decrement in EndTool when an uncommitted new pin is thrown away.
            _doc.PinCount++;
            return pin;
        }

		/// <summary>
		/// In add mode the pin in hand is always the uncommitted floating one, because committed
		/// pins were already replaced by CreateNewPin, so it is deleted and its number released. In
		/// move mode the constructor's undo frame is closed, recording the move unless recordChange
		/// is false, as Cancel passes.
		/// </summary>
		private void EndTool( bool recordChange = true ) {
            if (_bAddingNew) {
                _doc.PinNumbers.Remove(_pin.PinNum);
                _pin.Delete();
            } else {
				CadFramework.CurrentController.CloseUndoFrame(recordChange);
                _doc.ClearDraggingAndSelected();
            }

            if (_bAddingNew) _doc.PinCount--;
            CadFramework.Mapper.SetChecked("SymSelect", true);
		    _view.DraggingAllowed = true;
		    _view.OnlyGridMoves = false;
			Dispatcher.PopTool();
            _view.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
        }

		/// <summary>
		/// A spot is valid only when the pin's bounds exclude the bounds of every other pin child;
		/// shapes are not checked. The cursor and its hint are set in both outcomes, so moves call
		/// this just for feedback.
		/// </summary>
		private bool CheckPinLocation() {
			Geom.Rct pinRect = _pin.WorldBounds;
			foreach (DbBase dbBase in _section.ChildList) {
				if (!object.ReferenceEquals(dbBase, _pin) && dbBase is SchPin) {
					SchPin thatPin = dbBase as SchPin;
					if (!pinRect.Excludes(thatPin.WorldBounds)) {
						_view.SetToolCursor("PinErrCursor", 
                            CadFramework.Rm.GetString("AddPinTool_PinEncroaches"));
						return false;
					}
				}
			}
			_view.SetToolCursor("PinCursor", 
                CadFramework.Rm.GetString("AddPinTool_ClickToPlace"));
			return true;
		}
		
		public bool HandleMessage( CadMsg msg ) {
			switch (msg.Message) {
                case "Cancel":
                    EndTool(false);
                    return true;
                case "ContextMenu": {
                        WpfPopupMenu menu =
                            new WpfPopupMenu(CadFramework.Rm.GetString("AddPinTool_MovePinTool"));
                        menu.AddTextItem("Cancel", CadFramework.Rm.GetString("AddPinTool_Cancel"), "Esc");
                        menu.AddSeparator();
                        menu.AddTextItem("RotatePin", CadFramework.Rm.GetString("AddPinTool_RotatePin"),"R");
                        menu.AddSeparator();
                        // The edit item ids match the PinName and PinNum cases below, which read
                        // the typed text from ControlValue.
                        menu.AddEditItem("PinName", CadFramework.Rm.GetString("AddPinTool_PinName"), _pin.PinName + "   ");
                        menu.AddEditItem("PinNum", CadFramework.Rm.GetString("AddPinTool_PinNumber"), _pin.PinNum + "   ");
                        menu.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    }
                    return true;
                case "KeyUp":
                    // Only R or r is handled; any other key breaks out of the switch and the
                    // method returns false.
                    switch (msg.ControlValue) {
                        case "R":
                        case "r":
                            RotatePin();
                            return true;
                    }
			        break;
                case "PinName":
                    // Empty text leaves the name as it is; otherwise it is trimmed and
                    // upper-cased, so " a1 " becomes "A1", and text of only spaces passes the
                    // check and becomes an empty string.
                    if (msg.ControlValue.Length > 0) {
                        var pinName = msg.ControlValue.Trim().ToUpperInvariant();
						_pin.PinName = pinName;
                    }
                    return true;
                case "PinNum":
                    if (msg.ControlValue.Length > 0) {
                        var pinNum = msg.ControlValue.Trim().ToUpperInvariant();
						_pin.PinNum = pinNum;
                    }
                    return true;
                case "RotatePin":
                    RotatePin();
                    return true;
				case "MouseMove":
                case "Drag":
                    // Example: anchor (10,10) and cursor (12,10) give the vector (2,0), which
                    // moves the pin two units right, and the cursor becomes the new anchor.
                    Geom.Pnt vector = _view.UnitGriddedCursorPos - _startPnt;
                    _pin.Location = _pin.Location + vector;
                    _startPnt = _view.UnitGriddedCursorPos;
                    CheckPinLocation();
					return true;
				case "Click":
				case "BeginDrag":
			        // A click or drag start at an overlapping spot is consumed without effect.
			        if (CheckPinLocation()) {
						if (_bAddingNew) {
				            // The pin stops dragging before it is added to the section inside its
				            // own "Add Pin" undo frame, then a fresh floating pin from
				            // CreateNewPin takes its place, so the tool keeps adding.
				            _pin.Dragging = false;
                            _doc.OpenUndoFrame("Add Pin "+_pin.PinName);
                            _section.AddChild(_pin);
                            _doc.CloseUndoFrame(true);
                            _section.RefreshObject();
							_pin.Selected = false;
                            _pin = CreateNewPin();
                            _doc.ClearDraggingAndSelected();
						} else {
							EndTool();
						}
			        }
					return true;
				case "EndDrag":
			        // In add mode the end of a drag is ignored; in move mode it finishes the tool,
			        // but only at a valid spot.
			        if (CheckPinLocation() && !_bAddingNew ) {
						EndTool();
				    }
					return true;
				case "ViewportRepainted":
				    _pin.RefreshObject();
					return true;
                // Grid change messages are consumed here, so neither the shared handler nor the
                // previous tool acts on them while this tool runs.
                case "Can_FineGrid":
                case "Can_CoarseGrid":
                case "FineGrid":
                case "CoarseGrid":
                    return true;
				default:
                    // Any other message goes first to the shared handler of the base class, then
                    // to the tool that was active before this one.
                    if (HandleMessage(_doc, _view, msg)) {
                        return true;
                    }
					return _prevTool.HandleMessage(msg);
			}
			// Reached only from a KeyUp with a key other than R.
			return false;
		}

	    private void RotatePin() {
	        _pin.Rotate();
	    }
	}
	///------------------------------------------------------------------------
	//  End of AddPinTool class
	///------------------------------------------------------------------------
}
