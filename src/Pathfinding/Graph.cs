/*
 * Builds and queries a 2D grid of pathfinding nodes centred on the component's transform. Create
 * checks each cell for physics colliders on the unwalkable mask and for tiles in a tilemap group,
 * then sets the cell's walkability and a summed penalty. Create must run before any lookup,
 * because it fills both the node array and gridWorldSize. GetFromWorldPos and Contains map world
 * points onto the grid. GetClosest scans every node for the nearest one that passes a filter, and
 * GetNeighbours returns the cells around a grid position. Nodes live in a flat array indexed by x
 * * gridSize.y + y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pathfinding
{
    public class Graph : MonoBehaviour
    {
        /// <summary>
        /// Unity serializes this field but hides it in the inspector. Once Create has run, its
        /// length is gridSize.x * gridSize.y.
        /// </summary>
        [SerializeField] [HideInInspector] private GraphNode[] nodes;
        public Vector2Int gridSize = new Vector2Int(50, 50);
        public Vector2Int nodeSize = new Vector2Int(1, 1);
        /// <summary>
        /// Create sets this to gridSize times nodeSize. GetFromWorldPos divides by it, so it stays
        /// zero until Create runs.
        /// </summary>
        public Vector2 gridWorldSize = new Vector2(0, 0);
        /// <summary>
        /// Create and Contains use this as the half-width of a cell to place the grid's corners,
        /// while the spacing between cells comes from nodeSize.
        /// </summary>
        public float nodeRadius = 1f;
        /// <summary>
        /// Radius of the physics overlap circle that Create tests at each cell centre.
        /// </summary>
        public float unwalkableRadius = .49f;
        public float penalty = 1f;
        public float maxPenalty = 10f;
        public float minPenalty = 1f;
        /// <summary>
        /// When set, GetClosest measures from the exact requested point instead of snapping it to
        /// the centre of the cell it falls in.
        /// </summary>
        public bool closestFromCursorDirection;
        public LayerMask unwalkableMask;
        public bool drawGizmos;

        public Vector3 worldPosition => transform.position;

        public GraphNode this[int x, int y]
        {
            get
            {
                // An out-of-range read gives null, and GetNeighbours and GetFromWorldPos rely on
                // this to skip cells past the edge.
                if (x < 0 || y < 0 || x >= gridSize.x || y >= gridSize.y) {
                    return null;
                }

                return nodes[x * gridSize.y + y];
            }
            // The setter does no range check and uses the same x * gridSize.y + y layout.
            set => nodes[x * gridSize.y + y] = value;
        }

        public int MaxSize => gridSize.x * gridSize.y;

        public void Create(CreativeSpore.SuperTilemapEditor.TilemapGroup tilemapGroup)
        {
            if (gridSize.x < 0 || gridSize.y < 0) {
                Debug.LogError("Grid size cant be lower or equal 0");
                return;
            }

            gridWorldSize = new Vector2(gridSize.x * nodeSize.x, gridSize.y * nodeSize.y);
            // Example: gridSize 50x50, nodeRadius 1 and the transform at (0,0) give a bottom-left
            // corner of (-25,-25). With nodeSize 1, the cell stored as this[3,2] then sits at
            // (-22,-23).
            Vector3 worldBottomLeft = new Vector3(worldPosition.x - gridSize.x / 2f * nodeRadius,
                worldPosition.y - gridSize.y / 2f * nodeRadius, 0);

            nodes = new GraphNode[gridSize.x * gridSize.y];
            // x counts rows and y columns here, so the cell is stored as this[y, x].
            for (int x = 0; x < gridSize.y; x++) {
                for (int y = 0; y < gridSize.x; y++) {
                    Vector3 worldPoint = new Vector3(worldBottomLeft.x + y * nodeSize.x,
                        worldBottomLeft.y + x * nodeSize.y, 0);
                    var collider = Physics2D.OverlapCircleAll(new Vector2(worldPoint.x, worldPoint.y),
                        unwalkableRadius, unwalkableMask);
                    bool walkable = true;
                    bool isBlocked = false;
                    // The layer test is true when the collider's layer bit is already in
                    // unwalkableMask, since OR-ing it in leaves the mask unchanged. Such a hit
                    // marks the cell blocked, not only unwalkable.
                    if (collider != null && collider.Any(z => unwalkableMask == (unwalkableMask | (1 << z.gameObject.layer)))) {
                        walkable = false;
                        isBlocked = true;
                    }

                    float nodePenalty = penalty;
                    bool isOnTilemap = false;
                    // Every tilemap in the group is checked in its own local space, so tile
                    // penalties stack. A base penalty of 1 with tiles of 0.5 and 2 on two layers
                    // gives 3.5.
                    foreach (var tilemap in tilemapGroup.Tilemaps) {
                        var tile = tilemap.GetTile(tilemap.transform.InverseTransformPoint(worldPoint));
                        if (tile != null) {
                            isOnTilemap = true;
                            if (tile.paramContainer.GetBoolParam("obsticle")) {
                                isBlocked = true;
                                walkable = false;
                            }

                            nodePenalty += tile.paramContainer.GetFloatParam("penalty");
                        }
                    }

                    // A cell with no tile is unwalkable but not blocked, so the Walkable setter
                    // can still open it later.
                    if (walkable && !isOnTilemap) {
                        walkable = false;
                    }

                    this[y,x] = new GraphNode(new Vector2Int(y, x), worldPoint, walkable,
                        isBlocked, nodePenalty);
                }
            }
        }
        
        public GraphNode GetFromWorldPos(Vector3 position)
        {
            // Points that fail Contains return null before any division.
            if (!Contains(position)) return null;
            float percentX = (position.x - worldPosition.x + gridWorldSize.x / 2) / gridWorldSize.x;
            float percentY = (position.y - worldPosition.y + gridWorldSize.y / 2) / gridWorldSize.y;
            // Clamping keeps the index inside the grid except at the upper bound. A point exactly
            // on the right or top edge gives a percent of 1 and an index of gridSize, and the
            // indexer then returns null.
            percentX = Mathf.Clamp01(percentX);
            percentY = Mathf.Clamp01(percentY);

            // Example: 50 columns, nodeSize 1, the transform at x 0 and a point at x 10 give (10 +
            // 25) / 50 = 0.7, which is column 35.
            int x = Mathf.FloorToInt(gridSize.x * percentX);
            int y = Mathf.FloorToInt(gridSize.y * percentY);
            return this[x, y];
        }

        public GraphNode GetClosest(Vector3 position, Func<GraphNode, bool> expression = null,
            Vector3? from = null)
        {
            if (expression == null) {
                expression = x => true;
            }

            GraphNode closest = GetFromWorldPos(position);
            if (closest != null) {
                // If the cell directly under the point passes the filter, it is returned without
                // scanning the grid.
                if (expression(closest)) {
                    return closest;
                } else {
                    // Otherwise distances are measured from the centre of that failing cell, so
                    // the result does not change with where inside the cell the point was.
                    if (!closestFromCursorDirection) {
                        position = closest.worldPosition;
                    }
                }
            }

            // The tie-break point is snapped to its cell centre in the same way, and a from point
            // outside the grid is used as given.
            if (from != null) {
                var fromNode = GetFromWorldPos(from.Value);
                if (fromNode != null) {
                    from = fromNode.worldPosition;
                }
            }

            float closestDistance = float.MaxValue;
            float closestDistanceFrom = float.MaxValue;
            // This is a linear scan over all nodes. If no node passes, closest keeps the cell
            // under position (which failed the filter), or null.
            foreach (var node in nodes) {
                if (expression(node)) {
                    (float distance, float distToFrom) = GetDistance(node, position, from);
                    if (distance < closestDistance) {
                        closest = node;
                        closestDistance = distance;
                        closestDistanceFrom = distToFrom;
                    } else if (Math.Abs(distance - closestDistance) < Mathf.Epsilon) {
                        if (distToFrom < closestDistanceFrom) {
                            closest = node;
                            closestDistance = distance;
                            closestDistanceFrom = distToFrom;
                        }
                    }
                }
            }

            return closest;
        }
        
        /// <summary>
        /// The eight surrounding offsets, diagonals included, that GetNeighbours walks.
        /// </summary>
        private static readonly List<Vector2Int> NeighbourDirections = new List<Vector2Int> {
            new Vector2Int(-1, -1), new Vector2Int(0, -1), new Vector2Int(1, -1),
            new Vector2Int(-1, 0), new Vector2Int(1, 0),
            new Vector2Int(-1, 1), new Vector2Int(0, 1), new Vector2Int(1, 1)
        };

        private (float distance, float distanceFrom) GetDistance(GraphNode node, Vector3 to, Vector3? from)
        {
            // Vector2.Distance ignores z.
            float distance = Vector2.Distance(node.worldPosition, to);
            float distFrom = 0;
            if (from != null) {
                distFrom = Vector2.Distance(node.worldPosition, from.Value);
            }

            return (distance, distFrom);
        }

        public bool Contains(Vector3 position)
        {
            Vector3 worldBottomLeft = new Vector3(worldPosition.x - gridSize.x / 2f * nodeRadius,
                worldPosition.y - gridSize.y / 2f * nodeRadius, 0);
            Vector3 worldTopRight = new Vector3(worldPosition.x + gridSize.x / 2f * nodeRadius,
                worldPosition.y + gridSize.y / 2f * nodeRadius, 0);
            // Inclusive bounds built from nodeRadius half-widths, matching the corner Create
            // computes.
            return position.x >= worldBottomLeft.x && position.y >= worldBottomLeft.y &&
                   position.x <= worldTopRight.x && position.y <= worldTopRight.y;
        }

        /// <summary>
        /// Returns up to eight nodes: cells past the edge drop out through the indexer's null, so a
        /// corner cell gets three. Walkability is not filtered here.
        /// </summary>
        public List<GraphNode> GetNeighbours(Vector2Int gridPosition)
        {
            List<GraphNode> neighbours = new List<GraphNode>();
            foreach (var neighbourDirection in NeighbourDirections) {
                Vector2Int checkPos = gridPosition + neighbourDirection;
                GraphNode neighbour = this[checkPos.x, checkPos.y];
                if (neighbour != null) {
                    neighbours.Add(neighbour);
                }
            }

            return neighbours;
        }

        /// <summary>
        /// Returns null when the point is outside the grid or the cell has no guard.
        /// </summary>
        public GameObject GuardedBy(Vector3 position)
        {
            var node = GetFromWorldPos(position);
            if (node != null) {
                return node.GuardedBy;
            }
            return null;
        }
    }
}
