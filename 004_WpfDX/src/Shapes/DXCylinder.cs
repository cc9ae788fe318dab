/*
 * Builds a closed cylinder by flattening the circle's polygon into a DXPrism.
 */
namespace WpfDX.Shapes
{
    public class DXCylinder : DXPrism
    {
        public DXCylinder(int id, int idx, Geom.Circle c, int height, int colorIdx)
            : base(id, idx, c.ToPoly().CreateFlattenedCopy(), height.ToDXCoord(), colorIdx)
        { }
    }
}
