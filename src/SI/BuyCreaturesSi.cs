/*
 * Asks each of a castle's seven creature barracks types, at level 1 and in order from 1 to 7, to
 * buy units. A barracks that is missing, or a building that is not a CreatureBarracksBuilding, is
 * skipped.
 */
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using UnityEngine;

namespace SI
{
    public class BuyCreaturesSi : MonoBehaviour
    {
        public void RunSi(Castle castle)
        {
            if (castle == null)
            {
                return;
            }

            TryTuBuyUnits(castle, CastleBuildingType.CreatureBarracks1);
            TryTuBuyUnits(castle, CastleBuildingType.CreatureBarracks2);
            TryTuBuyUnits(castle, CastleBuildingType.CreatureBarracks3);
            TryTuBuyUnits(castle, CastleBuildingType.CreatureBarracks4);
            TryTuBuyUnits(castle, CastleBuildingType.CreatureBarracks5);
            TryTuBuyUnits(castle, CastleBuildingType.CreatureBarracks6);
            TryTuBuyUnits(castle, CastleBuildingType.CreatureBarracks7);
        }

        private void TryTuBuyUnits(Castle castle, CastleBuildingType castleBuildingType)
        {
            // The pattern match also rejects a null result from GetBuilding.
            if (castle.GetBuilding(castleBuildingType, 1) is CreatureBarracksBuilding buy)
            {
                buy.BuyUnits(-1);
            }
        }
    }
}
