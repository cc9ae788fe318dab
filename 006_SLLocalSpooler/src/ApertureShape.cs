/*
 * Names the shape kinds an aperture can take, numbered from zero.
 */
namespace SLLocalSpooler
{
    public enum ApertureShape
    {
        Round,
        Rect,
        Oblong,
        Macro
    }
}
