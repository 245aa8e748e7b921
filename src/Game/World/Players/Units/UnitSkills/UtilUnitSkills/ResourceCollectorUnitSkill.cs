/*
 * A skill that enlarges resource pickups of listed types. It hooks the unit's OnPickupResource
 * once: in Init if the asset already has a level, or when it first reaches level 1. For a pickup
 * of a listed type that passes the chance roll, it adds the ceiling of value times
 * pickUpExtraPercentage[level - 1]. The change is made on the picked-up value itself.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Items.Resources;
using UnityEngine;

namespace Game.World.Players.Units.UnitSkills.UtilUnitSkills
{
    [CreateAssetMenu(menuName = "UnitSkills/ResourceCollectorUnitSkill")]
    public class ResourceCollectorUnitSkill : UnitSkill
    {
        public List<ResourceType> resourceTypes;
        public List<float>         pickUpExtraPercentage;
        public List<float>         chancePercentage;

        public override void Init(UnitSkillBranch ownerUnitSkillBranch)
        {
            base.Init(ownerUnitSkillBranch);
            if (level > 0)
            {
                HookResourcePickup();
            }
        }
        public override void OnUnitDeath(Unit unit) { }

        protected override void OnLevelUp(int newLevel)
        {
            if (level == 1)
            {
                HookResourcePickup();
            }
        }
        
        private void HookResourcePickup()
        {
            Unit.OnPickupResource += UnitOnPickupResource;
        }

        private void UnitOnPickupResource(ResourceValue resourceValue)
        {
            if (level < 1)
            {
                return;
            }
            // Chance comes from entry level-1 when the list has one; otherwise it
            // falls back to 1, which always succeeds.
            var chance = chancePercentage.Any() && chancePercentage.Count >= level ? chancePercentage[level - 1] : 1;
            // The roll passes when Random.Range(0f, 1f) is at most the chance, so a chance of 1
            // always passes.
            if (resourceTypes.Contains(resourceValue.resourceData.resourceType) && UnityEngine.Random.Range(0f, 1f) <= chance)
            {
                // Example: a pickup of 7 with an extra of 0.25 becomes 7 + ceil(1.75) = 9.
                resourceValue.value += Mathf.Ceil(resourceValue.value * pickUpExtraPercentage[level - 1]);
            }
        }
    }
}
