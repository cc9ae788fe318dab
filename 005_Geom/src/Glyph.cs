/*
 * Collects a glyph's line segments as they are added, tracking the largest X seen as the character
 * width and growing a bounding box around every endpoint. Callers then ask for copies of the
 * segments that are shifted by an offset and scaled by a height, or for the matching cell
 * rectangle.
 */
using System.Collections.Generic;

namespace Geom {
   public class Glyph {
      private List<Seg> _segList = new List<Seg>();
      /// <summary>
      /// Starts at zero and is only raised by AddSeg; a value set through CharWidth can still be
      /// raised by later segments.
      /// </summary>
      private int _maxX;
      /// <summary>
      /// Grows outward from the default Rct, so that starting box always stays inside the bounds.
      /// </summary>
      private Rct _bounds = new Rct();

      public int Count {
         get {
            return _segList.Count;
         }
      }
      public int CharWidth {
         get { return _maxX; }
         set { _maxX = value; }
      }

      public void AddSeg(Pnt p1, Pnt p2) {
         if (p1.X > _maxX) {
            _maxX = p1.X;
         }
         if (p2.X > _maxX) {
            _maxX = p2.X;
         }
         if (p1.X < _bounds.Left) {
            _bounds.Left = p1.X;
         }
         if (p1.X > _bounds.Right) {
            _bounds.Right = p1.X;
         }
         if (p1.Y < _bounds.Bottom) {
            _bounds.Bottom = p1.Y;
         }
         if (p1.Y > _bounds.Top) {
            _bounds.Top = p1.Y;
         }
         if (p2.X < _bounds.Left) {
            _bounds.Left = p2.X;
         }
         if (p2.X > _bounds.Right) {
            _bounds.Right = p2.X;
         }
         if (p2.Y < _bounds.Bottom) {
            _bounds.Bottom = p2.Y;
         }
         if (p2.Y > _bounds.Top) {
            _bounds.Top = p2.Y;
         }
         Seg seg = new Seg(p1, p2);
         _segList.Add(seg);
      }

      public List<Seg> GetSegs(double heightInches, Pnt offset) {
         List<Seg> segList = new List<Seg>();
         foreach (var s in _segList) {
            // The offset is added before scaling, so it is in glyph units rather than scaled
            // units.
            var seg = new Seg(
               (s.P1 + offset) * heightInches,
               (s.P2 + offset) * heightInches
            );
            segList.Add(seg);
         }
         return segList;
      }
      public Rct GetCellRect(double heightInches, Pnt offset) {
         // Each edge is scaled, then cast to int, which truncates toward zero; with a height of
         // 0.5 and Left 3 plus offset 0, 1.5 becomes 1.
         var left = (int)(heightInches * (_bounds.Left + offset.X));
         var bottom = (int)(heightInches * (_bounds.Bottom + offset.Y)); 
         var right = (int)(heightInches * (_bounds.Right + offset.X)); 
         var top = (int)(heightInches * (_bounds.Top + offset.Y)); 

         return new Rct(left, bottom, right, top);
      }
   }
}
