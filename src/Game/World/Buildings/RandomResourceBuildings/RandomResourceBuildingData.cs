/*
 * Adds no members; gives random resource buildings their own BuildingData type.
 */
namespace Game.World.Buildings.RandomResourceBuildings
{
    public class RandomResourceBuildingData : BuildingData
    {
    }
}
