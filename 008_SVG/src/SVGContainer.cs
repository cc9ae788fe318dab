/*
 * Groups SVG objects into one g element carrying a translate, rotate and scale transform. Children
 * are added through Add or AddRange. Origin must run once before Generate: it passes the page
 * mapping down to every child and adjusts the container's own transform only for the parts set
 * through Translate or Rotate. Generate either returns a string or appends the same markup to a
 * StringBuilder.
 */
#define DEBUG
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CadCore;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;

namespace SVG
{
    public class SVGContainer : SVGObject
    {
        /// <summary>
        /// Children are kept in insertion order, which is also their painting order in the output.
        /// </summary>
        private List<SVGObject> svgObjects;

        private int x;
        private int y;
        private int angle;
        private int rx;
        private int ry;
        private int sx;
        private int sy;

        /// <summary>
        /// These flags let Origin skip transform parts that were never set, so the default
        /// translate(0 0) and rotate(0 0,0) stay as they are.
        /// </summary>
        private bool rotated;
        private bool translated;

        public SVGContainer() : base()
        {
            svgObjects = new List<SVGObject>();

            x = 0;
            y = 0;
            angle = 0;
            rx = 0;
            ry = 0;
            sx = 1;
            sy = 1;

            translated = false;
            rotated = false;
        }


        public void Add(SVGObject svgObject)
        {
            svgObjects.Add(svgObject);
        }

        /// <summary>
        /// Copies references, not objects: the same children then belong to both containers, and
        /// calling Origin on each container would map them twice.
        /// </summary>
        public void AddRange(SVGContainer container)
        {
            svgObjects.AddRange(container.svgObjects);
        }

        public override void Translate(int X, int Y)
        {
            x = ToMils(X);
            y = ToMils(Y);

            translated = true;

            base.Translate(X, Y);
        }

        public override void Rotate(int Angle, int RX, int RY)
        {
            angle = Angle;
            rx = ToMils(RX);
            ry = ToMils(RY);

            rotated = true;

            base.Rotate(Angle, RX, RY);
        }

        public override void Scale(int SX, int SY)
        {
            // Scale factors stay unitless and are not converted to mils.
            sx = SX;
            sy = SY;
            base.Scale(SX, SY);
        }

        public override void Origin(int OX, int OY)
        {
            foreach (var svgObject in svgObjects)
            {
                svgObject.Origin(OX, OY);
            }

            if (translated)
            {
                x = OX + x;
                y = -y;
            }

            if (rotated)
            {
                rx = OX + rx;
                ry = OY - ry;
                // Negated because the Y mirror reverses the direction of rotation.
                angle = -angle;
            }

            base.Origin(OX, OY);
        }

        public override string Generate()
        {
            string retVal = String.Format("<g class=\"svgscale\" id=\"viewport\" transform=\"translate({0} {1}) rotate({2} {3},{4}) scale({5} {6})\">", x, y, angle, rx, ry, sx, sy);

            foreach (var svgObject in svgObjects)
            {
                retVal += "\n" + svgObject.Generate();
            }

            retVal += "</g>";

            return retVal;
        }

        /// <summary>
        /// Produces the same markup as Generate but appends it to the caller's builder instead of
        /// concatenating strings.
        /// </summary>
        public void Generate(ref StringBuilder schematicSVG)
        {
            schematicSVG.Append(String.Format("<g class=\"svgscale\" id=\"viewport\" transform=\"translate({0} {1}) rotate({2} {3},{4}) scale({5} {6})\">", x, y, angle, rx, ry, sx, sy));

            foreach (var svgObject in svgObjects)
            {
                schematicSVG.Append("\n");
                schematicSVG.Append((svgObject.Generate()));
            }

            schematicSVG.Append("</g>");
        }
    }
}
