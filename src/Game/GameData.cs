/*
 * Holds references set in the inspector and reached through the singleton base: resource game
 * info, plus a unit prefab and its unit data.
 */
using Game.World.Items.Resources;
using Game.World.Players.Units;

namespace Game
{
    public class GameData : MonoBehaviourSingleton<GameData>
    {
        public ResourcesGameInfo resourcesGameInfo;
        public Unit buildingBaseUnitPrefab;
        public UnitData buildingBaseUnitData;
    }
}
