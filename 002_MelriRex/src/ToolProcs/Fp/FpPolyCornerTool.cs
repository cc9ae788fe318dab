/*
 * Moves one corner of an existing footprint poly to the gridded cursor. The constructor marks the
 * poly as dragging and selected and opens an undo frame. A click or drag start reduces the poly
 * and ends the tool with the change recorded, while Cancel ends it and discards the frame. Mouse
 * moves and drags both reposition the corner and are then passed on to the previous tool.
 */
using System.Windows.Controls;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Geom;
using MelriRex.Controllers;
using MelriRex.Forms;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Fp
{
	public class FpPolyCornerTool : PartWizCommon, IHandleMessages
	{
		#region attributes

		private PartEditorController _doc;
		private PartWizView _view;
		private Footprint _footprint;
		private PcbPoly _poly;
		private bool _fromDrag;
		/// <summary>
		/// Index of the corner being moved, as given by the caller.
		/// </summary>
		private int _currentCrn;

		#endregion

		#region constructor
		public FpPolyCornerTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, PcbPoly poly, int crn,
			bool fromBeginDrag = false)
		{
			_prevTool = prevTool;
			_doc = doc;
			_view = view;
			_footprint = _doc.ActiveObject as Footprint;
			_poly = poly;
			_currentCrn = crn;
			_fromDrag = fromBeginDrag;

			_view.DraggingAllowed = false;
			_view.OnlyGridMoves = true;
			_doc.SetDraggingAndSelected(_poly);
			_doc.OpenUndoFrame("Move poly corner");
		}

		#endregion

		#region functions
		/// <summary>
		/// Closes the frame opened in the constructor, recording it unless recordChange is false,
		/// then restores the view settings and selection and pops the tool.
		/// </summary>
		public void EndTool(bool recordChange = true)
		{
			_doc.CloseUndoFrame(recordChange);
			CadFramework.Mapper.SetChecked("FpSelect", true);
			_view.DraggingAllowed = true;
			_view.OnlyGridMoves = false;
			_view.SetToolCursor("", Rm.GetString("FpPolyCornerTool_Select"));
			_doc.ClearDraggingAndSelected();
			Dispatcher.PopTool();
		}

		#endregion

		#region IHandleMessages Members

		public bool HandleMessage(CadMsg msg)
		{
			switch (msg.Message)
			{
				case "Cancel":
					EndTool(false);
					return true;

				case "MouseMove":
					// On a closed poly with more than three corners the first and last corners are
					// set together, so moving either end keeps the closing point shared. For
					// example, with corners 0 to 4, moving corner 4 also moves corner 0.
					if ((_currentCrn == 0 || _currentCrn == _poly.Count - 1) && _poly.LocalCorners.Closed && _poly.Count > 3)
					{
						_poly.SetCorner(0, new PolyPnt(_view.GriddedCursorPos));
						_poly.SetCorner(_poly.Count - 1, new PolyPnt(_view.GriddedCursorPos));
					}
					else
					{
						_poly.SetCorner(_currentCrn, new PolyPnt(_view.GriddedCursorPos));
					}
					// The move is still forwarded to the previous tool after the corner is set.
					_prevTool.HandleMessage(msg);
					return true;

				case "Drag":
					if ((_currentCrn == 0 || _currentCrn == _poly.Count - 1) && _poly.LocalCorners.Closed && _poly.Count > 3)
					{
						_poly.SetCorner(0, new PolyPnt(_view.GriddedCursorPos));
						_poly.SetCorner(_poly.Count - 1, new PolyPnt(_view.GriddedCursorPos));
					}
					else
					{
						_poly.SetCorner(_currentCrn, new PolyPnt(_view.GriddedCursorPos));
					}
					_prevTool.HandleMessage(msg);
					return true;

				case "ContextMenu":
					WpfPopupMenu menu = new WpfPopupMenu(Rm.GetString("FpPolyCornerTool_MovePolyCorner"));
					menu.AddTextItem("Cancel", "Cancel", "Esc");
					menu.AddSeparator();
					menu.AddTextItem("Properties", Rm.GetString("FpPolyCornerTool_Properties"), "");
					menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
					return true;

				case "Properties":
					return true;

				case "Click":
				case "BeginDrag":
					// Reduce runs over the whole poly before the frame closes, so its result is
					// part of the recorded change.
					_poly.Reduce(0, false);
					EndTool(true);
					return true;

				case "EndDrag":
					return true;

				case "ViewportRepainted":
					// Each repaint refreshes the poly being moved.
					_poly.RefreshObject();
					return true;

				default:
					if (HandleMessage(_doc, _view, msg))
						return true;
					return _prevTool.HandleMessage(msg);
			}
		}

		#endregion
	}
}
