using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

namespace Game.World.Players.Units.PathFinders
{
    public class TurnPath
    {
        #region VARIABLES

        public List<PathNode>       walkablePath         = new List<PathNode>();
        public List<List<PathNode>> notWalkablePaths     = new List<List<PathNode>>();
        public Vector3              targetPosition;

        #endregion

        public int Count => walkablePath.Count;

        public PathNode this[int i] => walkablePath[i];

        public bool IsEmpty =>
            !walkablePath.Any() && !notWalkablePaths.Any();

        public void Init(Vector3 targetPosition, Path path, float pointsLeft, float maxCostPerTurn)
        {
            // An invalid path keeps the old walkable segment and only updates the target.
            if (!path.IsValid)
            {
                this.targetPosition = targetPosition;

                return;
            }

            notWalkablePaths = new List<List<PathNode>>();

            // The target becomes the last waypoint, which may differ from the requested point when
            // it was snapped.
            this.targetPosition = path.WayPoints.Last().worldPosition;

            SplitPath(path, pointsLeft, maxCostPerTurn);
        }

        public bool HasWalkablePath()
        {
            return walkablePath.Any();
        }

        public bool HasNotWalkablePaths()
        {
            return notWalkablePaths.Any();
        }

        private void SplitPath(Path path, float pointsLeft, float maxCostPerTurn)
        {
            if (!path.IsValid || path.WayPoints.Count == 0)
            {
                return;
            }

            // Starts at 1 because waypoint 0 is the unit's own tile and costs nothing.
            int index   = 1;
            // The first segment is limited by points left this turn, each later one by a full
            // turn's budget.
            walkablePath = GetSubPath(path, pointsLeft, ref index);

            while (index < path.WayPoints.Count)
            {
                var nodes = GetSubPath(path, maxCostPerTurn, ref index);

                // A node costing more than a full turn gets a segment of its own.
                if (nodes.Count == 0)
                {
                    var node = path.WayPoints[index];
                    float nodeCost = node.penalty;
                    nodes.Add(new PathNode(node.worldPosition, nodeCost));
                    index++;
                }

                notWalkablePaths.Add(nodes);
            }
        }

        private List<PathNode> GetSubPath(Path path, float maxCost, ref int index)
        {
            List<PathNode> subPath = new List<PathNode>();

            float cost = 0;
            while (index < path.WayPoints.Count)
            {
                var node = path.WayPoints[index];

                float nodeCost = node.penalty;

                // Zero-penalty nodes still cost 1, so each step always spends points and the loop
                // always ends.
                if (nodeCost == 0)
                {
                    nodeCost = 1;
                }

                cost += nodeCost;
                // A node that would exceed the budget is not added and index stays on it, so it
                // starts the next segment. Example: costs 1,2,3 with budget 3 give segments [1,2]
                // and [3]. A single node costing more than maxCost makes an empty segment without
                // advancing, so SplitPath places such a node in a segment of its own.
                if (cost > maxCost)
                {
                    break;
                }

                subPath.Add(new PathNode(node.worldPosition, nodeCost));

                index++;
            }

            return subPath;
        }
    }
}
