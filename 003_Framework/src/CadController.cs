using System;
using System.Linq;
using Geom;
using Framework.CadObject;
using Framework.Undo;

namespace Framework
{
    public class CadController : IHandleMessages, IHandlePropChanges
    {
        #region Properties

        public virtual Units CurrentUnits { get { return Units.In; } }

        //---------
        // The UID system is used by both by CadFramework: This is used by oversized objects indexing
        // even when a "virtual" object is created. Virtual objects have CurrentDBase == null 

        private int _nextUid = 0;
        /// <summary>
        /// The getter pre-increments, so every read consumes an id: with _nextUid at 0 the first
        /// read returns 1. Setting it to n makes the next read n+1.
        /// </summary>
        public int NextUid { get { return ++_nextUid; } set { _nextUid = value; } }

        //----------
        // UndoManager handles classes that derive from both CadController and CadView

        protected UndoManager Undo { get; set; }

        /// <summary>
        /// These wrappers all assume Undo has been assigned, typically by a derived class, and
        /// throw if it is still null.
        /// </summary>
        public bool UndoPaused { get { return Undo.Paused; } set { Undo.Paused = value; } }
        public int UndoFrameCount { get { return Undo.UndoFrameCount; } }
        public int RedoFrameCount { get { return Undo.RedoFrameCount; } }
        public bool IsUndoFrameOpen { get { return Undo.IsFrameOpen(); } }
        public bool IsUndoInProgress { get { return Undo.IsUndoInProgress; } }
        public bool IsRedoInProgress { get { return Undo.IsRedoInProgress; } }
        public bool HasUndoChangedAfterSave
        { set { Undo.HasChangedAfterSave = value; } get { return Undo.HasChangedAfterSave; } }
        public bool HasUndoChanged
        { set { Undo.HasChanged = value; } get { return Undo.HasChanged; } }

        //---------------
        // Spatial mapping support 

        private QuadTree<ICadObject> _quadTree = new QuadTree<ICadObject>();

        public QuadTree<ICadObject> SpatialMap { get { return _quadTree; } }

        //----------------------
        // There is exactly one current view per document 

        private CadView _currentView;

        public CadView CurrentView
        {
            get { return _currentView; }
            // The deactivation message goes out while the old view is still current, and
            // activation only after the new one is stored. Setting the same view again still sends
            // both messages.
            set
            {
                if (_currentView != null)
                { CadFramework.Mapper.SendMessage("ViewDeactivate", null); }

                _currentView = value;

                if (_currentView != null) 
                { CadFramework.Mapper.SendMessage("ViewActivated", null); }
            }
        }

        //-------------
        // Scripted controllers (aka design practice files) can elect to enable/disable storing
        // objects in the Qtree.

        private bool _suspendMapping = false;

        public bool SuspendMapping
        {
            get { return _suspendMapping; }
            set { _suspendMapping = value; }
        }


        //---------
        // Scripted controllers can elect to halt hit object descent.

        private bool _suspendDescent = false;

        public bool SuspendDescent
        {
            get { return _suspendDescent; }
            set { _suspendDescent = value; }
        }
        #endregion

        #region Undo/redo frame operations

        /// <summary>
        /// In order to group undo/redo operations that will be performed in short order into a single
        /// operation, create an undo frame to wrap them in. All undo/redo operations will be stored
        /// into the frame until CloseUndoFRame is called.
        /// The nameOfAction argument is used only for diagnostics.
        /// </summary>
        /// <param name="nameOfAction"></param>
        public void OpenUndoFrame(String nameOfAction = "")
        {
            Undo.OpenUndoFrame(nameOfAction);
        }

        /// <summary>
        /// Closing an undo/redo frame involves checking if any change were made at all and if so
        /// adding the frame to the undo frame deck to complete the operation. If no change have been 
        /// made (rare, but performing a long drag and ending where you started comes to mind) or if
        /// the caller no longer needs this operation, the recordChange argument can be passed as 
        /// false, and the frame will be undone and memory recovered.
        /// </summary>
        /// <param name="recordChange"></param>
        public void CloseUndoFrame(bool recordChange = true)
        {
            // Only a recorded close refreshes the UI; a discarded frame is cancelled with its
            // changes rolled back.
            if (recordChange)
            {
                Undo.CloseUndoFrame();

                // After an undo frame has been closed, it's time to request all 
                // elements to sync to the data model. (Code marked for 
                // experimental status at this time. 
                CadFramework.Mapper.UpdateUI();
            }
            else
            {
                CancelFrame(true);
            }
        }

        /// <summary>
        /// This operation allows the caller to cancel a frame and undo its changes if needed.
        /// </summary>
        /// <param name="undo"></param>
        public void CancelFrame(bool undo = false)
        {
            Undo.CancelFrame(undo);
        }

        /// <summary>
        /// This function implements the ability within a single block of code to pass a block of code
        /// that needs to suspend undo recording of its contained operations. It saves the state and 
        /// restores it automatically when done.
        /// </summary>
        /// <param name="action"></param>
        public void PausedOperation(Action action)
        {
            // The previous pause state is restored rather than forced to false, so nested paused
            // operations unwind correctly. An exception in action leaves undo paused.
            bool oldState = UndoPaused;
            UndoPaused = true;
            action();
            UndoPaused = oldState;
        }

        #endregion

        #region Operations

        /// <summary>
        /// This function adds a child to a two-dimensional collection 
        /// </summary>
        /// <param name="child"></param>
        /// <param name="RemoveChild"></param>
        public virtual void AddChild<T>(T child, RollbackAction<T> RemoveChild, ICadObject onObject=null)
        {
            // Only the rollback is recorded here; the caller performs the actual add, and
            // RemoveChild is the inverse used on undo.
            AddUndoOperation<T>(child, RemoveChild, onObject);
        }

        /// <summary>
        /// This function removes an child from a two-dimensional collection.
        /// </summary>
        /// <param name="child"></param>
        /// <param name="removeChild"></param>
        public virtual void RemoveChild<T>(T child, RollbackAction<T> AddChild, ICadObject onObject = null)
        {
            AddUndoOperation<T>(child, AddChild, onObject);
        }

        /// <summary>
        /// This function makes a library call for operations that do not have custom collection methods.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="r"></param>
        public virtual void AddUndoOperation<T>(T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            Undo.AddUndoOperation<T>(oldVal, r, onObject, doNotCompress);
         }

        public virtual void AddUndoOperation<T>(int uid, int fieldToken, T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            Undo.AddUndoOperation<T>(uid, fieldToken, oldVal, r, onObject, doNotCompress);
        }

        public virtual void AddUndoOperation<T>(int uid, int fieldToken, int idx, T oldVal, RollbackIndexedAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            Undo.AddUndoOperation<T>(uid, fieldToken, idx, oldVal, r, onObject, doNotCompress);
        }


        public virtual void AddUndoOperation(RollbackPropAction r, ICadObject onObject = null)
        {
            Undo.AddUndoOperation (r, onObject);
        }

        #endregion

        #region Message Handling

        public virtual bool HandleMessage(CadMsg msg)
        {
            return false;
        }

        #endregion

        #region Spatial Map Support

        public virtual void UnmapObject(ICadObject obj, int fieldId = -1)
        {
        }

        public virtual void MapObject(ICadObject obj, int fieldId = -1, Boolean performDRC = true)
        {
        }

        public virtual void RefreshObject(ICadObject obj, int fieldId)
        {
        }

        public virtual void ObjectAdded(ICadObject obj)
        {
        }

        public virtual void ObjectRemoved(ICadObject obj)
        {
        }

        public virtual void PropChanged(ICadObject obj, Int32 propId, Object oldVal)
        {

        }
        #endregion
    }
}
