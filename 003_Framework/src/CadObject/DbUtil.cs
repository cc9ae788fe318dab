/*
 * Deletion helpers for the PCB and schematic databases, with DeleteObject dispatching on ClassId
 * to one routine per object kind. Deleting a pad or component breaks its net connectivity first,
 * merging the two tracks that meet at a pad, and then rebuilds the ratsnest through MST. Deleting
 * a schematic wire keeps the subnets consistent. When too few pins remain it removes the rest of
 * the subnet, it splits the subnet when the deletion cuts it in two, and it merges any tie left
 * joining exactly two wires. Pin, port and section deletion all go through DisconnectSchPin, which
 * leads into these wire routines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Geom;
using Framework.CadObject.Sch;

namespace Framework.CadObject
{
    public static class DbUtil
    {
        // Reduces given trace to its two end corners and removes net connectivity.
        internal static void DeleteTrack(Route track)
        {
            // Connectivity is dropped before the corners are stripped, while the track still joins
            // its ends.
            if (track.Net != null)
                track.Net.RemoveConnectivity();

            // remove all but 2 end corners
            for (int j = track.Count - 2; j > 0; j--)
                track.RemoveCorner(j);

            // set corners to real trace layer
            track.SetCornerLayer(0, Layer.Top);
        }

        // Delete pad.  Disconnects, and removes from parent comp, as well.
        public static void DeletePad(Pad pad)
        {
            // Parent and net are read before any step that detaches the pad.
            DbBase parent = pad.Parent;
            PcbNet net = pad.Net;

            // get rid of connectivity first
            if (net != null) {
                // DisconnectPad clears the pad's net, so the local copy is what lets CheckNet run
                // on the net afterwards.
                DisconnectPad(pad);
                net.CheckNet();
            }

            // get rid of parent-child connection
            if (parent != null)
                parent.RemoveChild(pad);

            // break connections in objet and put it in the holding bin
            pad.Delete();
        }

        // Merges two tracks that connect on a pad into a new one.
        public static void MergeRoutes(Pad pad)
        {
            // Expects the pad to have at least two tracks and a non-null net, as DisconnectPad
            // guarantees before calling.
            Route track0 = pad.TrackList[0];
            Route track1 = pad.TrackList[1];

            // After these two reversals track0 ends at the pad and track1 starts at it, so
            // appending their corners gives one path from track0's far end through the pad to
            // track1's far end.
            if (object.ReferenceEquals(track0.Start, pad))
                track0.Reverse(0);
            if (object.ReferenceEquals(track1.End, pad))
                track1.Reverse(0);

            Route newTrack = new Route();
            for (int i = 0; i < track0.Count; i++)
                newTrack.AddCorner(track0.GetCorner(i));
            for (int i = 0; i < track1.Count; i++)
                newTrack.AddCorner(track1.GetCorner(i));
            // The merged track takes the two far endpoints, so the pad is no longer an endpoint of
            // any track.
            newTrack.SetStart(track0.Start);
            newTrack.SetEnd(track1.End);

            PcbNet net = pad.Net;
            // The new track is added to the net before the two old ones are removed.
            net.AddChild(newTrack);
            net.RemoveChild(track1);
            net.RemoveChild(track0);
        }

        // Dissolve connections pad has.  Does not remove pad from comp.
        public static void DisconnectPad(Pad pad)
        {
            PcbNet net = pad.Net;

            // A pad with no net has no tracks to remove and no ratsnest to rebuild.
            if (net == null)
                return;

            // Delete tracks
            if (pad.TrackCount == 1)
                net.RemoveChild(pad.TrackList[0]);
            else
            {
                // Each removal takes index 0 again, so the loop expects removing a track from the
                // net to drop it from the pad's list. It stops when exactly two tracks are left.
                while (pad.TrackCount > 2)
                    net.RemoveChild(pad.TrackList[0]);

                // Two tracks meeting at the pad are joined into one that bypasses it, which keeps
                // the route between the far ends.
                if (pad.TrackCount == 2)
                    MergeRoutes(pad);
            }
            pad.SetNet(null);
            // The ratsnest is rebuilt without this pad once it has left the net.
            MST mst = new MST();
            mst.Minimize(net, ReconnType.Euclidian);
        }

        //////////// Routines for resolving Schematic connectivity /////////////////



        // Internal recursive routine.
        static void VisitSchTie(SchTie tie)
        {
            // Depth-first flood fill that marks every tie reachable over wires. The Visited flag
            // stops the recursion on cycles, and DeleteSchWire clears the flags afterwards.
            if (!tie.Visited) {
                tie.Visited = true;

                for (int i = 0; i < tie.WireCount; i++) {
                    SchWire wire = tie.WireList[i];
                    // Steps to the wire's opposite end. A wire listed on a tie but attached to it
                    // at neither end is treated as a broken database.
                    if (object.ReferenceEquals(wire.Start, tie))
                        VisitSchTie(wire.End);
                    else if (object.ReferenceEquals(wire.End, tie))
                        VisitSchTie(wire.Start);
                    else
                        throw new Exception("Wire improperly linked to tie.");
                }
            }
        }

        /// <summary>
        /// Joins the two wires at a tie into one wire that runs from wire0's far end to wire1's far
        /// end. Pass removeTie as false when the tie must stay, as DisconnectSchPin does for a pin.
        /// </summary>
        public static void MergeWires(SchTie tie, bool removeTie = true)
        {
            // Only the first two wires are used, so callers check WireCount == 2 first.
            SchWire wire0 = tie.WireList[0];
            SchWire wire1 = tie.WireList[1];

            // make sure the wires are going the right way
            if (object.ReferenceEquals(wire0.Start, tie))
                wire0.Reverse(0);
            // Once reversed, wire0 ends at the tie and wire1 starts at it, so the corner list
            // reads in order across the tie.
            if (object.ReferenceEquals(wire1.End, tie))
                wire1.Reverse(0);

            // The new corner list is wire0's corners followed by wire1's.
            Poly p = new Poly(wire0.Corners);
            p.Add(wire1.Corners);
            SchWire newWire = new SchWire();
            newWire.Corners = p;

            // take wire color property
            if (wire0[SysPropId.SchWireColor] != null)
                newWire[SysPropId.SchWireColor] = wire0[SysPropId.SchWireColor];
            else if (wire1[SysPropId.SchWireColor] != null)
                newWire[SysPropId.SchWireColor] = wire1[SysPropId.SchWireColor];

            // detach other ends
            SchTie farTie0 = wire0.Start;
            // The far ends are saved now because the old wires are detached from both ends next.
            SchTie farTie1 = wire1.End;

            // rewire
            wire1.SetStart(null);
            wire1.SetEnd(null);
            wire0.SetStart(null);
            wire0.SetEnd(null);

            // The parent is taken before the old wires are removed so the new wire can be placed
            // under it.
            DbBase oldParent = wire0.Parent;
            wire1.Remove();
            wire0.Remove();
            oldParent.AddChild(newWire);

            newWire.SetStart(farTie0);
            newWire.SetEnd(farTie1);
            // The tie now joins no wires, so it leaves the subnet whether or not it is removed.
            tie.SetSubNet(null);
            if (removeTie)
                tie.Remove();
        }

        // Delete a wire.  Also cleans up the ties and subnets it leaves behind.
        public static void DeleteSchWire(SchWire wire)
        {
            // Both end ties and the start subnet are taken before the wire is detached, because
            // detaching clears these links.
            SchTie tie0 = wire.Start;
            SchTie tie1 = wire.End;
            SchSubNet startSubnet = null;
            SchSubNet endSubnet = null;

            if (tie0 != null)
                startSubnet = tie0.SubNet;

            // firstly, break the pin connections to the port before
            //  deletion of any remaining subnetworks
            if (wire.Start != null) {
                SchTie tie = wire.Start;
                // A port tie on either end clears its subnet's Port link before the subnet can
                // change.
                if (tie.IsPort())
                    tie.SubNet.Port = null;
            }
            if (wire.End != null) {
                SchTie tie = wire.End;
                if (tie.IsPort())
                    tie.SubNet.Port = null;
            }

            // detach from netlists
            wire.SetStart(null);
            wire.SetEnd(null);

            // A tie left with no wires leaves its subnet. Ties that still carry other wires stay.
            if (tie0 != null && tie0.WireCount == 0)
                tie0.SetSubNet(null);
            if (tie1 != null && tie1.WireCount == 0)
                tie1.SetSubNet(null);

            wire.Remove();

            if (startSubnet != null) {
                // Counts the pins left in the start subnet. With one pin or none it connects
                // nothing, so all its wires are deleted through recursion and its non-pin end ties
                // are removed.
                int j = 0;
                foreach (SchPin pin in startSubnet.Pins)
                    j++;

                if (j <= 1) {
                    List<SchWire> wires = startSubnet.GetWires();
                    foreach (SchWire w in wires)
                        DeleteSchWire(w);
                    if (!(tie0 is SchPin))
                        tie0.Remove();
                    if (!(tie1 is SchPin) && tie1 != null)
                        tie1.Remove();
                }
            }

            // An empty subnet is removed. Otherwise, if both ends still belong to subnets, the
            // code checks whether the deletion split the net.
            if (startSubnet != null && startSubnet.TieCount == 0)
                startSubnet.Remove();
            else if (tie0 != null && tie0.SubNet != null && tie1 != null && tie1.SubNet != null) {
                // Flood-fills from tie0. Any tie in the subnet it cannot reach, tie1 among them,
                // belongs to a cut-off island. If another path still joins the two ends, tie1List
                // stays empty and nothing is split.
                VisitSchTie(tie0);

                List<SchTie> tie0List = new List<SchTie>();
                List<SchTie> tie1List = new List<SchTie>();

                for (int i = 0; i < tie0.SubNet.TieCount; i++) {
                    SchTie tie = tie0.SubNet.TieList[i];
                    if (tie.Visited)
                        tie0List.Add(tie);
                    else
                        tie1List.Add(tie);
                }
                if (tie1List.Count > 0) {
                    // The cut-off ties move to a new subnet placed under the same parent as the
                    // original.
                    endSubnet = new SchSubNet();
                    if (startSubnet != null)
                        startSubnet.Parent.AddChild(endSubnet);

                    foreach (SchTie tie in tie1List)
                        tie.SetSubNet(endSubnet);
                    foreach (SchTie tie in tie1List)
                        tie.SetSubNet(endSubnet);
                }
                // Only the reached ties had Visited set, so only they need it cleared for the next
                // flood fill.
                foreach (SchTie tie in tie0List)
                    tie.Visited = false;
            }

            // Finally, do some house cleaning by removing superfluous
            //  wire segments that serve no function.
            //   Note, doing this causes the subnet to lose its properties
            //   and be restored by the user.  No choice.
            if (startSubnet != null) {
                // Works backwards through the list because MergeWires removes the tie it merges
                // through, which shrinks TieList. A non-pin tie with exactly two wires is only a
                // bend and is merged away.
                for (int i = startSubnet.TieCount - 1; i >= 0; i--) {
                    if (!(startSubnet.TieList[i] is SchPin)) {
                        SchTie tie = startSubnet.TieList[i];
                        if (tie.WireCount == 2)
                            MergeWires(tie);
                    }
                }
            }

            // The same cleanup for the subnet that was split off, if one was made.
            if (endSubnet != null) {
                for (int i = endSubnet.TieCount - 1; i >= 0; i--) {
                    if (!(endSubnet.TieList[i] is SchPin)) {
                        SchTie tie = endSubnet.TieList[i];
                        if (tie.WireCount == 2)
                            MergeWires(tie);
                    }
                }                
            }
        }

        // Disconnect pins from wires
        public static void DisconnectSchPin(SchPin pin)
        {
            // A port pin with a subnet clears the subnet's Port link first.
            if (pin == null)
                return;
            if (pin.IsPort() && pin.SubNet != null)
                pin.SubNet.Port = null;

            // One wire: the wire is deleted, with all of DeleteSchWire's subnet cleanup. Two
            // wires: they are joined into one that bypasses the pin, and the pin itself is kept.
            if (pin.WireCount == 1) {
                DeleteSchWire(pin.WireList[0]);
            }
            else if (pin.WireCount == 2) {
                // The pin is kept here, and MergeWires still takes it out of the subnet.
                MergeWires(pin, false);
            }
            else {
                // don't modify wire list while enumerating it
                List<SchWire> wireList = new List<SchWire>();
                // Copies the wires first, because reversing and re-attaching them changes the
                // pin's own list.
                for (int i = 0; i < pin.WireCount; i++)
                    wireList.Add(pin.WireList[i]);

                // make sure all wires are running away from pin
                foreach (SchWire wire in wireList) {
                    // After reversing, every wire starts at the pin, so changing only the start is
                    // enough to move it.
                    if (object.ReferenceEquals(wire.End, pin))
                        wire.Reverse(0);
                }

                // Create a new tie
                SchTie tie = new SchTie();

                // Move wires from pin to the new tie
                while (pin.WireCount > 0)
                    pin.WireList[0].SetStart(tie);

                // Move tie to the subnet
                tie.SetSubNet(pin.SubNet);
                // The new tie takes the pin's place in the subnet. The wires stay connected to
                // each other and the pin is left on its own.
                pin.SetSubNet(null);
            }
        }

        public static void DeleteSchSection(DbDesign design, SchSection sec)
        {
            // Firstly, disconnect all pins
            int i = 0;
            // The index moves on only when the child is not a pin or has no wires left. A pin just
            // disconnected is checked again until its wire count reaches zero.
            while (i < sec.ChildList.Count) {
                DbBase child = sec.ChildList[i];

                if (child is SchPin) {
                    SchPin pin = child as SchPin;

                    if (pin.WireCount > 0)
                        DisconnectSchPin(pin);
                    else
                        i++;
                }
                else
                    i++;
            }

            // The section is taken out of the schematic, hidden, and given back to its part's
            // symbol set.
            sec.Parent.RemoveChild(sec);
            sec.Hidden = true;
            sec.ReturnToSymbolSet(true);

            // When no section of the part is still in use, the whole part leaves the schematic.
            // Otherwise the section's location is kept.
            if (!sec.Part.AnySectionUsed()) {
                SchPart part = sec.Part;
                design.Schematic.RemovePart(part);
            }
            else {
                // It's useful to remember sections used in the schematic even if
                // deleted, so save the location
                design.Schematic.SaveLocation(sec);
            }
        }

        public static void DeleteSchPort(SchPort port)
        {
            // The port's pin is disconnected before the port is taken from its parent.
            SchPin pin = port.GetPortPin();

            DisconnectSchPin(pin);

            if (port.Parent != null)
                port.Parent.RemoveChild(port);
        }

        /// <summary>
        /// Delete a pin from a section.  Disconnects the pin as necessary.
        /// </summary>
        public static void DeleteSchPin(SchPin pin)
        {
            // Disconnecting first keeps the subnets consistent before the pin leaves its section.
            DisconnectSchPin(pin);

            if (pin.Parent != null)
                pin.Parent.RemoveChild(pin);
        }

        public static void DeleteComp(Comp comp)
        {
            // Each pad's connections are dissolved, but the pads stay children of the component,
            // which is then taken from its parent.
            foreach (DbBase member in comp.ChildList) {
                if (member is Pad) {
                    Pad pad = member as Pad;
                    DisconnectPad(pad);
                }
            }

            if (comp.Parent != null)
                comp.Parent.RemoveChild(comp);
        }

        public static void DeletePoly(PcbPoly poly)
        {
            if (poly.Parent != null)
                poly.Parent.RemoveChild(poly);
        }

        public static void DeleteText(PcbText text)
        {
            if (text.Parent != null)
                text.Parent.RemoveChild(text);
        }

        public static void DeleteSchLine(SchLine line)
        {
            if (line.Parent != null)
                line.Parent.RemoveChild(line);
        }
        public static void DeleteSchRect(SchRect rect)
        {
            if (rect.Parent != null)
                rect.Parent.RemoveChild(rect);
        }
        public static void DeleteSchArc(SchArc arc)
        {
            if (arc.Parent != null)
                arc.Parent.RemoveChild(arc);
        }
        public static void DeleteSchText(SchText text)
        {
            // Schematic text is deleted only when CanDelete allows it.
            if (text.Parent != null && text.CanDelete)
                text.Parent.RemoveChild(text);
        }
        public static void DeleteSchCircle(SchCircle circle)
        {
            if (circle.Parent != null)
                circle.Parent.RemoveChild(circle);
        }
        public static void DeleteSchPoly(SchPoly poly)
        {
            if (poly.Parent != null)
                poly.Parent.RemoveChild(poly);
        }
        public static void DeleteSchPage(SchPage page)
        {
            if (page.Parent != null)
                page.Parent.RemoveChild(page);
        }

        // Deletes selected object.
        public static void DeleteObject(DbDesign design, DbBase obj)
        {
            // Chooses a routine by ClassId and checks the type again with a cast. Class IDs not
            // listed, and board-outline polys, are left in place.
            switch (obj.ClassId) {
                case DbClassId.PcbRoute:
                    Route t = obj as Route;
                    if (t != null) {
                        DeleteTrack(t);
                        return;
                    }
                    break;
                case DbClassId.PcbPoly:
                    PcbPoly poly = obj as PcbPoly;
                    if (poly != null && poly.Type != PcbPolyType.BoardOutline) {
                        DeletePoly(poly);
                        return;
                    }
                    break;
                case DbClassId.PcbComp:
                    Comp comp = obj as Comp;
                    if (comp != null) {
                        DeleteComp(comp);
                        return;
                    }
                    break;
                case DbClassId.PcbPad:
                    Pad pad = obj as Pad;
                    if (pad != null) {
                        DeletePad(pad);
                        return;
                    }
                    break;
                case DbClassId.PcbText:
                    PcbText text = obj as PcbText;
                    if (text != null) {
                        DeleteText(text);
                        return;
                    }
                    break;
                case DbClassId.SchLine:
                    SchLine line = obj as SchLine;
                    if (line != null) {
                        DeleteSchLine(line);
                        return;
                    }
                    break;
                case DbClassId.SchRect:
                    SchRect rect = obj as SchRect;
                    if (rect != null) {
                        DeleteSchRect(rect);
                        return;
                    }
                    break;
                case DbClassId.SchArc:
                    SchArc arc = obj as SchArc;
                    if (arc != null) {
                        DeleteSchArc(arc);
                        return;
                    }
                    break;
                case DbClassId.SchCircle:
                    SchCircle circle = obj as SchCircle;
                    if (circle != null) {
                        DeleteSchCircle(circle);
                        return;
                    }
                    break;
                case DbClassId.SchPoly:
                    SchPoly schPoly = obj as SchPoly;
                    if (schPoly != null) {
                        DeleteSchPoly(schPoly);
                        return;
                    }
                    break;
                case DbClassId.SchText:
                    SchText schText = obj as SchText;
                    if (schText != null) {
                        DeleteSchText(schText);
                        return;
                    }
                    break;
                case DbClassId.SchWire:
                    SchWire wire = obj as SchWire;
                    if (wire != null) {
                        DeleteSchWire(wire);
                        return;
                    }
                    break;
                case DbClassId.SchPort:
                    SchPort port = obj as SchPort;
                    if (port != null) {
                        DeleteSchPort(port);
                        return;
                    }
                    break;
                case DbClassId.SchPin:
                    SchPin pin = obj as SchPin;
                    if (pin != null) {
                        DeleteSchPin(pin);
                        return;
                    }
                    break;
                case DbClassId.SchSection:
                    SchSection sec = obj as SchSection;
                    if (sec != null) {
                        DeleteSchSection(design, sec);
                        return;
                    }
                    break;
                case DbClassId.SchPage:
                    SchPage page = obj as SchPage;
                    if (page != null) {
                        DeleteSchPage(page);
                        return;
                    }
                    break;
            }
        }
    }
}
