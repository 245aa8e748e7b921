/*
 * A skill that pays resources to the owning unit's player at the end of each day and week. It
 * subscribes to TurnManager's OnDayEnd and OnWeekEnd in Init when the asset already has a level,
 * or in OnLevelUp when it first reaches level 1. Either way it subscribes once per instance. Level
 * n pays entry n - 1 of each list, and a list shorter than the level pays nothing. Unit death, a
 * handler finding the unit gone, and destruction of the skill all unsubscribe through Clear.
 */
using System.Collections.Generic;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using UnityEngine;

namespace Game.World.Players.Units.UnitSkills
{
    [CreateAssetMenu(menuName = "UnitSkills/ResourceGeneratorUnitSkill")]
    public class ResourceGeneratorUnitSkill : UnitSkill
    {
        [SerializeField]
        public List<ResourceValue> resourcesPerDay = new List<ResourceValue>();

        [SerializeField]
        public List<ResourceValue> resourcesPerWeek = new List<ResourceValue>();

        public override void Init(UnitSkillBranch ownerUnitSkillBranch)
        {
            base.Init(ownerUnitSkillBranch);
            // Skills whose asset already starts above level 0 subscribe at once.
            if (level > 0)
            {
                TurnManager.Instance.OnDayEnd  += InstanceOnDayEnd;
                TurnManager.Instance.OnWeekEnd += InstanceOnWeekEnd;
            }
        }

        public override void OnUnitDeath(Unit unit)
        {
            Clear();
        }

        protected override void OnLevelUp(int newLevel)
        {
            // LevelUp has already raised level, so this equals newLevel. Subscribing only at level
            // 1 keeps later levels from adding duplicate handlers.
            if (level == 1)
            {
                TurnManager.Instance.OnDayEnd  += InstanceOnDayEnd;
                TurnManager.Instance.OnWeekEnd += InstanceOnWeekEnd;
            }
        }

        private void InstanceOnWeekEnd()
        {
            // Example: at level 2 with resourcesPerWeek holding three entries, the payout is
            // resourcesPerWeek[1].
            if (level < 1 || resourcesPerWeek == null || resourcesPerWeek.Count < level)
            {
                return;
            }
            // A destroyed unit compares equal to null under Unity's rules, so the handler
            // unsubscribes instead of paying out.
            if (Unit == null)
            {
                Clear();
                return;
            }
            Unit.Player.ResourceInventory.Add(resourcesPerWeek[level - 1]);
        }

        private void InstanceOnDayEnd()
        {
            if (level < 1 || resourcesPerDay == null || resourcesPerDay.Count < level)
            {
                return;
            }
            if (Unit == null)
            {
                Clear();
                return;
            }
            Unit.Player.ResourceInventory.Add(resourcesPerDay[level - 1]);
        }

        private void Clear()
        {
            // Unsubscribes only when level is above 0, the same condition under which a
            // subscription was made, and only while a TurnManager instance still exists.
            if (level > 0 && TurnManager.Instance != null)
            {
                TurnManager.Instance.OnDayEnd  -= InstanceOnDayEnd;
                TurnManager.Instance.OnWeekEnd -= InstanceOnWeekEnd;
            }
        }

        /// <summary>
        /// Unity calls this when the skill instance is destroyed, so its handlers do not outlive
        /// it.
        /// </summary>
        private void OnDestroy()
        {
            Clear();
        }
    }
}
