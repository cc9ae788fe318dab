/*
 * Draws new footprint polys corner by corner, or edits one passed to the constructor. For a new
 * poly the first click creates two corners at the cursor, and the second, tracked by _currentCrn,
 * follows the mouse. Each further click appends a fresh floating corner, and clicking on the first
 * corner's point finishes. FinishAddingPoly adds the poly to the footprint in its own undo frame,
 * or deletes it when it has fewer than two corners. Editing opens an undo frame at construction
 * that EndDrag closes and Cancel rolls back.
 */
using System;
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
	public class FpPolyTool : PartWizCommon, IHandleMessages
	{
		#region attributes

		private PartEditorController _doc;
		private PartWizView _view;
		private Footprint _footprint;
		private PcbPoly _poly;
		/// <summary>
		/// Line width and type given to each new poly; the type follows the last FilledPoly or
		/// LinePoly command.
		/// </summary>
		private int _lastWidth = Geom.Geom.InchToUnit(.01);
		private PcbPolyType _lastType = PcbPolyType.Outline;
		private bool _fromDrag;
		/// <summary>
		/// True when an existing poly was passed in, choosing the undo-frame path for EndDrag and
		/// Cancel.
		/// </summary>
		private bool _editingPoly;
		/// <summary>
		/// Index of the corner that follows the cursor.
		/// </summary>
		private int _currentCrn;

		#endregion

		#region constructor
		public FpPolyTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, PcbPoly poly,
			bool fromBeginDrag = false)
		{
			_prevTool = prevTool;
			_doc = doc;
			_view = view;
			_footprint = _doc.ActiveObject as Footprint;

			//  Can pass null to create a new poly, otherwise we are editing an existing poly
			if (poly != null)
			{
				// Editing an existing poly opens an undo frame here; EndDrag closes it and Cancel
				// rolls it back.
				_doc.OpenUndoFrame("Edit poly");
				_poly = poly;
				_editingPoly = true;
				_doc.SetDraggingAndSelected(_poly);
			}

			_view.OnlyGridMoves = true;
			_fromDrag = fromBeginDrag;

			_view.SetToolCursor("PolyCursor", Rm.GetString("FpPolyTool_AddPoly"));
			CadFramework.Mapper.SetChecked("FpAddPoly", true);
		}

		#endregion

		#region functions

		/// <summary>
		/// Commits or drops the poly. A poly with one corner, such as one left after Cancel removed
		/// the floating corner from two, is deleted instead of added. Clearing _poly lets the next
		/// click start a new one.
		/// </summary>
		private void FinishAddingPoly()
		{
			_poly.Dragging = false;

			if (_poly.Count >= 2)
			{
				CadFramework.CurrentController.OpenUndoFrame("Add Polygon");
				_footprint.AddChild(_poly);
				CadFramework.CurrentController.CloseUndoFrame();
			}
			else
			{
				_poly.Delete();
			}

			_poly = null;

			_doc.ClearDraggingAndSelected();
		}

		#endregion

		#region IHandleMessages Members

		public bool HandleMessage(CadMsg msg)
		{
			switch (msg.Message)
			{
				case "Cancel":
					// With no poly in progress Cancel leaves the tool.
					if (_poly == null)
					{
						CadFramework.Mapper.SetChecked("FpSelect", true);
						_view.OnlyGridMoves = false;
						Framework.Dispatcher.PopTool();
						_doc.ClearDraggingAndSelected();
						return true;
					}
					// An edited poly is put back as it was, as SymPolyTool does.
					if (_editingPoly)
					{
						_doc.CancelFrame(true);
						Framework.Dispatcher.PopTool();
						_doc.ClearDraggingAndSelected();
						return true;
					}

					//  Cancel should mean remove the last corner point and exit, not clear everything.
					_poly.RemoveCorner(_currentCrn);
					_poly.Reduce(0, false);
					FinishAddingPoly();
					return true;

				case "Click":
				case "BeginDrag":
					if (_poly == null)
					{
						//  Create a new poly and begin dragging the second corner
						_poly = new PcbPoly();
						_poly.Type = _lastType;
						_poly.Layer = _view.CurrentLayer;
						_poly.LineWidth = _lastWidth;
						_poly.AddCorner(new PolyPnt(_view.GriddedCursorPos));
						_poly.AddCorner(new PolyPnt(_view.GriddedCursorPos));
						_poly.Dragging = true;
						_currentCrn = 1;
						_doc.SetDraggingAndSelected(_poly);
					}
					else
					{
						// Each click fixes the floating corner where it is and appends a new
						// floating one. For example, corners [A, A] with _currentCrn 1, moved to B
						// and clicked, become [A, B, B] with _currentCrn 2.
						_poly.AddCorner(new PolyPnt(_view.GriddedCursorPos));
						_currentCrn++;

						// Clicking on the first corner's point ends the poly, with the corner just
						// added lying on that point.
						var firstCrn = _poly.GetCorner(0);
						if (firstCrn.Pnt == _view.GriddedCursorPos)
						{
							FinishAddingPoly();
						}
					}
					return true;

				case "MouseMove":
				case "Drag":
					// Only the floating corner follows the cursor.
					if (_poly != null)
						_poly.SetCorner(_currentCrn, new PolyPnt(_view.GriddedCursorPos));
					return true;

				case "EndDrag":
					// Edit mode ends on drag release, recording the frame opened in the
					// constructor.
					if (_editingPoly)
					{
						_doc.CloseUndoFrame(true);
						_doc.ClearDraggingAndSelected();
						Framework.Dispatcher.PopTool();
					}
					return true;

				case "ContextMenu":
					WpfPopupMenu menu = new WpfPopupMenu(Rm.GetString("FpPolyTool_PolygonTool"));
					menu.AddTextItem("Cancel", Rm.GetString("FpPolyTool_Cancel"), "Esc");
					if (_poly != null)
					{
						menu.AddSeparator();
						menu.AddTextItem("Properties", Rm.GetString("FpPolyTool_Properties"), "");
					}

					menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
					return true;

				case "LayerChanged":
					// The poly in progress moves to the newly chosen layer.
					if (_poly != null)
						_poly.Layer = _view.CurrentLayer;
					return true;

				case "FilledPoly":
					// The type is kept for the next poly, as AddPolyTool does.
					if (_poly != null)
						_poly.Type = PcbPolyType.Filled;
					_lastType = PcbPolyType.Filled;
					return true;

				case "LinePoly":
					if (_poly != null)
						_poly.Type = PcbPolyType.Outline;
					_lastType = PcbPolyType.Outline;
					return true;

				case "Properties":
					PropForm prop = new PropForm(_doc, _poly, false, false);
					prop.Closed += propForm_Closed;
					prop.ShowPropDialog();
					return true;

				case "ViewportRepainted":
					// Each repaint refreshes the poly in progress.
					if (_poly != null)
						_poly.RefreshObject();
					return true;

				default:
					if (HandleMessage(_doc, _view, msg))
						return true;
					return _prevTool.HandleMessage(msg);
			}
		}

		/// <summary>
		/// Runs when the properties form closes; the poly is marked as dragging and selected again
		/// if one is still in progress.
		/// </summary>
		private void propForm_Closed(object sender, EventArgs e)
		{
			if (_poly != null)
				_doc.SetDraggingAndSelected(_poly);
		}
		#endregion
	}
}
