using System.Collections.Generic;
using System.Linq;
using Game.World.GameObjectStatistics;
using UnityEngine;

namespace Game.World.Players.Units.UnitSkills
{
    [CreateAssetMenu(menuName = "UnitSkills/HeroStatisticsUnitSkill")]
    public class HeroStatisticsUnitSkill : UnitSkill
    {
        public List<Statistics> statisticsPerLevel = new List<Statistics>();
        public override void OnUnitDeath(Unit unit) { }

        /// <summary>
        /// Level n adds statisticsPerLevel[n - 1] to the hero's statistics, so gains build up level
        /// by level. No hero, or a list shorter than the new level, skips it.
        /// </summary>
        protected override void OnLevelUp(int newLevel)
        {
            if (Unit.hero == null || statisticsPerLevel.Count < newLevel)
            {
                return;
            }
            Unit.hero.statistics.Add(statisticsPerLevel[newLevel - 1]);
        }
    }
}
