// Stand-in for UnityEngine.Tilemaps.TileBase (Unity engine): the base of tile assets.
namespace UnityEngine.Tilemaps
{
    /// <summary>A tile asset: a tilemap asks it for the data of each cell it stands in.</summary>
    public abstract class TileBase : ScriptableObject
    {
        public virtual void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
        }
    }
}
