/*
 * Runs grid searches for a BattleUnit using caller-supplied cost and walkability callbacks.
 * FindPath is a weighted A* that falls back to the expanded hex nearest the goal, and GetPath
 * rebuilds its route, trimming tail hexes the unit cannot stand on. GetPossiblePaths is a
 * cost-bounded Dijkstra flood returning the hexes the unit could move to. IsWalkable widens each
 * walkability test to two hexes for units larger than one hex, taking the extra hex from the
 * facing direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using UnityEngine;
using Utils;

namespace Game.HexGrids
{
    public delegate float HeuristicFunc(HexCoordinates a, HexCoordinates b);
    
    public class HexPathFinder
    {
        private readonly HexCostFunc _hexCost;
        private readonly HeuristicFunc _heuristic;
        private readonly HexIsWalkableFunc _hexIsWalkable;
        private readonly float _heuristicWeight;
        private readonly int _maxIterations;
        
        /// <summary>
        /// Only the cost callback is required; the heuristic defaults to hex distance. The default
        /// weight 0.05 keeps the search close to Dijkstra: a hex 10 steps from the goal adds only
        /// 0.5 to its priority.
        /// </summary>
        public HexPathFinder(HexCostFunc hexCostFunc, HexIsWalkableFunc hexIsWalkable, float heuristicWeight = 0.05f, int maxIterations = 10000, HeuristicFunc heuristicFunc = null)
        {
            _hexCost = hexCostFunc ?? throw new ArgumentNullException(nameof(hexCostFunc));
            _heuristic = heuristicFunc ?? ((a, b) => a.GetDistance(b));
            _heuristicWeight = heuristicWeight;
            _maxIterations = maxIterations;
            _hexIsWalkable = hexIsWalkable;
        }

        /// <summary>
        /// Moves a target the unit cannot end on to its left neighbour, else its right neighbour,
        /// testing with the unit's current x facing; if neither passes, the original target is
        /// returned, so the result is not guaranteed standable.
        /// </summary>
        public HexCoordinates GetClosesWalkable(HexCoordinates target, BattleUnit battleUnit)
        {
            if (!IsWalkable(target, battleUnit, battleUnit.xFaceDir > 0 ? Direction.E : Direction.W, true))
            {
                if (IsWalkable(HexagonMath.GetLeftNeighbour(target), battleUnit, battleUnit.xFaceDir > 0 ? Direction.E : Direction.W, true))
                {
                    target = HexagonMath.GetLeftNeighbour(target);
                }
                else if (IsWalkable(HexagonMath.GetRightNeighbour(target), battleUnit, battleUnit.xFaceDir > 0 ? Direction.E : Direction.W, true))
                {
                    target = HexagonMath.GetRightNeighbour(target);
                }
            }

            return target;
        }

        public HexPathResult FindPath(HexCoordinates start, HexCoordinates end, BattleUnit battleUnit)
        {
            // Same start and end succeed with a null Path rather than an empty list, and zero
            // cost.
            if (start == end)
                return new HexPathResult(null, 0f, true);

            var cameFrom = new Dictionary<HexCoordinates, HexCoordinates>();
            var frontier = new PriorityQueue<Node>((a, b) => a.Cost.CompareTo(b.Cost), 32);
            var costTable = new Dictionary<HexCoordinates, float>();

            var iterations = 0;
            var pathFound = false;

            // HexCoordinates.Zero is only a placeholder parent, since GetPath stops on reaching
            // start; cameFrom and costTable always gain the same keys here.
            cameFrom.Add(start, HexCoordinates.Zero);
            frontier.Enqueue(new Node(start, 0f));
            costTable.Add(start, 0f);

            var lastClosest = start;
            var closestDistToTarget = start.GetDistance(end);

            while (frontier.Count > 0 && !pathFound)
            {
                // The check precedes the increment, so up to _maxIterations + 1 nodes are expanded
                // before the search gives up.
                if (iterations > _maxIterations)
                    break;

                iterations++;

                var cur = frontier.Dequeue();
                var curCoord = cur.Coords;
                // The accumulated cost comes from costTable, not the node's priority, so an older
                // queue entry for a since-improved hex expands with its best known cost.
                var curCost = costTable[curCoord];

                var dist = curCoord.GetDistance(end);

                if (dist < closestDistToTarget)
                {
                    closestDistToTarget = dist;
                    lastClosest = curCoord;
                }

                foreach (var nCoord in HexagonMath.GetNeighbours(curCoord))
                {
                    var cost = _hexCost(nCoord, battleUnit);

                    if (float.IsPositiveInfinity(cost))
                        continue;

                    var newCost = curCost + cost;

                    if (cameFrom.ContainsKey(nCoord) && costTable[nCoord] <= newCost)
                        continue;

                    cameFrom[nCoord] = curCoord;
                    costTable[nCoord] = newCost;
                    frontier.Enqueue(new Node(nCoord, newCost + _heuristicWeight * _heuristic(nCoord, end)));

                    // The search stops as soon as end is first relaxed as a neighbour, not when it
                    // is dequeued.
                    if (nCoord == end)
                        pathFound = true;
                }
            }

            // On failure the route goes to the expanded hex with the smallest hex distance to end,
            // which is start if nothing closer was expanded; it has a costTable entry because it
            // was dequeued.
            if (!pathFound)
                end = lastClosest;

            return new HexPathResult(GetPath(start, end, cameFrom, battleUnit), costTable[end], pathFound);
        }

        /// <summary>
        /// Floods from start while accumulated cost stays within maxCost, accepting only neighbours
        /// IsWalkable allows in either facing, and requeuing a hex only when reached more cheaply.
        /// With cost 1 per hex and maxCost 2, hexes up to two steps away are reached, then filtered
        /// to those the unit can end on.
        /// </summary>
        public List<HexCoordinates> GetPossiblePaths(HexCoordinates start, float maxCost, BattleUnit battleUnit)
        {
            var cameFrom = new Dictionary<HexCoordinates, HexCoordinates>();
            var frontier = new PriorityQueue<Node>((a, b) => a.Cost.CompareTo(b.Cost), 32);
            var costTable = new Dictionary<HexCoordinates, float>();

            // The start is its own parent; FilterNotWalkable uses this to leave the start out of
            // the result.
            cameFrom.Add(start, start);
            frontier.Enqueue(new Node(start, 0f));
            costTable.Add(start, 0f);

            while (frontier.Count != 0)
            {
                var cur = frontier.Dequeue();
                var curCoord = cur.Coords;
                var curCost = costTable[curCoord];

                foreach (var nCoord in HexagonMath.GetNeighbours(curCoord))
                {
                    var cost = _hexCost(nCoord, battleUnit);

                    if (float.IsPositiveInfinity(cost))
                        continue;

                    var newCost = curCost + cost;

                    if (!IsWalkable(nCoord, battleUnit, Direction.Any, false))
                        continue;

                    if (newCost > maxCost)
                        continue;

                    if (costTable.ContainsKey(nCoord) && newCost >= costTable[nCoord])
                        continue;

                    costTable[nCoord] = newCost;
                    cameFrom[nCoord] = curCoord;

                    frontier.Enqueue(new Node(nCoord, newCost));
                }
            }

            return FilterNotWalkable(cameFrom, battleUnit);
        }

        private List<HexCoordinates> FilterNotWalkable(Dictionary<HexCoordinates, HexCoordinates> cameFrom, BattleUnit battleUnit)
        {
            // Entries whose parent has no entry of its own. The entry is dropped if the unit
            // cannot stand there.
            foreach (var kvp in cameFrom.Where(x => !cameFrom.ContainsKey(x.Value)).ToList())
            {
                if (!IsWalkable(kvp.Value, battleUnit, battleUnit.xFaceDir > 0 ? Direction.E : Direction.W, true))
                {
                    cameFrom.Remove(kvp.Key);
                }
            }
            
            // Excludes the start (it is its own parent) and any hex the unit cannot end on while
            // facing its current x direction.
            return cameFrom.Where(x => x.Value != x.Key && IsWalkable(x.Key, battleUnit, battleUnit.xFaceDir > 0 ? Direction.E : Direction.W, true)).Select(x => x.Key).ToList();
        }

        /// <summary>
        /// Single-hex units test only the hex itself. Larger units also need a second hex beside
        /// it: the left neighbour when facing any westward direction, the right when facing
        /// eastward, and for Any either side suffices.
        /// </summary>
        private bool IsWalkable(HexCoordinates hexCoordinates, BattleUnit battleUnit, Direction dir, bool isEndNode)
        {
            if(battleUnit.battleUnitData.size <= 1) return _hexIsWalkable(hexCoordinates, battleUnit, isEndNode);
            
            HexCoordinates secondaryHex = HexCoordinates.Zero;
            switch (dir)
            {
                case Direction.SW:
                case Direction.W:
                case Direction.NW:
                    secondaryHex = HexagonMath.GetLeftNeighbour(hexCoordinates);
                    break;
                case Direction.NE:
                case Direction.E:
                case Direction.SE:
                    secondaryHex = HexagonMath.GetRightNeighbour(hexCoordinates);
                    break;
                case Direction.Any:
                    return _hexIsWalkable(hexCoordinates, battleUnit, isEndNode) 
                           && (_hexIsWalkable(HexagonMath.GetLeftNeighbour(hexCoordinates), battleUnit, isEndNode) || _hexIsWalkable(HexagonMath.GetRightNeighbour(hexCoordinates), battleUnit, isEndNode));
            }

            // Dumb but works
            return _hexIsWalkable(hexCoordinates, battleUnit, isEndNode) && _hexIsWalkable(secondaryHex, battleUnit, isEndNode);
        }

        /// <summary>
        /// Walks parents from end back to start, excluding start; while the tail hex fails the
        /// end-node check, it is dropped and its parent tried, and once one passes the rest are
        /// added unchecked. Example: start, A, B, end with end not standable gives [A, B]; if none
        /// passes, the path is empty.
        /// </summary>
        private List<HexCoordinates> GetPath(HexCoordinates start, HexCoordinates end, IReadOnlyDictionary<HexCoordinates, HexCoordinates> cameFrom, BattleUnit battleUnit)
        {
            var path = new List<HexCoordinates>();
            
            // If we can not stand on our goal we move towards it until we can
            bool checkOnce = true;
            var cur = end;
            while (cur != start)
            {
                if(checkOnce)
                {
                    // Get the x facing direction from the unit. 
                    if (!IsWalkable(cur, battleUnit, battleUnit.xFaceDir > 0 ? Direction.E : Direction.W, true))
                    {
                        cur = cameFrom[cur];
                        continue;
                    }
                }

                checkOnce = false;
                path.Add(cur);
                cur = cameFrom[cur];
            }
            
            path.Reverse();
            return path;
        }

        /// <summary>
        /// Queue entry whose Cost is the ordering priority: accumulated cost plus weighted
        /// heuristic in FindPath, accumulated cost alone in GetPossiblePaths.
        /// </summary>
        private readonly struct Node
        {
            public readonly HexCoordinates Coords;
            public readonly float Cost;

            public Node(HexCoordinates coords, float cost)
            {
                Coords = coords;
                Cost = cost;
            }
        }
        
        public class HexPathResult
        {
            public readonly List<HexCoordinates> Path;
            public readonly float Cost;
            public readonly bool Success;

            public HexPathResult(List<HexCoordinates> path, float cost, bool success)
            {
                Path = path;
                Cost = cost;
                Success = success;
            }
        }
    }
}
