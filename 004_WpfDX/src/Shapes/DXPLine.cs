/*
 * Adapts segments and point pairs to DXPoly by turning each of them into a ThickSeg outline path.
 * All constructors chain down to the ThickSeg form, which passes seg.GetPath() to the base class.
 * The overloads without idx use 0.
 */
namespace WpfDX.Shapes
{
    public class DXPLine : DXPoly
    {
        public DXPLine(int id, Geom.ThickSeg seg, int colorIdx, int layer = 0) : this(id, 0, seg, colorIdx, layer)
        {
        }
        public DXPLine(int id, int idx, Geom.ThickSeg seg, int colorIdx, int layer = 0) : base(id, idx, seg.GetPath(), colorIdx, layer)
        {
        }
        public DXPLine(int id, Geom.Seg seg, int lineWidth, int colorIdx, int layer = 0) : this(id, 0, seg, lineWidth, colorIdx, layer)
        {
        }
        /// <summary>
        /// lineWidth is split in half with integer division before it reaches ThickSeg, e.g. 5
        /// gives 2 and 1 gives 0.
        /// </summary>
        public DXPLine(int id, int idx, Geom.Seg seg, int lineWidth, int colorIdx, int layer = 0) :
            this(id, idx, new Geom.ThickSeg(seg, lineWidth / 2), colorIdx, layer)
        {            
        }
        public DXPLine(int id, Geom.Pnt start, Geom.Pnt end, int lineWidth, int colorIdx, int layer = 0) :
            this(id, 0, start, end, lineWidth, colorIdx, layer)
        {            
        }
        /// <summary>
        /// Two points first become a Seg, then go through the width overload above.
        /// </summary>
        public DXPLine(int id, int idx, Geom.Pnt start, Geom.Pnt end, int lineWidth, int colorIdx, int layer = 0) :
            this(id, idx, new Geom.Seg(start, end), lineWidth, colorIdx, layer)
        {
        }
    }
}
