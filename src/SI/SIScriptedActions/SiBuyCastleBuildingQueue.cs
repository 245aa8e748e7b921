/*
 * Keeps an ordered list of scripted building purchases and picks the next one a given castle can
 * make now.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.GameManagers;

namespace SI.SIScriptedActions
{
    [Serializable]
    public class SiBuyCastleBuildingQueue
    {
        public List<SiBuyCastleBuilding> siBuyCastleBuildings;

        public SiBuyCastleBuilding GetNextToBuild(Castle castle)
        {
            // A null or empty list yields no purchase.
            if (siBuyCastleBuildings == null || !siBuyCastleBuildings.Any()) return null;
            
            var buildings = castle.GetBuildings();
            
            SiBuyCastleBuilding result = null;
            
            // Only entries due by the current turn are tried, earliest turn first. The first entry
            // whose building is in the castle at exactly one level below its level, and can be
            // built, is chosen. For example, a level 2 entry needs that building at level 1. The
            // result is null if nothing matches.
            foreach (var buy in siBuyCastleBuildings.Where(x => x != null && x.turn <= TurnManager.Instance.turn).OrderBy(x => x.turn).ToList())
            {
                if (buildings.FirstOrDefault(x => x != null && x.GetLevel() == (buy.level - 1) && x.GetCastleBuildingData().Id == buy.castleBuildingData.Id &&
                                                  x.CanBuild()))
                {
                    result = buy;
                    break;
                }
            }
            
            return result;
        }
    }
}
