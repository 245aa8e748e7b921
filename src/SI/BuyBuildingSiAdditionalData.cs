/*
 * Serializable per-faction building priorities, each entry pairing a building with a level and an
 * ActionValue. GetBestToBuild returns the building data of the highest-valued entry that the
 * castle has not yet built at that level and can build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Players;

namespace SI
{
    [Serializable]
    public class FractionBuildingsQueue
    {
        public Fraction Faction { get; set; }

        public List<CastleBuildingDataLevelBuyQueue> BuildingsQueue { get; set; }

        public CastleBuildingData GetBestToBuild(Castle castle)
        {
            var buildingsQueue = BuildingsQueue;
            if (buildingsQueue == null)
            {
                return null;
            }

            return buildingsQueue.Where(x =>
            {
                // Evaluated once per entry; if it is false, every entry is rejected and the result
                // is null.
                if (!castle.CanBuildBuilding())
                {
                    return false;
                }

                return castle.GetBuilding(x.CastleBuildingData.CastleBuildingType, x.Level) == null && castle.CanBuild(x.CastleBuildingData);
            }).OrderByDescending(x => x.ActionValue).Select(x => x.CastleBuildingData).FirstOrDefault();
        }
    }

    [Serializable]
    public class CastleBuildingDataLevelBuyQueue
    {
        /// <summary>
        /// Level passed to GetBuilding to test whether this level already exists.
        /// </summary>
        public int Level { get; set; }
        public float ActionValue { get; set; }
        public CastleBuildingData CastleBuildingData { get; set; }
    }
}
