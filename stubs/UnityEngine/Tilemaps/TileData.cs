// Stand-in for UnityEngine.Tilemaps.TileData and TileFlags (Unity engine): what a tile gives a tilemap cell.
namespace UnityEngine.Tilemaps
{
    /// <summary>The values a tile fills in for one cell.</summary>
    public struct TileData
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; }
        public Matrix4x4 transform { get; set; }
        public GameObject gameObject { get; set; }
        public TileFlags flags { get; set; }
        public Tile.ColliderType colliderType { get; set; }
    }

    [System.Flags]
    public enum TileFlags
    {
        LockColor = 1,
        LockTransform = 2
    }
}
