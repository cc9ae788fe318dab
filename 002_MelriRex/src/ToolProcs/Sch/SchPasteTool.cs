/*
 * Holds a set of hidden copies of the objects to paste, keeps a second, visible set that follows
 * the gridded cursor, and on a click commits that set to the active page under one undo frame
 * before building a fresh set from the objects just pasted. This lets the user paste repeatedly.
 * The constructor registers part prototypes, copies the input, then calls PreparePasteAction and
 * UpdateLocation(true). After that, mouse messages shift the pending set by the cursor delta, with
 * symbols moved through SchMoveUtil, whose validity result sets _badLoc. Paste attaches each wire
 * end to a pin, tie or wire found by spatial picking and merges subnets. Cancel tears the pending
 * set down and pops the tool, and unhandled messages fall through to the select tool.
 */
namespace MelriRex.ToolProcs.Sch
{
	using Framework;
	using Framework.CadObject;
	using Framework.CadObject.Sch;
	using Framework.Undo;
	using Geom;
	using MelriRex.Controllers;
	using MelriRex.View.SchDesignView;
	using MelriRex.Widgets;
	using Router;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Controls;

    #region SchPasteTool class

    public class SchPasteTool : IHandleMessages
    {
		#region Private Fields

		/// <summary>
		/// Supplies the view, the gridded cursor location and the controller, and receives every
		/// message this tool does not handle.
		/// </summary>
		SchSelectTool	_selTool;
		SchController	_doc;

		/// <summary>
		/// Union of the world bounds of the pending set, rebuilt by PreparePasteAction and by
		/// Rotate.
		/// </summary>
		Rct				_bounds;
		/// <summary>
		/// Gridded cursor location at the last shift; UpdateLocation moves the set by the
		/// difference from this point.
		/// </summary>
		Pnt				_lastCursorLoc;

		/// <summary>
		/// Hidden deep copies made once in the constructor; the first PreparePasteAction reads them
		/// and then empties this list, because its guide variable refers to it and is cleared.
		/// </summary>
		List<DbBase>	_origList = new List<DbBase>();
		/// <summary>
		/// Objects currently following the cursor; after Paste they are page children, and the next
		/// PreparePasteAction copies them for the next round.
		/// </summary>
		List<DbBase>	_pasteList;

		/// <summary>
		/// Pasted part name mapped to the prototype the schematic holds for it, filled in the
		/// constructor.
		/// </summary>
		Dictionary<string, SchPart> _protoMap = new Dictionary<string, SchPart>();
		/// <summary>
		/// Subnets touched by AddWire during one Paste, revisited afterwards to clean up dangling
		/// ties.
		/// </summary>
		List<SchSubNet> _subnets = new List<SchSubNet>();

		/// <summary>
		/// Built only when a pending set contains SchSymbol objects; otherwise it stays null or
		/// keeps its previous instance.
		/// </summary>
		SchMoveUtil		_moveUtil;

		/// <summary>
		/// True while the move utility reports an invalid placement; Click and EndDrag refuse to
		/// commit while it is set.
		/// </summary>
		bool			_badLoc;
		/// <summary>
		/// True only if every object carries one of the rotBit class bits; an empty list also gives
		/// true, because All is true on no elements.
		/// </summary>
		bool			_canRotate;

        #endregion

        #region Constructor

        /// <summary>
        /// Expects the current controller to be a SchController whose view is a SchDesignView;
        /// otherwise the casts throw.
        /// </summary>
        public SchPasteTool(List<DbBase> objList)
		{
			_doc = (SchController)CadFramework.CurrentController;
			var view = (SchDesignView)_doc.CurrentView;
			_selTool = view.SelectTool;

			foreach (var obj in objList)
			{
				// For each pasted part, reuses the prototype already registered under its name, or
				// registers the pasted part itself as the prototype.
				if (obj is SchPart)
				{
					var part = obj as SchPart;
					var prototype = _doc.Schematic.FindPrototype(part.Name);
					if (prototype == null)
					{
						_doc.Schematic.AddPrototype(part);
						prototype = part;
					}

					_protoMap[part.Name] = prototype;
				}
			}

			var rotBit = DbClassBits.SchPortBit | DbClassBits.SchSectionBit | DbClassBits.SchTieBit | DbClassBits.SchWireBit | DbClassBits.SchTextBit;
			_canRotate = objList.All(x => (x.ClassBit & rotBit) != 0);

			foreach (DbBase o in objList)
			{
				var newObj = (DbBase)o.DeepCopy();
				newObj.Hidden = true;
				_origList.Add(newObj);
			}

			_pasteList = new List<DbBase>();
			// Order matters: PreparePasteAction fills _pasteList and sets _lastCursorLoc, and only
			// then can UpdateLocation(true) force a move pass with a zero delta, so symbols are
			// mapped and auto-wired at once.
			PreparePasteAction(); //This will initiate _pasteList from _origList
			UpdateLocation(true);
		}
		#endregion

		#region Private methods

		/// <summary>
		/// This function will make creating and manipulating the enw elements a bit easier
		/// </summary>
		void PreparePasteAction(bool pasted=false)
		{
			// Brackets the rebuild in one render batch.
			CadFramework.Mapper.SendMessage("StartRenderQueue");

			// After a Paste, sections still in the old set are on the page, so their parts are
			// marked placed before the set is replaced.
			foreach (var obj in _pasteList) //Clean up the remenants of the previous Paste Action
				if (obj is SchSection)
				{
					var sct = obj as SchSection;
					sct.Part.IsPlaced = true;
				}

			List<DbBase> guide = new List<DbBase>();

			// The first call copies the constructor's copies; later calls copy the objects that
			// were just pasted.
			if (_pasteList.Any())
			{
				guide = _pasteList;
			}
			else
			{
				guide = _origList;
			}

			List<DbBase> oList = new List<DbBase>();
			foreach (var o in guide)
			{
				// Each source is copied here, and graphic objects are copied once more when added
				// to _pasteList; the intermediate copy is only hidden and dropped.
				var newObj = (DbBase)o.DeepCopy();
				newObj.Hidden = true;
				oList.Add(newObj);
			}

			guide.Clear();
			_pasteList.Clear();

			// Invalidate makes the first Union take the first object's bounds.
			_bounds = new Rct();
			_bounds.Invalidate();

			foreach (DbBase oL in oList)
			{
				// Only these class IDs and sections reach the new set; any other ClassId is
				// dropped.
				switch (oL.ClassId)
				{
					case DbClassId.SchRect:
					case DbClassId.SchArc:
					case DbClassId.SchCircle:
					case DbClassId.SchPoly:
					case DbClassId.SchText:
					case DbClassId.SchPort:
					case DbClassId.SchWire:
					case DbClassId.SchTie:
						_bounds.Union(oL.WorldBounds);
						oL.Selected = false;
						oL.Hovered = false;
						oL.Dragging = false;
						oL.Hidden = true;
						var nObj = (DbBase)oL.DeepCopy();
						nObj.Dragging = true;
						nObj.Hidden = false;
						_pasteList.Add(nObj);
						break;
					case DbClassId.SchSection:
						var orgSct = oL as SchSection;
						// Sections are not copied: a new section is instantiated from the part
						// type and given the old location and rotation.
						var sct = _doc.Schematic.InstantiatePartType(orgSct);
						if (pasted && sct.Part.SectionCount == sct.Part.PartType.SymbolSet.SectionCount - 1) //Indicates all sections are placed
							new MelriRex.REST.AnalyticsEndpoint("PartPlaced", sct.Part.PartType.AnalyticsValues);

						sct.Dragging = true;
						sct.Location = orgSct.Location;
						sct.Rotation = orgSct.Rotation;
						sct.Hidden = false;
						_pasteList.Add(sct);
						_bounds.Union(sct.WorldBounds);
						break;
				}
			}

			// Moves the snapped bounds center onto the cursor, using the snap step SchToUnit(1.0).
			// For example, a snapped center of (40,20) and a cursor at (100,60) give a vector of
			// (60,40).
			Pnt moveVector = _bounds.Center;
			moveVector.X = -Geom.Snap(moveVector.X, DbBase.SchToUnit(1.0));
			moveVector.Y = -Geom.Snap(moveVector.Y, DbBase.SchToUnit(1.0));
			moveVector += _selTool.View.CurrentGriddedLoc;

			for (int i = 0; i < _pasteList.Count; i++)
				{
					DbBase obj = _pasteList[i];
					Shift(obj, moveVector);
				}


			// Symbols are handed to SchMoveUtil on the active page, which moves and maps them in
			// UpdateLocation.
			var movingOBJs = new List<DbBase>();
			foreach (var obj in _pasteList)
				if (obj is SchSymbol)
				{
					movingOBJs.Add(obj);
				}

			if (movingOBJs.Count != 0)
			{
				_moveUtil = new Router.SchMoveUtil(_selTool.Controller.Schematic.ActivePage, movingOBJs);
			}

			// Resets the baseline so the next UpdateLocation measures its delta from here.
			_lastCursorLoc = _selTool.View.CurrentGriddedLoc;
			CadFramework.Mapper.SendMessage("EndRenderQueue");
		}

		/// <summary>
		/// This function is to finalize the paste function and set all objects to their end state
		/// </summary>
		void Paste()
		{
			// Every page change below, including wire splits and subnet merges, falls inside this
			// one "Paste" undo frame, closed at the end.
			CadFramework.CurrentController.OpenUndoFrame("Paste");

			_subnets.Clear();
			// Non-wire objects go onto the page first, so the pins, ties and sections of this
			// paste are already page children when the wires are attached.
			foreach (DbBase o in _pasteList)
			{
				if (!(o is SchWire))
				{
					if (o is SchSection)
					{
						var newObj = o as SchSection;
						// Records RemovePart for the part as an undo operation when the section
						// count meets this condition.
						if (newObj.Part.SectionCount == newObj.Part.PartType.SymbolSet.SectionCount - 1) //Indicates all sections are placed
						{ 
							CadFramework.CurrentController.AddUndoOperation<SchPart>(newObj.Part, _selTool.Controller.Schematic.RemovePart, newObj.Part);
						}
					}
					o.Dragging = false;
					_selTool.Controller.Schematic.ActivePage.AddChild(o);
				}
			}
			foreach (DbBase o in _pasteList)
			{
				if (o is SchWire)
				{
					// A false result deletes the wire. AddWire throws only for a single-vertex
					// wire lacking both its pin and its tie; the catch ends the handling of that
					// wire alone.
					try
					{
						if (!AddWire(o as SchWire))
						{
							o.DraggingAndSelected = false;
							o.Delete();
						}
					}
					catch
					{ 
					
					}
				}
			}

			foreach (var sN in _subnets) //As a first pass, check for non-port subnets which have a single tie (which would - by defenition be dangling)
			{
				if (sN != null && sN.Parent != null)
				{
					// Each subnet is rebuilt before its ties are counted, so the counts reflect
					// the page after all wires were added.
					sN.ReconstructSubNet(_selTool.Controller.Schematic.ActivePage); //This is in case of wireClashes where subNets get severed from one another
					if (sN.TieCount == 1)
					{
						var lTie = sN.TieList[0];
						lTie.SetSubNet(null);
						if (!(lTie is SchPin))
						{
							lTie.Remove();
						}
					}
					if (sN.TieCount == 0)
					{
						sN.Remove();
					}
				}
			}
			// Pasted ties that are not pins and ended up with no wires are detached from their
			// subnet and removed.
			foreach (var o in _pasteList)
			{
				if (o is SchTie && !(o is SchPin))
				{
					var oTie = o as SchTie;
					if (oTie.WireCount == 0)
					{
						oTie.SetSubNet(null);
						oTie.Remove();
					}
				}
			}

			CadFramework.CurrentController.CloseUndoFrame();
		}

		/// <summary>
		/// This function adds a wire within the design space, connecting sections appropriately
		/// </summary>
		/// <param name="wire">declared wire object</param>
		bool AddWire(SchWire wire)
		{
			// Returns true only after the wire is on the page with both ends set; on false the
			// wire is left off the page and Paste deletes it.
			DbBase startCond;
			DbBase endCond;
			// A one-vertex wire needs both a pin and a tie at that point; the pin becomes the
			// start and the tie the end.
			if (wire.Count == 1) // A case for single vertex wire objects only; Located directly on top of-and overlapping-Tie and Pin Objects
			{
				var loc = wire.GetCornerLoc(0);
				startCond = PickWireEndObject(loc, DbClassId.SchPin);
				endCond = PickWireEndObject(loc, DbClassId.SchTie);
				if (startCond == null || !(startCond is SchPin) || endCond == null || !(endCond is SchTie))
				{
					throw new Exception("Couldn't find appropriate pin and tie for a zero lenght wire");
				}
			}
			else // wire.Count > 1;
			{
				startCond = PickWireEndObject(wire.GetCornerLoc(0));
				endCond = PickWireEndObject(wire.GetCornerLoc(wire.Count - 1));
			}
			if (startCond == null)
			{
				return false;
			}
			if (endCond == null)
			{
				return false;
			}

			SchTie		 startTie	= null;
			SchTie		 endTie		= null;
			SchSubNet	 startSn	= null;
			SchSubNet	 endSn		= null;

			// When an end lands on another wire, that wire is split at the vertex by a new tie,
			// which joins the hit wire's subnet.
			if (startCond is SchWire && !ReferenceEquals(startCond, wire))
			{
				var sw = startCond as SchWire;
				startSn = sw.SubNet;
				startTie = new SchTie() { Location = wire.GetCornerLoc(0) };
				WireUtil.SplitWire(_selTool.Controller.Schematic.ActivePage, sw, startTie);
				_selTool.Controller.Schematic.ActivePage.AddChild(startTie);
                startTie.SetSubNet(startSn);
            }
			else if (startCond is SchTie)
			{
				startTie = startCond as SchTie;
			}
			else
			{
				return false;
			}

			if (endCond is SchWire && !ReferenceEquals(endCond, wire))
			{
				var sw = endCond as SchWire;
				endSn = sw.SubNet;
				endTie = new SchTie() { Location = wire.GetCornerLoc(wire.Count - 1) };
				WireUtil.SplitWire(_selTool.Controller.Schematic.ActivePage, sw, endTie);
				_selTool.Controller.Schematic.ActivePage.AddChild(endTie);
				endTie.SetSubNet(endSn);
			}
			else if (endCond is SchTie)
			{
				endTie = endCond as SchTie;
			}
			else
			{
				return false;
			}

			// A wire may not join two ports.
			if (startTie.IsPort() && endTie.IsPort())
			{
				return false;
			}

			startSn = startTie.SubNet;
			endSn = endTie.SubNet;

			// Ends already in the same subnet need no new connection, so the wire is refused.
			if (ReferenceEquals(startSn, endSn) && startSn != null)
			{
				return false;
			}

			// Neither end in a subnet gives a new subnet; one gives that subnet; two are merged
			// into the start subnet unless both carry ports.
			SchSubNet subNet;
			if (startSn == null)
			{
				if (endSn == null)
				{
					subNet = new SchSubNet();
					_selTool.Controller.Schematic.ActivePage.AddChild(subNet);
				}
				else
				{
					subNet = endSn;
				}
			}
			else if (endSn == null)
			{
				subNet = startSn;
			}
			else
			{
				if (startSn.Port != null && endSn.Port != null)
				{
					return false;
				}

				// The loop ends only when SetSubNet takes each tie out of endSn's TieList.
				while (endSn.TieCount > 0)
				{
					endSn.TieList[0].SetSubNet(startSn);
				}

				_selTool.Controller.Schematic.ActivePage.RemoveChild(endSn);
				subNet = startSn;
			}

			startTie.SetSubNet(subNet);
			endTie.SetSubNet(subNet);
			if (!_subnets.Contains(subNet))
			{
				_subnets.Add(subNet);
			}


			if (startTie.IsPort())
			{
				subNet.SetPort(startTie.GetPort());
			}
			else if (endTie.IsPort())
			{
				subNet.SetPort(endTie.GetPort());
			}

			// The wire is added only after both end ties and the subnet are settled.
			_selTool.Controller.Schematic.ActivePage.AddChild(wire);
			wire.SetStart(startTie);
			wire.SetEnd(endTie);
			return true;

		}
		
		/// <summary>
		/// This function gets the best possible attachment point for non-single wire objects
		/// </summary>
		/// <param name="loc">Vertex location to search for attachment</param>
		/// <param name="classId">Dbclass bits to search for</param>
        public DbBase PickWireEndObject(Pnt loc, DbClassId classId)
        {
            // Gathers spatial-map entries in a Rct built from loc with width and height
            // 2*outerDiam, and lets each object whose ClassId equals classId exactly pick against
            // a ticket of radius outerDiam, in 0.45 schematic units.
            const Double wireRadius = 0.45;
            Int32 outerDiam = DbBase.SchToUnit(wireRadius);
            var tick = new PickTicket(loc, outerDiam);

            var list = new List<QtObject<ICadObject>>();
            var rect = new Rct(loc, outerDiam * 2, outerDiam * 2);
            CadFramework.CurrentController.SpatialMap.Gather(rect, list);
            foreach (QtObject<ICadObject> item in list)
            {
                var obj = item.Item as DbBase;
                if (obj.ClassId == classId)
                {
                    obj.Pick(tick);
                }
            }

            return tick.BestObject;
        }

		/// <summary>
		/// This function decides between wire and tie attachment for a vertex based on parametric comparison of identified possibilities
		/// </summary>
		public DbBase PickWireEndObject(Pnt loc)
		{
			// A pin counts only when its world location equals loc exactly; a pin near loc is
			// discarded.
			DbBase pin = PickWireEndObject(loc, DbClassId.SchPin);
			DbBase tie = PickWireEndObject(loc, DbClassId.SchTie);
			DbBase wire = PickWireEndObject(loc, DbClassId.SchWire);

			if (pin != null && pin.WorldLocation != loc)
			{
				pin = null;
			}

            const double wireRadius = 0.45;
            int outerDiam = DbBase.SchToUnit(wireRadius);

			PickTicket tempTicket = null;
			DbBase retObj = null;
			if (pin == null)
			{
				retObj = tie;
			}
			else if (tie == null)
			{
				retObj = pin;
			}
			else
			{
				// nDist keeps the tie's distance before the pin picks on the same ticket; the tie
				// wins when nDist is not greater, so equal distances favour the tie.
				tempTicket = new PickTicket(loc, outerDiam);

				tie.Pick(tempTicket);
				int nDist = tempTicket.BestDistance;

				pin.Pick(tempTicket);
				retObj = nDist <= tempTicket.BestDistance ? tie : pin;// shorter distance

			}

			// With no pin or tie, the wire result is returned, which may be null.
			if (retObj == null)
			{
				return wire;
			}

			if (wire == null)
			{
				return retObj;
			}

			// A fresh ticket lets the chosen pin or tie compete with the wire; whichever the
			// ticket ranks best is returned.
			tempTicket = new PickTicket(loc, outerDiam);

			retObj.Pick(tempTicket);
			wire.Pick(tempTicket);

			return tempTicket.BestObject;

		}
        #region _pasteList modifiers

		//This function moves an object by the given offset
        void Shift(DbBase obj, Pnt delta)
        {
            // Location-based objects add delta directly; shape-based objects get a new shape built
            // from the current one, translated and assigned back. Any class ID not listed is left
            // where it is.
            switch (obj.ClassId)
            {
                case DbClassId.SchPort:
                    {
                        var copy = obj as SchPort;
                        copy.Location += delta;
                    }
                    break;
                case DbClassId.SchSection:
                    {
                        var copy = obj as SchSection;
                        copy.Location += delta;
                    }
                    break;
                case DbClassId.SchTie:
                    {
                        var copy = obj as SchTie;
                        copy.Location += delta;
                    }
                    break;
                case DbClassId.SchWire:
                    {
                        var copy = obj as SchWire;
						var copyPoly = new Poly(copy.Corners);
						copyPoly.Translate(delta);
						copy.Corners = copyPoly;
                    }
                    break;
                case DbClassId.SchRect:
                    {
                        var copy = obj as SchRect;
						var copyRct = new Rct(copy.LocalRect);
						copyRct.Translate(delta);
						copy.LocalRect = copyRct;
                    }
                    break;
                case DbClassId.SchCircle:
                    {
                        var copy = obj as SchCircle;
						var copyCircle = new Circle(copy.LocalCircle);
						copyCircle.Translate(delta);
						copy.LocalCircle = copyCircle;
                    }
                    break;
                case DbClassId.SchPoly:
                    {
                        var copy = obj as SchPoly;
						var copyPoly = new Poly(copy.LocalPoly);
						copyPoly.Translate(delta);
						copy.LocalPoly = copyPoly;
                    }
                    break;
                case DbClassId.SchArc:
                    {
                        var copy = obj as SchArc;
                        var copyArc = new Arc(copy.LocalArc);
                        copyArc.Translate(delta);
                        copy.LocalArc = copyArc;
                    }
                    break;
                case DbClassId.SchText:
                    {
                        var copy = obj as SchText;
                        copy.Location += delta;
                    }
                    break;
            }
        }
        #endregion

		/// <summary>
		/// This function wraps up the SchPaste Tool
		/// </summary>
		/// <param name="recordChange">Is the change recorded in the Undo Stack</param>
		void EndTool(bool recordChange)
		{
			// Sections are handled in a second pass because they belong to parts that may need
			// removing.
			foreach (DbBase o in _pasteList)
			{
				if (!(o is SchSection))
				{
					o.Delete();
				}
			}
			foreach (DbBase o in _pasteList)
			{
				if (o is SchSection)
				{
					var	schSection = o as SchSection;
                    // Returns each section to its symbol set, removes the part once none of its
                    // sections is in use, and hides the section.
                    schSection.ReturnToSymbolSet(false);
					SchPart schPart = schSection.Part;
					if (!schPart.AnySectionUsed())
					{
						_doc.Schematic.RemovePart(schPart);
					}
					schSection.Hidden = true;
				}
			}

			// Restores the select cursor and pops this tool off the dispatcher.
			_selTool.View.SetToolCursor("", CadFramework.Rm.GetString("SchSelect"));
			Dispatcher.PopTool();
		}
		#endregion

		#region IHandleMessages Members
		/// <summary>
		/// This function handles actions local to the Paste tool
		/// </summary>
		/// <param name="msg">declared CAD message</param>
		public bool HandleMessage(CadMsg msg)
		{
			// Returns true when the message is handled here; anything unmatched is passed to the
			// select tool's handler.
			switch (msg.Message)
			{
				#region Cancel
				case "Cancel":
					EndTool(false);
					return true;
				#endregion
				#region Auto Wire Complete
				case "AutoWireComplete":
					// The move utility's auto-wire result decides both the cursor and _badLoc;
					// this is the only place that clears _badLoc.
					if (!_moveUtil.IsWireSolutionValid())
					{
						_selTool.View.SetToolCursor("MoveSectionErrCursor", CadFramework.Rm.GetString("SchPasteTool_PartCannotBePlacedHere"));
						_moveUtil.MapUnselected();
						_badLoc = true;
					}
					else
					{
						_selTool.View.SetToolCursor("MoveSectionCursor", CadFramework.Rm.GetString("SchPasteTool_MovePart"));
						_badLoc = false;
					}
					return true;
				#endregion
				#region Context Menu Call
				case "ContextMenu":
					var popup = new WpfPopupMenu(CadFramework.Rm.GetString("SchSelect"));
					popup.AddTextItem("Cancel", CadFramework.Rm.GetString("SchSelectTool_Cancel"), "Esc");
					popup.AddSeparator();
					if (_canRotate)
					{
						popup.AddTextItem("Rotate", CadFramework.Rm.GetString("SchSelectTool_Rotate"), "R");
					}
					popup.ShowPopup(msg.Extra as ContextMenuEventArgs);
					return true;
				#endregion
				#region Location Change Actions
				case "Drag":
				case "MouseMove":
				    // Shifting happens inside one render batch so the whole set redraws once.
				    CadFramework.Mapper.SendMessage("StartRenderQueue");
					UpdateLocation(false);
				    CadFramework.Mapper.SendMessage("EndRenderQueue");
				    return true;
				case "BeginDrag":
					return true;
				case "EndDrag":
				case "Click":
					// At a bad location, an error is shown and the pending set stays under the
					// cursor.
					if (_badLoc)
					{
						CadFramework.ErrorMessage(CadFramework.Rm.GetString("SchPasteTool_PartCannotBePlacedHere"));
					}
					else
					{
						CadFramework.Mapper.SendMessage("StartRenderQueue");
						// If any section is in the set, the cursor and _badLoc are put into the
						// blocked state before committing, so the next placement waits for
						// AutoWireComplete.
						foreach (DbBase o in _pasteList)
						{
							if (o is SchSection)
							{
								_selTool.View.SetToolCursor("MoveSectionErrCursor", CadFramework.Rm.GetString("SchPasteTool_PartCannotBePlacedHere"));
								_moveUtil.MapUnselected();
								_badLoc = true;
							}
						}
						Paste();
						CadFramework.Mapper.SendMessage("EndRenderQueue");
						// Builds the next pending set from the objects just pasted, centered on
						// the cursor.
						PreparePasteAction(true);
					}
					return true;
				#endregion
				#region Key Press actions
				case "KeyDown":
					// Only r and R are consumed; the Rotate message goes through the mapper and is
					// handled in the Rotate case. Other keys return false.
					switch (msg.ControlValue)
					{
						case "r":
						case "R":
							if (_canRotate)
							{
								CadFramework.Mapper.SendMessage("Rotate");
							}
							return true;
					}
					return false;
				#endregion
				#region Rotation Change Call
				case "Rotate":
					_bounds = new Rct();
					_bounds.Invalidate();
					foreach (DbBase o in _pasteList)
					{
						_bounds.Union(o.WorldBounds);
					}

					// The pivot is the gridded cursor snapped with step SchToUnit(1.0); each
					// object is moved down by the pivot, turned 90 degrees and moved back up.
					Pnt pivot = _selTool.View.CurrentGriddedLoc;
					pivot.X = Geom.Snap(pivot.X, DbBase.SchToUnit(1.0));
					pivot.Y = Geom.Snap(pivot.Y, DbBase.SchToUnit(1.0));

					#region Rotation about GriddedLoc
					foreach (DbBase o in _pasteList)
					{
						switch (o.ClassId)
						{
							case DbClassId.SchPort:
								{
									SchPort port = o as SchPort;
									port.Location -= pivot; // DOWN
									// Rotation stays below 360; for example, 270 plus 90 gives
									// 360, which wraps to 0.
									port.Rotation += 90.0; // Rotate 90 deg
									if (port.Rotation >= 360.0)
									{
										port.Rotation -= 360.0;
									}
									port.Location.Rotate(90.0); // DUPLICATE ROTATION
									port.Location += _selTool.View.CurrentGriddedLoc; // UP
								}
								continue;
							case DbClassId.SchSection:
								{
									SchSection section = o as SchSection;
									section.Location -= pivot; // DOWN
									section.Rotation += 90.0; // Rotate 90 deg
									if (section.Rotation >= 360.0)
									{
										section.Rotation -= 360.0;
									}
									section.Location.Rotate(90.0); // DUPLICATE ROTATION
									section.Location += _selTool.View.CurrentGriddedLoc; // UP
								}
								continue;
							case DbClassId.SchWire:
								{
									// All wire corners turn together, so the wire keeps its shape
									// around the pivot.
									SchWire wire = o as SchWire;
									Poly poly = new Poly(wire.Corners);
									poly.Translate(-pivot); // DOWN
									poly.Rotate(90.0);
									poly.Translate(_selTool.View.CurrentGriddedLoc); // UP

									wire.Corners = poly;
								}
								continue;
							case DbClassId.SchTie:
								{
									SchTie tie = o as SchTie;
									Pnt tieLoc = new Pnt(tie.Location);
									tieLoc.Translate(-pivot); // DOWN
									tieLoc.Rotate(90.0);
									tieLoc.Translate(_selTool.View.CurrentGriddedLoc); // UP
									tie.Location = new Pnt(tieLoc);
								}
								continue;
							// Text turns both its anchor point and its own rotation, with the same
							// wrap at 360.
							case DbClassId.SchText:
								{
									SchText text = o as SchText;
									Pnt textLoc = new Pnt(text.Location);
									textLoc.Translate(-pivot); // DOWN
									textLoc.Rotate(90.0);
									text.Rotation += 90.0;
									if (text.Rotation >= 360.0)
									{
										text.Rotation -= 360.0;
									}
									textLoc.Translate(_selTool.View.CurrentGriddedLoc); // UP
									text.Location = new Pnt(textLoc);
								}
								continue;
						}
					}
					#endregion

					return true;
					#endregion

				default:
					return _selTool.HandleMessage(msg);
			}
		}

		void UpdateLocation(bool ignoreNotMoved)
		{
			// Delta from the last shift point; for example, last (100,50) and cursor (120,50) give
			// (20,0). ignoreNotMoved forces a pass even when the delta is zero.
			Pnt moveVec = _selTool.View.CurrentGriddedLoc - _lastCursorLoc;

			if (moveVec.X != 0 || moveVec.Y != 0 || ignoreNotMoved)
			{
				if (_moveUtil != null)
				{
					// Symbols are unmapped before moving; on failure the cursor shows the error,
					// _badLoc is set and only the unselected objects are remapped.
					_moveUtil.Unmap();
					if (!_moveUtil.Move(moveVec))
					{
						_selTool.View.SetToolCursor("MoveSectionErrCursor", CadFramework.Rm.GetString("SchPasteTool_PartCannotBePlacedHere"));
						_badLoc = true;
						_moveUtil.MapUnselected();
					}
					else
					{
						_moveUtil.Map();
						_moveUtil.AutoWire();
					}
				}

				foreach (DbBase o in _pasteList)
				{
					// SchSymbol objects are skipped here because _moveUtil already moved them.
					if (!(o is SchSymbol))
					{
						Shift(o, moveVec);
					}
				}
				// The baseline advances even when the move failed, so the next delta starts from
				// the current cursor.
				_lastCursorLoc = _selTool.View.CurrentGriddedLoc;
			}
		}
		#endregion
	}
    #endregion
}
