/*
 * Drags a single corner of a schematic polyline inside one undo frame opened in the constructor.
 * Mouse moves set the corner to the gridded cursor. A Click reduces a copy of the polyline,
 * assigns it back and records the change, while Cancel closes the frame without recording. EndTool
 * also restores the dragging and grid settings and pops the tool.
 */
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sch
{
	internal class SchMovePolyCornerTool : IHandleMessages
	{
		private SchSelectTool _selTool;
		private SchPoly _poly;
		private bool _fromDrag;
		private int _currentCrn;
		public SchMovePolyCornerTool(SchSelectTool selTool, SchPoly poly, int crn, bool fromBeginDrag = false)
		{
			_selTool = selTool;
			_poly = poly;
			_currentCrn = crn;
			_fromDrag = fromBeginDrag;

			_selTool.View.DraggingAllowed = false;
			_selTool.View.OnlyGridMoves = true;
			_selTool.Controller.SetDraggingAndSelected(_poly);
			_selTool.Controller.OpenUndoFrame("Move poly corner");
		}
		public void EndTool(bool recordChange = true)
		{
			_selTool.Controller.CloseUndoFrame(recordChange);
			CadFramework.Mapper.SetChecked("SchSelect", true);;
			_selTool.View.DraggingAllowed = true;
			_selTool.View.OnlyGridMoves = false;
			_selTool.View.SetToolCursor("", Rm.GetString("SchSelect"));
			_selTool.Controller.ClearDraggingAndSelected();
			Dispatcher.PopTool();
		}
		public bool HandleMessage(CadMsg msg)
		{
			switch(msg.Message)
			{
				case "Cancel":
					EndTool(false);
					return true;
        
				case "MouseMove":
					if(_currentCrn == 0 || _currentCrn == _poly.Count - 1)
					{
						// On a closed polyline with more than three corners, the first and last
						// corner are moved together so the outline stays closed.
						if(_poly.Closed && _poly.Count > 3)
						{
							_poly.SetCorner(0, new PolyPnt(_selTool.View.CurrentGriddedLoc));
							_poly.SetCorner(_poly.Count - 1, new PolyPnt(_selTool.View.CurrentGriddedLoc));
							break;
						}
					}
					_poly.SetCorner(_currentCrn, new PolyPnt(_selTool.View.CurrentGriddedLoc));
					break;
				case "ContextMenu":
					WpfPopupMenu menu = new WpfPopupMenu(Rm.GetString("SymMovePolyCornerTool_MoveCornerTool"));
					menu.AddTextItem("Cancel", Rm.GetString("SymMovePolyCornerTool_Cancel"), "Esc");
					menu.AddSeparator();
					menu.AddTextItem("Properties", Rm.GetString("SymMovePolyCornerTool_Properties"), "");
					menu.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
					break;

				case "Click":
					// Reduce works on a copy built from _poly.Poly, and the copy is then set as
					// LocalPoly.
					Poly p = new Poly(_poly.Poly);
					p.Reduce(0, false);
					_poly.LocalPoly = p;
					EndTool();
					break;
				default:
					return _selTool.HandleMessage(msg);
			}
			// Every case that breaks out of the switch is consumed; only the default forwards to
			// the select tool.
			return true;
		}
	}
}
