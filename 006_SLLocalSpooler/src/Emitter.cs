/*
 * Defines the feature record and the base emitter, whose methods all do nothing, so an output
 * writer overrides only what it needs. Spooler calls BeginDocument once per layer, then the fill,
 * cutout, image and spoke passes in that order, then EndDocument; BeginJob and EndJob wrap an SVG
 * run.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Framework.CadObject;
using Geom;

namespace SLLocalSpooler {
    /// <summary>
    /// DCode is 0 for pour fills, pour erases and filled polys; every other feature carries its
    /// aperture's D code.
    /// </summary>
    public struct Feature {
        public DbBase Obj;
        public Shape Shape;
        public int DCode;

        public Feature(DbBase obj, Shape shape, int dCode) {
            Obj = obj;
            Shape = shape;
            DCode = dCode;
        }
    }

    public class Emitter {
        public virtual void BeginJob(XElement el, string jobName, Rct bounds) { }
        public virtual void BeginDocument(XElement el, string fileName, string docTitle, Rct bounds, Spooler spooler) { }
        public virtual void BeginPage(XElement el) { }
        public virtual void FillPass(List<Feature> featureList) { }
        public virtual void CutoutPass(List<Feature> featureList) { }
        public virtual void ImagePass(List<Feature> featureList) { }
        public virtual void SpokePass(List<Feature> featureList) { }
        public virtual void EndPage() { }
        public virtual void EndDocument() { }
        public virtual void EndJob() { }
    }

}
