/*
 * Footprint paste tool: it keeps hidden deep copies of the objects to paste, builds a visible
 * dragging set from them, and moves that set with the gridded cursor until a click adds it to the
 * footprint. PreparePasteAction builds the dragging set from _origList and centers the group's
 * bounds on the cursor, and HandleMessage then shifts the set by how far the cursor has moved
 * since _lastCursorLoc. Only pads, PCB text and PCB polygons are pasted; other objects are
 * dropped. After each paste it rebuilds the set and sends Cancel and then EditPaste.
 */
using Framework;
using MelriRex;
using MelriRex.Controllers;
using Framework.CadObject;
using MelriRex.Widgets;
using MelriRex.Forms;
using Framework.CadObject.Sch;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows;
using Sch = Framework.CadObject.Sch;

namespace MelriRex.ToolProcs.Fp
{
	public class FpPasteTool : PartWizCommon, IHandleMessages
	{
		PartEditorController _doc;
		PartWizView _view;
		Footprint _footprint;

		Geom.Rct _bounds;
		Geom.Pnt _lastCursorLoc;

		/// <summary>
		/// Hidden master copies made once in the constructor. Each PreparePasteAction copies them
		/// again, so these copies are never added to the footprint.
		/// </summary>
		List<DbBase> _origList = new List<DbBase>();
		Dictionary<string, SchPart> _protoMap = new Dictionary<string, SchPart>();
		List<DbBase> _pasteList;

		/// <summary>
		/// Moves one object by delta: pads and text through Location, polygons by translating their
		/// local corners. Any other class is left untouched.
		/// </summary>
		void Shift(DbBase obj, Geom.Pnt delta)
		{
			switch (obj.ClassId)
			{
				case DbClassId.PcbPad:
					{
						var pad = obj as Pad;
						pad.Location += delta;
					}
					break;

				case DbClassId.PcbPoly:
					{
						var poly = obj as PcbPoly;
						var shape = new Geom.Poly(poly.LocalCorners);
						shape.Translate(delta);
						poly.LocalCorners = shape;
						break;
					}

				case DbClassId.PcbText:
					{
						var text = obj as PcbText;
						text.Location += delta;
					}
					break;
			}
		}

		public FpPasteTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, List<DbBase> objList)
		{
			_prevTool = prevTool;
			_doc = doc;
			_view = view;

			_footprint = _doc.ActiveObject as Footprint;

			foreach (var obj in objList)
			{
				var workingObj = obj.DeepCopy() as DbBase;
				workingObj.Hidden = true;
				_origList.Add(workingObj);
			}

			_pasteList = new List<DbBase>();
			PreparePasteAction();
		}

		private void PreparePasteAction()
		{
			List<DbBase> workingList = new List<DbBase>();
			foreach (var orgObj in _origList)
			{
				var workingObj = orgObj.DeepCopy() as DbBase;
				workingObj.Hidden = true;
				workingList.Add(workingObj);
			}
			_pasteList.Clear();
			// Bounds start invalid so that the first Union sets them. Pads add only their location
			// point, while text and polygons add their world bounds.
			_bounds = new Geom.Rct();
			_bounds.Invalidate();

			// iterate over list of pasting objects 
			foreach (var obj in workingList)
			{
				switch (obj.ClassId)
				{
					case DbClassId.PcbPad:
						var pad = obj as Pad;
						_bounds.Union(pad.Location);
						break;
					case DbClassId.PcbText:
					case DbClassId.PcbPoly:
						_bounds.Union(obj.WorldBounds);
						break;
				}

				// Classes other than pad, text and polygon are skipped here, so they are neither
				// copied into the paste list nor shifted.
				switch (obj.ClassId)
				{
					case DbClassId.PcbPad:
					case DbClassId.PcbText:
					case DbClassId.PcbPoly:
						break;
					default:
						continue;
				}

				// prepare object
				obj.Selected = false;
				obj.Hovered = false;
				obj.Dragging = false;
				obj.Hidden = true;

				var newObj = obj.DeepCopy() as DbBase;
				newObj.Hidden = false;
				newObj.Dragging = true;

				// add to list
				_pasteList.Add(newObj);
			}

			// determine a snapped center of the group
			var ctr = _bounds.Center;
			// The negated snapped center plus the cursor gives the offset that moves the group's
			// center onto the cursor. Example: with a center of (1000,500) already on the snap
			// step and the cursor at (3000,2000), the offset is (2000,1500).
			ctr.X = -Geom.Geom.Snap(ctr.X, DbBase.SchToUnit(1));
			ctr.Y = -Geom.Geom.Snap(ctr.Y, DbBase.SchToUnit(1));
			ctr += _view.GriddedCursorPos;

			// shift all of the paste objects to to the paste location
			for (int inx = 0; inx < _pasteList.Count; inx++)
			{
				var toObj = _pasteList[inx];
				Shift(toObj, ctr);
			}

			_lastCursorLoc = _view.GriddedCursorPos;
		}

		/// <summary>
		/// Deletes the floating copies still in the paste list before popping the tool.
		/// </summary>
		void EndTool(bool recordChange)
		{
			// delete the objects copies in the paste list
			foreach (var obj in _pasteList)
			{
				if (obj is SchSection)
					continue;
				obj.Delete();
			}

			_view.SetToolCursor("", CadFramework.Rm.GetString("FpPasteTool_Select"));
			Framework.Dispatcher.PopTool();
		}

		public bool HandleMessage(CadMsg msg)
		{
			switch (msg.Message)
			{
				case "Cancel":
					EndTool(false);
					break;

				case "Drag":
				case "MouseMove":
					// shift from the last cursor position
					Geom.Pnt delta = _view.GriddedCursorPos - _lastCursorLoc;
					foreach (DbBase obj in _pasteList)
						Shift(obj, delta);
					break;

				case "BeginDrag":
				case "Click":
					{
						// All objects pasted by one click share a single Paste undo frame.
						CadFramework.CurrentController.OpenUndoFrame("Paste");
						foreach (DbBase obj in _pasteList)
						{
							obj.Dragging = false;
							_footprint.AddChild(obj);
						}
						CadFramework.CurrentController.CloseUndoFrame(true);

						// objects were pasted to the footprint so prepare a new set
						PreparePasteAction();
						CadFramework.Mapper.SendMessage("Cancel");
						CadFramework.Mapper.SendMessage("EditPaste");
					}
					break;

				case "EndDrag":
					return true;

				case "ContextMenu":
					{
						var popUp = new WpfPopupMenu(CadFramework.Rm.GetString("PartWiz2FpPage_SelectTool"));
						popUp.AddTextItem("Cancel", CadFramework.Rm.GetString("PartWiz2FpPage_Cancel"), "");
						popUp.ShowPopup(msg.Extra as ContextMenuEventArgs);
						return true;
					}

				default:
					return HandleMessage(_doc, _view, msg) || _prevTool.HandleMessage(msg);
			}

			// Only cases that break reach this line; cases that return leave _lastCursorLoc
			// unchanged.
			_lastCursorLoc = _view.GriddedCursorPos;

			return true;
		}
	}
}
