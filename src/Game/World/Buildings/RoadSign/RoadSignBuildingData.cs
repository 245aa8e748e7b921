/*
 * Adds no members; gives road signs their own BuildingData type.
 */
namespace Game.World.Buildings.RoadSign
{
    public class RoadSignBuildingData : BuildingData
    {
    }
}
