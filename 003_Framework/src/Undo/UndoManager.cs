/*
 * Records reversible changes in nested frames and replays them for undo and redo. Callers open a
 * frame, record changes through AddUndoOperation while it is open and not paused, then close it.
 * Closing folds a nested frame into its parent; a top-level frame goes onto the undo list, or onto
 * the redo stack while an undo runs. Undo and Redo each pop a frame, open a fresh one, run the
 * popped frame's rollbacks and close it, so any change recorded during the replay lands in the
 * opposite history. Two marked depths track change since a mark and since a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Geom;

namespace Framework.Undo
{
    public class UndoManager
    {
        /// <summary>
        /// Cap on kept undo frames; PushUndoFrame drops the oldest frame once the list holds this
        /// many.
        /// </summary>
        private const int UndoLimit = 100;
        private readonly Stack<Frame> _redoStack = new Stack<Frame>();
        /// <summary>
        /// The newest frame sits at index 0, so the oldest is the last element, which PushUndoFrame
        /// removes at the cap.
        /// </summary>
        private readonly List<Frame> _undoStack = new List<Frame>();
        /// <summary>
        /// Static, so one timestamp is shared by every UndoManager; CloseUndoFrame refreshes it on
        /// each close, nested frames and Undo and Redo frames included.
        /// </summary>
        private static DateTime _modifiedTime = DateTime.Now;
        public static DateTime ModifiedTime { get { return _modifiedTime; } set { _modifiedTime = value; } }

        private Frame _currentFrame;
        private bool _paused;
        private bool _redoInProgress;
        private bool _undoInProgress;
        private bool _cancellInProgress;

        public bool Paused { get { return _paused; } set { _paused = value; } }
        /// <summary>
        /// Compares stack depth with a marked depth; setting it marks the current depth. Once the
        /// limit is reached, a trim lowers the marked depths, so a change still reads as changed.
        /// </summary>
        public bool HasChanged { get { return _undoStack.Count != _markDepth; } set { _markDepth = _undoStack.Count; } }
        /// <summary>
        /// Counts only frames whose Ignore is false, leaving out frames tied to objects deleted
        /// from the schematic; each Frame is read through IUndo.
        /// </summary>
        public int UndoFrameCount { get { return _undoStack.Cast<IUndo>().Count(undo => !undo.Ignore); } }
        public int RedoFrameCount { get { return _redoStack.Cast<IUndo>().Count(redo => !redo.Ignore); } }
        private int _markDepth;
        private int _markLastSaveDepth;
        /// <summary>
        /// Same scheme as HasChanged but with its own mark, so setting one flag leaves the other
        /// unchanged.
        /// </summary>
        public bool HasChangedAfterSave { get { return _undoStack.Count != _markLastSaveDepth; } set { _markLastSaveDepth = _undoStack.Count; } }
        public bool IsUndoInProgress { get { return _undoInProgress; } }
        public bool IsRedoInProgress { get { return _redoInProgress; } }
        public bool CancellInProgress { get { return _cancellInProgress; } }

        private void PushUndoFrame(Frame frame)
        {
            // Example: with 100 frames and both marks at 100, a push drops the oldest frame and
            // lowers both marks to 99; the insert brings the count back to 100, so both flags read
            // true.
            if (_undoStack.Count >= UndoLimit)
            {
                _undoStack.RemoveAt(_undoStack.Count - 1);
                _markDepth--;
                _markLastSaveDepth--;
            }
            _undoStack.Insert(0, frame);
        }

        private Frame PopUndoFrame()
        {
            // Tests the non-ignored count rather than the list size, so a list holding only
            // ignored frames yields null; otherwise index 0 is removed whether it is ignored or
            // not, and Undo skips the ignored ones.
            if (UndoFrameCount <= 0)
            {
                return null;
            }
            var frame = _undoStack[0];
            _undoStack.RemoveAt(0);
            return frame;
        }

        public void OpenUndoFrame(string nameOfAction = "")
        {
            // A new top-level action empties the redo history; frames opened by Undo and Redo
            // leave it intact so the redo stack survives the replay.
            if (!_undoInProgress && !_redoInProgress)
            {
                _redoStack.Clear();
            }
            // The new frame links to the currently open one as its outer frame, which
            // CloseUndoFrame and CancelFrame return to.
            _currentFrame = new Frame(nameOfAction, _currentFrame);
        }

        public void CloseUndoFrame()
        {
            ModifiedTime = DateTime.Now;
            if (_currentFrame == null)
            {
                throw new Exception("CloseUndoFrame: no frame open.");
            }
            // A nested frame becomes a single change in its parent, and only closing the outermost
            // frame reaches a stack; during Redo _undoInProgress is false, so the frame Redo opens
            // lands on the undo list.
            var parent = _currentFrame.OuterFrame;
            if (parent != null)
            {
                parent.AddChange(_currentFrame);
            }
            else if (_undoInProgress)
            {
                _redoStack.Push(_currentFrame);
            }
            else
            {
                PushUndoFrame(_currentFrame);
            }
            _currentFrame = parent;
        }

        public void CancelFrame(bool undo = false)
        {
            if (_currentFrame == null)
            {
                throw new Exception("CancelFrame: no frame open.");
            }
            // Rolls back the open frame's changes with recording paused, so the rollbacks add
            // nothing to any frame; CancellInProgress reads true while they run.
            if (undo)
            {
                _cancellInProgress = true;
                _paused = true;
                _currentFrame.Undo();
                _paused = false;
                _cancellInProgress = false;
            }
            if (_currentFrame != null)
            {
                // The cancelled frame is dropped by moving to its parent without being added
                // anywhere; when undo is false, its changes stay applied but can no longer be
                // undone.
                var parent = _currentFrame.OuterFrame;
                _currentFrame = parent;
            }
        }

        public string FrameName()
        {
            if (IsFrameOpen())
            {
                return _currentFrame.FrameName;
            }
            return "";
        }

        public bool IsFrameOpen()
        {
            return _currentFrame != null;
        }

        public void Undo(bool preserveRedo = true)
        {
            // Closes every open frame first, so pending edits are committed and, if they hold
            // changes, become the frame this call undoes.
            while (_currentFrame != null)
            {
                CloseUndoFrame();
            }
            var frame = PopUndoFrame();
            // && binds tighter than ||: ignored frames are always skipped, and empty ones only
            // when preserveRedo is true; with preserveRedo false an empty frame is popped and
            // replayed as a no-op.
            while (frame != null && (frame.Ignore || frame.Changes.Count == 0 && preserveRedo != false))
            {
                frame = PopUndoFrame();
            }
            if (frame != null)
            {
                _undoInProgress = true;
                // With preserveRedo false no frame is open while the rollbacks run, so
                // CanAddChange is false, nothing is recorded and the redo stack gets nothing.
                if (preserveRedo)
                {
                    // A frame named "Add Section" (compared case-insensitively) keeps that name
                    // through undo, and Redo checks for the same name, so it survives round trips;
                    // every other frame gets a generic name.
                    if (frame.FrameName != null && String.Compare(frame.FrameName, "Add Section", true) == 0)
                    {
                        OpenUndoFrame("Add Section");
                    }
                    else
                    {
                        OpenUndoFrame("Undo last operation");
                    }
                }
                frame.Undo();
                if (preserveRedo)
                {
                    CloseUndoFrame();
                }
                _undoInProgress = false;
            }
        }

        public void Redo()
        {
            while (_currentFrame != null)
            {
                CloseUndoFrame();
            }
            Frame frame = null;
            // Pops until a non-ignored frame is found: with an ignored frame on top of a live one,
            // both are popped and the live one is replayed. If RedoFrameCount is zero at the
            // start, nothing is popped, even if ignored frames remain.
            while (frame == null && RedoFrameCount > 0 || frame != null && frame.Ignore)
            {
                frame = _redoStack.Pop();
            }
            if (frame != null)
            {
                _redoInProgress = true;
                // String.Compare orders null before any string, so a null FrameName falls to the
                // generic name without throwing.
                if (String.Compare(frame.FrameName, "Add Section", true) == 0)
                {
                    OpenUndoFrame("Add Section");
                }
                else
                {
                    OpenUndoFrame("Redo last operation");
                }
                // Runs the changes recorded while the matching undo ran; the closing frame then
                // goes onto the undo list, and OpenUndoFrame left the redo stack intact because
                // _redoInProgress is set.
                frame.Undo();
                CloseUndoFrame();
                _redoInProgress = false;
            }
        }

        //
        // Helpers
        //
        protected bool CanAddChange()
        {
            // Changes arriving with no open frame or while paused are dropped, not queued.
            return IsFrameOpen() && !_paused;
        }

        protected void AddChange(IUndo undo)
        {
            if (CanAddChange())
            {
                _currentFrame.AddChange(undo);
            }
        }

        protected void AddChange(int uid, int fieldToken, IUndo change, bool doNotCompress = false)
        {
            if (CanAddChange())
            {
                _currentFrame.AddChange(uid, fieldToken, change, doNotCompress);
            }
        }

        protected void AddIndexedChange(ulong uid, ulong fieldToken, int idx, IUndo change, bool doNotCompress = false)
        {
            if (CanAddChange())
            {
                _currentFrame.AddIndexedChange(uid,fieldToken,idx,change,doNotCompress);
            }
        }
        
        //
        // Add Change to current frame
        //
        public void AddUndoOperation<T>(T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            // Checking before construction avoids building an op object that AddChange would
            // discard anyway.
            if (CanAddChange())
            {
                AddChange(new UndoOp<T>(oldVal, r, onObject));
            }
        }

        public void AddUndoOperation<T>(int uid, int fieldToken, T oldVal, RollbackAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (CanAddChange())
            {
                AddChange(uid, fieldToken, new UndoOp<T>(oldVal, r, onObject), doNotCompress);
            }

        }

        public void AddUndoOperation<T>(int uid, int fieldToken, int idx, T oldVal, RollbackIndexedAction<T> r, ICadObject onObject = null, bool doNotCompress = false)
        {
            if (CanAddChange())
            {
                // uid and fieldToken are widened to ulong for AddIndexedChange; the index is
                // stored in the op and also handed to the frame.
                AddIndexedChange((ulong) uid, (ulong) fieldToken, idx, new IndexedUndoOp<T>(idx, oldVal, r, onObject), doNotCompress);
            }
        }

        /// <summary>
        /// For rollbacks that need no stored value: the delegate takes no arguments, so whatever it
        /// restores must come from the delegate itself.
        /// </summary>
        public void AddUndoOperation(RollbackPropAction r, ICadObject onObject = null)
        {
            if (CanAddChange())
            {
                AddChange(new PropUndoOp(r, onObject));
            }
        }
    }
}
