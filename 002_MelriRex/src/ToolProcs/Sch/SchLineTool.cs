using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sch
{
	/// <summary>
	/// Adds lines one at a time, two clicks each, or selects an existing line under an open undo
	/// frame.
	/// </summary>
	public class SchLineTool : IHandleMessages
	{
		// the SchSelectTool where we transferred from
		private SchSelectTool _selTool;

		private SchLine _line;
		private bool _fromDrag;
		private bool _bAddingNew;

		/// <summary>
		/// initializes a new instance of the <see cref="SchLineTool"/> class.
		/// </summary>
		/// <param name="selTool">The selection tool.</param>
		/// <param name="line">The line.</param>
		/// <param name="fromBeginDrag"></param>
		public SchLineTool(SchSelectTool selTool, SchLine line, bool fromBeginDrag = false)
		{
			_selTool = selTool;

			if(line == null)
				_bAddingNew = true;
			else
			{
				CadFramework.CurrentController.OpenUndoFrame("Move line");
				_line = line;
				_bAddingNew = false;
				_line.Selected = true;
			}

			_selTool.View.OnlyGridMoves = true;
			_fromDrag = fromBeginDrag;
			_selTool.View.SetToolCursor("LineCursor", Rm.GetString("SchLineTool_AddLine"));
		}


		/// <summary>
		/// EndTool.
		/// </summary>
		/// <param name="recordChange">if set to <c>true</c> [record change].</param>
		private void EndTool(bool recordChange = true)
		{
			// The move's undo frame is closed here; the dragging state is not cleared, unlike the
			// other tools.
			if(!_bAddingNew)
				CadFramework.CurrentController.CloseUndoFrame(recordChange);
			CadFramework.Mapper.SetChecked("SymSelect", true);
			_selTool.View.OnlyGridMoves = false;

			Dispatcher.PopTool();
			_selTool.View.SetToolCursor("", Rm.GetString("SchSelect"));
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
					// The first Cancel only discards an unfinished line; a second Cancel, with no
					// line pending, leaves the tool.
					if(_line == null || !_bAddingNew)
						EndTool(false);

					// destroy the line we created here.
					else
						_line.Delete();
					_line = null;

					return true;

				case "ContextMenu":
					WpfPopupMenu menu = new WpfPopupMenu(Rm.GetString("SchLineTool_MoveLineTool"));
					menu.AddTextItem("Cancel", "Cancel", "Esc");
					menu.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
					return true;

				case "Click":
				case "BeginDrag":
					if(_bAddingNew)
					{
						if(_line == null)
						{
							_line = new SchLine();
							_line.Start = new Geom.Pnt(_selTool.View.CurrentGriddedLoc);
							_line.End = new Geom.Pnt(_selTool.View.CurrentGriddedLoc);
							_line.Dragging = true;
						}
						else
						{
							_line.Dragging = false;
							CadFramework.CurrentController.OpenUndoFrame("Add line");
							_selTool.Controller.Schematic.ActivePage.AddChild(_line);
							CadFramework.CurrentController.CloseUndoFrame(true);
							_line = null;
						}
					}
					else
					{
						EndTool(true);
					}
					return true;

				case "Drag":
				case "MouseMove":
					// Only a new line follows the mouse; an existing line is not moved by this
					// tool.
					if(_line != null&&_bAddingNew)
					{
						_line.End = new Geom.Pnt(_selTool.View.CurrentGriddedLoc);
					}
					return true;

				case "EndDrag":
					// Adds a line drawn by a drag; otherwise ends the tool.
					if(_bAddingNew && _line != null)
					{
						_line.Dragging = false;
						CadFramework.CurrentController.OpenUndoFrame("Add line");
						_selTool.Controller.Schematic.ActivePage.AddChild(_line);
						CadFramework.CurrentController.CloseUndoFrame(true);
						_line = null;
						return true;
					}
					EndTool(true);
					return true;
			}
			return _selTool.HandleMessage(msg);
		}
	}
}
