/*
 * Adds no members; gives mana regeneration buildings their own BuildingData type.
 */
namespace Game.World.Buildings.ManaRegenBuildings
{
    public class ManaRegenBuildingData : BuildingData
    {
    }
}
