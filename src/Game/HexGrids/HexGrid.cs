/*
 * Maps hex coordinates to the HexNode components found as children of a container, and converts
 * between world positions and hex coordinates through that container's transform. Awake runs in a
 * fixed order: it defaults the container to the grid's own transform, builds a HexPathFinder that
 * calls back into HexCost and HexIsWalkable, then registers the child nodes. Before Awake the
 * dictionary is empty and every lookup returns null. Path and range queries get coordinates from
 * the path finder or HexagonMath and resolve them through the indexer, which drops coordinates
 * that have no node. Each Mark method first clears its own kind of mark on every node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using UnityEngine;

namespace Game.HexGrids
{
    [System.Serializable]
    public class HexGrid : MonoBehaviour
    {
        // Dictionary to store all hexes. You can access HexNode / hex by HexNode hex = hexes[HexCoordinates.Zero];
        public Dictionary<HexCoordinates, HexNode> hexes = new Dictionary<HexCoordinates, HexNode>();
        /// <summary>
        /// Returns null instead of throwing for coordinates with no registered node, which is why
        /// the marking methods use the null-conditional call.
        /// </summary>
        public HexNode this[HexCoordinates coords]
        {
            get
            {
                hexes.TryGetValue(coords, out var hex);
                return hex;
            }
        }
        
        [SerializeField] private Transform container;
        [SerializeField] private Vector2 hexSize = new Vector2(Mathf.Sqrt(3), 2);
        [SerializeField, HideInInspector] private HexOrientation hexOrientation;
        [SerializeField, HideInInspector] private float scale = 1;

        private HexPathFinder _hexPathFinder;
        
        /// <summary>
        /// Converts data coordinates to the world position (Vector3).
        /// Represents center point of the polygon.
        /// </summary>
        public Vector3 HexToPosition(HexCoordinates coords)
        {
            // Once Awake has run the container is always set, so the TransformPoint branch
            // applies; the other branch gives positions in the grid's unscaled local space.
            return container == null ? HexagonMath.ToPosition(scale, hexOrientation, coords) :
                container.TransformPoint(HexagonMath.ToPosition(scale, hexOrientation, coords));
        }
        
        public HexCoordinates HexCoordinatesFromPosition(Vector3 pos)
        {
            // The point is first brought into the container's local space so that moving or
            // rotating the container does not shift which hex a point maps to.
            pos = container == null ? pos : container.InverseTransformPoint(pos);
            return HexagonMath.ToHexCoordinates(scale, hexOrientation, pos);
        }
        
        public HexNode HexFromPosition(Vector3 pos)
        {
            // Depth is zeroed in world space before the inverse transform, so only the x and y of
            // the input choose the hex.
            pos.z = 0;
            var coords = HexCoordinatesFromPosition(pos);
            return this[coords];
        }

        public HexNode ClosestHexFromPosition(Vector3 pos)
        { 
            pos.z = 0;
            // Scans every node in turn and returns the first whose ContainsPoint accepts the
            // point, or null if none does; no distances are compared.
            return hexes.Values.FirstOrDefault(x => x.ContainsPoint(pos));
        }

        private void Awake()
        {
            if (container == null)
            {
                container = transform;
            }

            // The callbacks read live node state, so blocking or freeing a node takes effect on
            // the next path query without rebuilding the path finder.
            _hexPathFinder = new HexPathFinder(HexCost, HexIsWalkable);

            // Must come after the container is assigned, because registration walks the
            // container's children.
            GetHexes();
        }
        
        #region Hexagon API
        public List<HexNode> GetPath(HexCoordinates start, HexCoordinates end, BattleUnit battleUnit)
        {
            var result = _hexPathFinder.FindPath(start, end, battleUnit);
            // Callers always get a list back; an empty one means no path or a failed search.
            if (result == null || result.Path == null || !result.Path.Any())
                return new List<HexNode>();
            return result.Path.Select(x => this[x]).ToList();
        }
        
        public void MarkWalkable(HexCoordinates hexCoordinates, float range, BattleUnit battleUnit)
        {
            ClearWalkable();
            var hexes = _hexPathFinder.GetPossiblePaths(hexCoordinates, range,battleUnit);

            foreach (var hex in hexes)
            {
                this[hex]?.MarkWalkable(true);
            }
        }

        public void MarkAttackRange(HexCoordinates hexCoordinates, float range)
        {
            ClearAttack();
            // The float range is truncated, so a range of 2.9 marks the same hexes as a range of
            // 2.
            var hexes = HexagonMath.GetInRange(hexCoordinates, (int)range);
            foreach (var hex in hexes)
            {
                this[hex]?.MarkAttackRange(true);
            }
        }

        public void MarkSpellRange(HexCoordinates hexCoordinates, int range)
        {
            ClearSpell();
            var hexes = HexagonMath.GetInRange(hexCoordinates, range);
            foreach (var hex in hexes)
            {
                this[hex]?.MarkSpellRange(true);
            }
        }

        /// <summary>
        /// Near the edge of the grid, fewer nodes are returned than the ring count, because
        /// coordinates without a node are skipped.
        /// </summary>
        public List<HexNode> GetInRange(HexCoordinates hexCoordinates, int range)
        {
            var results = new List<HexNode>();
            var hexesValues = HexagonMath.GetInRange(hexCoordinates, range);
            foreach (var hexesValue in hexesValues)
            {
                var node = this[hexesValue];
                if (node != null)
                    results.Add(node);
            }
            return results;
        }

        public void ClearMarks()
        {
            ClearWalkable();
            ClearAttack();
            ClearSpell();
        }
        
        public void ClearWalkable()
        {
            foreach (var hex in hexes.Values)
            {
                hex.MarkWalkable(false);
            }
        }
        
        public void ClearAttack()
        {
            foreach (var hex in hexes.Values)
            {
                hex.MarkAttackRange(false);
            }
        }
        
        public void ClearSpell()
        {
            foreach (var hex in hexes.Values)
            {
                hex.MarkSpellRange(false);
            }
        }
        #endregion

        private void GetHexes()
        {
            // Only direct children are visited; nodes nested deeper are never registered.
            foreach (Transform child in container.transform)
            {
                var hex = child.gameObject.GetComponent<HexNode>();
                if (hex != null)
                {
                    hex.hexGrid = this;
                    // Coordinates come from the position in the container's space, so the hexes
                    // must sit as direct children of the container; two children on the same hex
                    // make Add throw.
                    var coords = HexCoordinatesFromPosition(child.position);

                    hex.hexCoordinates = coords;

                    hexes.Add(coords, hex);
                }
            }
        }

        private float HexCost(HexCoordinates hexCoordinates, BattleUnit battleUnit)
        {
            var hex = this[hexCoordinates];
            // Cost is infinite for missing hexes, for unwalkable hexes unless the unit flies and for
            // hexes held by another unit; a hex with this unit itself keeps its cost.
            if (hex == null || (hex.isWalkable == false && !battleUnit.battleUnitData.canFlyOverObstacles) || (hex.battleUnit != null &&
                                                           hex.battleUnit.gameObject.GetInstanceID() !=
                                                           battleUnit.gameObject.GetInstanceID()))
                return Mathf.Infinity;
            
            return hex.cost;
        }
        
        /// <summary>
        /// A missing hex is never walkable, and a walkable hex always is. An unwalkable hex can be
        /// crossed by a flying unit but cannot be its end node. Even then it is accepted when the
        /// node holds this same unit, so a unit's own hex never blocks it.
        /// </summary>
        private bool HexIsWalkable(HexCoordinates hexCoordinates, BattleUnit battleUnit, bool isEndNode)
        {
            var hex = this[hexCoordinates];
            if (hex != null)
            {
                if (hex.isWalkable == false && (battleUnit.battleUnitData.canFlyOverObstacles == false || isEndNode == true))
                {
                    if (hex.battleUnit != null)
                    {
                        return hex.battleUnit.gameObject.GetInstanceID() == battleUnit.gameObject.GetInstanceID();
                    }
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
