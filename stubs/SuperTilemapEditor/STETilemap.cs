// Stand-in for CreativeSpore.SuperTilemapEditor.STETilemap (Super Tilemap Editor): tiles stored per grid cell.
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    /// <summary>
    /// Holds tiles per grid cell; cell (x, y) covers local positions [x, x+1) * cellSize.x by
    /// [y, y+1) * cellSize.y. The host places tiles with <see cref="SetTile"/>.
    /// </summary>
    public class STETilemap : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(1f, 1f);

        private readonly Dictionary<Vector2Int, Tile> _tiles = new Dictionary<Vector2Int, Tile>();

        public void SetTile(int gridX, int gridY, Tile tile)
        {
            _tiles[new Vector2Int(gridX, gridY)] = tile;
        }

        public Tile GetTile(int gridX, int gridY)
        {
            _tiles.TryGetValue(new Vector2Int(gridX, gridY), out Tile tile);
            return tile;
        }

        /// <summary>The tile under a position in the tilemap's local space, or null.</summary>
        public Tile GetTile(Vector2 localPosition)
        {
            return GetTile(Mathf.FloorToInt(localPosition.x / cellSize.x), Mathf.FloorToInt(localPosition.y / cellSize.y));
        }

        /// <summary>The named parameter of the tile under a local position, or the default value.</summary>
        public T GetTileParameter<T>(Vector2 localPosition, string name, T defaultValue)
        {
            Tile tile = GetTile(localPosition);
            return tile == null ? defaultValue : tile.paramContainer.GetParam(name, defaultValue);
        }
    }
}
