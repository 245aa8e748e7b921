// Stand-in for UnityEngine.Tilemaps.Tile (Unity engine): a tile asset holding a sprite and its settings.
namespace UnityEngine.Tilemaps
{
    /// <summary>Hands its own values out as the cell's tile data.</summary>
    public class Tile : TileBase
    {
        public enum ColliderType
        {
            Sprite = 1,
            Grid = 2
        }

        public Sprite sprite;
        public Color color = Color.white;
        public Matrix4x4 transform = Matrix4x4.identity;
        public GameObject gameObject;
        public TileFlags flags = TileFlags.LockColor;
        public ColliderType colliderType = ColliderType.Sprite;

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = sprite;
            tileData.color = color;
            tileData.transform = transform;
            tileData.gameObject = gameObject;
            tileData.flags = flags;
            tileData.colliderType = colliderType;
        }
    }
}
