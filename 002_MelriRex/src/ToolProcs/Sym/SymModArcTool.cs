/*
 * Reshapes or moves a schematic arc with the gridded cursor inside a single undo frame that the
 * constructor opens and EndTool closes. With moveArc set, moves shift one endpoint, chosen by
 * moveArcStart. Otherwise a drag translates the whole arc and a plain mouse move bends it so its
 * bulge follows the cursor over the fixed chord. A click, drag start or drag end keeps the change,
 * while Cancel closes the frame without recording it.
 */
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using MelriRex.Controllers;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sym {
	public class SymModArcTool: PartWizCommon, IHandleMessages {
		///------------------------------------------------------------------------
		//  Start of SymModArcTool class
		///------------------------------------------------------------------------
		PartEditorController _doc;
		PartWizView _view;
		private SchSection _section;
		private SchArc _arc;
		private Geom.Pnt _startPt;
		private bool _moving;
		private bool _fromDrag;

		private bool _movingStart;

		public SymModArcTool( IHandleMessages prevTool, PartEditorController doc, PartWizView view, SchArc arc, 
            bool moveArc, bool moveArcStart, bool fromBeginDrag = false ) {
            _prevTool = prevTool;
			_doc = doc;
			_view = view;
			_arc = arc;
			_moving = moveArc;
			_movingStart = moveArcStart;
			_section = _doc.ActiveObject as SchSection;
			if (arc == null) {
				throw new System.Exception("Arc cannot be null");
			}
			CadFramework.CurrentController.OpenUndoFrame("Move/modify arc");

			// Anchor for incremental moves; each applied move resets it to the cursor.
			_startPt = _view.GriddedCursorPos;
			_doc.SetDraggingAndSelected(_arc);

		    _view.DraggingAllowed = false;
		    _view.OnlyGridMoves = true;

			_fromDrag = fromBeginDrag;
		}

		private void EndTool( bool recordChange = true ) {
		    _view.DraggingAllowed = true;
		    _view.OnlyGridMoves = false;
			CadFramework.CurrentController.CloseUndoFrame(recordChange);
			Framework.Dispatcher.PopTool();
            CadFramework.Mapper.SetChecked("SymSelect",true);
            _view.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
            _doc.ClearDraggingAndSelected();
		}
		
		public bool HandleMessage( CadMsg msg ) {
			switch (msg.Message) {
                case "Cancel":
                    EndTool(false);
                    return true;
                case "ContextMenu": {
                        WpfPopupMenu menu = new WpfPopupMenu(CadFramework.Rm.GetString("SymModArcTool_ArcTool"));
                        menu.AddTextItem("Cancel", "Cancel", "Esc");
                        menu.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    }
                    return true;
			    case "Drag":
				case "MouseMove":
					if (_moving) {
						Geom.Pnt vector = _view.GriddedCursorPos - _startPt;
						Geom.Pnt s = _arc.LocalArc.Start;
						Geom.Pnt e = _arc.LocalArc.End;
						if (_movingStart) {
							s = s + vector;
						} else {
							e = e + vector;
						}
						// When the two endpoints meet, no arc is built; the break also leaves
						// _startPt unchanged, so the next move is measured from the old anchor.
						if (s == e) {
							break;
						}
						SchLine line = new SchLine();
						line.Start = s;
						line.End = e;
						// The chord midpoint goes into the third argument, the slot that the
						// translate branch fills with the arc's center.
						Geom.Pnt mp = line.LocalSeg.MidPnt();
						_arc.LocalArc = new Geom.Arc(s, e, mp);
						_startPt = _view.GriddedCursorPos;
					} else {
						if (msg.Message == "Drag") {
							Geom.Pnt vector = _view.GriddedCursorPos - _startPt;
							Geom.Pnt s = _arc.LocalArc.Start;
							Geom.Pnt e = _arc.LocalArc.End;
							Geom.Pnt c = _arc.LocalArc.Center;
							s = s + vector;
							e = e + vector;
							c = c + vector;
							_arc.LocalArc = new Geom.Arc(s, e, c);
							_startPt = _view.GriddedCursorPos;
						} else {
							// Bends the arc over the fixed chord p1–p2, where a is half the chord
							// and d the distance from its midpoint to the cursor. N = (a²+d²)/(2d)
							// is the radius of a circle through both endpoints and a point d away
							// on the perpendicular, and the center lies N−d from the midpoint.
							// Example: a=3, d=1 gives N=5 and cvDist of ±4, and a circle of radius
							// 5 whose center is 4 away passes through both ends.
							Geom.Pnt p1 = _arc.LocalArc.Start;
							Geom.Pnt p2 = _arc.LocalArc.End;
							Geom.Seg portion = new Geom.Seg(p1, p2);
							Geom.Pnt cP2 = portion.Center;
							int cP1Dist = cP2.Distance(p1);
							int cP3Dist = cP2.Distance(_view.GriddedCursorPos);
							// A cursor on the chord midpoint would divide by zero, so the move is
							// skipped.
							if (cP3Dist == 0) {
								break;
							}
							double dS = System.Math.Pow(cP1Dist, 2) + System.Math.Pow(cP3Dist, 2);
							double N = dS / (cP3Dist * 2);
							int cvDist;
							// The sign of cvDist, and below the order of the endpoints, depend on
							// which side of the chord the cursor lies, as IsLeft reports.
							if (_view.GriddedCursorPos.IsLeft(p1, p2) > 0) {
								cvDist = cP3Dist - (int)N;
							} else {
								cvDist = (int)N - cP3Dist;
							}
							double pAngle = p1.SlopeTo(p2);
							// The center goes on the chord's perpendicular: a vector of length
							// cvDist is rotated to the chord slope plus 90, wrapped below 360, and
							// added to the midpoint.
							double cvAngle = (pAngle + 90) % 360;
							Geom.Pnt cv = new Geom.Pnt(cvDist, 0);
							cv.Rotate(cvAngle);
							cv = cv + cP2;
							Geom.Arc newArc;
							if (_view.GriddedCursorPos.IsLeft(p1, p2) > 0) {
								newArc = new Geom.Arc(p2, p1, cv);
							} else {
								newArc = new Geom.Arc(p1, p2, cv);
							}
							_arc.LocalArc = newArc;
						}
					}
					return true;
				// Click, drag start and drag end all finish the tool and record the change.
				case "Click":
				case "BeginDrag":
                    EndTool();
					return true;
				case "EndDrag":
                    EndTool();
					return true;
				default:
                    if (HandleMessage(_doc, _view, msg)) {
                        return true;
                    }
					return _prevTool.HandleMessage(msg);
			}
			// Reached through the breaks that skip a degenerate move.
			return true;
		}
	}
	///------------------------------------------------------------------------
	//  End of SymModArcTool class
	///------------------------------------------------------------------------
}
