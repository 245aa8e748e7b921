/*
 * Chooses at most one building to construct in a castle per RunSi call. The candidate comes first
 * from the castle's own siBuyCastleBuildingQueue; only if that yields nothing is the faction-wide
 * FractionBuildingsQueue entry that matches the castle's fraction consulted. Nothing is attempted
 * unless castle.CanBuildBuilding() holds, and a null candidate means nothing is built.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings.Castles;
using UnityEngine;

namespace SI
{
    public class BuyBuildingSi : MonoBehaviour
    {
        /// <summary>
        /// Assigned from outside; a null or empty list skips the faction step.
        /// </summary>
        public List<FractionBuildingsQueue> FractionBuildingsQueue { get; set; }

        public void RunSi(Castle castle)
        {
            if (castle == null)
            {
                return;
            }

            if (castle.CanBuildBuilding())
            {
                var castleBuildingDataToBuy = GetBuildingToBuild(castle);
                if (castleBuildingDataToBuy != null)
                {
                    castle.Build(castleBuildingDataToBuy);
                }
            }
        }

        /// <summary>
        /// The castle's own queue takes priority over the faction list.
        /// </summary>
        private Game.World.Buildings.Castles.CastleBuildings.CastleBuildingData GetBuildingToBuild(Castle castle)
        {
            var castleBuildingData = GetBuildingToBuildFromSiQueue(castle);
            if (castleBuildingData != null)
            {
                return castleBuildingData;
            }
            if (FractionBuildingsQueue != null && FractionBuildingsQueue.Any())
            {
                var fractionBuildingsQueue = GetFractionBuildingsQueue(castle);
                if (fractionBuildingsQueue != null)
                {
                    var result = fractionBuildingsQueue.GetBestToBuild(castle);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when CastleData or its queue is missing, or when the queue offers nothing
        /// to build next.
        /// </summary>
        private Game.World.Buildings.Castles.CastleBuildings.CastleBuildingData GetBuildingToBuildFromSiQueue(Castle castle)
        {
            if (castle.CastleData == null)
            {
                return null;
            }
            if (castle.CastleData.siBuyCastleBuildingQueue != null)
            {
                var queueElement = castle.CastleData.siBuyCastleBuildingQueue.GetNextToBuild(castle);
                if (queueElement != null)
                {
                    return queueElement.castleBuildingData;
                }
            }

            return null;
        }

        public FractionBuildingsQueue GetFractionBuildingsQueue(Castle castle)
        {
            // Skips null entries; if several entries share a faction, only the first is used.
            return FractionBuildingsQueue?.FirstOrDefault(x => x != null && x.Faction == castle.CastleData.fraction);
        }
    }
}
