/*
 * Data asset type for creature barracks, adding nothing to BuildingData.
 */
using UnityEngine;

namespace Game.World.Buildings.CreatureBarracksBuildings
{
    public class CreatureBarracksWorldBuildingData : BuildingData
    {
    }
}
