/*
 * The default schematic tool takes UI and command messages through HandleMessage. It picks the
 * object under the cursor and either shows a cursor hint or pushes a more specific editing tool
 * onto the Dispatcher. Pick gathers candidates from the controller's spatial map and lets each one
 * score itself into a PickTicket. DecideClickTool turns that ticket into a cursor, plus a tool
 * unless only the cursor is wanted. MouseMove uses the cursor-only mode, while Click and BeginDrag
 * let it push tools. Context-menu state is captured when the menu opens and read later, when the
 * chosen item comes back as its own message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using System.Globalization;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;
using Router;
using MelriRex.Controllers;
using MelriRex.Forms;
using MelriRex.View.SchDesignView;
using MelriRex.Widgets;

namespace MelriRex.ToolProcs.Sch
{
	/// <summary>
	/// Stays underneath the tools it pushes; each pushed tool gets this instance so it can refer
	/// back to it.
	/// </summary>
	public class SchSelectTool : IHandleMessages
	{
		/// Variables.
		int _pickMutex;
		/// <summary>
		/// Gridded cursor location captured when the context menu opens; an added net label is
		/// placed here.
		/// </summary>
		private Pnt _contextMenuClickLoc = new Pnt();
		/// <summary>
		/// Set only when the hovered object is a wire as the menu opens, and not reset otherwise,
		/// so it keeps its value between menus.
		/// </summary>
		private SchWire _contextMenuWire;
		/// <summary>
		/// The objects the open menu acts on: the selection without pins, or the hovered object
		/// when the selection gives nothing.
		/// </summary>
		private List<DbBase> _contextMenuObjects;
		/// <summary>
		/// Read by the port-placement commands when the name dialog closes: one name is dequeued
		/// for each port tool started, and an empty queue means no port is placed.
		/// </summary>
		public Queue<string> PortNameList= new Queue<string>();

		/// Construction.
		public SchSelectTool(CommonSchDesignView view)
		{
			// Both are captured once; if the current controller is not a SchController, the as
			// cast leaves Controller null.
			View = view;
			Controller = CadFramework.CurrentController as SchController;
		}
		/// Properties.
		public CommonSchDesignView View { get; private set; }

		public SchController Controller { get; private set; }

		/// <summary>
		/// Tests run in order and the first matching branch wins. A wire being dragged reaches
		/// MoveWireTool before the general pin/wire/tie branch, which would otherwise start a new
		/// wire. When onlyShowCursor is true, only the cursor changes. An object that matches no
		/// branch, or a case that sets nothing, leaves the cursor as it was.
		/// </summary>
		private void DecideClickTool(PickTicket ticket, bool fromDrag, bool onlyShowCursor = false)
		{
			if (ticket.BestObject is SchWire && fromDrag)
			{
				// fromDrag is true only from BeginDrag, which never asks for cursor-only mode, so
				// the push here needs no onlyShowCursor check.
				Dispatcher.PushTool(new MoveWireTool(this, ticket));
			}
			else if (ticket.BestObject is SchPin || ticket.BestObject is SchWire || ticket.BestObject is SchTie)
			{
				// Pins, non-dragged wires and ties all start a wire from the ticket's pick point.
				View.SetToolCursor("StartWireCursor", CadFramework.Rm.GetString("SchSelectTool_AddWire"));
				if (!onlyShowCursor)
				{
					AddWireTool tool = new AddWireTool(this, ticket);
					Dispatcher.PushTool(tool);
				}
			}
			else if (ticket.BestObject is SchShape && ticket.BestObject.Parent != null && ticket.BestObject.Parent is SchSection)
			{
				// A graphic shape owned by a section stands for its section, so AddSectionTool
				// moves the whole part rather than the shape.
				SchSection section = ticket.BestObject.Parent as SchSection;
				View.SetToolCursor("MoveSectionCursor", CadFramework.Rm.GetString("SchSelectTool_MovePart"));
				if (!onlyShowCursor)
				{
					AddSectionTool tool = new AddSectionTool(this, section);
					Dispatcher.PushTool(tool);
				}
			}
			else if (ticket.BestObject is SchSection)
			{
				SchSection section = ticket.BestObject as SchSection;
				View.SetToolCursor("MoveSectionCursor", CadFramework.Rm.GetString("SchSelectTool_MovePart"));
				if (!onlyShowCursor)
				{
					AddSectionTool tool = new AddSectionTool(this, section);
					Dispatcher.PushTool(tool);
				}
			}
			else if (ticket.BestObject is SchPort || ticket.BestObject is SchShape && ticket.BestObject.Parent != null && ticket.BestObject.Parent is SchPort)
			{
				// && binds tighter than ||, so the branch covers a port or a shape whose parent is
				// a port; for the shape, the as cast gives null and the parent is used instead.
				SchPort port = ticket.BestObject as SchPort;
				if (port == null)
				{
					port = ticket.BestObject.Parent as SchPort;
				}
				View.SetToolCursor("PortCursor", CadFramework.Rm.GetString("SchSelectTool_MovePort"));
				if (!onlyShowCursor)
				{
					// Passing the existing port with its own type and net name makes the tool edit
					// that port instead of creating one.
					SchPortTool ptool = new SchPortTool(this, port, port.PortType, port.NetName);
					Dispatcher.PushTool(ptool);
				}
			}
			else if (ticket.BestObject is SchCircle)
			{
				View.SetToolCursor("CircleCursor", CadFramework.Rm.GetString("SchSelectTool_SelectCircle"));
				if (!onlyShowCursor)
				{
					SchCircleTool ctool = new SchCircleTool(this, ticket.BestObject as SchCircle, false);
					Dispatcher.PushTool(ctool);
				}
			}
			else if (ticket.BestObject is SchRect)
			{
				// The out code says which side or corner of the rectangle was hit; sides and
				// corners get different cursors but the same tool, and any other code matches no
				// case.
				switch (ticket.OutCode)
				{
					case OutCode.Right:
					case OutCode.Top:
					case OutCode.Bottom:
					case OutCode.Left:
						View.SetToolCursor("RectEdgeCursor", CadFramework.Rm.GetString("SchSelectTool_AdjustRectSide"));
						if (!onlyShowCursor)
						{
							SchRectTool rtool = new SchRectTool(this, ticket.BestObject as SchRect, ticket.OutCode, false);
							Dispatcher.PushTool(rtool);
						}
						break;
					case OutCode.RightTop:
					case OutCode.RightBottom:
					case OutCode.LeftTop:
					case OutCode.LeftBottom:
						View.SetToolCursor("RectCrnCursor", CadFramework.Rm.GetString("SchSelectTool_AdjustRectCorner"));
						if (!onlyShowCursor)
						{
							SchRectTool rtool = new SchRectTool(this, ticket.BestObject as SchRect, ticket.OutCode, false);
							Dispatcher.PushTool(rtool);
						}
						break;
				}
			}
			else if (ticket.BestObject is SchText)
			{
				// Invisible text gets no cursor and no tool, so it cannot be moved from here.
				if (!(ticket.BestObject as SchText).Invisible)
				{
					View.SetToolCursor("SchTextCursor", CadFramework.Rm.GetString("SchSelectTool_MoveText"));
					SchText text = ticket.BestObject as SchText;
					if (!onlyShowCursor)
					{
						SchTextTool stool = new SchTextTool(this, text, false);
						Dispatcher.PushTool(stool);
					}
				}
			}
			else if (ticket.BestObject is SchArc)
			{
				// The pick code only picks the hint text; the arc tool is pushed for every pick
				// code and receives it to decide what to drag.
				if (ticket.PickCode == PickCode.PickArcSeg)
				{
					View.SetToolCursor("ArcCursor", "Adjust arc radius");
				}
				else if (ticket.PickCode == PickCode.PickArcStart)
				{
					View.SetToolCursor("ArcCursor", "Drag arc point");
				}
				else if (ticket.PickCode == PickCode.PickArcEnd)
				{
					View.SetToolCursor("ArcCursor", "Drag arc point");
				}

				if (!onlyShowCursor)
				{
					SchArcTool atool = new SchArcTool(this, ticket.BestObject as SchArc, fromDrag, ticket.PickCode);
					Dispatcher.PushTool(atool);
				}
			}
			else if (ticket.BestObject is SchPoly)
			{
				// This general polygon cursor is overwritten by the corner or segment cursor
				// below; a body pick without a drag keeps it and pushes nothing.
				View.SetToolCursor("PolyCursor", CadFramework.Rm.GetString("PartWiz2SymPage_SelectPolygon"));
				SchPoly poly = ticket.BestObject as SchPoly;
				if (ticket.PickCode == PickCode.PickCorner)
				{
					View.SetToolCursor("MoveTrackCornerCursor", CadFramework.Rm.GetString("Sch_MovePolygonCorner"));
					if (!onlyShowCursor)
					{
						SchMovePolyCornerTool ptool = new SchMovePolyCornerTool(this, poly, ticket.BestCorner, fromDrag);
						Dispatcher.PushTool(ptool);
					}
				}
				else if (ticket.PickCode == PickCode.PickSeg || ticket.PickCode == PickCode.PickReverse)
				{
					View.SetToolCursor("InsertTrackCornerCursor", CadFramework.Rm.GetString("Sch_InsertPolygonCorner"));
					if (!onlyShowCursor)
					{
						SchInsertPolyCornerTool ptool = new SchInsertPolyCornerTool(this, poly, ticket, fromDrag);
						Dispatcher.PushTool(ptool);
					}
				}
				else if (ticket.PickCode == PickCode.PickObject)
				{
					// The polygon body moves only on a drag, so a plain click on it starts no
					// tool.
					if (fromDrag)
					{
						View.SetToolCursor("PolyCursor", CadFramework.Rm.GetString("Sch_MovePolygon"));
						if (!onlyShowCursor)
						{
							SchPolyTool ptool = new SchPolyTool(this, poly, true);
							Dispatcher.PushTool(ptool);
						}
					}
				}
			}
		}

		/// <summary>
		/// Flips every selected symbol inside one undo frame, rerouting the wires of each one. If
		/// any wire solution is invalid, the whole frame is cancelled, so all the flips are undone
		/// together. It returns true in every case, and its callers ignore the result.
		/// </summary>
		private bool FlipContextMenuSymbols(bool flipHorz)
		{
			// The symbols are gathered before the selection is cleared on the next step, which
			// would otherwise leave nothing to flip.
			List<DbBase> symbols = Controller.SelectionList.FindAll(obj => obj is SchSymbol);

			bool allSucceeded = true;

			// Start undo frame.
			Controller.ClearDraggingAndSelected();
			
			// Opened before the first flip so every symbol and wire change lands in the same
			// frame.
			Controller.OpenUndoFrame("Flip sections " + (flipHorz ? "horizontal" : "vertical"));

			foreach (DbBase obj in symbols)
			{
				SchSymbol symbol = obj as SchSymbol;
				if (symbol == null) throw new Exception("Expecting valid section.");

				symbol.Flip(flipHorz, View.GridSize);

				// Move any wires connected to the flipped symbol.
				SchMoveUtil mover = new SchMoveUtil(Controller.Schematic.ActivePage, symbol);
				// Connected wires are mirrored about the symbol's bounds center and then
				// autorouted. WaitOnAutoWire blocks so that validity is checked against the
				// finished routing.
				mover.FlipWires(symbol.WorldBounds.Center, flipHorz);
				mover.AutoWire();
				mover.WaitOnAutoWire();
				// &= keeps the result false once any symbol fails, even if later ones succeed.
				allSucceeded &= mover.IsWireSolutionValid();
				mover.FinalizeWiring();
			}

			// End undo frame.
			if (allSucceeded)
			{
				CadFramework.CurrentController.CloseUndoFrame(true);
			}
			else
			{
				MessageBox.Show(CadFramework.Rm.GetString("SchSectionFlipFailed"));
				// Cancelling rolls back every flip in the frame, not just the one that failed.
				CadFramework.CurrentController.CancelFrame(true);
			}

			return true;
		}

		// Select tool feedback.
		public PickTicket Pick(Pnt loc, DbBase objToIgnore = null)
		{
			int gridSize = DbBase.SchToUnit(0.45);

			// The pick range of 0.45 schematic units is converted to internal units; the ticket
			// keeps the point and range for each object's own hit test.
			int pickRange = DbBase.SchToUnit(0.45);
			PickTicket ticket = new PickTicket(loc, pickRange);
			ticket.ObjectToIgnore = objToIgnore;

			List<QtObject<ICadObject>> candidates = new List<QtObject<ICadObject>>();

			// The search square is twice the pick range on a side, 0.9 schematic units here, so
			// anything within range of the point is gathered.
			Rct rect = new Rct(loc, pickRange * 2, pickRange * 2);
			CadFramework.CurrentController.SpatialMap.Gather(rect, candidates);
			foreach (var candidate in candidates)
			{
				// Each candidate tests itself against the ticket, and the ticket keeps the best
				// hit across all calls.
				DbBase obj = candidate.Item as DbBase;
				obj.Pick(ticket);
			}

			// A shape inside a section is promoted to the section, so hover, select and drag act
			// on the whole part.
			if (ticket.BestObject != null && ticket.BestObject is SchShape && ticket.BestObject.Parent is SchSection)
			{
				ticket.BestObject = ticket.BestObject.Parent;
			}

			return ticket;
		}
		/// <summary>
		/// Does the same hover work as MouseMove for a point passed in as an object. stateInfo must
		/// be a Pnt. _pickMutex is set to 1 atomically for the duration of the work and reset to 0
		/// after, so other code can read whether a pick is in progress.
		/// </summary>
		private void PickWorker(object stateInfo)
		{
			Interlocked.Exchange(ref _pickMutex, 1);

			Pnt pt = stateInfo as Pnt;

			PickTicket ticket = Pick(pt);

			Controller.SetHoveredObject(ticket.BestObject);

			if (ticket.BestObject == null)
			{
				View.SetToolCursor("", "");
			}
			else
			{
				DecideClickTool(ticket, false, onlyShowCursor: true);
			}
			Interlocked.Exchange(ref _pickMutex, 0);
		}

		// Handle messages.
        public bool HandleMessage(CadMsg msg)
        {
            // Returns true for each name it handles; unknown names, and cases that break out,
            // reach the final return false.
            switch (msg.Message)
            {
                case "KeyDown":
                    // Backspace is re-sent as Delete; every other key breaks out unhandled.
                    KeyEventArgs args = msg.Extra as KeyEventArgs;
                    if (args.Key == Key.Back)
                    {
                        CadFramework.Mapper.SendMessage("Delete", null);
                        return true;
                    }
                    break;

                case "Left":
                case "Right":
                case "Up":
                case "Down":
                    // Arrow keys move only when something is selected and no undo frame is already
                    // open.
                    if (Controller.SelectionList.Count > 0 && !Controller.IsUndoFrameOpen)
                    {
                        ArrowMoveSelectedTool wtool = new ArrowMoveSelectedTool(this, Controller.SelectionList);
                        Dispatcher.PushTool(wtool);
                        // The same arrow message is sent again now that the new tool is on top, so
                        // this key press already moves the selection.
                        CadFramework.Mapper.SendMessage(msg.Message, msg.Extra);
                        return true;
                    }
                    break;

                case "ContextMenu":
                    {
                        WpfPopupMenu pmenu = new WpfPopupMenu("Select Tool");
                        pmenu.AddTextItem("Cancel", CadFramework.Rm.GetString("SchSelectTool_Cancel"), "Esc");

                        // A copy of the selection is made so that removing pins does not touch the
                        // controller's list.
                        _contextMenuObjects = new List<DbBase>();
                        _contextMenuObjects.AddRange(Controller.SelectionList);
                        _contextMenuObjects.RemoveAll(obj => obj is SchPin);

                        // With nothing usable selected, the hovered object is used and selected,
                        // so commands that read SelectionList later, such as rotate, flip, delete
                        // and properties, act on it.
                        if (!_contextMenuObjects.Any() && Controller.HoveredObject != null)
                        {
                            _contextMenuObjects.Add(Controller.HoveredObject);
                            Controller.Select(Controller.HoveredObject);
                        }

                        _contextMenuClickLoc = new Pnt(View.CurrentGriddedLoc);

                        if (_contextMenuObjects.Any())
                        {
                            // Rotate and flip items appear when at least one symbol is among the
                            // menu objects.
                            if (_contextMenuObjects.Any(obj => obj is SchSymbol))
                            {
                                pmenu.AddSeparator();
                                pmenu.AddTextItem("RotSec", CadFramework.Rm.GetString("SchSelectTool_Rotate"));
                                pmenu.AddTextItem("FlipSecHorz", CadFramework.Rm.GetString("SchSelectTool_FlipHorz"));
                                pmenu.AddTextItem("FlipSecVert", CadFramework.Rm.GetString("SchSelectTool_FlipVert"));
                            }

                            // A net label is offered only for a hovered wire whose subnet exists
                            // and has no port.
                            if (Controller.HoveredObject is SchWire)
                            {
                                _contextMenuWire = Controller.HoveredObject as SchWire;
                                SchSubNet subnet = _contextMenuWire.SubNet;
                                if (subnet != null && subnet.Port == null)
                                {
                                    pmenu.AddSeparator();
                                    pmenu.AddTextItem("AddNetNameLabel", CadFramework.Rm.GetString("SchSelectTool_AddNetLabel"));
                                }
                            }

                            // This count reads the full selection rather than the menu objects;
                            // two off-page ports are needed, so one port alone gets no sequencing
                            // item.
                            int nOffPageConnectors = Controller.SelectionList.OfType<SchPort>().Count(port => port.IsOffPage);
                            if (nOffPageConnectors >= 2)
                            {
                                pmenu.AddSeparator();
                                pmenu.AddTextItem("SequencePorts", CadFramework.Rm.GetString("SchSelectTool_SequencePortNames"));
                            }

                            pmenu.AddSeparator();
                            pmenu.AddTextItem("DelObj", CadFramework.Rm.GetString("SchSelectTool_DeleteObj"));
                        }

                        // Properties is left out only when every menu object is a tie. For
                        // example, {tie, tie} hides it, {tie, wire} shows it, and an empty list
                        // shows it for the schematic.
                        if (!_contextMenuObjects.Any() || !_contextMenuObjects.All(x => x is SchTie))
                        {
                            pmenu.AddSeparator();
                            pmenu.AddTextItem("Properties", CadFramework.Rm.GetString("SchSelectTool_Properties"));
                        }

                        // When the cursor is over a pin, the popup is hidden instead of shown.
                        if (Controller.HoveredObject is SchPin)
                        {
                            pmenu.HidePopup(msg.Extra as ContextMenuEventArgs);
                        }
                        else
                        {
                            pmenu.ShowPopup(msg.Extra as ContextMenuEventArgs);
                        }

                        return true;
                    }

                case "GenericGrid":
                    // Lists the Comp objects under a "Components" heading in a modal grid dialog.
                    GenericGridDlg gen = new GenericGridDlg();
                    gen.ShowObjects<Comp>("Components");
                    gen.ShowDialog();
                    return true;

                case "Navigator":
                    NavigateDlg ndlg = new NavigateDlg();
                    return true;

                case "SequencePorts":
                    // The dialog receives the whole selection, ports and other objects alike.
                    SequenceDlg sd = new SequenceDlg();
                    sd.SequencePorts(Controller.SelectionList);
                    return true;

                case "AddNetNameLabel":
                    // Relies on the wire captured when the menu opened; the hover is cleared
                    // first.
                    if (_contextMenuWire != null)
                    {
                        Controller.SetHoveredObject(null);

                        SchSubNet subnet = _contextMenuWire.SubNet;
                        if (subnet != null)
                        {
                            Controller.OpenUndoFrame("Add Net Label");

                            // An unnamed subnet is named from its uid inside the same undo frame;
                            // uid 42 gives "NET_42", and the invariant culture keeps the digits
                            // the same on any locale.
                            if (subnet.Name.Length == 0)
                            {
                                subnet.Name = "NET_" + subnet.Uid.ToString(CultureInfo.InvariantCulture);
                            }

                            SchText stext = new SchText();
                            stext.String = subnet.Name;
                            stext.PointHeight = 12;
                            stext.Location = _contextMenuClickLoc;

                            stext.Justify = TextJust.LowerCenter;
                            // Besides showing the name as text, the label records the subnet name
                            // in a system property.
                            stext[SysPropId.SchTextSubNet] = subnet.Name;

                            SchPage schPage = Controller.Schematic.ActivePage;
                            // Without an active page the label is not added, but the frame is
                            // still closed, keeping any rename.
                            if (schPage != null)
                            {
                                schPage.AddChild(stext);
                            }

                            // One frame holds both the rename and the label, so a single undo
                            // removes both.
                            Controller.CloseUndoFrame(true);
                        }
                    }
                    return true;

                case "RotSec":
                    // The selection is copied before clearing so the loop below still has the
                    // objects.
                    List<DbBase> selected = new List<DbBase>(Controller.SelectionList);
                    Controller.ClearSelection();
                    // The rectangle starts invalidated so the first Union sets its bounds instead
                    // of merging with an empty origin.
                    Rct selBounds = new Rct();
                    selBounds.Invalidate();
                    foreach (DbBase obj in selected)
                    {
                        selBounds.Union(obj.WorldBounds);
                    }

                    // Everything rotates about the left-bottom corner of the combined bounds,
                    // snapped to a 1.0 schematic-unit grid so the pivot lands on grid.
                    Pnt rotCtr = new Pnt(selBounds.Left, selBounds.Bottom);
                    rotCtr.X = Geom.Geom.Snap(rotCtr.X, DbBase.SchToUnit(1.0));
                    rotCtr.Y = Geom.Geom.Snap(rotCtr.Y, DbBase.SchToUnit(1.0));

                    bool successful = true;

                    CadFramework.CurrentController.OpenUndoFrame("Rotate Sections");

                    // Only sections and ports are rotated; other selected objects are ignored.
                    // Each one gets its own tool, which then handles RotateImmed with the shared
                    // pivot.
                    foreach (DbBase obj in selected)
                    {
                        if (obj is SchSection)
                        {
                            Dispatcher.PushTool(new AddSectionTool(this, obj));
                            // The result of every send is and-ed in, so a single failed rotation
                            // marks the whole operation as failed.
                            successful &= CadFramework.Mapper.SendMessage("RotateImmed", rotCtr);
                        }
                        else if (obj is SchPort)
                        {
                            Dispatcher.PushTool(new SchPortTool(this, obj as SchPort, (obj as SchPort).PortType, null));
                            successful &= CadFramework.Mapper.SendMessage("RotateImmed", rotCtr);
                        }
                    }

                    if (successful)
                    {
                        CadFramework.CurrentController.CloseUndoFrame(true);
                    }
                    else
                    {
                        MessageBox.Show(CadFramework.Rm.GetString("SchSectionRotationFailed"));
                        // The frame is checked to still be open before cancelling, since the
                        // pushed tools run in between.
                        if (Controller.IsUndoFrameOpen)
                        {
                            CadFramework.CurrentController.CancelFrame(true);
                        }
                    }

                    return true;

                case "FlipSecHorz":
                    FlipContextMenuSymbols(true);
                    return true;

                case "FlipSecVert":
                    FlipContextMenuSymbols(false);
                    return true;

                case "DelObj":
                    CadFramework.Mapper.SendMessage("Delete", null);
                    return true;

                case "DoubleClick":
                    {
                        // Double-click picks at the current location; empty space is consumed with
                        // no action.
                        PickTicket ticket = Pick(View.CurrentLoc);
                        if (ticket.BestObject == null)
                        {
                            return true;
                        }

                        // A pin stands for its owning part here, so the dialog edits the part.
                        if (ticket.BestObject is SchPin) ticket.BestObject = ticket.BestObject.Parent;
                        // An empty selection gets the schematic added so the dialog always has
                        // something to show.
                        if (Controller.SelectionList.Count == 0) Controller.SelectionList.Add(Controller.Schematic);

                        Controller.SetHoveredObject(ticket.BestObject);
                        Controller.Select(ticket.BestObject);
                        PropForm editDlg = new PropForm(Controller,
                            Controller.SelectionList, true, true);
                        editDlg.ShowPropDialog();
                        // Cancel is sent after the modal dialog returns; when this tool handles
                        // it, it clears dragging and selection and cancels any pan.
                        CadFramework.Mapper.SendMessage("Cancel");

                        return true;
                    }
                case "Properties":
                    {
                        // With nothing selected, Properties edits the schematic itself.
                        if (Controller.SelectionList.Count == 0) Controller.SelectionList.Add(Controller.Schematic);

                        PropForm editDlg = new PropForm(Controller,
                            Controller.SelectionList, true, true);
                        editDlg.ShowPropDialog();

                        return true;
                    }
                // Consumed with no action.
                case "DisplayTimers":
                    return true;

                case "CauseCrash":
                    // Throws on purpose when this message arrives.
                    throw new Exception("Forced crash");

                case "MouseMove":
                    {
                        // Allow entry to drag handler again in case we get a drag but don't start a tool.
                            View.DraggingAllowed = true;
                            
                        // Pick under cursor and show feedback.
                        PickTicket ticket = Pick(View.CurrentLoc);

                        // The hover is updated even for hidden objects, but a hidden object gets
                        // no cursor or hint.
                        Controller.SetHoveredObject(ticket.BestObject);
                        
                        if (ticket.BestObject == null)
                        {
                            View.SetToolCursor("", "");
                        }
                        else
                        {
                            if (!ticket.BestObject.Hidden)
                            {
                                DecideClickTool(ticket, false, true);
                            }
                        }

                        return true;
                    }

                case "Click":
                    // Focus goes to the graphic view so key messages such as arrows and Backspace
                    // reach it after a click.
                    View.GraphicView.Focus();

                    PickTicket ticket2 = Pick(View.CurrentLoc);
                    // Shift appends to the selection and Ctrl toggles; both skip pins, and neither
                    // starts a tool.
                    if (View.ShiftDown)
                    {
                        if (!(ticket2.BestObject is SchPin)) Controller.AppendSelect(ticket2.BestObject);
                    }
                    else if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.Down ||
                             (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.Down)
                    {
                        if (!(ticket2.BestObject is SchPin)) Controller.ToggleSelect(ticket2.BestObject);
                    }
                    else
                    {
                        // A plain click on an object first clears the selection; the cast selects
                        // the CommonController overload of Select for the null argument.
                        // DecideClickTool then pushes the tool for the object.
                        if (ticket2.BestObject != null)
                        {
                            ((CommonController)Controller).Select((DbBase)null);
                            DecideClickTool(ticket2, false);
                        }
                        else
                        {
                            // A plain click on empty space clears both dragging and selection.
                            Controller.ClearDraggingAndSelected();
                        }
                    }

                    return true;

                case "BeginDrag":
                    View.GraphicView.Focus();
                    // The pick uses the drag's start point, not the current cursor, so the object
                    // pressed on is the one dragged.
                    PickTicket ticket3 = Pick(View.DragStartLoc);
                    if (ticket3.BestObject == null)
                    {
                        // A drag that starts on empty space becomes a rubber-band rectangle
                        // selection.
                        SchRectSelectTool rslTool = new SchRectSelectTool(this);
                        Dispatcher.PushTool(rslTool);
                        return true;
                    }

                    // Ctrl-drag only toggles the object's selection and starts no tool.
                    if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.Down ||
                        (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.Down)
                    {
                        Controller.ToggleSelect(ticket3.BestObject);
                    }
                    else
                    {
                        // Dragging an object that is already selected moves the whole selection
                        // with it.
                        if (ticket3.BestObject != null && ticket3.BestObject.Selected)
                        {
                            MoveSelectedTool mtool = new MoveSelectedTool(this, Controller.SelectionList);
                            Dispatcher.PushTool(mtool);
                        }
                        else
                        {
                            if (View.ShiftDown)
                            {
                                Controller.AppendSelect(ticket3.BestObject);
                            }
                            else
                            {
                                // Otherwise the drag goes to the object's own tool with fromDrag
                                // true, such as wire move or polygon move.
                                DecideClickTool(ticket3, true);
                            }
                        }
                    }

                    return true;

                case "Can_SchSelect":
                    return true;

                case "SchSelect":
                    // Cancel is sent twice before the toolbar's select button is checked.
                    CadFramework.Mapper.SendMessage("Cancel");
                    CadFramework.Mapper.SendMessage("Cancel");

                    MainWindow mm = Application.Current.MainWindow as MainWindow;
                    mm.SchTB.SchSelect.IsChecked = true;
                    return true;

                case "Can_PinNC":
                    return true;

                case "PinNC":
                    CadFramework.Mapper.SendMessage("Cancel");
                    CadFramework.Mapper.SetChecked("PinNC", true);
                    // Cancel runs first, then the menu item is checked and the tool is pushed.
                    PinNCTool nctool = new PinNCTool(this);
                    Dispatcher.PushTool(nctool);
                    return true;

                case "Can_NetLabel":
                    return true;

                case "NetLabel":
                    CadFramework.Mapper.SendMessage("Cancel");
                    return true;

                case "ClientTab":
                    Controller.SetHoveredObject(null);

                    // A tab message with no payload adds a page; any payload is left unhandled.
                    if (msg.Extra == null)
                    {
                        CadFramework.Mapper.SendMessage("SchAddPage");
                        return true;
                    }

                    return false;

                case "Can_SchAddPage":
                    return true;

                case "SchAddPage":
                    {
                        CadFramework.Mapper.SendMessage("Cancel");
                        CadFramework.Mapper.SendMessage("Cancel");
                        SchPage currPage = Controller.Schematic.ActivePage;
                        SchPage page = new SchPage();

                        // Takes the first free "Sheet n" name for n from 1 to 999; if "Sheet 1"
                        // and "Sheet 2" exist, the page gets "Sheet 3". If all are taken, no name
                        // is set.
                        int count = 1;
                        while (count < 1000)
                        {
                            string attempt = "Sheet " + count;
                            if (Controller.Schematic.FindPage(attempt) == null)
                            {
                                page.Name = attempt;
                                break;
                            }
                            count++;
                        }

                        // The page format comes from the design's default page size, looked up as
                        // a format code.
                        page[SysPropId.SchPageFormat] = DocFormat.GetDocFormat(
                            DocFormat.FindDocFormatCode((Pnt)Controller.Schematic[SysPropId.DesignDefaultPageSize])).FormatName;
                        // Width and height are read back from the page after its format is set.
                        int width = (int)page[SysPropId.SchPageWidth];
                        int height = (int)page[SysPropId.SchPageHeight];
                        // The view is centered on the page with a radius of half the width; width
                        // 11000 and height 8500 give center (5500, 4250) and radius 5500, using
                        // integer division.
                        page[SysPropId.SchPageViewCenter] = new Pnt(width / 2, height / 2);
                        page[SysPropId.SchPageViewRadius] = width / 2;

                        // The page is added inside an undo frame; pages are refreshed only
                        // afterward, once it is part of the schematic.
                        Controller.OpenUndoFrame("Add schematic page.");
                        Controller.Schematic.AddChild(page);
                        Controller.CloseUndoFrame(true);

                        CadFramework.Mapper.SendMessage("RefreshSchPages");

                        return true;
                    }

                case "AddPart":
                    CadFramework.Mapper.SendMessage("Cancel");
                    // msg.Extra is handed to AddSectionTool as the part to place, and the taxonomy
                    // popup is turned off while the tool runs.
                    Dispatcher.PushTool(new AddSectionTool(this, msg.Extra));
                    CommonController ctrl = (CommonController)CadFramework.CurrentController;
                    CadFramework.Mapper.SendMessage("TaxonomyPopupDisabled", true);

                    return true;

                case "Can_AddPadTool":
                    return true;

                case "AddPadTool":
                    return true;

                case "Can_AddConnTool":
                    return true;

                case "AddConnTool":
                    return true;

                case "Can_AddPolyTool":
                    return true;

                case "AddPolyTool":
                    return true;

                case "Can_SchAddLine":
                    return true;

                case "SchAddLine":
                    CadFramework.Mapper.SendMessage("Cancel");
                    Dispatcher.PushTool(new SchLineTool(this, null, false));
                    return true;

                case "Can_SchAddText":
                    return true;

                case "Can_SchDraw":
                    return true;

                // Each of these queries is answered true.
                case "Can_InputPort":
                case "Can_OutputPort":
                case "Can_IOPort":
                case "Can_ChassisGndPort":
                case "Can_AGndPort":
                case "Can_DGndPort":
                case "Can__VPort":
                case "Can_VccPort":
                case "Can_PartWizard":
                case "Can_PwrButton":
                case "Can_GenericGrid":
                case "Can_Navigator":
                    return true;

                case "SchAddText":
                    {
                        CadFramework.Mapper.SendMessage("Cancel");
                        CadFramework.Mapper.SetChecked("SchAddText", true);
                        SchTextTool ttool = new SchTextTool(this, null, false);
                        // The text tool is pushed only if it could create its new text; otherwise
                        // the command is cancelled.
                        if (ttool.CreateNewText())
                        {
                            Dispatcher.PushTool(ttool);
                        }
                        else
                        {
                            CadFramework.Mapper.SendMessage("Cancel");
                        }
                        return true;
                    }

                case "DGndPort":
                    CadFramework.Mapper.SendMessage("Cancel");
                    CadFramework.Mapper.SetChecked("DGndPort", true);
                    // Ground ports start with no name and need no name dialog.
                    Dispatcher.PushTool(new SchPortTool(this, null, PortType.DGnd, null));
                    return true;

                case "AGndPort":
                    CadFramework.Mapper.SendMessage("Cancel");
                    CadFramework.Mapper.SetChecked("AGndPort", true);
                    Dispatcher.PushTool(new SchPortTool(this, null, PortType.AGnd, null));
                    return true;

                case "ChassisGndPort":
                    CadFramework.Mapper.SendMessage("Cancel");
                    CadFramework.Mapper.SetChecked("ChassisGndPort", true);
                    Dispatcher.PushTool(new SchPortTool(this, null, PortType.EarthGnd, null));
                    return true;

                case "InputPort":
                    {
                        CadFramework.Mapper.SendMessage("Cancel");
                        CadFramework.Mapper.SetChecked("InputPort", true);
                        AskPortName inputPortNameWin = new AskPortName(this);
                        // The handler is attached before the modal ShowDialog, so it runs when the
                        // dialog closes. A queued name starts an off-page input port; an empty
                        // queue switches back to select.
                        inputPortNameWin.Closed += (s, e) =>
                        {
                            if (PortNameList.Count > 0)
                            {
                                Dispatcher.PushTool(new SchPortTool(this, null, PortType.OffPageIn, PortNameList.Dequeue()));
                            }
                            else
                            {
                                CadFramework.Mapper.SetChecked("SchSelect", true);
                            }
                        };

                        inputPortNameWin.Owner = Application.Current.MainWindow as MainWindow;
                        inputPortNameWin.ShowDialog();
                        return true;
                    }

                case "OutputPort":
                    {
                        CadFramework.Mapper.SendMessage("Cancel");
                        CadFramework.Mapper.SetChecked("OutputPort", true);
                        AskPortName outputPortNameWin = new AskPortName(this);
                        outputPortNameWin.Closed += (s, e) =>
                        {
                            if (PortNameList.Count > 0)
                            {
                                Dispatcher.PushTool(new SchPortTool(this, null, PortType.OffPageOut, PortNameList.Dequeue()));
                            }
                            else
                            {
                                CadFramework.Mapper.SetChecked("SchSelect", true);
                            }
                        };

                        outputPortNameWin.Owner = Application.Current.MainWindow as MainWindow;
                        outputPortNameWin.ShowDialog();
                        return true;
                    }

                case "IOPort":
                    {
                        CadFramework.Mapper.SendMessage("Cancel");
                        CadFramework.Mapper.SetChecked("IOPort", true);
                        AskPortName iOPortNameWin = new AskPortName(this);
                        iOPortNameWin.Closed += (s, e) =>
                        {
                            if (PortNameList.Count > 0)
                            {
                                Dispatcher.PushTool(new SchPortTool(this, null, PortType.OffPageBiDi, PortNameList.Dequeue()));
                            }
                            else
                            {
                                CadFramework.Mapper.SetChecked("SchSelect", true);
                            }
                        };

                        iOPortNameWin.Owner = Application.Current.MainWindow as MainWindow;
                        iOPortNameWin.ShowDialog();
                        return true;
                    }

                case "AddVoltagePort":
                    CadFramework.Mapper.SendMessage("Cancel");
                    // The port name is msg.Extra when it is a string, and null otherwise.
                    Dispatcher.PushTool(new SchPortTool(this, null, PortType.Pwr, msg.Extra as string));
                    return true;

                case "VPort":
                    CadFramework.Mapper.SendMessage("Cancel");
                    Dispatcher.PushTool(new SchPortTool(this, null, PortType.Pwr, msg.Extra as string));
                    return true;

                case "SchDraw":
                    {
                        CadFramework.Mapper.SendMessage("Cancel");
                        CadFramework.Mapper.SetChecked("SchDraw", true);
                        return true;
                    }

                case "Cancel":
                    Controller.ClearDraggingAndSelected();
                    View.CancelPan();
                    return true;
            }

            return false;
		}
	}
}
