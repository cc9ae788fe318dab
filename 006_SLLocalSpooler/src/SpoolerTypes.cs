/*
 * Holds the aperture record that Spooler shares through its aperture map and the per-layer feature
 * lists that emitters draw in fill, cutout, image, spoke order.
 */
using System.Collections.Generic;

namespace SLLocalSpooler {

    public class Aperture {
        /// <summary>
        /// Spooler assigns these from 10 upward, so no aperture has code 0.
        /// </summary>
        public int DCode { get; set; }
        public ApertureShape Shape { get; set; }
        public string MacroName { get; set; }
        public int Width { get; set; }  // At 0 degrees.
        public int Height { get; set; } // At 0 degrees.
        public double Rotation { get; set; }
    }
    public class LayerFeatures {
        public List<Feature> Cutouts = new List<Feature>();
        public List<Feature> Fills = new List<Feature>();
        public List<Feature> Image = new List<Feature>();
        public List<Feature> Spokes = new List<Feature>();
    }
}
