/*
 * Inserts one or more corners into a schematic polyline inside a single undo frame. The
 * constructor duplicates the picked corner and makes the copy the floating corner that follows the
 * cursor. Each Click fixes that corner and, unless the click ends the tool, inserts a new floating
 * copy after it. EndTool removes the floating corner, reduces the polyline and closes the frame as
 * a recorded change, so Cancel keeps the corners already placed.
 */
using System;
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sch
{
	internal class SchInsertPolyCornerTool : IHandleMessages
	{
		private readonly SchPoly _poly;
		private readonly SchSelectTool _selTool;
		private int _currentCrn;
		public SchInsertPolyCornerTool(SchSelectTool selTool, SchPoly poly, PickTicket ticket, bool fromDrag = false)
		{
			_selTool = selTool;
			_selTool.View.DraggingAllowed = false;
			_selTool.View.OnlyGridMoves = true;

			_poly = ticket.BestObject as SchPoly;
			CadFramework.CurrentController.OpenUndoFrame("Insert poly corner");
			// With PickReverse, the picked corner index is mapped through Reverse before use, and
			// the ticket is updated in place.
			if(ticket.PickCode == PickCode.PickReverse)
				ticket.BestCorner = _poly.Reverse(ticket.BestCorner);

			_selTool.Controller.SetHoveredObject(null);
			_selTool.Controller.SetDraggingAndSelected(_poly);
			_poly.InsertCorner(ticket.BestCorner + 1, new PolyPnt(_poly.GetCorner(ticket.BestCorner)));
			_currentCrn = ticket.BestCorner + 1;
		}
		public bool HandleMessage(CadMsg msg)
		{
			switch(msg.Message)
			{
				case "Cancel":
					EndTool();
					return true;

				case "MouseMove":
					_poly.SetCorner(_currentCrn, new PolyPnt(_selTool.View.CurrentGriddedLoc));
					return true;

				case "Click":
					// At the last corner a second copy is inserted, so EndTool's removal of the
					// floating corner still leaves one corner at this spot.
					if(_currentCrn == _poly.Count - 1)
					{
						_poly.InsertCorner(_currentCrn, new PolyPnt(_poly.GetCorner(_currentCrn)));
						EndTool();
						return true;
					}
					Pnt p = _poly.GetCorner(_currentCrn).Pnt;
					// A corner dropped onto a neighbour adds nothing, so the tool ends and EndTool
					// removes it.
					if(p == _poly.GetCorner(_currentCrn - 1).Pnt || p == _poly.GetCorner(_currentCrn + 1).Pnt)
					{
						EndTool();
						return true;
					}
					double a = _poly.LocalPoly.TurningAngle(_currentCrn);
					if(a != 180 && a != 0)
					{
						// This runs only for a real turn, with an angle neither 0 nor 180, and the
						// index Reduce returns becomes the current corner.
						_currentCrn = _poly.Reduce(_currentCrn, false);
					}
					_poly.InsertCorner(_currentCrn + 1, new PolyPnt(_poly.GetCorner(_currentCrn)));
					_currentCrn++;
					return true;

				case "ContextMenu":
					WpfPopupMenu menu = new WpfPopupMenu(Rm.GetString("SchInsertPolyCornerTool_MoveCornerTool"));
					menu.AddTextItem("Cancel", Rm.GetString("SchInsertPolyCornerTool_Cancel"), "Esc");
					menu.AddSeparator();
					menu.AddTextItem("Properties", Rm.GetString("SchInsertPolyCornerTool_Properties"), "Properties");
					menu.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
					return true;
			}
			return _selTool.HandleMessage(msg);
		}

		public void EndTool()
		{
			_poly.RemoveCorner(_currentCrn);
			_poly.Reduce(0, false);
			CadFramework.CurrentController.CloseUndoFrame(true);
			CadFramework.Mapper.SetChecked("SchSelect", true);;
			_selTool.View.DraggingAllowed = true;
			_selTool.View.OnlyGridMoves = false;
			Dispatcher.PopTool();
			_selTool.View.SetToolCursor("", Rm.GetString("SchSelect"));
			_selTool.Controller.ClearDraggingAndSelected();
		}
	}
}
