/*
 * Fills a circle as a flat polygon: each constructor builds or takes a Circle and passes its
 * GetPath result to DXPoly, with idx defaulting to 0 and layer to 0.
 */
namespace WpfDX.Shapes
{
    public class DXPCircle : DXPoly
    {
        public DXPCircle(int id, Geom.Circle c, int colorIdx, int layer = 0)
            : this(id, 0, c, colorIdx, layer)
        { }

        public DXPCircle(int id, int idx, Geom.Circle c, int colorIdx, int layer = 0)
            : base(id, idx, c.GetPath(), colorIdx, layer)
        { }

        public DXPCircle(int id, Geom.Pnt center, int rad, int colorIdx, int layer = 0)
            : this(id, 0, center, rad, colorIdx, layer)
        { }

        public DXPCircle(int id, int idx, Geom.Pnt center, int rad, int colorIdx, int layer = 0)
            : this(id, idx, new Geom.Circle(center, rad), colorIdx, layer)
        { }
    }
}
