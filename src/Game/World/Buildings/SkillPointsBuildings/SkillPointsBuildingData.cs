/*
 * Adds no members; gives skill point buildings their own BuildingData type.
 */
namespace Game.World.Buildings.SkillPointsBuildings
{
    public class SkillPointsBuildingData : BuildingData
    {
    }
}
