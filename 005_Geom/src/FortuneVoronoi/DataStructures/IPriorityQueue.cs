/*
 * Priority queue contract: Enqueue returns an int, which Update takes back as an index.
 */
using System.Collections;
using System.Collections.Generic;

namespace Geom.FortuneVoronoi.DataStructures
{
    interface IPriorityQueue<T> : ICollection, IEnumerable<T>
    {
        int Enqueue(T item);
        T Dequeue();
        T Peek();
        void Update(int index);
    }
}
