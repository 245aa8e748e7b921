/*
 * A generic min-heap kept in a List, where the children of index i sit at 2i+1 and 2i+2; Enqueue
 * sifts the new item up and Dequeue sifts the moved last item down.
 */
using System;
using System.Collections.Generic;

namespace Game.HexGrids
{
    /// <summary>
    /// Binary min-heap ordered by the given comparison: Dequeue returns the smallest item, e.g. the
    /// node of lowest cost for (a, b) => a.Cost.CompareTo(b.Cost). Equal items leave in no set order.
    /// </summary>
    public class PriorityQueue<T>
    {
        private readonly List<T> _items;
        private readonly Comparison<T> _comparison;

        public int Count => _items.Count;

        /// <summary>
        /// Capacity only presizes the list; the queue still grows past it.
        /// </summary>
        public PriorityQueue(Comparison<T> comparison, int capacity)
        {
            _comparison = comparison;
            _items = new List<T>(capacity);
        }

        public void Enqueue(T item)
        {
            _items.Add(item);
            int child = _items.Count - 1;
            while (child > 0)
            {
                // Example: the child at index 5 or 6 has its parent at index 2.
                int parent = (child - 1) / 2;
                if (_comparison(_items[child], _items[parent]) >= 0)
                {
                    break;
                }

                (_items[child], _items[parent]) = (_items[parent], _items[child]);
                child = parent;
            }
        }

        /// <summary>
        /// On an empty queue the read of _items[0] throws the List index exception.
        /// </summary>
        public T Dequeue()
        {
            T first = _items[0];
            int last = _items.Count - 1;
            // The last item fills the root and then sinks; with a single item it is copied onto
            // itself and removed, which leaves the list empty and skips the loop.
            _items[0] = _items[last];
            _items.RemoveAt(last);

            int parent = 0;
            while (true)
            {
                int smallest = parent;
                int left = parent * 2 + 1;
                int right = left + 1;
                if (left < _items.Count && _comparison(_items[left], _items[smallest]) < 0)
                {
                    smallest = left;
                }

                if (right < _items.Count && _comparison(_items[right], _items[smallest]) < 0)
                {
                    smallest = right;
                }

                if (smallest == parent)
                {
                    break;
                }

                (_items[parent], _items[smallest]) = (_items[smallest], _items[parent]);
                parent = smallest;
            }

            return first;
        }
    }
}
