/*
 * Adds no members; gives movement regeneration buildings their own BuildingData type.
 */
namespace Game.World.Buildings.MovementRegenBuildings
{
    public class MovementRegenBuildingData : BuildingData
    {
    }
}
