/*
 * Search-time record for one grid cell during an A* run, holding its costs, parent link and heap
 * slot.
 */
using System;
using UnityEngine;

namespace Pathfinding
{
    public class SearchNode : IComparable<SearchNode>
    {
        public Vector2Int GridPosition;
        public Vector3 WorldPosition;
        public int GCost;
        public int HCost;
        public SearchNode Parent;
        public int HeapIndex;

        public int FCost => HCost + GCost;

        public SearchNode(GraphNode graphNode, SearchNode parent = null)
        {
            Init(graphNode, parent);
        }

        /// <summary>
        /// Init copies only position and parent, so costs and HeapIndex keep their values.
        /// </summary>
        public void Init(GraphNode graphNode, SearchNode parent = null)
        {
            GridPosition = graphNode.gridPosition;
            WorldPosition = graphNode.worldPosition;
            Parent = parent;
        }

        /// <summary>
        /// The comparison is negated, so a node with lower FCost, or equal FCost and lower HCost,
        /// compares as greater.
        /// </summary>
        public int CompareTo(SearchNode nodeToCompare)
        {
            int compare = FCost.CompareTo(nodeToCompare.FCost);
            if (compare == 0) {
                compare = HCost.CompareTo(nodeToCompare.HCost);
            }

            return -compare;
        }
    }
}
