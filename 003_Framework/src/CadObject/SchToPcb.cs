using System;
using System.Collections.Generic;
using System.Linq;
using Framework.CadObject.Sch;
using Geom;
using Framework.Undo;

namespace Framework.CadObject
{
   /// <summary>
   /// Copies the schematic into the board layout. Errors found along the way are collected in
   /// ErrorList rather than stopping the copy, and the maps and lists it builds are kept between
   /// calls, so each Sync needs a fresh instance.
   /// </summary>
   public class SchToPcb
   {
      public List<string> ErrorList
      {
         get
         {
            return _errLog;
         }
      }

      private void LogError(string msg)
      {
         _errLog.Add(msg);
      }

      private void UpdateComp(DbDesign design, SchPart part)
      {
         // The caller only comes here when the map holds this Uid, so the cast is expected to find
         // a component.
         Comp comp = _linkedPcbObjMap[part.Uid] as Comp;
         comp.RefDes = part.RefDes;
         // Sync marks every component for deletion first; clearing the flag here keeps this
         // component alive in step 2.
         comp["DELETE"] = null;         // Clear deletion flag

         comp.Selected = part.Selected;
         FixupCompRefDes(comp);
      }

      /// <summary>
      /// Makes sure the component carries exactly one refdes text, renaming the component-level
      /// refdes text to "$%%REFDES" if present.
      /// </summary>
      private void FixupCompRefDes(Comp comp)
      {
         bool found = false;

         foreach (DbBase j in comp.ChildList)
         {
            if (j is PcbText)
            {
               PcbText jt = j as PcbText;

               if (jt.String == "$%%COMPREFDES")
               {
                  jt.String = "$%%REFDES";
                  found = true;
               }
               else if (jt.String == "$%%REFDES")
               {
                  found = true;
               }
            }
         }

         //
         // Is there is a REFDES for the component? If not, then
         // add it in.
         //
         if (found == false)
         {
            PcbText text = new PcbText();
            text.String = "$%%REFDES";
            if (comp.BackSide)
               text.Layer = Layer.SsBot;
            else
               text.Layer = Layer.SsTop;
            text.TextHeight = Geom.Geom.InchToUnit(0.075);
            text.LineWidth = Geom.Geom.InchToUnit(0.008);

            Geom.Rct r = comp.LocalBounds;
            int width = StrokedFont.GetStringWidth(comp.RefDes, text.TextHeight);
            // Centres the new text horizontally over the component and places it 0.01 inch above
            // its top edge.
            Geom.Pnt p = new Geom.Pnt(r.Center.X - width / 2, r.Top + Geom.Geom.InchToUnit(0.01));
            text.Location = p;
            comp.AddChild(text);
         }
      }

      private void AddPartToPCB(DbDesign design, SchPart part)
      {
         Schematic sch = design.Schematic;
         PartType part_type = part.PartType;

         if (part_type == null)
         {
            LogError("No part type found for component '" + part.RefDes + "'.");
            return;
         }

         if (part_type.Footprint == null)
         {
            LogError("No footprint defined for component " + part.RefDes + ".");
            return;
         }

         // The null test above has already returned, so this branch cannot run with the current
         // property read.
         Footprint fpr = part_type.Footprint;
         if (fpr == null)
         {
            LogError("Cannot find footprint for component " + part.RefDes + ".");
            return;
         }

         Comp comp = fpr.CreateComponent(part);
         // Marked as not placed by the user so that AutoPlaceParts will position it.
         comp[SysPropId.CompPlacedByUser] = false;

         comp[SysPropId.SchUid] = part.Uid;
         // Recording the link lets AddSubNetToPCB find this component by schematic Uid when wiring
         // pads.
         _linkedPcbObjMap[part.Uid] = comp;

         // Set selection state
         comp.Selected = part.Selected;

         //
         // Possibly fix the component's REFDES attribute so that
         // it displays the REFDES
         //
         FixupCompRefDes(comp);
         design.PcbBoard.AddChild(comp);
      }

      /// <summary>
      /// Places every component whose CompPlacedByUser is false into free space, first inside a
      /// strip below the board and then anywhere to the right, keeping space_req clear on every
      /// side.
      /// </summary>
      private void AutoPlaceParts(DbDesign design)
      {
         int space_req = Geom.Geom.InchToUnit(0.100);      // Spacing on each side
         PcbPoly bd_outline = design.PcbBoard.BoardOutline;
         Geom.Poly pl = bd_outline.Corners;
         pl = pl.CreateFlattenedCopy();
         Rct bd_outline_bndr = pl.Bounds();

         //
         // Initialize the quad-tree to contain all components that the
         // user has already positioned on the board. We also create
         // a list containing free points where parts can be placed.
         // Initially the list contains a single point: the bottom-left
         // corner of the board
         //
         QuadTree<Comp> qtree = new QuadTree<Comp>();
         // The quad tree covers a strip four board-heights tall directly below the board outline,
         // where automatic placement happens.
         Rct qr = new Rct(
            bd_outline_bndr.Left,
            bd_outline_bndr.Bottom - 4 * bd_outline_bndr.Height,
            bd_outline_bndr.Right,
            bd_outline_bndr.Bottom
            );
         qtree.Init(qr);

         List<Pnt> free_points = new List<Pnt>();
         free_points.Add(new Pnt(bd_outline_bndr.Left , bd_outline_bndr.Bottom));
         foreach (DbBase b in design.PcbBoard.ChildList)
         {
            Comp comp = b as Comp;
            if (comp == null)
               continue;

            bool? b_placed_by_user = (bool?)comp[SysPropId.CompPlacedByUser];
            // A missing flag is not false, so components with no flag are still treated as placed
            // here.
            if (b_placed_by_user == false)
               continue;

            // Only user-placed parts reaching below the board bottom can block the placement
            // strip.
            if (comp.WorldBounds.Bottom >= bd_outline_bndr.Bottom)
               continue;

            Rct comp_bounds = comp.WorldBounds;
            comp_bounds.Expand(space_req);

            // Test if comp is COMPLEITELY outside the board outline
            if (qr.Excludes(comp_bounds))
               continue;

            qtree.AddObject(comp, comp_bounds, -1);

            // Each blocking part adds free points to its right and below it; the 2-unit offset
            // keeps a new part from touching its box.
            if (comp_bounds.Right + 2 <= bd_outline_bndr.Right)
            {
               if (comp_bounds.Top > bd_outline_bndr.Bottom)
                  free_points.Add(new Pnt(comp_bounds.Right + 2, bd_outline_bndr.Bottom));
               else
                  free_points.Add(new Pnt(comp_bounds.Right + 2, comp_bounds.Top));
            }
            free_points.Add(new Pnt(comp_bounds.Left, comp_bounds.Bottom - 2));
         }
         int xbound = bd_outline_bndr.Left;        // Section of board that can be "used up" and discarded
         int yzero = bd_outline_bndr.Bottom;       // as we go along

         foreach (DbBase b in design.PcbBoard.ChildList)
         {
            Comp comp = b as Comp;
            if (comp == null)
            {
               continue;
            }
            bool? b_placed_by_user = (bool?)comp[SysPropId.CompPlacedByUser];
            // Components with no flag are treated as user-placed and are never moved.
            if ((b_placed_by_user == true) || (b_placed_by_user == null))
            {
               continue;
            }
            // comp is an auto placable part

            Rct comp_bounds = comp.WorldBounds;
            comp_bounds.Expand(space_req);

            // Find an available point to locate comp
            bool found = false;
            for (int i = 0; i < free_points.Count; i++)
            {
               Pnt curPnt = free_points[i];

               // First pass keeps the part within xbound and above yzero; with xbound at the
               // board's left edge, a point passes only when the part's width is zero.
               if (curPnt.X + comp_bounds.Width > xbound || curPnt.Y - comp_bounds.Height < yzero)
               {
                  continue;
               }
               Pnt trans = new Pnt(
                  curPnt.X - comp_bounds.Left,
                  curPnt.Y - comp_bounds.Top
                  );
               // comp_bounds is moved to the candidate so its top-left sits on the free point, and
               // moved back if it collides.
               comp_bounds.Translate(trans);      // possibly fit here!!!

               if (qtree.HasCollision(comp_bounds) == false)
               {
                  // Move the component's center coordinate to (x,y)
                  comp.Location.Translate(trans);
                  comp_bounds = comp.WorldBounds;
                  comp_bounds.Expand(space_req);
                  qtree.AddObject(comp, comp_bounds, -1);

                  // Update free_points list with two new free points
                  if (comp_bounds.Right + 2 <= bd_outline_bndr.Right)
                  {
                     // The used free point slides right past the new part, unless that would leave
                     // the board width.
                     free_points[i] = new Pnt(comp_bounds.Right + 2, curPnt.Y);
                  }
                  else
                  {
                     free_points.RemoveAt(i);
                  }

                  free_points.Add(new Pnt(curPnt.X, comp_bounds.Bottom - 2));
                  break;
               }
               else
               {
                  // Translate comp_bounds back to its original position
                  trans.Negate();
                  comp_bounds.Translate(trans);
               };
            }
            // found is never set to true, so this second pass always runs, even after the first
            // pass has placed the part.
            if (found == false)
            {
               for (int i = 0; i < free_points.Count; i++)
               {
                  Pnt curPnt = free_points[i];
                  // Second pass only requires that the part fit within the board's right edge.
                  if (curPnt.X + comp_bounds.Width > bd_outline_bndr.Right)
                  {
                     continue;
                  }
                  Pnt trans = new Pnt(
                     curPnt.X - comp_bounds.Left,
                     curPnt.Y - comp_bounds.Top
                     );
                  comp_bounds.Translate(trans);      // possibly fit here!!!

                  if (qtree.HasCollision(comp_bounds) == false)
                  {
                     // Move the component's center coordinate to (x,y)
                     comp.Location.Translate(trans);
                     comp_bounds = comp.WorldBounds;
                     comp_bounds.Expand(space_req);
                     qtree.AddObject(comp, comp_bounds, -1);

                     // Update free_points list with two new free points
                     if (comp_bounds.Right + 2 <= bd_outline_bndr.Right)
                     {
                        free_points[i] = new Pnt(comp_bounds.Right + 2, curPnt.Y);
                     }
                     else
                     {
                        free_points.RemoveAt(i);
                     }
                     free_points.Add(new Pnt(curPnt.X, comp_bounds.Bottom - 2));
                     break;
                  }
                  else
                  {
                     // Translate comp_bounds back to its original position
                     trans.Negate();
                     comp_bounds.Translate(trans);
                  };
               }
            }
         }
      }

      private void UpdatePCBNet(DbDesign design, SchSubNet subNet)
      {
      }

      /// <summary>
      /// Subnets with a port share one PcbNet per port net name across pages; subnets without a
      /// port each get their own net.
      /// </summary>
      private void AddSubNetToPCB(DbDesign design, SchSubNet subNet)
      {
         PcbNet pcb_net = null;

         if (subNet.Port != null)
         {
            if (_globalNetMap.ContainsKey(subNet.Port.NetName) == false)
            {
               pcb_net = new PcbNet(subNet);
               pcb_net.Name = subNet.Port.NetName;
               _globalNetMap[subNet.Port.NetName] = pcb_net;
               design.PcbBoard.AddChild(pcb_net);
            }
            else
            {
               pcb_net = _globalNetMap[subNet.Port.NetName];
            }
         }
         else
         {
            pcb_net = new PcbNet(subNet);
            pcb_net.Name = subNet.Name;
            design.PcbBoard.AddChild(pcb_net);
         }

         //
         // Connect PCB pads
         //
         foreach (SchTie tie in subNet.TieList)
         {
            SchPart part = tie.Part;
            if (part == null)
            {
               continue;
            }
            Comp comp = null;
            if (_linkedPcbObjMap.ContainsKey(part.Uid))
            {
               comp = _linkedPcbObjMap[part.Uid] as Comp;
            }
            if (comp == null)
            {
               LogError("Unable to map schematic part '" + part.RefDes + "' to a PCB component.");
               continue;
            }

            // Assumes every tie that has a part is a SchPin; any other kind would make schPin null
            // here.
            SchPin schPin = tie as SchPin;
            Pad pad = comp.FindPad(schPin.PinNum);
            if (pad == null)
            {
               LogError("PCB component '" + part.RefDes + "' does not have a pin '" + schPin.PinNum + "'.");
               continue;
            }
            pad.SetNet(pcb_net);
         }
      }

      /// <summary>
      /// Rebuilds the board from the schematic inside one queued change set, so all edits here land
      /// together on EndQueueChanges.
      /// </summary>
      public void Sync(DbDesign design)
      {
         Schematic schematic = design.Schematic;
         Dictionary<PcbPoly, string> polyMap = new Dictionary<PcbPoly, string>();

         DbBase.BeginQueueChanges();

         // Collect all routes and detach them from their pads
         foreach (PcbNet net in design.PcbBoard.ChildList.OfType<PcbNet>())
         {
            foreach (Route route in net.ChildList.OfType<Route>())
            {
               // Routes with no routed segment are dropped; only real traces are kept and
               // reattached in step 4.
               if (route.IsCompletelyUnrouted() == true)
               {
                  continue;
               }
               route.ClearStartEnd();
               _routeList.Add(route);
            }
         }

         // Remove all PcbNets from the PCB
         for (int i = design.PcbBoard.ChildCount - 1; i >= 0; i--)
         {
            if (!(design.PcbBoard.ChildList[i] is PcbNet))
            {
               continue;
            }
            PcbNet pn = design.PcbBoard.ChildList[i] as PcbNet;
            for (int j = pn.ChildCount - 1; j >= 0; j--)
            {
               if (!(pn.ChildList[j] is PcbPoly))
               {
                  continue;
               }
               PcbPoly poly = pn.ChildList[j] as PcbPoly;
               // Copper areas remember their net by name so they can rejoin the rebuilt net of the
               // same name later.
               polyMap[poly] = pn.Name;
               // Need to remove and re-add the poly, otherwise it will stay in geometry BP
               pn.RemoveChild(poly);
            }
            pn.SchematicSubNet = null;
            design.PcbBoard.RemoveChild(pn);
            pn.IsDeletedFromSchematic = true;
         }

         // "Delete" all Pcb Comps
         foreach (Comp pcb_comp in design.PcbBoard.ChildList.OfType<Comp>())
         {
            _pcbCompList.Add(pcb_comp);

            // Prepare the linkedPcbObjMap for step 1
            int uid = ((int?)pcb_comp[SysPropId.SchUid]).GetValueOrDefault();
            // A Uid of 0 means the component was never linked to a schematic part.
            if (uid != 0)
            {
               _linkedPcbObjMap[uid] = pcb_comp;
            }

            for (int i = 0; i < pcb_comp.ChildCount; i++)
            {
               if (!(pcb_comp.ChildList[i] is Pad))
               {
                  continue;
               }
               Pad pad = pcb_comp.ChildList[i] as Pad;
               // Pad net and track links are cleared so step 3 can reassign them from scratch.
               pad.ClearTrackList();
               pad.Net = null;
            }

            // Mark this pcb_comp for deletion
            pcb_comp["DELETE"] = true;
         }

         // Now create a list of all schematic components that are in
         // the pages of the schematic
         // Copy each component from Schematic to Pcb
         Dictionary<SchPart, bool> all_comps = new Dictionary<SchPart, bool>();

         // Collects every part still used by a section on some page; a part on several sections is
         // counted once.
         foreach (SchPage page in schematic.Pages)
         {
            foreach (SchSection ss in page.Sections)
               if (ss.Part != null)
               {
                  SchPart sp = ss.Part;
                  if (!all_comps.ContainsKey(sp))
                     all_comps[sp] = true;
               }
         }

         //
         // Now remove from schematic any components that have been
         // deleted from the pages
         //
         for (int i = schematic.PartList.Count - 1; i >= 0; i--)
         {
            SchPart sp = schematic.PartList[i];
            if (all_comps.ContainsKey(sp))
               continue;

            schematic.RemovePart(sp);
         }

         // Step 1
         // Add any schematic new components, update any existing
         // PcbComp's RefDes, or set the "DELETE" property to true
         // for any PcbComp no longer in the schematic
         // We also create a mapping of SchComps to PcbComps called
         // linkedPcbObjMap
         for (int i = 0; i < schematic.PartList.Count; i++)
         {
            SchPart sp = schematic.PartList[i];

            if (_linkedPcbObjMap.ContainsKey(sp.Uid))
            {
               UpdateComp(design, sp);
            }
            else
            {
               // Create new Pcb comps
               AddPartToPCB(design, sp);
            }
         }

         // Step 2
         // Delete any PcbComp that is no longer in the schematic
         for (int i = 0; i < _pcbCompList.Count; i++)
         {
            Comp pcbComp = _pcbCompList[i];
            if (((bool?)pcbComp["DELETE"]).GetValueOrDefault())
            {
               // Get rid of the PcbComp
               DbUtil.DeleteComp(pcbComp);

               // Set IsDeletedFromSchematic on pcbComp and its children
               foreach (DbBase child in pcbComp.ChildList)
               {
                  child.IsDeletedFromSchematic = true;
               }
               pcbComp.IsDeletedFromSchematic = true;
            }
         }

         //
         // Automatically position all components not placed by the user
         //
         AutoPlaceParts(design);

         //
         // Build a quad tree of the pads so that we can connect things
         // together
         //
         Geom.Rct qr = design.PcbBoard.WorldBounds;
         // Pads may lie outside the board bounds, so the tree covers 1.5 inches beyond them.
         qr.Expand(Geom.Geom.InchToUnit(1.500));
         _qt.Init(qr);
         foreach (Comp comp in design.PcbBoard.ChildList.OfType<Comp>())
         {
            foreach (Pad pad in comp.ChildList.OfType<Pad>())
            {
               _qt.AddObject(pad, pad.WorldBounds,-1);
            }
         }
         foreach (Pad pad in design.PcbBoard.ChildList.OfType<Pad>())
         {
            _qt.AddObject(pad, pad.WorldBounds,-1);
         }

         //
         // Step 3
         // We update all PCB pads to belong to the correct net
         // Update all PcbNet names to match SchSubNet name
         //
         int snindex = 1;
         // snindex counts pages, not subnets, so an unnamed subnet gets "N_<page>_<uid>", unique
         // through its Uid.
         foreach (SchPage page in design.Schematic.ChildList.OfType<SchPage>())
         {
            foreach (SchSubNet subnet in page.ChildList.OfType<SchSubNet>())
            {
               if (subnet.Name.Length == 0)
                  subnet.Name = "N_" + snindex.ToString() + "_" + subnet.Uid.ToString();
               AddSubNetToPCB(design, subnet);
            }
            snindex++;
         }

         // Step 4
         // Connect routes to Pads
         for (int i = 0; i < _routeList.Count; i++)
         {
            Route route = _routeList[i];
            // Searches a 100 by 100 unit box at each end of the route for pads.
            Rct r1 = new Rct(route.GetCornerLoc(0), 100, 100);
            Rct r2 = new Rct(route.GetCornerLoc(route.Count - 1), 100, 100);
            List<QtObject<DbBase>> p1_list = new List<QtObject<DbBase>>();
            List<QtObject<DbBase>> p2_list = new List<QtObject<DbBase>>();
            _qt.Gather(r1, p1_list);
            _qt.Gather(r2, p2_list);

            // Routes with more than 20 candidate pads at either end are left unconnected and will
            // be marked deleted below.
            if ((p1_list.Count > 20) || (p2_list.Count) > 20)
            {
               // It just takes too long to process this route, so skip it and move on
               // to the next one
               continue;
            }

            // Find a pad on the same net so that we can connect the ends together
            // Find two pads in different sets
            bool connected_both_ends = false;
            foreach (QtObject<DbBase> p1 in p1_list)
            {
               Pad pad1 = p1.Item as Pad;

               foreach (QtObject<DbBase> p2 in p2_list)
               {
                  Pad pad2 = p2.Item as Pad;

                  // Attaches the route to the first pad pair found on the same non-null net;
                  // without one the route is flagged as deleted.
                  if ((pad1.Net != null) && (object.ReferenceEquals(pad1.Net, pad2.Net)))
                  {
                     pad1.Net.AddChild(route);
                     route.SetStart(pad1);
                     route.SetEnd(pad2);
                     connected_both_ends = true;
                     break;
                  }
               }
               if (connected_both_ends)
                  break;
            }
            if (connected_both_ends == false)
            {
               route.IsDeletedFromSchematic = true;
            }
         }

         Dictionary<string, PcbNet> pcbNetList = new Dictionary<string, PcbNet>();
         foreach (PcbNet netPtr in design.PcbBoard.ChildList.OfType<PcbNet>())
         {
            // A name repeated across nets keeps only the last net in this map.
            pcbNetList[netPtr.Name] = netPtr;
         }

         // Add "orphaned" polys back into the PCB
         foreach (KeyValuePair<PcbPoly, string> item in polyMap)
         {
            if (pcbNetList.ContainsKey(item.Value))
            {
               // re-add the poly to the net
               PcbNet netPtr = pcbNetList[item.Value];
               netPtr.AddChild(item.Key);
            }
            else
            {
               // We could not find the net so re-add to the PCB
               design.PcbBoard.AddChild(item.Key);
            }
         }

         //
         // Clean up the routes
         //
         foreach (PcbNet net in design.PcbBoard.ChildList.OfType<PcbNet>())
         {
            // Reduces each net's connections to a minimum spanning tree by straight-line distance.
            MST mst = new MST();
            mst.Minimize(net, ReconnType.Euclidian);
         }

         //
         // End transaction
         //
         DbBase.EndQueueChanges(true);
      }

      readonly List<string> _errLog = new List<string>();
      readonly Dictionary<int, DbBase> _linkedPcbObjMap = new Dictionary<int, DbBase>();
      readonly Dictionary<string, PcbNet> _globalNetMap = new Dictionary<string, PcbNet>();
      readonly List<Comp> _pcbCompList = new List<Comp>();
      List<PcbNet> _pcbNetList = new List<PcbNet>();
      List<DbBase> _modList = new List<DbBase>();
      List<DbBase> _addList = new List<DbBase>();
      List<SchSubNet> _schNetList = new List<SchSubNet>();
      List<SchPin> _schPinList = new List<SchPin>();
      List<Route> _routeList = new List<Route>();
      readonly QuadTree<DbBase> _qt = new QuadTree<DbBase>();
   }
}
