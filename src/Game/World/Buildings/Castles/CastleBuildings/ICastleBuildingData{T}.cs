namespace Game.World.Buildings.Castles.CastleBuildings
{
    /// <summary>
    /// Marks castle building data with per-level data of type T; no members are used.
    /// </summary>
    public interface ICastleBuildingData<T>
    {
    }
}
