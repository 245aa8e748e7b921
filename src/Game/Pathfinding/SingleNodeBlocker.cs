// This script blocks the nodes below it from being walkable
using Pathfinding;
using Game.World.Players.Units;
using UnityEngine;


namespace Game.Pathfinding
{
    /// <summary>
    /// Marks the pathfinding node closest to this object as unwalkable while the object is enabled.
    /// When guard is set, it also flags that node's neighbours as guarded by this object.
    /// </summary>
    public class SingleNodeBlocker : MonoBehaviour
    {

        /// <summary>
        /// The locked node is remembered so that Unblock frees the same node even after the object
        /// has moved; if none is stored, Unblock falls back to the node nearest the current
        /// position.
        /// </summary>
        private GraphNode lockedNode;

        public bool guard = false;
        public void BlockAtCurrentPosition()
        {
            
            // Releases the previous node first, so re-blocking after a move does not leave the old
            // node blocked.
            Unblock();
            if (PathFinder.Instance == null)
            {
                Debug.LogWarning(gameObject.name + " PathFinder.Instance is null");
                return;
            }
            // The predicate accepts every node, so a node that is already unwalkable can be chosen
            // and locked again.
            lockedNode = PathFinder.Instance.GetClosest(transform.position, (x => true));

            if (lockedNode == null)
                return;
                
            lockedNode.Walkable = false;
            
            if (guard)
            {
                var unit = GetComponent<Unit>();
                // Neighbours are guarded only when there is no Unit component or the unit is not
                // in battle.
                if (unit == null || unit.inBattle == false)
                {
                    foreach (var neigh in PathFinder.Instance.GetNeighbours(lockedNode))
                    {
                        neigh.isGuarded = true;
                        neigh.GuardedBy = gameObject;
                    }
                }
            }
        }

        public void Unblock()
        {
            if (PathFinder.Instance == null)
                return;
            if (lockedNode == null)
                lockedNode = PathFinder.Instance.GetClosest(transform.position, (x => true));
            if (lockedNode == null)
                return;
            
            lockedNode.Walkable = true;
            // Guard marks are cleared only where this object set them, so neighbours marked by
            // others stay guarded.
            if (guard)
            {
                foreach (var neigh in PathFinder.Instance.GetNeighbours(lockedNode))
                {
                    if (neigh.GuardedBy != gameObject)
                        continue;
                    neigh.isGuarded = false;
                    neigh.GuardedBy = null;
                }
            }
        }

        private void Start()
        {
            BlockAtCurrentPosition();
        }
        /// <summary>
        /// OnEnable runs before Start, so on first activation blocking happens twice; the second
        /// call unblocks and relocks the same node.
        /// </summary>
        private void OnEnable()
        {

            BlockAtCurrentPosition();
        }

        private void OnDisable()
        {

            Unblock();
        }
    }
}
