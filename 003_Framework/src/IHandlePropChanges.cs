/*
 * Tells an implementer that a numbered property of an ICadObject changed, passing its previous
 * value.
 */
namespace Framework
{
    public interface IHandlePropChanges
    {
        void PropChanged(ICadObject obj, int propId, object oldVal);
    }
}
