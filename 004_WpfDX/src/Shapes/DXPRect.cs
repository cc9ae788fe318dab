/*
 * Draws a rectangle as a DXPoly by passing the rectangle's own path outline to it.
 */
namespace WpfDX.Shapes
{
    public class DXPRect : DXPoly
    {
        public DXPRect(int id, Geom.Rct rect, int colorIdx, int layer = 0) : 
            this(id, 0, rect, colorIdx, layer)
        {
        }
        /// <summary>
        /// Unlike the shorthand constructor, this one needs layer passed explicitly.
        /// </summary>
        public DXPRect(int id, int idx, Geom.Rct rect, int colorIdx, int layer) : 
            base(id, idx, rect.GetPath(), colorIdx, layer)
        {
        }        
    }
}
