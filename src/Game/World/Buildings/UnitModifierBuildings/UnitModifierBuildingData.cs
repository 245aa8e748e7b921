/*
 * Adds no members; gives unit modifier buildings their own BuildingData type.
 */
namespace Game.World.Buildings.UnitModifierBuildings
{
    public class UnitModifierBuildingData : BuildingData
    {
    }
}
