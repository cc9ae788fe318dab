/*
 * Draws new schematic circles and moves an existing one, pushed over a SchSelectTool that gets
 * every message not handled here. A new circle starts at the gridded click point with a radius of
 * one schematic unit and grows with the cursor. A second click or the release of a drag adds it to
 * the active page in its own undo frame, and the tool stays active for the next circle. An
 * existing circle is moved inside one undo frame that the constructor opens and EndTool closes.
 */
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sch
{
	public class SchCircleTool : IHandleMessages
	{
		// the SchSelectTool where we transferred from
		private SchSelectTool _selTool;

		private SchCircle _circle;
		private Pnt _startPt;
		private bool _fromDrag;
		private bool _bAddingNew;

		/// <summary>
		/// initializes a new instance of the <see cref="SchCircleTool"/> class.
		/// </summary>
		/// <param name="selTool">The selection tool.</param>
		/// <param name="circle">The circle.</param>
		/// <param name="fromBeginDrag"></param>
		public SchCircleTool(SchSelectTool selTool, SchCircle circle = null, bool fromBeginDrag = false)
		{
			_selTool = selTool;

			if(circle == null)
			{
				_bAddingNew = true;
				_selTool.View.SetToolCursor("CircleCursor", Rm.GetString("SchCircleTool_AddCircle"));
			}
			else
			{
				CadFramework.CurrentController.OpenUndoFrame("Move/modify circle");
				_circle = circle;
				_bAddingNew = false;
				// _startPt holds the last gridded cursor position, so each Drag moves the circle
				// only by the delta since the previous one.
				_startPt = selTool.View.CurrentGriddedLoc;
			}
			_selTool.Controller.SetDraggingAndSelected(_circle);
			_selTool.View.OnlyGridMoves = true;
			_fromDrag = fromBeginDrag;
		}

		private void EndTool(bool recordChange = true)
		{
			if(!_bAddingNew)
				CadFramework.CurrentController.CloseUndoFrame(recordChange);

			CadFramework.Mapper.SetChecked("SchSelect", true);
			_selTool.View.OnlyGridMoves = false;
			Dispatcher.PopTool();
			_selTool.View.SetToolCursor("", Rm.GetString("SchSelect"));
			_selTool.Controller.ClearDraggingAndSelected();
		}

		/// <summary>
		/// the inputproc, needs to be public so that the dispatcher can get at it.
		/// </summary>
		/// <param name="msg">the message.</param>
		public bool HandleMessage(CadMsg msg)
		{
			switch(msg.Message)
			{
				case "Cancel":
					// EndTool runs first; a new, uncommitted circle is then deleted because it was
					// never added to the page.
					EndTool(false);
					if(_circle != null&&_bAddingNew) 
						_circle.Delete();
					return true;

				case "ContextMenu":
					WpfPopupMenu menu = new WpfPopupMenu(Rm.GetString("SchCircleTool_CircleTool"));
					menu.AddTextItem("Cancel", "Cancel", "Esc");
					menu.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
					return true;

				case "Click":
				case "BeginDrag":
					if(_bAddingNew)
					{
						if(_circle != null)
						{
							// A BeginDrag with a circle already in progress changes nothing; the
							// later EndDrag commits it.
							if(msg.Message == "Click")
							{
								_circle.Dragging = false;
								CadFramework.CurrentController.OpenUndoFrame("Add Circle");
								_selTool.Controller.Schematic.ActivePage.AddChild(_circle);
								CadFramework.CurrentController.CloseUndoFrame(true);
								_selTool.Controller.ClearDraggingAndSelected();
								_circle = null;
							}
						}
						else
						{
							_circle = new SchCircle();
							_circle.LocalCircle = new Circle(_selTool.View.CurrentGriddedLoc, DbBase.SchToUnit(1));
							_selTool.Controller.SetDraggingAndSelected(_circle);
						}
					}
					else
					{
						// Any click or drag start on an existing circle ends the move and records
						// it.
						EndTool(true);
					}
					return true;

				case "Drag":
					if(!_bAddingNew)
					{
						if(_circle != null)
						{
							Pnt dp = _selTool.View.CurrentGriddedLoc - _startPt;
							_circle.LocalCircle = new Circle(_circle.LocalCircle.Center + dp, _circle.LocalCircle.Radius);
							_startPt = _selTool.View.CurrentGriddedLoc;
						}
					}
					else
					{
						if(_circle != null)
						{
							// The radius is the cursor's distance from the center, passed through
							// Geom.Snap with a step of one schematic unit.
							int r = _circle.Circle.Center.Distance(_selTool.View.CurrentGriddedLoc);
							int sr = Geom.Geom.Snap(r, DbBase.SchToUnit(1));
							_circle.LocalCircle = new Circle(_circle.LocalCircle.Center, sr);
						}
					}
					return true;

				case "MouseMove":
					// There is no _bAddingNew check here, so mouse motion also resizes a circle
					// being edited.
					if(_circle != null)
					{
						int r = _circle.Circle.Center.Distance(_selTool.View.CurrentGriddedLoc);
						int sr = Geom.Geom.Snap(r, DbBase.SchToUnit(1));
						_circle.LocalCircle = new Circle(_circle.LocalCircle.Center, sr);
                   
					}
					return true;

				case "EndDrag":
					if(_bAddingNew)
					{
						_circle.Dragging = false;
						CadFramework.CurrentController.OpenUndoFrame("Add Circle");
						_selTool.Controller.Schematic.ActivePage.AddChild(_circle);
						CadFramework.CurrentController.CloseUndoFrame(true);
						_selTool.Controller.ClearDraggingAndSelected();
						_circle = null;
					}
					else
						EndTool(true);
					return true;
			}
    
			return _selTool.HandleMessage(msg);
		}
	}
}
