/*
 * Growth amount for creatures of one tier.
 */
using System;
using Game.World.Players.Units.BattleUnits.Creatures;
using UnityEngine;

namespace Game.World.Modifiers.Player
{
    [Serializable]
    public class UnitGrowthModifierValue
    {
        public int growth;
        public CreatureTier creatureTier;
    }
}
