// Stand-in for UnityEngine.Tilemaps.Tile (Unity engine): a tile asset; only its collider types are used.
namespace UnityEngine.Tilemaps
{
    /// <summary>Only its collider types are used (by tile data).</summary>
    public class Tile : TileBase
    {
        public enum ColliderType
        {
            Sprite = 1,
            Grid = 2
        }
    }
}
