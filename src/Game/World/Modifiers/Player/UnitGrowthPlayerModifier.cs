/*
 * Player modifier that adds creatures to the owner's units at each month end, on top of the
 * day-based countdown from the base class. For each unit and each tier entry, stacks of the same
 * creature id share the growth, rounded up per stack.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.GameManagers;
using UnityEngine;
using TurnManager = Game.World.GameManagers.TurnManager;

namespace Game.World.Modifiers.Player
{
    public class UnitGrowthPlayerModifier : PlayerModifier
    {
        public List<UnitGrowthModifierValue> unitGrowthModifierValues;

        protected override void Awake()
        {
            base.Awake();
            MonoBehaviourSingleton<TurnManager>.Instance.OnMonthEnd += OnMonthEnd;
        }

        /// <summary>
        /// Leaves the month-end event before the base removal destroys the object.
        /// </summary>
        protected override void Remove()
        {
            MonoBehaviourSingleton<TurnManager>.Instance.OnMonthEnd -= OnMonthEnd;
            base.Remove();
        }

        private void OnMonthEnd()
        {
            foreach (var unit in Owner.GetUnits(false))
            {    
                foreach (var unitGrowthModifierValue in unitGrowthModifierValues)
                {
                    foreach (var groupedCreatures in unit.creatures.Where(x => x != null &&
                                 x.creatureData.tier == unitGrowthModifierValue.creatureTier)
                                 .GroupBy(x=>x.creatureData.id).ToList())
                    {
                        // For example, growth 5 over two stacks of one creature gives ceil(2.5) =
                        // 3 each, so 6 in total. Growth -5 gives ceil(-2.5) = -2 each.
                        var growth =Mathf.CeilToInt((float)unitGrowthModifierValue.growth/groupedCreatures.Count());
                        if (unitGrowthModifierValue.growth > 0 && growth<1)
                        {
                            growth = 1;
                        }
                        foreach (var groupedCreature in groupedCreatures)
                        {
                            groupedCreature.count += growth;
                        }
                    }
                }
            }
        }
    }
}
