/*
 * Turn action that grows a hero's creature stacks by a fixed amount for each creature tier, with
 * each tier limited by its own maximum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Doozy.Engine.Attributes;
using Game.Actions;
using Game.World.Players.Units.BattleUnits.Creatures;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [Serializable]
    public class SiMultiplyUnits : SiTurnAction
    {
        [Serializable]
        public class SiMultiplyUnitsByTier
        {
            public CreatureTier creatureTier;
            public int value;
            public int maxValue;
        }

        public List<SiMultiplyUnitsByTier> siMultiplyUnitsByTiers;
        
        public override GameObject Target { get => null; }

        public override IEnumerator<float> RunSi(HeroUnitSI heroUnitSi)
        {
            foreach (var creature in heroUnitSi.unit.creatures.Where(x => x != null))
            {
                // Creatures whose tier has no entry are left unchanged.
                var multiply = siMultiplyUnitsByTiers.FirstOrDefault(x => x.creatureTier == creature.creatureData.tier);
                if(multiply == null) continue;
                // The limit is checked before adding. A stack of 20 with value 10 and maxValue 25
                // becomes 30 and then stops growing.
                if(!(creature.count < multiply.maxValue)) continue;
                creature.count += multiply.value;
            }

            // The action marks itself completed at once, because the whole change happens in one
            // step without waiting.
            completed = true;
            yield break;
        }
    }
}
