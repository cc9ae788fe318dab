/*
 * Adds escape corners to the routes leaving the pads of components with grid-like surface pads.
 * CalcCompMetrics counts the named pads and their distinct coordinates. FanoutComp then skips any
 * component that has a drilled pad, or whose named pads are not all round, or that has fewer than
 * 4 distinct rows or columns. For each qualifying pad it makes the pad the start of every route it
 * holds. On routes whose first corner is on Top, it inserts a corner half a pitch diagonally
 * outward from the component center and moves the first corner to the pad's own layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Geom;
using Framework;
using Framework.CadObject;

// fanout places the new routes onto board zero, but
//  subsequently revises the route layers to match the pad

namespace Router {
   public class FanoutRouter {

      public void FanoutBoard(PcbBoard board) {
         foreach(Comp comp in board.ChildList.OfType<Comp>()) {
            FanoutComp(comp, board);
         }
      }

      CompMetric CalcCompMetrics(Comp comp) {
         CompMetric metrics = new CompMetric();

         HashSet<int> xSet = new HashSet<int>();
         HashSet<int> ySet = new HashSet<int>();

         foreach(Pad pad in comp.ChildList.OfType<Pad>()) {
            // Unnamed pads are left out of every count and coordinate set.
            if (pad.Name.Length > 0) {
               metrics.padCount += 1;
               if (pad.Drill > 0) {
                  metrics.drillCount += 1;
               }
               if (pad.IsRound && pad.Width == pad.Height) {
                  metrics.roundPads += 1;
               }

               Pnt loc = pad.WorldLocation;
               xSet.Add(loc.X);
               ySet.Add(loc.Y);
            }
         }

         // find pitch
         metrics.padRows = ySet.Count;
         metrics.padCols = xSet.Count;
         if (xSet.Count > 1) {
            int[] xSort = new int[xSet.Count];
            xSet.CopyTo(xSort);
            Array.Sort<int>(xSort);

            // Pitch is the gap between the two smallest distinct values, and center is the mean of
            // the distinct values, truncated. For x = 0, 100, 200, 300 this gives pitch 100 and
            // center 150.
            metrics.xPitch = xSort[1] - xSort[0];
            metrics.xCenter = (int) xSort.Average();
         }
         if (ySet.Count > 1) {
            int[] ySort = new int[ySet.Count];
            ySet.CopyTo(ySort);
            Array.Sort<int>(ySort);

            metrics.yPitch = ySort[1] - ySort[0];
            metrics.yCenter = (int) ySort.Average();
         }

         return metrics;
      }

      public void FanoutComp(Comp comp, PcbBoard board) {
         CadController controller = CadFramework.CurrentController;

         CompMetric metrics = CalcCompMetrics(comp);
         if (metrics.drillCount != 0) {
            return;
         }

         // A component with no named pads has zero rows, so it is skipped here.
         if (metrics.roundPads == metrics.padCount && metrics.padRows >= 4 && metrics.padCols >= 4) {
            foreach(Pad pad in comp.ChildList.OfType<Pad>()) {
               if (pad.Name.Length > 0) {
                  for(int i = 0; i < pad.TrackList.Count; i++) {
                     Route track = pad.TrackList[i];
                     // A route is reversed so that corner 0 sits on this pad. The exception
                     // catches a route that does not touch the pad at either end.
                     if (!ReferenceEquals(track.Start, pad)) {
                        track.Reverse(0);
                     }
                     if (!ReferenceEquals(track.Start, pad)) {
                        throw new Exception("Track does not start at pad.");
                     }

                     if (track.GetCornerLayer(0) == Layer.Top) {
                        // add corner, set p0 to fanout
                        Pnt pnt = pad.WorldLocation;
                        int width = track.GetCornerWidth(0);
                        // A zero width is replaced by the board's default trace width, or 0 if that
                        // property is unset.
                        if (width == 0) {
                           width = ((int?) board[SysPropId.PcbDefaultTraceWidth]).GetValueOrDefault();
                           track.SetCornerWidth(0, width);
                        }
                           
                        // Pads at or below the center go negative. With pitch 100 and center 150,
                        // a pad at x 100 gets an offset of -50, so the new corner lands at 50.
                        int xdt = (pnt.X <= metrics.xCenter) ? -(metrics.xPitch/2) : (metrics.xPitch/2);
                        int ydt = (pnt.Y <= metrics.yCenter) ? -(metrics.yPitch/2) : (metrics.yPitch/2);
                        Crn crn = new Crn(new Pnt(pnt.X+xdt,pnt.Y+ydt),width,Layer.Top,CornerFlags.NoFlags);
                        // Inserting at index 1 keeps corner 0 on the pad, so the new corner
                        // becomes the route's first bend.
                        track.InsertCorner(1, crn);
                              
                        // set p0 to the pad's layer
                        track.SetCornerLayer(0, pad.Layer);
                     }
                  }
               }
            }
         }
      }
   }
}
