namespace CadCore
{
    /// <summary>
    /// The parts catalogue the program is set up for; it decides catalogue part-number props,
    /// BOM links and the shape of search replies. BrandUtils holds the current one. The default
    /// catalogue is Digi-Key's (its image, part numbers and links); callers name it either way,
    /// as they name Evvero's.
    /// </summary>
    public enum PartCatalogs
    {
        DefaultPartCatalog,
        Digikey = DefaultPartCatalog,
        Evvero,
        EvveroPartCatalog = Evvero,
        GardaTra,
        Pribeno,
        RocketSalt
    }
}
