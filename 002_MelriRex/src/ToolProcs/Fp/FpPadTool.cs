/*
 * Interactive footprint-editor tool that either places new pads one after another or moves an
 * existing pad, driven by CadMsg messages passed to HandleMessage. The constructor picks the mode:
 * with no pad it builds a floating preview pad from the page's default pad settings, and with a
 * pad it opens an undo frame that EndTool closes later. Mouse moves drag the pad on the grid, and
 * the context menu edits its name, shape, side, location, size, drill and rotation. In add mode
 * each click commits the pad in its own undo frame and starts a fresh preview. Messages it does
 * not handle go to the shared PartWizCommon handler and then to the previous tool.
 */
using System;
using Framework;
using MelriRex;
using MelriRex.Controllers;
using Framework.CadObject;
using MelriRex.Widgets;
using MelriRex.Forms;
using Framework.CadObject.Sch;
using System.Windows.Controls;
using Sch = Framework.CadObject.Sch;
using System.Windows;
using System.Windows.Forms;
using Geom;

namespace MelriRex.ToolProcs.Fp
{
	public class FpPadTool : PartWizCommon, IHandleMessages
	{
		PartEditorController _doc;
		PartWizView _view;
		Footprint _footprint;
		Pad _pad;
		FpDefaultSettingsPad _defaultSettings;
		/// <summary>
		/// Set once X or Y is typed in the context menu; it stops mouse moves from moving the pad,
		/// so the typed position is kept until the next commit clears it in add mode.
		/// </summary>
		bool _locationChanged;
		/// <summary>
		/// Seed for automatic naming; CreateNewPad steps from it, and a name typed in the menu
		/// replaces it so later pads continue from that name.
		/// </summary>
		string _lastPadName = "0";
		bool _fromDrag;
		/// <summary>
		/// True when placing new pads (the constructor got no pad) and false when moving an
		/// existing one; EndTool uses it to choose between deleting the preview and closing the
		/// move undo frame.
		/// </summary>
		bool _bAddingNew;

		public FpPadTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, Pad pad,bool fromBeginDrag=false)
		{
			_prevTool = prevTool;
			_doc = doc;
			_view = view;
			_footprint = _doc.ActiveObject as Footprint;
			_defaultSettings = _doc.Wizard.FpPage.defaultSettingsPad;

			if (pad == null)
			{
				_bAddingNew = true;
				_pad = CreateNewPad();
			}
			else
			{
				// The undo frame opened here stays open through the whole move and is closed only
				// by EndTool: with recordChange true on a click or drag end, and false on Cancel.
				_doc.OpenUndoFrame("Move Pad " + pad.Name);
				_pad = pad;
				// The moved pad's settings become the defaults for pads created later.
				_defaultSettings.RememberSettings(pad);
				_bAddingNew = false;
			}

			_view.OnlyGridMoves = true;
			_fromDrag = fromBeginDrag; 
			_view.SetToolCursor("PadCursor", CadFramework.Rm.GetString("FpPadTool_MovePad"));
			CadFramework.Mapper.SetChecked("FpAddPad", true);
		}

		/// <summary>
		/// Builds an unattached preview pad at the gridded cursor from the default settings.
		/// StepName runs before the first check, so the name always differs from _lastPadName, and
		/// stepping continues while FindChild still finds a child with that name.
		/// </summary>
		Pad CreateNewPad()
		{
			var newPad = new Pad();
			string name = _lastPadName;
			do
			{
				name = StringUtils.StepName(name,0,1);
			}
			while (_footprint.FindChild(name) != null);

			newPad.Name = name;
			_lastPadName = name;
			newPad.Width = _defaultSettings.Width;
			newPad.Height = _defaultSettings.Height;
			newPad.Drill = _defaultSettings.Drill;
			// Only pads without a drill take the default layer; drilled pads keep whatever Layer a
			// new Pad starts with.
			if(newPad.Drill == 0)
				newPad.Layer = _defaultSettings.Layer;
			newPad.Rotation = _defaultSettings.Rotation;
			newPad.IsRound = _defaultSettings.IsRound;
			newPad.Location = _view.GriddedCursorPos;
			// Dragging marks the pad as the floating preview until a click adds it to the
			// footprint.
			newPad.Dragging = true;
			return newPad;
		}

		/// <summary>
		/// In add mode the uncommitted preview pad is removed, and in move mode the open undo frame
		/// is closed. In both modes the pad's settings are remembered, the select tool is checked
		/// again, free movement is restored and the tool pops itself.
		/// </summary>
		void EndTool(bool recordChange=true)
		{
			if (_bAddingNew)
			{
				_pad.Dragging = false;
				_pad.Delete();
			}
			else
			{
				_doc.CloseUndoFrame(recordChange);
				_pad.Selected = false;
			}
			_defaultSettings.RememberSettings(_pad);
			CadFramework.Mapper.SetChecked("FpSelect", true);
			_view.OnlyGridMoves = false;
			Framework.Dispatcher.PopTool();
			_view.SetToolCursor("", CadFramework.Rm.GetString("FpPadTool_Select"));
		}

		/// <summary>
		/// Every case that breaks returns true. Only the default branch can return false, when
		/// neither the shared handler nor the previous tool takes the message.
		/// </summary>
		public bool HandleMessage(CadMsg msg)
		{
			switch (msg.Message)
			{
				case "Cancel":
					EndTool(false);
					break;

				case "ContextMenu":
					{
						var popUp = new WpfPopupMenu(CadFramework.Rm.GetString("FpPadTool_MovePadTool"));
						popUp.AddTextItem("Cancel", "Cancel", "Esc");
						popUp.AddSeparator();
						popUp.AddEditItem("PadName", CadFramework.Rm.GetString("FpPadTool_PadName"), _pad.Name);
						popUp.AddSeparator();
						popUp.AddCheckboxItem("PadIsRound", CadFramework.Rm.GetString("FpPadTool_RoundPad"), _pad.IsRound);
                        // The backside option appears only for pads without a drill, matching
                        // CreateNewPad's rule that only undrilled pads get a layer.
                        if (_pad.Drill == 0)
							popUp.AddCheckboxItem("BacksidePad", CadFramework.Rm.GetString("FpPadTool_Backside"), _pad.Layer == Layer.Bot);
						// Locations and sizes are shown in the view's current units, and the
						// matching cases below read them back with ParseUnitString in the same
						// units.
						popUp.AddEditItem("PadXLoc", CadFramework.Rm.GetString("FpPadTool_XLoc"), UnitFuncs.ToString(_pad.Location.X, _view.CurrentUnits));
						popUp.AddEditItem("PadYLoc", CadFramework.Rm.GetString("FpPadTool_YLoc"), UnitFuncs.ToString(_pad.Location.Y, _view.CurrentUnits));
						popUp.AddEditItem("PadWidth", CadFramework.Rm.GetString("FpPadTool_Width"), UnitFuncs.ToString(_pad.Width, _view.CurrentUnits));
						popUp.AddEditItem("PadHeight", CadFramework.Rm.GetString("FpPadTool_Height"), UnitFuncs.ToString(_pad.Height, _view.CurrentUnits));
						popUp.AddEditItem("PadDrill", CadFramework.Rm.GetString("FpPadTool_Drill"), UnitFuncs.ToString(_pad.Drill, _view.CurrentUnits));
						popUp.AddEditItem("PadRotation", CadFramework.Rm.GetString("FpPadTool_Rotation"), Geom.Geom.AngleToString(_pad.Rotation));
						popUp.ShowPopup(msg.Extra as ContextMenuEventArgs);
					}
					break;

				case "PadName":
					// Empty entries are ignored. The name is trimmed and upper-cased, so " a3 "
					// becomes "A3", and it becomes the seed for the next automatic name.
					if (msg.ControlValue.Length > 0)
					{
						string padName = msg.ControlValue.Trim().ToUpperInvariant();
						_pad.Name = padName;
						_lastPadName = padName;
					}
					break;

				case "BacksidePad":
					// Checked puts the pad on the bottom layer; any other message, including one
					// carrying neither flag, puts it on the top layer.
					if ((msg.Flags & MsgFlags.Checked) != 0)
						_pad.Layer = Layer.Bot;
					else
						_pad.Layer = Layer.Top;
					break;

				case "PadXLoc":
					if (msg.ControlValue.Length > 0)
					{
						int newX = CadFramework.ParseUnitString(msg.ControlValue, _view.CurrentUnits);
						if (newX != UnitFuncs.BadValue)
						{
							// OK, we have the value they entered and it's valid.
							// Set the XLocation of the pad.
							var newPoint = new Pnt(_pad.Location);
							newPoint.X = newX;
							_pad.Location = newPoint;
							// From here on, MouseMove and Drag leave the pad alone, so the typed
							// coordinate survives closing the menu.
							_locationChanged = true;
						}
						else
						{
							CadFramework.ErrorMessage(CadFramework.Rm.GetString("FpPadTool_BadXLoc"));
						}
					}
					break;

				case "PadYLoc":
					if (msg.ControlValue.Length > 0)
					{
						int newY = CadFramework.ParseUnitString(msg.ControlValue, _view.CurrentUnits);
						if (newY != UnitFuncs.BadValue)
						{
							// OK, we have the value they entered and it's valid.
							// Set the YLocation of the pad.
							var newPoint = new Pnt(_pad.Location);
							newPoint.Y = newY;
							_pad.Location = newPoint;
							_locationChanged = true;
						}
						else
						{
							CadFramework.ErrorMessage(CadFramework.Rm.GetString("FpPadTool_BadYLoc"));
						}
					}
					break;

				case "PadRotation":
					if (msg.ControlValue.Length > 0)
					{
						double rotation;
						// Any exception from parsing leaves the rotation unchanged and reports a
						// bad rotation.
						try
						{
							rotation = Geom.Geom.StringToAngle(msg.ControlValue);
							_pad.Rotation = rotation;
						}
						catch
						{
							CadFramework.ErrorMessage(CadFramework.Rm.GetString("FpPadTool_BadRotation"));
						}
					}
					break;
					
				case "PadIsRound":
					// Unlike BacksidePad, a message carrying neither Checked nor Unchecked leaves
					// the shape as it is.
					if((msg.Flags & MsgFlags.Checked) != 0)
						_pad.IsRound = true;
					else if ((msg.Flags & MsgFlags.Unchecked) != 0)
						_pad.IsRound = false;
					break;

				case "PadWidth":
					if (msg.ControlValue.Length > 0)
					{
						int newWidth = CadFramework.ParseUnitString(msg.ControlValue, _view.CurrentUnits);
						if (newWidth != UnitFuncs.BadValue)
						{
							// OK, we have the value they entered and it's valid.
							// Set the width of the pad.
							_pad.Width = newWidth;
						}
						else
						{
							CadFramework.ErrorMessage(CadFramework.Rm.GetString("FpPadTool_BadWidth"));
						}
					}
					break;

				case "PadHeight":
					if (msg.ControlValue.Length > 0)
					{
						int newHeight = CadFramework.ParseUnitString(msg.ControlValue, _view.CurrentUnits);
						if (newHeight != UnitFuncs.BadValue)
						{
							// OK, we have the value they entered and it's valid.
							// Set the height of the pad.
                            _pad.Height = newHeight;
						}
						else
						{
							CadFramework.ErrorMessage(CadFramework.Rm.GetString("FpPadTool_BadHeight"));
						}
					}
					break;

				case "PadDrill":
					if (msg.ControlValue.Length > 0)
					{
						int newDrill = CadFramework.ParseUnitString(msg.ControlValue, _view.CurrentUnits);
						if (newDrill != UnitFuncs.BadValue)
						{
							// OK, we have the value they entered and it's valid.
							_pad.Drill = newDrill;
						}
						else
						{
							CadFramework.ErrorMessage(CadFramework.Rm.GetString("FpPadTool_BadDrill"));
						}
					}
					break;

				case "PopupMenuDismissed":
					// After X or Y is typed, closing the menu sends a Click. In add mode that
					// commits the pad at the typed spot, and in move mode it ends the move.
					if (_locationChanged)
						CadFramework.Mapper.SendMessage("Click");
					break;

				case "MouseMove":
				case "Drag":
					// Cursor tracking is skipped once a location was typed.
					if (!_locationChanged)
						_pad.MoveTo(_view.GriddedCursorPos, true);
					break;

				case "Click":
				case "BeginDrag":
					// In add mode the preview is committed in its own Add Pad undo frame, its
					// settings become the defaults, and a new preview with the next free name
					// replaces it, so the tool stays active for the next pad. In move mode the
					// tool ends and the move frame is committed.
					if (_bAddingNew)
					{
						_pad.Dragging = false;
						_doc.OpenUndoFrame("Add Pad");
						_footprint.AddChild(_pad);
						_doc.CloseUndoFrame(true);
						_defaultSettings.RememberSettings(_pad);
						_pad.Selected = false;
						_pad = CreateNewPad();
						_locationChanged = false;
					}
					else
						EndTool(true);
					break;

				case "EndDrag":
					// A drag ending only finishes a move; in add mode, placement happens on Click
					// or BeginDrag.
					if (!_bAddingNew)
						EndTool(true);
					break;

				case "ViewportRepainted":
					_pad.RefreshObject();
					break;

				// Delete and Cut are consumed here, so they never reach the fallback handlers
				// while a pad is being placed or moved.
				case "Delete":
				case "EditCut":
					return true;

				default:
					return HandleMessage(_doc, _view, msg) || _prevTool.HandleMessage(msg);
			}
			return true;
		}
	}
}
