/*
 * Groups undo records into one frame that is undone as a unit, newest record first; OuterFrame
 * links a frame to an enclosing one. The keyed AddChange and AddIndexedChange keep only the first
 * record per object field, or per field element, within the frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework;

namespace Framework.Undo
{
    class Frame : IUndo
    {
        internal string FrameName;
        internal Frame OuterFrame;

        internal Stack<IUndo> Changes = new Stack<IUndo>();
        /// <summary>
        /// Also true for an empty frame, since All over no items is true.
        /// </summary>
        public bool Ignore { get { return Changes.All(change => change.Ignore); } }

        private readonly Dictionary<ulong, List<int>> _compressionMap = new Dictionary<ulong,List<int>>();

        public Frame(string frameName = "", Frame outerFrame = null)
        {
            FrameName = frameName;
            OuterFrame = outerFrame;
        }

        public void Undo()
        {
            // Popping empties the frame, so a second Undo does nothing except update ModifiedTime.
            while (Changes.Count > 0)
            {
                IUndo change = Changes.Pop();
                if (change.Ignore)
                    continue; // there's nothing to do.
                change.Undo();
            }
            UndoManager.ModifiedTime = DateTime.Now;
        }
        public void AddChange(IUndo change)
        {
            Changes.Push(change);
        }


        public void AddChange(int uid, int fieldToken, IUndo change, bool doNotCompress = false)
        {
            // uid fills the upper 32 bits and fieldToken the lower 32, cast through uint so a
            // negative token does not sign-extend. For example, uid 5 with token -1 gives
            // 0x00000005FFFFFFFF.
            ulong key = ((ulong)uid << 32) | ((uint)fieldToken);

            if (!doNotCompress && _compressionMap.ContainsKey(key))
            {
                // already set once within this frame. no need to set it again.
                return;
            }
            // The key is recorded even when doNotCompress is set, so a later compressed call for
            // the same field is dropped.
            _compressionMap[key] = null;

            Changes.Push(change);
        }

        public void AddIndexedChange(ulong uid, ulong fieldToken, int idx, IUndo change, bool doNotCompress = false)
        {
            ulong key = (uid << 32) | fieldToken;
            if (_compressionMap.ContainsKey(key))
            {
                List<int> indexList = _compressionMap[key];

                // doNotCompress only skips the duplicate test; the index is still appended and the
                // change pushed.
                if (!doNotCompress && indexList.Any(i => (idx == i)))
                {
                    // already set once within this frame. no need to set it again.
                    return;
                }
                indexList.Add(idx);
                Changes.Push(change);
            }
            else
            {
                List<int> indexList = new List<int>() { { idx } };
                _compressionMap[key] = indexList;
                Changes.Push(change);
            }
        }
    }
}
