/*
 * Queue contract with Enqueue, Dequeue and Peek that can also be enumerated and used as an
 * ICollection.
 */
using System.Collections;
using System.Collections.Generic;

namespace WpfDX.Collections
{
    internal interface IUniqueQueue<T> :
        IEnumerable<T>, ICollection
    {
        void Enqueue(T item);
        T Dequeue();
        T Peek();
    }
}
