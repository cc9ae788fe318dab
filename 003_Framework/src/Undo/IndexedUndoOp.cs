/*
 * Stores a position together with that position's old value; Undo passes both to a rollback
 * delegate. Ignore turns true once the linked object reports that it was deleted from the
 * schematic.
 */
using System.Linq.Expressions;

namespace Framework.Undo
{
    public class IndexedUndoOp<T> : IUndo
    {
        private readonly int _idx;
        private readonly T _oldVal;
        private readonly RollbackIndexedAction<T> _rollback;
        private readonly ICadObject _onObject;
        /// <summary>
        /// A null onObject keeps this false, so ops not tied to an object are never ignored.
        /// </summary>
        public bool Ignore => _onObject != null && _onObject.IsDeletedFromSchematic;
        public IndexedUndoOp(int idx, T oldVal, RollbackIndexedAction<T> r, ICadObject onObject = null)
        {
            _idx = idx;
            _oldVal = oldVal;
            _rollback = r;
            _onObject = onObject;
        }

        public void Undo()
        {
            _rollback(_idx,_oldVal);
        }

        public override string ToString()
        {
            return "OldVal=" + _oldVal + ", idx=" + _idx + ", Rollback=" + _rollback;
        }
    }
}
