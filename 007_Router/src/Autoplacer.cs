/*
 * Builds a connection graph from a board's components and routes, lays the components out on a
 * ring, and holds force-style steps that move them. The constructor indexes every Comp into a
 * CompRecord array and counts the routes between each pair of components in a symmetric matrix.
 * InitialPlaceForMigration must run after construction: it fills the quadtree and the per-record
 * locations, then pushes this object as the active tool. Collapse and Expand change only the
 * record locations, and UpdateCompLocations copies those locations onto the components. While the
 * tool is active, HandleMessage pops it on Cancel and hands every other message to the tool that
 * was active before.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Geom;
using Framework;
using Framework.CadObject;

namespace Router {
   public class Autoplacer : IHandleMessages {
      /// <summary>
      /// Taken from the first BoardOutline polygon. If the board has none, this stays unset.
      /// </summary>
      Rct _boardExtent;
      int _compCount;
      /// <summary>
      /// Indexed the same way as _compToIntMap, so a route's end components become positions in
      /// this array.
      /// </summary>
      CompRecord[] _comps;
      List<Comp> _compList = new List<Comp>();
      List<Comp> _placedList = new List<Comp>();
      QuadTree<CompRecord> _qt = new QuadTree<CompRecord>();
      /// <summary>
      /// One entry per route. An entry can have equal ends when a route starts and ends on the same
      /// component.
      /// </summary>
      List<Edge> _edgeList = new List<Edge>();
      internal class Edge {
         internal int start, end;
      }
      internal class CompRecord {
         internal Comp comp;
         internal Pnt location;
         internal Rct bounds;
         internal Rct qtBounds;
         /// <summary>
         /// One row of an n-by-n count matrix, kept symmetric by the constructor. A route from a
         /// component to itself adds 2 to its diagonal entry.
         /// </summary>
         internal int[] edgeCounts;
      }
      Dictionary<Comp, int> _compToIntMap = new Dictionary<Comp, int>();
      public Autoplacer(PcbBoard board) {
         // board extent
         foreach(DbBase d in board.ChildList) {
            PcbPoly poly = d as PcbPoly;
            if (poly != null && poly.Type == PcbPolyType.BoardOutline) {
               _boardExtent = poly.WorldBounds;
               break;
            }
         }
         {
            // make comp -> record list
            List<Comp> compList = new List<Comp>();
            compList.AddRange(board.ChildList.OfType<Comp>());
            _compCount = compList.Count;
            _comps = new CompRecord[compList.Count];
            for(int i = 0; i < compList.Count; i++) {
               Comp comp = compList[i];
               _comps[i] = new CompRecord() {
                  comp = compList[i],
                  bounds = comp.LocalBounds,
                  location = new Pnt()
               };  // zero point for now
               // The matrix grows with the square of the component count.
               _comps[i].edgeCounts = new int[_compCount];
               _compToIntMap[comp] = i;
            }

            // for each net, for each route
            foreach(PcbNet net in board.ChildList.OfType<PcbNet>()) {
               foreach(Route route in net.ChildList.OfType<Route>()) {
                  // get pad comps
                  int i1, i2;
                  // A route end whose parent is not a Comp gives a null key, and the indexer
                  // throws for it, as it does for a component missing from the map.
                  i1 = _compToIntMap[route.Start.Parent as Comp];
                  i2 = _compToIntMap[route.End.Parent as Comp];
                  Edge edge = new Edge() {
                     start = i1,
                     end = i2
                  };

                  _edgeList.Add(edge);
                  _comps[i1].edgeCounts[i2] += 1;
                  _comps[i2].edgeCounts[i1] += 1;
               }
            }
         }
      }

      ///<summary>
      ///Add parts arranged in a ring
      ///</summary>
      public void InitialPlaceForMigration() {
         // An empty board returns here, before the division by the count below and before the tool
         // is pushed.
         if (_compCount == 0) {
            return;
         }
         Rct grow = new Rct(_boardExtent);
         // The quadtree area is grown beyond the outline so that ring-placed parts whose bounds
         // overhang it still fit.
         grow.Expand(Geom.Geom.InchToUnit(10));
         _qt.Init(grow);
         Pnt center = _boardExtent.Center;
         // The radius is half the shorter side, so the ring fits inside the outline.
         int size = _boardExtent.Width < _boardExtent.Height ? _boardExtent.Width/2 : _boardExtent.Height/2;
         
         double slope = 0;
         // Even angular spacing, for example 4 components give 90-degree steps at 0, 90, 180 and
         // 270.
         double delta = 360.0/_compCount;
         for(int i = 0; i < _compCount; i++) {
            Pnt pnt = new Pnt(size,0);
            pnt.Rotate(slope);
            slope += delta;
            pnt += center;
            _comps[i].comp.MoveTo(pnt, false);
            _comps[i].location = new Pnt(pnt);
            // Stored bounds are local, so they are shifted to the placed point before entering the
            // quadtree.
            Rct bnds = new Rct(_comps[i].bounds);
            bnds.Translate(pnt);
            _qt.AddObject(_comps[i], bnds, -1);
            _comps[i].qtBounds = bnds;
         }

         _prevTool = Dispatcher.PushTool(this);
      }

      void Collapse() {
         foreach(Edge edge in _edgeList) {
            if (edge.start == edge.end) {
               continue;
            }
            // move both ends 1/64 of the distance towards the other end
            Pnt l1 = _comps[edge.start].location;
            Pnt l2 = _comps[edge.end].location;
            double slope = l2.SlopeTo(l1);
            int dist = l1.Distance(l2);
            int amount = dist >> 6;
            Pnt pnt = new Pnt(amount,0);
            pnt.Rotate(slope);
            Pnt p = l2+pnt;
            _comps[edge.end].location = p;

            slope = l1.SlopeTo(l2);
            pnt = new Pnt(amount, 0);
            pnt.Rotate(slope);
            p = l1+pnt;
            _comps[edge.start].location = p;
         }
      }

      void Expand() {
         for(int i1 = 0; i1 < _compCount; i1++) {
            for(int i2 = 0; i2 < _compCount; i2++) {
               if (i1 == i2) {
                  continue;
               }

               int connections = _comps[i1].edgeCounts[i2];

               int w = _comps[i1].bounds.Width/2 + _comps[i2].bounds.Width/2;
               int h = _comps[i1].bounds.Height/2 + _comps[i2].bounds.Height/2;
               int cm = (w+h)/2;

               Pnt l1 = _comps[i1].location;
               Pnt l2 = _comps[i2].location;
               int dist = l1.Distance(l2);
               // Only pairs closer than four times cm, the mean of the summed half-widths and
               // half-heights, interact.
               if (dist > cm*4) {
                  continue;
               }
               double slope = l1.SlopeTo(l2);

               // Acts like a spring toward a separation of cm. With cm 55, a distance of 15 gives
               // delta 5 and pushes the pair apart, and a distance of 135 gives -10 and pulls them
               // together. Each pair is visited twice per call, as (i1,i2) and (i2,i1).
               int delta = (cm-dist)/8;
               Pnt pnt = new Pnt(delta,0);
               pnt.Rotate(slope);
               Pnt p = l2+pnt;
               _comps[i2].location = p;

               slope = l2.SlopeTo(l1);
               pnt = new Pnt(delta,0);
               pnt.Rotate(slope);
               p = l1+pnt;
               _comps[i1].location = p;
            }
         }
      }

      void UpdateCompLocations() {
         for(int i = 0; i < _compCount; i++) {
            _comps[i].comp.MoveTo(_comps[i].location, false);
         }
      }

      IHandleMessages _prevTool;
      public bool HandleMessage(CadMsg msg) {
         switch(msg.Message) {
         // _prevTool is cleared, so after Cancel unhandled messages return false.
         case "Cancel" :
            Dispatcher.PopTool();
            _prevTool = null;
            return true;
         default :
            if (_prevTool != null) {
               return _prevTool.HandleMessage(msg);
            }
            return false;
         }
      }
   }
}
