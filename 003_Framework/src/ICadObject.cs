/*
 * Exposes local and world bounds as Rct values, plus the deleted-from-schematic flag that undo
 * operations read.
 */
using Geom;

namespace Framework
{
    public interface ICadObject
    {
        Rct LocalBounds { get; }
        Rct WorldBounds { get; }
        bool IsDeletedFromSchematic { get; }
    }
}
