/*
 * Serializable per-level entries: icons, cost, and the building levels that must be reached before
 * this level can be built.
 */
using System;
using System.Collections.Generic;
using Game.World.Items.Resources;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.World.Buildings.Castles.CastleBuildings
{
    [Serializable]
    public class CastleBuildingLevelData
    {
        public Sprite icon;
        public Sprite buttonIcon;
        public ResourceContainer cost;
        /// <summary>
        /// Starts empty; Requirements also treats null as no requirements.
        /// </summary>
        public List<CastleBuildingRequirement> castleBuildingRequirements = new List<CastleBuildingRequirement>();
    }

    [Serializable]
    public class CastleBuildingRequirement
    {
        public int level;
        public CastleBuildingType castleBuildingType;
    }
}
