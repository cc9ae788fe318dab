/*
 * Builds a cylinder's side wall only: the circle, given directly or as a centre and radius, is
 * turned into a flattened polygon and handed to DXOpenPrism with its height converted by
 * ToDXCoord.
 */
namespace WpfDX.Shapes
{
    public class DXOpenCylinder : DXOpenPrism
    {
        public DXOpenCylinder(int id, Geom.Pnt center, int radius, int height, int colorIdx)
            : this(id, 0, new Geom.Circle(center, radius), height, colorIdx)
        { }

        public DXOpenCylinder(int id, Geom.Circle c, int height, int colorIdx)
            : this(id, 0, c, height, colorIdx)
        { }

        public DXOpenCylinder(int id, int idx, Geom.Circle c, int height, int colorIdx)
            : base(id, idx, c.ToPoly().CreateFlattenedCopy(), height.ToDXCoord(), colorIdx)
        { }
    }
}
