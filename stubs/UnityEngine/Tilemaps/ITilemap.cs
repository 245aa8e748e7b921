// Stand-in for UnityEngine.Tilemaps.ITilemap (Unity engine): the tilemap view a tile is handed (the scripts only pass it on).
namespace UnityEngine.Tilemaps
{
    /// <summary>Holds nothing: the game's tilemaps come from SuperTilemapEditor, not from Unity.</summary>
    public class ITilemap
    {
    }
}
