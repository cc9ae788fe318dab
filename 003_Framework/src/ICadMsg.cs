/*
 * Exposes a message's text together with an untyped extra payload object.
 */
namespace Framework
{
    public interface ICadMsg
    {
        object Extra { get; }
        string Message { get; }
    }
}
