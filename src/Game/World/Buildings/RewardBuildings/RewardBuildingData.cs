/*
 * Adds no members; gives reward buildings their own BuildingData type.
 */
namespace Game.World.Buildings.RewardBuildings
{
    public class RewardBuildingData : BuildingData
    {
    }
}
