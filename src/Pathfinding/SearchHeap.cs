namespace Pathfinding
{
    /// <summary>
    /// A* open set: a binary heap of search nodes of fixed capacity. Each node keeps its slot in
    /// HeapIndex; since SearchNode.CompareTo ranks the lower cost as greater, the root (taken by
    /// RemoveFirst) is the node with the lowest FCost, ties going to the lower HCost.
    /// </summary>
    public class SearchHeap
    {
        private readonly SearchNode[] _items;
        private int _count;

        public int Count => _count;

        public SearchHeap(int maxSize)
        {
            _items = new SearchNode[maxSize];
        }

        public void Add(SearchNode node)
        {
            node.HeapIndex = _count;
            _items[_count] = node;
            _count++;
            SortUp(node);
        }

        public SearchNode RemoveFirst()
        {
            SearchNode first = _items[0];
            _count--;
            _items[0] = _items[_count];
            _items[0].HeapIndex = 0;
            _items[_count] = null;
            if (_count > 0)
            {
                SortDown(_items[0]);
            }

            return first;
        }

        /// <summary>
        /// Called after a node's cost dropped, so it can only move towards the root. A node already
        /// taken out is left alone, which keeps the heap intact.
        /// </summary>
        public void UpdateItem(SearchNode node)
        {
            if (node.HeapIndex < _count && _items[node.HeapIndex] == node)
            {
                SortUp(node);
            }
        }

        private void SortUp(SearchNode node)
        {
            while (node.HeapIndex > 0)
            {
                SearchNode parent = _items[(node.HeapIndex - 1) / 2];
                if (node.CompareTo(parent) <= 0)
                {
                    return;
                }

                Swap(node, parent);
            }
        }

        private void SortDown(SearchNode node)
        {
            while (true)
            {
                int left = node.HeapIndex * 2 + 1;
                int right = left + 1;
                if (left >= _count)
                {
                    return;
                }

                int best = right < _count && _items[right].CompareTo(_items[left]) > 0 ? right : left;
                if (node.CompareTo(_items[best]) >= 0)
                {
                    return;
                }

                Swap(node, _items[best]);
            }
        }

        private void Swap(SearchNode a, SearchNode b)
        {
            _items[a.HeapIndex] = b;
            _items[b.HeapIndex] = a;
            (a.HeapIndex, b.HeapIndex) = (b.HeapIndex, a.HeapIndex);
        }
    }
}
