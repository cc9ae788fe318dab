/*
 * Exposes NextUid, an integer property that callers can both read and write.
 */
namespace Framework
{
    public interface IGenerateUids
    {
        int NextUid { get; set; }
    }
}
