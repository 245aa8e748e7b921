/*
 * Serializable dictionary that maps each castle building type to a list of castle building data
 * entries.
 */
using Game.World.Buildings.Castles.CastleBuildings;
using Utils;

namespace CustomEditors.Game.Buildings.CastleBuildings
{
    [System.Serializable]
    public class CastleBuildingDataDictionary : UnitySerializedDictionary<CastleBuildingType, System.Collections.Generic.List<CastleBuildingData>>
    {
    }
}
