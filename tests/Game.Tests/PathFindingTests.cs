using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using Game.HexGrids;
using Game.World.Players.Units.BattleUnits.Creatures;
using Pathfinding;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Route finding on the world map (PathFinder over a Graph built from tilemap tiles) and on the
    /// battle board (HexGrid's HexPathFinder over its hexes): the shortest way round obstacles, and
    /// what comes back when the target cannot be reached.
    /// </summary>
    public class PathFindingTests : EngineTest
    {
        private const int MapSize = 6;
        private readonly TestWorld _world;

        public PathFindingTests()
        {
            _world = new TestWorld();
        }

        /// <summary>
        /// A 6 x 6 map centred on the origin, built as the World scene does: a ground tile on every
        /// cell, obstacle tiles where given, and the PathFinder's graph created from the tilemaps.
        /// Cell (x, y) is graph node (x, y) at world position (x - 3, y - 3), moved by offset; a
        /// wider map is centred the same way.
        /// </summary>
        private static PathFinder WorldMap(IEnumerable<Vector2Int> obstacles, Vector3 offset = default, int width = MapSize)
        {
            var map = new GameObject("Map");
            var ground = new GameObject("Ground");
            ground.transform.SetParent(map.transform);
            ground.transform.position = new Vector3(-width / 2, -MapSize / 2, 0) + offset;
            var tilemap = ground.AddComponent<STETilemap>();
            var rock = new Tile();
            rock.paramContainer.SetParam("obsticle", true);
            var blocked = obstacles.ToHashSet();
            for (var x = 0; x < width; x++)
            {
                for (var y = 0; y < MapSize; y++)
                {
                    tilemap.SetTile(x, y, blocked.Contains(new Vector2Int(x, y)) ? rock : new Tile());
                }
            }

            var go = new GameObject("PathFinder");
            go.transform.position = offset;
            var pathFinder = go.AddComponent<PathFinder>();
            var graph = go.AddComponent<Graph>();
            graph.gridSize = new Vector2Int(width, MapSize);
            pathFinder.graphs = new List<Graph> { graph };
            pathFinder.tilemapGroup = map.AddComponent<TilemapGroup>();
            pathFinder.Create();
            return pathFinder;
        }

        private static Vector3 World(int x, int y) => new Vector3(x - MapSize / 2, y - MapSize / 2, 0);

        private static IEnumerable<Vector2Int> Column(int x, int fromY, int toY) =>
            Enumerable.Range(fromY, toY - fromY + 1).Select(y => new Vector2Int(x, y));

        [Fact]
        public void WorldRouteGoesTheShortestWayRoundAnObstacle()
        {
            // A wall at x = 2 with a gap at its foot only, on a map away from the origin.
            var offset = new Vector3(2, 1, 0);
            var pathFinder = WorldMap(Column(2, 1, 5), offset);

            // No cell is guarded, so the moving unit is never consulted.
            var path = pathFinder.GetPath(World(0, 3) + offset, World(4, 3) + offset, null);

            Assert.True(path.IsReady && path.IsValid);
            var cells = path.WayPoints.Select(n => n.gridPosition).ToList();
            Assert.Equal(new Vector2Int(0, 3), cells.First());
            Assert.Equal(new Vector2Int(4, 3), cells.Last());
            Assert.Contains(new Vector2Int(2, 0), cells);
            Assert.All(path.WayPoints, n => Assert.True(n.Walkable));
            // Eight-way steps: three down to the gap and three up again, 7 cells in all.
            Assert.Equal(7, cells.Count);
            Assert.All(cells.Zip(cells.Skip(1)), s => Assert.Equal(1, Mathf.Max(Mathf.Abs(s.First.x - s.Second.x), Mathf.Abs(s.First.y - s.Second.y))));
        }

        [Fact]
        public void WorldRouteCrossesAMapWiderThanItIsTall()
        {
            var pathFinder = WorldMap(Column(4, 1, 5), width: 10);

            var path = pathFinder.GetPath(new Vector3(-5, 0, 0), new Vector3(4, 0, 0), null);

            Assert.True(path.IsReady && path.IsValid);
            Assert.Equal(new Vector2Int(0, 3), path.WayPoints.First().gridPosition);
            Assert.Equal(new Vector2Int(9, 3), path.WayPoints.Last().gridPosition);
            Assert.Contains(path.WayPoints, n => n.gridPosition == new Vector2Int(4, 0));
            // Each cell sits where its column and row put it.
            Assert.All(path.WayPoints, n => Assert.Equal(new Vector3(n.gridPosition.x - 5, n.gridPosition.y - 3, 0), n.worldPosition));
        }

        [Fact]
        public void WorldRouteToAWalledOffTargetIsInvalidAndOffTheMapIsNeverReady()
        {
            var pathFinder = WorldMap(Column(2, 0, MapSize - 1));

            var path = pathFinder.GetPath(World(0, 3), World(4, 3), null);

            Assert.True(path.IsReady);
            Assert.False(path.IsValid);
            Assert.Equal(new Vector2Int(4, 3), path.Target.gridPosition);
            Assert.All(path.WayPoints, n => Assert.True(n.gridPosition.x < 2));

            var offMap = pathFinder.GetPath(World(0, 3), new Vector3(50, 50, 0), null);
            Assert.False(offMap.IsReady);
            Assert.Null(offMap.WayPoints);
        }

        /// <summary>
        /// A battle board of the hexes within 2 of the centre, each costing 1, built as the scene's
        /// battlefield: hex objects (outline, fill, collider, HexNode) under the HexGrid, which
        /// collects them when it wakes. Rocks are unwalkable hexes.
        /// </summary>
        private static HexGrid Board(params HexCoordinates[] rocks) => Board(Vector3.zero, rocks);

        private static HexGrid Board(Vector3 position, params HexCoordinates[] rocks)
        {
            var board = new GameObject("Battlefield");
            board.SetActive(false);
            board.transform.position = position;
            var grid = board.AddComponent<HexGrid>();
            foreach (var coords in HexagonMath.GetInRange(HexCoordinates.Zero, 2).Distinct())
            {
                var hex = new GameObject("Hex");
                hex.transform.SetParent(board.transform);
                hex.transform.localPosition = HexagonMath.ToPosition(1, HexOrientation.PointyTop, coords);
                hex.AddComponent<CircleCollider2D>().radius = 0.85f;
                var node = hex.AddComponent<HexNode>();
                TestWorld.Set(node, "spriteRenderer", hex.AddComponent<SpriteRenderer>());
                var fill = new GameObject("Fill");
                fill.transform.SetParent(hex.transform);
                TestWorld.Set(node, "fillSpriteRenderer", fill.AddComponent<SpriteRenderer>());
                node.cost = 1;
                node.isWalkable = !rocks.Contains(coords);
            }

            board.SetActive(true);
            return grid;
        }

        private Creature Footman() => Creature.Create(_world.CreatureData("Footman"), 5);

        [Fact]
        public void BattleRouteGoesTheShortestWayRoundARock()
        {
            // A board away from the origin, as the battlefield lies beside the map.
            var grid = Board(new Vector3(100, 0, 0), HexCoordinates.Zero);

            var path = grid.GetPath(new HexCoordinates(-2, 0), new HexCoordinates(2, 0), Footman())
                .Select(h => h.hexCoordinates).ToList();

            // Four hexes straight through the rock; round it one more. The start is not listed.
            Assert.Equal(5, path.Count);
            Assert.Equal(new HexCoordinates(2, 0), path.Last());
            Assert.DoesNotContain(HexCoordinates.Zero, path);
            Assert.All(path.Prepend(new HexCoordinates(-2, 0)).Zip(path), s => Assert.Equal(1, s.First.GetDistance(s.Second)));
        }

        [Fact]
        public void BattleRouteToAWalledOffHexStopsAtTheClosestReachableHex()
        {
            // Rocks across the whole board at x = 0 cut the left side from the right.
            var grid = Board(Enumerable.Range(-2, 5).Select(y => new HexCoordinates(0, y)).ToArray());
            var target = new HexCoordinates(2, 0);

            var path = grid.GetPath(new HexCoordinates(-2, 0), target, Footman())
                .Select(h => h.hexCoordinates).ToList();

            Assert.NotEmpty(path);
            Assert.All(path, c => Assert.True(c.axialCoords.x < 0));
            Assert.Equal(3, path.Last().GetDistance(target));
        }
    }
}
