/*
 * Adds no members; gives resource buildings their own BuildingData type.
 */
namespace Game.World.Buildings.ResourceBuildings
{
    public class ResourceBuildingData : BuildingData
    {
    }
}
