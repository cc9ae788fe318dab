/*
 * Holds one connection between two schematic ties, together with the wire and subnet it came from.
 * When the target is a tie joining exactly three wires, it hides that tie and creates a dragging
 * tie at the same spot as NewTo. Otherwise NewTo stays null.
 */
using System.Collections.Generic;
using System.Linq;

using Geom;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace Router {
   class FromTo {
      internal bool Failed;
      internal SchTie From, To, NewTo;
      internal SchWire OrigWire;
      internal SchSubNet SubNet;
      internal List<SchWire> SeedList;
      internal FromTo(SchTie from, SchTie to, SchWire origWire) {
         From = from;
         To = to;
         OrigWire = origWire;
         SubNet = origWire.SubNet;
         SeedList = new List<SchWire>();

         // if to is 3-way junction, divert to a new guy
         if (To.ClassId == DbClassId.SchTie && To.WireCount == 3) {
            To.Hidden = true;
            NewTo = new SchTie() { Location = To.Location, Dragging = true };         
         }
         Failed = false;
      }
   }
}
