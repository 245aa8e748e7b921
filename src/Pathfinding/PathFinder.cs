/*
 * Runs A* searches over a set of Graph grids and answers position queries by routing them to the
 * first graph whose bounds contain the point. Create must run first to build every graph from the
 * shared tilemap group. GetPath fills a Path object: it picks the graph that contains the
 * destination, snaps both ends to nodes, expands neighbours kept in a SearchHeap, and stores the
 * retraced waypoints. Each step's cost is an octile distance scaled by manhattanCost and
 * manhattanDiagonalCost, plus the cell's penalty scaled by penaltyMul.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CreativeSpore.SuperTilemapEditor;
using Game.World.Players.Units;
using UnityEngine;

namespace Pathfinding
{
    public class PathFinder : MonoBehaviourSingleton<PathFinder>
    {
        public List<Graph> graphs = new List<Graph>();
        public TilemapGroup tilemapGroup;
        public float penaltyMul = 1f;
        public float manhattanCost = 1f;
        public float manhattanDiagonalCost = Mathf.Sqrt(2);

        public void Create()
        {
            foreach (var graph in graphs) {
                graph.Create(tilemapGroup);
            }
        }

        public Path GetPath(Vector3 from, Vector3 to, Unit unit)
        {
            var path = new Path();
            // The job is invoked directly on the calling thread, so the Path comes back already
            // filled in, except when the search returns early without calling Init.
            ThreadStart job = () => GetPath(path, from, to, unit);
            job.Invoke();
            return path;
        }

        public Path GetEmpty()
        {
            var path = new Path();
            path.Init(new List<GraphNode>(), false);
            return path;
        }
        
        
        private void GetPath(Path path, Vector3 from, Vector3 to, Unit unit, Func<GraphNode, bool> expression = null)
        {
            if (expression == null) {
                expression = x => x.Walkable;
            }

            // Only the destination's graph is searched, and the start is snapped into that same
            // graph even if it lies outside it. When no graph contains the destination, Init never
            // runs, so the Path stays not ready with null waypoints.
            var graph = graphs.FirstOrDefault(x => x.Contains(to));
            if (graph == null) {
                return;
            }

            // The start is snapped with no filter, so it may be an unwalkable cell. The target
            // must pass the filter, and ties between candidate targets go to the one nearer the
            // start.
            var closest = graph.GetClosest(from);
            var closestTo = graph.GetClosest(to, expression, from);
            path.Target = closestTo;
            // Target is stored before this check, so callers can read it even when no search runs.
            if (closest == null || closestTo == null) {
                return;
            }

            var root = new SearchNode(closest);
            var open = new SearchHeap(graph.MaxSize);
            var openMap = new Dictionary<Vector2Int, SearchNode>();
            // openMap and closed are keyed by grid position, not by node object.
            var closed = new HashSet<Vector2Int>();
            open.Add(root);
            var last = root;
            bool success = false;
            while (open.Count > 0) {
                last = open.RemoveFirst();
                if (last.GridPosition == closestTo.gridPosition) {
                    success = true;
                    break;
                }

                var neighbours = graph.GetNeighbours(last.GridPosition);
                foreach (var neighbour in neighbours) {
                    // Because && binds tighter than ||, a neighbour fails when it is unwalkable,
                    // or when it is guarded by another object while being neither the target nor
                    // guarded by the target's guard, or when it is already closed.
                    if (!neighbour.Walkable || neighbour.isGuarded &&
                        neighbour.GuardedBy.GetInstanceID() != unit.gameObject.GetInstanceID() &&
                        neighbour.gridPosition != closestTo.gridPosition &&
                        (closestTo.GuardedBy == null ||
                         neighbour.GuardedBy.GetInstanceID() != closestTo.GuardedBy.GetInstanceID()) ||
                        closed.Contains(neighbour.gridPosition)) {
                        // A failing neighbour is still expanded when its guard has a
                        // BaseWorldObject that is not an enemy of the unit's player and the cell
                        // is walkable. Otherwise it is closed and skipped.
                        if (neighbour.guardedByBaseWorldObject == null ||
                            neighbour.guardedByBaseWorldObject.IsEnemyTo(unit.Player) || !neighbour.Walkable) {
                            closed.Add(neighbour.gridPosition);
                            continue;
                        }
                    }

                    bool isInOpen = true;
                    if (!openMap.TryGetValue(neighbour.gridPosition, out var neighbourNode)) {
                        neighbourNode = new SearchNode(neighbour, last);
                        isInOpen = false;
                    }

                    // With the default costs, a straight step of 1 unit costs 1 and a (1,1)
                    // diagonal costs round(2 - 0.59) = 1. Each step then adds ceil(penalty *
                    // penaltyMul), so a base penalty of 1 adds 1.
                    int nodeGCost = last.GCost + GetDistance(last.WorldPosition, neighbourNode.WorldPosition) +
                                    Mathf.CeilToInt(neighbour.penalty * penaltyMul);
                    // Costs and parent change only for a new node or a cheaper route. A node
                    // already in the heap is re-sorted with UpdateItem.
                    if (!isInOpen || nodeGCost < neighbourNode.GCost) {
                        neighbourNode.GCost = nodeGCost;
                        neighbourNode.HCost = GetDistance(neighbourNode.WorldPosition, closestTo.worldPosition);
                        neighbourNode.Parent = last;
                        if (!isInOpen) {
                            openMap.Add(neighbour.gridPosition, neighbourNode);
                            open.Add(neighbourNode);
                        } else {
                            open.UpdateItem(neighbourNode);
                        }
                    }
                }
            }

            // If the search fails, last is the final node popped, so the waypoints lead toward it
            // and the Path is marked invalid.
            var wayPoints = RetracePath(last, graph);
            path.Init(wayPoints, success);
        }

        /// <summary>
        /// Walks parent links back from the end, then reverses them to give start-to-end order,
        /// including the start cell.
        /// </summary>
        private List<GraphNode> RetracePath(SearchNode endNode, Graph graph)
        {
            var path = new List<GraphNode>();
            var node = endNode;
            while (node != null) {
                path.Add(graph[node.GridPosition.x, node.GridPosition.y]);
                node = node.Parent;
            }

            path.Reverse();

            return path;
        }

        /// <summary>
        /// The first graph in list order that contains the point is used, and the result is null
        /// when none does.
        /// </summary>
        public GraphNode GetClosest(Vector3 worldPosition, Func<GraphNode, bool> expression = null, Vector3? from = null)
        {
            var graph = graphs.FirstOrDefault(x => x.Contains(worldPosition));
            return graph?.GetClosest(worldPosition, expression, from);
        }

        public List<GraphNode> GetNeighbours(GraphNode graphNode)
        {
            var graph = graphs.FirstOrDefault(x => x.Contains(graphNode.worldPosition));
            return graph?.GetNeighbours(graphNode.gridPosition);
        }

        /// <summary>
        /// Octile distance. Example: dx 3 and dy 1 with default costs give 1*4 + (1.414 - 2)*1 =
        /// 3.41, rounded to 3.
        /// </summary>
        private int GetDistance(Vector3 from, Vector3 to)
        {
            float dx = Mathf.Abs(from.x - to.x);
            float dy = Mathf.Abs(from.y - to.y);
            return Mathf.RoundToInt(manhattanCost * (dx + dy) +
                                    (manhattanDiagonalCost - 2 * manhattanCost) * Mathf.Min(dx, dy));
        }

        public GameObject GuardedBy(Vector3 worldPosition)
        {
            Graph graph = graphs.FirstOrDefault(x => x.Contains(worldPosition));
            if (graph == null) {
                return null;
            }

            return graph.GuardedBy(worldPosition);
        }
    }
}
