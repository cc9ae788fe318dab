namespace WpfDX
{
    /// <summary>
    /// Base of every drawable: ID names the owning object (e.g. a CAD object's Uid), IDX the part
    /// of it, so one owner may map to several DXObjects.
    /// </summary>
    public abstract class DXObject
    {
        public int ID { get; set; }
        public int IDX { get; set; }

        /// <summary>
        /// Axis-aligned bounds in DX coordinates; empty until a shape has vertices.
        /// </summary>
        public virtual SharpDX.RectangleF GetBounds()
        {
            return SharpDX.RectangleF.Empty;
        }
    }
}
