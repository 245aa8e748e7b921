/*
 * Adds no members; gives experience buildings their own BuildingData type.
 */
namespace Game.World.Buildings.ExperienceBuildings
{
    public class ExperienceBuildingData : BuildingData
    {
    }
}
