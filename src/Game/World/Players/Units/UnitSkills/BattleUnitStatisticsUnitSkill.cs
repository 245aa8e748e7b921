/*
 * A skill asset that adds the statistics entry for each new level to the unit's hero or to its
 * creatures. The entry for level n is statisticsPerLevel[n - 1]. The BattleUnit and Hero options
 * both add to the hero. The Creature option adds the same entry to every non-null creature. Any
 * other enum value throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.GameObjectStatistics;
using UnityEngine;

namespace Game.World.Players.Units.UnitSkills
{
    [CreateAssetMenu(menuName = "UnitSkills/BattleUnitStatisticsUnitSkill")]
    public class BattleUnitStatisticsUnitSkill : UnitSkill
    {
        public List<Statistics>                 statisticsPerLevel               = new List<Statistics>();
        public BattleUnitStatisticsUnitSkillType battleUnitStatisticsUnitSkillType;
        public override         void OnUnitDeath(Unit                           unit) { }

        protected override void OnLevelUp(int newLevel)
        {
            // Nothing is applied without a hero, even for the Creature option, or when the list is
            // shorter than the level. With two entries, level 3 returns here and level 2 uses
            // index 1.
            if (Unit.hero == null || statisticsPerLevel.Count < newLevel)
            {
                return;
            }
            var index = newLevel - 1;
            switch (battleUnitStatisticsUnitSkillType)
            {
                case BattleUnitStatisticsUnitSkillType.BattleUnit:
                    Unit.hero.statistics.Add(statisticsPerLevel[index]);
                    break;
                case BattleUnitStatisticsUnitSkillType.Hero:
                    Unit.hero.statistics.Add(statisticsPerLevel[index]);
                    break;
                case BattleUnitStatisticsUnitSkillType.Creature:
                    foreach (var creature in Unit.creatures.Where(x => x != null))
                    {
                        creature.statistics.Add(statisticsPerLevel[index]);
                    }
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}
