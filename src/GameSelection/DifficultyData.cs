/*
 * Asset, created from the LevelData/DifficultyData menu, that groups one difficulty setting with
 * lists of unit growth, Si action, attack chance and turn threshold entries, plus starting
 * resources for the player.
 */
using System.Collections.Generic;
using Game.World.Items.Resources;
using Game.World.Modifiers.Player;
using SI;
using SI.SIScriptedActions;
using UnityEngine;

namespace GameSelection
{
    [CreateAssetMenu(fileName = "DifficultyData", menuName = "LevelData/DifficultyData", order = 1)]
    public class DifficultyData : ScriptableObject
    {
        public DifficultyType difficulty;
        public List<UnitGrowthModifierValue> unitGrowthModifierValues;
        public List<SiAddResources> siAddResources;
        public List<SiGetUnitsFromCastle> siGetUnitsFromCastles;
        public List<SiMultiplyUnits> siMultiplyUnits;
        public List<UnitAttackChance> unitAttackChance;
        public List<UnitTurnThreshold> unitTurnThresholds;

        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        [SerializeField] public List<ResourceValue> resourcesForPlayer = new();
    }
}
