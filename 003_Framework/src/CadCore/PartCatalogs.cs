namespace CadCore
{
    /// <summary>
    /// The parts catalogue the program is set up for; it decides catalogue part-number props,
    /// BOM links and the shape of search replies. BrandUtils holds the current one.
    /// </summary>
    public enum PartCatalogs
    {
        DefaultPartCatalog,
        Digikey,
        Evvero,
        EvveroPartCatalog,
        GardaTra,
        Pribeno,
        RocketSalt
    }
}
