/*
 * Shared AI settings in one singleton. It holds waypoint containers, a table mapping power bands
 * to attack chances, the number of turns before a waypoint is searched again, and thresholds for
 * how many units apply from a given turn. It also holds lists of scripted actions; PlayerSi reads
 * the resource grants from these lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.Attributes;
using Game.Actions;
using Game.Battle.BattleUnits.Calculations;
using Game.World.GameManagers;
using SI.SIScriptedActions;
using UnityEngine;

namespace SI
{
    public class SiSharedData : MonoBehaviourSingleton<SiSharedData>
    {
        public List<WayPointContainer> wayPointContainers;
        /// <summary>
        /// Power bands with a chance each. The bands meet at their ends and run from no chance
        /// below 0.5 to certain from 0.8 up.
        /// </summary>
        public List<UnitAttackChance> unitAttackChance = new()
        {
            new UnitAttackChance()
            {
                power = new MinMaxValue(-1f, 0.5f),
                chance = 0f
            },
            new UnitAttackChance()
            {
                power = new MinMaxValue(0.5f, 0.55f),
                chance = 0.2f
            },
            new UnitAttackChance()
            {
                power = new MinMaxValue(0.55f, 0.6f),
                chance = 0.3f
            },
            new UnitAttackChance()
            {
                power = new MinMaxValue(0.6f, 0.65f),
                chance = 0.4f
            },
            new UnitAttackChance()
            {
                power = new MinMaxValue(0.65f, 0.7f),
                chance = 0.5f
            },
            new UnitAttackChance()
            {
                power = new MinMaxValue(0.7f, 0.75f),
                chance = 0.6f
            },
            new UnitAttackChance()
            {
                power = new MinMaxValue(0.75f, 0.8f),
                chance = 0.8f
            },
            new UnitAttackChance()
            {
                power = new MinMaxValue(0.8f, 20f),
                chance = 1f
            }
        };

        /// <summary>
        /// Number of turns a waypoint waits before WayPointSearchData allows it to be checked
        /// again.
        /// </summary>
        public int refreshWaypointAfter = 12;

        /// <summary>
        /// Returns the threshold with the latest turn not after the current one, so at turn 10 the
        /// default list gives the turn 7 entry with 2 units. It falls back to turn 1 with 1 unit
        /// when the list is null or no entry applies yet.
        /// </summary>
        public UnitTurnThreshold GetUnitTurnThreshold()
        {
            if (unitTurnThresholds == null) return new UnitTurnThreshold()
            {
                turn = 1,
                unitsCount = 1,
            };

            var result = unitTurnThresholds.Where(x => x != null && x.turn <= TurnManager.Instance.turn)
                .OrderByDescending(x => x.turn).FirstOrDefault();

            if (result == null)
            {
                result = new();
                result.turn = 1;
                result.unitsCount = 1;
            }
            
            return result;
        }
        
        /// <summary>
        /// Defaults: 1 unit from turn 1, 2 from turn 7 and 3 from turn 30.
        /// </summary>
        public List<UnitTurnThreshold> unitTurnThresholds = new List<UnitTurnThreshold>()
        {
            new UnitTurnThreshold()
            {
                turn = 1,
                unitsCount = 1,
            },
            new UnitTurnThreshold()
            {
                turn = 7,
                unitsCount = 2,
            },
            new UnitTurnThreshold()
            {
                turn = 30,
                unitsCount = 3,
            },
        };

        /// <summary>
        /// Scripted action lists, one per action type.
        /// </summary>
        public List<SiAddResources> siAddResources; 
        public List<SiGetUnitsFromCastle> siGetUnitsFromCastles;
        public List<SiMultiplyUnits> siMultiplyUnits;
        public List<SiAttackEnemyCastle> siAttackEnemyCastles;
    }

    /// <summary>
    /// One band of the attack table; the attributes limit both fields to the 0 to 1 range in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class UnitAttackChance
    {
        [MinMaxRange(0, 1)]
        public MinMaxValue power;
        [MinMaxRange(0, 1)]
        public float chance;

        public UnitAttackChance()
        {
        }

        public UnitAttackChance(MinMaxValue power, float chance)
        {
            this.power = power;
            this.chance = chance;
        }
    }

    /// <summary>
    /// From the given turn onward, this unit count applies.
    /// </summary>
    [Serializable]
    public class UnitTurnThreshold
    {
        public int turn;
        public int unitsCount;
    }
}
