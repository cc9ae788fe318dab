namespace MelriRex.View.BOMView
{
    /// <summary>
    /// One document link of a BOM row (datasheet, photo, RoHS info...): the text shown and the
    /// address it opens.
    /// </summary>
    public class BOMLink
    {
        public string Label { get; set; }
        public string Uri { get; set; }
    }
}
