/*
 * Runs an interactive footprint arc tool that either adds new arcs or reshapes a picked one,
 * chosen by whether the constructor gets an arc. Adding has three stages tracked by
 * _bStartPtClicked and _bEndPointClicked. A click starts a temporary straight line in _line, the
 * next click or drag end turns that chord into the arc in _arc, and mouse moves then set its bulge
 * until a last click commits it. Reshaping drags a grabbed endpoint or bulges the arc inside one
 * undo frame that EndTool closes. Unhandled messages go to the shared handler, then to the
 * previous tool.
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
	public class FpArcTool : PartWizCommon, IHandleMessages
	{
		#region attributes

		private PartEditorController _doc;
		private PartWizView _view;
		private Footprint _footprint;
		private PcbPoly _arc;
		private PcbPoly _line;
		/// <summary>
		/// _startPnt is the gridded cursor position at the last move step. Drag and endpoint moves
		/// add only the offset from it and then reset it, so each step moves by the change since
		/// the previous one.
		/// </summary>
		private Pnt _startPnt;
		/// <summary>
		/// _startPt and _endPt are the chord ends; the bulge step builds the arc through them from
		/// the cursor's distance to their midpoint.
		/// </summary>
		private Pnt _startPt;
		private Pnt _endPt;
		/// <summary>
		/// Line width given to new arcs; the constructor also uses it as the grab distance that
		/// decides whether a press lands on an endpoint.
		/// </summary>
		private int _lastWidth = Geom.Geom.InchToUnit(.01);
		private bool _fromDrag;
		private bool _bAddingNew;
		private bool _bStartPtClicked;
		private bool _bEndPointClicked;

		/// <summary>
		/// Corner indexes of the arc's start, center and end within _arc's corner list. The
		/// constructor sets them from the pick, and an endpoint move resets start and end to 0 and
		/// 2 after rebuilding the corners.
		/// </summary>
		private int _startIndex;
		private int _endIndex;
		private int _centerIndex;
		/// <summary>
		/// _moving is set when the press lands within _lastWidth of an endpoint, and _movingStart
		/// says which one; with neither set, mouse moves change the bulge instead.
		/// </summary>
		private bool _moving;
		private bool _movingStart;
		#endregion

		#region constructor
		public FpArcTool(IHandleMessages prevTool, PartEditorController doc, PartWizView view, PcbPoly arc,
			PickTicket ticket, bool fromBeginDrag = false)
		{
			_prevTool = prevTool;
			_doc = doc;
			_view = view;
			_arc = arc;
			_footprint = _doc.ActiveObject as Footprint;

			_bStartPtClicked = false;
			_bEndPointClicked = false;
			_moving = false;
			_movingStart = false;

			CadFramework.Mapper.SetChecked("FpAddArc", true);

			// A null arc selects add mode; otherwise the arc actually edited is taken from the
			// pick ticket below.
			if (arc == null)
			{
				_bAddingNew = true;
				_view.SetToolCursor("ArcCursor", Rm.GetString("FpArcTool_AddArc"));
			}
			else
			{
				//  Adjust existing arc
				_bAddingNew = false;
				_arc = ticket.BestObject as PcbPoly;

				//  Identify start, mid, and end point indexes
				if (ticket.PickCode == PickCode.PickArcStart)
				{
					_startIndex = ticket.BestCorner;
					_endIndex = ticket.BestCorner + 2;
				}
				else
				{
					_startIndex = ticket.BestCorner + 2;
					_endIndex = ticket.BestCorner;
				}
				_centerIndex = ticket.BestCorner + 1;

				//  Capture actual start and end points
				_startPt = _arc.Corners[_startIndex].Pnt;
				_endPt = _arc.Corners[_endIndex].Pnt;

				// The press position is compared with both endpoints; the start wins when both lie
				// within _lastWidth.
				_startPnt = _view.GriddedCursorPos;
				if (_startPt.Distance(_startPnt) < _lastWidth)
				{
					_moving = _movingStart = true;
				}
				else if (_endPt.Distance(_startPnt) < _lastWidth)
				{
					_moving = true;
				}

				// In adjust mode one undo frame spans the whole edit and EndTool closes it,
				// recorded or discarded; add mode instead wraps each commit in its own frame.
				CadFramework.CurrentController.OpenUndoFrame("Adjust Arc Radius");
				_doc.SetDraggingAndSelected(_arc);
			}
			_view.OnlyGridMoves = true;
			_fromDrag = fromBeginDrag;
		}

		#endregion

		#region functions
		/// <summary>
		/// Leaves the tool: closes the adjust-mode undo frame (discarding it when recordChange is
		/// false), turns grid-only moves off, pops this tool and restores the select command and
		/// cursor.
		/// </summary>
		private void EndTool(bool recordChange = true)
		{
			if (!_bAddingNew)
			{
				CadFramework.CurrentController.CloseUndoFrame(recordChange);
			}
			_view.OnlyGridMoves = false;
			Dispatcher.PopTool();
			CadFramework.Mapper.SetChecked("FpSelect", true);
			_view.SetToolCursor("", Rm.GetString("FpPadTool_Select"));
		}
		#endregion

		#region IHandleMessages Members

		public bool HandleMessage(CadMsg msg)
		{
			switch (msg.Message)
			{
				// In add mode Cancel steps back one stage: it drops the rubber-band line, or else
				// the arc being bulged, and only ends the tool when neither exists. In adjust mode
				// it ends the tool and discards the undo frame.
				case "Cancel":
					if (_bAddingNew)
					{
						if (_line != null)
						{
							_line.Dragging = false;
							_line.Delete();
							_line = null;
						}
						else if (_arc == null)
						{
							EndTool(false);
						}
						else
						{
							_arc.Dragging = false;
							_arc.Delete();
							_arc = null;
						}
					}
					else
					{
						EndTool(false);
					}
					// Resetting both flags makes the next click start a new arc from scratch.
					_bStartPtClicked = false;
					_bEndPointClicked = false;
					return true;

				case "Click":
				case "BeginDrag":
					if (_bAddingNew)
					{
						// First click: the chord starts and ends at the gridded cursor, and later
						// moves stretch its second corner.
						if (!_bStartPtClicked)
						{
							_bStartPtClicked = true;

							//  Record start pt, create line and start dragging the second point
							_doc.SetDraggingAndSelected(_line);
							_startPt = _view.GriddedCursorPos;
							_endPt = _startPt;

							//  Add line and drag the second point
							_line = new PcbPoly();
							_line.Type = PcbPolyType.Outline;
							_line.Layer = _view.CurrentLayer;
							_line.AddCorner(new PolyPnt(_startPt));
							_line.AddCorner(new PolyPnt(_endPt));

							_line.Dragging = true;
						}
						else
						{
							if (!_bEndPointClicked)
							{
								// A second click on the start point is ignored, since a
								// zero-length chord gives no arc.
								if (_endPt == _startPt)
									return true;

								_bEndPointClicked = true;

								//  Lock the arc shape
								Seg seg = _line.Corners.GetSegment(0);
								Arc arc = new Arc(_startPt, _endPt, seg.MidPnt());

								//  Draw an arc and start dragging the center point
								_arc = new PcbPoly();
								_arc.Type = PcbPolyType.Outline;
								_arc.Layer = _view.CurrentLayer;
								_arc.LineWidth = _lastWidth;
								_arc.LocalCorners = arc.ArcToPoly();
								_arc.Dragging = true;
								_line.Delete();
								_line = null;
							}
							else
							{
								// Third click: the arc is committed in its own undo frame and the
								// stage flags reset, so the tool stays active for another arc.
								_arc.Dragging = false;
								CadFramework.CurrentController.OpenUndoFrame("Add Arc");
								_footprint.AddChild(_arc);
								CadFramework.CurrentController.CloseUndoFrame();
								_doc.ClearDraggingAndSelected();
								_arc = null;
								_bStartPtClicked = false;
								_bEndPointClicked = false;
							}
						}
					}
					else
					{
						// In adjust mode a click with an arc in hand adds it to the footprint in
						// an "Add Arc" frame and ends the tool, which also closes the frame opened
						// by the constructor; with no arc it starts a fresh one instead.
						if (_arc == null)
						{
							//  Create a new arc and begin dragging the center point  
							_arc = new PcbPoly();
							_arc.Type = PcbPolyType.Outline;
							_arc.Layer = _view.CurrentLayer;
							_arc.LineWidth = _lastWidth;
							_doc.SetDraggingAndSelected(_arc);
						}
						else
						{
							_arc.Selected = false;
							_arc.Dragging = false;
							CadFramework.CurrentController.OpenUndoFrame("Add Arc");
							_footprint.AddChild(_arc);
							CadFramework.CurrentController.CloseUndoFrame();
							_doc.ClearDraggingAndSelected();
							_arc = null;
							EndTool();
						}
					}
					return true;

				case "Drag":
					if(_bAddingNew)
					{
						// During the first drag only the chord's second corner follows the cursor.
						if (_line != null)
						{
							_endPt = _view.GriddedCursorPos;
							_line.SetCorner(1, new PolyPnt(_endPt));
							return true;
						}
					}
					else
					{
						// Adjust-mode drag shifts all three corners by the cursor's change since
						// the last step. For example, a reference of (10,10) and a cursor at
						// (12,15) move each corner by (2,5), then the reference becomes (12,15).
						var mvVector = _view.GriddedCursorPos - _startPnt;

						_arc.SetCorner(_startIndex, _arc.GetCorner(_startIndex) + mvVector);
						_arc.SetCorner(_centerIndex, _arc.GetCorner(_centerIndex) + mvVector);
						_arc.SetCorner(_endIndex, _arc.GetCorner(_endIndex) + mvVector);
						_startPnt = _view.GriddedCursorPos;
					}
					return true;

				case "MouseMove":
					if (_bAddingNew)
					{
						// Before the first click mouse moves do nothing; between the first and
						// second click they stretch the chord. Once the chord has become an arc,
						// control falls through to the bulge code below.
						if (_bStartPtClicked)
						{
							if (!_bEndPointClicked)
							{
								_endPt = _view.GriddedCursorPos;
								_line.SetCorner(1, new PolyPnt(_endPt));
								return true;
							}
						}
						else
						{
							return true;
						}
					}

					if (_line != null)
					{
						_endPt = _view.GriddedCursorPos;
						_line.SetCorner(1, new PolyPnt(_endPt));
						return true;
					}

					if (_arc != null)
					{
						// Endpoint move: only the grabbed end shifts, the arc is rebuilt from the
						// new chord with its midpoint as third point, and the move is skipped if
						// both ends would coincide.
						if (_moving)
						{
							var mvVector = _view.GriddedCursorPos - _startPnt;
							var startPnt = _arc.LocalCorners[_startIndex];
							var endPnt = _arc.LocalCorners[_endIndex];

							if (_movingStart)
							{
								startPnt += mvVector;
							}
							else
							{
								endPnt += mvVector;
							}

							if (startPnt == endPnt)
							{
								return true;
							}

							var schLine = new Framework.CadObject.Sch.SchLine();

							schLine.Start = startPnt;
							schLine.End = endPnt;

							var midPnt = schLine.LocalSeg.MidPnt();
							_arc.LocalCorners = new Arc(startPnt, endPnt, midPnt).ArcToPoly();
							// The rebuilt corner list is addressed from its first and third
							// corners from here on.
							_startIndex = 0;
							_endIndex = 2;
							_startPnt = _view.GriddedCursorPos;
						}
						else
						{
							//  Adjust the radius, moving the center point
							var seg = new Seg(_startPt, _endPt);
							var segCtr = seg.Center;
							var radius1 = segCtr.Distance(_startPt);
							var radius2 = segCtr.Distance(_view.GriddedCursorPos);

							var r1 = (double)radius1 * radius1;
							var r2 = (double)radius2 * radius2;
							var rSum = r1 + r2;
							var denom = radius2 * 2d;
							var dcToP1 = rSum / denom;

							//  Arc radius error
							int ctrPlusError;
							if (_view.GriddedCursorPos.IsLeft(_startPt, _endPt) <= 0)
							{
								ctrPlusError = (int)dcToP1 - radius2;
							}
							else
							{
								ctrPlusError = radius2 - (int)dcToP1;
							}

							//  Arc angle to move via to p1
							double segRadians = _startPt.SlopeTo(_endPt);
							double angDelta = (segRadians + 90) % 360;

							Pnt newLocalCenter = new Pnt(ctrPlusError, 0);
							newLocalCenter.Rotate(angDelta);
							newLocalCenter += segCtr;
							// With the cursor exactly on the chord midpoint d is 0, dcToP1 is
							// infinite and the shape is left as it was.
							if (double.IsInfinity(dcToP1))
							{
								//  Stray Arc
								return true;
							}

							Arc arc;
							// Start and end are swapped when the cursor is left of the chord, so
							// the arc is built for the side the cursor is on.
							if (_view.GriddedCursorPos.IsLeft(_startPt, _endPt) > 0)
							{
								arc = new Arc(_endPt, _startPt, newLocalCenter);
							}
							else
							{
								arc = new Arc(_startPt, _endPt, newLocalCenter);
							}

							_arc.LocalCorners = arc.ArcToPoly();
						}
					}
					return true;

				case "EndDrag":
					// A drag release in add mode turns a non-degenerate chord into the arc like
					// the second click; if the arc stage was already reached it commits the arc
					// and ends the tool. In adjust mode it ends the tool, keeping the edit.
					if (_bAddingNew)
					{
						if (_line != null && _endPt != _startPt)
						{
							_bEndPointClicked = true;

							//  Lock the arc shape
							Seg seg = _line.Corners.GetSegment(0);
							Arc arc = new Arc(_startPt, _endPt, seg.MidPnt());

							//  Draw an arc and start dragging the center point
							_arc = new PcbPoly();
							_arc.Type = PcbPolyType.Outline;
							_arc.Layer = _view.CurrentLayer;
							_arc.LineWidth = _lastWidth;
							_arc.LocalCorners = arc.ArcToPoly();
							_arc.Dragging = true;
							_line.Delete();
							_line = null;
						}
						else
						{
							if (_bEndPointClicked)
							{
								_arc.Selected = false;
								_arc.Dragging = false;
								CadFramework.CurrentController.OpenUndoFrame("Add Arc");
								_footprint.AddChild(_arc);
								CadFramework.CurrentController.CloseUndoFrame();
								_doc.ClearDraggingAndSelected();
								_arc = null;
								_bStartPtClicked = false;
								_bEndPointClicked = false;
								EndTool();
							}
						}
					}
					else
					{
						EndTool();
					}
					return true;

				case "ContextMenu":
					WpfPopupMenu menu = new WpfPopupMenu(Rm.GetString("FpArcTool_ArcTool"));
					menu.AddTextItem("Cancel", Rm.GetString("FpArcTool_Cancel"), "Esc");
					// Properties is offered only while an arc exists.
					if (_arc != null)
					{
						menu.AddSeparator();
						menu.AddTextItem("Properties", Rm.GetString("FpArcTool_Properties"), "");
					}

					menu.ShowPopup(msg.Extra as ContextMenuEventArgs);
					return true;

				case "Properties":
					PropForm arcForm = new PropForm(_doc, _arc, false, true);
					arcForm.ShowPropDialog();
					return true;

				default:
					// Anything else goes first to the inherited three-argument handler, then to
					// the tool this one replaced.
					if (HandleMessage(_doc, _view, msg))
						return true;
					return _prevTool.HandleMessage(msg);
			}
		}

		#endregion
	}
}
