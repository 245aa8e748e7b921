/*
 * Adds no members; gives level buildings their own BuildingData type.
 */
namespace Game.World.Buildings.LevelBuildings
{
    public class LevelBuildingData : BuildingData
    {
    }
}
