/*
 * Shared asset for a building type: names, descriptions, sprites, a fallback starting garrison,
 * animation clips and music read by Building instances. GetDescription is virtual so that subtypes
 * can vary the text.
 */
using System.Collections.Generic;
using Game.World.Players;
using Game.World.Players.Units;
using Music;
using UnityEngine;

namespace Game.World.Buildings
{
    public class BuildingData : ScriptableObject
    {
        public int id;
        public Fraction fraction;
        public string buildingName;
        public string categoryName;
        public string description;
        public string emptyDescription;
        public string tooltipDescription;
        public string ownedByPlayerDescription;
        public UnitData startingUnit;
        public Sprite icon;
        public Sprite emptySprite;
        public BuildingAnimationsData buildingAnimationsData;
        public List<MusicQueue> musicQueues;

        /// <summary>
        /// Passed with musicQueues to the building's audio mixer in Awake.
        /// </summary>
        public float delayBetweenTracks = 1.0f;

        public override string ToString()
        {
            return base.name;
        }

        public virtual string GetDescription()
        {
            return description;
        }
    }
}
