/*
 * Implements delete, cut, copy and paste for the CAD editors through static methods that share two
 * temporary fields. Copy walks the current controller's selection and builds copies of each
 * supported object into _copyList. Meanwhile _oldToNewObjMap records each original's copy, so a
 * net, tie or pad reached from several objects is built once. Tracks are copied in a second pass,
 * once their endpoints exist, and the list then replaces the framework clipboard. GetPasteList
 * rebuilds fresh copies from the clipboard in the same two-pass order, but only when the current
 * editor kind matches the one recorded at copy time. Delete runs inside an undo frame and refuses
 * components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Framework.CadObject;
using MelriRex;

namespace MelriRex.Controllers
{
	public static class EditCommands
	{
		/// <summary>
		/// Maps each source object to its copy for the current copy or paste run. Later steps (a
		/// pad's net, a track's ends) find their already-built counterparts here. It is null
		/// outside PerformCopy and GetPasteList, and the helpers below index it directly.
		/// </summary>
		static Dictionary<DbBase, DbBase> _oldToNewObjMap;
		/// <summary>
		/// Every copy made in the current run, in creation order. It becomes the clipboard contents
		/// after a copy, or is appended to the caller's list after a paste.
		/// </summary>
		static List<DbBase> _copyList;

		/// <summary>
		/// Query the CurrentController to see if the clipboard has
		/// anything to paste. Controlls whether the "Paste" menu
		/// commands are enabled.
		/// </summary>
		public static bool CanPaste
		{
			get
			{
				// A null or unrecognized controller yields Unknown from CurrentClipboardTarget, so
				// paste is enabled only when the clipboard is non-empty and the editor kind equals
				// the one recorded by the last copy.
				CommonController doc = Framework.CadFramework.CurrentController as CommonController;
				return Framework.CadFramework.ClipboardList.Count > 0 
					&&  CurrentClipboardTarget(doc) == clipboardEditor;
			}
		}


		/// <summary>
		/// Delete all items in the selection list, or
		/// in hovered object if the selection list empty.
		/// </summary>
		public static void PerformDelete()
		{
			// Ensures the "components must be deleted" message appears at most once per delete,
			// however many component items are selected.
			bool componentHint = false;
			// The undo frame is opened before anything changes; the refused-component path cancels
			// it, and every other path closes it at the end.
			Framework.CadFramework.CurrentController.OpenUndoFrame("Delete");
			DbDesign design = Framework.CadFramework.CurrentDesign.Design as DbDesign;
			CommonController doc = Framework.CadFramework.CurrentController as CommonController;

			// With an empty selection, only the hovered object is considered; with nothing
			// hovered, the frame is opened and closed with no change.
			if (doc.SelectionList.Count == 0)
			{
				if (doc.HoveredObject != null)
				{
					DbBase dbo = doc.HoveredObject;
					doc.SetHoveredObject(null);
					// Outside the part editor, a hovered non-text child of a schematic symbol is
					// promoted to the whole symbol. In a PCB editor, a pad of a component is
					// promoted to that component, which the next check then refuses.
					if (!(dbo is Framework.CadObject.Sch.SchText) && dbo.Parent != null && dbo.Parent is Framework.CadObject.Sch.SchSymbol && !(doc is PartEditorController))
					{
						dbo = dbo.Parent;
					}
					else if (dbo is Pad && doc is PcbController && dbo.Parent != null && dbo.Parent is Comp)
					{
						// delete its component
						dbo = dbo.Parent;
					}

					// Components, and any object whose parent is a component, are not deleted
					// here: the message is shown, the undo frame is cancelled without committing,
					// and the method returns.
					if (dbo is Comp || (dbo.Parent != null && dbo.Parent is Comp))
					{
						new CadMessageBox(Framework.CadFramework.Rm.GetString("EditCommands_DeleteComponent"),
							Framework.CadFramework.Rm.GetString("EditCommands_ComponentsMustBeDeleted"));
						Framework.CadFramework.CurrentController.CancelFrame(false);
						return;
					}

					doc.SetHoveredObject(null);
					DbUtil.DeleteObject(design, dbo);

					// In the part editor, removing a pin keeps the controller's PinCount and
					// PinNumbers set in step with the pins left.
					if (dbo is Framework.CadObject.Sch.SchPin && doc is PartEditorController)
					{
						doc.PinCount--;
						doc.PinNumbers.Remove((dbo as Framework.CadObject.Sch.SchPin).PinNum);
					}
				}
			}
			else
			{
				doc.SetHoveredObject(null);
				// The selection is copied because ClearSelection empties it before the loop runs.
				List<DbBase> copyOfsel = new List<DbBase>();
				copyOfsel.AddRange(doc.SelectionList);
				doc.ClearSelection();
				// Tracks objects already deleted or covered by a deleted parent. For example, with
				// two pins of one symbol selected, the first pin deletes the symbol and marks both
				// pins and the symbol, so the second pin is skipped.
				HashSet<DbBase> alreadyDeleted = new HashSet<DbBase>();
				foreach (DbBase dbo in copyOfsel)
				{
					if (alreadyDeleted.Contains(dbo))
						continue;
					if (!(dbo is Framework.CadObject.Sch.SchText) && dbo.Parent != null && dbo.Parent is Framework.CadObject.Sch.SchSymbol && !(doc is PartEditorController))
					{
						foreach (DbBase child in dbo.Parent.ChildList)
						{
							alreadyDeleted.Add(child);
						}
						if (!alreadyDeleted.Contains(dbo.Parent))
						{
							alreadyDeleted.Add(dbo.Parent);
							DbUtil.DeleteObject(design, dbo.Parent);
						}
					}
					else if (dbo is Comp || (dbo.Parent != null && dbo.Parent is Comp))
					{
						// Component items in a multi-selection are skipped rather than aborting
						// the whole delete; the rest of the selection is still deleted.
						if (!componentHint)
						{
							new CadMessageBox(Framework.CadFramework.Rm.GetString("EditCommands_DeleteComponent"),
								Framework.CadFramework.Rm.GetString("EditCommands_ComponentsMustBeDeleted"));
							componentHint = true;
						}
					}
					else
					{
						alreadyDeleted.Add(dbo);
						DbUtil.DeleteObject(design, dbo);

						if (dbo is Framework.CadObject.Sch.SchPin && doc is PartEditorController)
						{
							doc.PinCount--;
							doc.PinNumbers.Remove((dbo as Framework.CadObject.Sch.SchPin).PinNum);
						}
					}
				}
			}
			// Commits everything deleted above as one undo step, then sends a synthetic MouseMove
			// message with no data.
			Framework.CadFramework.CurrentController.CloseUndoFrame(true);
			Framework.CadFramework.Mapper.SendMessage("MouseMove", null);
		}

		#region Clipboard Copy

		//Keep track of where a selection was copied from so that we can reject pastes
		//to the wrong editor.  The editor that uses paste should ignore clipboard data
		//recorded with a different editor.
		enum ClipboardTarget
		{
			Sch,
			Pcb,
			Fp,
			Sym,
			Unknown
		};
		/// <summary>
		/// Editor kind recorded by the last PerformCopy and compared by CanPaste and GetPasteList;
		/// it is Unknown until a copy succeeds.
		/// </summary>
		static ClipboardTarget clipboardEditor = ClipboardTarget.Unknown;



		/// <summary>
		/// Null yields null. An object already cloned in this run returns its existing copy;
		/// otherwise a deep copy is marked hidden, recorded in the map and appended to the list.
		/// </summary>
		internal static PcbText ClonePcbText(PcbText orig)
		{
			if (orig == null)
				return null;
			if (_oldToNewObjMap.ContainsKey(orig))
				return (PcbText)_oldToNewObjMap[orig];
			PcbText nt = (PcbText)orig.DeepCopy();
			nt.Hidden = true;
			_oldToNewObjMap[orig] = nt;
			_copyList.Add(nt);
			return nt;
		}

		/// <summary>
		/// Same reuse-or-deep-copy pattern as ClonePcbText, for polygons.
		/// </summary>
		internal static PcbPoly ClonePcbPoly(PcbPoly orig)
		{
			if (orig == null)
				return null;
			if (_oldToNewObjMap.ContainsKey(orig))
				return (PcbPoly)_oldToNewObjMap[orig];
			PcbPoly np = (PcbPoly)orig.DeepCopy();
			np.Hidden = true;
			_oldToNewObjMap[orig] = np;
			_copyList.Add(np);
			return np;
		}


		/// <summary>
		/// Creates an empty hidden net carrying only the name. Ties and pads attach themselves to
		/// it through CloneTie and ClonePad, so it ends up holding only the copied members.
		/// </summary>
		internal static PcbNet CloneNet(PcbNet origNet)
		{
			if (origNet == null)
				return null;
			if (_oldToNewObjMap.ContainsKey(origNet))
				return (PcbNet)_oldToNewObjMap[origNet];
			PcbNet newNet = new PcbNet(null);
			newNet.Hidden = true;
			newNet.Name = origNet.Name;
			_oldToNewObjMap[origNet] = newNet;
			_copyList.Add(newNet);
			return newNet;
		}

		/// <summary>
		/// The map entry is written before the net is cloned. The net is appended to the list
		/// before the tie, which keeps nets ahead of their ties on the clipboard, as PasteTie
		/// needs.
		/// </summary>
		internal static Tie CloneTie(Tie origTie)
		{
			if (origTie == null)
				return null;
			if (_oldToNewObjMap.ContainsKey(origTie))
				return (Tie)_oldToNewObjMap[origTie];
			Tie newTie = new Tie();
			newTie.Hidden = true;
			_oldToNewObjMap[origTie] = newTie;
			PcbNet newNet = CloneNet(origTie.Net);
			newTie.Location = origTie.Location;
			newTie.SetNet(newNet);
			if (newNet != null)
				newNet.AddTie(newTie);
			_copyList.Add(newTie);
			return newTie;
		}

		/// <summary>
		/// Builds a fresh pad and copies the listed fields one by one. As in CloneTie, the net is
		/// cloned and listed before the pad. The actual-name property is copied only when the new
		/// pad has a property set.
		/// </summary>
		internal static Pad ClonePad(Pad origPad)
		{
			if (origPad == null)
				return null;
			if (_oldToNewObjMap.ContainsKey(origPad))
				return (Pad)_oldToNewObjMap[origPad];
			Pad newPad = new Pad();
			newPad.Hidden = true;
			_oldToNewObjMap[origPad] = newPad;
			PcbNet newNet = CloneNet(origPad.Net);
			newPad.SetNet(newNet);
			if (newNet != null)
				newNet.AddTie(newPad);
			_copyList.Add(newPad);

			newPad.Location = origPad.Location;
			newPad.Width = origPad.Width;
			newPad.Height = origPad.Height;
			newPad.Drill = origPad.Drill;
			newPad.IsRound = origPad.IsRound;
			newPad.Rotation = origPad.Rotation;
			newPad.Name = origPad.Name;
			if (newPad.Props != null)
				newPad[SysPropId.PcbPadActualName] = origPad[SysPropId.PcbPadActualName];
			newPad.Layer = origPad.Layer;

			return newPad;
		}

		/// <summary>
		/// Returns null, and copies nothing, when either end is missing or not selected, so a track
		/// is copied only with both endpoints in the selection. The track itself is not recorded in
		/// the map.
		/// </summary>
		internal static Route CloneTrack(Route origTrack)
		{
			if (origTrack == null)
				return null;
			if (_oldToNewObjMap.ContainsKey(origTrack))
				return (Route)_oldToNewObjMap[origTrack];
			if (origTrack.Start == null || origTrack.End == null)
				return null;
			if (!origTrack.Start.Selected || !origTrack.End.Selected)
				return null;
			Route newTrack = new Route();
			newTrack.Hidden = true;
			PcbNet newNet = CloneNet(origTrack.Net);
			// The corners come first, so setting the ends moves the end corners rather than
			// adding new ones.
			for (int i = 0; i < origTrack.Count; i++)
			{
				// Corners are copied before the ends are set; per the comment above, this ordering
				// makes setting the ends move the end corners instead of adding new ones.
				newTrack.AddCorner(new Crn(origTrack.GetCorner(i)));
			}
			// Pad ends go through ClonePad, so a pad already copied in the first pass is reused. A
			// component pad that the first pass skipped is still cloned here, because ClonePad
			// does not check the parent.
			if (origTrack.Start is Pad)
				newTrack.SetStart((Tie)ClonePad(origTrack.Start as Pad));
			else
				newTrack.SetStart(CloneTie(origTrack.Start));
			if (origTrack.End is Pad)
				newTrack.SetEnd((Tie)ClonePad(origTrack.End as Pad));
			else
				newTrack.SetEnd(CloneTie(origTrack.End));
			// Registers the new track with both new endpoints, so the copied ties and pads know
			// the track that joins them.
			newTrack.Start.AddTrack(newTrack);
			newTrack.End.AddTrack(newTrack);
			_copyList.Add(newTrack);
			return newTrack;
		}

		/// <summary>
		/// Like the other schematic helpers below, this deep-copies the object and records and
		/// lists it. It throws if the same object is copied twice in one run. Unlike the PCB
		/// helpers, these copies are not marked hidden.
		/// </summary>
		static void CopyPortToList(Framework.CadObject.Sch.SchPort origPort)
		{
			if (_oldToNewObjMap.ContainsKey(origPort))
				throw new Exception("SchPort already created.");
			Framework.CadObject.Sch.SchPort newPort = (Framework.CadObject.Sch.SchPort)origPort.DeepCopy();
			_oldToNewObjMap[origPort] = newPort;
			_copyList.Add(newPort);
		}

		static void CopySchTieToList(Framework.CadObject.Sch.SchTie origTie)
		{
			if (_oldToNewObjMap.ContainsKey(origTie))
				throw new Exception("SchTie already created.");
			Framework.CadObject.Sch.SchTie newTie = (Framework.CadObject.Sch.SchTie)origTie.DeepCopy();
			_oldToNewObjMap[origTie] = newTie;
			_copyList.Add(newTie);
		}

		static void CopySchPinToList(Framework.CadObject.Sch.SchPin origPin)
		{
			if (_oldToNewObjMap.ContainsKey(origPin))
				throw new Exception("SchPin already created.");
			Framework.CadObject.Sch.SchPin newPin = (Framework.CadObject.Sch.SchPin)origPin.DeepCopy();
			_oldToNewObjMap[origPin] = newPin;
			_copyList.Add(newPin);
		}

		static void CopySchWireToList(Framework.CadObject.Sch.SchWire origWire)
		{
			if (_oldToNewObjMap.ContainsKey(origWire))
				throw new Exception("SchWire already created.");
			Framework.CadObject.Sch.SchWire newWire = (Framework.CadObject.Sch.SchWire)origWire.DeepCopy();
			_oldToNewObjMap[origWire] = newWire;
			_copyList.Add(newWire);
		}

		static void CopySchRectToList(Framework.CadObject.Sch.SchRect origRect)
		{
			if (_oldToNewObjMap.ContainsKey(origRect))
				throw new Exception("SchRect already created.");
			Framework.CadObject.Sch.SchRect newRect = (Framework.CadObject.Sch.SchRect)origRect.DeepCopy();
			_oldToNewObjMap[origRect] = newRect;
			_copyList.Add(newRect);
		}

		static void CopySchArcToList(Framework.CadObject.Sch.SchArc origArc)
		{
			if (_oldToNewObjMap.ContainsKey(origArc))
				throw new Exception("SchArc already created.");
			Framework.CadObject.Sch.SchArc newArc = (Framework.CadObject.Sch.SchArc)origArc.DeepCopy();
			_oldToNewObjMap[origArc] = newArc;
			_copyList.Add(newArc);
		}

		static void CopySchLineToList(Framework.CadObject.Sch.SchLine origLine)
		{
			if (_oldToNewObjMap.ContainsKey(origLine))
				throw new Exception("SchLine already created.");
			Framework.CadObject.Sch.SchLine newLine = (Framework.CadObject.Sch.SchLine)origLine.DeepCopy();
			_oldToNewObjMap[origLine] = newLine;
			_copyList.Add(newLine);
		}

		static void CopySchPolyToList(Framework.CadObject.Sch.SchPoly origPoly)
		{
			if (_oldToNewObjMap.ContainsKey(origPoly))
				throw new Exception("SchPoly already created.");
			Framework.CadObject.Sch.SchPoly newPoly = (Framework.CadObject.Sch.SchPoly)origPoly.DeepCopy();
			_oldToNewObjMap[origPoly] = newPoly;
			_copyList.Add(newPoly);
		}

		static void CopySchCircleToList(Framework.CadObject.Sch.SchCircle origCircle)
		{
			if (_oldToNewObjMap.ContainsKey(origCircle))
				throw new Exception("SchCircle already created.");
			Framework.CadObject.Sch.SchCircle newCircle = (Framework.CadObject.Sch.SchCircle)origCircle.DeepCopy();
			_oldToNewObjMap[origCircle] = newCircle;
			_copyList.Add(newCircle);
		}

		static void CopySchTextToList(Framework.CadObject.Sch.SchText origText)
		{
			if (_oldToNewObjMap.ContainsKey(origText))
				throw new Exception("SchText already created.");
			Framework.CadObject.Sch.SchText newText = (Framework.CadObject.Sch.SchText)origText.DeepCopy();
			// Text owned by a section takes its String from CookedString and its Location from
			// WorldLocation, rather than keeping the values carried over by the deep copy.
			if (origText.Parent is Framework.CadObject.Sch.SchSection)
			{
				newText.String = origText.CookedString;
				newText.Location = origText.WorldLocation;
			}
			_oldToNewObjMap[origText] = newText;
			_copyList.Add(newText);
		}

		/// <summary>
		/// Throws unless the section has an owning symbol set and that set has an owning part.
		/// </summary>
		static void CopySectionToList(Framework.CadObject.Sch.SchSection origSec)
		{
			if (_oldToNewObjMap.ContainsKey(origSec))
				throw new Exception("Creating same section twice.");
			Framework.CadObject.Sch.SchSymbolSet origSymbolSet = origSec.OwningSymbolSet;
			if (origSymbolSet == null)
				throw new Exception("Section has no owning symbol set.");
			Framework.CadObject.Sch.SchPart origPart = origSymbolSet.OwningPart;
			if (origPart == null)
				throw new Exception("Section's symbol set has no owning part.");

			Framework.CadObject.Sch.SchPart newPart = null;
			// The new part is assembled from the original's part type once per run and shared by
			// all its sections. For example, with sections A and B of one part selected, A creates
			// and lists the new part, and B reuses it from the map.
			if (_oldToNewObjMap.ContainsKey(origPart))
			{
				newPart = (Framework.CadObject.Sch.SchPart)_oldToNewObjMap[origPart];
			}
			else
			{
				if (origPart.PartType == null)
					throw new Exception("Part has no part type.");
				newPart = DbDesign.AssemblePart(origPart.PartType);
				newPart.Hidden = true;
				_oldToNewObjMap[origPart] = newPart;
				_copyList.Add(newPart);
			}

			Framework.CadObject.Sch.SchSection newSec = (Framework.CadObject.Sch.SchSection)origSec.DeepCopy();
			// Points the copied section at the new part by name, so it no longer refers to the
			// original part.
			newSec[SysPropId.SchPartNum] = newPart.Name;
			newSec.Hidden = true;
			_oldToNewObjMap[origSec] = newSec;
			_copyList.Add(newSec);
		}

		public static void PerformCut()
		{
			// Copy runs first, so the clipboard is filled while the objects are still in the
			// design; the delete then applies its own rules, so components stay in place.
			PerformCopy();
			PerformDelete();
		}

		public static void PerformCopy()
		{
			CommonController doc = Framework.CadFramework.CurrentController as CommonController;

			// Each copy starts with a fresh map and list, so nothing is shared with an earlier
			// copy or paste.
			_oldToNewObjMap = new Dictionary<DbBase, DbBase>();
			_copyList = new List<DbBase>();
			// The editor kind is recorded before copying. An unrecognized editor throws here,
			// leaving the clipboard unchanged.
			clipboardEditor = CurrentClipboardTarget(doc);
			if (clipboardEditor == ClipboardTarget.Unknown)
			{
				throw new Exception("Unknown clipboard target. Should be added to the clipboard target list.");
			}

			foreach (DbBase dbo in doc.SelectionList)
			{
				// Class ids not listed are ignored. Pads, polygons and texts belonging to a
				// component are skipped, and pour-fill polygons are skipped through continue.
				switch (dbo.ClassId)
				{
					case DbClassId.PcbTie:
						CloneTie(dbo as Tie);
						break;
					case DbClassId.PcbPad:
						Pad pad = dbo as Pad;
						if(pad.Parent == null || !(pad.Parent is Comp))
						{
							ClonePad(pad);
						}
						break;
					case DbClassId.PcbPoly:
						PcbPoly poly = dbo as PcbPoly;
						if (poly.Type == PcbPolyType.PourFill)
							continue;
						if(poly.Parent == null || !(poly.Parent is Comp))
							ClonePcbPoly(poly);
						break;
					case DbClassId.PcbText:
						PcbText pct = dbo as PcbText;
						if (pct.Parent == null || !(pct.Parent is Comp))
							ClonePcbText(pct);
						break;

					case DbClassId.SchPort:
						CopyPortToList(dbo as Framework.CadObject.Sch.SchPort);
						break;
					case DbClassId.SchSection:
						CopySectionToList(dbo as Framework.CadObject.Sch.SchSection);
						break;
					case DbClassId.SchTie:
						CopySchTieToList(dbo as Framework.CadObject.Sch.SchTie);
						break;
					case DbClassId.SchPin:
						CopySchPinToList(dbo as Framework.CadObject.Sch.SchPin);
						break;
					case DbClassId.SchWire:
						CopySchWireToList(dbo as Framework.CadObject.Sch.SchWire);
						break;
					case DbClassId.SchRect:
						CopySchRectToList(dbo as Framework.CadObject.Sch.SchRect);
						break;
					case DbClassId.SchArc:
						CopySchArcToList(dbo as Framework.CadObject.Sch.SchArc);
						break;
					case DbClassId.SchCircle:
						CopySchCircleToList(dbo as Framework.CadObject.Sch.SchCircle);
						break;
					case DbClassId.SchLine:
						CopySchLineToList(dbo as Framework.CadObject.Sch.SchLine);
						break;
					case DbClassId.SchPoly:
						CopySchPolyToList(dbo as Framework.CadObject.Sch.SchPoly);
						break;
					case DbClassId.SchText:
						CopySchTextToList(dbo as Framework.CadObject.Sch.SchText);
						break;

					// Tracks are copied from the selection in a second pass below, and only when
					// both ends are selected.
					case DbClassId.PcbRoute:
						//Skip tracks until after all pads are copied.
						break;
				}
			}

			//Copy tracks after all the pads and ties
			foreach (DbBase dbo in doc.SelectionList)
			{
				if (dbo is Route)
					CloneTrack(dbo as Route);
			}

			// The clipboard is replaced only after both passes succeed. The shared fields are then
			// reset to null until the next run.
			Framework.CadFramework.ClearClipboard();
			Framework.CadFramework.ClipboardList.AddRange(_copyList);
			_oldToNewObjMap.Clear();
			_oldToNewObjMap = null;
			_copyList.Clear();
			_copyList = null;
		}

		#endregion


		#region Paste

		/// <summary>
		/// Collects pad names from the part wizard's footprint or the PCB board, plus pads already
		/// built in this paste run, then steps the name until it is unused. With neither workspace
		/// available, the clipboard name is kept.
		/// </summary>
		internal static string MakeUniquePadName(Pad cbPad)
		{
			IEnumerable<Pad> workspaceItems = null;
			if (Framework.CadFramework.PartWiz is PartWiz.PartWiz2)
			{
				workspaceItems = (Framework.CadFramework.PartWiz as PartWiz.PartWiz2).Fp.Pads;
			}
			else if (Framework.CadFramework.CurrentController is PcbController)
			{
				workspaceItems = (Framework.CadFramework.CurrentController as PcbController).PcbBoard.Pads;
			}
			if (workspaceItems == null)
				return cbPad.Name;
			HashSet<string> nameSet = new HashSet<string>();
			foreach (Pad existing in workspaceItems)
			{
				nameSet.Add(existing.Name);
			}
			foreach (DbBase dbo in _copyList)
			{
				if (dbo is Pad)
					nameSet.Add((dbo as Pad).Name);
			}
			string name = cbPad.Name;
			while (nameSet.Contains(name))
			{
				name = MakeUniqueName(cbPad.Parent, name);
			}
			return name;
		}

		//For Pads, Tracks, and Texts
		internal static string MakeUniqueName(DbBase parent, string name)
		{
			// The do-while always steps the name at least once, then keeps stepping while the
			// parent already has a child of that name; a null parent means exactly one step.
			do
			{
				name = Framework.StringUtils.StepName(name);
			} while (parent != null && parent.FindChild(name) != null);
			return name;
		}


		public static void PasteNet(PcbNet cbNet)
		{
			// Nets come first on the clipboard, because the copy helpers list them ahead of their
			// ties and pads. PasteTie and PastePad rely on this order when they look up a net in
			// the map.
			if (_oldToNewObjMap.ContainsKey(cbNet))
				throw new Exception("Net already created.");
			PcbNet newNet = new PcbNet(null);
			newNet.Hidden = true;
			_oldToNewObjMap[cbNet] = newNet;
			// The name always passes through StepName at least once, even when no other net uses
			// it.
			newNet.Name = MakeUniqueName(cbNet.Parent, cbNet.Name);
			_copyList.Add(newNet);
		}

		public static void PasteTie(Tie cbTie)
		{
			if (_oldToNewObjMap.ContainsKey(cbTie))
				throw new Exception("Tie already created.");
			Tie newTie = new Tie();
			newTie.Hidden = true;
			_oldToNewObjMap[cbTie] = newTie;
			newTie.Location = cbTie.Location;
			if (cbTie.Net != null)
			{
				// A missing map entry throws KeyNotFoundException; it is avoided because nets are
				// pasted before ties, given the clipboard order described above.
				PcbNet newNet = (PcbNet)_oldToNewObjMap[cbTie.Net];
				newTie.SetNet(newNet);
			}
			_copyList.Add(newTie);
		}

		public static void PastePad(Pad cbPad)
		{
			if (_oldToNewObjMap.ContainsKey(cbPad))
				throw new Exception("Pad already created.");
			Pad newPad = new Pad();
			_oldToNewObjMap[cbPad] = newPad;
			newPad.Location = cbPad.Location;
			if (cbPad.Net != null)
			{
				// The net comes from the map, as in PasteTie, so the pad joins the copy of its net
				// made by this paste.
				PcbNet newNet = (PcbNet)_oldToNewObjMap[cbPad.Net];
				newPad.SetNet(newNet);
			}
			newPad.Drill = cbPad.Drill;
			newPad.Width = cbPad.Width;
			newPad.Height = cbPad.Height;
			newPad.Rotation = cbPad.Rotation;
			newPad.IsRound = cbPad.IsRound;
			newPad.Drill = cbPad.Drill;
			newPad.Drill = cbPad.Drill;
			
			// Resolves clashes with both the workspace pads and the pads already pasted in this
			// run.
			newPad.Name = MakeUniquePadName(cbPad);
			if (newPad.Props != null)
				newPad[SysPropId.PcbPadActualName] = cbPad[SysPropId.PcbPadActualName];
			newPad.Layer = cbPad.Layer;
			_copyList.Add(newPad);
		}


		public static void PastePcbText(PcbText cbText)
		{
			if (_oldToNewObjMap.ContainsKey(cbText))
				throw new Exception("PcbText already created.");
			// A plain deep copy; no renaming or map lookup is needed because PCB text references
			// no other copied object.
			PcbText newText = (PcbText)cbText.DeepCopy();
			_oldToNewObjMap[cbText] = newText;
			_copyList.Add(newText);
		}

		public static void PastePcbPoly(PcbPoly cbPoly)
		{
			if (_oldToNewObjMap.ContainsKey(cbPoly))
				throw new Exception("PcbPoly already created.");
			// A plain deep copy, like PastePcbText.
			PcbPoly newPoly = (PcbPoly)cbPoly.DeepCopy();
			_oldToNewObjMap[cbPoly] = newPoly;
			_copyList.Add(newPoly);
		}

		static void PasteSectionToList(Framework.CadObject.Sch.SchSection origSec)
		{
			if (_oldToNewObjMap.ContainsKey(origSec))
				throw new Exception("Creating same section twice.");
			// Unlike CopySectionToList, no part is assembled; the section is deep-copied as it is
			// and hidden.
			Framework.CadObject.Sch.SchSection newSec = (Framework.CadObject.Sch.SchSection)origSec.DeepCopy();
			newSec.Hidden = true;
			_oldToNewObjMap[origSec] = newSec;
			_copyList.Add(newSec);
		}

		public static void GetPasteList(List<DbBase> resultsList)
		{
			CommonController doc = Framework.CadFramework.CurrentController as CommonController;
			// Selection is cleared before any check, so even a rejected paste leaves nothing
			// selected.
			doc.ClearSelection();
			ClipboardTarget target = CurrentClipboardTarget(doc);
			if (target == ClipboardTarget.Unknown)
				throw new Exception("Unknown clipboard target.");

			//Ignore clipboard data recorded with a different editor.
			if (target != clipboardEditor)
				return;

			// A fresh map per paste, and a clipboard left as it is, let the same clipboard be
			// pasted again and again, each time with new objects.
			_oldToNewObjMap = new Dictionary<DbBase, DbBase>();
			_copyList = new List<DbBase>();
			foreach (object obj in Framework.CadFramework.ClipboardList)
			{
				if (obj is DbBase)
				{
					DbBase dbo = obj as DbBase;
					switch (dbo.ClassId)
					{
						// Components are ignored; copy never puts them on the clipboard from the
						// selection.
						case DbClassId.PcbComp:
							break;
						case DbClassId.PcbNet:
							PasteNet(dbo as PcbNet);
							break;
						case DbClassId.PcbTie:
							PasteTie(dbo as Tie);
							break;
						case DbClassId.PcbPad:
							PastePad(dbo as Pad);
							break;
						case DbClassId.PcbPoly:
							PastePcbPoly(dbo as PcbPoly);
							break;
						case DbClassId.PcbText:
							PastePcbText(dbo as PcbText);
							break;

						case DbClassId.SchPort:
							CopyPortToList(dbo as Framework.CadObject.Sch.SchPort);
							break;
						case DbClassId.SchSection:
							PasteSectionToList(dbo as Framework.CadObject.Sch.SchSection);
							break;
						case DbClassId.SchTie:
							CopySchTieToList(dbo as Framework.CadObject.Sch.SchTie);
							break;
						case DbClassId.SchPin:
							CopySchPinToList(dbo as Framework.CadObject.Sch.SchPin);
							break;
						case DbClassId.SchWire:
							CopySchWireToList(dbo as Framework.CadObject.Sch.SchWire);
							break;
						case DbClassId.SchRect:
							CopySchRectToList(dbo as Framework.CadObject.Sch.SchRect);
							break;
						case DbClassId.SchArc:
							CopySchArcToList(dbo as Framework.CadObject.Sch.SchArc);
							break;
						case DbClassId.SchCircle:
							CopySchCircleToList(dbo as Framework.CadObject.Sch.SchCircle);
							break;
						case DbClassId.SchLine:
							CopySchLineToList(dbo as Framework.CadObject.Sch.SchLine);
							break;
						case DbClassId.SchPoly:
							CopySchPolyToList(dbo as Framework.CadObject.Sch.SchPoly);
							break;
						case DbClassId.SchText:
							CopySchTextToList(dbo as Framework.CadObject.Sch.SchText);
							break;

						// Tracks are skipped in the first pass so their end ties and pads exist in
						// the map before the second pass.
						case DbClassId.PcbRoute:
							//Skip tracks until after all pads are copied.
							break;
					}
				}
			}
			//Copy tracks after all the ties
			foreach (object obj in Framework.CadFramework.ClipboardList)
			{
				if (obj is Route)
				{
					Route origTrack = obj as Route;
					Route newTrack = new Route();
					newTrack.Hidden = true;
					for (int i = 0; i < origTrack.Count; i++)
					{
						// Corners are copied before the ends are set, in the same order as
						// CloneTrack.
						newTrack.AddCorner(new Crn(origTrack.GetCorner(i)));
					}
					// Both endpoints must have been pasted in the first pass; the copy side
					// guarantees this by copying a track only together with its ends.
					newTrack.SetStart((Tie)_oldToNewObjMap[origTrack.Start]);
					newTrack.SetEnd((Tie)_oldToNewObjMap[origTrack.End]);
					_copyList.Add(newTrack);
				}
			}
			// The new objects are appended to the caller's list; the caller decides what to do
			// with them, and this method keeps no reference to them.
			resultsList.AddRange(_copyList);
			_oldToNewObjMap.Clear();
			_oldToNewObjMap = null;
			_copyList.Clear();
			_copyList = null;
		}
		#endregion






		/// <summary>
		/// Every editor that uses paste should ignore clipboard data
		/// recorded with a different editor.
		/// </summary>
		/// <param name="doc"></param>
		/// <returns></returns>
		private static ClipboardTarget CurrentClipboardTarget(CommonController doc)
		{
			// Checks run in order: schematic, then PCB, then part editor. In the part editor, the
			// wizard's active controller picks footprint or symbol. Anything else, including a
			// null controller, is Unknown.
			if (doc is SchController)
				return ClipboardTarget.Sch;
			if (doc is PcbController)
				return ClipboardTarget.Pcb;
			if (doc is PartEditorController)
			{
				MelriRex.PartWiz.PartWiz2 wiz = (doc as PartEditorController).Wizard;
				if (wiz.ActiveController == wiz.FpController)
					return ClipboardTarget.Fp;
				if (wiz.ActiveController == wiz.SymbolController)
					return ClipboardTarget.Sym;
			}
			return ClipboardTarget.Unknown;
	    }
	}
}
