/*
 * Adds no members; gives statistics buildings their own BuildingData type.
 */
namespace Game.World.Buildings.StatisticsBuildings
{
    public class StatisticsBuildingData : BuildingData
    {
    }
}
