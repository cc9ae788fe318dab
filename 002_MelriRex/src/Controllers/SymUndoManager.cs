/*
 * Records undo entries for the part editor, each tagged with the symbol section that was active.
 * SymUndoManager wraps a rollback in SymUndoOp, or SymIndexedUndoOp for an indexed field, and adds
 * it only when CanAddChange allows. On undo the record first asks the current PartEditorController
 * to select its section, then calls the rollback with the stored old value.
 */
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using Framework.Undo;

namespace MelriRex.Controllers
{
    /// <summary>
    /// Holds the old value and the rollback that restores it for one symbol section.
    /// </summary>
    public class SymUndoOp<T> : IUndo
    {
        private readonly T _oldVal;
        private readonly RollbackAction<T> _rollback;
        private readonly SchSection _section;
        private readonly ICadObject _onObject;

        /// <summary>
        /// True once the affected object is deleted from the schematic; false when no object was
        /// given.
        /// </summary>
        public bool Ignore 
        {
            get { return _onObject != null && _onObject.IsDeletedFromSchematic; }
        }

        public SymUndoOp(SchSection section, T oldVal, RollbackAction<T> r, ICadObject onObject = null)
        {
            _section = section;
            _oldVal = oldVal;
            _rollback = r;
            _onObject = onObject;
        }

        /// <summary>
        /// SetActivePage changes the selection only when the section differs from the active
        /// object; the rollback runs either way.
        /// </summary>
        public void Undo()
        {
            (CadFramework.CurrentController as PartEditorController).SetActivePage(_section);

            _rollback(_oldVal);
        }

        public override string ToString()
        {
            return "OldVal=" + _oldVal + ", Rollback=" + _rollback;
        }
    }

    /// <summary>
    /// Restores one element: the stored index goes to the rollback together with the old value.
    /// </summary>
    public class SymIndexedUndoOp<T> : IUndo
    {
        private readonly int _idx;
        private readonly T _oldVal;
        private readonly RollbackIndexedAction<T> _rollback;
        private readonly SchSection _section;
        private readonly ICadObject _onObject;

        public bool Ignore
        {
            get { return _onObject != null && _onObject.IsDeletedFromSchematic; }
        }

        public SymIndexedUndoOp(SchSection section, int idx, T oldVal, RollbackIndexedAction<T> r, ICadObject onObject = null)
        {
            _section = section;
            _idx = idx;
            _oldVal = oldVal;
            _rollback = r;
            _onObject = onObject;
        }

        public void Undo()
        {
            (CadFramework.CurrentController as PartEditorController).SetActivePage(_section);

            _rollback(_idx, _oldVal);
        }

        public override string ToString()
        {
            return "OldVal=" + _oldVal + ", idx=" + _idx + ", Rollback=" + _rollback;
        }
    }

    public class SymUndoManager : UndoManager
    {
        /// <summary>
        /// Every overload records nothing when CanAddChange is false; this one adds the change
        /// without a uid or field key.
        /// </summary>
        public void AddUndoOperation<T>(SchSection section, T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (CanAddChange())
            {
                AddChange(new SymUndoOp<T>(section, oldVal, r, onObject));
            }
        }
        /// <summary>
        /// Keyed by uid and field token, with doNotCompress passed on to AddChange.
        /// </summary>
        public void AddUndoOperation<T>(SchSection section, int uid, int fieldToken, T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (CanAddChange())
            {
                AddChange(uid, fieldToken, new SymUndoOp<T>(section, oldVal, r, onObject), doNotCompress);
            }
        }

        /// <summary>
        /// uid and field token become ulong for the indexed key; the index is part of both the key
        /// and the record.
        /// </summary>
        public void AddUndoOperation<T>(SchSection section, int uid, int fieldToken, int idx, T oldVal, RollbackIndexedAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (CanAddChange())
            {
                AddIndexedChange((ulong)uid, (ulong)fieldToken, idx, new SymIndexedUndoOp<T>(section, idx, oldVal, r, onObject), doNotCompress);
            }
        }

        /// <summary>
        /// A property rollback keeps only the section and the object it touched.
        /// </summary>
        public void AddUndoOperation(SchSection section, RollbackPropAction r, ICadObject onObject = null)
        {
            if (CanAddChange())
            {
                AddChange(new SymPropUndoOp(section, r, onObject));
            }
        }
    }
}
