/*
 * Holds the pad statistics for one component as computed by the fanout code. The pitch and center
 * of an axis stay zero unless that axis has two or more distinct pad coordinates.
 */
namespace Router {
   class CompMetric {
      public int padCount { get; set; }
      public int drillCount { get; set; }
      public int roundPads { get; set; }
      public int padRows { get; set; }
      public int padCols { get; set; }
      public int xPitch { get; set; }
      public int yPitch { get; set; }
      public int xCenter { get; set; }
      public int yCenter { get; set; }
      public CompMetric() {
         padCount = 0;
         drillCount = 0;
         roundPads = 0;
         padRows = 0;
         padCols = 0;
         xPitch = 0;
         yPitch = 0;
         xCenter = 0;
         yCenter = 0;
      }
   }
}
