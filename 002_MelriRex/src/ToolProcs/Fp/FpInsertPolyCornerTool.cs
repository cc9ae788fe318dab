/*
 * Inserts corners into an existing poly picked in the footprint editor. The constructor opens an
 * undo frame and duplicates the picked corner right after it; that copy, tracked by _currentCrn,
 * follows the gridded cursor. Each click fixes the floating corner and inserts a new copy after
 * it, so several corners can be placed in a row. EndTool removes the floating copy, reduces the
 * poly, closes the frame and pops the tool, so Cancel keeps the corners already placed.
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
	class FpInsertPolyCornerTool : PartWizCommon, IHandleMessages
	{
		private PartEditorController _doc;
		private PartWizView _view;
		private PcbPoly _poly;
		private int _currentCrn;
		#region constructor

		public FpInsertPolyCornerTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, PcbPoly poly,
			PickTicket ticket, bool fromDrag = false)
		{
			_prevTool = prevTool;
			_doc = doc;
			_view = view;

			// Dragging is switched off and grid-only moves on for the tool's life; EndTool
			// restores both.
			_view.DraggingAllowed = false;
			_view.OnlyGridMoves = true;

			_poly = ticket.BestObject as PcbPoly;
			CadFramework.CurrentController.OpenUndoFrame("Insert poly corner");

			// Reverse the best corner if we are dragging
			if (ticket.PickCode == PickCode.PickObject)
				ticket.BestCorner = _poly.Reverse(ticket.BestCorner);

			_doc.SetHoveredObject(null);
			_doc.SetDraggingAndSelected(_poly);

			//  Insert a new midpoint for extending the poly from this point
			_poly.InsertCorner(ticket.BestCorner + 1, new PolyPnt(_poly.GetCorner(ticket.BestCorner)));
			// For example, picking corner 2 puts a copy at 3, which becomes the floating corner.
			_currentCrn = ticket.BestCorner + 1;
		}
		#endregion

		#region functions
		public void EndTool()
		{
			// The floating corner is not yet placed, so it is removed before the reduce and the
			// frame close.
			_poly.RemoveCorner(_currentCrn);
			_poly.Reduce(0, false);
			CadFramework.CurrentController.CloseUndoFrame();
			CadFramework.Mapper.SetChecked("SymSelect", true);
			_view.DraggingAllowed = true;
			_view.OnlyGridMoves = false;
			Dispatcher.PopTool();
			_view.SetToolCursor("", Rm.GetString("SchSelect"));
			_doc.ClearDraggingAndSelected();
		}
		#endregion

		#region IHandleMessages Members

		public bool HandleMessage(CadMsg msg)
		{
			switch (msg.Message)
			{
				case "Cancel":
					EndTool();
					return true;

				case "MouseMove":
				case "Drag":
					{
						_poly.SetCorner(_currentCrn, new PolyPnt(_view.GriddedCursorPos));
						return true;
					}

				case "Click":
				case "BeginDrag":
					{
						// When the floating corner is the last one, a copy is inserted before
						// EndTool removes the corner at _currentCrn, so the placed point survives
						// as the end of the poly.
						if (_currentCrn == _poly.Count - 1)
						{
							_poly.InsertCorner(_currentCrn, new PolyPnt(_poly.GetCorner(_currentCrn)));
							EndTool();
							return true;
						}

						Pnt pnt = _poly.GetCorner(_currentCrn).Pnt;
						if (pnt == _poly.GetCorner(_currentCrn - 1).Pnt || pnt == _poly.GetCorner(_currentCrn + 1).Pnt)
						{
							//  Trying to add a corner on top of another corner...
							EndTool();
							return true;
						}

						// At a bend (turning angle neither 0 nor 180) Reduce runs and its returned
						// index becomes the corner the next copy follows.
						var turn = _poly.LocalCorners.TurningAngle(_currentCrn);
						if (turn != 180 && turn != 0)
						{
							_currentCrn = _poly.Reduce(_currentCrn, false);
						}

						//  Insert a new midpoint for extending the poly from this point
						_poly.InsertCorner(_currentCrn + 1, new PolyPnt(_poly.GetCorner(_currentCrn)));
						_currentCrn++;
						return true;
					}

				case "EndDrag":
					return true;

				case "ContextMenu":
					WpfPopupMenu menu = new WpfPopupMenu(Rm.GetString("FpInsertPolyCornerTool_MoveCornerTool"));
					menu.AddTextItem("Cancel", Rm.GetString("FpInsertPolyCornerTool_Cancel"), "Esc");
					menu.AddSeparator();
					menu.AddTextItem("Properties", Rm.GetString("FpInsertPolyCornerTool_Properties"), "Properties");
					menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
					return true;

				case "Properties":
					PropForm form = new PropForm(_doc, _poly, false, true);
					form.ShowPropDialog();
					return true;

				// ---- Pass these events through the tool, because we don't want it to finish
				case "SymSelect":
				case "FineGrid":
				case "CoarseGrid":
				case "GridIdentity":
				case "Can_SymSelect":
				case "Can_FineGrid":
				case "Can_CoarseGrid":
				case "Can_GridIdentity":
					return _prevTool.HandleMessage(msg);

				default:
					if (HandleMessage(_doc, _view, msg))
						return true;
					return _prevTool.HandleMessage(msg);
			}
		}

		#endregion
	}
}
