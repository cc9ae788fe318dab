/*
 * Keeps its own copy of a polygon's points in mils and renders them as an SVG polygon element.
 * Origin rewrites these copied points in place, so the Poly passed in stays unchanged. Generate
 * lists the points in the points attribute.
 */
using System;
using CadCore;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Geom;

namespace SVG.Basic_Shapes
{
    public class SVGPoly : SVGShape
    {
        private Poly poly;

        public SVGPoly() : base()
        {
            poly = new Poly();
        }

        /// <summary>
        /// Uses the SVGShape default style, since no base arguments are passed.
        /// </summary>
        public SVGPoly(Poly poly)
        {
            this.poly = new Poly();
            foreach (var pnt in poly.Pnts)
                this.poly.Add(new PolyPnt(SVGObject.toMils(pnt.X), SVGObject.toMils(pnt.Y)));
        }

        public SVGPoly(SchPoly schPoly) : base(schPoly)
        {
            poly = new Poly();
            foreach (var pnt in schPoly.Poly.Pnts)
                poly.Add(new PolyPnt(SVGObject.toMils(pnt.X), SVGObject.toMils(pnt.Y)));
        }

        public SVGPoly(DbBase obj, Poly poly)
        {
            this.poly = new Poly();

            foreach (var pnt in poly.Pnts)
            {
                this.poly.Add(new PolyPnt(SVGObject.toMils(pnt.X), SVGObject.toMils(pnt.Y)));
            }
        }
    

        public override void Origin(int OX, int OY)
        {
            foreach (var pnt in poly.Pnts)
            {
                pnt.X = OX + pnt.X;
                pnt.Y = OY - pnt.Y;
            }

            base.Origin(OX, OY);
        }

        /// <summary>
        /// Each point adds " x,y " with a space on both sides, so two points give " 0,0  10,20 ",
        /// and an empty poly gives an empty points list.
        /// </summary>
        private string PolyString()
        {
            string retVal = "";

            foreach (var pnt in poly.Pnts)
                retVal += " " + pnt.X.ToString() + "," + pnt.Y.ToString() + " ";

            return retVal;
        }

        public override string Generate()
        {
            return String.Format("<polygon {0} points=\"{1}\" />", base.Generate(), PolyString());
        }
    }
}
