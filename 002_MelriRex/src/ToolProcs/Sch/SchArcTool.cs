/*
 * Draws new schematic arcs and reshapes or moves an existing one, pushed over a SchSelectTool that
 * receives the messages not handled here. A new arc takes three steps: the first click starts a
 * dashed preview line, the second replaces it with a half-circle arc on that chord, and mouse
 * moves then bend it. A final click adds the arc to the active page in its own undo frame and
 * resets for the next arc. Editing an existing arc runs inside one undo frame opened in the
 * constructor and closed by EndTool, which also pops the tool and restores the select state.
 */
using Framework;
using static Framework.CadFramework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sch
{
	public class SchArcTool : IHandleMessages
	{
		// the SchSelectTool where we transferred from
		private SchSelectTool _selTool;

		/// <summary>
		/// _arc is the arc being shaped; _line is the dashed chord preview, present only between
		/// the first and second point of a new arc.
		/// </summary>
		private SchArc _arc;
		private SchLine _line;

		/// <summary>
		/// _startPt and _endPt are the chord ends used to bend the arc; _startPnt is the last
		/// gridded cursor position, so each edit applies only the delta since the previous message.
		/// </summary>
		private Pnt _startPt;
		private Pnt _startPnt;
		private Pnt _endPt;
		private bool _fromDrag;
		private bool _bAddingNew;
		private bool _bStartPtClicked;
		private bool _bEndPointClicked;
		private bool _moveArc;
		private bool _moveArcStart;

		/// <summary>
		/// initializes a new instance of the <see cref="SchArcTool"/> class.
		/// </summary>
		/// <param name="selTool">The selection tool.</param>
		/// <param name="arc">The arc.</param>
		/// <param name="fromBeginDrag"></param>
		/// <param name="code"></param>
		public SchArcTool(SchSelectTool selTool, SchArc arc = null, bool fromBeginDrag = false, PickCode code = PickCode.NoPick)
		{
			_selTool = selTool;

			if(arc == null)
			{
				_bAddingNew = true;
				_bStartPtClicked = false;
				_bEndPointClicked = false;
				_selTool.View.SetToolCursor("ArcCursor", Rm.GetString("SchArcTool_AddArc"));
			}
			else
			{
				CadFramework.CurrentController.OpenUndoFrame("Move/modify arc");
				_arc = arc;
				_bAddingNew = false;
				_bStartPtClicked = true;
				_bEndPointClicked = true;
				_startPt = arc.LocalArc.Start;
				_endPt = arc.LocalArc.End;
				// Only PickArcStart and PickArcEnd end-point moves set _moveArc; any other non-NoPick code
				// clears it again below, leaving a whole-arc drag.
				if(code != PickCode.NoPick) _moveArc = true;
				if(code == PickCode.PickArcStart) _moveArcStart = true;
				else if(code == PickCode.PickArcEnd) _moveArcStart = false;
				else _moveArc = false;

				_startPnt = selTool.View.CurrentGriddedLoc;
				_selTool.Controller.SetDraggingAndSelected(_arc);
			}

			// Cursor updates follow grid moves only for the tool's lifetime; EndTool turns this
			// off again.
			_selTool.View.OnlyGridMoves = true;
			_fromDrag = fromBeginDrag;
		}

		/// <summary>
		/// EndTool.
		/// </summary>
		/// <param name="recordChange">if set to <c>true</c> [record change].</param>
		private void EndTool(bool recordChange = true)
		{
			// Only an edit of an existing arc opened an undo frame in the constructor; new arcs
			// each get their own "Add Arc" frame.
			if(!_bAddingNew)
				CadFramework.CurrentController.CloseUndoFrame(recordChange);

			_selTool.View.OnlyGridMoves = false;
			Dispatcher.PopTool();
			CadFramework.Mapper.SetChecked("SchSelect", true);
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
					// Nothing has been added to the page yet, so deleting whichever preview
					// objects exist is all the cleanup needed.
					if(_bAddingNew)
					{
						if(_line!=null) _line.Delete();
						if (_arc != null && _bAddingNew) _arc.Delete();
					}
					EndTool(false);
					return true;

				case "ContextMenu":
					WpfPopupMenu menu = new WpfPopupMenu(Rm.GetString("SchArcTool_ArcTool"));
					menu.AddTextItem("Cancel", "Cancel", "Esc");
					menu.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
					return true;

				case "Click":
				case "BeginDrag":
					if(_bAddingNew)
					{
						if(!_bStartPtClicked)
						{
							_bStartPtClicked = true;
							_selTool.Controller.SetDraggingAndSelected(_line);
							_startPt = _selTool.View.CurrentGriddedLoc;
							_endPt = _startPt;
							_line = new SchLine();
							_line.Start = _startPt;
							_line.End = _endPt;

							_line[SysPropId.SchLineStyle] = SchLineStyle.Dash;
							_line[SysPropId.SchLineWidth] = DbBase.SchToUnit(0.05);
							_line.DraggingAndSelected = true;
						}
						else
						{
							if(!_bEndPointClicked)
							{
								_bEndPointClicked = true;
								_arc = new SchArc();
								// The third Arc argument is the center, as the whole-arc move
								// shows, so placing it at the chord midpoint gives a half circle:
								// ends (0,0) and (10,0) give center (5,0) and radius 5.
								Arc locArc = new Arc(_startPt, _endPt, _line.LocalSeg.MidPnt());
								_arc.DraggingAndSelected = true;
								_arc.LocalArc = locArc;
								_line.Delete();
								_line = null;
							}
							else if(msg.Message == "Click")
							{
								_arc.DraggingAndSelected = false;
								CadFramework.CurrentController.OpenUndoFrame("Add Arc");
								_selTool.Controller.Schematic.ActivePage.AddChild(_arc);
								CadFramework.CurrentController.CloseUndoFrame(true);
								_selTool.Controller.ClearDraggingAndSelected();
								_arc = null;
								_bStartPtClicked = false;
								_bEndPointClicked = false;
							}
						}
					}
					else
					{
						// Any click or drag start while editing an existing arc ends the edit and
						// records it.
						EndTool(true);
					}
					return true;

				case "Drag":
				case "MouseMove":
					if(_bAddingNew)
					{
						if(_line != null)
						{
							_endPt = _selTool.View.CurrentGriddedLoc;
							_line.End = _endPt;
							return true;
						}
					}
					if(_arc != null)
					{
						if(!_bAddingNew)
						{
							Pnt dp = _selTool.View.CurrentGriddedLoc - _startPnt;
							if(_moveArc)
							{
								Pnt s = _arc.LocalArc.Start;
								Pnt e = _arc.LocalArc.End;
								if(_moveArcStart) s += dp;
								else e += dp;

								SchLine line = new SchLine();
								line.Start = s;
								line.End = e;
								// Moving one end puts the center at the new chord's midpoint, so
								// the edited arc becomes a half circle again.
								_arc.LocalArc = new Arc(s, e, line.LocalSeg.MidPnt());
								_startPnt = _selTool.View.CurrentGriddedLoc;
								return true;
							}
							else if(msg.Message == "Drag")
							{
								// Whole-arc moves happen only on Drag; a MouseMove in this mode
								// falls through to the bending code below, which uses the end
								// points captured in the constructor.
								_arc.LocalArc = new Arc(_arc.LocalArc.Start + dp, _arc.LocalArc.End + dp, _arc.LocalArc.Center + dp);
								_startPnt = _selTool.View.CurrentGriddedLoc;
								return true;
							}
						}

						// radius1 is half the chord and radius2 the cursor's distance from the
						// chord midpoint; bulge = (radius1² + radius2²) / (2·radius2) is the
						// radius of the circle through both ends and a point that far out on the
						// bisector. Example: ends (0,0),(10,0) and cursor 10 away give (25+100)/20
						// = 6.25, truncated to 6, so the center lies 4 from the midpoint.
						Seg seg = new Seg(_startPt, _endPt);

						Pnt _center = seg.Center;
						int radius1 = _center.Distance(_startPt);
						int radius2 = _center.Distance(_selTool.View.CurrentGriddedLoc);
						// The cursor is exactly on the chord midpoint; returning early avoids
						// dividing by zero.
						if(radius2 == 0)
							return true;
						double rSum = (double)radius1 * radius1 + (double)radius2 * radius2;
						double denom = (radius2 * 2d);

						double bulge = rSum / denom;

						int offset;
						if(_selTool.View.CurrentGriddedLoc.IsLeft(_startPt,_endPt) <= 0)
							offset = (int)bulge - radius2;
						else
							offset = radius2 - (int)bulge;

						// Adding 90 turns the chord direction into its perpendicular, wrapped
						// below 360, so the offset vector is laid along the bisector and then
						// shifted onto the midpoint.
						double k = _startPt.SlopeTo(_endPt);
						double newK = (k + 90) % 360;

						Pnt _moveCenter = new Pnt(offset, 0);
						_moveCenter.Rotate(newK);
						_moveCenter += _center;

						// The end order is reversed when the cursor is left of the chord, the same
						// test that chose the sign of offset above.
						if(_selTool.View.CurrentGriddedLoc.IsLeft(_startPt, _endPt) > 0)
							_arc.LocalArc = new Arc(_endPt, _startPt, _moveCenter);
						else
							_arc.LocalArc = new Arc(_startPt, _endPt, _moveCenter);
					}
					return true;

				case "EndDrag":
					if(_bAddingNew)
					{
						// For a new arc started by a drag, releasing the button fixes the second
						// point and turns the preview line into a half-circle arc.
						if(_line != null)
						{
							_bEndPointClicked = true;
							_arc = new SchArc();
							Arc locArc = new Arc(_startPt, _endPt, _line.LocalSeg.MidPnt());
							_arc.Dragging = true;
							_arc.LocalArc = locArc;
							_line.Delete();
							_line = null;
						}
						else
						{
							// Releasing after bending commits the arc and, unlike the Click path,
							// also ends the tool.
							_arc.Dragging = false;
							CadFramework.CurrentController.OpenUndoFrame("Add Arc");
							_selTool.Controller.Schematic.ActivePage.AddChild(_arc);
							CadFramework.CurrentController.CloseUndoFrame(true);
							_selTool.Controller.ClearDraggingAndSelected();
							_arc = null;
							_bStartPtClicked = false;
							_bEndPointClicked = false;
							EndTool(true);
						}
					}
					else
						EndTool(true);
					return true;
			}

			return _selTool.HandleMessage(msg);
		}
	}
}
