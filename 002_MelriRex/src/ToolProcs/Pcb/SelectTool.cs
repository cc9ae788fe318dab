/*
 * Handles the select mode of the PCB editor: it turns mouse, key and menu messages into selection
 * changes, board edits, or more specialised tools pushed onto the dispatcher. Hit testing runs
 * through Pick and its two filtered variants. Each builds a PickTicket from the board's pick
 * flags, current layer and a tolerance scaled from the view radius, gathers candidates from the
 * spatial map, and lets each candidate test itself against the shared ticket. FinalHoveredObject,
 * DecideClickTool and DecideDragTool then read the ticket's best object, corner and pick code to
 * choose a tool. Hovering runs the pick on a thread-pool worker, gated by the _pickMutex flag.
 */
using System.Windows;
using Framework;
using static Framework.CadFramework;
using System.Collections.Generic;
using Geom;
using System.Threading;
using System.Linq;
using System;
using Framework.CadObject;

using MelriRex.Controllers;
using MelriRex.View.PcbDesignView;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Pcb
{
	public class SelectTool: SelectToolBase
	{
		/// <summary>
		/// Hover gate shared by the UI thread and the pool thread. PickWorker sets it to 1 while it
		/// runs and back to 0 when done. MouseMove queues a new worker only while it reads 0.
		/// </summary>
		int _pickMutex;

		/// <summary>
		/// The controller is taken from the framework's current controller with an as cast, so doc
		/// is null when that controller is not a CommonController. Later code casts doc again to
		/// PcbController to reach the board.
		/// </summary>
		public SelectTool(CommonPcbView view)		{
			_view = view;
            this.doc = Framework.CadFramework.CurrentController as CommonController;
		}



		/// <summary>
		/// Hit test at the view cursor that lets only pads and ties answer. The pickScale argument
		/// widens or narrows the search radius.
		/// </summary>
		public PickTicket PickTie( double pickScale = 1.0)
		{
			var itemList = new List<QtObject <ICadObject>>();
			// Example: if the view radius converts to 2 inches, viewRad is 0.015 × 2 = 0.03 inch
			// at pickScale 1, or 0.06 inch at pickScale 2. InchToUnit then turns that back into
			// board units for the tolerance.
			double viewRad = 0.015 * Geom.Geom.UnitToInch( _view.ViewRadius) * pickScale;
			int tolerance = Geom.Geom.InchToUnit(viewRad);
            var pcbController = this.doc as PcbController;
            bool show = ((bool?)pcbController.PcbBoard[SysPropId.PcbHiContrast]).GetValueOrDefault();
			// The ticket carries the pick location, the board's pick flags, the board, the current
			// layer, the tolerance and the high-contrast flag. The high-contrast flag becomes
			// false when that board property is null.
			var ticket = new PickTicket ( _view.CurrentLoc, (PickableFlags)pcbController.PcbBoard[SysPropId.PcbPickFlags], pcbController.PcbBoard, (Layer)pcbController.PcbBoard[SysPropId.PcbCurrentLayer], tolerance, show);

			// Gather Objects from the quad tree
			Rct box = new Rct (_view.CurrentLoc, tolerance * 2, tolerance * 2);
			// The gather box is 2 × tolerance wide and high, so the spatial map only returns
			// objects whose entries fall near the cursor.
			Framework.CadFramework.CurrentController.SpatialMap.Gather (box, itemList);
			// Ask all gathered object to pick themselves
           
            foreach (var dobj in itemList)
            {
                var db = dobj.Item as DbBase;
                // Objects that are being dragged are skipped, so an item moving under the cursor
                // never picks itself. Entries that are not DbBase are skipped as well.
                if (db == null || db.Dragging) continue;
                var classId = db.ClassId;
                if (classId == DbClassId.PcbPad || classId == DbClassId.PcbTie)
                {
                    // Every matching object writes into the same ticket. The caller reads the
                    // winning object from the ticket once the loop has finished.
                    db.Pick(ticket);
                }
            }


			return ticket;
		}

        /// <summary>
        /// Same search as PickTie, but routes can also answer. The radius factor is 0.01 instead of
        /// 0.015, so the search area is two thirds as wide at the same pickScale.
        /// </summary>
        public PickTicket PickTrackOrTie(double pickScale = 1.0)
        {
            var itemList = new List<QtObject<ICadObject>>();
            double viewRad = 0.01 * Geom.Geom.UnitToInch(_view.ViewRadius) * pickScale;
            int tolerance = Geom.Geom.InchToUnit(viewRad);
            var pcbController = this.doc as PcbController;
            bool show = ((bool?)pcbController.PcbBoard[SysPropId.PcbHiContrast]).GetValueOrDefault();
            var ticket = new PickTicket(_view.CurrentLoc, (PickableFlags)pcbController.PcbBoard[SysPropId.PcbPickFlags], pcbController.PcbBoard, (Layer)pcbController.PcbBoard[SysPropId.PcbCurrentLayer], tolerance, show);

            // Gather Objects from the quad tree
            Rct box = new Rct(_view.CurrentLoc, tolerance * 2, tolerance * 2);
            Framework.CadFramework.CurrentController.SpatialMap.Gather(box, itemList);
            // Ask all gathered object to pick themselves
            
            foreach (var dobj in itemList)
            {
                var db = dobj.Item as DbBase;
                if (db == null || db.Dragging) continue;
                var classId = db.ClassId;
                // Pads, routes and ties break out of the switch and reach db.Pick. Any other class
                // id takes the default, where continue skips the object.
                switch (classId)
                {
                    case DbClassId.PcbPad:
                        break;
                    case DbClassId.PcbRoute:
                        break;
                    case DbClassId.PcbTie:
                        break;
                    default:
                        continue;
                }
                db.Pick(ticket);
            }


            return ticket;
        }



        /// <summary>
        /// Maps a picked child of a component to the component itself, so hovering or clicking a
        /// part acts on the whole part. A null input, or an object whose parent is not a Comp, is
        /// returned unchanged. A PcbText whose String is exactly "$%%REFDES" is also returned
        /// unchanged.
        /// </summary>
        DbBase FinalHoveredObject(DbBase bestObject)
        {
            if (bestObject != null && bestObject.Parent is Comp)
            {
                var text = bestObject as PcbText;
                if (text == null || text.String != "$%%REFDES")
                    return bestObject.Parent;
            }
            return bestObject;
        }

        /// <summary>
        /// Chooses the click tool from the picked object's class and the ticket's pick code. With
        /// onlyShowCursor set, as the hover worker calls it, each branch sets the cursor and hint
        /// text, then returns before any tool is pushed.
        /// </summary>
        void DecideClickTool(PickTicket ticket, bool onlyShowCursor = false)
		{
			var pickedObject = FinalHoveredObject(ticket.BestObject);
			if (pickedObject == null)
				return;
            var classId = pickedObject.ClassId;
            switch (classId)
            {
                case DbClassId.PcbComp:
					_view.SetToolCursor("CompCursor", Rm.GetString("SelectTool_MoveComp"));
                    // On the hover path the move-component cursor is shown even for a locked
                    // component. The lock is checked only once a real click goes on.
                    if (onlyShowCursor) return;
					var tappedComp = pickedObject as Comp;
                    // The locked property is read as a nullable bool, so a missing or null value
                    // counts as unlocked.
                    bool? locked = (bool?)tappedComp[SysPropId.CompLocked];
                    if (locked == true)
                    {
                        MessageBox.Show(Rm.GetString("AddCompTool_CompIsLocked"));
                        return;
                    }
					Dispatcher.PushTool( new AddCompTool(this, tappedComp, false, false));
					break;
				case DbClassId.PcbPad:
					var pad = pickedObject as Pad;
					_view.SetToolCursor("PadCursor", Rm.GetString("SelectTool_MovePad"));
                    if (onlyShowCursor) return;
					Dispatcher.PushTool( new MovePadTool(this, pad, false));
					break;
				case DbClassId.PcbRoute:
					var route = pickedObject as Route;
					// A corner pick on a connection that has no layer (Layer.Rats) starts routing
					// it. On a routed track the same pick falls through and inserts a corner.
					if ((ticket.PickCode == PickCode.PickSeg) || (ticket.PickCode == PickCode.PickReverse)) // Start conn
					{
						// A seg pick on a routed corner does not break out here. It drops past the
						// else-if to the insert-corner lines below.
						if (route.GetCornerLayer(ticket.BestCorner) == Layer.Rats)
						{
							_view.SetToolCursor("RouteCursor", Rm.GetString("SelectTool_RouteConn"));
                            if (onlyShowCursor) return;
							Dispatcher.PushTool( new RouteConnTool(this, route, ticket.BestCorner, ticket.PickCode == PickCode.PickReverse));
							break;
						}
					}
					else if ((ticket.PickCode == PickCode.PickCorner) || (ticket.PickCode == PickCode.PickVia)) // Move track or via
					{
						_view.SetToolCursor("MoveTrackCornerCursor", Rm.GetString("SelectTool_MoveTrackCrn"));
                        if (onlyShowCursor) return;
						Dispatcher.PushTool( new MoveTrackCornerTool(this, route, ticket.BestCorner, false));
						break;
					}
					// Reached by seg or reverse picks on a corner whose layer is not Rats, and by
					// any route pick code not tested above.
					_view.SetToolCursor("InsertTrackCornerCursor", Rm.GetString("SelectTool_InsertTrackCrn"));
                    if (onlyShowCursor) return;
					Dispatcher.PushTool( new InsertTrackCornerTool(this, ticket));
					break;
                case DbClassId.PcbPoly:
                    var poly = pickedObject as PcbPoly;
                    // For polygons the same pick codes mean the opposite of routes: PickCorner
                    // moves a corner and PickSeg or PickReverse inserts one. Any other pick code
                    // pushes no tool.
                    if (ticket.PickCode == PickCode.PickCorner)
                    {
                        // move corner of pour
                        _view.SetToolCursor("MoveTrackCornerCursor", "Click to move polygon corner");
                        if (onlyShowCursor) return;
                        Dispatcher.PushTool(new MovePolyCornerTool(this, poly, ticket.BestCorner));
                    }
                    else if (ticket.PickCode == PickCode.PickSeg || ticket.PickCode == PickCode.PickReverse)
                    {
                        _view.SetToolCursor("InsertTrackCornerCursor", Rm.GetString("SelectTool_InsertPolyCrn"));
                        if (onlyShowCursor) return;
                        Dispatcher.PushTool(new InsertPolyCornerTool(this, ticket));
                    }
                    else if (ticket.PickCode == PickCode.PickArcStart || ticket.PickCode == PickCode.PickArcEnd)
                    {
                        // adjust arc radius
                        _view.SetToolCursor("ArcCursor", "Adjust arc radius");
                        if (onlyShowCursor) return;
                        // An arc pick on a board outline opens the circle-board tool for that
                        // polygon. On any other polygon it opens the general arc tool with the
                        // ticket.
                        if (poly.Type == PcbPolyType.BoardOutline)
                        {
                            Dispatcher.PushTool(new CircleBoardTool(this, poly));
                        }
                        else
                             Dispatcher.PushTool(new ArcTool(this, ticket));
                    }
                    break;
                case DbClassId.PcbText:
                    var text = pickedObject as PcbText;
					_view.SetToolCursor("PcbTextCursor", Rm.GetString("SelectTool_MoveText"));
                    // Text shows the move-text cursor in both modes, and only a real click pushes
                    // the text tool.
                    if (!onlyShowCursor) Dispatcher.PushTool(new PcbTextTool(this, text));
                    break;
            }
		}


		/// <summary>
		/// Chooses the tool for a drag that starts on an unselected object. BeginDrag calls it
		/// after the selection has been cleared. Unlike DecideClickTool, there is no cursor-only
		/// mode here.
		/// </summary>
		void DecideDragTool(PickTicket ticket)
		{
			var pickedObject = FinalHoveredObject(ticket.BestObject);
			if (pickedObject == null)
				return;
			switch (pickedObject.ClassId)
			{
				case DbClassId.PcbComp:
					var comp = pickedObject as Comp;
                    bool? locked = (bool?)comp[SysPropId.CompLocked];
                    if (locked == true)
                    {
                        MessageBox.Show(Rm.GetString("MovePcbObjects_LockedComps"));
						// A locked component gets a message box, and the cursor and hint are
						// blanked, so no move cursor is left showing.
						_view.SetToolCursor("", "");
                        return;
                    }
					Dispatcher.PushTool(new AddCompTool(this, comp, true, false));
					break;
				case DbClassId.PcbRoute:
					var route = pickedObject as Route;
					if ((ticket.PickCode == PickCode.PickSeg) || (ticket.PickCode == PickCode.PickReverse))
					{
						// Dragging a segment of a routed track moves that segment. A seg drag on a
						// Rats connection reaches the break below without pushing a tool.
						if (route.GetCornerLayer(ticket.BestCorner) != Layer.Rats)
						{
							Dispatcher.PushTool(new MoveTrackSegTool(this, route, ticket.BestCorner));
							break;
						}
					}
					else if ((ticket.PickCode == PickCode.PickCorner) || (ticket.PickCode == PickCode.PickVia))
					{
						Dispatcher.PushTool(new MoveTrackCornerTool(this, route, ticket.BestCorner, true));
						break;
					}
					// Route pick codes other than seg, reverse, corner and via also end here
					// without a tool.
					break;
				case DbClassId.PcbPad:
					var pad = pickedObject as Pad;
					Dispatcher.PushTool(new MovePadTool(this, pad, true));
					break;
                case DbClassId.PcbPoly:
                     var poly = pickedObject as PcbPoly;
                     // Polygons, and the default case below, are moved through the selection. The
                     // object is selected first so that SelectionList holds it when MovePcbObjects
                     // is built.
                     doc.Select(poly);
                     Dispatcher.PushTool(new MovePcbObjects(this, doc.SelectionList));
					break;
				case DbClassId.PcbText:
						_view.SetToolCursor("PcbTextCursor", Rm.GetString("SelectTool_MoveText"));
						var text = pickedObject as PcbText;
						Dispatcher.PushTool(new PcbTextTool(this, text));
						break;
				default:
					doc.Select(pickedObject);
					Dispatcher.PushTool(new MovePcbObjects(this, doc.SelectionList));
					break;
			}
		}

		/// <summary>
		/// General hit test at any location, with every gathered class allowed to answer. It is
		/// used for hover, click, drag, context menu and double click. Unlike the two filtered
		/// picks, it does not skip objects that are being dragged.
		/// </summary>
		public PickTicket Pick( Geom.Pnt loc, bool pickViolations = true)
		{
			// We have to make this huge, because we have to count the fact that we can return a different item
			// rendered on top of the item we are pointing at.
			double viewRad = 0.015 * Geom.Geom.UnitToInch( _view.ViewRadius);
			int tolerance = Geom.Geom.InchToUnit(viewRad);
            var pcbController = this.doc as PcbController;
            bool show = ((bool?)pcbController.PcbBoard[SysPropId.PcbHiContrast]).GetValueOrDefault();
            var ticket = new PickTicket(loc, (PickableFlags)pcbController.PcbBoard[SysPropId.PcbPickFlags], pcbController.PcbBoard, (Layer)pcbController.PcbBoard[SysPropId.PcbCurrentLayer], tolerance, show);

			// Gather Objects from the quad tree
			var itemList = new List<QtObject<ICadObject>>();
			Rct bounds = new Rct(loc, tolerance * 2, tolerance * 2);
			Framework.CadFramework.CurrentController.SpatialMap.Gather(bounds, itemList);

			// Ask all gathered object to pick themselves
			foreach( var dobj in itemList)
			{
				var db = dobj.Item as DbBase;
				// With pickViolations false, PcbViolation markers are left out, so a click or
				// double click lands on the board object under the marker instead.
				if (db != null && (pickViolations || db as PcbViolation == null))
					db.Pick(ticket);
			}
			return ticket;
		}

        /// <summary>
        /// Thread-pool body queued by MouseMove, with the cursor location passed in as stateInfo.
        /// It picks, stores the hovered object, and updates the cursor through DecideClickTool in
        /// cursor-only mode. It blanks the cursor when nothing is hit.
        /// </summary>
        void PickWorker(object stateInfo)
        {
            // The flag is raised only once the worker starts, so MouseMove events that arrive
            // between queueing and this line can still queue further workers.
            Interlocked.Exchange(ref _pickMutex, 1);

            var loc = stateInfo as Pnt;
            var ticket = Pick(loc);
            doc.SetHoveredObject(ticket.BestObject);

            if (ticket.BestObject == null)
            {
                _view.SetToolCursor("", "");
            }
            else
                DecideClickTool(ticket, true);
            // Lowering the flag at the end lets the next MouseMove start another hover pick.
            Interlocked.Exchange(ref _pickMutex, 0);
        }


        /// <summary>
        /// Command and input router for select mode. A message this tool handles returns true. Any
        /// name that no case matches falls to the final return false. Cases that break out of the
        /// switch, such as KeyDown and arrows without a selection, return false as well.
        /// </summary>
        public override bool HandleMessage( CadMsg msg)
        {
            var pcbController = this.doc as PcbController;
            switch (msg.Message)
            {
                case "KeyDown":
                    var key = msg.Extra as System.Windows.Input.KeyEventArgs;
                    // Backspace is turned into a Delete command and consumed.
                    if (key.Key == System.Windows.Input.Key.Back)
                    {
                        Mapper.SendMessage("Delete");
                        return true;
                    }
                    else if (key.Key == System.Windows.Input.Key.P)
                    {
                        // P sends PickComp, then breaks, so the KeyDown itself still returns
                        // false.
                        Mapper.SendMessage("PickComp");
                    }
                    break;
                case "Left":
                case "Right":
                case "Up":
                case "Down":
                    // Arrow keys start a keyboard move only when something is selected and no undo
                    // frame is open. Otherwise they break and return false.
                    if (pcbController.SelectionList.Count > 0 && !pcbController.IsUndoFrameOpen)
                    {
                        var tool = new ArrowMovePcbObjects(this, doc.SelectionList);
                        Dispatcher.PushTool(tool);
                        // The arrow message is sent again after the move tool is pushed, with its
                        // original Extra.
                        Mapper.SendMessage(msg.Message, msg.Extra);
                        return true;
                    }
                    break;

                case "ContextMenu":
                    var popup = new WpfPopupMenu(Framework.CadFramework.Rm.GetString("SelectTool_SelectTool"));
                    popup.AddTextItem("Cancel", Rm.GetString("SelectTool_Cancel"), "");
                    // With nothing selected, the object under the cursor is picked, made the
                    // hovered object and selected. Violations are not excluded, so the menu can
                    // then act on it.
                    if (doc.SelectionList.Count == 0)
                    {
                        PickTicket ticket = Pick(_view.CurrentLoc);
                        doc.SetHoveredObject(ticket.BestObject);
                        if (ticket.BestObject != null)
                        {
                            doc.Select(ticket.BestObject);
                        }
                    }

                    if (doc.SelectionList.Count == 1 && doc.SelectionList[0] is PcbPoly)
                    {
                        var poly = (PcbPoly)doc.SelectionList[0];
                        if (poly.Type == PcbPolyType.BoardOutline)
                        {
                            // A selected board outline is cleared from dragging and selection
                            // before its resize items are added.
                            doc.ClearDraggingAndSelected();
                            // A circle board outline counts as a true circle when it has six
                            // corners in two arcs of start, centre and end flags. In that case it
                            // offers circle edits; otherwise it offers rectangle edits.
                            if (poly.Corners.Count == 6 && poly.Corners[0].Flags == CrnFlags.Arcbeg && poly.Corners[3].Flags == CrnFlags.Arcbeg
                                && poly.Corners[1].Flags == CrnFlags.Arcctr && poly.Corners[4].Flags == CrnFlags.Arcctr
                                && poly.Corners[2].Flags == CrnFlags.Arcend && poly.Corners[5].Flags == CrnFlags.Arcend)
                            {
                                popup.AddTextItem("ConvertToRect", "Convert to rectangle...", "");
                                popup.AddTextItem("ChangeRadius", "Change Radius", "");
                            }
                            else
                            {
                                popup.AddTextItem("ConvertToCircle", "Convert to circle...", "");
                                popup.AddTextItem("ChangeDimension", "Change Dimension", "");
                            }
                        }
                    }

                    // Are we over a component?
                    if (doc.HoveredObject != null)
                    {
                        // Rotate and flip are offered when the hovered object is a component or a
                        // direct child of one.
                        if (doc.HoveredObject is Comp || doc.HoveredObject.Parent is Comp)
                        {
                            popup.AddSeparator();
                            popup.AddTextItem("RotComp", Rm.GetString("SelectTool_Rotate"), "");
                            popup.AddTextItem("FlipSide", Rm.GetString("AddCompTool_FlipSide"), "F");
                        }
                    }
                    if ((doc.HoveredObject != null) || (doc.SelectionList.Count > 0))
                    {
                        // Delete is left out when the hovered object is a board outline, or when
                        // the selection is a single board outline.
                        if (!(doc.HoveredObject is PcbPoly) || ((PcbPoly)doc.HoveredObject).Type != PcbPolyType.BoardOutline)
                        {
                            if (doc.SelectionList.Count != 1 || !(doc.SelectionList[0] is PcbPoly) || ((PcbPoly)doc.SelectionList[0]).Type != PcbPolyType.BoardOutline)
                            {
                                popup.AddSeparator();
                                popup.AddTextItem("DelObj", Rm.GetString("SelectTool_DeleteObj"), "");
                            }
                        }
                    }
                    // Are we over a route?
                    if (doc.SelectionList.Count == 1 && doc.SelectionList[0] is Route)
                    {
                        // A single selected route bypasses the popup entirely. The items added
                        // above are never shown, and the route property tool receives the message
                        // instead.
                        var route = (doc.SelectionList[0] as Route);
                        // A fresh pick without violations supplies the corner nearest the cursor
                        // to the route property tool.
                        var pick = Pick(_view.CurrentLoc, false);
                        Dispatcher.PushTool(new RoutePropTool(this, route, pick.BestCorner));

                        // The ContextMenu message is sent again after the push, with its original
                        // event args.
                        Mapper.SendMessage(msg.Message, msg.Extra);
                        return true;
                    }
                    // Without a selection the menu offers placing a component. With one it offers
                    // properties. 3D view is added in every case that reaches this point.
                    if (doc.SelectionList.Count == 0)
                    {
                        popup.AddSeparator();
                        popup.AddTextItem("PickComp", "Pick a comp to place     ", "P");
                    }
                    if (doc.SelectionList.Count > 0)
                    {
                        popup.AddSeparator();
                        popup.AddTextItem("Properties", Rm.GetString("SelectTool_Properties"), "");
                    }
                    popup.AddTextItem("View3D", "3D View", "");
                    popup.AddSeparator();
                    // ShowPopup is handed the WPF context menu event args carried in Extra.
                    popup.ShowPopup(msg.Extra as System.Windows.Controls.ContextMenuEventArgs);
                    return true;

                case "View3D":
                    Mapper.SendMessage("3DViewActivate");
                    return true;

                case "MoveTop":
                    // Z-order changes apply to the whole selection. With nothing selected they
                    // apply to the hovered object, and with neither nothing changes. Each step
                    // moves ZIndex by 1.
                    if (doc.SelectionList.Count == 0)
                    {
                        if (doc.HoveredObject != null)
                        {
                            doc.HoveredObject.ZIndex += 1;
                        }
                    }
                    else
                    {
                        foreach (var o in doc.SelectionList)
                        {
                            o.ZIndex += 1;
                        }
                    }
                    return true;

                case "MoveBottom":
                    if (doc.SelectionList.Count == 0)
                    {
                        if (doc.HoveredObject != null)
                        {
                            doc.HoveredObject.ZIndex -= 1;
                        }
                    }
                    else
                    {
                        foreach (var o in doc.SelectionList)
                        {
                            o.ZIndex -= 1;
                        }
                    }
                    return true;

                case "PickComp":
                    {
                        var pickDlg = new MelriRex.Forms.PickCompDlg();
                        // ShowDialog returns a nullable bool, so only an explicit true goes on to
                        // place the chosen component.
                        if (pickDlg.ShowDialog() == true)
                        {
                            _view.SetToolCursor("CompCursor", Rm.GetString("SelectTool_MoveComp"));
                        // A locked component from the dialog gets a message and no placement tool.
                        // The move cursor set just above remains.
                        bool? locked = (bool?)pickDlg.SelectedComp[SysPropId.CompLocked];
                        if (locked == true)
                        {
                            MessageBox.Show(Rm.GetString("AddCompTool_CompIsLocked"));
                            return true;
                        }
                            var setCompTool = new AddCompTool(this, pickDlg.SelectedComp, false, true);
                            Dispatcher.PushTool(setCompTool);
                        }
                        return true;
                    }

                case "FanoutRouter":
                    {
                        var router = new Router.FanoutRouter();
                        // Runs the fanout router once per component on the board, with no undo
                        // frame opened here.
                        foreach (var comp in pcbController.PcbBoard.Comps)
                        {
                            router.FanoutComp(comp, pcbController.PcbBoard);
                        }
                        return true;
                    }
                // TestClipperPour, and ReportTimers further down, are consumed without doing
                // anything.
                case "TestClipperPour":
                    return true;

                case "ChangeRadius":
                case "ConvertToCircle":
                        // Both circle commands open the same round-board dialog on the PCB
                        // controller, owned by the main window. The rectangle commands below do
                        // the same with the rectangle dialog.
                        var pdlg = new MelriRex.Forms.PcbRoundBoardPage(this.doc as PcbController);
						pdlg.Owner = System.Windows.Application.Current.MainWindow as MainWindow;
                        pdlg.ShowDialog();
                        return true;

                case "ChangeDimension":
                case "ConvertToRect":
                        var pdlg2 = new MelriRex.Forms.PcbRectBoardPage(this.doc as PcbController);
						pdlg2.Owner = System.Windows.Application.Current.MainWindow as MainWindow;
                        pdlg2.ShowDialog();
                        return true;
                case "TestVoronoi":
                    {
                        List<Geom.Pnt> listPnt = new List<Geom.Pnt>();
                        // Collects seed points from pads placed directly under the root, plus pads
                        // that are direct children of root-level components. Pads nested deeper
                        // are not collected.
                        foreach (var dbo in doc.RootObj.ChildList)
                        {
                            if (dbo is Framework.CadObject.Pad)
                            {
                                    listPnt.Add((dbo as Framework.CadObject.Pad).WorldLocation);
                            }
                            else if ( dbo is Framework.CadObject.Comp)
                            {
                                listPnt.AddRange(dbo.ChildList.OfType<Framework.CadObject.Pad>().Select(item => item.WorldLocation));
                            }
                        }
                        // Fewer than two seed points give no Voronoi edges to draw, so the command
                        // stops here.
                        if (listPnt.Count < 2 )
                            return true;

                        // BuildVoronoi returns the diagram's edges as segments, and each one is
                        // turned into a board polygon below.
                        List<Geom.Seg> _voronoiLinesVisual = Geom.FortuneVoronoi.FortuneAlgorithm.BuildVoronoi(listPnt);
                        foreach(var seg in _voronoiLinesVisual)
                        {
                            var colorPoly = new Framework.CadObject.PcbPoly();
                            colorPoly.AddCorner(new PolyPnt(seg.P1));
                            colorPoly.AddCorner(new PolyPnt(seg.P2));
                            colorPoly.Corners.Closed = true;
                            // Each Voronoi edge is added as a closed two-corner Outline polygon
                            // with a line width of 100000 units.
                            colorPoly.LineWidth = 100000;	// 0.1 inch wide!
                            colorPoly.Type = PcbPolyType.Outline;
                            doc.RootObj.AddChild(colorPoly);
                        }

                    }
                    return true;
                case "PolyUnion":
                    {
                        // The Boolean commands read the first two selected objects as PcbPoly and
                        // convert their corners into Geom.Poly operands.
                        var mp1 = doc.SelectionList[0] as PcbPoly;
                        var mp2 = doc.SelectionList[1] as PcbPoly;
                        var poly1 = new Geom.Poly(mp1.Corners);
                        var poly2 = new Geom.Poly(mp2.Corners);
                        List<Geom.Poly> result;
                        List<Geom.Poly> holes;
                        // PolyBoolean fills two output lists: result outlines and hole outlines.
                        // Both lists are turned into new Top-layer polygons on the board, and the
                        // inputs stay in place.
                        Geom.PolyBool.PolygonBooleanOperations.PolyBoolean(poly1, poly2, Geom.PolyBool.PolygonBooleanOperations.BooleanOp.Union, out result, out holes);
                        foreach (var poly in result)
                        {
                            var pcbPoly = new Framework.CadObject.PcbPoly() { LocalCorners = poly, Layer = Framework.CadObject.Layer.Top };
                            pcbController.PcbBoard.AddChild(pcbPoly);
                        }
                        // Each result and each hole is added as its own Top-layer polygon.
                        foreach (var hole in holes)
                        {
                            var pcbPoly = new Framework.CadObject.PcbPoly() { LocalCorners = hole, Layer = Framework.CadObject.Layer.Top };
                            pcbController.PcbBoard.AddChild(pcbPoly);
                        }
                         // Every new polygon from the union is now a child of the board, and the
                         // command is consumed.
                         return true;
                    }
                case "PolyIntersect":
                    {
                        var mp1 = doc.SelectionList[0] as PcbPoly;
                        var mp2 = doc.SelectionList[1] as PcbPoly;
                        var poly1 = new Geom.Poly(mp1.Corners);
                        var poly2 = new Geom.Poly(mp2.Corners);
                        List<Geom.Poly> result;
                        List<Geom.Poly> holes;
                        // Same flow as the union, using the intersect operation on the first two
                        // selected polygons.
                        Geom.PolyBool.PolygonBooleanOperations.PolyBoolean(poly1, poly2, Geom.PolyBool.PolygonBooleanOperations.BooleanOp.Intersect, out result, out holes);
                        foreach (var poly in result)
                        {
                            var pcbPoly = new Framework.CadObject.PcbPoly() { LocalCorners = poly, Layer = Framework.CadObject.Layer.Top };
                            pcbController.PcbBoard.AddChild(pcbPoly);
                        }
                        foreach (var hole in holes)
                        {
                            var pcbPoly = new Framework.CadObject.PcbPoly() { LocalCorners = hole, Layer = Framework.CadObject.Layer.Top };
                            pcbController.PcbBoard.AddChild(pcbPoly);
                        }
                        return true;
                    }
                case "PolyASubB":
                    {
                        var mp1 = doc.SelectionList[0] as PcbPoly;
                        var mp2 = doc.SelectionList[1] as PcbPoly;
                        var poly1 = new Geom.Poly(mp1.Corners);
                        var poly2 = new Geom.Poly(mp2.Corners);
                        List<Geom.Poly> result;
                        List<Geom.Poly> holes;
                        // Difference with the first selected polygon as minuend: A minus B.
                        Geom.PolyBool.PolygonBooleanOperations.PolyBoolean(poly1, poly2, Geom.PolyBool.PolygonBooleanOperations.BooleanOp.Difference, out result, out holes);
                        foreach (var poly in result)
                        {
                            var pcbPoly = new Framework.CadObject.PcbPoly() { LocalCorners = poly, Layer = Framework.CadObject.Layer.Top };
                            pcbController.PcbBoard.AddChild(pcbPoly);
                        }
                        foreach (var hole in holes)
                        {
                            var pcbPoly = new Framework.CadObject.PcbPoly() { LocalCorners = hole, Layer = Framework.CadObject.Layer.Top };
                            pcbController.PcbBoard.AddChild(pcbPoly);
                        }
                        return true;
                    }
                case "PolyBSubA":
                    {
                        var mp1 = doc.SelectionList[0] as PcbPoly;
                        var mp2 = doc.SelectionList[1] as PcbPoly;
                        var poly1 = new Geom.Poly(mp1.Corners);
                        var poly2 = new Geom.Poly(mp2.Corners);
                        List<Geom.Poly> result;
                        List<Geom.Poly> holes;
                        // The operands are swapped compared with PolyASubB, so this yields the
                        // second selected polygon minus the first.
                        Geom.PolyBool.PolygonBooleanOperations.PolyBoolean(poly2, poly1, Geom.PolyBool.PolygonBooleanOperations.BooleanOp.Difference, out result, out holes);
                        foreach (var poly in result)
                        {
                            var pcbPoly = new Framework.CadObject.PcbPoly() { LocalCorners = poly, Layer = Framework.CadObject.Layer.Top };
                            pcbController.PcbBoard.AddChild(pcbPoly);
                        }
                        foreach (var hole in holes)
                        {
                            var pcbPoly = new Framework.CadObject.PcbPoly() { LocalCorners = hole, Layer = Framework.CadObject.Layer.Top };
                            pcbController.PcbBoard.AddChild(pcbPoly);
                        }
                        return true;
                    }

                case "PolyConvHull":
                    {
                        var mp1 = doc.SelectionList[0] as PcbPoly;
                        var poly1 = new Geom.Poly(mp1.Corners);
                        // Hull of the first selected polygon, added as a new Top-layer polygon
                        // next to the original.
                        var result = Geom.PolyBool.PolygonBooleanOperations.ConvexHull(poly1);
                        var pcbPoly = new Framework.CadObject.PcbPoly() { LocalCorners = result, Layer = Framework.CadObject.Layer.Top };
                        pcbController.PcbBoard.AddChild(pcbPoly);
                        return true;
                    }
                case "PolyScale":
                    {
                        var mp1 = doc.SelectionList[0] as PcbPoly;
                        var poly1 = new Geom.Poly(mp1.Corners);
                        // The first selected polygon's corners are passed to ScaleByInplace with
                        // the factor -1000000, and the returned outline is added as a new
                        // Top-layer polygon.
                        var result = Geom.PolyBool.PolygonBooleanOperations.ScaleByInplace(poly1,-1000000);
                        var pcbPoly = new Framework.CadObject.PcbPoly() { LocalCorners = result, Layer = Framework.CadObject.Layer.Top };
                        pcbController.PcbBoard.AddChild(pcbPoly);
                        return true;
                    }

                case "RotComp":
                    {
                        // Components are collected before the selection is cleared, because
                        // SelectedComps reads the selection list.
                        var comps = SelectedComps();
                        doc.ClearDraggingAndSelected();
                        CurrentController.OpenUndoFrame("Rotate Comps");
                        foreach (var comp in comps)
                        {
                            // Inside one undo frame, each component has its rotation-locked
                            // property set and turns by 90 degrees, so a single undo reverts the
                            // whole batch.
                            comp[SysPropId.CompRotationLocked] = true;
                            comp.Rotate(90.0);
                        }
                        CurrentController.CloseUndoFrame();
                        return true;
                    }

                case "FlipSide":
                    {
                        var comps = SelectedComps();
                        doc.ClearDraggingAndSelected();
                        CurrentController.OpenUndoFrame("Flip Comps");
                        foreach (var comp in comps)
                        {
                            // Flip uses the same collect, clear and undo-frame order as rotate,
                            // with one FlipSide call per component.
                            comp.FlipSide();
                        }
                        CurrentController.CloseUndoFrame();
                        return true;
                    }

                case "DelObj":
                    Mapper.SendMessage("Delete");
                    return true;

                case "DoubleClick":
                    {
                        // Get over object
                        var pick = Pick(_view.CurrentLoc,false);
                        // Double click picks without violations, selects the hit, opens its
                        // property dialog, and sends Cancel once the dialog call returns. A miss
                        // only clears the hovered object.
                        doc.SetHoveredObject(pick.BestObject);
                        if (pick.BestObject != null)
                        {
                            doc.Select(pick.BestObject);
                            var propDlg = new MelriRex.Forms.PropForm(doc, doc.SelectionList, true);
                            propDlg.ShowPropDialog();
                            Mapper.SendMessage("Cancel");
                        }
                    }
                    return true;

                case "Properties":
                    {
                        // Properties opens the dialog only when something is selected. Otherwise
                        // the command is consumed without doing anything.
                        if (doc.SelectionList.Count > 0)
                        {
                            var propDlg = new MelriRex.Forms.PropForm(doc, doc.SelectionList, true);
                            propDlg.ShowPropDialog();
                        }
                        return true;
                    }
                case "ReportTimers":
                    return true;
                case "CauseCrash":
                    // CauseCrash throws a plain Exception out of HandleMessage instead of
                    // returning.
                    throw new System.Exception("Forced crash");

                case "MouseMove":
                    {
                        // While a hover worker is running, further moves are consumed without
                        // queueing another pick.
                        if (_pickMutex == 0)
                        {
                            // The current cursor location is handed to the pool thread as the work
                            // item state.
                            ThreadPool.QueueUserWorkItem(PickWorker, _view.CurrentLoc);
                        }
                        return true;
                    }

                case "Click":
                    {
                        // The graphic view takes keyboard focus first, so key messages such as
                        // Backspace and arrows reach this tool after a click.
                        _view.GraphicView.Focus();
                        // Click hit tests ignore violation markers.
                        var ticket = Pick(_view.CurrentLoc, false);
                        // Shift adds the hit to the selection and Ctrl toggles it. These calls run
                        // even when nothing was hit, in which case BestObject is null.
                        if (_view.ShiftDown)
                            doc.AppendSelect( ticket.BestObject);
                        else if (_view.CtrlDown)
                            doc.ToggleSelect( ticket.BestObject);
                        else
						{
							if (ticket.BestObject != null)
							{
								// A plain click on an object first selects null, then lets
								// DecideClickTool start the tool for what was hit. A plain click
								// on empty space clears dragging and selection.
								doc.Select((DbBase)null);
								// Decide what type of click tool to invoke based on what we stepped on
								DecideClickTool(ticket);
							}
							else
								doc.ClearDraggingAndSelected();
						}

                        return true;
                    }
                case "BeginDrag":
                    {
                        // The drag pick uses the location where the drag started, not the current
                        // cursor, and includes violations.
                        var ticket = Pick(_view.DragStartLoc);

                        // if we're hitting an object... be careful pressing cancel here!
                        if (ticket.BestObject != null && ticket.BestObject.Selected)
                        {
                            // drag ALL thanks for just adding this one button into the mix
                            var movePcb = new MovePcbObjects(this, doc.SelectionList);
                            // Starting a drag on an object that is already selected moves the
                            // whole selection together.
                            Dispatcher.PushTool(movePcb);
                        }
                        else if (ticket.BestObject == null)
                        {
                            // A drag that starts on empty board opens a rubber-band rectangle
                            // tool.
                            var dragRect = new DragRectTool(this);
                            Dispatcher.PushTool(dragRect);
                        }
                        else
                        {
                            if (_view.ShiftDown)
                                doc.AppendSelect(ticket.BestObject);
                            else if ( _view.CtrlDown)
                                doc.ToggleSelect(ticket.BestObject);
                            else
                            {
                                // A plain drag on an unselected object clears the selection and
                                // hands over to DecideDragTool. Shift and Ctrl only change the
                                // selection and start no drag tool.
                                doc.ClearSelection();
                                DecideDragTool(ticket);
                            }
                        }
                        return true;
                    }
                // Every Can_ message listed here is answered true, unconditionally, by this tool.
                case "Can_PcbSelect":
                    return true;
                
                case "PcbSelect":
                    // Select mode sends Cancel twice and then marks its own button as checked.
                    Mapper.SendMessage("Cancel");
                    Mapper.SendMessage("Cancel");		// again, for good measure
                    Mapper.SetChecked("PcbSelect", true);
                    return true;

                case "Can_PcbAddComp":
                    return true;

                case "PcbAddComp":
                    Mapper.SendMessage("Cancel");
                    Mapper.SetChecked("PcbAddComp", true);
                    Dispatcher.PushTool(new AddCompTool(this, null, false, false));
                    return true;

                case "Can_PcbAddPad":
                    return true;

                case "PcbAddPad":
                    Mapper.SendMessage("Cancel");
                    Mapper.SetChecked("PcbAddPad", true);
                    Dispatcher.PushTool(new MovePadTool(this, null, false));
                    return true;

                case "Can_PcbAddConn":
                    return true;

                case "PcbAddConn":
                    Mapper.SendMessage("Cancel");
                    Mapper.SetChecked("PcbAddConn", true);
                    // A nonzero current layer starts track routing on that layer. Layer value 0
                    // starts an unrouted connection instead.
                    if ((Layer)pcbController.PcbBoard[SysPropId.PcbCurrentLayer] != 0)
                        Dispatcher.PushTool(new AddRouteTool(this));
                    else
                        Dispatcher.PushTool(new AddConnTool(this));
                    return true;

                case "Can_PcbAddPourPolygon":
                    return true;

                case "PcbAddPourPolygon":	// Vertex Editors
                    Mapper.SendMessage("Cancel");
                    Mapper.SetChecked("PcbAddPourPolygon", true);
                    // Both polygon commands push the same AddPolyTool. The flag is true for a pour
                    // polygon and false for a plain one.
                    Dispatcher.PushTool(new AddPolyTool(this, true));
                    return true;
                case "Can_PcbAddPolygon":
                    return true;
                case "PcbAddPolygon":
                    Mapper.SendMessage("Cancel");
                    Mapper.SetChecked("PcbAddPolygon", true);
                    Dispatcher.PushTool(new AddPolyTool(this, false));
                    return true;

                case "Can_PcbAddText":
                    return true;

                case "PcbAddText":
                    Mapper.SendMessage("Cancel");
                    Mapper.SetChecked("PcbAddText", true);
                    Dispatcher.PushTool(new PcbTextTool(this, null));
                    // The text command sends CheckCancel after pushing the text tool, unlike the
                    // other add commands.
                    Mapper.SendMessage("CheckCancel");
                    return true;

                case "Can_RulerButton":
                    return true;
                case "RulerButton":
                    Mapper.SendMessage("Cancel");
                    Mapper.SetChecked("RulerButton", true);
                    Dispatcher.PushTool(new PcbRulerTool(this));
                    return true;

                case "Cancel":
                    // Cancel in select mode clears dragging and selection and stops any pan in
                    // progress.
                    doc.ClearDraggingAndSelected();
                    _view.CancelPan();
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Returns the components behind the current selection. A selected component counts as
		/// itself, and a selected direct child of a component counts as its parent. All other
		/// objects are ignored.
		/// </summary>
		HashSet<Framework.CadObject.Comp> SelectedComps()
		{
			var comps = new HashSet<Framework.CadObject.Comp>();
			foreach (var obj in doc.SelectionList)
			{
				Comp comp = null;
				if (obj is Framework.CadObject.Comp)
					comp = obj as Framework.CadObject.Comp;
				else if (obj.Parent is Framework.CadObject.Comp)
					comp = (Framework.CadObject.Comp)obj.Parent;
				// A component is added once even when it and several of its pads are selected
				// together. For example, a Comp plus two of its Pads yields a set with that one
				// Comp.
				if (!object.ReferenceEquals(comp, null) && !comps.Contains(comp))
					comps.Add(comp);
			}
			return comps;
		}
	}
}
