/*
 * Holds one grid cell's walkability, penalty and guard state, serialized inside the graph's node
 * array. The blocked flag takes precedence over the walkable flag.
 */
using System;
using Game.World;
using UnityEngine;

namespace Pathfinding
{
    [Serializable]
    public class GraphNode
    {
        [SerializeField] private bool walkable;
        [SerializeField] private bool isBlocked;
        public float penalty;
        public bool isGuarded;
        public Vector3 worldPosition;
        public Vector2Int gridPosition;
        [SerializeField] private GameObject guardedBy;
        public BaseWorldObject guardedByBaseWorldObject;

        public bool Walkable
        {
            // A blocked cell always reads as unwalkable, whatever walkable holds.
            get => !isBlocked && walkable;
            set
            {
                // Writes are ignored while the cell is blocked, so only IsBlocked can reopen it.
                // Clearing IsBlocked then exposes the last stored walkable value.
                if (isBlocked) return;
                walkable = value;
            }
        }

        public bool IsBlocked
        {
            get => isBlocked;
            set => isBlocked = value;
        }

        public GameObject GuardedBy
        {
            get => guardedBy;
            set
            {
                // The BaseWorldObject component is cached for the pathfinder's neighbour test. It
                // is null when guardedBy is null or has no such component.
                guardedBy = value;
                if (guardedBy != null) {
                    guardedByBaseWorldObject = guardedBy.GetComponent<BaseWorldObject>();
                } else {
                    guardedByBaseWorldObject = null;
                }
            }
        }

        public GraphNode(Vector2Int gridPosition, Vector3 worldPosition, bool walkable, bool isBlocked, float penalty)
        {
            this.gridPosition = gridPosition;
            this.worldPosition = worldPosition;
            this.walkable = walkable;
            this.isBlocked = isBlocked;
            this.penalty = penalty;
        }
    }
}
