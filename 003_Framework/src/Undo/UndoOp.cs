/*
 * Holds one old value together with the delegate that restores it. Undo passes the value back, and
 * Ignore turns true once the linked object is deleted from the schematic.
 */
namespace Framework.Undo
{
    public class UndoOp<T> : IUndo
    {
        private readonly T _oldVal;
        private readonly RollbackAction<T> _rollback;
        private readonly ICadObject _onObject;
        public bool Ignore => _onObject != null && _onObject.IsDeletedFromSchematic;
        public UndoOp(T oldVal, RollbackAction<T> r, ICadObject onObject = null)
        {
            _oldVal = oldVal;
            _rollback = r;
            _onObject = onObject;
        }

        public void Undo()
        {
                _rollback(_oldVal);
        }

        public override string ToString()
        {
            // A delegate's string form is its type name, so the text shows the old value and the
            // delegate type.
            return "OldVal=" + _oldVal + ", Rollback=" + _rollback;
        }
    }
}
