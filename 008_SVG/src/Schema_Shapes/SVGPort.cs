/*
 * Container type built from a schematic port; its constructor adds no children.
 */
using Framework.CadObject.Sch;
using Geom;

namespace SVG.Schema_Shapes
{
    public class SVGPort : SVGContainer
    {
        public SVGPort(SchPort port)
        {
        }
    }
}
