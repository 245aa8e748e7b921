namespace Game.World.Buildings.Castles.CastleBuildings
{
    /// <summary>
    /// Marks castle building data; no members are used.
    /// </summary>
    public interface ICastleBuildingData
    {
    }
}
