/*
 * Records undo entries for the schematic editor, each tagged with the page that was active.
 * SchUndoManager wraps a rollback in SchUndoOp, or SchIndexedUndoOp for an indexed field, and adds
 * it only when CanAddChange allows. On undo the record first makes its page active through the
 * current SchController, then calls the rollback with the stored old value.
 */
using Framework;
using Framework.Undo;
using Framework.CadObject.Sch;
using Framework.CadObject;

namespace MelriRex.Controllers
{
    /// <summary>
    /// Holds the old value and the rollback that restores it on one page.
    /// </summary>
    public class SchUndoOp<T> : IUndo
    {
        private readonly T _oldVal;
        private readonly RollbackAction<T> _rollback;
        private readonly SchPage _page;
        private readonly ICadObject _onObject;

        /// <summary>
        /// True once the affected object is deleted from the schematic; false when no object was
        /// given.
        /// </summary>
        public bool Ignore
        {
            get { return _onObject != null && _onObject.IsDeletedFromSchematic; }
        }

        public SchUndoOp(SchPage page, T oldVal, RollbackAction<T> r, ICadObject onObject = null)
        {
            _page = page;
            _oldVal = oldVal;
            _rollback = r;
            _onObject = onObject;
        }

        /// <summary>
        /// The page switch comes before the rollback so the restore lands on the mapped, displayed
        /// page.
        /// </summary>
        public void Undo()
        {
            (CadFramework.CurrentController as SchController).SetActivePage(_page);

            _rollback(_oldVal);
        }

        public override string ToString()
        {
            return "OldVal=" + _oldVal + ", Rollback=" + _rollback;
        }
    }

    /// <summary>
    /// Like SchUndoOp but restores one element, passing the stored index together with the old
    /// value.
    /// </summary>
    public class SchIndexedUndoOp<T> : IUndo
    {
        private readonly int _idx;
        private readonly T _oldVal;
        private readonly RollbackIndexedAction<T> _rollback;
        private readonly SchPage _page;
        private readonly ICadObject _onObject;

        public bool Ignore
        {
            get { return _onObject != null && _onObject.IsDeletedFromSchematic; }
        }

        public SchIndexedUndoOp(SchPage page, int idx, T oldVal, RollbackIndexedAction<T> r, ICadObject onObject = null)
        {
            _page = page;
            _idx = idx;
            _oldVal = oldVal;
            _rollback = r;
            _onObject = onObject;
        }

        public void Undo()
        {
            (CadFramework.CurrentController as SchController).SetActivePage(_page);

            _rollback(_idx, _oldVal);
        }

        public override string ToString()
        {
            return "OldVal=" + _oldVal + ", idx=" + _idx + ", Rollback=" + _rollback;
        }
    }

    public class SchUndoManager : UndoManager
    {
        /// <summary>
        /// Every overload records nothing when CanAddChange is false; this one adds the change
        /// without a uid or field key.
        /// </summary>
        public void AddUndoOperation<T>(SchPage page, T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (CanAddChange())
            {
                AddChange(new SchUndoOp<T>(page, oldVal, r, onObject));
            }
        }
        /// <summary>
        /// Keyed by uid and field token, with doNotCompress passed on to AddChange.
        /// </summary>
        public void AddUndoOperation<T>(SchPage page, int uid, int fieldToken, T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (CanAddChange())
            {
                AddChange(uid, fieldToken, new SchUndoOp<T>(page, oldVal, r, onObject), doNotCompress);
            }
        }

        /// <summary>
        /// uid and field token are widened to ulong for the indexed key; the index goes both into
        /// the key and into the record.
        /// </summary>
        public void AddUndoOperation<T>(SchPage page, int uid, int fieldToken, int idx, T oldVal, RollbackIndexedAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (CanAddChange())
            {
                AddIndexedChange((ulong)uid, (ulong)fieldToken, idx, new SchIndexedUndoOp<T>(page, idx, oldVal, r, onObject), doNotCompress);
            }
        }

        public void AddUndoOperation(SchPage page, RollbackPropAction r, ICadObject onObject = null)
        {
            if (CanAddChange())
            {
                AddChange(new SchPropUndoOp(page, r, onObject));
            }
        }
    }
}
