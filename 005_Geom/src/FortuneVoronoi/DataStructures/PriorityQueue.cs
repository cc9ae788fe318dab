/*
 * Keeps a binary min-heap in one list: the children of index i sit at 2i+1 and 2i+2, and its
 * parent at (i-1)/2. Enqueue appends and sifts up, Dequeue moves the last item to the root and
 * sifts down, and Update restores order at a given index after that item's key changed in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Geom.FortuneVoronoi.DataStructures
{
    /// <summary>
    /// Binary min-heap: Dequeue and Peek give the smallest item by Comparer&lt;T&gt;.Default.
    /// Enumeration is in heap order, not sorted.
    /// </summary>
    internal class PriorityQueue<T> : IPriorityQueue<T>
    {
        readonly List<T> _heap = new List<T>();
        readonly IComparer<T> _cmp = Comparer<T>.Default;

        public int Count { get { return _heap.Count; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }

        /// <summary>
        /// Returns the item's final index; e.g. enqueuing 1 into [2,5,3] appends it at 3, swaps it
        /// past 5 and then 2, and returns 0.
        /// </summary>
        public int Enqueue(T item)
        {
            _heap.Add(item);
            return SiftUp(_heap.Count - 1);
        }

        public T Dequeue()
        {
            T top = Peek();
            int last = _heap.Count - 1;
            // With one item left this copies it onto itself, the removal empties the list, and
            // SiftDown is skipped.
            _heap[0] = _heap[last];
            _heap.RemoveAt(last);
            if (_heap.Count > 0)
                SiftDown(0);
            return top;
        }

        public T Peek()
        {
            if (_heap.Count == 0)
                throw new InvalidOperationException("The queue is empty.");
            return _heap[0];
        }

        public void Update(int index)
        {
            // Only one direction can move the item: if SiftUp leaves it in place, SiftDown checks
            // it against its children.
            SiftDown(SiftUp(index));
        }

        int SiftUp(int i)
        {
            // The comparison is strict, so an item equal to its parent stops below it.
            while (i > 0 && _cmp.Compare(_heap[i], _heap[(i - 1) / 2]) < 0)
            {
                Swap(i, (i - 1) / 2);
                i = (i - 1) / 2;
            }
            return i;
        }

        void SiftDown(int i)
        {
            while (true)
            {
                int min = i, l = 2 * i + 1, r = l + 1;
                if (l < _heap.Count && _cmp.Compare(_heap[l], _heap[min]) < 0) min = l;
                if (r < _heap.Count && _cmp.Compare(_heap[r], _heap[min]) < 0) min = r;
                if (min == i)
                    return;
                Swap(i, min);
                i = min;
            }
        }

        void Swap(int a, int b)
        {
            T t = _heap[a];
            _heap[a] = _heap[b];
            _heap[b] = t;
        }

        public void CopyTo(Array array, int index) { ((ICollection)_heap).CopyTo(array, index); }
        public IEnumerator<T> GetEnumerator() { return _heap.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
