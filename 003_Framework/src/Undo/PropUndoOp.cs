/*
 * Wraps a parameterless rollback delegate as an undo step: Undo just invokes it, and Ignore
 * follows the linked object's deleted-from-schematic flag, false when no object is given.
 */
namespace Framework.Undo
{
    public class PropUndoOp : IUndo
    {
        private readonly RollbackPropAction _rollback;
        private readonly ICadObject _onObject;
        public bool Ignore => _onObject != null && _onObject.IsDeletedFromSchematic;
        public PropUndoOp(RollbackPropAction r, ICadObject onObject = null)
        {
            _rollback = r;
            _onObject = onObject;
        }

        public void Undo()
        {
            _rollback();
        }

        public override string ToString()
        {
            return "Rollback=" + _rollback;
        }
    }
}
