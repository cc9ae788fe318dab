/*
 * Writes either a full SVG document or a page-level svg element for a list of SVG objects. Both
 * Generate overloads wrap the objects in a new SVGContainer and call Origin with the page height,
 * which mirrors Y into SVG space. They then emit the container's markup inside the svg root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using CadCore;
using Framework;

namespace SVG
{
    public class SVGGenerator
    {
        private int x;
        private int y;
        private int width;
        private int height;

        public SVGGenerator() : base()
        {
            x = 0;
            y = 0;
            // The default page size is in viewBox units; Generate divides by 1000 to get the size
            // in inches, so this page is 25 by 17 inches.
            width = 25000;
            height = 17000;
        }

        public SVGGenerator(int X, int Y, int Width, int Height)
            : this()
        {
            x = X;
            y = Y;
            width = SVGObject.toMils(Width);
            height = SVGObject.toMils(Height);
        }


        public string Generate(List<SVGObject> objects)
        {
            string retVal;

            retVal = String.Format(
"<?xml version=\"1.0\" standalone=\"no\"?>\n" +
"<!DOCTYPE svg PUBLIC \"-//W3C//DTD SVG 1.1//EN\" \"http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd\">\n" +
"<svg class=\"content\" width=\"{4}in\" height=\"{5}in\" viewBox=\"{0} {1} {2} {3}\" xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\">\n",
                x, y, width, height, width / 1000.0, height / 1000.0);

            SVGContainer container = new SVGContainer();

            foreach (var svgObject in objects)
            {
                container.Add(svgObject);
            }

            // Origin changes the passed objects in place, so generating the same list twice would
            // mirror their coordinates twice.
            container.Origin(0, height);

            retVal += container.Generate() +
"\n\n</svg>";
            return retVal;
        }

        /// <summary>
        /// Leaves out the XML declaration and DOCTYPE and appends only the svg element, tagged with
        /// a Sheet id built from pageNumber and with the escaped name as its label.
        /// </summary>
        public void Generate(List<SVGObject> objects, int pageNumber, string name,
            ref StringBuilder schematicSVG)
        {
            schematicSVG.Append(String.Format(
                    "<svg class=\"thesvg content\" id=\"Sheet{0}\" data-label=\"{1}\" width=\"{2}in\" height=\"{3}in\" viewBox=\"{4} {5} {6} {7}\" xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\">\n",
                pageNumber, SecurityElement.Escape(name), width / 1000.0, height / 1000.0, x, y, width, height));

            SVGContainer container = new SVGContainer();

            foreach (var svgObject in objects)
            {
                container.Add(svgObject);
            }

            container.Origin(0, height);

            container.Generate(ref schematicSVG);

            schematicSVG.Append("\n\n</svg>");
        }
    }
}
